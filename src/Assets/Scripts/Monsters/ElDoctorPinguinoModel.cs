/*
 * Runs a hovering boss that either acts out scripted poses or fights, and composes its layered
 * on-screen look. Scripts drive it through PlayAnimation, and the "Fight" command starts combat.
 * Move runs every frame, scaled by deltaTimeRate. In combat, ChooseNextMove switches between a
 * 60-tick pause and a weighted random attack. Each attack's Move* method hands control back
 * through ChooseNextMove when it finishes. Damage is ignored outside combat, and lost hp sets off
 * gas tanks looked up by name in level.monsterMap. The nested view reads the model's state,
 * AnimationFrame, AimingAngle and BSOD fields each frame to choose sprites for five extra layers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

/// <summary>
/// The model starts in IDLE, which is not a combat state, so it takes no damage and does not hurt
/// Chris until a script sends "Fight".
/// </summary>
public class ElDoctorPinguinoModel : MonsterModel {
    /// <summary>
    /// GetHitbox uses this as the hitbox width and offsets it by half (1.3), so the box is centred
    /// on position.x.
    /// </summary>
    public const float PINGUINO_MONSTER_WIDTH = 2.6f;
    public const float PINGUINO_MONSTER_HEIGHT = 1.9f;
    
    /// <summary>
    /// InCombat treats CROSSING, FIRING_1, FIRING_2, STRAFING, BREAKDOWN and PAUSING as combat. The
    /// other six states are scripted, dying or finished.
    /// </summary>
    private enum BehaviorStates {
        IDLE,
        POSING,
        TYPING,
        FLAPPING,
        CROSSING,
        FIRING_1,
        FIRING_2,
        STRAFING,
        BREAKDOWN,
        EXPLODING,
        PAUSING,
        DEFEATED
    }
	
    
    private BehaviorStates behaviorState = BehaviorStates.IDLE;
    /// <summary>
    /// Holds the move that came before the current PAUSING, so ChooseNextMove can avoid repeating a
    /// crossing, strafe or breakdown.
    /// </summary>
    private BehaviorStates prevState = BehaviorStates.FIRING_1;
    public bool facingRight = false;
    /// <summary>
    /// Seconds into a 4-second hover cycle, wrapped by subtracting 4.
    /// </summary>
    private float hoverFrame = 0f;
    /// <summary>
    /// Shared timer with a different meaning per state. It counts down during the PAUSING delay,
    /// the firing windups and strafe shots. It counts up during BREAKDOWN, POSING and DEFEATED, and
    /// the view keys sprites off it.
    /// </summary>
    private float AnimationFrame = 0f;
    /// <summary>
    /// Turns on spark and smoke effects in Move and the flashing monitor and fast glow in the view.
    /// Both the "BSOD" command and the breakdown attack set it.
    /// </summary>
    private bool isBSOD = false;
    /// <summary>
    /// Ticks left in the death explosion sequence, counted down by deltaTimeRate.
    /// </summary>
    private float ExplodingTimer = 0;
    private float DestinationX = 0f;
    /// <summary>
    /// Rect is a value type, so the list holds its own copy. GetMonsterPows therefore writes the
    /// rebuilt rect back into pows[0] on every call.
    /// </summary>
    private Rect penguinPow;
    private List<Rect> pows = new List<Rect>();
    /// <summary>
    /// Shots fired in the current firing move. It is reset to 0 when either firing move starts.
    /// </summary>
    private int ShotsFired = 0;
    /// <summary>
    /// Counts down once per Move call, not by deltaTimeRate. While it is above zero the view blinks
    /// the monitor layer.
    /// </summary>
    private int BSODTimer = 0;
    /// <summary>
    /// One-shot flags, so each tank phase in HandleCombatMovement fires only once per fight.
    /// </summary>
    private bool activatedRedTanks = false;
    private bool activatedGreenTanks = false;
    /// <summary>
    /// Gun direction in radians. PI points left. The view turns this into the gun sprite's
    /// rotation.
    /// </summary>
    public double AimingAngle = Math.PI;
    /// <summary>
    /// Set only by the "Watch Chris" command, and cleared by every other PlayAnimation call.
    /// </summary>
    private bool watchingChris = false; 
    /// <summary>
    /// Set by the "Weak" command. It disables both tank phases and sends the end of the explosion
    /// to StartCustomScript2 instead of the victory script.
    /// </summary>
    private bool weakMode = false;

    public ElDoctorPinguinoModel(LevelModel level, float startX, float startY) : base(level, startX, startY) {
        this.dead = false;
        this.type = "el_doctor_pinguino";
        this.shadowScale = 1f;
        hp = 40;
        maxHp = 40;
        // Mean mode doubles health from 40 to 80.
        if (level.gm.gameData.IsMeanMode()) {
            hp = 80;
            maxHp = 80;
        }

        pows.Add(penguinPow);
    }

    /// <summary>
    /// Only counts hits while in combat and not blinking. Hits that land too low only play a clink.
    /// A hit that takes hp to 0 or below clamps hp at 0, freezes the boss and starts a 120-tick
    /// explosion sequence.
    /// </summary>
    public override void Damage(Pow pow) {
        if (!this.InCombat()) {
            return;
        }

        if (this.BlinkingInvulnerableTimer > 0) {
            return;
        }

        // GetMonsterPows starts the penguin's rect at position.y + 0.4, so any hit whose top edge
        // stays below that line never reaches the penguin and counts as striking armour.
        if (pow.rect.yMax < position.y + 0.4f) {
            SoundManager.PlaySound(level.gm.soundManager.metalClinkSound, view.audioSource, 0.9f, 1f, 0.95f, 1.05f, true, position);
            return;
        }

        PlayDamageSound();
				
        this.level.bossHealthBarTarget = this;
        this.hp -= pow.damage;
        // The pow's iframes set how long IsImmuneToHits and the early return above block further
        // damage.
        this.BlinkingInvulnerableTimer = pow.iframes;
        if (this.hp <= 0) {
            this.hp = 0;
            this.velocity = new Vector2(0, 0f);
            behaviorState = BehaviorStates.EXPLODING;
            ExplodingTimer = 120;
            this.dead = true;
        }
    }

    public override bool IsImmuneToHits(Pow pow) {
        if (BlinkingInvulnerableTimer > 0) {
            return true;
        }

        return base.IsImmuneToHits(pow);
    }

    /// <summary>
    /// Must run before any PlayAnimation("BSOD"), the breakdown move or firing, because those use
    /// view.audioSource or view.audioSource2.
    /// </summary>
    public override void Draw() {
        view = new ElDoctorPinguinoView(this, this.position.x, this.position.y);
    }

    public override bool IsActive() {
        return true;
    }

    /// <summary>
    /// Spans 2.6 wide centred on x and vertically from y - 0.75 to y + 0.5. It just overlaps the
    /// bottom of the penguin rect, which starts at y + 0.4.
    /// </summary>
    public override Rect GetHitbox() {
        var legHitbox = new Rect(position.x - 1.3f, position.y - 0.75f, PINGUINO_MONSTER_WIDTH, 1.25f);
        return legHitbox;
    }
    
    public override bool CheckMonsterPowsAsHitbox() {
        return true;
    }

    /// <summary>
    /// Rebuilt from the current position on each call: 1 unit wide, centred on x, from y + 0.4 up
    /// to y + 1.9. For example, at position (10, 5) the rect covers x 9.5–10.5 and y 5.4–6.9.
    /// </summary>
    public override List<Rect> GetMonsterPows() {
        penguinPow.y = position.y + 0.4f;
        penguinPow.height = 1.5f;
        penguinPow.width = 1;
        penguinPow.x = position.x - penguinPow.width/2;
        pows[0] = penguinPow;
        return pows;
    }

    public override void Move(bool blockControls) {

        // Frame time as a multiple of the fixed step. With a 1/30 s frame and a 1/60 s fixed step
        // it is 2, so all tick counters here advance twice as far.
        var deltaTimeRate = Time.deltaTime / Time.fixedDeltaTime;
        
        if (BlinkingInvulnerableTimer > 0) {
            BlinkingInvulnerableTimer -= deltaTimeRate;
            if (BlinkingInvulnerableTimer < 0) {
                BlinkingInvulnerableTimer = 0;
            }
        }

        // The state guard keeps AnimationFrame from being reset each frame while Chris stays dead,
        // so the pose animation can play forward.
        if (this.level.chris.DeathState != ChrisModel.DeathStateEnum.ALIVE && behaviorState != BehaviorStates.POSING) {
            this.AnimationFrame = 0f;
            behaviorState = BehaviorStates.POSING;
        }

        if (behaviorState == BehaviorStates.EXPLODING) {
            // Truncating the timer means an explosion spawns on frames where its integer part is a
            // multiple of 6. At a rate of exactly 1 that is 120, 114, …, 6, which is 20
            // explosions. Other rates can hit the same integer on several frames or skip it.
            if (((int)(ExplodingTimer)) % 6 == 0) {
                CreateExplosion();
            }

            this.ExplodingTimer -= deltaTimeRate;
            if (this.ExplodingTimer <= 0) {
                this.ExplodingTimer = 0;
                if (!weakMode) {
                    level.StartVictoryScript();
                    behaviorState = BehaviorStates.DEFEATED;
                } else {
                    level.StartCustomScript2();
                    behaviorState = BehaviorStates.DEFEATED;
                }
            }
            
            // Returning here skips hovering, BSOD effects and FixedUpdateMovement, so the boss
            // stays frozen where it died.
            return;
        }

        this.hoverFrame += Time.deltaTime;
        if (hoverFrame > 4) {
            hoverFrame -= 4;
        }

        // The sine runs over the 4-second hoverFrame cycle. It is positive for the first 2 seconds
        // and negative for the next 2, so each frame nudges the boss up and then down by at most
        // 1/144 unit.
        float yOffset = (float)Math.Sin((hoverFrame / 2) * Mathf.PI) / 144f;
        position.y += yOffset;

        if (watchingChris) {
            facingRight = (level.chris.position.x > this.position.x);
        }
        
        // Runs in any state, including scripted ones, so a scripted "BSOD" sparks and smokes just
        // like the breakdown attack does.
        if (isBSOD) {
	        HandleBSODStuff();
        }

        // POSING and DEFEATED stand still but keep AnimationFrame counting up. The view uses it
        // for the pose sequence and for blinking once defeated.
        if (behaviorState == BehaviorStates.POSING || behaviorState == BehaviorStates.DEFEATED) {
            this.velocity = new Vector2(0, 0);
            AnimationFrame += deltaTimeRate;
        } else if (InCombat()) {
	        HandleCombatMovement(deltaTimeRate);
        }
        
        // Runs after velocity has been set for this frame by the state handling above.
        FixedUpdateMovement();
    }

    private void HandleBSODStuff() {
	    // Only decrements, and stops at 0. The sparks and smoke below keep going for as long as
	    // isBSOD is true.
	    if (BSODTimer > 0) {
		    BSODTimer--;
		    
	    }

	    // Unity's integer Random.Range excludes its upper bound, so this gives 0–5. That means a 1
	    // in 6 chance of a spark, 1 in 6 of smoke, and nothing the other 4 times.
	    int value = Random.Range(0, 6);
	    if (value == 0) {
		    Util.ThrowOffSpark(new Vector2(UnityEngine.Random.Range(position.x - 1.5f, position.x + 1.5f), UnityEngine.Random.Range(position.y + 0.4f, position.y + 0.8f)), level);
	    } else if (value == 1) {
		    ThrowOffSmoke();
	    }
    }
    public override void OnDamageChris() {
        
    }

    /// <summary>
    /// Gates Damage, BlocksSpells, CanBeLightninged, CanHurtChris and HandleCombatMovement, so
    /// during scripted states the boss is harmless and cannot be harmed.
    /// </summary>
    private bool InCombat() {
        return !(behaviorState == BehaviorStates.IDLE 
				|| behaviorState == BehaviorStates.POSING
				|| behaviorState == BehaviorStates.TYPING
				|| behaviorState == BehaviorStates.FLAPPING
				|| behaviorState == BehaviorStates.EXPLODING
				|| behaviorState == BehaviorStates.DEFEATED);
    }
    
    public override bool BlocksSpells() {
        if (!InCombat()) {
            return false;
        }

        return true;
    }
    
    public override bool CanBeLightninged() {
        if (!InCombat()) {
            return false;
        }

        return true;
    }
    
    public override bool CanHurtChris() {
        if (!InCombat()) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Script commands. Names that don't match only clear watchingChris. "Turn", "Watch Chris",
    /// "BSOD" and "Win95" change facing or BSOD flags without changing behaviorState. "Weak"
    /// changes hp, maxHp and weakMode but not behaviorState, so it can combine with any state.
    /// </summary>
    public override void PlayAnimation(string animationName) {
        this.watchingChris = false;

        if (animationName == "Idle") {
            behaviorState = BehaviorStates.IDLE;
        } else if (animationName == "Turn Left") {
            facingRight = false;
        } else if (animationName == "Turn Right") {
            facingRight = true;
        } else if (animationName == "Watch Chris") {
            watchingChris = true;
            facingRight = (level.chris.position.x > this.position.x);
        } else if (animationName == "Pose") {
            behaviorState = BehaviorStates.POSING;
        } else if (animationName == "BSOD") {
            isBSOD = true;
            this.BSODTimer = 30;
            SoundManager.PlaySound(level.gm.soundManager.buzzSound, view.audioSource, 0.7f, 0.7f, 0.4f, 0.4f, true, this.position);
        } else if (animationName == "Win95") {
            this.isBSOD = false;
        } else if (animationName == "Type") {
            behaviorState = BehaviorStates.TYPING;
        } else if (animationName == "Flap") {
            behaviorState = BehaviorStates.FLAPPING;
        } else if (animationName == "Fight") {
            StartMoveFiring1();
        } else if (animationName == "Weak") {
	        weakMode = true;
	        // Overwrites both current and maximum hp, so this replaces any earlier damage and the
	        // mean-mode value.
	        hp = 30;
	        maxHp = 30;
        }
    }

    public override void Deactivate() {
        
    }

    public override MonsterModel.Sharpness GetSharpness() {
        return Sharpness.BLUNT;
    }

    public override int GetBossPortraitIndex() {
        return 7;
    }

    public override float GetLightRange() {
        return 5f;
    }

    public override Color GetLightColor() {
        ColorUtility.TryParseHtmlString("#1a6e6eFF", out var penguinEyeColor);
        return penguinEyeColor;
    }

    /// <summary>
    /// Spawns one stationary explosion particle within ±1.4 units of the centre, lasting 16 ticks.
    /// It also plays a global sound and a rumble on each call, once per explosion.
    /// </summary>
    private void CreateExplosion() {
        var particle = new ParticleModel("Explosion", level, position.x + UnityEngine.Random.Range(-1.4f, 1.4f), position.y + UnityEngine.Random.Range(-1.4f, 1.4f));
        particle.velocity.x = 0f;
        particle.velocity.y = 0f;
        particle.ay = 0f;
        particle.timeToLive = 16;
        particle.fadeOut = true;
        particle.inFront = true;
        this.level.AddParticle(particle);
        level.gm.soundManager.PlayGlobalSound(level.gm.soundManager.fireballLandBigSound, 0.9f, 1f, 0.8f, 1.2f, false);
        Util.Rumble(0.5f, 1f);
    }

    /// <summary>
    /// The smoke rises at 1 to 1.6 and drifts sideways at a quarter of the boss's own x velocity,
    /// so it trails behind a moving boss.
    /// </summary>
    private void ThrowOffSmoke() {
	    var particle = new ParticleModel("Smoke", level, position.x + UnityEngine.Random.Range(-1.2f, 1.2f), position.y + UnityEngine.Random.Range(0.4f, 0.8f));
	    particle.velocity.x = velocity.x / 4f;
	    particle.velocity.y = UnityEngine.Random.Range(1f, 1.6f);
	    particle.fadeOut = true;
	    particle.ay = 0f;
	    particle.alpha = 0.4f;
	    particle.multiplyScale = 1.1f;
	    particle.timeToLive = 12;
	    particle.scale = 0.4f;
	    this.level.AddParticle(particle);
    }

    /// <summary>
    /// Works in two phases. Called from a finished move, it saves that move in prevState and enters
    /// a 60-tick PAUSING. When HandleCombatMovement runs that pause down to zero it calls here
    /// again, and the weighted pick below runs.
    /// </summary>
    private void ChooseNextMove() {
	    if (behaviorState != BehaviorStates.PAUSING) {
		    AnimationFrame = 60;
		    prevState = behaviorState;
		    behaviorState = BehaviorStates.PAUSING;
		    return;
	    }
	    
	    // Gives 1–11, because the upper bound is excluded. The weights are crossing 2/11, FIRING_1
	    // 4/11, FIRING_2 2/11, breakdown 1/11 and strafing 2/11.
	    int randomValue = Random.Range(1, 12);
	    
	    // If the pick would repeat a crossing, strafe or breakdown, the method recurses while
	    // still in PAUSING and rerolls. The firing picks are always accepted, so the rerolls end.
	    // Firing moves can follow themselves.
	    if (randomValue is 1 or 2) {
		    if (prevState != BehaviorStates.CROSSING) {
			    StartMoveCrossing();
		    } else {
			    ChooseNextMove();
		    }
	    } else if (randomValue is 3 or 4 or 5 or 6) {
		    StartMoveFiring1();
	    } else if (randomValue is 7 or 8) {
		    StartMoveFiring2();
	    } else if (randomValue is 9 && prevState != BehaviorStates.BREAKDOWN) {
		    StartMoveBreakdown();
	    } else if (randomValue is 10 or 11) {
		    if (prevState != BehaviorStates.STRAFING) {
			    StartMoveStrafing();
		    } else {
		        ChooseNextMove();
		    }
	    } else {
		    ChooseNextMove();
	    }
    }

    private void StartMoveCrossing() {
		// Half the room width in world units. For example, 40 columns of width 1 give 20. A boss
		// at x = 30 would then head left to a random point in [3, 19], and one at x = 10 right to
		// a point in [21, 37].
		float reverseX = level.tiles.tileCols * level.tiles.tileWidth * 0.5f;
		if (this.position.x > reverseX) {
			this.DestinationX = Random.Range(3f, reverseX - 1);
			velocity = new Vector2(-5, 0f);
		} else {
			this.DestinationX = Random.Range(reverseX + 1, reverseX * 2f - 3);
			velocity = new Vector2(5, 0f);
		}

        // Scales only the starting velocity. From the next frame on, MoveCrossing sets velocity to
        // ±5 from DestinationX.
        if (level.gm.gameData.IsMeanMode()) {
            velocity.x *= 1.5f;
        }

		behaviorState = BehaviorStates.CROSSING;
    }

    /// <summary>
    /// Setting AnimationFrame to 0 puts MoveFiring1 in its aiming phase. It resets ShotsFired so
    /// the shot limit counts from this move.
    /// </summary>
    private void StartMoveFiring1() {
		behaviorState = BehaviorStates.FIRING_1;
		velocity = new Vector2(0, 0f);
		AnimationFrame = 0;
		ShotsFired = 0;
    }
    
    private void StartMoveFiring2() {
		behaviorState = BehaviorStates.FIRING_2;
		velocity = new Vector2(0, 0f);
		AnimationFrame = 0;
		ShotsFired = 0;
    }

    /// <summary>
    /// Does the same as the "BSOD" script command, and also stops the boss and starts
    /// MoveBreakdown's 100-tick count from 0.
    /// </summary>
    private void StartMoveBreakdown() {
		behaviorState = BehaviorStates.BREAKDOWN;
		velocity = new Vector2(0, 0f);
		AnimationFrame = 0;
		isBSOD = true;
		this.BSODTimer = 30;
		SoundManager.PlaySound(level.gm.soundManager.buzzSound, view.audioSource, 0.7f, 0.7f, 0.4f, 0.4f, true, this.position);
    }
    
    /// <summary>
    /// Unlike crossing, the destination is fixed near the far wall: 3 units from the edge, or 1 in
    /// mean mode. For a 40-unit room with the boss right of centre, that is x = 3, or x = 1 in mean
    /// mode.
    /// </summary>
    private void StartMoveStrafing() {
	    float reverseX = level.tiles.tileCols * level.tiles.tileWidth * 0.5f;
	    if (this.position.x > reverseX) {
		    this.DestinationX = 3f;
		    if (level.gm.gameData.IsMeanMode()) {
			    DestinationX = 1f;
		    }
		    velocity = new Vector2(-4, 0f);
	    } else {
		    this.DestinationX = reverseX * 2f - 3;
		    if (level.gm.gameData.IsMeanMode()) {
			    DestinationX = reverseX * 2f - 1;
		    }
		    velocity = new Vector2(4, 0f);
	    }

	    behaviorState = BehaviorStates.STRAFING;
    }

    /// <summary>
    /// Faces Chris every combat frame. The handlers below are separate ifs, so a handler that
    /// switches to PAUSING lets the pause countdown start in the same frame. A move picked inside
    /// the pause block only starts running on the next frame.
    /// </summary>
    private void HandleCombatMovement(float deltaTimeRate) {
	    if (level.chris.position.x > this.position.x) {
		    facingRight = true;
	    } else {
		    facingRight = false;
	    }

	    if (behaviorState == BehaviorStates.CROSSING) {
		    MoveCrossing(deltaTimeRate);
	    }
	    
	    if (behaviorState == BehaviorStates.FIRING_1) {
		    MoveFiring1(deltaTimeRate);
	    }
	    
	    if (behaviorState == BehaviorStates.FIRING_2) {
		    MoveFiring2(deltaTimeRate);
	    }
		
	    if (behaviorState == BehaviorStates.BREAKDOWN) {
		    MoveBreakdown(deltaTimeRate);
	    }
		
	    if (behaviorState == BehaviorStates.STRAFING) {
		    MoveStrafing(deltaTimeRate);
	    }

	    if (behaviorState == BehaviorStates.PAUSING) {
		    AnimationFrame -= deltaTimeRate;
		    if (AnimationFrame <= 0) {
			    ChooseNextMove();
		    }
	    }

	    // Hp thresholds against maxHp. For example, with 40 hp the green tanks start at hp 20 or
	    // below and the red ones at 8 or below. Because of the else-if, a hit that crosses both
	    // thresholds at once fires green on this frame and red on a later one. The level must hold
	    // monsters under these six keys of type GasTankModel.
	    if (hp <= maxHp * 0.5f && activatedGreenTanks == false && !weakMode) {
		    level.gm.soundManager.PlayGlobalSound(level.gm.soundManager.gasHissSound, 1f, 1f, 1f, 1f, true);
		    activatedGreenTanks = true;
		    var greenTank1 = (GasTankModel)level.monsterMap["GreenTank1"];
		    var greenTank2 = (GasTankModel)level.monsterMap["GreenTank2"];
		    var greenTank3 = (GasTankModel)level.monsterMap["GreenTank3"];
		    greenTank1.PlayAnimation("FillRoom");
		    greenTank2.PlayAnimation("FillRoom");
		    greenTank3.PlayAnimation("FillRoom");
	    } else if (hp <= maxHp * 0.2f && activatedRedTanks == false && !weakMode) {
		    activatedRedTanks = true;
		    var greenTank1 = (GasTankModel)level.monsterMap["GreenTank1"];
		    var greenTank2 = (GasTankModel)level.monsterMap["GreenTank2"];
		    var greenTank3 = (GasTankModel)level.monsterMap["GreenTank3"];
		    greenTank1.PlayAnimation("Stop");
		    greenTank2.PlayAnimation("Stop");
		    greenTank3.PlayAnimation("Stop");
		    
		    var redTank1 = (GasTankModel)level.monsterMap["RedTank1"];
		    var redTank2 = (GasTankModel)level.monsterMap["RedTank2"];
		    var redTank3 = (GasTankModel)level.monsterMap["RedTank3"];
		    redTank1.PlayAnimation("FillRoom");
		    redTank2.PlayAnimation("FillRoom");
		    redTank3.PlayAnimation("FillRoom");
	    }

    }
    
    /// <summary>
    /// Steers toward DestinationX at speed 5 every frame, so overshooting makes it turn back. The
    /// move ends once x is strictly within 0.5 of the destination.
    /// </summary>
    private void MoveCrossing(float deltaTimeRate) {
	    if (this.DestinationX < this.position.x) {
		    velocity = new Vector2(-5, 0f);
	    } else {
		    velocity = new Vector2(5, 0f);
	    }
	    
	    if (this.position.x > this.DestinationX - 0.5f && this.position.x < this.DestinationX + 0.5f) {
		    velocity = new Vector2(0, 0f);
		    ChooseNextMove();
	    }
    }

    /// <summary>
    /// Turns AimingAngle one step toward the centre of Chris's hitbox on each call. It returns true
    /// only once the angle is within PI/40 (4.5°), so callers keep calling until they get a lock.
    /// Steps are per call, not scaled by deltaTimeRate.
    /// </summary>
    private bool AimToChris(Rect chrisHitbox, Vector2 gunPos) {
	    double destinationRadians = Math.Atan2(chrisHitbox.center.y - gunPos.y, chrisHitbox.center.x - gunPos.x);
		
	    // Atan2 gives a value in (-PI, PI], while AimingAngle can drift outside that range.
	    // Shifting the target by 2π keeps it within π of the current angle. For example, with
	    // AimingAngle at π and Chris to the lower left at −3π/4, the target becomes 5π/4, so the
	    // gun turns counter-clockwise by π/4 instead of most of a full turn.
	    if (destinationRadians - AimingAngle > Math.PI) {
		    destinationRadians -= Math.PI * 2;
	    }
	    if (AimingAngle - destinationRadians > Math.PI) {
		    destinationRadians += Math.PI * 2;
	    }
		    
	    // Take care of any weirdness with turning around to complete lock-on
	    if (level.chris.position.x > position.x && AimingAngle > Math.PI/2 && AimingAngle < Math.PI*3/2) {
		    // If Chris is on the other side from where the gun points, it swings at a quick PI/30
		    // (6°) per call until it reaches the correct half. After that the finer PI/60 (3°)
		    // steps take over.
		    AimingAngle += Math.PI/30;
	    } else if (level.chris.position.x < position.x && (AimingAngle < Math.PI/2 || AimingAngle > Math.PI*3/2)) {
		    AimingAngle -= Math.PI/30;
	    } else if (AimingAngle > destinationRadians + Math.PI/40) {
		    AimingAngle -= Math.PI/60;
	    } else if (AimingAngle < destinationRadians - Math.PI/40) {
		    AimingAngle += Math.PI/60;
	    } else {
            return true;
	    }
	    
	    return false;
    }

    /// <summary>
    /// Alternates between aiming and a 15-tick windup, starting with AnimationFrame at 0. When
    /// AimToChris locks, the windup begins. When the windup expires, a bolt fires and
    /// AnimationFrame returns to 0, so the gun re-aims before every shot. After 2 shots, or 3 in
    /// mean mode, it pauses.
    /// </summary>
    private void MoveFiring1(float deltaTimeRate) {
	    Vector2 gunPos = new Vector2(this.position.x, this.position.y - 0.5f);
	    var chrisHitbox = level.chris.GetHitbox(false);
	    if (AnimationFrame == 0) {
		    if (AimToChris(chrisHitbox, gunPos)) {
			    AnimationFrame = 15;
		    }
	    } else {
		    AnimationFrame -= deltaTimeRate;
		    if (AnimationFrame <= 0) {
			    AnimationFrame = 0;
			    ShotsFired++;
			    
			    // The bolt spawns 1.3 units out along the aim from the gun pivot, which is 0.5
			    // below the centre. Its velocity is that same direction scaled to speed 10.
			    Vector2 laserPos = gunPos + (1.3f) * new Vector2((float)Math.Cos(AimingAngle), (float)Math.Sin(AimingAngle));
			    var laser = new LaserBoltModel(level, laserPos.x, laserPos.y);
			    laser.velocity = (laserPos - gunPos).normalized * 10;
			    this.level.AddMonster(laser);
			    SoundManager.PlaySound(level.gm.soundManager.laserHiSound, view.audioSource2, 0.8f, 0.8f, 0.9f, 1.1f, true, this.position);

			    int maxShots = 2;
			    if (level.gm.gameData.IsMeanMode()) {
				    maxShots = 3;
			    }
			    
			    if (ShotsFired >= maxShots) {
				    ChooseNextMove();
			    }
		    }
	    }
    }

    /// <summary>
    /// Works like MoveFiring1 but with a 30-tick windup and a single HomingLaserModel shot, after
    /// which it goes straight to the pause.
    /// </summary>
    private void MoveFiring2(float deltaTimeRate) {
	    Vector2 gunPos = new Vector2(this.position.x, this.position.y - 0.5f);
	    var chrisHitbox = level.chris.GetHitbox(false);
	    if (AnimationFrame == 0) {
		    if (AimToChris(chrisHitbox, gunPos)) {
			    AnimationFrame = 30;
		    }
	    } else {
		    AnimationFrame -= deltaTimeRate;
		    if (AnimationFrame <= 0) {
			    AnimationFrame = 0;
			    ShotsFired++;
			    
			    Vector2 laserPos = gunPos + 1.3f * new Vector2((float)Math.Cos(AimingAngle), (float)Math.Sin(AimingAngle));
			    var laser = new HomingLaserModel(level, laserPos.x, laserPos.y);
			    laser.velocity = (laserPos - gunPos).normalized * 10;
			    this.level.AddMonster(laser);
			    SoundManager.PlaySound(level.gm.soundManager.laserLoSound, view.audioSource2, 0.8f, 0.8f, 0.9f, 1.1f, true, this.position);

			    if (ShotsFired >= 1) {
				    ChooseNextMove();
			    }
		    }
	    }
    }

    /// <summary>
    /// Counts up to 100 ticks. The view shows frustration for the first 20 and typing after that.
    /// It then clears isBSOD and hands over to ChooseNextMove.
    /// </summary>
    private void MoveBreakdown(float deltaTimeRate) {
	    AnimationFrame += deltaTimeRate;
	    if (AnimationFrame >= 100) {
		    AnimationFrame = 0;
		    isBSOD = false;
		    
		    ChooseNextMove();
	    }
    }

	/// <summary>
	/// Starts by standing still and turning the gun to point straight down (3π/2) in π/60 steps
	/// until within π/30. It then moves toward DestinationX, firing a bolt each time a 20-tick
	/// timer runs out. The move ends once x is within 0.5 of the destination.
	/// </summary>
	private void MoveStrafing(float deltaTimeRate) {
        Vector2 gunPos = new Vector2(this.position.x, this.position.y - 0.5f);
		if (AnimationFrame == 0) {
			double destinationRadians = Math.PI * 3/2;
				
			velocity = new Vector2(0, 0f);

			if (AimingAngle > destinationRadians + Math.PI/30) {
				AimingAngle -= Math.PI/60;
			} else if (AimingAngle < destinationRadians - Math.PI/30) {
				AimingAngle += Math.PI/60;
			} else {
				// After each shot AnimationFrame returns to 0. The gun is still within tolerance,
				// so the next call restarts the 20-tick timer at once and the boss keeps moving,
				// firing about every 20 ticks.
				AnimationFrame = 20;
				if (this.DestinationX < this.position.x) {
					velocity = new Vector2(-4, 0f);
				} else {
					velocity = new Vector2(4, 0f);
				}
			}
		} else {

			if (this.DestinationX < this.position.x) {
				velocity = new Vector2(-4, 0f);
			} else {
				velocity = new Vector2(4, 0f);
			}
			
			AnimationFrame -= deltaTimeRate;
			if (AnimationFrame <= 0) {
				AnimationFrame = 0;
			    
				Vector2 laserPos = gunPos + 1.3f * new Vector2((float)Math.Cos(AimingAngle), (float)Math.Sin(AimingAngle));
				var laser = new LaserBoltModel(level, laserPos.x, laserPos.y);
				laser.velocity = (laserPos - gunPos).normalized * 10;
				this.level.AddMonster(laser);
				SoundManager.PlaySound(level.gm.soundManager.laserHiSound, view.audioSource2, 0.8f, 0.8f, 0.9f, 1.1f, true, this.position);
			}
		}

		if (this.position.x > this.DestinationX - 0.5f && this.position.x < this.DestinationX + 0.5f) {
			velocity = new Vector2(0, 0f);
			ChooseNextMove();
		}
	}

    /// <summary>
    /// Builds five extra sprite objects from the monster prefab and stacks them above the base
    /// renderer. The order from bottom to top is monitor, gun, penguin, glow and the laser charge.
    /// </summary>
    private class ElDoctorPinguinoView : MonsterView {
	    ElDoctorPinguinoModel elDoctorPinguinoModel;

	    /// <summary>
	    /// One counter shared by the idle (64-tick), typing (8-tick) and frustration (32-tick)
	    /// cycles, so switching modes carries its current value over.
	    /// </summary>
	    public float frame = 0f;
	    public float glowFrame = 0;
	    private Component monitorPrefab;
	    private SpriteRenderer monitorRenderer;
	    private Component gunPrefab;
	    private SpriteRenderer gunRenderer;
	    private Component penguinPrefab;
	    private SpriteRenderer penguinRenderer;
	    private Component glowPrefab;
	    private SpriteRenderer glowRenderer;
	    private Component laserPrefab;
	    private SpriteRenderer laserRenderer;
	    
	    public ElDoctorPinguinoView(ElDoctorPinguinoModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY) {
		    this.elDoctorPinguinoModel = monsterModel;

		    this.monitorPrefab = Object.Instantiate(monsterModel.level.gm.monsterPrefab, new Vector3(startX, startY), Quaternion.identity);
		    this.monitorRenderer = this.monitorPrefab.GetComponent<SpriteRenderer>();
		    this.monitorRenderer.sortingLayerName = this.spriteRenderer.sortingLayerName;

		    this.gunPrefab = Object.Instantiate(monsterModel.level.gm.monsterPrefab, new Vector3(startX, startY), Quaternion.identity);
		    this.gunRenderer = this.gunPrefab.GetComponent<SpriteRenderer>();
		    this.gunRenderer.sortingLayerName = this.spriteRenderer.sortingLayerName;

		    this.penguinPrefab = Object.Instantiate(monsterModel.level.gm.monsterPrefab, new Vector3(startX, startY), Quaternion.identity);
		    this.penguinRenderer = this.penguinPrefab.GetComponent<SpriteRenderer>();
		    this.penguinRenderer.sortingLayerName = this.spriteRenderer.sortingLayerName;

		    this.glowPrefab = Object.Instantiate(monsterModel.level.gm.monsterPrefab, new Vector3(startX, startY), Quaternion.identity);
		    this.glowRenderer = this.glowPrefab.GetComponent<SpriteRenderer>();
		    this.glowRenderer.sortingLayerName = this.spriteRenderer.sortingLayerName;
		    
		    var glowColor = this.glowRenderer.color;
		    // The glow layer is drawn at 45% opacity over the layers beneath it.
		    glowColor.a = 0.45f;
		    this.glowRenderer.color = glowColor;

		    this.laserPrefab = Object.Instantiate(monsterModel.level.gm.monsterPrefab, new Vector3(startX, startY), Quaternion.identity);
		    this.laserRenderer = this.laserPrefab.GetComponent<SpriteRenderer>();
		    this.laserRenderer.sortingLayerName = this.spriteRenderer.sortingLayerName;

		    this.monitorRenderer.sortingOrder = this.spriteRenderer.sortingOrder + 1;
		    this.gunRenderer.sortingOrder = this.spriteRenderer.sortingOrder + 2;
		    this.penguinRenderer.sortingOrder = this.spriteRenderer.sortingOrder + 3;
		    this.glowRenderer.sortingOrder = this.spriteRenderer.sortingOrder + 4;
		    this.laserRenderer.sortingOrder = this.spriteRenderer.sortingOrder + 5;
		    
		    // Advances the shared id counter by five, one for each extra renderer created above.
		    MonsterView.maxMonsterId += 5;
	    }
	    
	    public override void Update() {
		    var deltaTimeRate =  Time.deltaTime / Time.fixedDeltaTime;
		    
	        // All other layers copy this transform later in Update, so this line must stay before
	        // them.
	        this.monsterPrefab.transform.position = monsterModel.GetInterpolatedUpdatePosition();		    

	        // Only the penguin layer flips with facing. The monitor and glow copy the base
	        // renderer's flipX, which is not changed here.
	        if (elDoctorPinguinoModel.facingRight) {
		        this.penguinRenderer.flipX = true;
	        } else {
		        this.penguinRenderer.flipX = false;
	        }
	        
		    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.elDoctorPinguino[0];
		    gunRenderer.sprite = monsterModel.level.gm.spriteManager.elDoctorPinguino[1];
		    
		    // Normally the glow steps through 19, 20, 21, 20 every 16 ticks. In BSOD it switches
		    // between 19 and 21 every 5 ticks for a fast flicker.
		    if (!elDoctorPinguinoModel.isBSOD) {
			    glowFrame += deltaTimeRate;
			    if (glowFrame > 64) {
				    glowFrame -= 64;
			    }

			    if (glowFrame < 16) {
				    glowRenderer.sprite = monsterModel.level.gm.spriteManager.elDoctorPinguino[19];
			    } else if (glowFrame < 32) {
				    glowRenderer.sprite = monsterModel.level.gm.spriteManager.elDoctorPinguino[20];
			    } else if (glowFrame < 48) {
				    glowRenderer.sprite = monsterModel.level.gm.spriteManager.elDoctorPinguino[21];
			    } else {
				    glowRenderer.sprite = monsterModel.level.gm.spriteManager.elDoctorPinguino[20];
			    }
		    } else {
			    glowFrame += deltaTimeRate;
			    if (glowFrame > 10) {
				    glowFrame -= 10;
			    }

			    if (glowFrame < 5) {
				    glowRenderer.sprite = monsterModel.level.gm.spriteManager.elDoctorPinguino[19];
			    } else {
				    glowRenderer.sprite = monsterModel.level.gm.spriteManager.elDoctorPinguino[21];
			    }
		    }
		    
		    var isIdle = false;
		    var isPosing = false;
		    var isTyping = false;
		    var isEmotingFrustration = false;
		    // Blinking invulnerability overrides the state, so any hit shows frustration. The
		    // firing, strafing and pausing states all show typing, and crossing shows idle.
		    if (this.elDoctorPinguinoModel.BlinkingInvulnerableTimer > 0) {
			    isEmotingFrustration = true;
		    } else if (this.elDoctorPinguinoModel.behaviorState == BehaviorStates.IDLE) {
			    isIdle = true;
		    } else if (this.elDoctorPinguinoModel.behaviorState == BehaviorStates.POSING) {
			    isPosing = true;
		    } else if (this.elDoctorPinguinoModel.behaviorState == BehaviorStates.TYPING) {
			    isTyping = true;
		    } else if (this.elDoctorPinguinoModel.behaviorState == BehaviorStates.EXPLODING) {
			    isEmotingFrustration= true;
		    } else if (this.elDoctorPinguinoModel.behaviorState == BehaviorStates.FLAPPING) {
			    isEmotingFrustration = true;
		    } else if (this.elDoctorPinguinoModel.behaviorState == BehaviorStates.FIRING_1) {
			    isTyping = true;
		    } else if (this.elDoctorPinguinoModel.behaviorState == BehaviorStates.FIRING_2) {
			    isTyping = true;
		    } else if (this.elDoctorPinguinoModel.behaviorState == BehaviorStates.CROSSING) {
			    isIdle = true;
		    } else if (this.elDoctorPinguinoModel.behaviorState == BehaviorStates.STRAFING) {
			    isTyping = true;
		    } else if (this.elDoctorPinguinoModel.behaviorState == BehaviorStates.PAUSING) {
			    isTyping = true;
		    } else if (this.elDoctorPinguinoModel.behaviorState == BehaviorStates.BREAKDOWN) {
			    if (elDoctorPinguinoModel.AnimationFrame <= 20f) {
				    isEmotingFrustration = true;
			    } else {
				    isTyping = true;
			    }
		    } else if (this.elDoctorPinguinoModel.behaviorState == BehaviorStates.DEFEATED) {
			    isEmotingFrustration = true;
		    } else {
			    isIdle = true;
		    }

		    if (isIdle) {
			    frame += deltaTimeRate;
			    if (frame > 64) {
				    frame -= 64;
			    }

			    if (frame < 16) {
				    penguinRenderer.sprite = monsterModel.level.gm.spriteManager.elDoctorPinguino[2];
			    } else if (frame < 32) {
				    penguinRenderer.sprite = monsterModel.level.gm.spriteManager.elDoctorPinguino[3];
			    } else if (frame < 48) {
				    penguinRenderer.sprite = monsterModel.level.gm.spriteManager.elDoctorPinguino[4];
			    } else {
				    penguinRenderer.sprite = monsterModel.level.gm.spriteManager.elDoctorPinguino[3];
			    }
		    } else if (isPosing) {
			    if (elDoctorPinguinoModel.AnimationFrame < 8) {
				    penguinRenderer.sprite = monsterModel.level.gm.spriteManager.elDoctorPinguino[7];
			    } else if (elDoctorPinguinoModel.AnimationFrame < 16) {
				    penguinRenderer.sprite = monsterModel.level.gm.spriteManager.elDoctorPinguino[8];
			    } else {
				    penguinRenderer.sprite = monsterModel.level.gm.spriteManager.elDoctorPinguino[9];
			    }
		    } else if (isTyping) {
			    frame += deltaTimeRate;
			    if (frame > 8) {
				    frame -= 8;
			    }

			    if (frame < 4) {
				    penguinRenderer.sprite = monsterModel.level.gm.spriteManager.elDoctorPinguino[5];
			    } else {
				    penguinRenderer.sprite = monsterModel.level.gm.spriteManager.elDoctorPinguino[6];
			    }

			    // Laser shots also play on audioSource2, so the typing loop only restarts once
			    // that channel falls silent.
			    if (!this.audioSource2.isPlaying) {
				    SoundManager.PlaySound(monsterModel.level.gm.soundManager.typingSound, audioSource2, 0.5f, 0.5f, 1f, 1f, true, monsterModel.position);
			    }
		    } else if (isEmotingFrustration) {
			    frame += deltaTimeRate;
			    if (frame > 32) {
				    frame -= 32;
			    }

			    // Eight sprites, 10 to 17, each held for 4 ticks across the 32-tick cycle.
			    if (frame < 4) {
				    penguinRenderer.sprite = monsterModel.level.gm.spriteManager.elDoctorPinguino[10];
			    } else if (frame < 8) {
				    penguinRenderer.sprite = monsterModel.level.gm.spriteManager.elDoctorPinguino[11];
			    } else if (frame < 12) {
				    penguinRenderer.sprite = monsterModel.level.gm.spriteManager.elDoctorPinguino[12];
			    } else if (frame < 16) {
				    penguinRenderer.sprite = monsterModel.level.gm.spriteManager.elDoctorPinguino[13];
			    } else if (frame < 20) {
				    penguinRenderer.sprite = monsterModel.level.gm.spriteManager.elDoctorPinguino[14];
			    }  else if (frame < 24) {
				    penguinRenderer.sprite = monsterModel.level.gm.spriteManager.elDoctorPinguino[15];
			    }  else if (frame < 28) {
				    penguinRenderer.sprite = monsterModel.level.gm.spriteManager.elDoctorPinguino[16];
			    } else {
				    penguinRenderer.sprite = monsterModel.level.gm.spriteManager.elDoctorPinguino[17];
			    }
		    }

		    if (!isTyping) {
			    // Only stops the channel when it is playing the typing clip, so laser sounds on
			    // the same source are not cut off.
			    if (audioSource2.isPlaying && audioSource2.clip == monsterModel.level.gm.soundManager.typingSound) {
				    audioSource2.Stop();
			    }
		    }

		    monitorPrefab.transform.position = monsterPrefab.transform.position;
		    monitorPrefab.transform.localScale = monsterPrefab.transform.localScale;
		    monitorRenderer.flipX = spriteRenderer.flipX;

		    glowPrefab.transform.position = monsterPrefab.transform.position;
		    glowPrefab.transform.localScale = monsterPrefab.transform.localScale;
		    glowRenderer.flipX = spriteRenderer.flipX;
		    
		    var monsterPos = (Vector2)monsterPrefab.transform.position;
		    // The 0.5 drop matches gunPos in the model's firing code. At the starting aim of π,
		    // the rotation works out to 360°, the sprite's unrotated pose.
		    gunRenderer.transform.position = new Vector2(monsterPos.x, monsterPos.y - 0.5f);
		    gunPrefab.transform.localScale = monsterPrefab.transform.localScale;
		    var gunRotation  = spriteRenderer.transform.localRotation;
		    gunRotation.eulerAngles = new Vector3(0, 0, (float)(elDoctorPinguinoModel.AimingAngle / Math.PI * 180f) + 180);
		    gunRenderer.transform.localRotation = gunRotation;

		    // Placed 1.15 units along the aim, a little short of the 1.3 where bolts spawn.
		    laserRenderer.transform.position = (Vector2)gunRenderer.transform.position + 1.15f * new Vector2((float)Math.Cos(elDoctorPinguinoModel.AimingAngle), (float)Math.Sin(elDoctorPinguinoModel.AimingAngle));
		    laserRenderer.transform.localRotation = gunRotation;
		    
		    penguinRenderer.transform.position = new Vector2(monsterPos.x, monsterPos.y - 0.03f);
		    penguinPrefab.transform.localScale = monsterPrefab.transform.localScale;
		    
		    // Hidden by default, and shown only during a windup. Each windup is split into five
		    // equal steps over sprites 25–29. FIRING_1 uses 3 ticks per step, FIRING_2 uses 6 and
		    // STRAFING uses 4. For example, FIRING_1 at AnimationFrame 10 is above 9, so it shows
		    // 26.
		    laserRenderer.enabled = false;
		    
		    if (elDoctorPinguinoModel.behaviorState == BehaviorStates.FIRING_1 && elDoctorPinguinoModel.AnimationFrame > 0) {
			    laserRenderer.enabled = true;
			    if (elDoctorPinguinoModel.AnimationFrame > 12) {
				    laserRenderer.sprite = monsterModel.level.gm.spriteManager.elDoctorPinguino[25];
			    } else if (elDoctorPinguinoModel.AnimationFrame > 9) {
				    laserRenderer.sprite = monsterModel.level.gm.spriteManager.elDoctorPinguino[26];
			    } else if (elDoctorPinguinoModel.AnimationFrame > 6) {
				    laserRenderer.sprite = monsterModel.level.gm.spriteManager.elDoctorPinguino[27];
			    } else if (elDoctorPinguinoModel.AnimationFrame > 3) {
				    laserRenderer.sprite = monsterModel.level.gm.spriteManager.elDoctorPinguino[28];
			    } else {
				    laserRenderer.sprite = monsterModel.level.gm.spriteManager.elDoctorPinguino[29];
			    }
		    } else if (elDoctorPinguinoModel.behaviorState == BehaviorStates.FIRING_2 && elDoctorPinguinoModel.AnimationFrame > 0) {
			    laserRenderer.enabled = true;
			    if (elDoctorPinguinoModel.AnimationFrame > 24) {
				    laserRenderer.sprite = monsterModel.level.gm.spriteManager.elDoctorPinguino[25];
			    } else if (elDoctorPinguinoModel.AnimationFrame > 18) {
				    laserRenderer.sprite = monsterModel.level.gm.spriteManager.elDoctorPinguino[26];
			    } else if (elDoctorPinguinoModel.AnimationFrame > 12) {
				    laserRenderer.sprite = monsterModel.level.gm.spriteManager.elDoctorPinguino[27];
			    } else if (elDoctorPinguinoModel.AnimationFrame > 6) {
				    laserRenderer.sprite = monsterModel.level.gm.spriteManager.elDoctorPinguino[28];
			    } else {
				    laserRenderer.sprite = monsterModel.level.gm.spriteManager.elDoctorPinguino[29];
			    }
		    } else if (elDoctorPinguinoModel.behaviorState == BehaviorStates.STRAFING && elDoctorPinguinoModel.AnimationFrame > 0) {
			    laserRenderer.enabled = true;
			    if (elDoctorPinguinoModel.AnimationFrame > 16) {
				    laserRenderer.sprite = monsterModel.level.gm.spriteManager.elDoctorPinguino[25];
			    } else if (elDoctorPinguinoModel.AnimationFrame > 12) {
				    laserRenderer.sprite = monsterModel.level.gm.spriteManager.elDoctorPinguino[26];
			    } else if (elDoctorPinguinoModel.AnimationFrame > 8) {
				    laserRenderer.sprite = monsterModel.level.gm.spriteManager.elDoctorPinguino[27];
			    } else if (elDoctorPinguinoModel.AnimationFrame > 4) {
				    laserRenderer.sprite = monsterModel.level.gm.spriteManager.elDoctorPinguino[28];
			    } else {
				    laserRenderer.sprite = monsterModel.level.gm.spriteManager.elDoctorPinguino[29];
			    }
		    }
		    
		    // Hidden outside BSOD. While BSODTimer is above zero the monitor shows only when the
		    // timer mod 6 is 3–5. For example, 30 hides it and 29 shows it. Once the timer reaches
		    // 0 it stays on.
		    if (!elDoctorPinguinoModel.isBSOD || (elDoctorPinguinoModel.BSODTimer > 0 && elDoctorPinguinoModel.BSODTimer % 6 < 3)) {
			    monitorRenderer.enabled = false;
		    } else {
			    monitorRenderer.enabled = true;
			    monitorRenderer.sprite = monsterModel.level.gm.spriteManager.elDoctorPinguino[18];
		    }

		    // Keeps a looping hum going on the third audio source for as long as the view updates,
		    // whatever the state.
		    if (!audioSource3.isPlaying) {
			    SoundManager.PlaySound(monsterModel.level.gm.soundManager.ufoSound, audioSource3, 0.3f, 0.3f, 1f, 1f, true, monsterModel.position);
		    }
		    
	        // Blink if invulnerable
		    if (elDoctorPinguinoModel.BlinkingInvulnerableTimer > 0) {
			    // Switches with each whole tick of the countdown, so the penguin flashes while
			    // invulnerable.
			    if (((int)elDoctorPinguinoModel.BlinkingInvulnerableTimer) % 2 == 0) {
				    this.penguinRenderer.enabled = true;
			    }
			    else {
				    this.penguinRenderer.enabled = false;
			    }
		    }
		    else if (elDoctorPinguinoModel.behaviorState == BehaviorStates.DEFEATED) {
			    // DEFEATED keeps AnimationFrame counting up in Move, so this blinks the penguin at
			    // the same rate.
			    if (((int)elDoctorPinguinoModel.AnimationFrame) % 2 == 0) {
				    this.penguinRenderer.enabled = true;
			    }
			    else {
				    this.penguinRenderer.enabled = false;
			    }
		    }
		    else {
			    this.penguinRenderer.enabled = true;
		    }
		    
		    // Only the base, gun and penguin layers get shading. The monitor, glow and laser
		    // layers keep their own colours.
		    UpdateShadingAndLighting();
		    Util.UpdateShadingAndLighting(monsterModel.level, monsterModel, this.gunPrefab, this.gunRenderer, Color.black, true, 0f);
		    Util.UpdateShadingAndLighting(monsterModel.level, monsterModel, this.penguinPrefab, this.penguinRenderer, Color.black, true, 0f);
		    if (this.audioSource.isPlaying) {
			    SoundManager.PanSoundToLocation(this.audioSource, this.monsterModel.position);
		    }
		    if (this.audioSource2.isPlaying) {
			    SoundManager.PanSoundToLocation(this.audioSource2, this.monsterModel.position);
		    }
		    if (this.audioSource3.isPlaying) {
			    SoundManager.PanSoundToLocation(this.audioSource3, this.monsterModel.position);
		    }
	    }

	    /// <summary>
	    /// Destroys the five extra objects made in the constructor. base.Undraw handles the base
	    /// prefab.
	    /// </summary>
	    public override void Undraw() {
		    base.Undraw();
		    Object.Destroy(this.monitorPrefab.gameObject);
		    Object.Destroy(this.gunPrefab.gameObject);
		    Object.Destroy(this.penguinPrefab.gameObject);
		    Object.Destroy(this.laserPrefab.gameObject);
		    Object.Destroy(this.glowPrefab.gameObject);
	    }
    }
}
