/*
 * Models a flying mosquito monster and draws it through a private nested view. The constructor
 * turns the spawn tag into a MosquitoTypes value and sets hit points. Move runs each tick. It
 * counts down the timers, then acts on behaviorState: chasing types fly at level.chris and latch
 * on to drain it, irradiated types patrol and drip acid, and inflated ones float up until they
 * deactivate. Damage, IsImmuneToHits, CanHurtChris and CanBounce read the same type and state
 * fields, and PlayAnimation lets outside code switch on fleeing or a frozen portal mode.
 * MosquitoView reads those fields every frame to pick its body, wing, leg and radiation sprites.
 */
using UnityEngine;
using System;

public class MosquitoModel : MonsterModel {
	/// <summary>
	/// The constructor parses these names straight from the spawn tag, so a tag must spell a member
	/// exactly.
	/// </summary>
	public enum MosquitoTypes { NORMAL, IRRADIATED_STATIC, IRRADIATED_HORIZ, IRRADIATED_VERT, IRRADIATED_CIRCLE, SUMMONED, IRRADIATED_STATIC2, RED };
	/// <summary>
	/// IDLE and LEAVING both hover and chase, with LEAVING reversing the velocity. BLOODSUCKING
	/// pins the mosquito to level.chris, and INFLATED rises until Deactivate. Nothing in this class
	/// moves out of INFLATED or LEAVING.
	/// </summary>
	private enum BehaviorStates { IDLE, BLOODSUCKING, INFLATED, LEAVING };

	/// <summary>
	/// Half of each size gives the normal hitbox; the full size on each side gives the doubled
	/// bloodsucking hitbox.
	/// </summary>
	public const float MOSQUITO_WIDTH = 1f;
	public const float MOSQUITO_HEIGHT = 1f;

	/// <summary>
	/// Irradiated patrols reuse this as their direction flag; for IRRADIATED_VERT, true means
	/// moving down.
	/// </summary>
	public bool facingRight = false;

	/// <summary>
	/// Seconds into a 4-second hover cycle.
	/// </summary>
	public float hoverFrame = 0;

	/// <summary>
	/// Offset of the bite point from the centre of level.chris's hitbox, in units of 40% of its
	/// width and 25% of its height.
	/// </summary>
	public Vector2 onChris;
	/// <summary>
	/// Facing of level.chris at bite time; when its facing later differs, the x offset is mirrored.
	/// </summary>
	public bool chrisRight;

	/// <summary>
	/// Fixed ticks until the next drain hit; reset to 8 after each one.
	/// </summary>
	public float DamageTimer = 0f;
	/// <summary>
	/// Set to 16 when a magic hit is absorbed; the view divides it by 16 to get a tint brightness.
	/// </summary>
	public float AbsorbMagicTimer = 0f;
	/// <summary>
	/// Fixed ticks since the last acid drip; a drip falls at 36.
	/// </summary>
	public float AcidDripTimer = 0f;

	/// <summary>
	/// Advances one degree per fixed tick, so one lap takes 360 ticks.
	/// </summary>
	public float CirclePathDegrees = 0f;

	/// <summary>
	/// Counts drain hits landed while level.chris is FLOATING; 3 (8 for RED) inflates the mosquito.
	/// It is never reset.
	/// </summary>
	public int HeliumUnits = 0;
	/// <summary>
	/// Set to 60 ticks by a non-lethal hit; while it is positive, the chase ignores its distance
	/// limit.
	/// </summary>
	public float EnragedTimer = 0f;
	/// <summary>
	/// Set to 2 at the bite; while it stays positive, CanBounce still returns true.
	/// </summary>
	public float BloodsuckTimer = 0f;

	/// <summary>
	/// Set and cleared by PlayAnimation. While set, Move freezes the mosquito, Damage is ignored
	/// and CanHurtChris is false.
	/// </summary>
	private bool isPortal = false;

	BehaviorStates behaviorState = BehaviorStates.IDLE;
	MosquitoTypes mosquitoType = MosquitoTypes.NORMAL;


	public MosquitoModel(LevelModel level, float startX, float startY, string tag) : base(level, startX, startY) {
		dead = false;
		type = "mosquito";
		shadowScale = 1f;
		infront = true;

		// A null or empty tag means NORMAL; any other text must be a member name, since Enum.Parse
		// throws on unknown text.
		if (tag == null || tag == string.Empty)
			mosquitoType = MosquitoTypes.NORMAL;
		else {
			mosquitoType = (MosquitoTypes)Enum.Parse(typeof(MosquitoTypes), tag);
		}

		this.tag = tag;

		// RED gets 2 hit points, or 3 in mean mode; every other type has 1.
		if (mosquitoType == MosquitoTypes.RED) {
			hp = 2;
			maxHp = 2;

			if (level.gm.gameData != null && level.gm.gameData.IsMeanMode()) {
				hp = 3;
				maxHp = 3;
			}
		} else {
			hp = 1;
			maxHp = 1;
		}
    }

