/*
 * Runs a cat enemy in three colour variants that idles and patrols, raises an alarm when it sees
 * Chris, then throws ninja stars at him until it loses sight or has thrown too many. Move drives a
 * mode state machine: IDLE and WALK alternate on timers, CheckForAlert can switch either to ALARM,
 * and ALARM leads into SHOOT. In SHOOT, CheckForUnalert decides when to return to IDLE. The nested
 * view picks sprites from the colour, the mode and AnimationTimer. PlayAnimation can turn a cat
 * into a translucent "shade" that stays inert and harmless until its appear timer runs out, and
 * that can optionally wait for Chris to block. The black variant takes no damage from unreflected
 * hits and instead starts a level script and retaliates.
 */
using UnityEngine;

public class NinjaCatStarModel : MonsterModel
{
	public enum Colors
	{
		GRAY,
		YELLOW,
		BLACK
	}

	public enum Modes
	{
		IDLE,
		WALK,
		SHOOT,
		ALARM
	}

	private class NinjaCatStarView : MonsterView
	{
		private float frame;

		private Color origColor;

		private TilesModel.TileSoundClass soundClass;

		public NinjaCatStarView(MonsterModel monsterModel, float startX, float startY)
			: base(monsterModel, startX, startY)
		{
			origColor = spriteRenderer.color;
		}

