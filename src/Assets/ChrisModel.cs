/*
 * Simulates the player character one fixed step at a time. FixedUpdateChris reads input through
 * gm.player, ticks frame-count timers, and runs ground or floating movement along with the attack
 * and spell handlers. It then lets the inherited FixedUpdateMovement move the body, and runs tile,
 * trap, collectable, pit and world-map checks on the new position. State sits in public fields
 * shared with the view (chrisView), the level (gm.level) and the saved game data (gm.gameData),
 * which holds health, magic, balloons and learned moves. Timers count in fixed-step units scaled
 * by deltaTimeRate, and hits, popping, death and the fade-out restart all flow through DamageChris
 * and the DeathState values.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using Rewired;

// Kept public fields public to avoid complicating code.
[SuppressMessage("ReSharper", "MemberCanBePrivate.Global")] [SuppressMessage("ReSharper", "FieldCanBeMadeReadOnly.Global")]
public class ChrisModel : MovingModel {
    /**
     * Chris is 1.9m tall.
     */
    public const float CHRIS_WIDTH = 0.85f;
    /// <summary>
    /// Width and height size the hitboxes and most collision probe offsets. GetHitbox trims 0.2
    /// from the feet and 0.085 from the head, so a standing box is 0.85 wide and 1.615 tall, with
    /// its bottom 0.2 above position.y.
    /// </summary>
    public const float CHRIS_HEIGHT = 1.9f;
    /// <summary>
    /// Walk input can raise horizontal speed up to this value. Faster speeds, such as those left by
    /// a knockback, are bled off by 0.75 per step instead of being cut at once. The floating code
    /// uses a literal 6 for the same limit rather than this constant.
    /// </summary>
    public const float CHRIS_MAX_WALK_SPEED = 6f;

    /// <summary>
    /// Fist punch length in fixed steps; the fist hitbox is live while PunchTimer is above 0 and at
    /// most 9 (12 minus the 3 ready frames). This value is also used as a plain number elsewhere:
    /// propulsion kick duration and minimum speed, Pow lifetimes, the sonic burst wall cooldown,
    /// and the damage threshold for the defense counter. Changing it changes all of those.
    /// </summary>
    public const float CHRIS_PUNCH_FRAMES = 12f;
    public const float CHRIS_PUNCH_READY_FRAMES = 3f;
    /// <summary>
    /// Also used as a bare 1.5 for the blow-down air puff's vertical speed, the lifetime of the
    /// first forming-thunder particle, the radius of the underwater pop bubbles, and the lower
    /// PunchTimer limit for thunder forming effects.
    /// </summary>
    public const float CHRIS_PUNCH_RESET_FRAMES = 1.5f;
    /// <summary>
    /// Sword swing length; the grounded sword is live while PunchTimer is at most 13. The same 16
    /// sets the inflate and deflate morph length, the over-inflate limit, the upward push when
    /// jumping off a ledge, the sonic burst cooldown and the ceiling-bump timer. Retuning the sword
    /// therefore retunes all of those as well.
    /// </summary>
    public const float CHRIS_SWORD_FRAMES = 16f;
    /// <summary>
    /// Length of the floating flip attack. Its fist and sword hits are live while PunchTimer is
    /// above 4 (the reset frames) and at most 23 (24 minus the one ready frame).
    /// </summary>
    public const float CHRIS_FLIP_ATTACK_FRAMES = 24f;
    public const float CHRIS_FLIP_ATTACK_READY_FRAMES = 1f;
    public const float CHRIS_FLIP_ATTACK_RESET_FRAMES = 4f;
    /// <summary>
    /// Nine segments span exactly 23 steps. GetSwordHitbox picks one of six boxes by which segment
    /// PunchTimer falls in, and flip-attack spells fire once PunchTimer drops below seven segments,
    /// about 17.9.
    /// </summary>
    public const float CHRIS_FLIP_ATTACK_SEGMENT = 2.5555556f;

    // Kept public fields public to avoid complicating code.
    [SuppressMessage("ReSharper", "MemberCanBePrivate.Global")] [SuppressMessage("ReSharper", "FieldCanBeMadeReadOnly.Global")]
    
    public GameMaster gm;
    /// <summary>
    /// Ratio of this frame's delta time to the fixed step, recomputed at the start of every
    /// FixedUpdateChris. Every timer decrement, acceleration and friction step is multiplied by it,
    /// so 1 means one unit per fixed step and 2 means the step covered twice the fixed interval.
    /// </summary>
    private float deltaTimeRate;
    /// <summary>
    /// Incremented on every FixedUpdateChris call, including while hidden, tethered or dead.
    /// HandleChargeMagic uses its parity to blink the charged-magic particle.
    /// </summary>
    public long frame;

    /// <summary>
    /// All float timers here count in fixed-step units. HandleTimers lowers most of them by
    /// deltaTimeRate and clamps them at zero. ChargeAttackTimer, OverInflateTimer, FloatFallTimer
    /// and SuperBounceDownTimer instead count upward in their own handlers. DeathTimer and
    /// ResistHypnosisTimer fall in the death and hypnosis branches. ExhaustionTimer is only ever
    /// raised inside this class, by 100 per jump while below 300, so it tops out at 399.
    /// </summary>
    public float ExhaustionTimer;
    /// <summary>
    /// Set to 4 when Chris walks off a ledge. While it runs, Jump and CeilingJump still treat him
    /// as grounded, which gives a short grace window after leaving the floor.
    /// </summary>
    public float JustFellTimer;
    /// <summary>
    /// Set by hard landings and ceiling bounces. While above zero, a held Inflate button does not
    /// inflate again unless it was pressed this very step, and CanCeilingJump still allows a
    /// ceiling jump.
    /// </summary>
    public float JustLandedTimer;
    /// <summary>
    /// Counts down the 16-step morph between walking and floating. Movement code finishes MORPH_IN
    /// or MORPH_OUT only when it reaches exactly zero, and Inflate and Deflate reuse its remainder
    /// when a morph is reversed partway.
    /// </summary>
    public float ChangeFloatStateTimer;
    /// <summary>
    /// Counts down from the attack length chosen in BeginPunch (12 fist, 16 sword, 24 flip). Its
    /// current value selects the live frames of fist, sword and spell hitboxes. Many moves zero it
    /// to cancel an attack.
    /// </summary>
    public float PunchTimer;
    /// <summary>
    /// Starts at the same value as PunchTimer and gates PressPunch: a new attack cannot begin until
    /// it reaches zero. Inflate and Deflate zero it so the player can attack right after changing
    /// state.
    /// </summary>
    public float PunchCooldownTimer;
    /// <summary>
    /// Grows by deltaTimeRate each step while Punch is held with a spell selected. The marks at 5,
    /// LEVEL1_CHARGE_FRAMES (20) and LEVEL2_CHARGE_FRAMES (80) drive the charge sound, the charge
    /// particles and the PunchChargeLevel captured on release.
    /// </summary>
    public float ChargeAttackTimer;
    /// <summary>
    /// Set to 70 by a damaging hit, 48 after a zero-difficulty pit respawn and 35 after a defense
    /// counter. While above 0, non-forced damage is ignored. While above 56, the first 14 steps
    /// after a hit, inflating and deflating are refused.
    /// </summary>
    public float BlinkingInvulnerableTimer;
    /// <summary>
    /// Countdown for the two waiting death states: 32 after a normal death lands, 64 after a pop.
    /// The popped pieces are thrown once it reaches 62, and Die runs when it reaches 0.
    /// </summary>
    public float DeathTimer;
    public float JustJumpedTimer;
    public float JumpCanSlowTimer;
    /// <summary>
    /// Twelve-step duration of the crouching propulsion kick. While nonzero it blocks inflating,
    /// the side-wall stop at head and mid height, and the kick's own re-trigger.
    /// </summary>
    public float PropulsionKickDurationTimer;
    /// <summary>
    /// Fourteen-step lockout after a propulsion kick starts, so a new kick cannot begin until it is
    /// over.
    /// </summary>
    public float DashCooldownTimer;
    /// <summary>
    /// Fifteen-step dash of the sonic burst punch. While nonzero, vertical motion is pinned, facing
    /// is frozen, Chris ignores non-forced damage, and a Pow is added each step.
    /// </summary>
    public float SonicBurstPunchDurationTimer;
    /// <summary>
    /// Set to 16 when a sonic burst starts; a new burst is allowed once it is at most 4, so bursts
    /// can chain 12 steps apart. Hitting a wall mid-burst raises it to at least 12.
    /// </summary>
    public float SonicBurstPunchCooldownTimer;
    public float JustPressedJumpTimer;
    public float JustPressedPunchTimer;
    public float JustPressedDownTimer;
    /// <summary>
    /// Spacing between one-point magic regenerations in HandleMeters: 64 steps, or 48 with the
    /// draw-magic skill.
    /// </summary>
    public float RegenMagicTimer;
    /// <summary>
    /// Set to 23 when a super bounce launches upward. Above 21 a non-trap hit turns into another
    /// bounce; above 19 non-trap hits are ignored; while nonzero, releasing Jump does not cut the
    /// rise.
    /// </summary>
    public float SuperBounceUpTimer;
    /// <summary>
    /// Zero when idle. Starts at 1 when a super bounce dive begins and counts up in
    /// HandleSuperBounce. While nonzero, Chris drops at -17 with no horizontal motion and uses the
    /// squat wide hitbox. It is cleared when the dive lands or hits an enemy.
    /// </summary>
    public float SuperBounceDownTimer;
    /// <summary>
    /// Time left on an inflation forced by ForceInflate. While nonzero, Deflate does nothing, sonic
    /// bursts and super bounces are refused, and magenta gas particles are emitted.
    /// </summary>
    public float ForceInflateTimer;
    /// <summary>
    /// Zero when idle. ForceInflate sets it to 1 when Chris is already floating, and
    /// HandleFloatingMovement then counts it up each step. Reaching 16 pops him with forced sharp
    /// damage, so the player has 15 steps.
    /// </summary>
    public float OverInflateTimer;
    public float JustBouncedOnFloorTimer;
    public float JustBouncedOnCeilingTimer;
    public float InflateBuzzTimer;
    /// <summary>
    /// While above zero, releasing Inflate does not deflate unless the button was released this
    /// very step. The constructor and the zero-difficulty respawn use 48 so Chris keeps floating
    /// after reappearing in a floating state.
    /// </summary>
    public float CantDeflateTimer;
    /// <summary>
    /// While above zero Inflate input is ignored. It is set to 48 when Chris is pushed down from
    /// the top of a level, and to 10 at the start of a super bounce.
    /// </summary>
    public float CantInflateTimer;
    public float HangingTimer;
    /// <summary>
    /// Raised by 20 for each Jump press while hanging without float ability; reaching 144 pulls
    /// Chris up. It decays each step, so slow presses never reach the limit.
    /// </summary>
    public float StruggleHangTimer;
    /// <summary>
    /// Counts up while the float fall is held in the air; once past 10 it clears a "floatfall"
    /// instruction message. It is zeroed whenever the float fall is not active.
    /// </summary>
    public float FloatFallTimer;
    /// <summary>
    /// Alternates between 0 and 1 so consecutive ledge-struggle grunts switch between the two grunt
    /// sounds.
    /// </summary>
    public int StruggleHangSound;
    /// <summary>
    /// Raised by 15 for each Jump or Punch press while hypnotized and decays by one per step;
    /// reaching 200 breaks the hypnosis.
    /// </summary>
    public float ResistHypnosisTimer;
    /// <summary>
    /// Vertical speed while not floating. HandleNormalMovement copies it into velocity.y and then
    /// lowers it by 1 each step. It is clamped at -14, or at -5 during a float fall. Jumps (17),
    /// bounces (23) and knockbacks (10) begin a rise by setting it. For example, a jump at 17 rises
    /// for 17 steps before falling.
    /// </summary>
    public float YAccel;

    // Kept public fields public to avoid complicating code.
    [SuppressMessage("ReSharper", "InconsistentNaming")] [SuppressMessage("ReSharper", "UnusedMember.Global")]
    public enum DeathStateEnum { ALIVE, KILLED_AND_FALLING, DEAD_AND_WAITING_TO_RESET, POPPED_AND_WAITING_TO_RESET, DEAD_RESET_NOW };
    /// <summary>
    /// NORMAL walks, MORPH_IN and MORPH_OUT last ChangeFloatStateTimer steps, and FLOATING is the
    /// balloon form. IsFloating counts MORPH_IN as floating, so inflating switches to the floating
    /// physics and hitbox at once, while MORPH_OUT already uses ground physics.
    /// </summary>
    public enum FloatStateEnum { NORMAL, MORPH_IN, FLOATING, MORPH_OUT };
    /// <summary>
    /// Lifecycle: ALIVE goes to KILLED_AND_FALLING (unpopped death), which becomes
    /// DEAD_AND_WAITING_TO_RESET on landing, or straight to POPPED_AND_WAITING_TO_RESET (floating
    /// death). Both waiting states count DeathTimer down to Die, which sets DEAD_RESET_NOW. Then
    /// CheckForDeathFadeOut restores the meters and restarts the level once the fade finishes.
    /// </summary>
    public DeathStateEnum DeathState;
    public FloatStateEnum FloatState;
    /// <summary>
    /// Snapshot of FloatState taken by BeginPunch. IsFloatingInAttackContext reads it while
    /// PunchTimer runs, so inflating or deflating mid-attack does not switch the hitbox shape of
    /// the attack already in progress.
    /// </summary>
    public FloatStateEnum AttackFloatState;

    /// <summary>
    /// Set by KnockBack and cleared once horizontal speed has decayed into (-1, 1). While set,
    /// walking input is ignored and attacks, inflating and special moves are refused.
    /// </summary>
    public bool KnockedBack;
    public bool Crouched;
    /// <summary>
    /// Recomputed each grounded step by CheckForStuckCrouched: true when a tile sits at head
    /// height, forcing a crouch. While true, jumping, inflating, bursts and super bounces are
    /// refused, and hits do not knock Chris back unless they are lethal.
    /// </summary>
    public bool StuckCrouched;
    public bool Blocking;
    public bool Hanging;
    /// <summary>
    /// Charge captured when Punch is released: the ChargeAttackTimer value if it exceeded 20,
    /// otherwise 0. Above 20 it strengthens fist damage and spells, and above 80 it selects the
    /// strongest variants.
    /// </summary>
    public float PunchChargeLevel;
    /// <summary>
    /// True from a ceiling jump until the next step in which Chris rises under his own float, lands
    /// on a ceiling or walks. While true, the sword block is unavailable when floating.
    /// </summary>
    public bool CeilingJumped;
    /// <summary>
    /// Makes CreatePoppedPieces run once while the popped DeathTimer counts down.
    /// </summary>
    public bool ThrownOffPoppedPieces;
    /// <summary>
    /// Keeps the glasses particle to a single throw during KILLED_AND_FALLING; DamageChris clears
    /// it when a normal death starts.
    /// </summary>
    public bool GlassesFellOff;
    /// <summary>
    /// True for a step in which the float fall is active; HandleNormalMovement clears it first
    /// thing each step. While true, horizontal input under 0.4 is treated as zero.
    /// </summary>
    public bool FloatFalling;

    // Kept public fields public to avoid complicating code.
    [SuppressMessage("ReSharper", "Unity.RedundantSerializeFieldAttribute")] [SuppressMessage("ReSharper", "FieldCanBeMadeReadOnly.Global")]
    public bool FacingRight = true;

    /// <summary>
    /// Direction latched by BeginPunch. Projectiles and crystals use it so their direction stays
    /// fixed even if Chris turns during the attack.
    /// </summary>
    public bool ShootingRight = true;
    /// <summary>
    /// Starts true so the first collision pass finds the floor and lands Chris. For a floating
    /// Chris it means not resting against a ceiling.
    /// </summary>
    public bool InAir = true;
    /// <summary>
    /// Set by StartWorldMap. FixedUpdateChris then does nothing else until the fade completes, and
    /// DamageChris ignores all hits meanwhile.
    /// </summary>
    public bool WaitingToEnterWorldMap;
    public bool WaitingToStartNewLevel;
    public bool BlowingDownward;
    /// <summary>
    /// Counts fist-wave attempts per attack; BeginPunch resets it to 0. The wave particle spawns on
    /// the second attempt, and the `&lt; 2` guard in HandleAttacking stops further calls after
    /// that.
    /// </summary>
    public int EmittedFistWave;
    public bool DefenseOrbsCreated;
    /// <summary>
    /// While positive, reduces horizontal float control and ceiling-jump strength in proportion to
    /// meter/800. Both movement and ceiling jumps lower it.
    /// </summary>
    public float TotalBalloonMeter;
    /// <summary>
    /// Marks a gas other than helium, set outside this class. HandleFloatingMovement then uses
    /// NonHeliumGasMaxVelocityY and NonHeliumGasAccelY instead of the helium values of 5 and 1. A
    /// negative maximum keeps Chris airborne and sinking, and also prevents him from resting on a
    /// ceiling.
    /// </summary>
    public bool NonHeliumGas;
    public float NonHeliumGasMaxVelocityY;
    public float NonHeliumGasAccelY;
    public Color NonHeliumGasColor = Color.white;
    /// <summary>
    /// Position in the shuffled PunchSounds order; wraps to 0 and reshuffles after the last clip.
    /// </summary>
    private int PunchSoundIndex;

    // Kept public fields public to avoid complicating code.
    [SuppressMessage("ReSharper", "ConvertToConstant.Global")] [SuppressMessage("ReSharper", "FieldCanBeMadeReadOnly.Global")]
    // ReSharper disable once InconsistentNaming
    public string currentSpecialAnimation = string.Empty;
    /// <summary>
    /// When false, CheckForFallenIntoPit does nothing, so falling below the level neither kills nor
    /// respawns.
    /// </summary>
    public bool canDieByFalling = true;

    /// <summary>
    /// Velocity including this step's wind, recorded before wind is removed again. Particles and
    /// effects read it to follow Chris's visible motion.
    /// </summary>
    public Vector2 apparentVelocity;
    /// <summary>
    /// Wind push for one step only: it is added to velocity before moving and subtracted right
    /// after, then reset to zero. Wind therefore shifts position without building up speed.
    /// </summary>
    public Vector2 windVelocity = new Vector2(0, 0);

    /// <summary>
    /// Direction latched when a propulsion kick or sonic burst starts; the sonic burst reuses this
    /// field too. Turning during a kick cancels it.
    /// </summary>
    public bool PropulsionKickDirectionRight = true;
    /// <summary>
    /// FixedUpdateChris checks these in order tethered, suspended, hypnotized; the first one set
    /// replaces all normal movement, input, collision and timers for that step.
    /// </summary>
    public bool suspended;
    public bool hypnotized;
    public bool tethered;
    public bool tetheredAllowDamage;
    /// <summary>
    /// Rigid body whose position Chris copies while tethered; DamageChris removes it and sets it to
    /// null when a floating Chris dies while tethered.
    /// </summary>
    public TetherUtil.TetherInfo tetherInfo;
    /// <summary>
    /// When set, pulling up from a struggle hang starts the level's first custom script;
    /// StruggleHang clears it afterwards.
    /// </summary>
    public bool hangingStoryMode;
    /// <summary>
    /// Last position and float state seen while grounded, updated at the end of each grounded step.
    /// The zero-difficulty pit respawn puts Chris back here.
    /// </summary>
    public Vector2 preFallPosition;
    public FloatStateEnum preFallFloatState;
    /// <summary>
    /// Shuffled list of indices into the punch clip array, consumed in order so each clip plays
    /// once before any repeats.
    /// </summary>
    private List<int> PunchSounds = new List<int>();
    /// <summary>
    /// Set when a punch press starts a hotspot script that swallows the punch. Charging is blocked
    /// until Punch is released.
    /// </summary>
    private bool swallowCharge;
    /// <summary>
    /// Like swallowCharge but for the sword block; it is cleared only once Punch is up and no
    /// hotspot script is running.
    /// </summary>
    private bool swallowBlock;
    /// <summary>
    /// While true, FixedUpdateChris stops after the frame counter and shock particles, so nothing
    /// moves, ticks or collides.
    /// </summary>
    public bool hidden;
    /// <summary>
    /// White means not shocked; any other colour makes Chris shed shock particles each step and
    /// tints the popped pieces.
    /// </summary>
    public Color ShockedColor = Color.white;
    /// <summary>
    /// Skips both the tile collision pass and the ledge-hang check, but not the object, trap or pit
    /// checks.
    /// </summary>
    public bool ignoreCollisions;
    public ChrisView chrisView;
    /// <summary>
    /// Set just before Chris asks the game master to start the world map or restart the level.
    /// </summary>
    public bool StopLevel;
    /// <summary>
    /// Reply to StartQuery: queryAnswered turns true when the player picks an option, and queryYes
    /// tells which one.
    /// </summary>
    public bool queryAnswered;
    public bool queryYes;
    /// <summary>
    /// One spell cast per attack: BeginPunch clears it, and the first spell handler that reaches
    /// its cast window sets it, so a held attack casts only once.
    /// </summary>
    public bool CastSpell = true;

    /// <summary>
    /// Charge thresholds in fixed steps, compared with ChargeAttackTimer while charging and with
    /// PunchChargeLevel after release. Above 20 gives level 1 effects and above 80 gives level 2.
    /// </summary>
    public const int LEVEL1_CHARGE_FRAMES = 20;
    public const int LEVEL2_CHARGE_FRAMES = 80;
    /// <summary>
    /// Tracks the two forming-thunder particles per attack: 0 before the first, 1 before the
    /// second, 2 after both. BeginPunch resets it.
    /// </summary>
    public int FormingSpellStep;
    /// <summary>
    /// Growing particle shown from charge 5 to 80; chargedMagicParticle is the blinking one shown
    /// from 20 on. Both follow the fist, and each is discarded by setting timeToLive to 0 and
    /// nulling the field.
    /// </summary>
    public ParticleModel chargeMagicParticle;
    public ParticleModel chargedMagicParticle;
    /// <summary>
    /// Steps left for redrawing the lightning bolts; CreateThunder sets it to 6.
    /// </summary>
    private float ThunderTimer;
    /// <summary>
    /// 1/√2, about 0.707, the component of a unit vector at 45° used for the diagonal crystals.
    /// </summary>
    public float Root2 = 1 / (float)Math.Sqrt(2);
    /// <summary>
    /// Bolt end points, filled by LightningMonster at the index equal to the current
    /// LightningedMonsterCount. A fully charged cast strikes at most 10 monsters, which matches the
    /// array size.
    /// </summary>
    Vector2[] ThunderEndpoints = new Vector2[10];
    /// <summary>
    /// Monsters already struck by the current cast, so each bolt picks a new target.
    /// </summary>
    MonsterModel[] LightningedMonsters = new MonsterModel[16];
    private int LightningedMonsterCount;
    /// <summary>
    /// Ensures one sonic burst particle per burst; StartSonicBurstPunch clears it.
    /// </summary>
    private bool CreatedSonicBurstParticle;
    /// <summary>
    /// Ensures one master sword shot per swing; BeginPunch clears it.
    /// </summary>
    private bool CreatedMasterSwordShot;
    /// <summary>
    /// Spell selected when the charged particle appeared; switching spells while charged discards
    /// the particle.
    /// </summary>
    private GameData.ActionEnum chargedAction;

    /// <summary>
    /// Starts facing the given way. If the saved float state is FLOATING, CantDeflateTimer is set
    /// to 48 so a held or released Inflate button does not deflate him immediately.
    /// </summary>
    public ChrisModel(GameMaster gameMaster, float startX, float startY, bool startFacingRight) : base(startX, startY) {
        gm = gameMaster;
        FacingRight = startFacingRight;
        if (gameMaster.gameData != null) {
            if (gameMaster.gameData.floatState == FloatStateEnum.FLOATING) {
                CantDeflateTimer = 48f;
            }
        }
        // Seeds the respawn point with the start position so a pit fall before the first landing
        // has somewhere to return to.
        preFallPosition = position;
        if (gameMaster.gameData != null) {
            preFallFloatState = gameMaster.gameData.floatState;
        }
    }

    /// <summary>
    /// Main per-step update. blockControls disables player input, and forceHorizontalMovement then
    /// takes the place of the stick, as during scripted walks. The early returns give hidden,
    /// tethered, suspended, hypnotized, dead and world-map states priority over normal play. Within
    /// a normal step, movement runs first, then attacks, then the move and its collision checks.
    /// </summary>
    public void FixedUpdateChris(bool blockControls = false, float forceHorizontalMovement = 0) {
        // The retro outfit has no sword, so a saved sword selection falls back to the fist.
        if (gm.gameData.currentAction == GameData.ActionEnum.SWORD && gm.gameData.chrisOutfit == GameData.ChrisOutfitEnum.RETRO) {
            gm.gameData.currentAction = GameData.ActionEnum.FIST;
        }
        // Total balloon mode forces the floating state every step, whatever happened to FloatState
        // earlier.
        if (gm.gameData.floatAbility == GameData.FloatAbilitiesEnum.TOTAL_BALLOON) {
            FloatState = FloatStateEnum.FLOATING;
        }

        frame++;

        // Recomputed before anything else so every timer and acceleration below uses this step's
        // ratio.
        deltaTimeRate = Time.deltaTime / Time.fixedDeltaTime;

        // Shock particles continue while hidden or during the falling and waiting deaths, but stop
        // once popped or resetting.
        if (ShockedColor != Color.white && DeathState != DeathStateEnum.POPPED_AND_WAITING_TO_RESET && DeathState != DeathStateEnum.DEAD_RESET_NOW) {
            Util.ThrowOffShockedParticle(GetHitbox().center + (UnityEngine.Random.insideUnitCircle * 0.3f) + new Vector2(0f, -0.4f), gm.level, ShockedColor, velocity);
        }

        // Hidden returns before timers and movement, so everything stays frozen until it is
        // cleared.
        if (hidden) {
            return;
        }

        if (tethered) {
            // While tethered, Chris's position is copied from the tether's rigid body each step.
            // Input, movement and tile collision are all skipped.
            velocity = tetherInfo.rigidBody.velocity * 3;
            position = tetherInfo.rigidBody.position;

            // Only when damage is allowed do the invulnerability countdown, collectable pickup and
            // trap checks run while tethered.
            if (tetheredAllowDamage) {
                FixedUpdateTethered();
            }

            return;
        }

        if (suspended) {
            HandleSuspendedMovement();
            return;
        }

        if (hypnotized) {
            HandleHypnotizedMovement();
            return;
        }

        // After Die, wait for the fade-out to complete before refilling the meters and restarting.
        if (DeathState == DeathStateEnum.DEAD_RESET_NOW) {
            CheckForDeathFadeOut();
            return;
        }

        if (DeathState == DeathStateEnum.DEAD_AND_WAITING_TO_RESET || DeathState == DeathStateEnum.POPPED_AND_WAITING_TO_RESET) {
            // Counts down the waiting period; this branch returns before movement, so the body
            // stays where it fell or popped.
            DeathTimer -= deltaTimeRate;

            // 62 is two steps into the 64-step pop wait, so the burst pieces appear just after the
            // pop sound.
            if (DeathTimer <= 64f - 2f && !ThrownOffPoppedPieces && DeathState == DeathStateEnum.POPPED_AND_WAITING_TO_RESET) {
                ThrownOffPoppedPieces = true;
                CreatePoppedPieces();
            }

            if (DeathTimer <= 0f) {
                Die();
            }

            return;
        }

        // Once StartWorldMap has begun the fade, nothing else runs until the screen is fully
        // faded.
        if (WaitingToEnterWorldMap) {
            if (gm.faderController.IsFaded()) {
                // The count is stored as a decimal string in the global dictionary, so it is
                // seeded with "0" before being parsed and incremented.
                if (!gm.gameData.global.ContainsKey("FloatToWorldMapCount")) {
                    gm.gameData.global["FloatToWorldMapCount"] = "0";
                }

                // Leaving from a level whose display name begins with that phrase is not counted.
                if (!gm.level.displayName.StartsWith("Kingdom of Lost Balloons")) {
                    gm.gameData.global["FloatToWorldMapCount"] = (int.Parse(gm.gameData.global["FloatToWorldMapCount"]) + 1).ToString();
                }

                StopLevel = true;
                gm.StartWorldMap();
            }

            return;
        }

        // Timers tick before any movement, so a timer that reaches zero this step already counts
        // as expired for the checks below.
        HandleTimers();
        HandleMeters();

        // Spell switching needs a switchable float ability, at least one known spell, and the
        // "SwitchSpellsAllowed" global key. Only the key's presence is tested.
        if (CanSwitchSpells()) {
            if (!blockControls && gm.player.GetButtonDown("Switch Spell Left")) {
                if (gm.level.instructionMessageEndCommand != null && gm.level.instructionMessageEndCommand == "switchspell") {
                    gm.level.ResetInstructionText();
                }

                gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
                gm.level.CycleSpells(false);
                // Switching spells discards any charge in progress so it cannot be released as the
                // new spell.
                ChargeAttackTimer = 0f;
            }

            if (!blockControls && gm.player.GetButtonDown("Switch Spell Right")) {
                if (gm.level.instructionMessageEndCommand != null && gm.level.instructionMessageEndCommand == "switchspell") {
                    gm.level.ResetInstructionText();
                }

                gm.soundManager.PlayGlobalSound(gm.soundManager.clickSound);
                gm.level.CycleSpells(true);
                ChargeAttackTimer = 0f;
            }
        }

        if (!blockControls) {
            // Runs before movement so a dive started this step already overrides velocity in
            // HandleNormalMovement. It also forces FloatState to NORMAL first.
            HandleSuperBounce();
        }

        // Chosen from the current state; Inflate inside HandleNormalMovement may hand off to the
        // floating code within the same step.
        if (!IsFloating()) {
            HandleNormalMovement(blockControls, forceHorizontalMovement);
        } else {
            HandleFloatingMovement(blockControls, forceHorizontalMovement);
        }

        HandleGasParticles();

        if (!blockControls) {
            // Camera, kick, burst and attack handlers run after movement has set velocity, so
            // their velocity overrides take effect in this step's move.
            gm.level.HandleCameraMovement(deltaTimeRate);
            HandlePropulsionKick();
            HandleSonicBurstPunch();
            HandleAttacking();
        }

        // Runs before the move so the glasses drop based on the fall speed computed this step.
        HandleFallingWhenKilled();

        // Wind is added only around the move; apparentVelocity keeps the combined value for
        // effects.
        velocity += windVelocity;
        apparentVelocity = velocity;
        FixedUpdateMovement();
        if (!ignoreCollisions) {
            CheckForBackgroundCollisions();
            // The hang check needs the post-collision InAir and position, so it follows
            // CheckForBackgroundCollisions.
            CheckForHanging();
        }

        if (!blockControls) {
            // Collectables, traps, pits and the world map are ignored while input is blocked.
            CheckForObjectCollisions();
            CheckForTraps();
            CheckForFallenIntoPit();
            CheckForWorldMap();
        }

        // Removing wind here keeps it from piling up across steps.
        velocity -= windVelocity;
        windVelocity = new Vector2(0, 0);

        // The respawn point only advances on grounded steps, so a zero-difficulty pit fall returns
        // Chris to his last footing.
        if (!InAir) {
            preFallPosition = position;
            preFallFloatState = FloatState;
        }
    }

    /// <summary>
    /// Ground physics. It reads the stick, handles inflating, jumping, hanging, crouching and
    /// blocking, then builds a fresh velocity: x carries over with acceleration and friction, while
    /// y is rebuilt from YAccel. Inflating partway through hands the rest of the step to
    /// HandleFloatingMovement and returns.
    /// </summary>
    private void HandleNormalMovement(bool blockControls, float forceHorizontalMovement) {
        // -1 is left, 1 is right, and -1 is down, 1 is up
        float dh = gm.player.GetAxisRaw("Move Horizontal");
        // Both axes run from -1 to 1; values under 0.35 in magnitude are dropped just below.
        float dv = gm.player.GetAxisRaw("Move Vertical");

        // fix input noise where it doesn't go back to zero
        if (Math.Abs(dh) < 0.35) {
            dh = 0f;
        }

        if (Math.Abs(dv) < 0.35) {
            dv = 0f;
        }

        // During a float fall a small stick tilt is ignored so Chris drops straight down.
        if (FloatFalling && Math.Abs(dh) < 0.4) {
            dh = 0;
        }

        // A grounded sword swing roots Chris in place for the whole swing.
        if (SwordEquipped() && PunchTimer > 0f && !InAir) {
            dh = 0f;
        }

        if (dh != 0f && gm.level.instructionMessageEndCommand != null && gm.level.instructionMessageEndCommand == "walk") {
            gm.level.ResetInstructionText();
        }

        if (blockControls) {
            // Scripted walking replaces the stick, and vertical input is dropped so Chris cannot
            // crouch or drop from a ledge.
            dh = forceHorizontalMovement;
            dv = 0f;
        }

        // Ground movement always clears the ceiling-jump flag.
        CeilingJumped = false;

        // MORPH_OUT finishes here when its timer reaches zero, and any non-helium gas ends with
        // it.
        if (ChangeFloatStateTimer == 0f && FloatState == FloatStateEnum.MORPH_OUT) {
            NonHeliumGas = false;
            FloatState = FloatStateEnum.NORMAL;
        }

        // velocity.x is for movement
        float newVelocityX = velocity.x;

        // velocity.y is for acceleration
        float newVelocityY = 0;

        // Recomputed each step from the held buttons, so releasing Down or Punch ends the crouch
        // or block immediately.
        Crouched = false;
        Blocking = false;

        if (!blockControls) {
            // May force Crouched and StuckCrouched back on when a tile sits at head height.
            CheckForStuckCrouched();
        }

        // inflate
        if (!blockControls && gm.player.GetButton("Inflate")) {
            // While JustLandedTimer runs, only a fresh press inflates, so a button held through a
            // hard landing does not re-inflate at once.
            if (JustLandedTimer <= 0f || gm.player.GetButtonDown("Inflate")) {
                // Inflating needs Chris alive, not stuck crouched, not bursting or kicking, able
                // to switch float state, not knocked back, and out of the first 14 invulnerable
                // steps (70 - 56). CantInflateTimer must also have expired.
                if (DeathState == DeathStateEnum.ALIVE && !StuckCrouched && SonicBurstPunchDurationTimer == 0f && PropulsionKickDurationTimer == 0f && gm.gameData.floatAbility == GameData.FloatAbilitiesEnum.CAN_SWITCH && !KnockedBack && BlinkingInvulnerableTimer <= 64f - 8f && CantInflateTimer <= 0f) {
                    Inflate();

                    // cancelJump stops the floating code from reading this step's Jump press as a
                    // ceiling jump or deflating right away.
                    if (FloatState == FloatStateEnum.MORPH_IN) {
                        HandleFloatingMovement(blockControls, forceHorizontalMovement, true);
                        return;
                    }
                }
            }
        }

        // jump
        if (!blockControls && gm.player.GetButtonDown("Jump") && dv >= -0.9 && !StuckCrouched && DeathState == DeathStateEnum.ALIVE) {
            // A jump is refused when the stick is held almost fully down, since Down plus Jump is
            // the propulsion kick.
            Jump();
        }

        // if just got hit
        if (KnockedBack) {
            // Knockback decays by 1 per step toward zero. For example 14 takes 13 steps to reach
            // (-1, 1), where it snaps to 0 and control returns.
            if (newVelocityX > -1f && newVelocityX < 1f) {
                newVelocityX = 0f;
                KnockedBack = false;
            } else {
                if (newVelocityX <= -1f) {
                    newVelocityX += deltaTimeRate;
                } else {
                    newVelocityX -= deltaTimeRate;
                }
            }
        } else {
            // if Chris is hanging
            if (Hanging) {
                // stop Chris from moving from side to side
                newVelocityX = 0;
                // Pulling firmly down releases the ledge.
                if (dv < -0.9) {
                    StopHanging();
                    newVelocityY = 0;
                }
            } else {
                // If Chris is alive and not dead and not about to respawn
                if (DeathState == DeathStateEnum.ALIVE) {
                    // crouch
                    if (!InAir && dv < -0.8 && SonicBurstPunchDurationTimer == 0f && (!SwordEquipped() || !(PunchTimer > 0f))) {
                        // Crouching needs the ground, a firm Down, no sonic burst, and no sword
                        // swing in progress.
                        Crouched = true;
                        if (gm.level.instructionMessageEndCommand != null && gm.level.instructionMessageEndCommand == "crouch") {
                            gm.level.ResetInstructionText();
                        }
                    }

                    // With the sword equipped, holding Punch on the ground blocks, unless a
                    // hotspot swallowed the press.
                    if (SwordEquipped() && gm.player.GetButton("Punch") && PropulsionKickDurationTimer == 0f && !InAir && SonicBurstPunchDurationTimer == 0f && !blockControls && !swallowBlock) {
                        Blocking = true;
                    }

                    if (!Crouched && !Blocking) {
                        // Stick input only adds speed while under the walk limit in that
                        // direction. For example, at 5.5 with dh = 1 the new speed is 6.5, which
                        // the next check brings back down.
                        if (newVelocityX > -CHRIS_MAX_WALK_SPEED && dh < 0 || newVelocityX < CHRIS_MAX_WALK_SPEED && dh > 0) {
                            newVelocityX = velocity.x + dh * deltaTimeRate;
                        }
                    }

                    // Over-limit speed loses 0.75 per step and stops at the limit, so 6.5 becomes
                    // 6. A knockback of 10 needs about 6 steps to settle.
                    if (newVelocityX > CHRIS_MAX_WALK_SPEED) {
                        newVelocityX -= 0.75f * deltaTimeRate;
                        if (newVelocityX < CHRIS_MAX_WALK_SPEED) {
                            newVelocityX = CHRIS_MAX_WALK_SPEED;
                        }
                    }

                    if (newVelocityX < -CHRIS_MAX_WALK_SPEED) {
                        newVelocityX += 0.75f * deltaTimeRate;
                        if (newVelocityX > -CHRIS_MAX_WALK_SPEED) {
                            newVelocityX = -CHRIS_MAX_WALK_SPEED;
                        }
                    }
                }

                // Friction applies when there is no input, Chris is dead, or he is crouching or
                // blocking. Speeds under 1 in magnitude snap to 0.
                if (dh == 0 || DeathState != DeathStateEnum.ALIVE || Crouched || Blocking) {
                    float moveStopSpeed = 0.5f;

                    // stop faster when crouching or blocking
                    if (Crouched || Blocking) {
                        moveStopSpeed = 0.6f;
                    }

                    // For example 3 slows by 0.5 per step: 2.5, 2, 1.5, 1, then 0.
                    if (newVelocityX > 1f) {
                        newVelocityX -= moveStopSpeed * deltaTimeRate;
                    } else if (newVelocityX < -1f) {
                        newVelocityX += moveStopSpeed * deltaTimeRate;
                    } else {
                        newVelocityX = 0f;
                    }
                }
            }
        }

        // Cleared each step and set again below only while the float-fall conditions hold.
        FloatFalling = false;

        if (InAir) {
            if (Hanging) {
                newVelocityY = 0;
                YAccel = 0;
            } else {
                // The y speed for this step is the current YAccel, and gravity then lowers YAccel
                // by 1 for the next step.
                newVelocityY = YAccel;
                YAccel -= 1f * deltaTimeRate;

                // Releasing Jump early during the first 12 steps cuts the rise: YAccel drops to 2
                // and this step moves up at 3. A super bounce rise is exempt.
                if (JumpCanSlowTimer > 0f && !gm.player.GetButton("Jump") && YAccel > 2f && SuperBounceUpTimer <= 0f) {
                    YAccel = 2f;
                    newVelocityY = 3f;
                }

                // Terminal fall speed.
                if (YAccel < -14f) {
                    YAccel = -14f;
                }

                // Holding Jump while falling with the float-fall skill caps the fall at -5 instead
                // of -14. It is unavailable during an attack or a super bounce dive.
                if (gm.gameData.KnowsFloatFall() && !blockControls && PunchTimer == 0f && DeathState == DeathStateEnum.ALIVE && gm.player.GetButton("Jump") && YAccel < 0f && SuperBounceDownTimer == 0f) {
                    FloatFallTimer += deltaTimeRate;

                    if (gm.level.instructionMessageEndCommand != null && gm.level.instructionMessageEndCommand == "floatfall" && FloatFallTimer > 10f) {
                        gm.level.ResetInstructionText();
                    }

                    FloatFalling = true;
                    if (YAccel < -5f) {
                        YAccel = -5f;
                    }
                } else {
                    FloatFallTimer = 0f;
                }
            }
        }

        // A super bounce dive overrides everything above with a straight drop at -17.
        if (SuperBounceDownTimer > 0f) {
            newVelocityX = 0f;
            newVelocityY = -17f;
        }

        velocity = new Vector2(newVelocityX, newVelocityY);

        // Facing follows the stick while alive, except during a sonic burst or while hanging.
        if (DeathState == DeathStateEnum.ALIVE && SonicBurstPunchDurationTimer == 0f && !Hanging) {
            if (dh > 0 && !FacingRight) {
                FacingRight = !FacingRight;
            } else if (dh < 0 && FacingRight) {
                FacingRight = !FacingRight;
            }
        }
    }

    /// <summary>
    /// Balloon physics. Vertical speed eases toward a target (5 up for helium, or the non-helium
    /// values), while horizontal handling mirrors the ground code with a literal 6 limit.
    /// cancelJump is true when called from HandleNormalMovement on the step Inflate began; it skips
    /// the deflate and ceiling-jump checks for that step.
    /// </summary>
    private void HandleFloatingMovement(bool blockControls, float forceHorizontalMovement, bool cancelJump = false) {
        // -1 is left, 1 is right, and -1 is down, 1 is up
        float h = gm.player.GetAxisRaw("Move Horizontal");
        float v = gm.player.GetAxisRaw("Move Vertical");

        // fix input noise where it doesn't go back to zero
        if (Math.Abs(h) < 0.35) {
            h = 0f;
        }

        if (Math.Abs(v) < 0.35) {
            v = 0f;
        }

        if (blockControls) {
            // Only horizontal movement is forced; vertical input is read but not used by this
            // method.
            h = forceHorizontalMovement;
        }

        // total balloon wobble more the higher it is
        if (TotalBalloonMeter > 0f) {
            // Input is scaled by 1 - meter/800: a meter of 400 halves control and 800 removes it.
            h *= 1 - TotalBalloonMeter / 800;
            TotalBalloonMeter -= h * 0.02f;
            if (TotalBalloonMeter < 0f) {
                TotalBalloonMeter = 0f;
            }
        }

        // A gas with a negative maximum vertical speed sinks, so Chris is kept airborne and cannot
        // rest on a ceiling.
        if (NonHeliumGas && NonHeliumGasMaxVelocityY < 0f) {
            InAir = true;
        }

        // Give the player control of x movement as the inflation animation comes out
        if (ChangeFloatStateTimer == 0f && FloatState == FloatStateEnum.MORPH_IN) {
            FloatState = FloatStateEnum.FLOATING;
        }

        // Deflate
        // morph out can be cancelled if you press and release inflate again
        if (!blockControls && !cancelJump && !gm.player.GetButton("Inflate") && DeathState == DeathStateEnum.ALIVE && SonicBurstPunchDurationTimer == 0f && gm.gameData.floatAbility == GameData.FloatAbilitiesEnum.CAN_SWITCH && !KnockedBack && BlinkingInvulnerableTimer <= 64f - 8f) {
            // Releasing Inflate deflates once CantDeflateTimer has expired, or at once if the
            // release happened this very step. Alive, no burst, a switchable float ability, no
            // knockback and past the first 14 invulnerable steps are required.
            if (CantDeflateTimer <= 0f || gm.player.GetButtonUp("Inflate")) {
                Deflate();
            }
        }

        Blocking = false;
        // The floating block is available in the air, but not during a ceiling jump.
        if (SwordEquipped() && gm.player.GetButton("Punch") && !CeilingJumped && !blockControls && !swallowBlock) {
            Blocking = true;
        }

        if (!blockControls && !cancelJump && gm.player.GetButtonDown("Jump") && DeathState == DeathStateEnum.ALIVE) {
            // Jump while floating pushes off a ceiling downward; CanCeilingJump decides whether
            // Chris is touching or just left one.
            CeilingJump();
        }

        float newVelocityX = velocity.x;
        float newVelocityY = velocity.y;

        // descend by blowing air
        if (!blockControls && gm.gameData.KnowsBreathForce() && gm.player.GetNegativeButton("Move Vertical") && PunchTimer <= 64f - 60f && !KnockedBack && !Blocking && gm.gameData.floatAbility != GameData.FloatAbilitiesEnum.TOTAL_BALLOON && !gm.level.levelName.EndsWith("PokerbillPen")) {
            // Holding Down with the breath-force skill blows air to sink. It is not available late
            // in an attack, while knocked back, while blocking, in total balloon mode, or in
            // levels whose name ends in "PokerbillPen".
            BlowingDownward = true;
            // Speeds down to -5 keep gaining 0.5 downward per step; below -7 they ease back by 1,
            // so the sink settles between -5 and -7.
            if (newVelocityY >= -5f) {
                newVelocityY -= 0.5f * deltaTimeRate;
            } else {
                if (newVelocityY < -7f) {
                    newVelocityY += 1f * deltaTimeRate;
                }
            }

            // The blowing sound starts only when the voice source is idle, so it is not restarted
            // every step.
            if (!chrisView.voiceAudioSource.isPlaying) {
                SoundManager.PlaySound(gm.soundManager.blowingSound, chrisView.voiceAudioSource, 0.12f, 0.14f, 0.98f, 1.02f, true, position);
            }

            // The puff starts at a fixed point in sprite bitmap coordinates, drifts at half
            // Chris's horizontal speed and rises at 1.5.
            ThrowOffAirPuff(new Vector2(536f, 177f), velocity.x * 0.5f, CHRIS_PUNCH_RESET_FRAMES);
        } else {
            // Once blowing stops, the blowing clip fades by 40% per step and stops below 0.01.
            if (chrisView.voiceAudioSource.isPlaying && chrisView.voiceAudioSource.clip == gm.soundManager.blowingSound) {
                chrisView.voiceAudioSource.volume *= 0.6f;
                if (chrisView.voiceAudioSource.volume < 0.01f) {
                    chrisView.voiceAudioSource.Stop();
                }
            }

            BlowingDownward = false;
            // Rising toward maxVerticalSpeed: below the target speed increases by floatAccelY per
            // step, more than 0.5 above it decreases, and within 0.5 it snaps to the target.
            if (InAir) {
                float maxVerticalSpeed = 5f;
                float floatAccelY = 1f;

                if (NonHeliumGas) {
                    maxVerticalSpeed = NonHeliumGasMaxVelocityY;
                    floatAccelY = NonHeliumGasAccelY;
                }

                // If going up
                if (newVelocityY <= maxVerticalSpeed - 0.5f && newVelocityY > 0f) {
                    // Rising under its own float clears the ceiling-jump flag.
                    CeilingJumped = false;
                    newVelocityY += floatAccelY * deltaTimeRate;
                } else {
                    // While still moving down, for example after a ceiling jump at -20, speed
                    // recovers by 1 per step.
                    if (newVelocityY <= maxVerticalSpeed - 0.5f && newVelocityY <= 0f) {
                        newVelocityY += floatAccelY * deltaTimeRate;
                        // Releasing Jump early during a ceiling jump triples the recovery, so
                        // Chris rebounds sooner.
                        if (JumpCanSlowTimer > 0f && !gm.player.GetButton("Jump") && newVelocityY < -3f) {
                            newVelocityY += 2f * floatAccelY * deltaTimeRate;
                        }
                    } else {
                        if (newVelocityY > maxVerticalSpeed + 0.5f) {
                            CeilingJumped = false;
                            newVelocityY -= floatAccelY * deltaTimeRate;
                        } else {
                            // For helium, anything from 4.5 to 5.5 snaps to exactly 5.
                            newVelocityY = maxVerticalSpeed;
                        }
                    }
                }
            }
        }

        // Floating knockback decays more slowly than on the ground: 0.4 per step, so 14 takes
        // about 33 steps to reach (-1, 1).
        if (KnockedBack) {
            if (newVelocityX > -1f && newVelocityX < 1f) {
                newVelocityX = 0f;
                KnockedBack = false;
            } else {
                if (newVelocityX <= -1f) {
                    newVelocityX += 0.4f * deltaTimeRate;
                } else {
                    newVelocityX -= 0.4f * deltaTimeRate;
                }
            }
        } else {
            if (DeathState == DeathStateEnum.ALIVE) {
                // Same acceleration and over-limit bleed as on the ground, with 6 as the limit.
                if (newVelocityX > -6f && h < 0 || newVelocityX < 6 && h > 0) {
                    newVelocityX = velocity.x + h * deltaTimeRate;
                }

                if (newVelocityX > 6) {
                    newVelocityX -= 0.75f * deltaTimeRate;
                    if (newVelocityX < 6) {
                        newVelocityX = 6;
                    }
                }

                if (newVelocityX < -6) {
                    newVelocityX += 0.75f * deltaTimeRate;
                    if (newVelocityX > -6) {
                        newVelocityX = -6;
                    }
                }
            }

            // Floating friction: 0.5 per step until the speed is inside (-1, 1), then 0.
            if (h == 0 || DeathState != DeathStateEnum.ALIVE) {
                float moveStopSpeed = 0.5f;

                if (newVelocityX >= 1f) {
                    newVelocityX -= moveStopSpeed * deltaTimeRate;
                } else {
                    if (newVelocityX <= -1f) {
                        newVelocityX += moveStopSpeed * deltaTimeRate;
                    } else {
                        newVelocityX = 0f;
                    }
                }
            }

            // Windy levels blow floating Chris left at 16 for this step, except during a sonic
            // burst.
            if (gm.level.wind && SonicBurstPunchDurationTimer == 0f) {
                windVelocity.x = -16f;
            }
        }

        velocity = new Vector2(newVelocityX, newVelocityY);

        if (DeathState == DeathStateEnum.ALIVE && SonicBurstPunchDurationTimer == 0f) {
            if (h > 0 && !FacingRight) {
                FacingRight = !FacingRight;
            } else if (h < 0 && FacingRight) {
                FacingRight = !FacingRight;
            }
        }

        // Over-inflation counts up to 16; at that point forced sharp damage of 999 pops Chris.
        if (OverInflateTimer > 0f) {
            OverInflateTimer += deltaTimeRate;
            if (OverInflateTimer >= CHRIS_SWORD_FRAMES) {
                DamageChris(0, MonsterModel.Sharpness.SHARP, 999, true, null, true);
            }
        }
    }

    /// <summary>
    /// Starts or resumes the balloon form and spends one balloon; zero difficulty inflates even
    /// with none. With no balloons, a fresh press by a player who can own balloons plays a buzz
    /// instead. instantly skips the morph and the sound.
    /// </summary>
    public void Inflate(bool instantly = false) {
        if (gm.level.instructionMessageEndCommand != null && gm.level.instructionMessageEndCommand == "inflate") {
            gm.level.ResetInstructionText();
        }

        if (gm.gameData.balloons > 0 || gm.gameData.IsZeroDifficultyMode()) {
            if (FloatState == FloatStateEnum.NORMAL) {
                // A fresh inflate takes 16 steps.
                ChangeFloatStateTimer = CHRIS_SWORD_FRAMES;
            } else {
                // Reversing a deflate partway keeps progress. For example, MORPH_OUT with 10 steps
                // left becomes MORPH_IN with 16 - 10 = 6 left.
                if (FloatState == FloatStateEnum.MORPH_OUT) {
                    ChangeFloatStateTimer = CHRIS_SWORD_FRAMES - ChangeFloatStateTimer;
                }
            }

            FloatState = FloatStateEnum.MORPH_IN;

            if (instantly) {
                FloatState = FloatStateEnum.FLOATING;
                ChangeFloatStateTimer = 0;
            }

            // Chris becomes airborne right away; landing against a ceiling later clears this.
            InAir = true;

            StopHanging();

            if (!instantly) {
                SoundManager.PlaySound(gm.soundManager.inflateSound, chrisView.effectAudioSource, 0.7f, 0.7f, 0.95f, 1.05f, true, position);
            }

            // Clearing the cooldown lets a flip attack start as soon as Chris inflates.
            PunchCooldownTimer = 0f;
            SuperBounceDownTimer = 0f;

            // The clamp keeps the count at zero when zero difficulty inflated without a balloon.
            gm.gameData.balloons--;

            if (gm.gameData.balloons < 0) {
                gm.gameData.balloons = 0;
            }

            // A falling Chris loses a quarter of his downward speed when the balloon starts.
            if (velocity.y < 0) {
                velocity.y = velocity.y * 0.75f;
            }
        } else {
            if (gm.gameData.maxBalloons > 0 && gm.player.GetButtonDown("Inflate")) {
                // buzz
                gm.soundManager.PlayGlobalSound(gm.soundManager.buzzSound, 0.4f, 0.4f);
                // Lets other code know a refused inflate just happened, for 20 steps.
                InflateBuzzTimer = 20;
            }
        }
    }

    /// <summary>
    /// Starts the morph back to walking. Modes that require floating, and an active
    /// ForceInflateTimer, refuse it. YAccel takes over the current vertical speed, so the ground
    /// code carries on from it.
    /// </summary>
    public void Deflate(bool instantly = false) {
        if (gm.level.instructionMessageEndCommand != null && gm.level.instructionMessageEndCommand == "deflate") {
            gm.level.ResetInstructionText();
        }

        if (gm.gameData.floatAbility == GameData.FloatAbilitiesEnum.MUST_FLOAT || gm.gameData.floatAbility == GameData.FloatAbilitiesEnum.TOTAL_BALLOON) {
            return;
        }

        if (ForceInflateTimer > 0f) {
            return;
        }

        // A fresh deflate takes 16 steps; reversing an inflate keeps progress, as in Inflate.
        if (FloatState == FloatStateEnum.FLOATING) {
            ChangeFloatStateTimer = CHRIS_SWORD_FRAMES;
        } else {
            if (FloatState == FloatStateEnum.MORPH_IN) {
                ChangeFloatStateTimer = CHRIS_SWORD_FRAMES - ChangeFloatStateTimer;
            }
        }

        if (instantly) {
            FloatState = FloatStateEnum.NORMAL;
            ChangeFloatStateTimer = 0;
        }

        // MORPH_OUT is assigned after the instantly block, so FloatState always ends as MORPH_OUT
        // here. With instantly, the zeroed timer lets HandleNormalMovement finish the morph on its
        // next run.
        FloatState = FloatStateEnum.MORPH_OUT;
        YAccel = velocity.y;
        InAir = true;

        if (!instantly) {
            SoundManager.PlaySound(gm.soundManager.deflateSound, chrisView.effectAudioSource, 0.7f, 0.7f, 0.95f, 1.05f, true, position);
        }

        PunchCooldownTimer = 0f;

        // Deflating in a level whose name ends in "PokerbillPen" starts that level's second custom
        // script.
        if (gm.level.levelName.EndsWith("PokerbillPen")) {
            gm.level.StartCustomScript2();
        }
    }

    /// <summary>
    /// Animates a normal (unpopped) death. The glasses fly off once the fall passes -6, and landing
    /// moves the state to a 32-step wait before Die.
    /// </summary>
    private void HandleFallingWhenKilled() {
        // if just got killed
        if (DeathState == DeathStateEnum.KILLED_AND_FALLING) {
            // if glasses not gone and fell long enough
            if (!GlassesFellOff && velocity.y < -6) {
                GlassesFellOff = true;
                float x = position.x;

                // ReSharper disable once CompareOfFloatsByEqualityOperator
                if (FacingRight) {
                    // The glasses start half a unit behind Chris and fly backward at 3 relative to
                    // his visible speed.
                    x -= 0.5f;
                } else {
                    x += 0.5f;
                }

                // create glasses
                ParticleModel particle = new ParticleModel("Glasses", gm.level, x, position.y + 0.75f);

                // ReSharper disable once CompareOfFloatsByEqualityOperator
                if (FacingRight) {
                    particle.velocity.x = apparentVelocity.x - 3f;
                } else {
                    particle.velocity.x = apparentVelocity.x + 3f;
                }

                particle.velocity.y = 3f;
                particle.checkCollisions = true;
                gm.level.AddParticle(particle);
            }

            if (!InAir) {
                // Landing dead starts the 32-step pause before Die.
                DeathState = DeathStateEnum.DEAD_AND_WAITING_TO_RESET;
                DeathTimer = 32f;
            }
        }
    }

    /// <summary>
    /// Grabs a ledge while falling past a wall top. This needs Chris on foot, airborne, not rising,
    /// not attacking or diving or bursting, moving into and facing the wall, with no tile just
    /// above the grab point and no floor just below his feet.
    /// </summary>
    private void CheckForHanging() {
        if (IsFloating() || !InAir || Hanging || velocity.y > 0 || PunchTimer > 0f || SuperBounceDownTimer > 0f || SonicBurstPunchDurationTimer > 0f) {
            return;
        }

        LevelModel level = gm.level;

        // Position of the point 0.2 below the head within its tile row. For example, with a tile
        // height of 1 and y = 2.35, the point is at 4.05 and the remainder is 0.05. That passes
        // the NO_FLOAT window but not the other one, which needs at least 0.8.
        float modCeiling = Math.Abs((position.y + CHRIS_HEIGHT - 0.2f) % level.tiles.tileHeight);
        if (gm.gameData.floatAbility == GameData.FloatAbilitiesEnum.NO_FLOAT) {
            if (modCeiling > 0.2f && modCeiling < 0.8f) {
                return;
            }
        } else {
            if (modCeiling < 0.8f) {
                return;
            }
        }

        // Ground half a unit under the feet means Chris is about to land, so no hang starts.
        bool obstacleTop = level.tiles.getObstacle(position.x, position.y - 0.5f, false, true, true);

        if (obstacleTop) {
            return;
        }

        // Wall probes half a unit to each side at 0.4 below the head; the wall must be solid
        // there, and the spot 0.1 above the head on that side must be empty.
        bool obstacleJustLeft = level.tiles.getObstacle(position.x - 0.5f, position.y + CHRIS_HEIGHT - 0.4f, false, false, true);
        bool obstacleJustRight = level.tiles.getObstacle(position.x + 0.5f, position.y + CHRIS_HEIGHT - 0.4f, false, false, true);

        if (obstacleJustLeft && velocity.x < 0 && !FacingRight) {
            bool obstacleLeftUp = level.tiles.getObstacle(position.x - 0.5f, position.y + CHRIS_HEIGHT + 0.1f, false, false, true);
            if (!obstacleLeftUp) {
                StartHanging();
            }
        } else {
            if (obstacleJustRight && velocity.x > 0 && FacingRight) {
                bool obstacleRightUp = level.tiles.getObstacle(position.x + 0.5f, position.y + CHRIS_HEIGHT + 0.1f, false, false, true);
                if (!obstacleRightUp) {
                    StartHanging();
                }
            }
        }
    }

    /// <summary>
    /// Locks Chris onto the ledge: snaps his height, zeroes motion and plays a grab sound. The
    /// retro outfit cannot hang.
    /// </summary>
    private void StartHanging() {
        if (gm.level.instructionMessageEndCommand != null && gm.level.instructionMessageEndCommand == "hang") {
            gm.level.ResetInstructionText();
        }

        // Can't hang in retro mode because the sprites don't have them
        if (gm.gameData.chrisOutfit == GameData.ChrisOutfitEnum.RETRO) {
            return;
        }

        Hanging = true;
        // Snaps to a fixed height below the tile edge. For example, y = 3.2 gives ceil(2.69) -
        // 0.35 = 2.65, and prePosition is given the same height.
        position.y = (float)Math.Ceiling((position.y - 0.51f)) - .35f;
        prePosition.y = position.y;
        velocity = new Vector2(0f, 0f);
        YAccel = 0f;
        // HangingTimer gets 6 here.
        HangingTimer = 6f;
        SoundManager.PlaySound(gm.soundManager.jumpSound, chrisView.voiceAudioSource, 0.6f, 0.8f, 1.05f, 1.1f, true, position);
    }

    /// <summary>
    /// Resolves the body against the tile map after the move. Side probes every 0.2 up the body
    /// stop horizontal motion at walls. Knee probes land a walking Chris on floors, or bounce a
    /// floating one. Head probes stop or bounce him on ceilings. The land and bump sounds, dust and
    /// super bounce launch are triggered here too.
    /// </summary>
    private void CheckForBackgroundCollisions() {
        LevelModel level = gm.level;

        // check for touching ground below feet
        bool obstacleBelow = level.tiles.getObstacle(position.x, position.y - 0.1f, false, true, true);

        // check for bonking on ceiling above head
        bool obstacleAbove = level.tiles.getObstacle(position.x, position.y + CHRIS_HEIGHT, true, true, false);

        // left feet
        bool obstacleJustLeftLow = level.tiles.getObstacle(position.x - .45f, position.y + 0.2f, false, true, true);

        // right feet
        bool obstacleJustRightLow = level.tiles.getObstacle(position.x + .45f, position.y + 0.2f, false, true, true);

        // left
        bool obstacleJustLeftMid = level.tiles.getObstacle(position.x - .45f, position.y + 0.4f, true, true, true);
        // Side probes sit at ±0.45 every 0.2 from 0.4 to 1.4 above the feet; low (0.2) and head
        // (1.7) probes are added separately.
        bool obstacleJustRightMid = level.tiles.getObstacle(position.x + .45f, position.y + 0.4f, true, true, true);
        bool obstacleJustLeftMid2 = level.tiles.getObstacle(position.x - .45f, position.y + 0.6f, true, true, true);
        bool obstacleJustRightMid2 = level.tiles.getObstacle(position.x + .45f, position.y + 0.6f, true, true, true);
        bool obstacleJustLeftMid3 = level.tiles.getObstacle(position.x - .45f, position.y + 0.8f, true, true, true);
        bool obstacleJustRightMid3 = level.tiles.getObstacle(position.x + .45f, position.y + 0.8f, true, true, true);
        bool obstacleJustLeftMid4 = level.tiles.getObstacle(position.x - .45f, position.y + 1.0f, true, true, true);
        bool obstacleJustRightMid4 = level.tiles.getObstacle(position.x + .45f, position.y + 1.0f, true, true, true);
        bool obstacleJustLeftMid5 = level.tiles.getObstacle(position.x - .45f, position.y + 1.2f, true, true, true);
        bool obstacleJustRightMid5 = level.tiles.getObstacle(position.x + .45f, position.y + 1.2f, true, true, true);
        bool obstacleJustLeftMid6 = level.tiles.getObstacle(position.x - .45f, position.y + 1.4f, true, true, true);
        bool obstacleJustRightMid6 = level.tiles.getObstacle(position.x + .45f, position.y + 1.4f, true, true, true);

        // left head
        bool obstacleJustLeftHigh = level.tiles.getObstacle(position.x - .45f, position.y + 1.7f, true, true, false);

        // right head
        bool obstacleJustRightHigh = level.tiles.getObstacle(position.x + .45f, position.y + 1.7f, true, true, false);

        // A left wall counts when a mid probe hits and no kick is running. It also counts when the
        // head probe hits with no ceiling above, or when the foot probe hits with no floor below;
        // if Chris is grounded or bursting, either of those is enough by itself. The ceiling and
        // floor exceptions keep tiles under the feet or over the head from acting as walls.
        if ((obstacleJustLeftHigh && PropulsionKickDurationTimer == 0f && (!obstacleAbove || !InAir || SonicBurstPunchDurationTimer != 0)) || ((obstacleJustLeftMid || obstacleJustLeftMid2 || obstacleJustLeftMid3 || obstacleJustLeftMid4 || obstacleJustLeftMid5 || obstacleJustLeftMid6) && PropulsionKickDurationTimer == 0f) || (obstacleJustLeftLow && (!obstacleBelow || !InAir || SonicBurstPunchDurationTimer != 0))) {
            if (velocity.x < 0) {
                // Only leftward motion is stopped, and its speed is capped at 9 rather than
                // zeroed.
                if (velocity.x < -9f) {
                    velocity.x = -9f;
                }

                // Effects see no horizontal motion against a wall.
                apparentVelocity.x = 0f;
                // Snaps to 0.45 into the current tile column. For example, with a tile width of 1,
                // x = 5.3 becomes 5.45. The next check keeps Chris at least half his width from
                // the level's left edge.
                position.x = ((float)Math.Floor(position.x / level.tiles.tileWidth)) * level.tiles.tileWidth + 0.45f;

                if (position.x < 0) {
                    position.x = (CHRIS_WIDTH / 2);
                }

                // A sonic burst into a wall raises its cooldown to at least 12 steps.
                if (SonicBurstPunchDurationTimer > 0f && SonicBurstPunchCooldownTimer < CHRIS_PUNCH_FRAMES) {
                    SonicBurstPunchCooldownTimer = CHRIS_PUNCH_FRAMES;
                }
            }
        }

        // Mirror of the left-wall test for moving right.
        if ((obstacleJustRightHigh && PropulsionKickDurationTimer == 0f && (!obstacleAbove || !InAir || SonicBurstPunchDurationTimer != 0)) || ((obstacleJustRightMid || obstacleJustRightMid2 || obstacleJustRightMid3 || obstacleJustRightMid4 || obstacleJustRightMid5 || obstacleJustRightMid6) && PropulsionKickDurationTimer == 0f) || (obstacleJustRightLow && (!obstacleBelow || !InAir || SonicBurstPunchDurationTimer != 0))) {
            if (velocity.x > 0) {
                if (velocity.x > 9f) {
                    velocity.x = 9f;
                }

                apparentVelocity.x = 0f;
                // Snaps to 0.45 before the next tile boundary. For example, x = 5.7 with a width
                // of 1 becomes 5.55, clamped inside the level's right edge.
                position.x = (((float)Math.Floor(position.x / level.tiles.tileWidth)) + 1) * level.tiles.tileWidth - 0.45f;
                if (position.x > level.tiles.tileWidth * level.tiles.tileCols) {
                    position.x = level.tiles.tileWidth * level.tiles.tileCols - (CHRIS_WIDTH / 2);
                }

                if (SonicBurstPunchDurationTimer > 0 && SonicBurstPunchCooldownTimer < CHRIS_PUNCH_FRAMES) {
                    SonicBurstPunchCooldownTimer = CHRIS_PUNCH_FRAMES;
                }
            }
        }

        // knees
        bool obstacleJustLeftKnees = level.tiles.getObstacle(position.x - .44f, position.y - 0.1f, false, true, true);
        // Knee probes sit 0.1 below the feet at ±0.44 and detect landing.
        bool obstacleJustRightKnees = level.tiles.getObstacle(position.x + .44f, position.y - 0.1f, false, true, true);

        // shins
        bool obstacleJustLeftShins = level.tiles.getObstacle(position.x - .44f, position.y - 0.3f, false, true, true);
        // Shin probes sit 0.3 below the feet; if both are clear, a grounded walking Chris has
        // stepped off a ledge.
        bool obstacleJustRightShins = level.tiles.getObstacle(position.x + .44f, position.y - 0.3f, false, true, true);

        // ground sound
        TilesModel.TileSoundClass soundClass = level.tiles.getSoundClass(position.x, position.y - .5f);

        // Walking off an edge starts a 4-step grace window in which Jump still works.
        if (!IsFloating() && !obstacleJustLeftShins && !obstacleJustRightShins && !InAir) {
            InAir = true;
            JustFellTimer = 4f;
        }

        // Any knee contact means solid ground under the feet.
        if (obstacleJustLeftKnees || obstacleJustRightKnees) {
            // bounce if hit solid ground
            if (velocity.y < 0 && !IsFloating()) {
                // Only a downward-moving Chris lands; a rising one passes upward through.
                float newY = position.y;
                // Climbs out of the ground in 0.5 steps. The loop only runs while newY is at most
                // 0, which holds everywhere inside the level.
                while (newY <= 0f && (level.tiles.getObstacle(position.x - .44f, newY - 0.1f, false, true, true) || level.tiles.getObstacle(position.x + .44f, newY - 0.1f, false, true, true))) {
                    newY += 0.5f;
                }

                // A short platform lowers the landing height by less than a full tile.
                float subtract = 1;
                if (level.tiles.getShortPlatform(position.x - 0.44f, newY - 0.1f) || level.tiles.getShortPlatform(position.x + 0.44f, newY - 0.1f)) {
                    subtract = level.tiles.shortPlatformHeight;
                }

                // For example, ground top at -4 and Chris sunk to -4.1: the loop stops at -3.6,
                // and ceil(-3.71) - 1 + 0.05 gives -3.95, just above the ground.
                position.y = ((float)Math.Ceiling(newY - 0.11f)) - subtract + 0.05f;

                // ReSharper disable once CompareOfFloatsByEqualityOperator
                if (velocity.y < -4) {
                    JustLandedTimer = 8f;
                    // ReSharper disable once CompareOfFloatsByEqualityOperator
                    if (gm.gameData.floatAbility == GameData.FloatAbilitiesEnum.NO_FLOAT) {
                        JustLandedTimer = 10f;
                    }
                }

                float oldVelocity = velocity.y;
                velocity.y = 0f;
                InAir = false;
                YAccel = 0f;

                // Landing during a dive turns into a 23-step launch upward with a louder sound and
                // four dust puffs.
                if (SuperBounceDownTimer > 0f) {
                    SuperBounceDownTimer = 0f;
                    SuperBounceUpTimer = 23f;
                    YAccel = 23f;
                    InAir = true;
                    SoundManager.PlaySound(gm.soundManager.superBounceSound, chrisView.feetAudioSource, 0.7f, 0.7f, 0.9f, 1.1f, true, position);

                    CreateFootDust(-2f, 1f, 0.4f * -1, 0, 1f, soundClass);
                    CreateFootDust(2f, 1f, 0.4f * 1, 0, 1f, soundClass);

                    CreateFootDust(-1f, 0.8f, 0.2f * -1, 0, 1f, soundClass);
                    CreateFootDust(1f, 0.8f, 0.2f * 1, 0, 1f, soundClass);
                } else {
                    // Landing volume depends on the tile's sound class.
                    float volume = gm.soundManager.GetFootVolumeMultiplier(soundClass);
                    SoundManager.PlaySound(gm.soundManager.GetLandSound(soundClass), chrisView.feetAudioSource, 0.45f * volume, 0.55f * volume, 0.8f, 1.2f, true, position);

                    // Dust scales with impact speed: a fall at terminal -14 gives a scale near 1,
                    // and -7 gives about 0.45.
                    float footDustSpeedScale = oldVelocity / -14f - UnityEngine.Random.Range(0f, 0.1f);
                    CreateFootDust(-2 * footDustSpeedScale, 0f, 0.4f * -1 * footDustSpeedScale, 0, footDustSpeedScale, soundClass);
                    CreateFootDust(2 * footDustSpeedScale, 0f, 0.4f * 1 * footDustSpeedScale, 0, footDustSpeedScale, soundClass);
                }
            } else {
                // A floating Chris touching the floor bounces back up at a tenth of his speed.
                if (velocity.y < 0 && IsFloating()) {
                    float newY = position.y;
                    while (newY <= 0f && (level.tiles.getObstacle(position.x - .44f, newY - 0.1f, false, true, true) || level.tiles.getObstacle(position.x + .44f, newY - 0.1f, false, true, true))) {
                        newY += 0.5f;
                    }

                    position.y = ((float)Math.Ceiling(newY - 0.1f)) - 1 + 0.05f;

                    // For example, -5 becomes 0.5 upward; the bounce sound plays only above 0.8.
                    velocity.y *= -0.1f;

                    if (Math.Abs(velocity.y) > 0.8f) {
                        SoundManager.PlaySound(gm.soundManager.lightBounceSound, chrisView.feetAudioSource, 0.9f, 1f, 0.95f, 1.05f, true, position);
                    }

                    JustBouncedOnFloorTimer = 22;
                }
            }
        }

        // left head
        bool ceilingFootBalloonLeft = level.tiles.getObstacle(position.x - 0.44f, position.y + CHRIS_HEIGHT + 0.09f, true, true, false); 

        // right head
        bool ceilingFootBalloonRight = level.tiles.getObstacle(position.x + 0.44f, position.y + CHRIS_HEIGHT + 0.09f, true, true, false);

        // A floating Chris with no ceiling overhead is airborne again.
        if (IsFloating() && !ceilingFootBalloonLeft && !ceilingFootBalloonRight && !InAir) {
            InAir = true;
            JustFellTimer = 4f;
        }

        // A floating Chris rests against ceilings; head contact only counts when the knees are
        // clear.
        if (ceilingFootBalloonLeft || ceilingFootBalloonRight) {
            if (!obstacleJustLeftKnees && !obstacleJustRightKnees) {
                if (IsFloating()) {
                    // if Chris is floating
                    if (velocity.y >= -0.01 && velocity.y != 0) {
                        // Moving up, or just barely down, toward the ceiling.
                        float newY = position.y;
                        // Steps down one unit at a time until the head probes are clear.
                        while (newY <= (level.tiles.tileHeight * level.tiles.tileRows) && (level.tiles.getObstacle(position.x - .44f, newY + CHRIS_HEIGHT + 0.09f, true, true, false) || level.tiles.getObstacle(position.x + .44f, newY + CHRIS_HEIGHT + 0.09f, true, true, false))) {
                            newY--;
                        }

                        float subtract = 1;
                        // ReSharper disable once CompareOfFloatsByEqualityOperator
                        if (level.tiles.getFlatPlatform(position.x - 0.44f, newY + 1f + CHRIS_HEIGHT + 0.09f) || level.tiles.getFlatPlatform(position.x + 0.44f, newY + 1f + CHRIS_HEIGHT + 0.09f)) {
                            // Flat platforms let Chris rest closer, using the platform's height
                            // instead of a full tile.
                            subtract = 2 - level.tiles.flatPlatformHeight;
                        }

                        // For example, ceiling bottom at 5 and y = 3.05: the loop stops at 2.05,
                        // floor(4.04) + 1 - 1.9 - 0.04 gives 3.06, and the head ends 0.04 below
                        // the ceiling.
                        position.y = ((float)Math.Floor(newY + CHRIS_HEIGHT + 0.09f)) + subtract - CHRIS_HEIGHT - 0.04f;

                        // Fast arrivals above 2.4 bounce back at 80%, for example 3 becomes -2.4.
                        if (velocity.y > 2.4f) {
                            velocity.y *= -0.8f;
                            SoundManager.PlaySound(gm.soundManager.lightBounceSound, chrisView.feetAudioSource, 0.9f, 1f, 0.95f, 1.05f, true, position);
                            JustLandedTimer = CHRIS_PUNCH_FRAMES;
                            CeilingJumped = false;
                        } else {
                            // Slower arrivals come to rest, except with a sinking gas, which never
                            // rests on a ceiling.
                            if (!NonHeliumGas || NonHeliumGasMaxVelocityY >= 0) {
                                InAir = false;
                                velocity.y = 0;
                                CeilingJumped = false;
                            }
                        }
                    }
                } else {
                    // if Chris is not floating
                    if (velocity.y >= -0.01 && velocity.y != 0) {
                        // A walking Chris bumping a ceiling loses his upward speed and starts a
                        // 16-step bump timer.
                        velocity.y = 0;
                        YAccel = 0;
                        JustBouncedOnCeilingTimer = CHRIS_SWORD_FRAMES;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Picks up collectables that Chris overlaps. With the static-cling skill, it also drags
    /// on-screen collectables within 3 units toward him. Does nothing unless Chris is alive.
    /// </summary>
    private void CheckForObjectCollisions() {
        // skip if not alive
        if (DeathState != DeathStateEnum.ALIVE) {
            return;
        }

        LevelModel level = gm.level;

        // check collectables
        Rect hitbox = GetHitbox();
        // Only collectables inside the camera view are pulled.
        Rect cameraRect = gm.GetCameraRect();

        for (int i = 0; i < level.collectables.Count; i++) {
            CollectableModel cm = level.collectables[i];

            // Collectables without a view are skipped.
            if (!cm.isCollected() && cm.GetView() != null) {
                if (cm.getHitbox().Overlaps(hitbox)) {
                    cm.collect();
                    cm.GetView().spriteRenderer.enabled = false;
                    // The object is destroyed after twice the pickup clip's length, so the sound
                    // can finish while the sprite is already hidden.
                    if (cm.GetView().audioSource.clip != null) {
                        UnityEngine.Object.Destroy(cm.GetView().collectablePrefab.gameObject, cm.GetView().audioSource.clip.length * 2);
                    } else {
                        UnityEngine.Object.Destroy(cm.GetView().collectablePrefab.gameObject);
                    }
                } else {
                    Vector2 position = new Vector2(cm.x, cm.y);
                    if (cameraRect.Contains(position) && gm.gameData.KnowsStaticCling()) {
                        Vector2 chrisCenter = hitbox.center;

                        float distance = Vector2.Distance(chrisCenter, position);
                        if (distance < 3f) {
                            // The pull grows as the item gets closer. For example, at distance 2
                            // it moves (3 - 2) × 0.08 = 0.08 units toward Chris's hitbox centre
                            // this step.
                            position += (chrisCenter - position).normalized * (3 - distance) * 0.08f;

                            cm.setX(position.x);
                            cm.setY(position.y);

                            cm.view.startY = position.y; // to make it not come back to orig y
                            cm.view.collectablePrefab.transform.position = position;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Handles falling below the bottom row. Normally this kills Chris. In zero difficulty he is
    /// instead returned to his last grounded position and float state with 48 steps of blinking
    /// invulnerability.
    /// </summary>
    public void CheckForFallenIntoPit() {
        if (!canDieByFalling) {
            return;
        }

        // ReSharper disable once CompareOfFloatsByEqualityOperator
        if (position.y < -(gm.level.tiles.tileRows * gm.level.tiles.tileHeight) - 2.2f) {
            // The bottom edge is at -(rows × tileHeight). Walking Chris dies 2.2 below it, and
            // floating Chris 5 below.
            if (!IsFloating() || (IsFloating() && position.y < -(gm.level.tiles.tileRows * gm.level.tiles.tileHeight) - 5f)) {
                if (!gm.gameData.IsZeroDifficultyMode()) {
                    Die();
                } else {
                    position = preFallPosition;
                    // prePosition is moved too, so the teleport is not carried over as motion.
                    prePosition = position;

                    BlinkingInvulnerableTimer = 48f;

                    FloatState = preFallFloatState;
                    // Returning to a floating state also blocks deflating for 48 steps.
                    if (FloatState == FloatStateEnum.FLOATING || FloatState == FloatStateEnum.MORPH_IN) {
                        CantDeflateTimer = 48f;
                    }

                    velocity = new Vector2(0, 0);
                }
            }
        }
    }

    /// <summary>
    /// Once the fade is complete, refills health, magic and balloons and clears the defense shield.
    /// It then either runs the level's final-death script or restarts the level from its start
    /// point with the saved float state.
    /// </summary>
    public void CheckForDeathFadeOut() {
        if (gm.faderController.IsFaded()) {
            gm.gameData.health = gm.gameData.maxHealth;
            gm.gameData.mp = gm.gameData.maxMp;
            gm.gameData.balloons = gm.gameData.maxBalloons;
            gm.gameData.defenseActive = false;

            if (gm.level.onFinalDeathScript != null) {
                gm.level.StartOnFinalDeathScript();
            } else {
                StopLevel = true;
                gm.StartLevel(gm.levelName, false, true, false, gm.level.chrisStartX, gm.level.chrisStartY, gm.level.chrisStartFacingRight, gm.gameData.floatState);
            }
        }
    }

    /// <summary>
    /// Runs when a floating Chris rises more than 3 above the top of the level (rows lie below y =
    /// 0). Levels that allow it ask the player about the world map. Otherwise total balloon mode
    /// takes a lethal forced hit, switchable floaters are deflated and blocked from reinflating for
    /// 48 steps, and others are pushed back down 3.
    /// </summary>
    public void CheckForWorldMap() {
        // ReSharper disable once CompareOfFloatsByEqualityOperator
        if (position.y > 3f && IsFloating()) {
            // allowZeroDifficultyDeath is turned on only around this hit, so even zero difficulty
            // pops here.
            if (!gm.level.floatToWorldMap) {
                if (gm.gameData.floatAbility == GameData.FloatAbilitiesEnum.TOTAL_BALLOON) {
                    gm.level.allowZeroDifficultyDeath = true;
                    DamageChris(0, MonsterModel.Sharpness.SHARP, 24, true, null, true);
                    gm.level.allowZeroDifficultyDeath = false;
                } else if (gm.gameData.floatAbility == GameData.FloatAbilitiesEnum.CAN_SWITCH) {
                    CantInflateTimer = 48f;
                    Deflate();
                } else {
                    position.y -= 3f;
                }
            } else {
                // The query freezes animations until StartWorldMap or CancelWorldMap answers it.
                gm.level.levelMenu = new LevelYesNoQueryModel(gm, Util.Localize("FLOAT.TO.THE.WORLD.MAP"), StartWorldMap, CancelWorldMap);
                gm.level.animationsFrozen = true;
            }
        }
    }

    /// <summary>
    /// Shows a yes/no query and freezes animations; the caller polls queryAnswered and queryYes,
    /// which OnQueryYes or OnQueryNo set.
    /// </summary>
    public void StartQuery(string msg) {
        gm.level.levelMenu = new LevelYesNoQueryModel(gm, msg, OnQueryYes, OnQueryNo);
        gm.level.animationsFrozen = true;
        queryAnswered = false;
    }

    public void OnQueryYes() {
        queryAnswered = true;
        queryYes = true;
        gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound);
        gm.level.levelMenu = null;
        gm.level.animationsFrozen = false;
    }

    public void OnQueryNo() {
        queryAnswered = true;
        queryYes = false;
        gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound);
        gm.level.levelMenu = null;
        gm.level.animationsFrozen = false;
    }

    /// <summary>
    /// Accepts the world-map query and starts the fade. FixedUpdateChris then waits for the fade
    /// before counting the trip and starting the world map.
    /// </summary>
    private void StartWorldMap() {
        gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound);
        gm.level.levelMenu = null;
        gm.level.animationsFrozen = true;
        gm.faderController.StartFadeOut();

        // Music and ambience fade unless the current song is the named one, which keeps playing
        // into the world map.
        if (gm.soundManager.currentSongName != "22-Into the Vortex") {
            gm.soundManager.FadeOutAmbience();
            gm.soundManager.FadeOutSong();
        }

        WaitingToEnterWorldMap = true;
    }

    /// <summary>
    /// Declines the world-map query: deflates a switchable floater, or pushes others back down 3 so
    /// the check does not fire again immediately.
    /// </summary>
    private void CancelWorldMap() {
        gm.soundManager.PlayGlobalSound(gm.soundManager.confirmSound);
        gm.level.levelMenu = null;
        gm.level.animationsFrozen = false;
        if (gm.gameData.floatAbility == GameData.FloatAbilitiesEnum.CAN_SWITCH) {
            Deflate();
        } else {
            position.y -= 3f;
        }
    }

    /// <summary>
    /// Starts a jump from the ground, within the 4-step walk-off grace, or from a ledge. Without
    /// float ability a ledge jump becomes a climbing struggle instead of a jump.
    /// </summary>
    public void Jump() {
        if (gm.level.instructionMessageEndCommand != null && gm.level.instructionMessageEndCommand == "jump") {
            gm.level.ResetInstructionText();
        }

        // JustFellTimer gives the walk-off grace; it is zeroed so one grace window allows only one
        // jump.
        if (!InAir || JustFellTimer > 0 || Hanging) {
            InAir = true;
            JustFellTimer = 0f;
            // For the next 12 steps, releasing Jump cuts the rise short.
            JumpCanSlowTimer = CHRIS_PUNCH_FRAMES;
            if (Hanging) {
                if (gm.gameData.floatAbility == GameData.FloatAbilitiesEnum.NO_FLOAT) {
                    YAccel = 0;
                    StruggleHang();
                } else {
                    StopHanging();
                    // Jumping off a ledge gives an upward push of 16.
                    YAccel = CHRIS_SWORD_FRAMES;
                }
            } else {
                if (gm.gameData.floatAbility == GameData.FloatAbilitiesEnum.NO_FLOAT) {
                    StopHanging();
                    // Without float ability the jump is 10 instead of 17, roughly 10 versus 17
                    // steps of rise.
                    YAccel = 10;
                } else {
                    StopHanging();
                    YAccel = 17;
                }
            }

            // Each jump adds 100 while under 300, so the value peaks at 399.
            if (ExhaustionTimer < 300) {
                ExhaustionTimer += 100;
            }

            if (StruggleHangTimer == 0) {
                // The jump sound is skipped during a ledge struggle, which plays its own grunts.
                SoundManager.PlaySound(gm.soundManager.jumpSound, chrisView.voiceAudioSource, 0.8f, 1f, 0.95f, 1.05f, true, position);
            }
        }
    }

    /// <summary>
    /// Pushes a floating Chris off a ceiling (or off the floor he just bounced from) at -20. A
    /// positive balloon meter weakens the push and spends 35 of the meter.
    /// </summary>
    public void CeilingJump() {
        if (gm.level.instructionMessageEndCommand != null && gm.level.instructionMessageEndCommand == "ceilingjump") {
            gm.level.ResetInstructionText();
        }

        if (CanCeilingJump()) {
            InAir = true;
            JustFellTimer = 0f;
            JustLandedTimer = 0f;
            JustJumpedTimer = 4f;
            JumpCanSlowTimer = CHRIS_PUNCH_FRAMES;
            CeilingJumped = true;
            velocity.y = -20;

            if (TotalBalloonMeter > 0f) {
                // For example, a meter of 400 halves the push to -10 and leaves 365.
                velocity.y *= 1 - TotalBalloonMeter / 800;
                TotalBalloonMeter -= 35;
                if (TotalBalloonMeter < 0) {
                    TotalBalloonMeter = 0;
                }
            }

            if (ExhaustionTimer < 300) {
                ExhaustionTimer += 100;
            }

            if (gm.gameData.floatAbility != GameData.FloatAbilitiesEnum.TOTAL_BALLOON) {
                SoundManager.PlaySound(gm.soundManager.jumpSound, chrisView.voiceAudioSource, 0.8f, 1f, 0.95f, 1.05f, true, position);
            }
        }
    }

    /// <summary>
    /// Hitboxes share a bottom 0.2 above position.y. Standing: 0.85 × 1.615. Crouch-blocking
    /// between attacks: 1.211 tall. Crouching: 0.8075 tall. Super bounce dive: 1.33 wide and 0.8075
    /// tall. Floating: 1.33 × 1.515, starting 0.1 higher. forceHuman picks a walking box even when
    /// floating.
    /// </summary>
    public Rect GetHitbox(bool forceHuman = false) {
        if (SuperBounceDownTimer > 0f) return new Rect(position.x - (1.33f / 2), position.y + 0.2f, 1.33f, (CHRIS_HEIGHT - 0.2f - 0.085f) * 0.5f);
        if (forceHuman || !IsFloating()) {
            if (!Crouched) return new Rect(position.x - ((CHRIS_WIDTH) / 2), position.y + 0.2f, CHRIS_WIDTH, CHRIS_HEIGHT - 0.2f - 0.085f);
            // This line is only reached when Crouched is true, so it gives a three-quarter box for
            // a crouch with Blocking set and no attack running.
            if (Blocking && PunchTimer == 0f) return new Rect(position.x - ((CHRIS_WIDTH) / 2), position.y + 0.2f, CHRIS_WIDTH, (CHRIS_HEIGHT - 0.2f - 0.085f) * 0.75f);
            return new Rect(position.x - ((CHRIS_WIDTH) / 2), position.y + 0.2f, CHRIS_WIDTH, (CHRIS_HEIGHT - 0.2f - 0.085f) * 0.5f);
        } else {
            // floating hitbox is wider
            return new Rect(position.x - 1.33f / 2, position.y + 0.2f + 0.1f, 1.33f, (CHRIS_HEIGHT - 0.2f - 0.085f) - 0.1f);
        }
    }

    /// <summary>
    /// Triggers the restart: health 0, one more death counted, animations frozen and fade started.
    /// CheckForDeathFadeOut then finishes once the fade completes.
    /// </summary>
    public void Die() {
        gm.gameData.health = 0;
        gm.gameData.deathCount++;
        DeathState = DeathStateEnum.DEAD_RESET_NOW;
        gm.level.animationsFrozen = true;
        gm.faderController.StartFadeOut();
    }

    /// <summary>
    /// Per-step attack logic. It charges spells while Punch is held, starts or releases attacks
    /// from button edges, runs each spell handler, and adds fist and sword Pows during their live
    /// frames. Total balloon mode cannot attack at all.
    /// </summary>
    public void HandleAttacking() {
        if (gm.gameData.floatAbility == GameData.FloatAbilitiesEnum.TOTAL_BALLOON) {
            return;
        }

        // Charge particles are updated before the early return, so they still fade out while Chris
        // is knocked back, bursting or diving.
        HandleChargeMagic();

        if (DeathState != DeathStateEnum.ALIVE || KnockedBack || SonicBurstPunchDurationTimer > 0f || PropulsionKickDurationTimer > 0f || SuperBounceDownTimer > 0f) {
            return;
        }

        // ReSharper disable once CompareOfFloatsByEqualityOperator
        if (gm.player.GetButton("Punch") && PunchTimer == 0f && gm.gameData.currentAction != GameData.ActionEnum.DEFENSE && gm.gameData.currentAction != GameData.ActionEnum.FIST && gm.gameData.currentAction != GameData.ActionEnum.SWORD && gm.gameData.KnowsChargeMagic() && !swallowCharge) {
            // Charging needs a spell (not fist, sword or defense), the charge skill, no attack
            // running, and no swallowed press.
            ChargeAttackTimer += deltaTimeRate;
            PunchTimer = 0;

            // For example, at 12.5 steps the ramp is halfway: the pair passed to PlaySound becomes
            // 0.225 and 0.375. It jumps to 0.4/0.6 past 20 and 0.5/0.7 past 80. The sound only
            // starts when the charge source is idle.
            if (ChargeAttackTimer > 5) {
                float pitch = 0.5f;
                float volume = 1f;
                if (ChargeAttackTimer > LEVEL2_CHARGE_FRAMES) {
                    volume = 0.7f;
                    pitch = 0.5f;
                } else if (ChargeAttackTimer > LEVEL1_CHARGE_FRAMES) {
                    volume = 0.6f;
                    pitch = 0.4f;
                } else {
                    float percent = (ChargeAttackTimer - 5) / (LEVEL1_CHARGE_FRAMES - 5);
                    volume = .25f + .25f * percent;
                    pitch = .15f + .15f * percent;
                }

                if (!chrisView.chargeAudioSource.isPlaying) {
                    SoundManager.PlaySound(gm.soundManager.chargeSound, chrisView.chargeAudioSource, pitch, pitch, volume, volume, true, position);
                }
            }
        }

        // A release ends the charge and re-enables charging. A fresh press starts an attack. A
        // charge left over with Punch no longer held is released as well.
        if (gm.player.GetButtonUp("Punch")) {
            swallowCharge = false;
            ReleasePunch();
        } else {
            if (gm.player.GetButtonDown("Punch")) {
                PressPunch();
            } else {
                if (ChargeAttackTimer > 0 && !gm.player.GetButton("Punch")) {
                    ReleasePunch();
                }
            }
        }

        if (!gm.player.GetButton("Punch") && gm.level.currentHotspot == null) {
            // The swallowed block ends only once Punch is up and no hotspot script is running.
            swallowBlock = false;
        }

        // Each spell handler checks the selected action itself, so only the matching one acts.
        HandleFireball();
        HandleCrystal();
        HandleDefense();
        HandleThunder();

        // The fist is live in (0, 9] when walking and in (4, 23] for a flip.
        if ((!IsFloatingInAttackContext() && PunchTimer > 0 && PunchTimer <= CHRIS_PUNCH_FRAMES - CHRIS_PUNCH_READY_FRAMES) || (IsFloatingInAttackContext() && PunchTimer > CHRIS_FLIP_ATTACK_RESET_FRAMES && PunchTimer <= CHRIS_FLIP_ATTACK_FRAMES - CHRIS_FLIP_ATTACK_READY_FRAMES)) {
            float damage = 25f;
            // Damage is 25, or 30 with a level-1 charge; its sign tells which way the hit pushes.
            if (PunchChargeLevel > LEVEL1_CHARGE_FRAMES) {
                damage = 30f;
            }

            if (!FacingRight) {
                damage *= -1;
            }

            Rect fistRect = GetFistHitbox();
            // A zero-width box means no fist pose matched, so no Pow is added.
            if (fistRect.width > 0) {
                float fistDamageMultiplier = 1f;
                // ReSharper disable once CompareOfFloatsByEqualityOperator
                if (gm.gameData.currentAction == GameData.ActionEnum.FIST && gm.gameData.KnowsAirbagFist()) {
                    fistDamageMultiplier = 1.25f;
                }

                // Fist Pows last 24 steps in a flip and 12 otherwise.
                Pow fist = new Pow(fistRect, damage, 3f, fistDamageMultiplier, IsFloating() ? CHRIS_FLIP_ATTACK_FRAMES : CHRIS_PUNCH_FRAMES, false, false, false, true);
                gm.level.pows.Add(fist);

                // ReSharper disable once CompareOfFloatsByEqualityOperator
                if (gm.gameData.currentAction == GameData.ActionEnum.FIST && gm.gameData.KnowsAirbagFist() && EmittedFistWave < 2) {
                    // With the airbag skill, a wave is emitted on the second step the conditions
                    // hold. For a walking punch that is the view's punch step 2; for a flip it is
                    // any live step while not blowing downward.
                    if (!IsFloatingInAttackContext() && chrisView.GetPunchStep() == 2) {
                        EmitFistWave();
                    } else {
                        if (IsFloatingInAttackContext() && PunchTimer > 0f && !BlowingDownward) {
                            EmitFlipAttackWave();
                        }
                    }
                }
            }
        }

        HandleSword();
    }

    /// <summary>
    /// Spawns the fist wave on its second call per attack. The wave travels 3 ahead of Chris's
    /// visible velocity for 6 steps with no gravity.
    /// </summary>
    private void EmitFistWave() {
        EmittedFistWave++;
        if (EmittedFistWave == 2) {
            Vector2 fistCenter = GetFistCenter();
            ParticleModel particle = new ParticleModel("Fist Wave", gm.level, fistCenter.x, fistCenter.y);
            particle.ay = 0f;
            particle.velocity = apparentVelocity;
            particle.timeToLive = 6f;
            particle.fadeOut = true;
            if (FacingRight) {
                particle.velocity.x += 3f;
            } else {
                particle.velocity.x -= 3f;
            }

            gm.level.particles.Add(particle);
        }
    }

    /// <summary>
    /// Flip-attack version of the wave. It is spawned at Chris's position, locked to his motion and
    /// facing, and lives four segments, about 10.2 steps.
    /// </summary>
    private void EmitFlipAttackWave() {
        EmittedFistWave++;
        if (EmittedFistWave == 2) {
            Vector2 fistCenter = GetFistCenter();
            ParticleModel particle = new ParticleModel("Flip Attack Wave", gm.level, position.x, position.y);
            particle.ay = 0f;
            particle.lockVelocityToChris = true;
            if (FacingRight) {
                particle.forceRight = true;
            } else {
                particle.forceLeft = true;
            }

            particle.timeToLive = CHRIS_FLIP_ATTACK_SEGMENT * 4;
            particle.fadeOut = true;
            gm.level.particles.Add(particle);
        }
    }

    /// <summary>
    /// Begins an attack on a Punch press. First, unless noHotspot is set, the press may start the
    /// script of the first overlapping punch hotspot. If that script swallows the punch, charge and
    /// block stay disabled until release. Otherwise an attack starts when the cooldown allows, with
    /// a shuffled voice clip and a sword sound if equipped.
    /// </summary>
    public void PressPunch(bool noHotspot = false) {
        if (gm.level.instructionMessageEndCommand != null && gm.level.instructionMessageEndCommand == "punch") {
            gm.level.ResetInstructionText();
        }

        if (!noHotspot) {
            bool weSwallowedPunchOnScript = false;

            Rect hitbox = GetHitbox();

            for (int i = 0; i < gm.level.hotspots.Count; i++) {
                HotspotModel hotspot = gm.level.hotspots[i];
                // Hotspots only trigger while no other hotspot script is running; the loop stops
                // at the first match.
                if (gm.level.currentHotspot == null && hitbox.Overlaps(hotspot.rect)) {
                    if (hotspot.onPunch) {
                        gm.level.swallowPunchOnScript = false;

                        gm.level.currentHotspot = hotspot;
                        gm.level.currentScript = 0;
                        ChargeAttackTimer = 0;
                        PunchTimer = 0;
                        hotspot.scripts[0].start(gm.level);

                        // The started script decides whether this press is consumed.
                        weSwallowedPunchOnScript = gm.level.swallowPunchOnScript;
                        break;
                    }
                }
            }

            if (weSwallowedPunchOnScript) {
                swallowCharge = true;
                swallowBlock = true;
                Blocking = false;
                return;
            }
        }

        // A press during the cooldown does nothing, and does not queue an attack.
        if (PunchCooldownTimer == 0f) {
            PunchChargeLevel = 0f;
            BeginPunch();

            // The list is empty only before the first punch.
            if (PunchSounds.Count == 0) {
                ShufflePunchSounds();
            }

            AudioClip punchSound = gm.soundManager.punchSound[PunchSounds[PunchSoundIndex]];

            SoundManager.PlaySound(punchSound, chrisView.voiceAudioSource, 0.6f, 0.8f, 1.0f, 1.05f, true, position);

            // After the last clip in the shuffled order, the index wraps and a new order is drawn.
            PunchSoundIndex++;
            if (PunchSoundIndex >= gm.soundManager.punchSound.Length) {
                PunchSoundIndex = 0;
                ShufflePunchSounds();
            }

            if (SwordEquipped()) {
                if (gm.gameData.KnowsMasterSword()) {
                    SoundManager.PlaySound(gm.soundManager.laserSwordSound, chrisView.effectAudioSource, 0.6f, 0.8f, 0.8f, 0.9f, true, position);
                } else {
                    SoundManager.PlaySound(gm.soundManager.swordSound, chrisView.effectAudioSource, 0.6f, 0.8f, 1.1f, 1.3f, true, position);
                }
            }
        }
    }

    /// <summary>
    /// Refills PunchSounds with every clip index and shuffles it.
    /// </summary>
    private void ShufflePunchSounds() {
        PunchSounds.Clear();
        for (int i = 0; i < gm.soundManager.punchSound.Length; i++) {
            PunchSounds.Add(i);
        }

        Util.Shuffle(PunchSounds);
    }

    /// <summary>
    /// Starts an attack of the right length: 24 when floating, 16 with the sword, 12 otherwise. It
    /// latches direction and float state, clears the per-attack flags, and lets go of any ledge.
    /// </summary>
    private void BeginPunch() {
        ShootingRight = FacingRight;
        AttackFloatState = FloatState;
        CastSpell = false;
        PunchTimer = CHRIS_PUNCH_FRAMES;
        PunchCooldownTimer = CHRIS_PUNCH_FRAMES;
        StopHanging();

        if (IsFloating()) {
            PunchTimer = CHRIS_FLIP_ATTACK_FRAMES;
            PunchCooldownTimer = CHRIS_FLIP_ATTACK_FRAMES;
        } else {
            if (SwordEquipped()) {
                PunchTimer = CHRIS_SWORD_FRAMES;
                PunchCooldownTimer = CHRIS_SWORD_FRAMES;
            }
        }

        FormingSpellStep = 0;
        EmittedFistWave = 0;
        CreatedMasterSwordShot = false;
    }

    /// <summary>
    /// Records PunchChargeLevel and clears the charge. A charge of at least 5 with a spell selected
    /// starts the spell attack here, since PressPunch's attack has usually ended by then.
    /// </summary>
    public void ReleasePunch() {
        if (ChargeAttackTimer > LEVEL1_CHARGE_FRAMES) {
            // For example, a release at 35 keeps 35, while a release at 15 keeps 0.
            PunchChargeLevel = ChargeAttackTimer;
        } else {
            PunchChargeLevel = 0;
        }

        if (ChargeAttackTimer >= 5) {
            ChargeAttackTimer = 0;
            if (gm.gameData.currentAction != GameData.ActionEnum.DEFENSE && gm.gameData.currentAction != GameData.ActionEnum.FIST && !SwordEquipped()) {
                BeginPunch();

                if (ChargeAttackTimer > LEVEL1_CHARGE_FRAMES) {
                    SoundManager.PlaySound(gm.soundManager.releaseSound, chrisView.effectAudioSource, 1f, 1f, 1f, 1f, true, position);
                }
            }
        } else {
            ChargeAttackTimer = 0;
        }
    }

    /// <summary>
    /// World position of the fist in the current sprite, from per-sprite tables (retro tables for
    /// the retro outfit). Without a sprite or a table entry it returns the hitbox centre. Spell
    /// code treats a (0, 0) result as no fist position.
    /// </summary>
    public Vector2 GetFistCenter() {
        Sprite sprite = chrisView.currentSprite;
        if (sprite == null) {
            return GetHitbox().center;
        }

        if (!chrisView.fistLocations.ContainsKey(sprite.name)) {
            return GetHitbox().center;
        }

        Vector2 fistLocation = chrisView.fistLocations[sprite.name];

        if (gm.gameData.chrisOutfit == GameData.ChrisOutfitEnum.RETRO) {
            fistLocation = chrisView.retroFistLocations[sprite.name];
        }

        return Util.ConvertBitmapPointToWorldPoint(chrisView.spriteRenderer, fistLocation, true);
    }

    /// <summary>
    /// Returns the fist's damage box for the current attack frame, or a zero box outside the live
    /// window. Walking punches use six fixed offsets, in the units of Util's conversion helpers,
    /// for facing by crouched, standing or airborne. Flips use one tall box, shortened near a
    /// ceiling.
    /// </summary>
    public Rect GetFistHitbox() {
        Rect rect = new Rect(0, 0, 0, 0);

        if (!IsFloatingInAttackContext()) {
            if (PunchTimer > 0 && PunchTimer <= CHRIS_PUNCH_FRAMES - CHRIS_PUNCH_READY_FRAMES) {
                if (FacingRight && !Crouched && !InAir) {
                    // Each box is 28 × 21 of those units: 16 ahead of Chris and 60 up when
                    // standing, 9 ahead and 40 up when crouched, and 67 up in the air.
                    rect = new Rect(position.x + Util.ConvertWidthFromAirToUnity(16), position.y + Util.ConvertHeightFromAirToUnity(11 + 49), Util.ConvertWidthFromAirToUnity(28), Util.ConvertHeightFromAirToUnity(21));
                } else {
                    if (!FacingRight && !Crouched && !InAir) {
                        rect = new Rect(position.x - Util.ConvertWidthFromAirToUnity(16 + 28), position.y + Util.ConvertHeightFromAirToUnity(11 + 49), Util.ConvertWidthFromAirToUnity(28), Util.ConvertHeightFromAirToUnity(21));
                    } else {
                        if (FacingRight && Crouched) {
                            rect = new Rect(position.x + Util.ConvertWidthFromAirToUnity(9), position.y + Util.ConvertHeightFromAirToUnity(11 + 29), Util.ConvertWidthFromAirToUnity(28), Util.ConvertHeightFromAirToUnity(21));
                        } else {
                            if (!FacingRight && Crouched) {
                                rect = new Rect(position.x - Util.ConvertWidthFromAirToUnity(9 + 28), position.y + Util.ConvertHeightFromAirToUnity(11 + 29), Util.ConvertWidthFromAirToUnity(28), Util.ConvertHeightFromAirToUnity(21));
                            } else {
                                if (FacingRight && InAir) {
                                    rect = new Rect(position.x + Util.ConvertWidthFromAirToUnity(16), position.y + Util.ConvertHeightFromAirToUnity(11 + 56), Util.ConvertWidthFromAirToUnity(28), Util.ConvertHeightFromAirToUnity(21));
                                } else {
                                    if (!FacingRight && InAir) {
                                        rect = new Rect(position.x - Util.ConvertWidthFromAirToUnity(41), position.y + Util.ConvertHeightFromAirToUnity(11 + 56), Util.ConvertWidthFromAirToUnity(28), Util.ConvertHeightFromAirToUnity(21));
                                    }
                                }
                            }
                        }
                    }
                }

                // The airbag fist widens the box by 0.5 forward and enlarges it by 0.1 in height.
                if (gm.gameData.KnowsAirbagFist() && gm.gameData.currentAction == GameData.ActionEnum.FIST) {
                    rect.y -= 0.05f;
                    rect.height += 0.1f;
                    rect.width += 0.5f;

                    if (!FacingRight) {
                        rect.x -= 0.5f;
                    }
                }
            }
        } else {
            if (IsFloatingInAttackContext()) {
                // Flip live window, the same (4, 23] range used in HandleAttacking.
                if (PunchTimer >= 4f && PunchTimer <= 23f) {
                    float newY = position.y + Util.ConvertHeightFromAirToUnity(20 + 0) - 0.2f;
                    float height = Util.ConvertHeightFromAirToUnity(84) + 0.2f;

                    bool knockOutHere = false;
                    // A ceiling just above the head shortens the swing box.
                    if (gm.level.tiles.getObstacle(position.x - 0.44f, position.y + CHRIS_HEIGHT + 0.2f, true, true, false)
                      || gm.level.tiles.getObstacle(position.x + 0.44f, position.y + CHRIS_HEIGHT + 0.1f, true, true, false) || gm.level.tiles.getObstacle(position.x + 0.44f, position.y + CHRIS_HEIGHT + 0.5f, true, true, false)
                    ) {
                        knockOutHere = true;
                    }

                    if (knockOutHere) {
                        height = Util.ConvertHeightFromAirToUnity(65) + 0.3f;
                    }

                    if (FacingRight) {
                        rect = new Rect(position.x - Util.ConvertWidthFromAirToUnity(28), newY, Util.ConvertWidthFromAirToUnity(93 - 32), height);
                    } else {
                        if (!FacingRight) {
                            rect = new Rect(position.x - Util.ConvertWidthFromAirToUnity(33), newY, Util.ConvertWidthFromAirToUnity(93 - 32), height);
                        }
                    }

                    // The airbag fist widens the flip box by 0.6 forward and lengthens it by 0.2
                    // downward.
                    if (gm.gameData.KnowsAirbagFist() && gm.gameData.currentAction == GameData.ActionEnum.FIST) {
                        rect.y -= 0.2f;
                        rect.height += 0.2f;
                        rect.width += 0.6f;

                        if (!FacingRight) {
                            rect.x -= 0.6f;
                        }
                    }
                }
            }
        }

        return rect;
    }

    /// <summary>
    /// Applies a hit. forcex is the knockback push, fromTrap marks tile traps, enemy is the
    /// attacker (it may be null), and forceDamage skips every immunity. Order: immunity checks,
    /// blocking, defense shield, difficulty and skill scaling, knockback, health loss, then death
    /// (fall or pop). Sharp hits pop a floating Chris outright unless he has the unpoppable skill.
    /// </summary>
    public void DamageChris(float forcex, MonsterModel.Sharpness sharpness, float damageLevel, bool fromTrap, MonsterModel enemy, bool forceDamage = false) {
        // On the easiest difficulty a hit of full health or more is first halved. Then it is
        // halved again below, so 999 against 100 max health becomes 50 and then 25.
        if (damageLevel >= gm.gameData.maxHealth && gm.gameData.difficulty == GameData.DifficultyEnum.Easier_Than_Recommended) {
            damageLevel = gm.gameData.maxHealth / 2;
        }

        // No damage of any kind during world-map or new-level transitions.
        if (WaitingToEnterWorldMap || WaitingToStartNewLevel) {
            return;
        }

        if (!forceDamage) {
            if (damageLevel == 0) {
                return;
            }

            if (DeathState != DeathStateEnum.ALIVE) {
                return;
            }

            // A crouched propulsion kick slides through hits.
            if (Crouched && PropulsionKickDurationTimer > 0) {
                return;
            }

            if (SonicBurstPunchDurationTimer > 0) {
                return;
            }

            // During a dive or the first two steps of a bounce-up (above 21 of 23), a non-trap hit
            // launches a bounce off the enemy instead.
            if (SuperBounceDownTimer > 0f || SuperBounceUpTimer > 21f) {
                if (!fromTrap) {
                    SuperBounce(enemy);
                    return;
                }
            }

            // Steps 21 down to 19 of the rise ignore non-trap hits.
            if (SuperBounceUpTimer > 19f && !fromTrap) {
                return;
            }

            if (suspended && sharpness != MonsterModel.Sharpness.NUMB && !tetheredAllowDamage) {
                return;
            }

            if (gm.level.currentHotspot != null) {
                return;
            }

            // Blocking cancels a projectile's attack frames and halves other non-numbing enemy
            // damage.
            if (Blocking && sharpness != MonsterModel.Sharpness.NUMB) {
                if (enemy != null) {
                    if (enemy.isProjectile) {
                        PunchTimer = 0;
                    }

                    // If projectile from same direction as block
                    if (enemy.isProjectile && ((enemy.velocity.x < 0 && FacingRight) || (enemy.velocity.x > 0 && !FacingRight))) {
                        // A projectile moving toward the side Chris faces is sent back the other
                        // way.
                        SoundManager.PlaySound(gm.soundManager.metalClinkSound, chrisView.effectAudioSource, 0.9f, 1f, 0.95f, 1.05f, true, position);
                        enemy.velocity.x *= -1;
                        enemy.ReflectProjectile();
                        return;
                    }

                    damageLevel *= 0.5f;
                }
            }

            if (BlinkingInvulnerableTimer > 0) {
                return;
            }

            // An active shield absorbs a non-trap hit under 12 damage and shocks the attacker,
            // except when the block already caught a projectile. The shield is used up, and 35
            // steps of invulnerability follow.
            if (!fromTrap && gm.gameData.defenseActive) {
                if (!Blocking || !enemy.isProjectile) {
                    if (damageLevel < CHRIS_PUNCH_FRAMES) {
                        gm.gameData.defenseActive = false;
                        BlinkingInvulnerableTimer = 35f;

                        DefenseOrbsCreated = false;

                        // The counter pushes the attacker away from Chris: positive when the
                        // attacker is to his right.
                        float thunderBase = -30;
                        if (enemy.position.x > position.x) {
                            thunderBase = 30;
                        }

                        Pow orbPow = new Pow(GetHitbox(), thunderBase, 0f, 1f, CHRIS_PUNCH_FRAMES, false, true, true, true);
                        enemy.Damage(orbPow);
                        gm.level.CreateImpactParticle(orbPow, enemy.GetHitbox());
                        return;
                    }
                }
            }
        } // else does NOT return from this function

        // Scaling stacks in order. For example, 20 damage with the tougher skill on the easiest
        // difficulty becomes 20 × 0.5 × 0.5 = 5.
        if (gm.gameData.difficulty == GameData.DifficultyEnum.Easier_Than_Recommended) {
            damageLevel *= 0.5f;
        }

        if (gm.gameData.difficulty == GameData.DifficultyEnum.Hard_For_No_Reason) {
            damageLevel *= 2;
        }

        if (gm.gameData.KnowsTufferStuff()) {
            damageLevel *= 0.5f;
        } else {
            if (gm.gameData.KnowsTuffStuff()) {
                damageLevel *= 0.75f;
            }
        }

        // Numbing hits that are not lethal skip the blink, the knockback and the move cancels.
        if (sharpness != MonsterModel.Sharpness.NUMB || gm.gameData.health <= damageLevel) {
            BlinkingInvulnerableTimer = 70f;
            PropulsionKickDurationTimer = 0f;
            SonicBurstPunchDurationTimer = 0f;
            // A morph in progress is cut off: it returns to NORMAL, or to FLOATING when a forced
            // inflation is active.
            if (ChangeFloatStateTimer > 0) {
                NonHeliumGas = false;
                ChangeFloatStateTimer = 0;
                if (ForceInflateTimer == 0) {
                    if (FloatState == FloatStateEnum.MORPH_OUT) {
                        FloatState = FloatStateEnum.NORMAL;
                    }

                    if (FloatState == FloatStateEnum.MORPH_IN) {
                        FloatState = FloatStateEnum.NORMAL;
                    }
                } else {
                    if (FloatState == FloatStateEnum.MORPH_OUT) {
                        FloatState = FloatStateEnum.FLOATING;
                    }

                    if (FloatState == FloatStateEnum.MORPH_IN) {
                        FloatState = FloatStateEnum.FLOATING;
                    }
                }
            }

            JustFellTimer = 0;
            PunchTimer = 0;
            ChargeAttackTimer = 0;

            // Blocking or being stuck crouched prevents the knockback unless the hit is lethal.
            if (!Blocking && !StuckCrouched || damageLevel >= gm.gameData.health) {
                KnockBack(forcex, fromTrap);
            }
        }

        // Kept so a level death script can undo the lethal loss.
        float oldHealth = gm.gameData.health;

        // Walking Chris loses damageLevel for any of the three sharpness kinds, floored at 0.
        if (FloatState == FloatStateEnum.NORMAL) {
            // take damage
            if (sharpness == MonsterModel.Sharpness.BLUNT || sharpness == MonsterModel.Sharpness.SHARP || sharpness == MonsterModel.Sharpness.NUMB) {
                gm.gameData.health -= damageLevel;

                if (gm.gameData.health < 0) {
                    gm.gameData.health = 0;
                }
            }
        } else {
            // Floating Chris popped by a sharp hit loses all health, or half of max health on the
            // easiest difficulty, unless he has the unpoppable skill.
            if (sharpness == MonsterModel.Sharpness.SHARP && !gm.gameData.KnowsUnpoppable()) {
                if (gm.gameData.difficulty == GameData.DifficultyEnum.Easier_Than_Recommended) {
                    gm.gameData.health -= gm.gameData.maxHealth / 2;

                    if (gm.gameData.health < 0) {
                        gm.gameData.health = 0;
                    }
                } else {
                    gm.gameData.health = 0;
                }
            }

            // Unpoppable sharp hits, blunt and numbing hits reduce health normally while floating.
            if ((sharpness == MonsterModel.Sharpness.SHARP && gm.gameData.KnowsUnpoppable()) || sharpness == MonsterModel.Sharpness.BLUNT || sharpness == MonsterModel.Sharpness.NUMB) {
                gm.gameData.health -= damageLevel;

                // ReSharper disable once CompareOfFloatsByEqualityOperator
                if (gm.gameData.health < 0) {
                    gm.gameData.health = 0;
                }
            }
        }

        // In total balloon mode any hit that gets this far is lethal.
        if (gm.gameData.floatAbility == GameData.FloatAbilitiesEnum.TOTAL_BALLOON) {
            gm.gameData.health = 0;
        }

        // Zero difficulty leaves 0.01 health, unless the level has turned allowZeroDifficultyDeath
        // on.
        if (gm.gameData.IsZeroDifficultyMode()) {
            if (gm.gameData.health <= 0 && !gm.level.allowZeroDifficultyDeath) {
                gm.gameData.health = 0.01f;
            }
        }

        // ReSharper disable once CompareOfFloatsByEqualityOperator
        if (gm.gameData.health <= 0) {
            // A lethal hit frees a suspended Chris.
            suspended = false;

            // A level death script takes over: health goes back to its value before the hit and no
            // death state is entered.
            if (gm.level.onDeathScript != null) {
                gm.gameData.health = oldHealth;
                gm.level.StartOnDeathScript();
                return;
            } else {
                BlinkingInvulnerableTimer = 0;

                // A walking Chris falls dead, with glasses; a floating or morphing one pops and
                // waits 64 steps.
                if (FloatState == FloatStateEnum.NORMAL) {
                    // Fall and die already dead

                    DeathState = DeathStateEnum.KILLED_AND_FALLING;
                    GlassesFellOff = false;
                } else {
                    // A tether is released before the pop so the pieces are not pulled along.
                    if (tethered) {
                        TetherUtil.RemoveTether(tetherInfo);
                        tetherInfo = null;
                        tethered = false;
                    }
                    DeathState = DeathStateEnum.POPPED_AND_WAITING_TO_RESET;
                    SoundManager.PlaySound(gm.soundManager.popSound, chrisView.feetAudioSource, 1f, 1f, 1f, 1f, true, position);
                    chrisView.voiceAudioSource.Stop();
                    chrisView.effectAudioSource.Stop();
                    DeathTimer = 64f;
                }

                // Charge particles are discarded so they do not linger at the fist.
                if (chargedMagicParticle != null) {
                    chargedMagicParticle.timeToLive = 0;
                    chargedMagicParticle = null;
                }

                if (chargeMagicParticle != null) {
                    chargeMagicParticle.timeToLive = 0;
                    chargeMagicParticle = null;
                }
            }
        }

        // Hit sounds: a damage cry for walking, blunt and unpoppable sharp hits, plus a bounce
        // when floating. A popped Chris gets neither, since the pop sound already played.
        if (sharpness != MonsterModel.Sharpness.NUMB || gm.gameData.health <= damageLevel) {
            if (DeathState != DeathStateEnum.POPPED_AND_WAITING_TO_RESET) {
                if (!IsFloating() || 
                    (sharpness == MonsterModel.Sharpness.SHARP && gm.gameData.KnowsUnpoppable()) || 
                    sharpness == MonsterModel.Sharpness.BLUNT) {
                    
                    // Normal, Unpoppable, or Bounce Hit Impact
                    SoundManager.PlaySound(gm.soundManager.damageSound, chrisView.voiceAudioSource, 0.8f, 1f, 0.95f, 1.05f, true, position);
                }

                if (IsFloating()) {
                    // Bounce Hit
                    SoundManager.PlaySound(gm.soundManager.lightBounceSound, chrisView.feetAudioSource, 1f, 1f, 1f, 1f, true, position);
                }
            }
        }
    }

    /// <summary>
    /// Throws Chris back. Walking, he is launched up at 10 and small pushes under 3 are tripled.
    /// Floating, vertical motion stops and small non-trap pushes get 5 extra, then all non-trap
    /// speeds double. The result is capped at ±14.
    /// </summary>
    private void KnockBack(float forcex, bool fromTrap) {
        KnockedBack = true;
        InAir = true;
        StopHanging();

        if (FloatState == FloatStateEnum.NORMAL) {
            YAccel = 10f;
            velocity.y = 10f;
            Util.Rumble(0.3f, 0.7f);
        } else {
            velocity.y = 0f;
            Util.Rumble(0.4f, 0.8f);
        }

        if (forcex >= 0 && forcex < 3) {
            if (FloatState == FloatStateEnum.NORMAL) {
                // For example, forcex 2 gives 6 when walking. Floating from an enemy it gives 2 +
                // 5 = 7, doubled to 14.
                velocity.x = forcex * 3;
            } else {
                velocity.x = forcex + (fromTrap ? 0 : 5);
            }
        } else {
            if (forcex < 0 && forcex > -3) {
                if (FloatState == FloatStateEnum.NORMAL) {
                    velocity.x = forcex * 3;
                } else {
                    velocity.x = forcex - (fromTrap ? 0 : 5);
                }
            } else {
                // Larger pushes are used as given. For example, -10 floating from an enemy doubles
                // to -20 and is capped at -14.
                velocity.x = forcex;
            }
        }

        if (FloatState != FloatStateEnum.NORMAL && !fromTrap) {
            velocity.x *= 2;
        }

        if (velocity.x > 14f) {
            velocity.x = 14f;
        }

        if (velocity.x < -14f) {
            velocity.x = -14f;
        }
    }

    /// <summary>
    /// Lowers every countdown timer by deltaTimeRate, then clamps each at zero. The clamp gives
    /// code that tests for exactly 0 a value it can reach.
    /// </summary>
    private void HandleTimers() {
        // decrement timers
        if (JustFellTimer > 0) {
            JustFellTimer -= deltaTimeRate;
        }

        if (JustLandedTimer > 0) {
            JustLandedTimer -= deltaTimeRate;
        }

        if (PunchTimer > 0) {
            PunchTimer -= deltaTimeRate;
        }

        if (PunchCooldownTimer > 0) {
            PunchCooldownTimer -= deltaTimeRate;
        }

        if (BlinkingInvulnerableTimer > 0) {
            BlinkingInvulnerableTimer -= deltaTimeRate;
        }

        if (ChangeFloatStateTimer > 0) {
            ChangeFloatStateTimer -= deltaTimeRate;
        }

        if (JustJumpedTimer > 0) {
            JustJumpedTimer -= deltaTimeRate;
        }

        if (JumpCanSlowTimer > 0) {
            JumpCanSlowTimer -= deltaTimeRate;
        }

        if (PropulsionKickDurationTimer > 0) {
            PropulsionKickDurationTimer -= deltaTimeRate;
        }

        if (DashCooldownTimer > 0) {
            DashCooldownTimer -= deltaTimeRate;
        }

        if (SonicBurstPunchDurationTimer > 0) {
            SonicBurstPunchDurationTimer -= deltaTimeRate;
        }

        if (SonicBurstPunchCooldownTimer > 0) {
            SonicBurstPunchCooldownTimer -= deltaTimeRate;
        }

        if (JustPressedPunchTimer > 0) {
            JustPressedPunchTimer -= deltaTimeRate;
        }

        if (JustPressedJumpTimer > 0) {
            JustPressedJumpTimer -= deltaTimeRate;
        }

        if (JustPressedDownTimer > 0) {
            JustPressedDownTimer -= deltaTimeRate;
        }

        if (RegenMagicTimer > 0) {
            RegenMagicTimer -= deltaTimeRate;
        }

        if (SuperBounceUpTimer > 0) {
            SuperBounceUpTimer -= deltaTimeRate;
        }

        if (ForceInflateTimer > 0) {
            ForceInflateTimer -= deltaTimeRate;
        }

        if (JustBouncedOnFloorTimer > 0) {
            JustBouncedOnFloorTimer -= deltaTimeRate;
        }

        if (JustBouncedOnCeilingTimer > 0) {
            JustBouncedOnCeilingTimer -= deltaTimeRate;
        }

        if (InflateBuzzTimer > 0) {
            InflateBuzzTimer -= deltaTimeRate;
        }

        if (CantDeflateTimer > 0) {
            CantDeflateTimer -= deltaTimeRate;
        }

        if (CantInflateTimer > 0) {
            CantInflateTimer -= deltaTimeRate;
        }

        if (HangingTimer > 0) {
            HangingTimer -= deltaTimeRate;
        }

        if (StruggleHangTimer > 0) {
            StruggleHangTimer -= deltaTimeRate;
        }

        // prevent timers from going below zero
        if (JustFellTimer < 0) {
            JustFellTimer = 0;
        }

        if (JustLandedTimer < 0) {
            JustLandedTimer = 0;
        }

        if (PunchTimer < 0) {
            PunchTimer = 0;
        }

        if (PunchCooldownTimer < 0) {
            PunchCooldownTimer = 0;
        }

        if (BlinkingInvulnerableTimer < 0) {
            BlinkingInvulnerableTimer = 0;
        }

        if (ChangeFloatStateTimer < 0) {
            ChangeFloatStateTimer = 0;
        }

        if (JustJumpedTimer < 0) {
            JustJumpedTimer = 0;
        }

        if (JumpCanSlowTimer < 0) {
            JumpCanSlowTimer = 0;
        }

        if (PropulsionKickDurationTimer < 0) {
            PropulsionKickDurationTimer = 0;
        }

        if (DashCooldownTimer < 0) {
            DashCooldownTimer = 0;
        }

        if (SonicBurstPunchDurationTimer <= 0) {
            SonicBurstPunchDurationTimer = 0;
        }

        if (SonicBurstPunchCooldownTimer < 0) {
            SonicBurstPunchCooldownTimer = 0;
        }

        if (JustPressedPunchTimer < 0) {
            JustPressedPunchTimer = 0;
        }

        if (JustPressedJumpTimer < 0) {
            JustPressedJumpTimer = 0;
        }

        if (JustPressedDownTimer < 0) {
            JustPressedDownTimer = 0;
        }

        if (RegenMagicTimer < 0) {
            RegenMagicTimer = 0;
        }

        if (SuperBounceUpTimer < 0) {
            SuperBounceUpTimer = 0;
        }

        if (ForceInflateTimer < 0) {
            ForceInflateTimer = 0;
        }

        if (JustBouncedOnFloorTimer < 0) {
            JustBouncedOnFloorTimer = 0;
        }

        if (JustBouncedOnCeilingTimer < 0) {
            JustBouncedOnCeilingTimer = 0;
        }

        if (InflateBuzzTimer < 0) {
            InflateBuzzTimer = 0;
        }

        if (CantDeflateTimer < 0) {
            CantDeflateTimer = 0;
        }

        if (CantInflateTimer < 0) {
            CantInflateTimer = 0;
        }

        if (HangingTimer < 0) {
            HangingTimer = 0;
        }

        if (StruggleHangTimer < 0) {
            StruggleHangTimer = 0;
        }
    }

    /// <summary>
    /// Probes four points of the walking hitbox for trap tiles and applies a 1-point sharp trap
    /// hit. The push is +2 for a trap on the left and -2 for one on the right, so Chris is moved
    /// away from it. Ignored while falling dead.
    /// </summary>
    public void CheckForTraps() {
        if (DeathState == DeathStateEnum.KILLED_AND_FALLING) {
            return;
        }

        // forceHuman uses the narrow walking box even when floating.
        Rect hitbox = GetHitbox(true);
        // The points named Top are 0.4 above the box's lower edge and those named Bottom 0.4 below
        // its upper edge, each 0.2 in from the sides.
        bool trapTopLeft = gm.level.tiles.getTrap(hitbox.xMin + 0.2f, hitbox.yMin + 0.4f, true);
        bool trapTopRight = gm.level.tiles.getTrap(hitbox.xMax - 0.2f, hitbox.yMin + 0.4f, true);
        bool trapBottomLeft = gm.level.tiles.getTrap(hitbox.xMin + 0.2f, hitbox.yMax - 0.4f, true);
        bool trapBottomRight = gm.level.tiles.getTrap(hitbox.xMax - 0.2f, hitbox.yMax - 0.4f, true);

        if (gm.level.underwater) {
            // Under water the upper probes move to 0.2 below the top edge.
            trapBottomLeft = gm.level.tiles.getTrap(hitbox.xMin + 0.2f, hitbox.yMax - 0.2f, true);
            trapBottomRight = gm.level.tiles.getTrap(hitbox.xMax - 0.2f, hitbox.yMax - 0.2f, true);
        }

        if (trapTopLeft || trapBottomLeft) {
            DamageChris(2, MonsterModel.Sharpness.SHARP, 1, true, null);
        } else {
            if (trapTopRight || trapBottomRight) {
                DamageChris(-2, MonsterModel.Sharpness.SHARP, 1, true, null);
            }
        }
    }

    /// <summary>
    /// Refills balloons to the maximum whenever Chris stands on the ground, with a sound and a
    /// 20-step refill flash. It also regenerates one magic point whenever RegenMagicTimer is idle.
    /// </summary>
    public void HandleMeters() {
        // get balloon if on ground
        if (!InAir && !IsFloating()) {
            if (gm.gameData.balloons < gm.gameData.maxBalloons) {
                gm.gameData.balloons = gm.gameData.maxBalloons;
                gm.soundManager.PlayGlobalSound(gm.soundManager.heliumRefillSound, 0.5f, 0.5f);
                gm.uiManager.HeliumRefillTimer = 20;
            }
        }

        if (gm.gameData.mp < gm.gameData.maxMp && RegenMagicTimer == 0f) {
            // One point per 64 steps, or 48 with the draw-magic skill; the timer is only restarted
            // when magic is below max.
            RegenMagicTimer = 64f;
            if (gm.gameData.KnowsDrawMagic()) {
                RegenMagicTimer = 48f;
            }

            gm.gameData.mp++;
        }
    }

    /// <summary>
    /// Bursts the popped body into pieces thrown outward with random speeds, a shock tint if
    /// shocked, and the glasses. Total balloon mode has no third piece and no glasses. Under water
    /// the pieces drift slowly upward with no gravity and 121 bubbles are released.
    /// </summary>
    public void CreatePoppedPieces() {
        Util.Rumble(0.5f, 1f);

        ParticleModel chrisPiece1 = new ParticleModel("Popped Chris Piece", gm.level, position.x + 0.95f, position.y + (CHRIS_HEIGHT / 2) + 0.475f);
        chrisPiece1.checkCollisions = true;
        chrisPiece1.velocity.x = UnityEngine.Random.Range(5, 15);
        chrisPiece1.velocity.y = UnityEngine.Random.Range(8, 20);

        if (gm.level.underwater) {
            // Under water each piece gets its own slow drift and gravity is removed.
            chrisPiece1.velocity = new Vector2(0, 0.3f);
            chrisPiece1.ay = 0;
        }

        // ReSharper disable once MergeSequentialChecks
        if (ShockedColor != Color.white) {
            chrisPiece1.shockedColor = ShockedColor;
        }

        gm.level.AddParticle(chrisPiece1);

        ParticleModel chrisPiece2 = new ParticleModel("Popped Chris Piece2", gm.level, position.x - 0.95f, position.y + (CHRIS_HEIGHT / 2) + 0.19f);
        chrisPiece2.checkCollisions = true;
        chrisPiece2.velocity.x = -UnityEngine.Random.Range(5, 15);
        chrisPiece2.velocity.y = UnityEngine.Random.Range(8, 20);

        if (gm.level.underwater) {
            chrisPiece2.velocity = new Vector2(0, 0.2f);
            chrisPiece2.ay = 0;
        }

        // ReSharper disable once MergeSequentialChecks
        if (ShockedColor != Color.white) {
            chrisPiece2.shockedColor = ShockedColor;
        }

        gm.level.AddParticle(chrisPiece2);

        if (gm.gameData.floatAbility != GameData.FloatAbilitiesEnum.TOTAL_BALLOON) {
            ParticleModel chrisPiece3 = new ParticleModel("Popped Chris Piece3", gm.level, position.x, position.y + 0.57f);
            chrisPiece3.checkCollisions = true;
            chrisPiece3.velocity.x = UnityEngine.Random.Range(-3, 3);
            chrisPiece3.velocity.y = 0;

            if (gm.level.underwater) {
                chrisPiece3.velocity = new Vector2(0, 0.4f);
                chrisPiece3.ay = 0;
            }

            // ReSharper disable once MergeSequentialChecks
            if (ShockedColor != Color.white) {
                chrisPiece3.shockedColor = ShockedColor;
            }

            gm.level.AddParticle(chrisPiece3);
        }

        ParticleModel chrisPiece4 = new ParticleModel("Popped Chris Piece4", gm.level, position.x + 0.57f, position.y + (CHRIS_HEIGHT / 2) + 0.57f);
        chrisPiece4.checkCollisions = true;
        chrisPiece4.velocity.x = UnityEngine.Random.Range(1, 10);
        chrisPiece4.velocity.y = UnityEngine.Random.Range(5, 15);

        if (gm.level.underwater) {
            chrisPiece4.velocity = new Vector2(0, 0.25f);
            chrisPiece4.ay = 0;
        }

        // ReSharper disable once MergeSequentialChecks
        if (ShockedColor != Color.white) {
            chrisPiece4.shockedColor = ShockedColor;
        }

        gm.level.AddParticle(chrisPiece4);

        ParticleModel chrisPiece5 = new ParticleModel("Popped Chris Piece5", gm.level, position.x - 0.57f, position.y + (CHRIS_HEIGHT / 2) + 0.76f);
        chrisPiece5.checkCollisions = true;
        chrisPiece5.velocity.x = UnityEngine.Random.Range(-10, -1);
        chrisPiece5.velocity.y = UnityEngine.Random.Range(5, 15);

        if (gm.level.underwater) {
            chrisPiece5.velocity = new Vector2(0, 0.5f);
            chrisPiece5.ay = 0;
        }

        // ReSharper disable once MergeSequentialChecks
        if (ShockedColor != Color.white) {
            chrisPiece5.shockedColor = ShockedColor;
        }

        gm.level.AddParticle(chrisPiece5);

        if (gm.gameData.floatAbility != GameData.FloatAbilitiesEnum.TOTAL_BALLOON) {
            ParticleModel glasses = new ParticleModel("Glasses", gm.level, position.x, position.y + CHRIS_HEIGHT);
            glasses.checkCollisions = true;
            glasses.velocity.x = UnityEngine.Random.Range(-1, 1);
            glasses.velocity.y = 20;

            if (gm.level.underwater) {
                glasses.velocity = new Vector2(0, -0.1f);
                glasses.ay = 0;
            }

            gm.level.AddParticle(glasses);
        }

        if (gm.level.underwater) {
            Vector2 orig = GetHitbox().center;
            for (int i = 0; i < 120; i++) {
                // 120 small bubbles spread within 1.5 of the hitbox centre, followed by one large
                // bubble of size 6.
                Util.ThrowOffBubble(gm.level, (UnityEngine.Random.insideUnitCircle * CHRIS_PUNCH_RESET_FRAMES) + orig, velocity, false, UnityEngine.Random.Range(1f, 3f));
            }

            Util.ThrowOffBubble(gm.level, orig, velocity, false, 6f);
        }
    }

    /// <summary>
    /// Drops Chris straight down to the ground below and stands him there. He moves down 0.1 at a
    /// time until a knee probe finds a tile, is lifted out whole units at a time, and is snapped as
    /// in landing, with an idle sprite.
    /// </summary>
    public void WarpToGround() {
        bool obstacleBelowKneesLeft = gm.level.tiles.getObstacle(position.x - .44f, position.y - 0.1f, false, true, false);
        bool obstacleBelowKneesRight = gm.level.tiles.getObstacle(position.x + .44f, position.y - 0.1f, false, true, false);
        while (!obstacleBelowKneesLeft && !obstacleBelowKneesRight) {
            position.y -= 0.1f;
            obstacleBelowKneesLeft = gm.level.tiles.getObstacle(position.x - .44f, position.y - 0.1f, false, true, false);
            obstacleBelowKneesRight = gm.level.tiles.getObstacle(position.x + .44f, position.y - 0.1f, false, true, false);
        }

        float newY = position.y;
        while (newY <= 0 && (gm.level.tiles.getObstacle(position.x - .44f, newY - 0.1f, false, true, false) || gm.level.tiles.getObstacle(position.x + .44f, newY - 0.1f, false, true, false))) {
            newY++;
        }

        // For example, standing in a tile at newY -3.1: ceil(-3.2) - 1 + 0.05 gives -3.95.
        position.y = ((float)Math.Ceiling(newY - 0.1f)) - 1 + 0.05f;

        velocity.y = 0;
        InAir = false;

        StopHanging();
        YAccel = 0;

        chrisView.currentSprite = chrisView.GetChrisSprites().chrisIdle[0];
        chrisView.idleFrame = 0;
    }

    /// <summary>
    /// While suspended, only the inherited move runs; velocity is whatever other code has set.
    /// </summary>
    public void HandleSuspendedMovement() {
        FixedUpdateMovement();
    }

    /// <summary>
    /// Pulls Chris toward the monster registered as "LargeUrchin" at speed 1.4. It runs its own
    /// morph and invulnerability countdowns, since HandleTimers is skipped. Jump or Punch presses
    /// fight back.
    /// </summary>
    public void HandleHypnotizedMovement() {
        MonsterModel attractor = gm.level.monsterMap["LargeUrchin"];
        velocity = (attractor.position - position).normalized * 1.4f;
        // Facing follows the pull direction.
        FacingRight = velocity.x > 0;

        InAir = true;

        if (ChangeFloatStateTimer > 0) {
            ChangeFloatStateTimer -= deltaTimeRate;
        }

        if (ChangeFloatStateTimer < 0) {
            ChangeFloatStateTimer = 0;
        }

        if (ChangeFloatStateTimer == 0 && FloatState == FloatStateEnum.MORPH_OUT) {
            FloatState = FloatStateEnum.NORMAL;
        }

        if (ChangeFloatStateTimer == 0 && FloatState == FloatStateEnum.MORPH_IN) {
            FloatState = FloatStateEnum.FLOATING;
        }

        if (BlinkingInvulnerableTimer > 0) {
            BlinkingInvulnerableTimer -= deltaTimeRate;
        }

        if (BlinkingInvulnerableTimer < 0) {
            BlinkingInvulnerableTimer = 0;
        }

        if (gm.player.GetButtonDown("Jump") || gm.player.GetButtonDown("Punch")) {
            // Each press adds 15 and briefly reverses a quarter of the pull. Ignoring decay that
            // is 14 presses to reach 200, and one point of decay per step means more are needed
            // when pressed slowly.
            ResistHypnosisTimer += 15f;
            velocity *= -0.25f;
        }

        if (ResistHypnosisTimer >= 200) {
            hypnotized = false;
            // Breaking free also clears the instruction text.
            gm.level.instructionMessage = null;
        }

        if (ResistHypnosisTimer > 0) {
            ResistHypnosisTimer -= deltaTimeRate;
        }

        FixedUpdateMovement();
    }

    /// <summary>
    /// Cancels every attack and special move, drops the defense shield, and clears crouch, block
    /// and non-helium gas. With changeFloatState, a morph in progress is finished at once in its
    /// target state.
    /// </summary>
    public void ResetAllMoves(bool changeFloatState) {
        PunchTimer = 0f;
        PunchCooldownTimer = 0f;
        PunchChargeLevel = 0;
        PropulsionKickDurationTimer = 0;
        KnockedBack = false;
        gm.gameData.defenseActive = false;
        DefenseOrbsCreated = false;
        ChargeAttackTimer = 0;
        BlowingDownward = false;
        FloatFalling = false;
        Crouched = false;
        Blocking = false;
        SonicBurstPunchDurationTimer = 0;
        JustFellTimer = 0;
        NonHeliumGas = false;

        if (changeFloatState) {
            if (ChangeFloatStateTimer > 0) {
                ChangeFloatStateTimer = 0;
                if (FloatState == FloatStateEnum.MORPH_OUT) {
                    FloatState = FloatStateEnum.NORMAL;
                }

                if (FloatState == FloatStateEnum.MORPH_IN) {
                    FloatState = FloatStateEnum.FLOATING;
                }
            }
        }
    }

    /// <summary>
    /// Tethered damage mode: only invulnerability, collectables and traps run. Knockback is dropped
    /// immediately while invulnerability is above 32, so a hit does not fling the tethered body.
    /// </summary>
    private void FixedUpdateTethered() {
        if (BlinkingInvulnerableTimer > 0) {
            BlinkingInvulnerableTimer -= deltaTimeRate;
        }

        if (KnockedBack && BlinkingInvulnerableTimer > 32f) {
            KnockedBack = false;
        }

        if (BlinkingInvulnerableTimer < 0) {
            BlinkingInvulnerableTimer = 0;
        }

        CheckForObjectCollisions();
        CheckForTraps();
    }

    /// <summary>
    /// Forces a timed inflation. If Chris is already floating or forced, it starts the
    /// over-inflation countdown to a pop instead (skipped in zero difficulty). Otherwise it
    /// inflates him for free by adding back the balloon Inflate spends. Attacks and moves are reset
    /// first, keeping the float state.
    /// </summary>
    public void ForceInflate(float duration) {
        if (DeathState != DeathStateEnum.ALIVE) {
            return;
        }

        ResetAllMoves(false);

        // A second force while floating, or while already forced, starts over-inflation; the pop
        // comes 15 steps later in HandleFloatingMovement.
        if (FloatState == FloatStateEnum.FLOATING || ForceInflateTimer > 0) {
            if (!gm.gameData.IsZeroDifficultyMode()) {
                OverInflateTimer = 1f;
                ForceInflateTimer = duration;
                SoundManager.PlaySound(gm.soundManager.inflateSound, chrisView.effectAudioSource, 0.7f, 0.7f, 0.95f, 1.05f, true, position);
            }
        } else {
            gm.gameData.balloons++; // Inflate consumes a balloon
            PunchTimer = 0f;
            PunchCooldownTimer = 0f;
            Inflate();
            ForceInflateTimer = duration;
        }
    }

    /// <summary>
    /// Each step emits one gas puff from the hitbox centre for a forced inflation (magenta) and one
    /// for a non-helium gas (its colour). Puffs scatter faster while the gas is escaping during
    /// MORPH_OUT.
    /// </summary>
    private void HandleGasParticles() {
        if (ForceInflateTimer > 0) {
            Vector2 c = GetHitbox().center;
            ParticleModel inflateParticle = new ParticleModel("Air Puff", gm.level, c.x, c.y);
            inflateParticle.timeToLive = UnityEngine.Random.Range(5, 10);
            inflateParticle.multiplyScale = 1.05f;
            inflateParticle.ay = 0;
            inflateParticle.alpha = 0.5f;
            inflateParticle.fadeOut = true;
            inflateParticle.fadeOutImmediately = true;
            inflateParticle.tint = Color.magenta;
            inflateParticle.rotation = UnityEngine.Random.Range(0, 360);
            inflateParticle.inFront = true;
            inflateParticle.velocity = new Vector2(UnityEngine.Random.Range(-7, 7), UnityEngine.Random.Range(-7, 7));
            gm.level.AddParticle(inflateParticle);
        }

        if (NonHeliumGas) {
            Vector2 c = GetHitbox().center;
            ParticleModel inflateParticle = new ParticleModel("Air Puff", gm.level, c.x, c.y);
            inflateParticle.timeToLive = UnityEngine.Random.Range(5, 10);
            inflateParticle.multiplyScale = 1.05f;
            inflateParticle.ay = 0;
            inflateParticle.alpha = 0.5f;
            inflateParticle.fadeOut = true;
            inflateParticle.fadeOutImmediately = true;
            inflateParticle.tint = NonHeliumGasColor;
            inflateParticle.rotation = UnityEngine.Random.Range(0, 360);
            inflateParticle.inFront = true;
            inflateParticle.velocity = new Vector2(UnityEngine.Random.Range(-7, 7), UnityEngine.Random.Range(-7, 7));
            if (FloatState == FloatStateEnum.MORPH_OUT) {
                inflateParticle.velocity = new Vector2(UnityEngine.Random.Range(-20, 20), UnityEngine.Random.Range(-20, 20));
            }

            gm.level.AddParticle(inflateParticle);
        }
    }

    /// <summary>
    /// MORPH_IN already counts as floating, while MORPH_OUT counts as walking.
    /// </summary>
    public bool IsFloating() {
        return FloatState == FloatStateEnum.FLOATING || FloatState == FloatStateEnum.MORPH_IN;
    }

    /// <summary>
    /// During an attack, this answers from the state latched at BeginPunch; otherwise it falls back
    /// to the current state.
    /// </summary>
    public bool IsFloatingInAttackContext() {
        if (PunchTimer > 0) {
            return AttackFloatState == FloatStateEnum.FLOATING || AttackFloatState == FloatStateEnum.MORPH_IN;
        }

        return FloatState == FloatStateEnum.FLOATING || FloatState == FloatStateEnum.MORPH_IN;
    }

    /// <summary>
    /// Spell switching needs a switchable float ability, at least one of the five attack spells,
    /// and the "SwitchSpellsAllowed" key in global data.
    /// </summary>
    private bool CanSwitchSpells() {
        if (gm.gameData.floatAbility == GameData.FloatAbilitiesEnum.TOTAL_BALLOON || gm.gameData.floatAbility == GameData.FloatAbilitiesEnum.NO_FLOAT) {
            return false;
        }

        int knowSpell = 0;

        if (gm.gameData.KnowsFireball()) {
            knowSpell++;
        }

        if (gm.gameData.KnowsCrystal()) {
            knowSpell++;
        }

        if (gm.gameData.KnowsDefense()) {
            knowSpell++;
        }

        if (gm.gameData.KnowsThunder()) {
            knowSpell++;
        }

        if (gm.gameData.KnowsSword()) {
            knowSpell++;
        }

        if (knowSpell == 0) {
            return false;
        }

        if (!gm.gameData.global.ContainsKey("SwitchSpellsAllowed")) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Grounded, in walk-off grace, or just landed or bounced, and neither tethered nor hypnotized.
    /// </summary>
    public bool CanCeilingJump() {
        return ((!InAir) || JustFellTimer > 0 || JustLandedTimer > 0) && !tethered && !hypnotized;
    }

    /// <summary>
    /// With the propulsion-kick skill, a grounded Chris with a tile 1.14 above his feet is forced
    /// into a crouch and marked stuck. Without the skill the flag always stays false.
    /// </summary>
    private void CheckForStuckCrouched() {
        StuckCrouched = false;

        if (!gm.gameData.KnowsPropulsionKick()) {
            return;
        }

        if (!InAir) {
            bool below1M5 = gm.level.tiles.getObstacle(position.x, position.y + 1.14f, true, true, false);

            if (below1M5) {
                Crouched = true;
                StuckCrouched = true;
            }
        }
    }

    /// <summary>
    /// Starts a named one-off animation from its first frame; the view reads
    /// currentSpecialAnimation.
    /// </summary>
    public void PlayAnimation(string name) {
        currentSpecialAnimation = name;
        chrisView.SpecialAnimationTimer = 0;
    }

    /// <summary>
    /// Spawns landing or sliding dust at the feet, offset by xOffset and yOffset. scale stretches
    /// both size and lifetime, about 25 to 35 steps at scale 1. Grass adds a blade particle and
    /// makes the puff nearly invisible, and snow makes it opaque white.
    /// </summary>
    public void CreateFootDust(float xVel, float yVel, float xOffset, float yOffset, float scale, TilesModel.TileSoundClass soundClass) {
        if (soundClass == TilesModel.TileSoundClass.GRASS) {
            ParticleModel dust = new ParticleModel("Grass", gm.level, position.x + xOffset, position.y + 0.15f + yOffset);
            dust.checkCollisions = false;
            dust.velocity = new Vector2(xVel * 0.5f, yVel * 0.5f + UnityEngine.Random.Range(0f, 0.4f));
            dust.ay = -0.02f;
            dust.timeToLive = (30f + UnityEngine.Random.Range(-5f, 5f)) * scale;
            dust.scale = scale * 1.3f;
            dust.fadeOut = false;
            dust.alpha = 1f;
            dust.rotation = UnityEngine.Random.Range(0, 360);
            gm.level.AddParticle(dust);
        }

        ParticleModel particle5 = new ParticleModel("Air Puff", gm.level, position.x + xOffset, position.y + 0.15f + yOffset);
        particle5.checkCollisions = false;
        particle5.velocity = new Vector2(xVel, yVel + UnityEngine.Random.Range(0f, 1f));
        particle5.ay = 0;
        particle5.timeToLive = (30f + UnityEngine.Random.Range(-5f, 5f)) * scale;
        particle5.scale = scale;
        particle5.fadeOut = true;
        particle5.alpha = 0.2f;
        if (soundClass == TilesModel.TileSoundClass.GRASS) {
            particle5.alpha = 0.05f;
        }

        if (soundClass == TilesModel.TileSoundClass.SNOW) {
            particle5.alpha = 0.75f;
            particle5.tint = Color.white;
        }

        gm.level.AddParticle(particle5);
    }

    private void HandleFireball() {
        // ReSharper disable once CompareOfFloatsByEqualityOperator
        if (gm.gameData.currentAction != GameData.ActionEnum.FIREBALL) {
            // Fireball casts once per attack inside its cast window, guarded by CastSpell.
            return;
        }

        if (!IsFloatingInAttackContext()) {
            // Walking cast window: PunchTimer below 9. Flip cast window: below seven segments,
            // about 17.9.
            if (PunchTimer > 0f && PunchTimer < CHRIS_PUNCH_FRAMES - CHRIS_PUNCH_READY_FRAMES && !CastSpell) {
                CastSpell = true;
                CreateFireball();
            }
        } else {
            if (PunchTimer > 0f && PunchTimer < CHRIS_FLIP_ATTACK_SEGMENT * 7 && !CastSpell) {
                CastSpell = true;
                CreateFireball();
            }
        }
    }

    /// <summary>
    /// Spends one magic point and fires from the fist at 15, or 20 when charged past level 1. The
    /// variant depends on charge: basic, level 1 or level 2. With no magic it does nothing, and in
    /// anti-magic levels it only puffs smoke.
    /// </summary>
    private void CreateFireball() {
        if (gm.gameData.mp > 0 || gm.gameData.IsZeroDifficultyMode()) {
            // The anti-magic check comes before spending, so no magic is lost there.
            if (gm.level.antimagic) {
                CreateSmokePoof();
                return;
            }

            if (PunchChargeLevel > LEVEL1_CHARGE_FRAMES) {
                SoundManager.PlaySound(gm.soundManager.releaseSound, chrisView.effectAudioSource, 1f, 1f, 1f, 1f, true, position);
            }

            gm.gameData.mp--;
            if (gm.gameData.mp < 0) {
                gm.gameData.mp = 0;
            }

            Vector2 fistLocation = GetFistCenter();
            // No fist position means no fireball, though the point has already been spent.
            if (fistLocation.x == 0 && fistLocation.y == 0) {
                return;
            }

            if (IsFloatingInAttackContext()) {
                fistLocation.y -= 0.1f;
            }

            SpellModel fireball;
            // The level-2 fireball starts lower, by 0.3 when floating and 0.1 otherwise, on top of
            // the 0.1 flip offset.
            if (gm.gameData.KnowsChargeMagic() && PunchChargeLevel > LEVEL2_CHARGE_FRAMES) {
                if (IsFloatingInAttackContext()) {
                    fistLocation.y -= .3f;
                } else {
                    fistLocation.y -= .1f;
                }

                fireball = new SpellModel("SuperFireball2", gm.level, fistLocation.x, fistLocation.y);
            } else {
                if (gm.gameData.KnowsChargeMagic() && PunchChargeLevel > LEVEL1_CHARGE_FRAMES) {
                    fireball = new SpellModel("SuperFireball", gm.level, fistLocation.x, fistLocation.y);
                } else {
                    fireball = new SpellModel("Fireball", gm.level, fistLocation.x, fistLocation.y);
                }
            }

            if (ShootingRight) {
                if (PunchChargeLevel > LEVEL1_CHARGE_FRAMES) {
                    fireball.velocity.x = 20;
                } else {
                    fireball.velocity.x = 15;
                }
            } else {
                if (PunchChargeLevel > LEVEL1_CHARGE_FRAMES) {
                    fireball.velocity.x = -20;
                } else {
                    fireball.velocity.x = -15;
                }
            }

            gm.level.AddSpell(fireball);
        }
    }

    private void HandleCrystal() {
        // ReSharper disable once CompareOfFloatsByEqualityOperator
        if (gm.gameData.currentAction != GameData.ActionEnum.CRYSTAL) {
            // Crystal casts follow the same window and CastSpell guard as fireballs.
            return;
        }

        if (!IsFloatingInAttackContext()) {
            if (PunchTimer > 0f && PunchTimer < CHRIS_PUNCH_FRAMES - CHRIS_PUNCH_READY_FRAMES && !CastSpell) {
                CastSpell = true;
                CreateCrystals();
            }
        } else {
            if (PunchTimer > 0f && PunchTimer < CHRIS_FLIP_ATTACK_SEGMENT * 7 && !CastSpell) {
                CastSpell = true;
                CreateCrystals();
            }
        }
    }

    /// <summary>
    /// Costs 3 magic (mp above 2). It fires three crystals forward, two vertical ones past charge
    /// level 1, and three backward ones past level 2, for up to eight in all. Only the first
    /// crystal plays the creation sound.
    /// </summary>
    private void CreateCrystals() {
        if (gm.gameData.mp > 2 || gm.gameData.IsZeroDifficultyMode()) {
            if (gm.level.antimagic) {
                CreateSmokePoof();
                return;
            }

            if (PunchChargeLevel > LEVEL1_CHARGE_FRAMES) {
                SoundManager.PlaySound(gm.soundManager.releaseSound, chrisView.effectAudioSource, 1f, 1f, 1f, 1f, true, position);
            }

            gm.gameData.mp -= 3;
            if (gm.gameData.mp < 0) {
                gm.gameData.mp = 0;
            }

            Vector2 fistLocation = GetFistCenter();
            if (fistLocation.x == 0 && fistLocation.y == 0) {
                return;
            }

            if (IsFloatingInAttackContext()) {
                fistLocation.y -= 0.1f;
            }

            // Forward crystals go straight ahead and at 45° up and down, at speed 15; the vertical
            // ones move at 20.
            CreateCrystal(fistLocation, new Vector2(1, 0), 15, true);
            CreateCrystal(fistLocation, new Vector2(Root2, Root2), 15, false);
            CreateCrystal(fistLocation, new Vector2(Root2, -Root2), 15, false);

            if (gm.gameData.KnowsChargeMagic() && PunchChargeLevel > LEVEL1_CHARGE_FRAMES) {
                CreateCrystal(fistLocation, new Vector2(0, 1), 20, false);
                CreateCrystal(fistLocation, new Vector2(0, -1), 20, false);
            }

            if (gm.gameData.KnowsChargeMagic() && PunchChargeLevel > LEVEL2_CHARGE_FRAMES) {
                CreateCrystal(fistLocation, new Vector2(-1, 0), 15, false);
                CreateCrystal(fistLocation, new Vector2(-Root2, Root2), 15, false);
                CreateCrystal(fistLocation, new Vector2(-Root2, -Root2), 15, false);
            }
        }
    }

    /// <summary>
    /// Fires one crystal in a direction given as if facing right. Facing left mirrors only x.
    /// playsound false marks the creation sound as already played.
    /// </summary>
    private void CreateCrystal(Vector2 location, Vector2 direction, float speed, bool playsound) {
        SpellModel crystal = new SpellModel("Crystal", gm.level, location.x, location.y);
        if (!playsound) {
            crystal.playedCreateSound = true;
        }

        if (ShootingRight) {
            crystal.velocity.x = direction.x * speed;
            crystal.velocity.y = direction.y * speed;
        } else {
            crystal.velocity.x = -direction.x * speed;
            crystal.velocity.y = direction.y * speed;
        }

        gm.level.AddSpell(crystal);
    }

    /// <summary>
    /// Rebuilds the orbs when the shield is active but has no orbs, such as after the counter or
    /// ResetAllMoves. A cast costs 15 magic and raises the shield, but only if it is not already up
    /// and the level is not anti-magic.
    /// </summary>
    private void HandleDefense() {
        if (!DefenseOrbsCreated && gm.gameData.defenseActive) {
            CreateDefenseOrbs(false);
        }

        // ReSharper disable once CompareOfFloatsByEqualityOperator
        if (gm.gameData.currentAction != GameData.ActionEnum.DEFENSE) {
            return;
        }

        if (PunchTimer > 0f) {
            if ((!IsFloatingInAttackContext() && PunchTimer < CHRIS_PUNCH_FRAMES - CHRIS_PUNCH_READY_FRAMES) || (IsFloatingInAttackContext() && PunchTimer <= CHRIS_FLIP_ATTACK_SEGMENT * 7)) {
                if (!CastSpell) {
                    // CastSpell is set even when the cast fails, so one attack makes one attempt.
                    CastSpell = true;

                    if (gm.gameData.mp >= 15 || gm.gameData.IsZeroDifficultyMode()) {
                        if (!gm.gameData.defenseActive && !gm.level.antimagic) {
                            gm.gameData.mp -= 15;
                            if (gm.gameData.mp < 0) {
                                gm.gameData.mp = 0;
                            }

                            gm.gameData.defenseActive = true;

                            CreateDefenseOrbs(true);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Creates three orbs around Chris at fixed starting angles and tilts; playSound false makes
    /// them appear silently.
    /// </summary>
    private void CreateDefenseOrbs(bool playSound) {
        SpellModel defense1 = new SpellModel("Defense", gm.level, position.x, position.y);
        SpellModel defense2 = new SpellModel("Defense", gm.level, position.x, position.y);
        SpellModel defense3 = new SpellModel("Defense", gm.level, position.x, position.y);
        defense1.defenseAngle = 30f;
        defense2.defenseAngle = 115f;
        defense3.defenseAngle = 225f;
        defense1.defenseZAngle = 45f;
        defense3.defenseZAngle = -45f;
        gm.level.AddSpell(defense1);
        gm.level.AddSpell(defense2);
        gm.level.AddSpell(defense3);
        DefenseOrbsCreated = true;

        if (!playSound) {
            defense1.playedCreateSound = true;
            defense2.playedCreateSound = true;
            defense3.playedCreateSound = true;
        }
    }

    /// <summary>
    /// Down plus Jump on the ground starts a 12-step slide at 12 in the facing direction, with a
    /// 14-step cooldown. While crouched, the slide adds a wider damaging Pow each step, and dust
    /// after its first step. Turning around ends it.
    /// </summary>
    private void HandlePropulsionKick() {
        if (!gm.gameData.KnowsPropulsionKick() || DeathState != DeathStateEnum.ALIVE || KnockedBack || IsFloating()) {
            return;
        }

        if (Crouched && gm.player.GetButtonDown("Jump")) {
            if (DashCooldownTimer <= 0 && !InAir) {
                if (gm.level.instructionMessageEndCommand != null && gm.level.instructionMessageEndCommand == "propulsionkick") {
                    gm.level.ResetInstructionText();
                }

                SoundManager.PlaySound(gm.soundManager.propulsionKickSound, chrisView.effectAudioSource, 0.5f, 0.5f, 0.98f, 1.02f, true, position);
                PropulsionKickDurationTimer = CHRIS_PUNCH_FRAMES;
                PropulsionKickDirectionRight = FacingRight;
                DashCooldownTimer = 14f;
                PunchTimer = 0;
            }
        }

        if (PropulsionKickDurationTimer > 0) {
            if (FacingRight != PropulsionKickDirectionRight) {
                PropulsionKickDurationTimer = 0;
            }

            // The slide holds at least 12 in the kick direction but keeps faster speeds.
            if (FacingRight && velocity.x < CHRIS_PUNCH_FRAMES) {
                velocity.x = CHRIS_PUNCH_FRAMES;
            } else {
                if (!FacingRight && velocity.x > -12f) {
                    velocity.x = -12f;
                }
            }

            // The kick only damages while Chris stays crouched. The box is widened by 0.3 on each
            // side, and its push is 2.5 times the speed, for example 30 at 12.
            if (Crouched) {
                Rect hitbox = GetHitbox();
                hitbox.x -= 0.3f;
                hitbox.width += 0.6f;
                Pow slideKick = new Pow(hitbox, velocity.x * 2.5f, 3f, 1f, CHRIS_PUNCH_FRAMES, false, false, false, true) {
                    isPropulsionKick = true
                };
                gm.level.pows.Add(slideKick);

                if (PropulsionKickDurationTimer <= 11f) {
                    TilesModel.TileSoundClass soundClass = gm.level.tiles.getSoundClass(position.x, position.y - 0.5f);
                    CreateFootDust(apparentVelocity.x * 0.3f, UnityEngine.Random.Range(1f, 3f), FacingRight ? 1.1f : -1.1f, 0.1f, 0.7f, soundClass);
                    CreateFootDust(apparentVelocity.x * 0.2f, UnityEngine.Random.Range(0.5f, 2.5f), FacingRight ? 1f : -1f, 0.1f, 0.7f, soundClass);
                }
            }
        }
    }

    /// <summary>
    /// Records Jump and Punch presses for 2.5 steps and starts a burst on its own button. During
    /// the burst Chris flies level at 15 with an armour-breaking Pow whose push is three times his
    /// speed. The burst particle spawns once, after the first step.
    /// </summary>
    public void HandleSonicBurstPunch() {
        if (!gm.gameData.KnowsSonicBurstPunch() || DeathState != DeathStateEnum.ALIVE || KnockedBack || Crouched || StuckCrouched) {
            return;
        }

        if (gm.gameData.floatAbility == GameData.FloatAbilitiesEnum.TOTAL_BALLOON) {
            return;
        }

        if (gm.player.GetButtonDown("Jump")) {
            JustPressedJumpTimer = 2.5f;
        }

        if (gm.player.GetButtonDown("Punch")) {
            JustPressedPunchTimer = 2.5f;
        }

        // Bursts can be chained once the 16-step cooldown is down to 4. Anti-magic levels only
        // puff smoke, and forced inflation buzzes.
        if (gm.player.GetButtonDown("Sonic Burst Punch") && SonicBurstPunchCooldownTimer <= 4f) {
            if (gm.level.antimagic) {
                CreateSmokePoof();
                return;
            }

            if (ForceInflateTimer > 0) {
                gm.soundManager.PlayGlobalSound(gm.soundManager.buzzSound, 0.4f, 0.4f);
                return;
            }

            StartSonicBurstPunch();
        }

        if (SonicBurstPunchDurationTimer > 0) {
            if (SonicBurstPunchDurationTimer < 14f && !CreatedSonicBurstParticle) {
                CreatedSonicBurstParticle = true;
                CreateSonicBurstParticle();
            }

            // Holds Chris level for the whole burst.
            velocity.y = 0;
            YAccel = 0;

            if (PropulsionKickDirectionRight && velocity.x < 15) {
                velocity.x = 15;
            } else {
                if (!PropulsionKickDirectionRight && velocity.x > -15) {
                    velocity.x = -15;
                }
            }

            // The burst box is 1.71 wide and 1.8 tall from 0.1 above the feet; at 15 the push is
            // 45.
            Rect hitbox = new Rect(position.x - 1.71f / 2, position.y + 0.1f, 1.71f, 1.8f);
            Pow bite = new Pow(hitbox, velocity.x * 3, 5f, 1f, CHRIS_PUNCH_FRAMES, false, false, false, true) {
                breaksArmor = true
            };
            gm.level.pows.Add(bite);
        }
    }

    /// <summary>
    /// Starts the 15-step burst in the facing direction with a 16-step cooldown. It cancels
    /// attacks, hanging and super bounces, and leaves Chris airborne.
    /// </summary>
    public void StartSonicBurstPunch() {
        if (gm.level.instructionMessageEndCommand != null && gm.level.instructionMessageEndCommand == "sonicburstpunch") {
            gm.level.ResetInstructionText();
        }

        SoundManager.PlaySound(gm.soundManager.sonicBurstPunchSound, chrisView.effectAudioSource, 0.5f, 0.5f, 0.98f, 1.02f, true, position);
        SonicBurstPunchDurationTimer = 15;
        PropulsionKickDirectionRight = FacingRight;
        SonicBurstPunchCooldownTimer = CHRIS_SWORD_FRAMES;
        PunchTimer = 0;
        InAir = true;
        StopHanging();
        CreatedSonicBurstParticle = false;
        SuperBounceDownTimer = 0;
        SuperBounceUpTimer = 0;
    }

    // ReSharper disable once UnusedMember.Local
    private void CreateSonicBoom() {
        float xOffset = 0.5f;
        if (!FacingRight) {
            xOffset = -0.5f;
        }

        // ReSharper disable once InconsistentNaming
        ParticleModel sonicBoom = new ParticleModel("Sonic Boom", gm.level, position.x + xOffset, position.y + (CHRIS_HEIGHT / 2));
        sonicBoom.velocity.x = apparentVelocity.x / 4;
        sonicBoom.velocity.y = 0;
        sonicBoom.fadeOut = true;
        sonicBoom.ay = 0;
        sonicBoom.alpha = 0.5f;
        sonicBoom.timeToLive = 18;
        gm.level.AddParticle(sonicBoom);
    }

    /// <summary>
    /// Spawns the burst visual at Chris's position, locked to his motion and facing the burst
    /// direction, for 13 steps.
    /// </summary>
    private void CreateSonicBurstParticle() {
        ParticleModel sonicBurst = new ParticleModel("Sonic Burst", gm.level, position.x, position.y);
        sonicBurst.velocity.x = apparentVelocity.x;
        sonicBurst.velocity.y = apparentVelocity.y;

        if (PropulsionKickDirectionRight) {
            sonicBurst.forceRight = true;
        } else {
            sonicBurst.forceLeft = true;
        }

        sonicBurst.lockVelocityToChris = true;
        sonicBurst.fadeOut = true;
        sonicBurst.ay = 0;
        sonicBurst.scale = 0.9f;
        sonicBurst.alpha = 1f;
        sonicBurst.timeToLive = 13f;
        gm.level.AddParticle(sonicBurst);
    }

    #pragma warning disable 162
    /// <summary>
    /// Starts a dive from the air, including while floating, on the Super Bounce button, or on a
    /// keyboard double-tap of Down. It needs the skill and a switchable float ability, and no
    /// forced inflation. It also counts SuperBounceDownTimer upward while the dive lasts.
    /// </summary>
    private void HandleSuperBounce() {
        if (!gm.gameData.KnowsSuperBounce() || DeathState != DeathStateEnum.ALIVE || KnockedBack || StuckCrouched) {
            return;
        }

        if (!InAir && !IsFloating()) {
            return;
        }

        if (ForceInflateTimer > 0) {
            return;
        }

        if (gm.gameData.floatAbility == GameData.FloatAbilitiesEnum.MUST_FLOAT || gm.gameData.floatAbility == GameData.FloatAbilitiesEnum.TOTAL_BALLOON) {
            return;
        }

        bool trySuperBounce = false;
        if (gm.player.GetButtonDown("Super Bounce")) {
            trySuperBounce = true;
        }

        // The double-tap of Down is only read for keyboard players.
        ControllerType controllerType = ControlsUtil.GetControllerType(gm, false);

        if (controllerType == ControllerType.Keyboard) {
            if (gm.player.GetNegativeButtonDoublePressDown("Move Vertical")) {
                if (SuperBounceDownTimer == 0 && gm.player.GetAxisRaw("Move Vertical") < -0.1) {
                    trySuperBounce = true;
                }
            }
        }

        if (trySuperBounce && SuperBounceDownTimer == 0) {
            if (gm.level.instructionMessageEndCommand != null && gm.level.instructionMessageEndCommand == "superbounce") {
                gm.level.ResetInstructionText();
            }

            SoundManager.PlaySound(gm.soundManager.superBounceStartSound, chrisView.effectAudioSource, 0.5f, 0.5f, 1.0f, 1.0f, true, position);
            PunchTimer = 0;
            PunchChargeLevel = 0;
            SonicBurstPunchDurationTimer = 0;
            // Starting at 1 and counting up keeps the timer nonzero until landing or an enemy hit
            // clears it.
            SuperBounceDownTimer = 1;
            // Blocks inflating for 10 steps so a held Inflate does not cancel the dive.
            CantInflateTimer = 10f;
            velocity.x = 0;
            velocity.y = -17f;
            // Any balloon is dropped without a morph, and the dive begins straight down at -17.
            FloatState = FloatStateEnum.NORMAL;
            NonHeliumGas = false;
            InAir = true;

            StopHanging();

            if (gm.level.levelName.EndsWith("PokerbillPen")) {
                gm.level.StartCustomScript2();
            }
        }

        if (SuperBounceDownTimer > 0) {
            SuperBounceDownTimer += deltaTimeRate;
        }
    }
    #pragma warning restore 162

    /// <summary>
    /// Bounces off an enemy hit during a dive or an early rise. Traps, unbounceable enemies and
    /// enemies whose centre is not below Chris's are ignored. Non-projectile enemies that are not
    /// blinking launch Chris up for 23 steps. The enemy always receives a downward Pow.
    /// </summary>
    private void SuperBounce(MonsterModel enemy) {
        if (enemy.isTrap || !enemy.CanBounce()) {
            return;
        }

        Rect enemyHitbox = enemy.GetHitbox();
        Rect hitbox = GetHitbox();

        if (enemyHitbox.center.y >= hitbox.center.y) {
            return;
        }

        // Projectiles are hit but do not launch Chris.
        if (!enemy.isProjectile) {
            if (enemy.BlinkingInvulnerableTimer == 0) {
                SuperBounceDownTimer = 0;
                SuperBounceUpTimer = 23f; // Super bounce up time
                YAccel = 23f;
                InAir = true;
                SoundManager.PlaySound(gm.soundManager.superBounceSound, chrisView.feetAudioSource, 0.7f, 0.7f, 0.9f, 1.1f, true, position);
            }
        }

        // The bounce Pow uses Chris's hitbox and pushes straight down at 17.
        Pow bouncePow = new Pow(hitbox, 0, -17f, 1f, CHRIS_PUNCH_FRAMES, false, false, false, true) {
            isBounce = true
        };

        if (!enemy.IsImmuneToHits(bouncePow)) {
            gm.level.CreateImpactParticle(bouncePow, enemyHitbox);
        }

        enemy.Damage(bouncePow);
    }

    /// <summary>
    /// Keeps the charge particles at the fist. The growing particle shows from charge 5 to 80 and
    /// shrinks as the charge rises. The blinking charged particle shows from 20, half size until 80
    /// and full size after. Sparks, mist or bolts come off the fist at full charge, and every
    /// particle is discarded when the charge drops or the spell changes.
    /// </summary>
    private void HandleChargeMagic() {
        Vector2 fistLocation = GetFistCenter();

        if (chargeMagicParticle == null && ChargeAttackTimer > 5 && ChargeAttackTimer < LEVEL2_CHARGE_FRAMES) {
            if (fistLocation.x != 0 || fistLocation.y != 0) {
                string variant = "Charge Magic Fireball";
                if (gm.gameData.currentAction == GameData.ActionEnum.CRYSTAL) {
                    variant = "Charge Magic Crystal";
                }

                if (gm.gameData.currentAction == GameData.ActionEnum.THUNDER) {
                    variant = "Charge Magic Thunder";
                }

                chargeMagicParticle = new ParticleModel(variant, gm.level, fistLocation.x, fistLocation.y);
                chargeMagicParticle.ay = 0;
                chargeMagicParticle.lockVelocityToChris = true;
                gm.level.AddParticle(chargeMagicParticle);

                if (gm.level.instructionMessageEndCommand != null && gm.level.instructionMessageEndCommand == "chargemagic") {
                    gm.level.ResetInstructionText();
                }
            }
        } else {
            if (chargeMagicParticle != null) {
                if (fistLocation.x == 0 && fistLocation.y == 0) {
                    chargeMagicParticle.alpha = 0;
                } else {
                    chargeMagicParticle.alpha = 1;
                    Vector3 p = chargeMagicParticle.position;
                    p.x = fistLocation.x;
                    p.y = fistLocation.y;
                    chargeMagicParticle.position = p;
                    // Scale falls from 1.5 at charge 5 to 0 at 80: at 42.5 it is (1 - 0.5) × 1.5 =
                    // 0.75. It is floored at 0.1.
                    chargeMagicParticle.scale = (1 - (ChargeAttackTimer - 5) / (80f - 5)) * 1.5f;
                    if (chargeMagicParticle.scale < 0.1f) {
                        chargeMagicParticle.scale = 0.1f;
                    }
                }

                // The growing particle is removed at level 2, where the full charged particle
                // takes over.
                if (ChargeAttackTimer <= 5 || ChargeAttackTimer >= LEVEL2_CHARGE_FRAMES) {
                    chargeMagicParticle.timeToLive = 0;
                    chargeMagicParticle = null;
                }
            }
        }

        if (ChargeAttackTimer >= LEVEL2_CHARGE_FRAMES) {
            switch (gm.gameData.currentAction) {
                case GameData.ActionEnum.FIREBALL:
                    Util.ThrowOffSpark(fistLocation, gm.level);
                    Util.ThrowOffSpark(fistLocation, gm.level);
                    break;
                case GameData.ActionEnum.CRYSTAL:
                    ThrowOffCrystalMist(fistLocation);
                    break;
                case GameData.ActionEnum.THUNDER: {
                    // Range(0, 8) here is a float draw, so the bolt appears on about one step in
                    // eight.
                    float random = UnityEngine.Random.Range(0, 8);
                    if (random < 1) {
                        Util.ThrowOffThunderParticle(fistLocation, apparentVelocity, gm.level, Color.white, false);
                    }

                    break;
                }
            }
        }

        if (ChargeAttackTimer >= LEVEL1_CHARGE_FRAMES) {
            if (chargedMagicParticle == null) {
                if (fistLocation.x != 0 || fistLocation.y != 0) {
                    string variant = "Charged Magic Fireball";
                    if (gm.gameData.currentAction == GameData.ActionEnum.CRYSTAL) {
                        variant = "Charged Magic Crystal";
                    }

                    if (gm.gameData.currentAction == GameData.ActionEnum.THUNDER) {
                        variant = "Charged Magic Thunder";
                    }

                    chargedMagicParticle = new ParticleModel(variant, gm.level, fistLocation.x, fistLocation.y + 0.03f);
                    chargedMagicParticle.ay = 0;
                    chargedMagicParticle.lockVelocityToChris = true;
                    gm.level.AddParticle(chargedMagicParticle);

                    chargedAction = gm.gameData.currentAction;
                }
            }

            if (chargedMagicParticle != null) {
                if (fistLocation.x == 0 && fistLocation.y == 0) {
                    chargedMagicParticle.alpha = 0;
                } else {
                    Vector3 p = chargedMagicParticle.position;
                    p.x = fistLocation.x;
                    p.y = fistLocation.y + 0.03f;
                    chargedMagicParticle.position = p;

                    // Hidden on even frames, so it blinks every step.
                    if (frame % 2 == 0) {
                        chargedMagicParticle.alpha = 0f;
                    } else {
                        chargedMagicParticle.alpha = 1;
                    }

                    // When floating the particle faces the opposite way to Chris.
                    bool particleFaceRightIfChrisFloating = FacingRight;
                    if (IsFloating()) {
                        particleFaceRightIfChrisFloating = !FacingRight;
                    }

                    chargedMagicParticle.forceLeft = !particleFaceRightIfChrisFloating;
                    chargedMagicParticle.forceRight = particleFaceRightIfChrisFloating;
                }

                if (ChargeAttackTimer >= LEVEL2_CHARGE_FRAMES) {
                    chargedMagicParticle.scale = 1f;
                } else {
                    chargedMagicParticle.scale = 0.5f;
                }
            }
        }

        if (chargedMagicParticle != null) {
            // Switching spell while charged removes the particle, even if the charge continues.
            if (ChargeAttackTimer < LEVEL1_CHARGE_FRAMES || gm.gameData.currentAction != chargedAction) {
                chargedMagicParticle.timeToLive = 0;
                chargedMagicParticle = null;
            }
        }
    }

    /// <summary>
    /// About three calls in four emit a mist puff near start. It moves half of Chris's visible
    /// velocity minus 20 along each moving axis, for example (6 - 20) / 2 = -7, and an axis he is
    /// not moving on stays 0. It lives 4 to 6 steps with slight random gravity.
    /// </summary>
    public void ThrowOffCrystalMist(Vector2 start) {
        string type;
        float random = UnityEngine.Random.Range(0, 4);
        if (random < 3) {
            type = "Crystal Mist";
        } else {
            return;
        }

        if (start.x != 0 || start.y != 0) {
            ParticleModel mist = new ParticleModel(type, gm.level, start.x + UnityEngine.Random.Range(-0.1f, 0.1f), start.y + UnityEngine.Random.Range(-0.1f, 0.1f));
            mist.checkCollisions = false;
            mist.velocity.x = (apparentVelocity.x - Mathf.Sign(apparentVelocity.x) * 20f) / 2;
            mist.velocity.y = (apparentVelocity.y - Mathf.Sign(apparentVelocity.y) * 20f) / 2;

            if (apparentVelocity.x == 0) {
                mist.velocity.x = 0;
            }

            if (apparentVelocity.y == 0) {
                mist.velocity.y = 0;
            }

            mist.ay = UnityEngine.Random.Range(-.2f, .2f);
            mist.rotation = UnityEngine.Random.Range(0, 360);
            mist.timeToLive = UnityEngine.Random.Range(4f, 6f);
            mist.fadeOut = true;
            gm.level.AddParticle(mist);
        }
    }

    /// <summary>
    /// Marks a fizzled spell in anti-magic levels with a dart sound and a growing, fading smoke
    /// puff at the fist. Nothing is drawn without a fist position.
    /// </summary>
    public void CreateSmokePoof() {
        Vector2 fistLocation = GetFistCenter();
        if (fistLocation.x == 0 && fistLocation.y == 0) {
            return;
        }

        SoundManager.PlaySound(gm.soundManager.blowDartSound, chrisView.effectAudioSource, 0.65f, 0.75f, 1.6f, 1.7f, true, position);
        ParticleModel smoke = new ParticleModel("Smoke", gm.level, fistLocation.x, fistLocation.y);
        smoke.velocity.x = velocity.x / 4;
        smoke.velocity.y = UnityEngine.Random.Range(-0.1f, 0.1f);
        smoke.fadeOut = true;
        smoke.ay = 0;
        smoke.alpha = 0.4f;
        smoke.multiplyScale = 1.1f;
        smoke.timeToLive = 12;
        gm.level.AddParticle(smoke);
    }

    /// <summary>
    /// Emits one small growing puff from a point in the sprite's bitmap, converted to world space,
    /// at the given speed with slight jitter. It is skipped when the conversion gives (0, 0).
    /// </summary>
    public void ThrowOffAirPuff(Vector2 bitmapStart, float velocityX, float velocityY) {
        const string variant = "Air Puff";
        Vector2 start = Util.ConvertBitmapPointToWorldPoint(chrisView.spriteRenderer, bitmapStart, true);
        if (start.x != 0 || start.y != 0) {
            ParticleModel puff = new ParticleModel(variant, gm.level, start.x, start.y);
            puff.checkCollisions = false;
            puff.velocity.x = velocityX + UnityEngine.Random.Range(-0.1f, 0.1f);
            puff.velocity.y = velocityY + UnityEngine.Random.Range(-0.1f, 0.1f);
            puff.ay = UnityEngine.Random.Range(0, 0.2f);
            puff.timeToLive = 10f + UnityEngine.Random.Range(-5f, 5f);
            puff.fadeOut = true;
            puff.scale = 0.1f;
            puff.multiplyScale = 1.25f;
            puff.alpha = 0.2f;
            puff.rotation = UnityEngine.Random.Range(0, 360);
            gm.level.AddParticle(puff);
        }
    }

    private void HandleThunder() {
        if (gm.gameData.currentAction == GameData.ActionEnum.THUNDER) {
            if (ThunderTimer > 0) {
                // Counts down with the same ratio as deltaTimeRate, redrawing the bolts each step
                // until it reaches zero.
                ThunderTimer -= Time.deltaTime / Time.fixedDeltaTime;
                if (ThunderTimer < 0) {
                    ThunderTimer = 0;
                }

                DrawThunder();
            }

            if (!IsFloatingInAttackContext()) {
                if (PunchTimer > 0f && PunchTimer < CHRIS_PUNCH_FRAMES - CHRIS_PUNCH_READY_FRAMES && !CastSpell) {
                    CastSpell = true;
                    CreateThunder();
                }


                // Forming particles: the first appears during the ready frames (PunchTimer 9 or
                // more) if a cast is affordable, the second after them with sparks and a crackle.
                // FormingSpellStep makes each appear once.
                if (PunchTimer > CHRIS_PUNCH_RESET_FRAMES) {
                    Vector2 fistLocation = GetFistCenter();
                    if (fistLocation.x != 0 || fistLocation.y != 0) {
                        string variant = null;
                        if (PunchTimer >= CHRIS_PUNCH_FRAMES - CHRIS_PUNCH_READY_FRAMES) {
                            if (FormingSpellStep == 0) {
                                if (gm.gameData.mp >= 6 || gm.gameData.IsZeroDifficultyMode()) {
                                    variant = "Forming Thunder1";
                                }
                            }
                        }

                        if (PunchTimer < CHRIS_PUNCH_FRAMES - CHRIS_PUNCH_READY_FRAMES) {
                            if (FormingSpellStep == 1) {
                                variant = "Forming Thunder2";
                            }
                        }

                        if (variant != null) {
                            FormingSpellStep++;
                            ParticleModel thunder = new ParticleModel(variant, gm.level, fistLocation.x, fistLocation.y);
                            thunder.ay = 0f;
                            thunder.timeToLive = CHRIS_PUNCH_RESET_FRAMES;
                            thunder.forceLeft = !FacingRight;
                            thunder.velocity.x = apparentVelocity.x;
                            thunder.velocity.y = apparentVelocity.y;
                            thunder.lockVelocityToChris = true;

                            if (variant == "Forming Thunder2") {
                                thunder.fadeOut = true;
                                thunder.timeToLive = 6f;

                                for (int i = 0; i < 10; i++) {
                                    Util.ThrowOffSpark(fistLocation, gm.level);
                                }

                                SoundManager.PlaySound(gm.soundManager.electricitySound, chrisView.effectAudioSource, 0.3f, 0.4f, 0.8f, 1.2f, true, position);
                            }

                            gm.level.AddParticle(thunder);
                        }
                    }
                }
            } else {
                if (PunchTimer > 0f && PunchTimer < CHRIS_FLIP_ATTACK_SEGMENT * 7 && !CastSpell) {
                    CastSpell = true;
                    CreateThunder();
                }

                // Flip version: the first forming particle before seven segments (about 17.9) and
                // the second after, skipped once PunchTimer is 4 or less.
                if (PunchTimer > 4f) {
                    Vector2 fistLocation = GetFistCenter();
                    if (fistLocation.x != 0 || fistLocation.y != 0) {
                        string variant = null;

                        if (PunchTimer >= CHRIS_FLIP_ATTACK_SEGMENT * 7) {
                            if (FormingSpellStep == 0) {
                                if (gm.gameData.mp >= 6 || gm.gameData.IsZeroDifficultyMode()) {
                                    variant = "Forming Thunder1";
                                }
                            }
                        }

                        if (PunchTimer < CHRIS_FLIP_ATTACK_SEGMENT * 7) {
                            if (FormingSpellStep == 1) {
                                variant = "Forming Thunder2";
                            }
                        }

                        if (variant != null) {
                            FormingSpellStep++;
                            ParticleModel thunder = new ParticleModel(variant, gm.level, fistLocation.x, fistLocation.y) {
                                ay = 0,
                                velocity = {
                                    x = apparentVelocity.x,
                                    y = apparentVelocity.y
                                },
                                timeToLive = 4f,
                                lockVelocityToChris = true
                            };

                            // The first particle faces backward and the second forward, following
                            // the flip.
                            if (PunchTimer < CHRIS_FLIP_ATTACK_SEGMENT * 7) {
                                thunder.forceLeft = !FacingRight;
                                thunder.forceRight = FacingRight;
                            } else {
                                thunder.forceLeft = FacingRight;
                                thunder.forceRight = !FacingRight;
                            }

                            if (variant == "Forming Thunder2") {
                                thunder.fadeOut = true;
                                thunder.timeToLive = 6f;
                                // Anti-magic levels get the second particle without sparks or
                                // sound.
                                if (!gm.level.antimagic) {
                                    for (int i = 0; i < 10; i++) {
                                        Util.ThrowOffSpark(fistLocation, gm.level);
                                    }

                                    SoundManager.PlaySound(gm.soundManager.electricitySound, chrisView.effectAudioSource, 0.3f, 0.4f, 0.8f, 1.2f, true, position);
                                }
                            }

                            gm.level.AddParticle(thunder);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Strikes up to 1, 3 or 10 monsters by charge level, each the nearest valid target not yet
    /// struck. It spends 6 magic only if something was hit, then shows the bolts for 6 steps with a
    /// thunder sound.
    /// </summary>
    private void CreateThunder() {
        if (gm.gameData.mp >= 6 || gm.gameData.IsZeroDifficultyMode()) {
            if (gm.level.antimagic) {
                CreateSmokePoof();
                return;
            }

            if (PunchChargeLevel > LEVEL1_CHARGE_FRAMES) {
                SoundManager.PlaySound(gm.soundManager.releaseSound, chrisView.effectAudioSource, 1f, 1f, 1f, 1f, true, position);
            }

            int iterations = 1;
            if (PunchChargeLevel > LEVEL1_CHARGE_FRAMES) {
                iterations = 3;
            }

            if (PunchChargeLevel > LEVEL2_CHARGE_FRAMES) {
                iterations = 10;
            }

            // The count is reset for each cast, so AlreadyLightninged only looks at this cast's
            // targets.
            LightningedMonsterCount = 0;
            for (int i = 1; i <= iterations; i++) {
                MonsterModel monster = LightningMonster();
                if (monster != null) {
                    LightningedMonsters[LightningedMonsterCount] = monster;
                    LightningedMonsterCount++;
                }
            }

            if (LightningedMonsterCount > 0) {
                gm.gameData.mp -= 6;
                if (gm.gameData.mp < 0) {
                    gm.gameData.mp = 0;
                }

                ThunderTimer = CHRIS_PUNCH_FRAMES / 2f;
                gm.soundManager.PlayGlobalSound(gm.soundManager.thunderSound, 0.4f, 0.5f, 0.9f, 1.1f);
                DrawThunder();
            }
        }
    }

    /// <summary>
    /// Linear scan of this cast's struck monsters.
    /// </summary>
    private bool AlreadyLightninged(MonsterModel monster) {
        for (int i = 0; i < LightningedMonsterCount; i++) {
            if (LightningedMonsters[i] == monster) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Finds the closest active, living, strikable monster in range of the fist and hits it with a
    /// Pow of strength 20 toward its hitbox centre. It adds the impact particles and stores the
    /// bolt end point. Returns null when none qualifies.
    /// </summary>
    private MonsterModel LightningMonster() {
        Vector2 fistLocation = GetFistCenter();
        MonsterModel closeMonster = null;
        float closeDistance = float.MaxValue;

        for (int i = 0; i < gm.level.monsters.Count; i++) {
            MonsterModel monster = gm.level.monsters[i];

            if (AlreadyLightninged(monster)) {
                continue;
            }

            if (monster.IsActive() && !monster.IsDead() && monster.CanBeLightninged()) {
                if (InRangeOfLightning(monster, fistLocation)) {
                    float distance = Vector2.Distance(fistLocation, monster.position);
                    if (distance < closeDistance) {
                        closeDistance = distance;
                        closeMonster = monster;
                    }
                }
            }
        }

        if (closeMonster != null) {
            Rect closeBox = closeMonster.GetHitbox();
            Vector2 middle = new Vector2(closeBox.x + closeBox.width / 2, closeBox.y + closeBox.height / 2);
            Vector2 force = new Vector2(middle.x - fistLocation.x, middle.y - fistLocation.y);
            force.Normalize();
            Vector2 vector = force * 20;
            Pow pow = new Pow(closeBox, vector.x, vector.y, 1f, 8f, false, false, true, false);
            gm.level.CreateImpactParticle(pow, closeBox);
            closeMonster.Damage(pow);

            ParticleModel impact2 = new ParticleModel("Thunder Impact", gm.level, middle.x, middle.y);
            impact2.ay = 0;
            impact2.velocity = new Vector2(0, 0);
            impact2.fadeOut = true;
            impact2.timeToLive = CHRIS_PUNCH_READY_FRAMES * 3;
            impact2.scale = 2;
            gm.level.AddParticle(impact2);

            for (int i = 0; i < 2; i++) {
                Util.ThrowOffThunderParticle(fistLocation, apparentVelocity, gm.level, Color.white, false);
            }

            for (int i = 0; i < 10; i++) {
                Util.ThrowOffSpark(middle, gm.level);
            }

            // Stored at the count before the caller increments it, so the end point and the
            // monster share an index.
            ThunderEndpoints[LightningedMonsterCount] = middle;
        }

        return closeMonster;
    }

    /// <summary>
    /// Draws each stored bolt as a chain of 2.2-long lightning sprites from the fist, scaling the
    /// last one to fit. For example, a distance of 5 needs ceil(2.27) = 3 pieces, and the last is
    /// scaled to (5 - 4.4) / 2.2 ≈ 0.27.
    /// </summary>
    private void DrawThunder() {
        Vector2 fistLocation = GetFistCenter();
        if (fistLocation.x == 0 && fistLocation.y == 0) {
            return;
        }

        for (int j = 0; j < LightningedMonsterCount; j++) {
            // Right to Left Vector
            Vector2 thunderEnd = ThunderEndpoints[j];
            float distance = Vector2.Distance(fistLocation, thunderEnd);
            Vector2 rightToLeftVector = new Vector2(thunderEnd.x - fistLocation.x, thunderEnd.y - fistLocation.y);
            rightToLeftVector.Normalize();

            // Calculate parts of Thunder bolt
            float rootWidth = 2.2f; // lightning sprite width
            int numStraightPieces = (int)Math.Ceiling(distance / rootWidth);

            // Drawing actual thunder with pieces
            Vector2 straightPart = fistLocation;
            float iterDistance = distance;
            for (int i = 0; i < numStraightPieces; i++) {
                SpellModel straight = new SpellModel("Lightning", gm.level, straightPart.x, straightPart.y);
                // Sprite angle in degrees from atan2 of the bolt direction.
                straight.thunderAngle = (float)(Math.Atan2(rightToLeftVector.y, rightToLeftVector.x) * (180.0f / Math.PI));

                if (i == numStraightPieces - 1) {
                    straight.thunderScale = iterDistance / rootWidth;
                }

                gm.level.AddSpell(straight);

                straightPart.x += rightToLeftVector.x * rootWidth;
                straightPart.y += rightToLeftVector.y * rootWidth;
                iterDistance -= rootWidth; // Don't need y
            }
        }
    }

    /// <summary>
    /// Uncharged bolts need the monster in front of the fist and a clear line from the fist, or
    /// from 0.5 below it, to the monster's centre. Bolts charged to level 1 or more skip both of
    /// those checks. All bolts need the monster's hitbox to overlap the camera.
    /// </summary>
    private bool InRangeOfLightning(MonsterModel monster, Vector2 fistLocation) {
        if (PunchChargeLevel < LEVEL1_CHARGE_FRAMES) {
            if (FacingRight && !(monster.position.x > fistLocation.x)) {
                return false;
            }

            if (!FacingRight && !(monster.position.x < fistLocation.x)) {
                return false;
            }
        }

        Rect hitbox = monster.GetHitbox();
        if (!hitbox.Overlaps(gm.GetCameraRect())) {
            return false;
        }

        Vector2 fistLocationLower = new Vector2(fistLocation.x, fistLocation.y - 0.5f);
        Vector2 monsterCenter = new Vector2(hitbox.x + hitbox.width / 2, hitbox.y + hitbox.height / 2);
        if (PunchChargeLevel < LEVEL1_CHARGE_FRAMES) {
            if (gm.level.tiles.IsLineObstructed(fistLocation, monsterCenter) && gm.level.tiles.IsLineObstructed(fistLocationLower, monsterCenter)) {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Sword counts as equipped only when selected, outside anti-magic levels, and not in the retro
    /// outfit.
    /// </summary>
    public bool SwordEquipped() {
        return gm.gameData.currentAction == GameData.ActionEnum.SWORD && !gm.level.antimagic && gm.gameData.chrisOutfit != GameData.ChrisOutfitEnum.RETRO;
    }

    /// <summary>
    /// In anti-magic levels a sword swing puffs smoke once per attack. Otherwise, during the live
    /// frames, it adds a sword Pow each step. With the master sword at full health it also fires
    /// one shot per swing.
    /// </summary>
    private void HandleSword() {
        if (!CastSpell && gm.level.antimagic) {
            if (gm.gameData.currentAction == GameData.ActionEnum.SWORD) {
                if (IsFloatingInAttackContext() && PunchTimer > 0f && PunchTimer < CHRIS_FLIP_ATTACK_SEGMENT * 7 && !CastSpell) {
                    CreateSmokePoof();
                    CastSpell = true;
                } else {
                    if (!IsFloatingInAttackContext() && PunchTimer > 0f && PunchTimer < CHRIS_PUNCH_FRAMES - CHRIS_PUNCH_READY_FRAMES && !CastSpell) {
                        CreateSmokePoof();
                        CastSpell = true;
                    }
                }
            }
        }

        if (!SwordEquipped()) {
            return;
        }

        // Sword live windows: (0, 13] walking and (4, 23] flipping.
        if ((!IsFloatingInAttackContext() && PunchTimer > 0f && PunchTimer <= CHRIS_SWORD_FRAMES - CHRIS_PUNCH_READY_FRAMES) || (IsFloatingInAttackContext() && PunchTimer > 4f && PunchTimer <= CHRIS_FLIP_ATTACK_FRAMES - CHRIS_FLIP_ATTACK_READY_FRAMES)) {
            float damage = 30f;

            if (!FacingRight) {
                damage *= -1;
            }

            Rect swordHitbox = GetSwordHitbox();
            if (swordHitbox.width > 0) {
                // The flip swings behind Chris, so the push is flipped whenever the box centre is
                // on the opposite side from his facing.
                if (FacingRight != swordHitbox.center.x > position.x) {
                    damage *= -1;
                }

                // Sword multiplier 1.1, or 1.5 with the master sword.
                float swordDamageMultiplier = 1.1f;
                if (gm.gameData.KnowsMasterSword()) {
                    swordDamageMultiplier = 1.5f;
                }

                Pow sword = new Pow(swordHitbox, damage, 3f, swordDamageMultiplier, IsFloating() ? CHRIS_FLIP_ATTACK_FRAMES : CHRIS_SWORD_FRAMES, false, false, false, true);
                gm.level.pows.Add(sword);

                // ReSharper disable once CompareOfFloatsByEqualityOperator
                if (gm.gameData.KnowsMasterSword() && !CreatedMasterSwordShot && gm.gameData.health >= gm.gameData.maxHealth) {
                    // The shot flies at 20 in the latched direction, starting 0.07 below the box
                    // centre.
                    Vector2 swordCenter = swordHitbox.center;
                    SpellModel shot = new SpellModel("MasterSwordShot", gm.level, swordCenter.x, swordCenter.y - 0.07f);
                    if (ShootingRight) {
                        shot.velocity.x = 20;
                    } else {
                        shot.velocity.x = -20;
                    }

                    gm.level.AddSpell(shot);
                    CreatedMasterSwordShot = true;
                }
            }
        }
    }

    /// <summary>
    /// Returns the sword's damage box for the current frame, or a zero box. Grounded swings hit in
    /// front over (0, 13], and air swings only once PunchTimer is 6.3 or less. Flips use six boxes
    /// laid out for facing right and mirrored about position.x for facing left.
    /// </summary>
    public Rect GetSwordHitbox() {
        Rect rect = new Rect(0, 0, 0, 0);
        if (PunchTimer <= 0) {
            return rect;
        }

        if (!IsFloatingInAttackContext()) {
            if (!InAir) {
                // ground
                if (PunchTimer > 0f && PunchTimer <= CHRIS_SWORD_FRAMES - CHRIS_PUNCH_READY_FRAMES) {
                    // facing right
                    if (FacingRight) {
                        // Ground box 1.34 wide and 2.4 tall, starting 1.06 ahead of Chris and 0.2
                        // below his feet.
                        rect = new Rect(position.x + 1.06f, position.y - 0.2f, 1.34f, 2.4f);
                    } else {
                        rect = new Rect(position.x - 2.4f, position.y - 0.2f, 1.34f, 2.4f);
                    }
                }
            } else {
                // air
                if (PunchTimer <= 6.3f) {
                    // facing right
                    if (FacingRight) {
                        rect = new Rect(position.x + 0.86f, position.y - 0.2f, 1.34f, 2.4f);
                    } else {
                        if (!FacingRight) {
                            rect = new Rect(position.x - 2.2f, position.y - 0.2f, 1.34f, 2.4f);
                        }
                    }
                }
            }
        } else {
            // flip attack, one hitbox per segment of the swing
            if (PunchTimer >= CHRIS_FLIP_ATTACK_SEGMENT * 2 && PunchTimer <= CHRIS_FLIP_ATTACK_SEGMENT * 8) {
                // Only segments 2 to 8 (about 5.1 to 20.4 steps) have boxes; the segment just
                // under 8 and those below 2 have none.
                if (PunchTimer > CHRIS_FLIP_ATTACK_SEGMENT * 7) {
                    rect = new Rect(position.x + 0.9f, position.y + 1.2f, 1.58f, 0.97f);
                }
                else if (PunchTimer > CHRIS_FLIP_ATTACK_SEGMENT * 6) {
                    rect = new Rect(position.x + 0.7f, position.y - 0.7f, 2.22f, 1.76f);
                }
                else if (PunchTimer > CHRIS_FLIP_ATTACK_SEGMENT * 5) {
                    rect = new Rect(position.x - 0.755f, position.y - 1.46f, 1.51f, 1.36f);
                }
                else if (PunchTimer > CHRIS_FLIP_ATTACK_SEGMENT * 4) {
                    rect = new Rect(position.x - 1.22f, position.y - 0.8f, 1.49f, 1.22f);
                }
                else if (PunchTimer > CHRIS_FLIP_ATTACK_SEGMENT * 3) {
                    rect = new Rect(position.x - 2.12f, position.y - 0.1f, 1.4f, 1.22f);
                }
                else if (PunchTimer > CHRIS_FLIP_ATTACK_SEGMENT * 2) {
                    rect = new Rect(position.x - 1.8f, position.y + 1.5f, CHRIS_WIDTH, 0.5f);
                }

                if (!FacingRight) {
                    // Mirrors about Chris: for example, a box 0.9 right of him and 1.58 wide moves
                    // to 2.48 left of him.
                    rect = new Rect(position.x - (rect.x - position.x) - rect.width, rect.y, rect.width, rect.height);
                }
            }
        }

        return rect;
    }

    /// <summary>
    /// One ledge-climb effort without float ability. It pins the climbing hint on screen, adds 20
    /// to the struggle meter, and pulls Chris up at 144, running the story script when
    /// hangingStoryMode is set. A grunt plays whenever the voice source is idle.
    /// </summary>
    private void StruggleHang() {
        gm.level.instructionMessage = Util.Localize("PRESS.JUMP.REPEATEDLY.TO.CLIMB.LEDGES");
        // A duration of -1 keeps the hint up until code clears it.
        gm.level.instructionMessageDuration = -1;
        gm.level.instructionMessageEndCommand = null;
        gm.level.instructionMessageWait = 0;

        StruggleHangTimer += 20f;

        // 144 is nine times the 16-step sword length; for example, 8 fast presses give 160.
        if (StruggleHangTimer >= CHRIS_SWORD_FRAMES * 9) {
            gm.level.instructionMessage = null;

            StopHanging();
            if (hangingStoryMode) {
                gm.level.StartCustomScript1();
            }

            hangingStoryMode = false;
        }

        if (!chrisView.voiceAudioSource.isPlaying) {
            if (StruggleHangSound == 0) {
                SoundManager.PlaySound(gm.soundManager.chrisGrunt1Sound, chrisView.voiceAudioSource, 0.4f, 0.4f, 1f, 1f, true, position);
            } else {
                SoundManager.PlaySound(gm.soundManager.chrisGrunt2Sound, chrisView.voiceAudioSource, 0.4f, 0.4f, 1f, 1f, true, position);
            }

            StruggleHangSound = StruggleHangSound == 0 ? 1 : 0;
        }
    }

    /// <summary>
    /// Lets go of a ledge if hanging: clears the struggle meter, leaves Chris airborne with no
    /// vertical speed, and removes the climbing hint only if that hint is the one shown.
    /// </summary>
    public void StopHanging() {
        if (Hanging) {
            StruggleHangTimer = 0;
            Hanging = false;
            YAccel = 0;
            InAir = true;
            if (gm.level.instructionMessage == Util.Localize("PRESS.JUMP.REPEATEDLY.TO.CLIMB.LEDGES")) {
                gm.level.instructionMessage = null;
            }
        }
    }
}