	/// <summary>
	/// A hit counts only if the mosquito is out of portal mode, neither inflated nor leaving, not
	/// blinking, and not dead.
	/// </summary>
	public override void Damage(Pow pow) {
		if (isPortal)
			return;

		if(behaviorState == BehaviorStates.INFLATED || behaviorState == BehaviorStates.LEAVING)
			return;
		if (BlinkingInvulnerableTimer > 0)
			return;

		if (!dead) {
			// In mean mode, irradiated types ignore every hit and play a clink instead.
			if (level.gm.gameData.IsMeanMode()) {
				if (mosquitoType == MosquitoTypes.IRRADIATED_CIRCLE || mosquitoType == MosquitoTypes.IRRADIATED_HORIZ ||
				    mosquitoType == MosquitoTypes.IRRADIATED_STATIC || mosquitoType == MosquitoTypes.IRRADIATED_STATIC2 || mosquitoType == MosquitoTypes.IRRADIATED_VERT)
				{
					SoundManager.PlaySound(level.gm.soundManager.metalClinkSound, view.audioSource, 0.9f, 1.0f, 0.95f, 1.05f, true, position);
					return;
				}
			}

			// Normal, summoned and red mosquitoes take every hit; irradiated ones take only
			// non-magic hits.
			if(mosquitoType == MosquitoTypes.NORMAL || !pow.isMagic ||
				mosquitoType == MosquitoTypes.SUMMONED || mosquitoType == MosquitoTypes.RED ) {
				PlayDamageSound();

				hp -= pow.damage;

				// Example: a RED with 2 hp hit for 1 drops to 1, blinks for pow.iframes and
				// enrages for 60 ticks; the next hit leaves 0, and it dies, knocked back by the
				// pow's force.
				if(hp <= 0) {
					velocity.x = pow.xforce;
					velocity.y = pow.yforce;
					dead = true;
				} else {
					BlinkingInvulnerableTimer = pow.iframes;
					EnragedTimer = 60f;
				}
			// Unsuck magic
			} else if((mosquitoType != MosquitoTypes.NORMAL && pow.isMagic) ||
				mosquitoType == MosquitoTypes.SUMMONED) {
				// Only an irradiated type hit by magic gets here. The hit does no damage and
				// starts the absorb tint.
				SoundManager.PlaySound(level.gm.soundManager.portalUnsuckSound, view.audioSource, 0.4f, 0.4f, 1.5f, 1.6f, true, position);
				AbsorbMagicTimer = 16;
			}

		}
	}

	/// <summary>
	/// Reports immunity for inflated, blinking and mean-mode irradiated mosquitoes; every other
	/// case goes to the base rule.
	/// </summary>
	public override bool IsImmuneToHits(Pow pow) {
		if (behaviorState == BehaviorStates.INFLATED)
			return true;
		if (BlinkingInvulnerableTimer > 0)
			return true;

		if (level.gm.gameData.IsMeanMode()) {
			if (mosquitoType == MosquitoTypes.IRRADIATED_CIRCLE || mosquitoType == MosquitoTypes.IRRADIATED_HORIZ ||
				mosquitoType == MosquitoTypes.IRRADIATED_STATIC || mosquitoType == MosquitoTypes.IRRADIATED_STATIC2 || mosquitoType == MosquitoTypes.IRRADIATED_VERT) {
				return true;
			}
		}

		return base.IsImmuneToHits(pow);
	}

	public override void Draw() {
		view = new MosquitoView(this, position.x, position.y);
	}

	public override Rect GetHitbox() {
        // While bloodsucking, the box is centred on position and is 2 by 2 instead of 1 by 1.
        if(behaviorState == BehaviorStates.BLOODSUCKING) {
            return new Rect(position.x-MosquitoModel.MOSQUITO_WIDTH, position.y-MosquitoModel.MOSQUITO_HEIGHT, 2f*MosquitoModel.MOSQUITO_WIDTH, 2f*MosquitoModel.MOSQUITO_HEIGHT);
        }

        Rect hitbox = new Rect(position.x-MosquitoModel.MOSQUITO_WIDTH/2, position.y-MosquitoModel.MOSQUITO_HEIGHT/2, MosquitoModel.MOSQUITO_WIDTH, MosquitoModel.MOSQUITO_HEIGHT);
        return hitbox;
    }

	/// <summary>
	/// Dead mosquitoes are removed from the level. Summoned ones skip base deactivation, and
	/// IsActive always returns true for them.
	/// </summary>
	public override void Deactivate() {
		if(dead)
			level.RemoveMonster(this);

		if(mosquitoType != MosquitoTypes.SUMMONED)
			base.Deactivate();
	}

	public override bool IsActive() {
		if(mosquitoType == MosquitoTypes.SUMMONED){
			return true;
		}else{
			return base.IsActive();
		}
	}