		/// <summary>
		/// Sprites are drawn half a unit below the interpolated model position.
		/// </summary>
		public override void Update()
		{
			float deltaTimeRate = Time.deltaTime / Time.fixedDeltaTime;
			monsterPrefab.transform.position = monsterModel.GetInterpolatedUpdatePosition();
			Vector3 position = monsterPrefab.transform.position;
			position.y -= 0.5f;
			monsterPrefab.transform.position = position;
			NinjaCatStarModel ninjaCatStarModel = (NinjaCatStarModel)monsterModel;
			if (monsterModel.IsDead())
			{
				if (ninjaCatStarModel.color == Colors.GRAY)
				{
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.ninjaCat[15];
				}
				else if (ninjaCatStarModel.color == Colors.YELLOW)
				{
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.ninjaCat[32];
				}
				else if (ninjaCatStarModel.color == Colors.BLACK)
				{
					spriteRenderer.sprite = monsterModel.level.gm.spriteManager.ninjaCat[65];
				}
				if (monsterModel.velocity.x < 0f)
				{
					spriteRenderer.flipX = true;
				}
				else
				{
					spriteRenderer.flipX = false;
				}
			}
			else
			{
				if (ninjaCatStarModel.mode == Modes.IDLE)
				{
					// The idle cycle is 32 ticks long, with 8 ticks per frame in the order first,
					// second, third, second.
					frame += deltaTimeRate;
					if (frame > 32f)
					{
						frame -= 32f;
					}
					if (ninjaCatStarModel.color == Colors.GRAY)
					{
						if (frame < 8f)
						{
							spriteRenderer.sprite = monsterModel.level.gm.spriteManager.ninjaCat[0];
						}
						else if (frame < 16f)
						{
							spriteRenderer.sprite = monsterModel.level.gm.spriteManager.ninjaCat[1];
						}
						else if (frame < 24f)
						{
							spriteRenderer.sprite = monsterModel.level.gm.spriteManager.ninjaCat[2];
						}
						else
						{
							spriteRenderer.sprite = monsterModel.level.gm.spriteManager.ninjaCat[1];
						}
					}
					else if (ninjaCatStarModel.color == Colors.YELLOW)
					{
						if (frame < 8f)
						{
							spriteRenderer.sprite = monsterModel.level.gm.spriteManager.ninjaCat[17];
						}
						else if (frame < 16f)
						{
							spriteRenderer.sprite = monsterModel.level.gm.spriteManager.ninjaCat[18];
						}
						else if (frame < 24f)
						{
							spriteRenderer.sprite = monsterModel.level.gm.spriteManager.ninjaCat[19];
						}
						else
						{
							spriteRenderer.sprite = monsterModel.level.gm.spriteManager.ninjaCat[18];
						}
					}
					else if (ninjaCatStarModel.color == Colors.BLACK)
					{
						if (frame < 8f)
						{
							spriteRenderer.sprite = monsterModel.level.gm.spriteManager.ninjaCat[50];
						}
						else if (frame < 16f)
						{
							spriteRenderer.sprite = monsterModel.level.gm.spriteManager.ninjaCat[51];
						}
						else if (frame < 24f)
						{
							spriteRenderer.sprite = monsterModel.level.gm.spriteManager.ninjaCat[52];
						}
						else
						{
							spriteRenderer.sprite = monsterModel.level.gm.spriteManager.ninjaCat[51];
						}
					}
				}
				else if (ninjaCatStarModel.mode == Modes.WALK)
				{
					// The walk cycle is 30 ticks long, with six frames of 5 ticks each.
					frame += deltaTimeRate;
					if (frame > 30f)
					{
						frame -= 30f;
					}
					if (ninjaCatStarModel.color == Colors.GRAY)
					{
						if (frame < 5f)
						{
							spriteRenderer.sprite = monsterModel.level.gm.spriteManager.ninjaCat[3];
						}
						else if (frame < 10f)
						{
							spriteRenderer.sprite = monsterModel.level.gm.spriteManager.ninjaCat[4];
						}
						else if (frame < 15f)
						{
							spriteRenderer.sprite = monsterModel.level.gm.spriteManager.ninjaCat[5];
						}
						else if (frame < 20f)
						{
							spriteRenderer.sprite = monsterModel.level.gm.spriteManager.ninjaCat[6];
						}
						else if (frame < 25f)
						{
							spriteRenderer.sprite = monsterModel.level.gm.spriteManager.ninjaCat[7];
						}
						else
						{
							spriteRenderer.sprite = monsterModel.level.gm.spriteManager.ninjaCat[8];
						}
					}
					else if (ninjaCatStarModel.color == Colors.YELLOW)
					{
						if (frame < 5f)
						{
							spriteRenderer.sprite = monsterModel.level.gm.spriteManager.ninjaCat[20];
						}
						else if (frame < 10f)
						{
							spriteRenderer.sprite = monsterModel.level.gm.spriteManager.ninjaCat[21];
						}
						else if (frame < 15f)
						{
							spriteRenderer.sprite = monsterModel.level.gm.spriteManager.ninjaCat[22];
						}
						else if (frame < 20f)
						{
							spriteRenderer.sprite = monsterModel.level.gm.spriteManager.ninjaCat[23];
						}
						else if (frame < 25f)
						{
							spriteRenderer.sprite = monsterModel.level.gm.spriteManager.ninjaCat[24];
						}
						else
						{
							spriteRenderer.sprite = monsterModel.level.gm.spriteManager.ninjaCat[25];
						}
					}
					else if (ninjaCatStarModel.color == Colors.BLACK)
					{
						if (frame < 5f)
						{
							spriteRenderer.sprite = monsterModel.level.gm.spriteManager.ninjaCat[53];
						}
						else if (frame < 10f)
						{
							spriteRenderer.sprite = monsterModel.level.gm.spriteManager.ninjaCat[54];
						}
						else if (frame < 15f)
						{
							spriteRenderer.sprite = monsterModel.level.gm.spriteManager.ninjaCat[55];
						}
						else if (frame < 20f)
						{
							spriteRenderer.sprite = monsterModel.level.gm.spriteManager.ninjaCat[56];
						}
						else if (frame < 25f)
						{
							spriteRenderer.sprite = monsterModel.level.gm.spriteManager.ninjaCat[57];
						}
						else
						{
							spriteRenderer.sprite = monsterModel.level.gm.spriteManager.ninjaCat[58];
						}
					}
				}
				else if (ninjaCatStarModel.mode == Modes.ALARM)
				{
					if (ninjaCatStarModel.color == Colors.GRAY)
					{
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.ninjaCat[66];
					}
					else
					{
						spriteRenderer.sprite = monsterModel.level.gm.spriteManager.ninjaCat[67];
					}
				}
				else if (ninjaCatStarModel.mode == Modes.SHOOT)
				{
					// throwingRight flips after every throw, so consecutive throws alternate
					// between two three-frame sets. Each set shows frames for 0 to 4, 4 to 8 and 8
					// or more ticks of AnimationTimer.
					if (ninjaCatStarModel.color == Colors.GRAY)
					{
						if (ninjaCatStarModel.throwingRight)
						{
							if (ninjaCatStarModel.AnimationTimer < 4f)
							{
								spriteRenderer.sprite = monsterModel.level.gm.spriteManager.ninjaCat[9];
							}
							else if (ninjaCatStarModel.AnimationTimer < 8f)
							{
								spriteRenderer.sprite = monsterModel.level.gm.spriteManager.ninjaCat[10];
							}
							else
							{
								spriteRenderer.sprite = monsterModel.level.gm.spriteManager.ninjaCat[11];
							}
						}
						else if (ninjaCatStarModel.AnimationTimer < 4f)
						{
							spriteRenderer.sprite = monsterModel.level.gm.spriteManager.ninjaCat[12];
						}
						else if (ninjaCatStarModel.AnimationTimer < 8f)
						{
							spriteRenderer.sprite = monsterModel.level.gm.spriteManager.ninjaCat[13];
						}
						else
						{
							spriteRenderer.sprite = monsterModel.level.gm.spriteManager.ninjaCat[14];
						}
					}
					else if (ninjaCatStarModel.color == Colors.YELLOW)
					{
						if (ninjaCatStarModel.throwingRight)
						{
							if (ninjaCatStarModel.AnimationTimer < 4f)
							{
								spriteRenderer.sprite = monsterModel.level.gm.spriteManager.ninjaCat[26];
							}
							else if (ninjaCatStarModel.AnimationTimer < 8f)
							{
								spriteRenderer.sprite = monsterModel.level.gm.spriteManager.ninjaCat[27];
							}
							else
							{
								spriteRenderer.sprite = monsterModel.level.gm.spriteManager.ninjaCat[28];
							}
						}
						else if (ninjaCatStarModel.AnimationTimer < 4f)
						{
							spriteRenderer.sprite = monsterModel.level.gm.spriteManager.ninjaCat[29];
						}
						else if (ninjaCatStarModel.AnimationTimer < 8f)
						{
							spriteRenderer.sprite = monsterModel.level.gm.spriteManager.ninjaCat[30];
						}
						else
						{
							spriteRenderer.sprite = monsterModel.level.gm.spriteManager.ninjaCat[31];
						}
					}
					else if (ninjaCatStarModel.color == Colors.BLACK)
					{
						if (ninjaCatStarModel.throwingRight)
						{
							if (ninjaCatStarModel.AnimationTimer < 4f)
							{
								spriteRenderer.sprite = monsterModel.level.gm.spriteManager.ninjaCat[59];
							}
							else if (ninjaCatStarModel.AnimationTimer < 8f)
							{
								spriteRenderer.sprite = monsterModel.level.gm.spriteManager.ninjaCat[60];
							}
							else
							{
								spriteRenderer.sprite = monsterModel.level.gm.spriteManager.ninjaCat[61];
							}
						}
						else if (ninjaCatStarModel.AnimationTimer < 4f)
						{
							spriteRenderer.sprite = monsterModel.level.gm.spriteManager.ninjaCat[62];
						}
						else if (ninjaCatStarModel.AnimationTimer < 8f)
						{
							spriteRenderer.sprite = monsterModel.level.gm.spriteManager.ninjaCat[63];
						}
						else
						{
							spriteRenderer.sprite = monsterModel.level.gm.spriteManager.ninjaCat[64];
						}
					}
				}
				if (!ninjaCatStarModel.facingRight)
				{
					spriteRenderer.flipX = false;
				}
				else
				{
					spriteRenderer.flipX = true;
				}
			}
			// The "Yellow" prefix is six characters long, so the rest of the sprite name is passed
			// to the shading call.
			string yellowSpriteName = null;
			if (spriteRenderer.sprite.name.StartsWith("Yellow"))
			{
				yellowSpriteName = spriteRenderer.sprite.name.Substring(6);
			}
			if (ninjaCatStarModel.BlinkingInvulnerableTimer > 0f)
			{
				if ((int)ninjaCatStarModel.BlinkingInvulnerableTimer % 2 == 0)
				{
					spriteRenderer.enabled = true;
				}
				else
				{
					spriteRenderer.enabled = false;
				}
			}
			else
			{
				spriteRenderer.enabled = true;
			}
			// shadeFade shrinks as ShadeAppearedTimer counts down, so the shade grows more opaque
			// and brighter. For example, at 30 ticks the fade is 0.25 and the alpha is 0.3, and at
			// 0 ticks the alpha is 0.55 with the original colour. Nothing in this class clears
			// isShade, so a shade stays at that alpha.
			if (ninjaCatStarModel.isShade)
			{
				float shadeFade = 0.5f * (ninjaCatStarModel.ShadeAppearedTimer / 60f);
				float alpha = 0.55f - shadeFade;
				spriteRenderer.color = new Color(origColor.r - shadeFade * 2f, origColor.g - shadeFade * 2f, origColor.b - shadeFade, alpha);
			}
			UpdateShadingAndLighting(null, yellowSpriteName);
		}

		public override void Undraw()
		{
			base.Undraw();
		}
	}

	public const float CAT_WIDTH = 0.8f;

	public const float CAT_HEIGHT = 1.4f;

	public bool facingRight;

	public Colors color;

	public Modes mode;

	public float AnimationTimer;

	public bool FiredStar;

	public float AngryTimer;

	public bool isShade;

	public float ShadeAppearedTimer;

	public int starsThrown;

	public bool waitingOnBlock;

	public bool throwingRight = true;

	/// <summary>
	/// When left is true, facingRight keeps its default of false. Yellow and black cats have 3 hp,
	/// and grey cats have 1.
	/// </summary>
	public NinjaCatStarModel(LevelModel level, float startX, float startY, bool left, Colors color, string tag)
		: base(level, startX, startY)
	{
		dead = false;
		type = "ninja_cat_star";
		shadowScale = 1f;
		if (!left)
		{
			facingRight = true;
		}
		this.color = color;
		this.tag = tag;
		if (color == Colors.YELLOW)
		{
			hp = 3f;
			maxHp = 3f;
		}
		else if (color == Colors.BLACK)
		{
			hp = 3f;
			maxHp = 3f;
		}
		else
		{
			hp = 1f;
			maxHp = 1f;
		}
	}

	public override void Damage(Pow pow)
	{
		if (BlinkingInvulnerableTimer > 0f)
		{
			return;
		}
		if (ShadeAppearedTimer > 0f)
		{
			return;
		}
		if (!dead)
		{
			// Unreflected hits on a black cat cost no hp and set no invulnerability. They only
			// start the level's custom script and make the cat face Chris and shoot for at least
			// six throw cycles.
			if (color == Colors.BLACK && !pow.reflected)
			{
				level.StartCustomScript1();
				facingRight = level.chris.position.x > position.x;
				AngryTimer = 6f;
				AnimationTimer = 0f;
				mode = Modes.SHOOT;
				throwingRight = true;
			}
			else
			{
				PlayDamageSound();
				hp -= pow.damage;
				if (hp <= 0f)
				{
					velocity.x = pow.xforce * 0.75f;
					velocity.y = pow.yforce * 0.75f;
					dead = true;
				}
				else
				{
					// A hit that does not kill makes the cat blink, turn toward Chris and start
					// shooting at once, skipping the alarm.
					BlinkingInvulnerableTimer = pow.iframes;
					facingRight = level.chris.position.x > position.x;
					AngryTimer = 6f;
					AnimationTimer = 0f;
					mode = Modes.SHOOT;
					throwingRight = true;
				}
			}
		}
	}