	public override void Move(bool blockControls) {
		// Frame time divided by the fixed step, so timers count in fixed ticks. For example, 1/30
		// s over 1/60 s gives 2.
		float framesPerTick = Time.deltaTime/Time.fixedDeltaTime;

        // Portal mode returns before any timer or FixedUpdateMovement runs.
        if(isPortal) {
			velocity = new Vector2(0, 0);
			return;
		}

		// This timer counts down even after death, so the tint can finish fading.
		if(AbsorbMagicTimer > 0) {
			AbsorbMagicTimer -= framesPerTick;
			if(AbsorbMagicTimer < 0)
				AbsorbMagicTimer = 0;
		}

		if(!dead) {
			if(BlinkingInvulnerableTimer > 0) {
                BlinkingInvulnerableTimer -= framesPerTick;
                if(BlinkingInvulnerableTimer < 0)
                    BlinkingInvulnerableTimer = 0;
            }

			if(EnragedTimer > 0) {
				EnragedTimer -= framesPerTick;
				if(EnragedTimer < 0) {
					EnragedTimer = 0;
				}
			}

			// Tile probes sit 0.2 below the bottom edge, 0.3 above the top edge and half a unit to
			// each side; they clamp the velocity further down.
			bool obstructionBelow = level.tiles.getObstacle(position.x, position.y-MosquitoModel.MOSQUITO_HEIGHT/2-0.2f, false, false, true);

			bool ceilingAbove = level.tiles.getObstacle(position.x, position.y+MosquitoModel.MOSQUITO_HEIGHT/2+0.3f, true, false, false);

			bool obstructionLeft = level.tiles.getObstacle((float)position.x - 1 / 2f, (float)position.y, true, false, true);
			bool obstructionRight = level.tiles.getObstacle((float)position.x + 1 / 2f, (float)position.y, true, false, true);

			// Adds a sine bob with a 4-second period, at most 1/144 per frame, and skips it when
			// touching floor or ceiling.
			if(behaviorState == BehaviorStates.IDLE || behaviorState == BehaviorStates.LEAVING) {
				hoverFrame += Time.deltaTime;
				if (hoverFrame > 4)
					hoverFrame -= 4;
				float hoverOffset = Mathf.Sin(hoverFrame / 2 * Mathf.PI) / 144f;

				if (!ceilingAbove && !obstructionBelow)
					position.y += hoverOffset;

				if(mosquitoType == MosquitoTypes.NORMAL || mosquitoType == MosquitoTypes.SUMMONED || mosquitoType == MosquitoTypes.RED) {
                    Rect chrisHitbox = level.chris.GetHitbox(forceHuman:false);
					facingRight = level.chris.position.x > position.x;

                    Vector2 vectorTowardChris = chrisHitbox.center - (Vector2)position;
					// Chase range is 8 units, or 7 for RED, but summoned or enraged mosquitoes
					// chase at any distance.
					float maxDistance = 8;
					if (mosquitoType == MosquitoTypes.RED)
						maxDistance = 7;
					if(vectorTowardChris.magnitude < maxDistance || mosquitoType == MosquitoTypes.SUMMONED || EnragedTimer > 0) {
						if(level.chris.DeathState == ChrisModel.DeathStateEnum.ALIVE) {
							vectorTowardChris.Normalize();

							// Speed is 3, or 8 in mean mode; RED uses 8, or 9.5 in mean mode.
							float speed = 3;
							if (level.gm.gameData.IsMeanMode())
								speed = 8;
							if (mosquitoType == MosquitoTypes.RED) {
								speed = 8;
								if (level.gm.gameData.IsMeanMode())
									speed = 9.5f;
							}

							velocity = vectorTowardChris * speed;

							// LEAVING flies straight away from level.chris at the same speed.
							if (behaviorState == BehaviorStates.LEAVING)
								velocity = velocity * -1;
						} else {
							velocity = new Vector2(0, 0);
						}
					} else {
						velocity = new Vector2(0, 0);
					}

					// Blocked directions are zeroed one axis at a time, so the mosquito can still
					// slide along a wall.
					if(obstructionRight && velocity.x > 0) {
						velocity.x = 0;
					}
					if(obstructionLeft && velocity.x < 0) {
						velocity.x = 0;
					}

					if(obstructionBelow && velocity.y < 0) {
						velocity.y = 0;
					}
					if(ceilingAbove && velocity.y > 0) {
						velocity.y = 0;
					}

					// Bites Chris
                    Rect mosquitoBite = new Rect(position.x-0.2f, position.y+0.1f, 0.4f, 0.4f);
                    // The bite box is 0.4 square, sitting just above position. The target is the
                    // middle of level.chris's hitbox: 60% of its width, and from 30% below centre
                    // to 20% above. Only IDLE can bite, so a leaving mosquito never does.
                    Rect chrisBitingArea = new Rect(chrisHitbox.center.x-chrisHitbox.width*0.3f, chrisHitbox.center.y-chrisHitbox.height*0.3f, chrisHitbox.width*0.6f, chrisHitbox.height*0.5f);
                    if(chrisBitingArea.Overlaps(mosquitoBite) && level.chris.DeathState == ChrisModel.DeathStateEnum.ALIVE && behaviorState == BehaviorStates.IDLE)
                    {
						behaviorState = BehaviorStates.BLOODSUCKING;
                        velocity = new Vector2(0, 0);

						BloodsuckTimer = 2;
						// Example: with a hitbox 1 wide and 2 tall, a mosquito 0.2 right of centre
						// and 0.25 above it stores (0.2/0.4, 0.25/0.5) = (0.5, 0.5).
						onChris = new Vector2((position.x - chrisHitbox.center.x) / (chrisHitbox.width * 0.4f),
						                      (position.y - chrisHitbox.center.y) / (chrisHitbox.height * 0.25f));
						chrisRight = level.chris.FacingRight;

                        float damage = 0.1f; if(level.gm.gameData.IsMeanMode()) damage = 0.2f;
						// The bite deals 0.1, or 0.2 in mean mode; the steady drain begins 8 ticks
						// later.
						level.chris.DamageChris(0, Sharpness.NUMB, damage, false, this);
                        DamageTimer = 8;
                    }
				}
				else {
					// Irradiated types never chase or bite.
					HandleIrradiatedMosquitoBehavior();
				}
			} else if(behaviorState == BehaviorStates.BLOODSUCKING) {
				if(BloodsuckTimer > 0)
					BloodsuckTimer -= framesPerTick;

				velocity = new Vector2(0, 0);
                Rect chrisHitbox = level.chris.GetHitbox(false);
				int chrisFaceMultiplier = 1;
				// Mirrors the stored x offset if level.chris has turned since the bite.
				if (level.chris.FacingRight != chrisRight) {
					chrisFaceMultiplier = -1;
				}

				// Reverses the scaling used when onChris was stored, so the mosquito rides the
				// same relative spot every tick.
				position = new Vector2(chrisHitbox.center.x + onChris.x * (chrisHitbox.width * 0.4f) * chrisFaceMultiplier,
				                       chrisHitbox.center.y + onChris.y * (chrisHitbox.height * 0.25f));

				facingRight = level.chris.position.x > position.x;

				// Do the DoT damage thing
				DamageTimer -= framesPerTick;
				// Drains 0.05 every 8 ticks, or 0.1 for RED; mean mode does not change this drain.
				if (DamageTimer <= 0) {
					int limit = 3;
					float damage = 0.05f;
					if (mosquitoType == MosquitoTypes.RED) {
						limit = 8;
						damage = 0.1f;
					}

					DamageTimer = 8;
					level.chris.DamageChris(0, Sharpness.NUMB, damage, false, this);

					// Example: a normal mosquito on a floating level.chris inflates on its third
					// drain hit, about 24 ticks after the bite.
					if (level.chris.FloatState == ChrisModel.FloatStateEnum.FLOATING)
						HeliumUnits++;

					if(HeliumUnits >= limit) {
						behaviorState = BehaviorStates.INFLATED;
						SoundManager.PlaySound(level.gm.soundManager.inflateSound, view.audioSource, 0.6f, 0.6f, 1.6f, 1.7f, true, position);
					}
				}

				// Letting go returns the mosquito to IDLE. It bites again only once level.chris is
				// ALIVE.
				if(level.chris.DeathState != ChrisModel.DeathStateEnum.ALIVE) {
					behaviorState = BehaviorStates.IDLE;
				}
			} else if(behaviorState == BehaviorStates.INFLATED) {
				// Rises with 0.3 per tick of upward acceleration, capped at 8. It deactivates once
				// world y passes 2, whatever its start height.
				velocity.x = 0;
				velocity.y += 0.3f * framesPerTick;
				if(velocity.y > 8)
					velocity.y = 8;

				if(position.y > 2) {
					Deactivate();
				}
			}
		} else {
            // Dead mosquitoes fall with 0.75 per tick of gravity, capped at -14.
            velocity.y -= 1f * framesPerTick * 0.75f;
			if(velocity.y < -14)
				velocity.y = -14;
		}
        // Reached by every branch except portal mode, so the velocity set above takes effect here.
        FixedUpdateMovement();
    }