	public override bool IsImmuneToHits(Pow pow)
	{
		if (ShadeAppearedTimer > 0f)
		{
			return true;
		}
		if (BlinkingInvulnerableTimer > 0f)
		{
			return true;
		}
		// Reflected pows are never treated as immune by the base check once the timer checks have
		// passed, so a reflected star can always land.
		if (pow.reflected)
		{
			return false;
		}
		return base.IsImmuneToHits(pow);
	}

	public override void Draw()
	{
		view = new NinjaCatStarView(this, position.x, position.y);
	}

	public override Rect GetHitbox()
	{
		Rect result = new Rect(position.x - 0.4f, position.y, 0.8f, 1.4f);
		return result;
	}

	private void CheckForAlert()
	{
		// The cat only notices Chris on the side it is facing. When Chris has the same x as the
		// cat, one of the two checks always returns, so the alert never fires.
		if (level.chris.position.x >= position.x && !facingRight)
		{
			return;
		}
		if (level.chris.position.x <= position.x && facingRight)
		{
			return;
		}
		// The camera margins used here are the same as in CheckForUnalert, so a cat alerts and
		// unalerts against the same on-screen bounds.
		if (!level.IsInCameraStrict(this, 0f, 0.1f, 1f, 0.1f))
		{
			return;
		}
		Rect hitbox = GetHitbox();
		Rect chrisHitbox = level.chris.GetHitbox();
		// The eye is at position.y + 0.6 and the target is Chris's hitbox center raised by 0.3.
		// The same two points are used for the unalert check and for aiming stars.
		Vector2 chrisPoint = new Vector2(chrisHitbox.center.x, chrisHitbox.center.y + 0.3f);
		Vector2 eyePoint = new Vector2(hitbox.center.x, hitbox.center.y - 0.1f);
		if (!level.tiles.IsLineObstructed(eyePoint, chrisPoint))
		{
			SoundManager.PlaySound(level.gm.soundManager.meowSound, view.audioSource, 0.5f, 0.5f, 1.3f, 1.5f, true, position);
			AnimationTimer = 0f;
			mode = Modes.ALARM;
			throwingRight = true;
			// The exclamation particle rises at speed 2 with no gravity and fades out over 20
			// ticks.
			ParticleModel particleModel = new ParticleModel("Exclamation Point", level, position.x, position.y);
			particleModel.forceLeft = facingRight;
			particleModel.forceRight = !facingRight;
			particleModel.velocity = new Vector2(0f, 2f);
			particleModel.timeToLive = 20f;
			particleModel.ay = 0f;
			particleModel.fadeOut = true;
			level.AddParticle(particleModel);
		}
	}