	/// <summary>
	/// Velocity starts at zero, so both static types stay put because no branch below sets it for
	/// them.
	/// </summary>
	private void HandleIrradiatedMosquitoBehavior() {
		velocity = new Vector2(0, 0);

		// Only while in camera, and never for IRRADIATED_STATIC2, drops one acid drip every 36
		// ticks. It falls from a fixed point on the sprite converted to world space and keeps a
		// link back to this mosquito.
		if (level.IsInCamera(this, extra:0) && mosquitoType != MosquitoTypes.IRRADIATED_STATIC2) {
			AcidDripTimer += Time.deltaTime / Time.fixedDeltaTime;
			if (AcidDripTimer >= 36f) {
				AcidDripTimer = 0;
				Vector2 pos = Util.ConvertBitmapPointToWorldPoint(view.spriteRenderer, new Vector2(93f, 186f));
				AcidDripModel acid = new AcidDripModel(level, pos.x, pos.y);
				acid.mosquito = this;
				acid.Activate();
				level.AddMonster(acid);
			}
		}

		// Patrols between startX and startX+5 at speed 3. The tick that flips facingRight leaves x
		// velocity at zero.
		if (mosquitoType == MosquitoTypes.IRRADIATED_HORIZ) {
			if (facingRight) {
				if (position.x < startX + 5)
					velocity.x = 3;
				else {
					facingRight = false;
				}
			} else {
				if (position.x > startX)
					velocity.x = -3;
				else {
					facingRight = true;
				}
			}
		} else if (mosquitoType == MosquitoTypes.IRRADIATED_VERT) {
			// Descends to startY-5, then climbs back to startY, at speed 3.
			if (facingRight) {
				if (position.y > startY - 5)
					velocity.y = -3;
				else {
					facingRight = false;
				}
			} else {
				if (position.y < startY)
					velocity.y = 3;
				else {
					facingRight = true;
				}
			}
		} else if (mosquitoType == MosquitoTypes.IRRADIATED_CIRCLE) {
            // The circle has radius 2.5 and its centre 2.5 below the spawn point, so the spawn
            // point is its top (90 degrees). Position is set directly, and velocity stays zero.
            Vector2 pathCenter = new Vector2(startX, startY-2.5f);

			CirclePathDegrees += Time.deltaTime / Time.fixedDeltaTime;
			if (CirclePathDegrees > 360)
				CirclePathDegrees -= 360;
			// Faces right on the lower half of the circle.
			facingRight = CirclePathDegrees > 180;

			position = new Vector2((float)Math.Cos(CirclePathDegrees * Math.PI / 180) * 2.5f + pathCenter.x,
			                       (float)Math.Sin(CirclePathDegrees * Math.PI / 180) * 2.5f + pathCenter.y);
		}
	}

	public override void OnDamageChris() {

	}

	/// <summary>
	/// Uses animation names as commands: Flee sets LEAVING, Portal and Unportal toggle isPortal,
	/// and other names are ignored.
	/// </summary>
	public override void PlayAnimation(string animationName) {
		if(animationName == "Flee") {
			behaviorState = BehaviorStates.LEAVING;
		}
        if(animationName == "Portal") {
			isPortal = true;
        }
        if(animationName == "Unportal") {
            isPortal = false;
        }
    }

	public override bool CanHurtChris() {
		if (isPortal)
			return false;

		// Only irradiated types, when neither leaving nor in portal mode, hurt on contact; the
		// other types deal damage only by biting.
		if (mosquitoType != MosquitoTypes.NORMAL && mosquitoType != MosquitoTypes.SUMMONED && behaviorState != BehaviorStates.LEAVING && mosquitoType != MosquitoTypes.RED)
			return true;

		return false;
	}

	public override Sharpness GetSharpness() {
		return Sharpness.SHARP;
	}

	public override bool CanBounce() {
		// True unless the mosquito is bloodsucking and BloodsuckTimer has run out, which happens 2
		// ticks after the bite.
		return behaviorState != BehaviorStates.BLOODSUCKING || BloodsuckTimer > 0;
	}

	/// <summary>
	/// Draws the mosquito with six renderers: the base body, plus copies of monsterPrefab for back
	/// legs, back wings, front wings, front legs and a radiation glow.
	/// </summary>
	private class MosquitoView : MonsterView {
		MosquitoModel mosquitoModel;

		public float frame = 0f;
		public float wingFrame = 0;
		public float inflatedFrame = 0;

		Component frontWingsPrefab;
		SpriteRenderer frontWingsRenderer;
		Component backWingsPrefab;
		SpriteRenderer backWingsRenderer;

		Component frontLegsPrefab;
		SpriteRenderer frontLegsRenderer;
		Component backLegsPrefab;
		SpriteRenderer backLegsRenderer;

		Component radiationPrefab;
		SpriteRenderer radiationRenderer;