	private void CheckForUnalert()
	{
		bool shouldUnalert = false;
		if (level.chris.position.x >= position.x && !facingRight)
		{
			shouldUnalert = true;
		}
		if (level.chris.position.x <= position.x && facingRight)
		{
			shouldUnalert = true;
		}
		if (!level.IsInCameraStrict(this, 0f, 0.1f, 1f, 0.1f))
		{
			shouldUnalert = true;
		}
		if (!shouldUnalert)
		{
			Rect hitbox = GetHitbox();
			Rect chrisHitbox = level.chris.GetHitbox();
			Vector2 chrisPoint = new Vector2(chrisHitbox.center.x, chrisHitbox.center.y + 0.3f);
			Vector2 eyePoint = new Vector2(hitbox.center.x, hitbox.center.y - 0.1f);
			if (level.tiles.IsLineObstructed(eyePoint, chrisPoint))
			{
				shouldUnalert = true;
			}
		}
		// After the 16th star the cat gives up and turns away. Resetting starsThrown gives the
		// next alert a fresh count.
		if (starsThrown > 15)
		{
			shouldUnalert = true;
			facingRight = !facingRight;
		}
		if (shouldUnalert)
		{
			AnimationTimer = 0f;
			mode = Modes.IDLE;
			starsThrown = 0;
		}
	}