		public MosquitoView(MosquitoModel monsterModel, float startX, float startY): base(monsterModel, startX, startY) {
			mosquitoModel = monsterModel;

			frontWingsPrefab = UnityEngine.Object.Instantiate(monsterModel.level.gm.monsterPrefab, new Vector3(startX, startY), Quaternion.identity);
			backWingsPrefab = UnityEngine.Object.Instantiate(monsterModel.level.gm.monsterPrefab, new Vector3(startX, startY), Quaternion.identity);

			frontWingsRenderer = frontWingsPrefab.GetComponent<SpriteRenderer>();
			backWingsRenderer = backWingsPrefab.GetComponent<SpriteRenderer>();

			frontWingsRenderer.sortingLayerName = spriteRenderer.sortingLayerName;
			backWingsRenderer.sortingLayerName = spriteRenderer.sortingLayerName;

			frontLegsPrefab = UnityEngine.Object.Instantiate(monsterModel.level.gm.monsterPrefab, new Vector3(startX, startY), Quaternion.identity);
			backLegsPrefab = UnityEngine.Object.Instantiate(monsterModel.level.gm.monsterPrefab, new Vector3(startX, startY), Quaternion.identity);

			frontLegsRenderer = frontLegsPrefab.GetComponent<SpriteRenderer>();
			backLegsRenderer = backLegsPrefab.GetComponent<SpriteRenderer>();

			frontLegsRenderer.sortingLayerName = spriteRenderer.sortingLayerName;
			backLegsRenderer.sortingLayerName = spriteRenderer.sortingLayerName;

			radiationPrefab = UnityEngine.Object.Instantiate(monsterModel.level.gm.monsterPrefab, new Vector3(startX, startY), Quaternion.identity);
			radiationRenderer = radiationPrefab.GetComponent<SpriteRenderer>();
			radiationRenderer.sortingLayerName = spriteRenderer.sortingLayerName;
			
			// Stacks the parts back to front: back legs at base, back wings +1, body +2, front
			// wings +3, front legs +4, radiation +5.
			int baseSortingOrder = spriteRenderer.sortingOrder;
			backLegsRenderer.sortingOrder = baseSortingOrder;
			backWingsRenderer.sortingOrder = baseSortingOrder + 1;

			spriteRenderer.sortingOrder = baseSortingOrder + 2;

			frontWingsRenderer.sortingOrder = baseSortingOrder + 3;
			frontLegsRenderer.sortingOrder = baseSortingOrder + 4;

			radiationRenderer.sortingOrder = baseSortingOrder + 5;

			MonsterView.maxMonsterId += 4;
		}

		public override void Update() {
			
			float ticksPerFrame = Time.deltaTime/Time.fixedDeltaTime;

			monsterPrefab.transform.position = monsterModel.GetInterpolatedUpdatePosition();

			if (mosquitoModel.facingRight)
				spriteRenderer.flipX = true;
			else
				spriteRenderer.flipX = false;

			// Hides every extra part first, then each state branch enables only the parts it uses;
			// dead and bloodsucking show the body alone.
			backWingsRenderer.enabled = false;
			frontWingsRenderer.enabled = false;

			backLegsRenderer.enabled = false;
			frontLegsRenderer.enabled = false;

			radiationRenderer.enabled = false;

			forceHighlightAlpha = 0f;
			forceTint = Color.black;

			// Resets front wing order each frame because the inflated branch raises it to +7.
			frontWingsRenderer.sortingOrder = spriteRenderer.sortingOrder + 3;

			// -1 means keep the renderer's current sprite.
			int mosquitoSpriteIndex = -1;
			int wingSpriteIndex = -1;
			int wingSpriteIndex2 = -1;
			int legsSpriteIndex = -1;
			int legsSpriteIndex2 = -1;
			if(mosquitoModel.dead) {
				mosquitoSpriteIndex = 19;

				// A dead mosquito faces the way it is being knocked.
				if(monsterModel.velocity.x < 0) {
					spriteRenderer.flipX = true;
				} else {
					spriteRenderer.flipX = false;
				}
			} else if(mosquitoModel.behaviorState == BehaviorStates.INFLATED) {
				frontWingsRenderer.sortingOrder = spriteRenderer.sortingOrder + 7;
				frontWingsRenderer.enabled = true;

				// Shows each of the first three sprites for 4 ticks, then holds on the last one.
				inflatedFrame += ticksPerFrame;
				if(inflatedFrame < 4) {
					mosquitoSpriteIndex = 37;
					wingSpriteIndex = 41;
				} else if(inflatedFrame < 8) {
					mosquitoSpriteIndex = 38;
					wingSpriteIndex  = 42;
				} else if (inflatedFrame < 12) {
					mosquitoSpriteIndex = 39;
					wingSpriteIndex = 43;
				} else {
					mosquitoSpriteIndex = 40;
					wingSpriteIndex = 44;
				}
			} else if (mosquitoModel.behaviorState == BehaviorStates.BLOODSUCKING) {
				// A 30-tick cycle with 10 ticks per body sprite; it shares frame with the hover
				// cycle.
				frame += ticksPerFrame;
				if (frame > 30)
					frame -= 30;

				if (frame < 10)
					mosquitoSpriteIndex = 20;
				else if (frame < 20)
					mosquitoSpriteIndex = 21;
				else
					mosquitoSpriteIndex = 22;
			} else if(mosquitoModel.behaviorState == BehaviorStates.IDLE || mosquitoModel.behaviorState == BehaviorStates.LEAVING) {
				backWingsRenderer.enabled = true;
				frontWingsRenderer.enabled = true;

				backLegsRenderer.enabled = true;
				frontLegsRenderer.enabled = true;

				// A 40-tick cycle with 10 ticks per step; the back legs return to their middle
				// sprite on the fourth step.
				frame += ticksPerFrame;
				if(frame > 40)
					frame -= 40;

				if(mosquitoModel.mosquitoType == MosquitoTypes.NORMAL || mosquitoModel.mosquitoType == MosquitoTypes.SUMMONED || mosquitoModel.mosquitoType == MosquitoTypes.RED) {
					if(frame < 10) {
						mosquitoSpriteIndex = 0;
						legsSpriteIndex = 4;
						legsSpriteIndex2 = 11;
					} else if(frame < 20) {
						mosquitoSpriteIndex = 1;
						legsSpriteIndex = 5;
						legsSpriteIndex2 = 12;
					} else if(frame < 30) {
						mosquitoSpriteIndex = 2;
						legsSpriteIndex = 6;
						legsSpriteIndex2 = 13;
					} else {
						mosquitoSpriteIndex = 3;
						legsSpriteIndex = 5;
						legsSpriteIndex2 = 14;
					}
				}
				// Irradiated Mosquitoes
				else {
					radiationRenderer.enabled = true;

					if (frame < 10) {
						mosquitoSpriteIndex = 23;
						legsSpriteIndex = 30;
						legsSpriteIndex2 = 27;
						radiationRenderer.sprite = mosquitoModel.level.gm.spriteManager.mosquito[45];
					} else if (frame < 20) {
						mosquitoSpriteIndex = 24;
						legsSpriteIndex = 31;
						legsSpriteIndex2 = 28;
						radiationRenderer.sprite = mosquitoModel.level.gm.spriteManager.mosquito[46];
					} else if (frame < 30) {
						mosquitoSpriteIndex = 25;
						legsSpriteIndex = 32;
						legsSpriteIndex2 = 29;
						radiationRenderer.sprite = mosquitoModel.level.gm.spriteManager.mosquito[47];
					} else {
						mosquitoSpriteIndex = 26;
						legsSpriteIndex = 31;
						legsSpriteIndex2 = 28;
						radiationRenderer.sprite = mosquitoModel.level.gm.spriteManager.mosquito[48];
					}

					Color c = radiationRenderer.color;
					// The radiation glow is drawn at 15% opacity.
					c.a = 0.15f;
					radiationRenderer.color = c;

					// Absorb magic animation
					if(mosquitoModel.AbsorbMagicTimer > 0) {
						// Example: with the timer at 8, the tint is a 0.5 grey, fading to black as
						// the timer reaches 0.
						float brightness = mosquitoModel.AbsorbMagicTimer / 16;
						forceTint = new Color(brightness, brightness, brightness);
					}
				}

				// Wings cycle every 4 ticks, one sprite per tick, with front and back wings in
				// step.
				wingFrame += ticksPerFrame;
				if(wingFrame > 4)
					wingFrame -= 4;

				if(wingFrame < 1)
					wingSpriteIndex = 15;
				else if(wingFrame < 2)
					wingSpriteIndex = 16;
				else if(wingFrame < 3)
					wingSpriteIndex = 17;
				else
					wingSpriteIndex = 18;

				// Wing vibration
				
				if (wingFrame < 1)
					wingSpriteIndex2 = 7;
				else if (wingFrame < 2)
					wingSpriteIndex2 = 8;
				else if (wingFrame < 3)
					wingSpriteIndex2 = 9;
				else
					wingSpriteIndex2 = 10;
				
			}

			// Copies the body's position, scale and flip to each part every frame.
			frontWingsPrefab.transform.position = monsterPrefab.transform.position;
			frontWingsPrefab.transform.localScale = monsterPrefab.transform.localScale;
			frontWingsRenderer.flipX = spriteRenderer.flipX;

			backWingsPrefab.transform.position = monsterPrefab.transform.position;
			backWingsPrefab.transform.localScale = monsterPrefab.transform.localScale;
			backWingsRenderer.flipX = spriteRenderer.flipX;

			frontLegsPrefab.transform.position = monsterPrefab.transform.position;
			frontLegsPrefab.transform.localScale = monsterPrefab.transform.localScale;
			frontLegsRenderer.flipX = spriteRenderer.flipX;

			backLegsPrefab.transform.position = monsterPrefab.transform.position;
			backLegsPrefab.transform.localScale = monsterPrefab.transform.localScale;
			backLegsRenderer.flipX = spriteRenderer.flipX;

			radiationPrefab.transform.position = monsterPrefab.transform.position;
			radiationPrefab.transform.localScale = monsterPrefab.transform.localScale;
			radiationRenderer.flipX = spriteRenderer.flipX;

			if(mosquitoSpriteIndex > -1) {
				spriteRenderer.sprite = mosquitoModel.level.gm.spriteManager.mosquito[mosquitoSpriteIndex];
			}

			if(wingSpriteIndex > -1) {
				frontWingsRenderer.sprite = mosquitoModel.level.gm.spriteManager.mosquito[wingSpriteIndex];
			}			

			if(wingSpriteIndex2 > -1) {
				backWingsRenderer.sprite = mosquitoModel.level.gm.spriteManager.mosquito[wingSpriteIndex2];
			}

			// Front legs take legsSpriteIndex2 and back legs take legsSpriteIndex.
			if(legsSpriteIndex2 > -1) {
				frontLegsRenderer.sprite = mosquitoModel.level.gm.spriteManager.mosquito[legsSpriteIndex2];
			}

			if(legsSpriteIndex > -1) {
				backLegsRenderer.sprite = mosquitoModel.level.gm.spriteManager.mosquito[legsSpriteIndex];
			}

			string originalMonsterSpriteName = null;
			string originalWingSpriteName = null;

			// RED shifts indices into its own range: for example body 0 to 59, 19 to 67, 21 to 50,
			// 38 to 64, and legs 5 to 53 and 13 to 57. Wings are not shifted, and the saved names
			// are non-null only for RED.
			if(mosquitoModel.mosquitoType == MosquitoTypes.RED) {
				originalMonsterSpriteName = spriteRenderer.name;
				originalWingSpriteName = spriteRenderer.name;

				if (mosquitoSpriteIndex >= 0 && mosquitoSpriteIndex <= 3)
					mosquitoSpriteIndex += 59;
				if (mosquitoSpriteIndex == 19)
					mosquitoSpriteIndex = 67;
				if (mosquitoSpriteIndex >= 20 &&  mosquitoSpriteIndex <= 22)
					mosquitoSpriteIndex += 29;
				if (mosquitoSpriteIndex >= 37 && mosquitoSpriteIndex <= 40)
					mosquitoSpriteIndex += 26;

				if (legsSpriteIndex >= 4 && legsSpriteIndex <= 6)
					legsSpriteIndex += 48;

				if (legsSpriteIndex2 >= 11 && legsSpriteIndex2 <= 14)
					legsSpriteIndex2 += 44;

				if(mosquitoSpriteIndex > -1) {
					spriteRenderer.sprite = mosquitoModel.level.gm.spriteManager.mosquito[mosquitoSpriteIndex];
				}				

				if(legsSpriteIndex2 > -1) {
					frontLegsRenderer.sprite = mosquitoModel.level.gm.spriteManager.mosquito[legsSpriteIndex2];
				}
				if(legsSpriteIndex > -1) {
					backLegsRenderer.sprite = mosquitoModel.level.gm.spriteManager.mosquito[legsSpriteIndex];
				}
			}

			if(mosquitoModel.BlinkingInvulnerableTimer > 0) {
				// Example: a timer of 5.3 truncates to the odd number 5, so the body, legs and
				// wings are hidden that frame; the radiation glow is not touched here.
				if((int)mosquitoModel.BlinkingInvulnerableTimer%2 == 0)
					spriteRenderer.enabled = true;
				else {
					spriteRenderer.enabled = false;
					frontLegsRenderer.enabled = false;
					backLegsRenderer.enabled = false;
					frontWingsRenderer.enabled = false;
					backWingsRenderer.enabled = false;
				}
			} else {
				spriteRenderer.enabled = true;
			}

			Color ambientLightColor = mosquitoModel.level.view.GetLightingTint(monsterPrefab.transform.position, mosquitoModel);
			// Alpha is zeroed so that adding the tint changes only the colour channels of the
			// ambient colour.
			Color chrisForceTint = new Color(forceTint.r, forceTint.g, forceTint.b, 0);
			if(mosquitoModel.shade) {
				frontWingsRenderer.material.SetColor("_AmbientColor", mosquitoModel.level.chrisAmbientLightColor + chrisForceTint);
				frontWingsRenderer.material.SetColor("_LightColor", ambientLightColor);
				backWingsRenderer.material.SetColor("_AmbientColor", mosquitoModel.level.chrisAmbientLightColor + chrisForceTint);
				backWingsRenderer.material.SetColor("_LightColor", ambientLightColor);

				frontLegsRenderer.material.SetColor("_AmbientColor", mosquitoModel.level.chrisAmbientLightColor + chrisForceTint);
				frontLegsRenderer.material.SetColor("_LightColor", ambientLightColor);
				backLegsRenderer.material.SetColor("_AmbientColor", mosquitoModel.level.chrisAmbientLightColor + chrisForceTint);
				backLegsRenderer.material.SetColor("_LightColor", ambientLightColor);
			}

			UpdateShadingAndLighting(originalMonsterSpriteName, originalWingSpriteName);
		}

		/// <summary>
		/// Destroys the extra part objects along with the base view.
		/// </summary>
		public override void Undraw() {
			base.Undraw();

			UnityEngine.Object.Destroy(frontWingsPrefab.gameObject);
			UnityEngine.Object.Destroy(backWingsPrefab.gameObject);
			UnityEngine.Object.Destroy(frontLegsPrefab.gameObject);	
			UnityEngine.Object.Destroy(backLegsPrefab.gameObject);

			if(radiationPrefab != null) {
				UnityEngine.Object.Destroy(radiationPrefab.gameObject);
			}
		}
	}
}