	public override void Move(bool blockControls)
	{
		float deltaTimeRate = Time.deltaTime / Time.fixedDeltaTime;
		// A waiting shade does nothing, not even physics, until Chris is blocking and not
		// punching. It then poofs into view, and its 72-tick appear timer starts counting down on
		// the following steps.
		if (waitingOnBlock)
		{
			if (level.chris.Blocking && level.chris.PunchTimer <= 0f)
			{
				waitingOnBlock = false;
				Util.AddTransformationPoofs(level, GetHitbox(), false);
				SoundManager.PlaySound(level.gm.soundManager.poofSound, view.audioSource, 0.8f, 0.8f, 0.95f, 1.05f, true, position);
			}
			return;
		}
		// While the appear timer runs, the cat skips all behaviour, smoke and FixedUpdateMovement,
		// and stays harmless through CanHurtChris.
		if (ShadeAppearedTimer > 0f)
		{
			ShadeAppearedTimer -= deltaTimeRate;
			return;
		}
		if (!dead)
		{
			if (BlinkingInvulnerableTimer > 0f)
			{
				BlinkingInvulnerableTimer -= deltaTimeRate;
				if (BlinkingInvulnerableTimer < 0f)
				{
					BlinkingInvulnerableTimer = 0f;
				}
			}
			if (mode == Modes.IDLE)
			{
				velocity = new Vector2(0f, 0f);
				AnimationTimer += deltaTimeRate;
				// Idle lasts 64 ticks and walking lasts 80, and CheckForAlert runs in both modes.
				if (AnimationTimer >= 64f)
				{
					mode = Modes.WALK;
					AnimationTimer = 0f;
				}
				CheckForAlert();
			}
			else if (mode == Modes.WALK)
			{
				AnimationTimer += deltaTimeRate;
				if (facingRight)
				{
					velocity.x = 4f;
				}
				else
				{
					velocity.x = -4f;
				}
				// Each probe looks 0.05 beyond the hitbox side. A solid tile at position.y + 0.5
				// counts as a wall, and no solid tile at position.y - 0.3 counts as a ledge.
				// Either one reverses the walk.
				bool wallLeft = level.tiles.getObstacle(position.x - 0.4f - 0.05f, position.y + 0.5f, false, true, false);
				bool ledgeLeft = (!level.tiles.getObstacle(position.x - 0.4f - 0.05f, position.y - 0.3f, false, true, false));
				bool wallRight = level.tiles.getObstacle(position.x + 0.4f + 0.05f, position.y + 0.5f, false, true, false);
				bool ledgeRight = (!level.tiles.getObstacle(position.x + 0.4f + 0.05f, position.y - 0.3f, false, true, false));
				if ((velocity.x < 0f && (wallLeft || ledgeLeft)) || (velocity.x > 0f && (wallRight || ledgeRight)))
				{
					facingRight = !facingRight;
					velocity.x *= -1f;
				}
				if (AnimationTimer >= 80f)
				{
					mode = Modes.IDLE;
					AnimationTimer = 0f;
				}
				CheckForAlert();
			}
			else if (mode == Modes.ALARM)
			{
				velocity = new Vector2(0f, 0f);
				AnimationTimer += deltaTimeRate;
				facingRight = level.chris.position.x > position.x;
				// AnimationTimer is not reset when ALARM ends, so SHOOT starts at a value above 9.
				// The first star is then thrown on SHOOT's first step, because the 6-tick
				// threshold has already passed.
				if (AnimationTimer > 9f)
				{
					mode = Modes.SHOOT;
				}
			}
			else if (mode == Modes.SHOOT)
			{
				velocity = new Vector2(0f, 0f);
				AnimationTimer += deltaTimeRate;
				facingRight = level.chris.position.x > position.x;
				// Each 12-tick cycle throws one star, 0.4 to the facing side and 1.25 up, aimed at
				// Chris's hitbox center plus 0.3 at speed 16.
				if (AnimationTimer > 6f && !FiredStar)
				{
					Rect hitbox = level.chris.GetHitbox();
					FiredStar = true;
					NinjaStarModel ninjaStarModel = new NinjaStarModel(level, position.x + (facingRight ? 0.4f : (-0.4f)), position.y + 1.25f);
					Vector2 starTarget = new Vector2(hitbox.center.x, hitbox.center.y + 0.3f);
					ninjaStarModel.velocity = (starTarget - (Vector2)ninjaStarModel.position).normalized * 16f;
					level.AddMonster(ninjaStarModel);
					SoundManager.PlaySound(level.gm.soundManager.superBounceStartSound, view.audioSource2, 0.8f, 0.8f, 1.3f, 1.4f, true, position);
					starsThrown++;
				}
				if (AnimationTimer > 12f)
				{
					// AngryTimer drops by one step's rate per 12-tick cycle, not per step. At a
					// rate of 1, an AngryTimer of 6 delays unalert checks for six cycles.
					if (AngryTimer > 0f)
					{
						AngryTimer -= deltaTimeRate;
					}
					if (AngryTimer <= 0f)
					{
						CheckForUnalert();
					}
					AnimationTimer = 0f;
					FiredStar = false;
					throwingRight = !throwingRight;
				}
			}
		}
		else
		{
			// Dead cats fall under the same 0.75-per-step gravity, capped at a fall speed of 14.
			velocity.y -= 1f * deltaTimeRate * 0.75f;
			if (velocity.y < -14f)
			{
				velocity.y = -14f;
			}
		}
		// Black cats give off smoke every active step, including after death, but not while
		// waiting or appearing as a shade.
		if (color == Colors.BLACK)
		{
			EmitSmoke();
		}
		FixedUpdateMovement();
	}

	private void EmitSmoke()
	{
		// Each smoke puff spawns at a random point within the 0.8 by 1.4 hitbox area and drifts up
		// at speed 1 to 1.6.
		ParticleModel particleModel = new ParticleModel("Smoke", level, position.x - 0.4f + Random.Range(0f, 0.8f), position.y + Random.Range(0f, 1.4f));
		particleModel.velocity.x = velocity.x / 4f;
		particleModel.velocity.y = Random.Range(1f, 1.6f);
		particleModel.fadeOut = true;
		particleModel.ay = 0f;
		particleModel.alpha = 0.4f;
		particleModel.multiplyScale = 1.1f;
		particleModel.timeToLive = 12f;
		particleModel.scale = 0.4f;
		level.AddParticle(particleModel);
	}

	public override void OnDamageChris()
	{
	}

	public override void PlayAnimation(string animationName)
	{
		if (animationName == "Shade")
		{
			isShade = true;
			ShadeAppearedTimer = 72f;
			facingRight = level.chris.position.x > position.x;
			Util.AddTransformationPoofs(level, GetHitbox(), false);
			SoundManager.PlaySound(level.gm.soundManager.poofSound, view.audioSource, 0.8f, 0.8f, 0.95f, 1.05f, true, position);
		}
		else if (animationName == "ShadeWait")
		{
			isShade = true;
			ShadeAppearedTimer = 72f;
			facingRight = level.chris.position.x > position.x;
			waitingOnBlock = true;
		}
	}

	public override void Deactivate()
	{
		// Shades skip the base deactivation. When the last living monster is a dead shade, its
		// removal starts the level's custom script.
		if (!isShade)
		{
			base.Deactivate();
		}
		if (dead)
		{
			level.RemoveMonster(this);
			if (isShade && level.NoAliveMonsters())
			{
				level.StartCustomScript1();
			}
		}
	}

	public override MonsterModel.Sharpness GetSharpness()
	{
		return MonsterModel.Sharpness.SHARP;
	}

	public override bool CanHurtChris()
	{
		// A shade cannot hurt Chris until its appear timer has run out.
		return ShadeAppearedTimer <= 0f;
	}

	public override bool BlocksSpells()
	{
		if (color == Colors.BLACK)
		{
			return false;
		}
		return base.BlocksSpells();
	}
}
