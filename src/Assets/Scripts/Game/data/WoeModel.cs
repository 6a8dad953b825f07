/*
 * Drives a flying boss as a timer-based state machine that advances one step per Move call and is
 * drawn by the nested WoeView. Move makes her hover and runs the opening dart pass, in which she
 * tracks Chris from above. Every later state goes to CombatMovement, which calls one Move* method
 * per state. Those methods decide when she leaves a state, and when she flies off screen
 * ChooseNextAttack or ChooseNextAttack2 picks a Start* setup for the next pass. PlayAnimation maps
 * named commands onto states, and a purple-balloon hit starts a transformation whose
 * EndTransformer callback makes her corporeal and moves her to phase 3. WoeView reads her state,
 * timers and corporeal flag each frame to pick sprites, transparency and blinking.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class WoeModel : MonsterModel {
    /// <summary>
    /// Declared with new, so it hides an inherited member of the same name. The order matters:
    /// Damage and CanHurtChris treat every value up to FINISHED_WITH_DARTS (0 to 3) as the harmless
    /// opening, Move hovers her for values up to POSING (4), and values from FLYING_STRAIGHT (5) on
    /// go to CombatMovement. The values run 0 to 14, jump to 16 for
    /// SUMMONING_PURPLE_BALLOON_PATTERN, and the states after it take 17 to 22.
    /// </summary>
    private new enum BehaviorStates {
        IDLE,
        AIMING_DART,
        THROWING_DART,
        FINISHED_WITH_DARTS,
        POSING,
        FLYING_STRAIGHT,
        FLYING_WAVE,
        PRE_SUMMONING_FIREBALL,
        SUMMONING_FIREBALL,
        HIT_BY_FIREBALL,
        PRE_SUMMONING_PURPLE_BALLOONS,
        SUMMONING_PURPLE_BALLOONS,
        HIT_BY_PURPLE_BALLOON,
        PHASE2_AIMING_DART,
        PHASE2_THROWING_DART,
        SUMMONING_PURPLE_BALLOON_PATTERN = 16,
        FLYING_WAVE2,
        PRE_SUMMONING_PURPLE_BALLOONS2,
        SUMMONING_PURPLE_BALLOONS2,
        PHASE2_AIMING_DART2,
        PHASE2_THROWING_DART2,
        FLYING_STRAIGHT2
    };

    /// <summary>
    /// Callback handed to StartTransformationModel in CheckForHitByPurpleBalloon. When the
    /// transformation finishes, its nextScript call ends the purple-balloon stun.
    /// </summary>
    private class EndTransformer : NextScriptable {
        public WoeModel woe;

        public EndTransformer(WoeModel woe) {
            this.woe = woe;
        }

        /// <summary>
        /// Sets up phase 3. WaitToThrowTimer is reused as the 60-step pause that
        /// MoveHitByPurpleBalloon counts down before she flies again. Setting corporeal makes her
        /// damageable, and clearing transformer stops MoveHitByPurpleBalloon from calling onFrame.
        /// </summary>
        public void nextScript(ScriptModel caller) {
            woe.WaitToThrowTimer = 60;
            woe.corporeal = true;
            woe.phase = 3;
            woe.transformer = null;
            woe.level.StartCustomScript2();
        }
    }
    
    /// <summary>
    /// Size in world units. GetHitbox uses WOE_HEIGHT as the half width, so the 1.6-wide box is
    /// centred on position.x.
    /// </summary>
    public const float WOE_WIDTH = 1.6f;
    public const float WOE_HEIGHT = 0.8f;
    
    public bool facingRight;
    /// <summary>
    /// Wave angle in degrees. It grows by 4.2 per fixed step and wraps to 0 past 360, and each wave
    /// start resets it to 180.
    /// </summary>
    float theta = 180;
    private BehaviorStates behaviorState;
    private float ThrowingDartTimer;
    /// <summary>
    /// Counts down the pause before a dart throw. EndTransformer also loads it with 60 as the
    /// phase-3 recovery wait.
    /// </summary>
    private float WaitToThrowTimer;
    /// <summary>
    /// While it is positive after the opening dart pass, WoeView shows sprite 17 instead of the
    /// idle loop.
    /// </summary>
    private float TransitionOutOfDartThrowTimer;
    /// <summary>
    /// Ensures only one dart per throw. It is cleared when a throw ends or a phase-2 throw starts.
    /// </summary>
    private bool ThrownDart;
    /// <summary>
    /// Step counter that WoeView reads for the summoning and posing sprite sequences. The Start*
    /// summons reset it to 0, and so does being forced into POSING.
    /// </summary>
    float AnimationFrame;
    /// <summary>
    /// Measured in seconds, not fixed steps: Move adds Time.deltaTime and wraps it at 4 so the
    /// hover sine repeats.
    /// </summary>
    float hoverFrame;
   
    /// <summary>
    /// Gates damage and solidity. While it is false, Damage ignores hits, IsImmuneToHits reports
    /// immune, spells and lightning pass through, and the view draws her half transparent.
    /// </summary>
    public bool corporeal;
    /// <summary>
    /// Holds 1 or 2 in the first fight and 3 after EndTransformer runs; ChooseNextAttack2 also
    /// raises it by hp thresholds. The flight speed multipliers and CheckMonsterPowsAsHitbox read
    /// it.
    /// </summary>
    int phase = 1;


    /// <summary>
    /// Counts passes since the last summon. ChooseNextAttack zeroes it only when it starts a
    /// summon, so each new phase begins from the reset that the previous summon made.
    /// </summary>
    int attackCount;

    /// <summary>
    /// Shared countdown, in fixed steps, for the gaps between balloon volleys and for how long the
    /// balloon pattern lasts.
    /// </summary>
    float PurpleBalloonTimer;
    int PurpleBalloonsSent;

    /// <summary>
    /// While it is positive the view shows sprite 24. CombatMovement counts it down and clamps it
    /// at 0.
    /// </summary>
    float TransitionOutOfSummonTimer;

    /// <summary>
    /// Set in MovePreSummoningFireball. MoveSummoningFireball checks whether it is still in
    /// level.monsters to choose between taking the hit and giving up.
    /// </summary>
    FireballModel fireball;
    /// <summary>
    /// Rect is a struct, so cloakPow is a separate value from the copy stored in pows.
    /// GetMonsterPows writes it back into pows[0] after each update.
    /// </summary>
    Rect cloakPow;
    List<Rect> pows = new List<Rect>();

    /// <summary>
    /// Non-null only from a purple-balloon hit until EndTransformer.nextScript runs;
    /// MoveHitByPurpleBalloon steps it every frame in between.
    /// </summary>
    StartTransformationModel transformer;

    /// <summary>
    /// Aim for the current phase-3 wave pass: a vector of length 12 from the spawn point toward
    /// Chris, set in StartFlyingWave2.
    /// </summary>
    Vector2 wave2Velocity;
    float wave2Angle;

    /// <summary>
    /// Mean mode raises hp from 50 to 80. She starts in IDLE, the enum's zero value, with corporeal
    /// false, so she can't be damaged until PlayAnimation or EndTransformer sets it.
    /// </summary>
    public WoeModel(LevelModel level, float startX, float startY) : base(level, startX, startY) {
        dead = false;
        type = "woe";
        shadowScale = 1;
        hp = 50;
        maxHp = 50;
        if (level.gm.gameData.IsMeanMode()) {
            hp = 80;
            maxHp = 80;
        }
        infront = true;

        // Adds a placeholder so index 0 exists. GetMonsterPows overwrites that entry instead of
        // adding a new one.
        pows.Add(cloakPow);
    }

    /// <summary>
    /// Ignores the hit while she is non-corporeal, while she is in the opening states IDLE to
    /// FINISHED_WITH_DARTS, and while she is blinking. Otherwise it subtracts pow.damage and starts
    /// an invulnerability window of pow.iframes fixed steps. If hp reaches 0 or below, it starts
    /// the level's victory script; the model does not mark itself dead.
    /// </summary>
    public override void Damage(Pow pow) {
        if (!corporeal) {
            return;
        }

        if (behaviorState <= BehaviorStates.FINISHED_WITH_DARTS) {
            return;
        }

        if (this.BlinkingInvulnerableTimer > 0) {
            return;
        }

        PlayDamageSound();

        hp -= pow.damage;
        this.BlinkingInvulnerableTimer = pow.iframes;

        if (hp <= 0) {
            level.StartVictoryScript();
        }
    }

    /// <summary>
    /// Immune while non-corporeal or blinking; otherwise the inherited rules decide.
    /// </summary>
    public override bool IsImmuneToHits(Pow pow) {
        if (!corporeal) {
            return true;
        }
        if (BlinkingInvulnerableTimer > 0) {
            return true;
        }

        return base.IsImmuneToHits(pow);
    }

    public override void Draw() {
        // Each call builds a new WoeView. Dart throws read view.spriteRenderer, so this must run
        // before Move reaches a throw.
        this.view = new WoeView(this, this.position.x, this.position.y);
    }

    override public bool IsActive() {
        return true;
    }

    override public Rect GetHitbox() {
        // Example: at position (10, -5) the box spans x 9.2 to 10.8 and y -3.9 to -3.1, just above
        // position.y.
        Rect hitbox = new Rect(this.position.x - WOE_HEIGHT, this.position.y + 1.1f, WOE_WIDTH, WOE_HEIGHT);
        return hitbox;
    }

    override public void Move(bool blockControls) {
        // Timers here count fixed steps. A frame that lasts twice Time.fixedDeltaTime gives a rate
        // of 2, so every timer ticks by 2.
        float deltaTimeRate = Time.deltaTime / Time.fixedDeltaTime;

        if (BlinkingInvulnerableTimer > 0) {
            BlinkingInvulnerableTimer -= deltaTimeRate;
            // The clamp to exactly 0 matters because MoveHitByFireball waits for
            // BlinkingInvulnerableTimer == 0.
            if (BlinkingInvulnerableTimer < 0) {
                BlinkingInvulnerableTimer = 0;
            }
        }

        // In case Chris died and Woe's behavior wasn't changed somewhere
        if (level.chris.DeathState != ChrisModel.DeathStateEnum.ALIVE && behaviorState != BehaviorStates.POSING) {
            AnimationFrame = 0;
            behaviorState = BehaviorStates.POSING;
        }

        // Hovers only in IDLE through POSING. The sine repeats every 4 seconds, and its value is
        // added to position.y each frame, so it nudges her by at most 1/144 unit per frame rather
        // than setting a height.
        if (behaviorState <= BehaviorStates.POSING) {
            hoverFrame += Time.deltaTime;
            if (hoverFrame > 4) {
                hoverFrame -= 4;
            }
            float hoverAmount = Mathf.Sin(hoverFrame / 2 * 3.1415926f) / 144f;
            position.y += hoverAmount;
        }

        // Phase 1
        if (behaviorState == BehaviorStates.AIMING_DART) {
            // The opening pass ends once she is at or above y -20 (she is held 4.5 above Chris),
            // or when Chris dies. She then gets velocity.x -8, and sprite 17 shows for 10 steps.
            if (position.y >= -20 || level.chris.DeathState != ChrisModel.DeathStateEnum.ALIVE) {
                behaviorState = BehaviorStates.FINISHED_WITH_DARTS;
                velocity.x = -8;
                TransitionOutOfDartThrowTimer = 10;
            } else {
                if (WaitToThrowTimer > 0) {
                    WaitToThrowTimer -= deltaTimeRate;
                }

                // Her height is pinned to Chris every step, so velocity steers only x.
                position.y = level.chris.position.y + 4.5f;

                // She aims 1.5 to Chris's right, with a dead zone 0.6 wide. Example: Chris at x 10
                // and Woe at 12 gives 11.5 < 11.7, so she moves left at 4 (6 in mean mode). Once
                // her x is within 11.2 to 11.8 she stops and may throw.
                float testedXPos = level.chris.position.x + 1.5f;
                
                if (testedXPos < position.x - 0.3f) {
                    velocity.x = -4;
                    if (level.gm.gameData.IsMeanMode()) {
                        velocity.x = -6;
                    }
                } else if (testedXPos > position.x + 0.3f) {
                    velocity.x = 4;
                    if (level.gm.gameData.IsMeanMode()) {
                        velocity.x = 6;
                    }
                } else {
                    velocity.x = 0;

                    // She throws only when she is aligned and the wait has run out. The throw
                    // lasts 60 steps, or 50 in mean mode.
                    if (WaitToThrowTimer <= 0) {
                        behaviorState = BehaviorStates.THROWING_DART;
                        ThrowingDartTimer = 60;
                        if (level.gm.gameData.IsMeanMode()) {
                            ThrowingDartTimer = 50;
                        }
                    }
                }
            }
        } else if (behaviorState == BehaviorStates.THROWING_DART) {
            position.y = level.chris.position.y + 4.5f;

            ThrowingDartTimer -= deltaTimeRate;
            // The dart is released when 43 steps are left: 17 steps into a normal throw, 7 into a
            // mean one. That is the same step at which the view switches to sprite 12.
            if (!ThrownDart && ThrowingDartTimer <= 43) {
                ThrownDart = true;

                // The dart starts at a fixed pixel of the current sprite, converted to world
                // space, and falls steeply to the left.
                Vector2 point = Util.ConvertBitmapPointToWorldPoint(this.view.spriteRenderer, new Vector2(23, 285));
                DartModel dart = new DartModel(level, point.x, point.y);
                dart.velocity = new Vector2(-1, -7);
                level.AddMonster(dart);
            }

            // She goes back to aiming with a 40-step wait (20 in mean mode) before the next throw.
            if (ThrowingDartTimer <= 0) {
                behaviorState = BehaviorStates.AIMING_DART;
                WaitToThrowTimer = 40;
                if (level.gm.gameData.IsMeanMode()) {
                    WaitToThrowTimer = 20;
                }
                ThrownDart = false;
            }
        } else if (behaviorState == BehaviorStates.FINISHED_WITH_DARTS) {
            // She stays level with Chris vertically while the velocity.x set on entry carries her;
            // this branch never changes state, so only PlayAnimation moves her on.
            position.y = level.chris.position.y + 4.5f;
            if (TransitionOutOfDartThrowTimer > 0) {
                TransitionOutOfDartThrowTimer -= deltaTimeRate;
            }
        } else if (behaviorState == BehaviorStates.POSING) {
            // She is held still while posing, and AnimationFrame drives the pose sprite sequence.
            velocity = new Vector2(0, 0);
            this.AnimationFrame += deltaTimeRate;
        } else if (behaviorState >= BehaviorStates.FLYING_STRAIGHT) {
            CombatMovement(deltaTimeRate);
        }

        // Runs after this step's velocity and position have been set, whatever the state.
        this.FixedUpdateMovement();
    }

    public override void OnDamageChris() {
        
    }

    /// <summary>
    /// She can't hurt Chris in the opening states or while stunned by a fireball or purple balloon.
    /// GetMonsterPows relies on this and returns null whenever it is false.
    /// </summary>
    public override bool CanHurtChris() {
        if (behaviorState <= BehaviorStates.FINISHED_WITH_DARTS) {
            return false;
        }
        if (behaviorState == BehaviorStates.HIT_BY_PURPLE_BALLOON || behaviorState == BehaviorStates.HIT_BY_FIREBALL) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Maps command strings onto states and flags; a string that matches nothing does nothing.
    /// 'Fight' starts the first fight with a wave pass from wherever she is. 'Fight2' starts the
    /// second fight with FLYING_STRAIGHT2, whose exits go through ChooseNextAttack2.
    /// </summary>
    public override void PlayAnimation(string animationName) {
        if (animationName == "Idle") {
            behaviorState = BehaviorStates.IDLE;
        }
        if (animationName == "Turn Left") {
            this.facingRight = false;
        }
        if (animationName == "Turn Right") {
            this.facingRight = true;
        }
        if (animationName == "Throw Darts") {
            behaviorState = BehaviorStates.AIMING_DART;
            facingRight = false;
        }
        if (animationName == "Pose") {
            behaviorState = BehaviorStates.POSING;
        }
        if (animationName == "Fight") {
            behaviorState = BehaviorStates.FLYING_WAVE;
        }
        if (animationName == "Pose2") {
            // Refills health to 45 (80 in mean mode) for the second fight without changing phase
            // or corporeal.
            hp = 45;
            maxHp = 45;
            if (level.gm.gameData.IsMeanMode()) {
                hp = 80;
                maxHp = 80;
            }
            behaviorState = BehaviorStates.POSING;
        }
        if (animationName == "Fight2") {
            behaviorState = BehaviorStates.FLYING_STRAIGHT2;
        }
        if (animationName == "Corporeal") {
            this.corporeal = true;
        }
    }

    public override void Deactivate() {
    }

    public override Sharpness GetSharpness() {
        return Sharpness.BLUNT;
    }

    /// <summary>
    /// Blocking spells, being hit by lightning and bouncing all follow corporeal, as damage does.
    /// </summary>
    public override bool BlocksSpells() {
        return corporeal;
    }

    public override bool CanBeLightninged() {
        return corporeal;
    }

    override public int GetBossPortraitIndex() {
        return 4;
    }

    /// <summary>
    /// Builds the cloak zone, 0.7 wide and 0.8 tall, starting 0.3 above position.y. Its x depends
    /// on her facing and on whether she is summoning. Example: facing left at x 10 it covers 10.2
    /// to 10.9 in flight, but 9.8 to 10.5 while summoning. Returns null when she can't hurt Chris.
    /// </summary>
    override public List<Rect> GetMonsterPows() {
        if (CanHurtChris()) {
            if (behaviorState != BehaviorStates.SUMMONING_FIREBALL && behaviorState != BehaviorStates.SUMMONING_PURPLE_BALLOONS) {
                if (facingRight) {
                    this.cloakPow.x = position.x - 0.9f;
                    this.cloakPow.width = 0.7f;
                } else {
                    this.cloakPow.x = position.x + 0.2f;
                    this.cloakPow.width = 0.7f;
                }
            } else {
                if (facingRight) {
                    this.cloakPow.x = position.x - 0.5f;
                    this.cloakPow.width = 0.7f;
                } else {
                    this.cloakPow.x = position.x - 0.2f;
                    this.cloakPow.width = 0.7f;
                }
            }
            this.cloakPow.y = position.y + 0.3f;
            this.cloakPow.height = WOE_HEIGHT;

            // Writes the updated struct back; without this the list would keep the previous
            // rectangle.
            pows[0] = cloakPow;
            return pows;
        } else {
            return null;
        }
    }

    /// <summary>
    /// True only in phase 3, which begins when EndTransformer runs or when ChooseNextAttack2 raises
    /// the phase.
    /// </summary>
    public override bool CheckMonsterPowsAsHitbox() {
        return phase == 3;
    }

    /// <summary>
    /// Shared step for every state from FLYING_STRAIGHT on. It first counts down the summon-exit
    /// sprite timer, then calls the one Move* method for the current state; every state value from
    /// 5 to 22 has a branch.
    /// </summary>
    void CombatMovement(float deltaTimeRate) {
        if (TransitionOutOfSummonTimer > 0) {
            TransitionOutOfSummonTimer -= deltaTimeRate;
            if (TransitionOutOfSummonTimer < 0) {
                TransitionOutOfSummonTimer = 0;
            }
        }

        // Phase 1 and 2 behaviors
        if (behaviorState == BehaviorStates.FLYING_WAVE) {
            MoveFlyingWave(deltaTimeRate);
        } else if (behaviorState == BehaviorStates.FLYING_STRAIGHT) {
            MoveFlyingStraight(deltaTimeRate);
        } else if (behaviorState == BehaviorStates.PRE_SUMMONING_FIREBALL) {
            MovePreSummoningFireball(deltaTimeRate);
        } else if (behaviorState == BehaviorStates.SUMMONING_FIREBALL) {
            MoveSummoningFireball(deltaTimeRate);
        } else if (behaviorState == BehaviorStates.HIT_BY_FIREBALL) {
            MoveHitByFireball(deltaTimeRate);
        } else if (behaviorState == BehaviorStates.PRE_SUMMONING_PURPLE_BALLOONS) {
            MovePreSummoningPurpleBalloons(deltaTimeRate);
        } else if (behaviorState == BehaviorStates.SUMMONING_PURPLE_BALLOONS) {
            MoveSummoningPurpleBalloons(deltaTimeRate);
        } else if (behaviorState == BehaviorStates.PHASE2_AIMING_DART) {
            MovePhase2AimingDart(deltaTimeRate);
        } else if (behaviorState == BehaviorStates.PHASE2_THROWING_DART) {
            MovePhase2ThrowingDart(deltaTimeRate);
        } else if (behaviorState == BehaviorStates.HIT_BY_PURPLE_BALLOON) {
            MoveHitByPurpleBalloon(deltaTimeRate);
        } else if (behaviorState == BehaviorStates.SUMMONING_PURPLE_BALLOON_PATTERN) {
            MoveSummoningPurpleBalloonPattern(deltaTimeRate);

        // Phase 3 behaviors

        } else if (behaviorState == BehaviorStates.FLYING_WAVE2) {
            MoveFlyingWave2(deltaTimeRate);
        } else if (behaviorState == BehaviorStates.FLYING_STRAIGHT2) {
            MoveFlyingStraight2(deltaTimeRate);
        } else if (behaviorState == BehaviorStates.PRE_SUMMONING_PURPLE_BALLOONS2) {
            MovePreSummoningPurpleBalloons2(deltaTimeRate);
        } else if (behaviorState == BehaviorStates.SUMMONING_PURPLE_BALLOONS2) {
            MoveSummoningPurpleBalloons2(deltaTimeRate);
        } else if (behaviorState == BehaviorStates.PHASE2_AIMING_DART2) {
            MovePhase2AimingDart2(deltaTimeRate);
        } else if (behaviorState == BehaviorStates.PHASE2_THROWING_DART2) {
            MovePhase2ThrowingDart2(deltaTimeRate);
        }
    }

    /// <summary>
    /// Horizontal speed is 8, times 1.25 in phase 2 (10) or 1.32 in phase 3 (10.56), and times 1.5
    /// again in mean mode. Vertical speed is 5.2·sin(theta); theta starts at 180 and grows, so the
    /// first half-swing goes downward.
    /// </summary>
    void MoveFlyingWave(float deltaTimeRate) {
        if (facingRight) {
            velocity.x = 8;
        } else {
            velocity.x = -8;
        }

        if (phase == 2) {
            velocity.x *= 1.25f;
        }
        if (phase == 3) {
            velocity.x *= 1.32f;
        }
        if (level.gm.gameData.IsMeanMode()) {
            velocity.x *= 1.5f;
        }

        theta = theta + 4.2f * deltaTimeRate;
        if (theta > 360) {
            theta = 0;
        }
        velocity.y = 5.2f * (float)Math.Sin(theta * Math.PI / 180);

        // She leaves 2 units past the far edge, the same offset the Start* methods spawn her at,
        // so each pass crosses the whole room.
        if (facingRight && position.x > level.tiles.tileWidth * level.tiles.tileCols + 2) {
            ChooseNextAttack();
        }
        if (!facingRight && position.x < -2) {
            ChooseNextAttack();
        }
    }

    /// <summary>
    /// Flies along the line aimed at Chris when she spawned, with a sideways wobble of
    /// 5.2·sin(theta). The speed of 12 becomes 18 in phase 3, or 27 in phase 3 with mean mode. Mean
    /// mode also drops the wobble, so the pass is straight.
    /// </summary>
    void MoveFlyingWave2(float deltaTimeRate) {
        velocity = this.wave2Velocity;
        if (phase == 3) {
            velocity *= 1.5f;
        }
        if (level.gm.gameData.IsMeanMode()) {
            velocity *= 1.5f;
        }

        theta = theta + 4.2f * deltaTimeRate;
        if (theta > 360) {
            theta = 0;
        }
        float add = 5.2f * (float)Math.Sin(theta * Math.PI / 180);
        if (level.gm.gameData.IsMeanMode()) {
            add = 0;
        }

        // wave2Velocity rotated 90 degrees counterclockwise. Example: aim (12, 0) gives (0, 1), so
        // the wobble is vertical.
        Vector2 perpendicular = new Vector2(-wave2Velocity.y, wave2Velocity.x).normalized;
        velocity = velocity + perpendicular * add;

        if (facingRight && position.x > level.tiles.tileWidth * level.tiles.tileCols + 2) {
            ChooseNextAttack2();
        } else if (!facingRight && position.x < -2) {
            ChooseNextAttack2();
        } else if ((position.y > 2 && wave2Velocity.y > 0) || (position.y < -level.tiles.tileHeight * level.tiles.tileRows - 2 && wave2Velocity.y < 0)) {
            ChooseNextAttack2();
        }
    }

    /// <summary>
    /// Speed 10, with the same phase and mean-mode multipliers as the wave, and no vertical motion.
    /// </summary>
    void MoveFlyingStraight(float deltaTimeRate) {
        if (facingRight) {
            velocity.x = 10;
        } else {
            velocity.x = -10;
        }

        if (phase == 2) {
            velocity.x *= 1.25f;
        }
        if (phase == 3) {
            velocity.x *= 1.32f;
        }
        if (level.gm.gameData.IsMeanMode()) {
            velocity.x *= 1.5f;
        }
        velocity.y = 0;

        if (facingRight && position.x > level.tiles.tileWidth * level.tiles.tileCols + 2) {
            ChooseNextAttack();
        }
        if (!facingRight && position.x < -2) {
            ChooseNextAttack();
        }
    }

    /// <summary>
    /// Second-fight straight pass at speed 12, scaled by phase: 15 in phase 2 and 15.84 in phase 3.
    /// This method applies no mean-mode multiplier.
    /// </summary>
    void MoveFlyingStraight2(float deltaTimeRate) {
        if (facingRight) {
            velocity.x = 12;
        } else {
            velocity.x = -12;
        }

        if (phase == 2) {
            velocity.x *= 1.25f;
        }
        if (phase == 3) {
            velocity.x *= 1.32f;
        }
        velocity.y = 0;

        if (facingRight && position.x > level.tiles.tileWidth * level.tiles.tileCols + 2) {
            ChooseNextAttack2();
        }
        if (!facingRight && position.x < -2) {
            ChooseNextAttack2();
        }
    }

    /// <summary>
    /// She sinks, with velocity -3 from StartSummoningFireball, until she is below y -7, then stops
    /// there and summons. The fireball spawns on the candelabra on the side she faces and is set to
    /// chase Chris. Its sound plays through the candelabra's view, and the theremin plays through
    /// hers.
    /// </summary>
    void MovePreSummoningFireball(float deltaTimeRate) {
        if (position.y < -7) {
            position.y = -7;
            velocity = new Vector2(0, 0);
            behaviorState = BehaviorStates.SUMMONING_FIREBALL;

            MonsterModel candelabra;
            if (facingRight) {
                candelabra = level.monsterMap["CandelabraRight"];
            } else {
                candelabra = level.monsterMap["CandelabraLeft"];
            }

            fireball = new FireballModel(level, candelabra.position.x, candelabra.position.y);
            fireball.ChasingChris = true;

            SoundManager.PlaySound(level.gm.soundManager.fireballSound, candelabra.view.audioSource2, 0.6f, 0.7f, 0.95f, 1.05f, true, position);
            SoundManager.PlaySound(level.gm.soundManager.thereminSound, view.audioSource, 0.3f, 0.4f, 0.95f, 1.05f, true, position);

            level.AddMonster(fireball);
        }
    }

    /// <summary>
    /// Waits for the chasing fireball to touch her body or cloak zone. GetMonsterPows can't return
    /// null here because CanHurtChris is true in this state. A touch costs 15 hp, applied directly
    /// rather than through Damage, and stuns her. If the fireball leaves level.monsters first, she
    /// stops the theremin and flies straight.
    /// </summary>
    void MoveSummoningFireball(float deltaTimeRate) {
        AnimationFrame += deltaTimeRate;

        velocity = new Vector2(0, 0);

        if (fireball != null && level.monsters.Contains(fireball)) {
            if (fireball.GetHitbox().Overlaps(GetHitbox()) || fireball.GetHitbox().Overlaps(GetMonsterPows()[0])) {
                hp -= 15;
                PlayDamageSound();

                this.BlinkingInvulnerableTimer = 32;
                fireball.Explode();
                fireball = null;
                behaviorState = BehaviorStates.HIT_BY_FIREBALL;
                TransitionOutOfSummonTimer = 5;
            }
        } else {
            behaviorState = BehaviorStates.FLYING_STRAIGHT;
            TransitionOutOfSummonTimer = 5;
            view.audioSource.Stop();
        }
    }

    /// <summary>
    /// She stays still until the 32-step blink from the fireball hit has run out. In phase 1, the
    /// hit starts custom script 1 and moves her to phase 2. The state stays HIT_BY_FIREBALL, so
    /// unless something changes it, the next step takes the phase-2 branch and sends her flying
    /// straight.
    /// </summary>
    void MoveHitByFireball(float deltaTimeRate) {
        velocity = new Vector2(0, 0);

        if (BlinkingInvulnerableTimer == 0) {
            if (phase == 1) {
                level.StartCustomScript1();
                phase = 2;
            } else {
                behaviorState = BehaviorStates.FLYING_STRAIGHT;
            }
        }
    }

    /// <summary>
    /// Sinks at 4 until she is below y -6, then starts the theremin and sends the first of five
    /// balloons.
    /// </summary>
    void MovePreSummoningPurpleBalloons(float deltaTimeRate) {
        if (position.y < -6) {
            position.y = -6;
            velocity = new Vector2(0, 0);
            behaviorState = BehaviorStates.SUMMONING_PURPLE_BALLOONS;

            SoundManager.PlaySound(level.gm.soundManager.thereminSound, view.audioSource, 0.3f, 0.4f, 0.95f, 1.05f, true, position);

            PurpleBalloonsSent = 0;
            SendUpPurpleBalloon();
        }
    }

    /// <summary>
    /// Same pattern for the second fight: she stops at y -5 and sends the first of three volleys.
    /// </summary>
    void MovePreSummoningPurpleBalloons2(float deltaTimeRate) {
        if (position.y < -5) {
            position.y = -5;
            velocity = new Vector2(0, 0);
            behaviorState = BehaviorStates.SUMMONING_PURPLE_BALLOONS2;

            SoundManager.PlaySound(level.gm.soundManager.thereminSound, view.audioSource, 0.3f, 0.4f, 0.95f, 1.05f, true, position);

            PurpleBalloonsSent = 0;
            SendPurpleBalloons2();
        }
    }

    /// <summary>
    /// Sends one purple balloon from under Chris's current x at y -12, rising at 1.4. Each call
    /// restarts the 25-step gap before the next one. popAllBalloonsUponPopping is on except in mean
    /// mode.
    /// </summary>
    void SendUpPurpleBalloon() {
        PurpleBalloonTimer = 25;
        var balloon = new NormalBalloonModel(level, level.chris.position.x, -12, NormalBalloonModel.NormalBalloonTypes.Purple);
        balloon.velocity = new Vector2(0, 1.4f);
        balloon.MovementTimer = 10;
        balloon.forceInflateTimer = 240;
        balloon.popAllBalloonsUponPopping = !level.gm.gameData.IsMeanMode();
        level.AddMonster(balloon);
        PurpleBalloonsSent++;
    }

    /// <summary>
    /// Sends a row of balloons through the room's centre from a random direction. They start 9
    /// units behind the centre along the angle, 3 units apart across it, and move at 7 along it.
    /// Example: angle 0 places them at centre.x - 9 with y offsets -4.5, -1.5, 1.5 and 4.5 from the
    /// centre, all moving right.
    /// </summary>
    void SendPurpleBalloons2() {
        PurpleBalloonTimer = 150;

        float angle = UnityEngine.Random.Range(0, Mathf.PI * 2);

        // dir is an int from 0 to 4, and the slot equal to it is skipped. Values 0 to 3 leave one
        // gap among three balloons; 4 sends all four.
        int dir = UnityEngine.Random.Range(0, 5);
        for (int i = 0; i < 4; i++) {
            if (i == dir) {
                continue;
            }

            float offset = 0;
            if (i == 0) {
                offset = -4.5f;
            } else if (i == 1) {
                offset = -1.5f;
            } else if (i == 2) {
                offset = 1.5f;
            } else {
                offset = 4.5f;
            }

            // Centre of the tile grid. Its y is negative because the rows extend downward from 0.
            Vector2 center = new Vector2(level.tiles.tileWidth * level.tiles.tileCols / 2, -level.tiles.tileHeight * level.tiles.tileRows / 2);
            Vector2 offsetMain = center - new Vector2((float)Math.Cos(angle) * 9, (float)Math.Sin(angle) * 9);
            offsetMain = offsetMain + new Vector2((float)Math.Cos(angle + Mathf.PI / 2) * offset, (float)Math.Sin(angle + Mathf.PI / 2) * offset);
            var balloon = new NormalBalloonModel(level, offsetMain.x, offsetMain.y, NormalBalloonModel.NormalBalloonTypes.Purple);
            balloon.velocity = new Vector2((float)Math.Cos(angle) * 7, (float)Math.Sin(angle) * 7);
            balloon.MovementTimer = 0;
            balloon.forceInflateTimer = 240;
            balloon.popAllBalloonsUponPopping = !level.gm.gameData.IsMeanMode();
            balloon.Activate();
            level.AddMonster(balloon);
        }

        PurpleBalloonsSent++;
    }

    /// <summary>
    /// Counts down the 25-step gaps and sends balloons 2 to 5 here. After the fifth she waits a
    /// longer 220 steps. When that runs out she flies straight and, outside mean mode, removes the
    /// remaining normal balloons.
    /// </summary>
    void MoveSummoningPurpleBalloons(float deltaTimeRate) {
        AnimationFrame += deltaTimeRate;

        velocity = new Vector2(0, 0);

        PurpleBalloonTimer -= deltaTimeRate;
        if (PurpleBalloonTimer <= 0) {
            if (PurpleBalloonsSent >= 5) {
                behaviorState = BehaviorStates.FLYING_STRAIGHT;
                if (!level.gm.gameData.IsMeanMode()) {
                    for (int i = 0; i < level.monsters.Count; i++) {
                        if (level.monsters[i].type == "normal_balloon") {
                            level.RemoveMonster(level.monsters[i]);
                        }
                    }
                }
            } else {
                SendUpPurpleBalloon();
                this.TransitionOutOfSummonTimer = 5;
                if (PurpleBalloonsSent == 5) {
                    PurpleBalloonTimer = 220;
                }
            }
        }

        // Once Chris's ForceInflateTimer is positive she breaks off to aim darts at him. This
        // check comes after the timer logic, so it overrides a switch to flying made in the same
        // step. Otherwise she checks whether a balloon is touching her.
        if (level.chris.ForceInflateTimer > 0) {
            behaviorState = BehaviorStates.PHASE2_AIMING_DART;
            this.TransitionOutOfSummonTimer = 5;
            view.audioSource.Stop();
        } else {
            CheckForHitByPurpleBalloon();
        }
    }

    /// <summary>
    /// Three volleys 150 steps apart, the first sent on arrival, then FLYING_STRAIGHT2 with the
    /// same balloon clean-up. Unlike the first fight, this state never checks for a balloon
    /// touching her.
    /// </summary>
    void MoveSummoningPurpleBalloons2(float deltaTimeRate) {
        AnimationFrame += deltaTimeRate;

        velocity = new Vector2(0, 0);

        PurpleBalloonTimer -= deltaTimeRate;
        if (PurpleBalloonTimer <= 0) {
            if (PurpleBalloonsSent < 3) {
                SendPurpleBalloons2();
                PurpleBalloonTimer = 150;
            } else {
                behaviorState = BehaviorStates.FLYING_STRAIGHT2;
                if (!level.gm.gameData.IsMeanMode()) {
                    for (int i = 0; i < level.monsters.Count; i++) {
                        if (level.monsters[i].type == "normal_balloon") {
                            level.RemoveMonster(level.monsters[i]);
                        }
                    }
                }
            }
        }

        if (level.chris.ForceInflateTimer > 0) {
            behaviorState = BehaviorStates.PHASE2_AIMING_DART2;
            this.TransitionOutOfSummonTimer = 5;
            view.audioSource.Stop();
        }
    }

    /// <summary>
    /// Each unpopped normal balloon that touches her body or cloak zone costs her 15 hp directly
    /// and is popped. The hit starts the 32-step blink, the stun state and a 'Woe' transformation
    /// that ends in EndTransformer. Once the state is HIT_BY_PURPLE_BALLOON, GetMonsterPows returns
    /// null, so later balloons in the same pass count only through the body hitbox.
    /// </summary>
    void CheckForHitByPurpleBalloon() {
        for (int i = 0; i < level.monsters.Count; i++) {
            MonsterModel monster = level.monsters[i];
            if (monster.type == "normal_balloon") {
                List<Rect> woePows = GetMonsterPows();

                if (!monster.GetHitbox().Overlaps(GetHitbox())) {
                    if (woePows == null) {
                        continue;
                    }
                    if (!monster.GetHitbox().Overlaps(woePows[0])) {
                        continue;
                    }
                }

                // The cast assumes every monster typed 'normal_balloon' is a NormalBalloonModel.
                if (!((NormalBalloonModel)monster).popped) {
                    hp -= 15;
                    PlayDamageSound();

                    ((NormalBalloonModel)monster).Pop();
                    this.BlinkingInvulnerableTimer = 32;
                    behaviorState = BehaviorStates.HIT_BY_PURPLE_BALLOON;

                    transformer = new StartTransformationModel(new EndTransformer(this));
                    transformer.target = "Woe";
                    transformer.start(level);
                }
            }
        }
    }

    /// <summary>
    /// Climbs at 4 until she is at least 3 above Chris. Horizontally she heads for a point 1 unit
    /// from him on the side she faces him from (Chris.x + 1 when facing left, Chris.x - 1 when
    /// facing right), with a 0.3 dead zone. A throw needs alignment, that height and an expired
    /// wait. When Chris's ForceInflateTimer is no longer positive she flies straight from where she
    /// is.
    /// </summary>
    void MovePhase2AimingDart(float deltaTimeRate) {
        if (position.y < level.chris.position.y + 3) {
            velocity.y = 4;
        } else {
            velocity.y = 0;
        }

        if (WaitToThrowTimer > 0) {
            WaitToThrowTimer -= deltaTimeRate;
        }

        float testedXPos = level.chris.position.x + 1;
        if (facingRight) {
            testedXPos = level.chris.position.x - 1;
        }

        if (testedXPos < position.x - 0.3f) {
            velocity.x = -4;
        } else if (testedXPos > position.x + 0.3f) {
            velocity.x = 4;
        } else {
            velocity.x = 0;

            if (WaitToThrowTimer <= 0 && (position.y >= level.chris.position.y+3)) {
                behaviorState = BehaviorStates.PHASE2_THROWING_DART;
                ThrowingDartTimer = 50;
                ThrownDart = false;
            }
        }

        if (level.chris.ForceInflateTimer <= 0) {
            behaviorState = BehaviorStates.FLYING_STRAIGHT;
        }
    }

    /// <summary>
    /// Like the phase-2 aim, but she holds a band 2 to 4 above Chris instead of only climbing. A
    /// throw still needs at least 3 above him, the upper half of the band, and when the aim ends
    /// she returns to FLYING_STRAIGHT2.
    /// </summary>
    void MovePhase2AimingDart2(float deltaTimeRate) {
        if (position.y < level.chris.position.y + 2) {
            velocity.y = 4;
        } else  if (position.y > level.chris.position.y + 4) {
            velocity.y = -4;
        } else {
            velocity.y = 0;
        }

        if (WaitToThrowTimer > 0) {
            WaitToThrowTimer -= deltaTimeRate;
        }

        float testedXPos = level.chris.position.x + 1;
        if (facingRight) {
            testedXPos = level.chris.position.x - 1;
        }

        if (testedXPos < position.x - 0.3f) {
            velocity.x = -4;
        } else if (testedXPos > position.x + 0.3f) {
            velocity.x = 4;
        } else {
            velocity.x = 0;

            if (WaitToThrowTimer <= 0 && (position.y >= level.chris.position.y + 3)) {
                behaviorState = BehaviorStates.PHASE2_THROWING_DART2;
                ThrowingDartTimer = 50;
                ThrownDart = false;
            }
        }

        if (level.chris.ForceInflateTimer <= 0) {
            behaviorState = BehaviorStates.FLYING_STRAIGHT2;
        }
    }

    /// <summary>
    /// A 50-step throw that releases at 33, after 17 steps. The dart flies faster than the opening
    /// one and follows her facing: (-1, -10) facing left, (1, -10) facing right. When the throw
    /// ends she aims again after a 40-step wait, or 20 in mean mode.
    /// </summary>
    void MovePhase2ThrowingDart(float deltaTimeRate) {
        velocity = new Vector2(0, 0);

        ThrowingDartTimer -= deltaTimeRate;
        if (!ThrownDart && ThrowingDartTimer <= 33) {
            ThrownDart = true;

            Vector2 point = Util.ConvertBitmapPointToWorldPoint(this.view.spriteRenderer, new Vector2(23, 285));
            DartModel dart = new DartModel(level, point.x, point.y);
            dart.velocity = new Vector2(-1, -10);
            if (facingRight) {
                dart.velocity.x *= -1;
            }
            level.AddMonster(dart);
        }

        if (ThrowingDartTimer <= 0) {
            behaviorState = BehaviorStates.PHASE2_AIMING_DART;
            WaitToThrowTimer = 40;
            if (level.gm.gameData.IsMeanMode()) {
                WaitToThrowTimer = 20;
            }
            ThrownDart = false;
        }
    }

    /// <summary>
    /// The same throw for the second fight, but the wait afterwards is always 40 steps.
    /// </summary>
    void MovePhase2ThrowingDart2(float deltaTimeRate) {
        velocity = new Vector2(0, 0);

        ThrowingDartTimer -= deltaTimeRate;
        if (!ThrownDart && ThrowingDartTimer <= 33) {
            ThrownDart = true;

            Vector2 point = Util.ConvertBitmapPointToWorldPoint(this.view.spriteRenderer, new Vector2(23, 285));
            DartModel dart = new DartModel(level, point.x, point.y);
            dart.velocity = new Vector2(-1, -10);
            if (facingRight) {
                dart.velocity.x *= -1;
            }
            level.AddMonster(dart);
        }

        if (ThrowingDartTimer <= 0) {
            behaviorState = BehaviorStates.PHASE2_AIMING_DART2;
            WaitToThrowTimer = 40;
            ThrownDart = false;
        }
    }

    /// <summary>
    /// She is stunned in place while transformer.onFrame is stepped, until EndTransformer clears
    /// it. After that phase is 3 and WaitToThrowTimer holds 60, so she waits 60 steps, then flies
    /// straight at the phase-3 speed of 13.2 (19.8 in mean mode).
    /// </summary>
    void MoveHitByPurpleBalloon(float deltaTimeRate) {
        velocity = new Vector2(0, 0);
        if (transformer != null) {
            transformer.onFrame(level);
        }

        if (phase == 3) {
            WaitToThrowTimer -= deltaTimeRate;
            if (WaitToThrowTimer <= 0) {
                behaviorState = BehaviorStates.FLYING_STRAIGHT;
            }
        }
    }

    /// <summary>
    /// She enters just past an edge, so she drifts back in at 2 until she is 2 inside it. The
    /// pattern lasts the 240 steps set by the summon, unless Chris's ForceInflateTimer turns
    /// positive first, which sends her to the phase-2 dart aim.
    /// </summary>
    void MoveSummoningPurpleBalloonPattern(float deltaTimeRate) {
        velocity = new Vector2(0, 0);

        if (facingRight && position.x < 2) {
            velocity.x = 2;
        } else if (!facingRight && position.x > level.tiles.tileWidth * level.tiles.tileCols - 2) {
            velocity.x = -2;
        }

        PurpleBalloonTimer -= deltaTimeRate;
        if (level.chris.ForceInflateTimer > 0) {
            behaviorState = BehaviorStates.PHASE2_AIMING_DART;
        } else if (this.PurpleBalloonTimer <= 0) {
            PurpleBalloonTimer = 0;
            behaviorState = BehaviorStates.FLYING_STRAIGHT;
        }
    }

    /// <summary>
    /// Picks the next first-fight pass after each exit. In phase 1, passes 1 to 3 are a coin flip
    /// between straight and wave, and the 4th resets the count and summons the fireball. Phase 2
    /// summons the purple balloons on the 3rd pass, and phase 3 starts the balloon pattern on the
    /// 4th.
    /// </summary>
    void ChooseNextAttack() {
        attackCount++;

        if (phase == 1) {
            if (attackCount < 4) {
                if (UnityEngine.Random.Range(0f, 1f) < 0.5) {
                    StartFlyingStraight();
                } else {
                    StartFlyingWave();
                }
            } else {
                attackCount = 0;
                StartSummoningFireball();
            }
        } else if (phase == 2) {
            if (attackCount < 3) {
                if (UnityEngine.Random.Range(0f, 1f) < 0.5) {
                    StartFlyingStraight();
                } else {
                    StartFlyingWave();
                }
            } else {
                attackCount = 0;
                StartSummoningPurpleBalloons();
            }
        } else if (phase == 3) {
            if (attackCount < 4) {
                if (UnityEngine.Random.Range(0f, 1f) < 0.5) {
                    StartFlyingStraight();
                } else {
                    StartFlyingWave();
                }
            } else {
                attackCount = 0;
                StartSummmoningPurpleBalloonPattern();
            }
        }
    }

    /// <summary>
    /// Picks the second-fight pass by health. Phase 1 waves until hp drops below 70% of maxHp,
    /// phase 2 sends balloon volleys until hp is below 33%, and phase 3 only waves. Crossing a
    /// threshold calls the method again to pick from the new phase. Example: with maxHp 45 the
    /// switches happen below 31.5 and 14.85.
    /// </summary>
    void ChooseNextAttack2() {
        attackCount++;

        if (phase == 1) {
            if (hp < maxHp * 0.7f) {
                phase = 2;
                ChooseNextAttack2();
            } else {
                StartFlyingWave2();
            }
        } else if (phase == 2) {
            if (hp < maxHp * 0.33f) {
                phase = 3;
                ChooseNextAttack2();
            } else {
                StartSummoningPurpleBalloons2();
            }
        } else if (phase == 3) {
            StartFlyingWave2();
        }
    }

    /// <summary>
    /// Each pass reverses her facing and respawns her 2 beyond the edge opposite the one she will
    /// exit, at Chris's current height.
    /// </summary>
    void StartFlyingStraight() {
        behaviorState = BehaviorStates.FLYING_STRAIGHT;
        this.facingRight = !this.facingRight;
        if (this.facingRight) {
            SetX(-2);
        } else {
            SetX(level.tiles.tileWidth * level.tiles.tileCols + 2);
        }
        SetY(level.chris.position.y);
    }

    /// <summary>
    /// Like the straight pass, but 1.5 above Chris, with theta reset to 180 so the swing starts
    /// downward toward him.
    /// </summary>
    void StartFlyingWave() {
        behaviorState = BehaviorStates.FLYING_WAVE;
        this.facingRight = !this.facingRight;
        theta = 180;
        if (this.facingRight) {
            SetX(-2);
        } else {
            SetX(level.tiles.tileWidth * level.tiles.tileCols + 2);
        }
        SetY(level.chris.position.y + 1.5f);
    }

    /// <summary>
    /// Spawns 4 beyond a side edge at a random height between 2 above the top and 2 below the
    /// bottom row, then aims a velocity of length 12 at Chris's current position.
    /// </summary>
    void StartFlyingWave2() {
        behaviorState = BehaviorStates.FLYING_WAVE2;
        this.facingRight = !this.facingRight;
        theta = 180;
        if (this.facingRight) {
            SetX(-4);
        } else {
            SetX(level.tiles.tileWidth * level.tiles.tileCols + 4);
        }
        SetY(UnityEngine.Random.Range(2f, -level.tiles.tileHeight * level.tiles.tileRows - 2));

        wave2Velocity = ((Vector2)level.chris.position - (Vector2)position).normalized * 12;
        wave2Angle = UnityEngine.Vector2.Angle(wave2Velocity, new Vector2(1, 0)) * Mathf.PI/180;
    }

    /// <summary>
    /// Places her at y 0.2 on the half of the room away from Chris, facing him. Example: Chris in
    /// the right half puts her at x 5.5 facing right, so the fireball comes from CandelabraRight.
    /// </summary>
    void StartSummoningFireball() {
        behaviorState = BehaviorStates.PRE_SUMMONING_FIREBALL;

        float midPos = level.tiles.tileCols * level.tiles.tileWidth / 2;

        SetY(0.2f);
        if (level.chris.position.x > midPos) {
            SetX(5.5f);
            this.facingRight = true;
        } else {
            SetX(level.tiles.tileWidth * level.tiles.tileCols - 5.5f);
            this.facingRight = false;
        }

        velocity = new Vector2(0, -3);

        AnimationFrame = 0;
    }

    /// <summary>
    /// Same placement as the fireball summon, but 3.5 from the edge and sinking at 4.
    /// </summary>
    void StartSummoningPurpleBalloons() {
        behaviorState = BehaviorStates.PRE_SUMMONING_PURPLE_BALLOONS;

        float midPos = level.tiles.tileCols * level.tiles.tileWidth / 2;

        SetY(0.2f);
        if (level.chris.position.x > midPos) {
            SetX(3.5f);
            this.facingRight = true;
        } else {
            SetX(level.tiles.tileWidth * level.tiles.tileCols - 3.5f);
            this.facingRight = false;
        }

        velocity = new Vector2(0, -4);

        AnimationFrame = 0;
    }

    /// <summary>
    /// Same placement and descent as the first-fight balloon summon, leading into the second-fight
    /// volleys.
    /// </summary>
    void StartSummoningPurpleBalloons2() {
        behaviorState = BehaviorStates.PRE_SUMMONING_PURPLE_BALLOONS2;

        float midPos = level.tiles.tileCols * level.tiles.tileWidth / 2;

        SetY(0.2f);
        if (level.chris.position.x > midPos) {
            SetX(3.5f);
            this.facingRight = true;
        } else {
            SetX(level.tiles.tileWidth * level.tiles.tileCols - 3.5f);
            this.facingRight = false;
        }

        velocity = new Vector2(0, -4);

        AnimationFrame = 0;
    }

    /// <summary>
    /// Balloons enter from the edge she just left. If she left past the right edge (x &gt; 0) they
    /// start at the room width + 2 moving left, otherwise at -2 moving right, at speed 4 (6 in mean
    /// mode). Her facing flips so she turns back into the room. Rows sit at y -4, -6, -8 and -10,
    /// and blanketIndex, always 0 to 3, leaves exactly one row empty, so three balloons fly.
    /// </summary>
    void StartSummmoningPurpleBalloonPattern() {
        behaviorState = BehaviorStates.SUMMONING_PURPLE_BALLOON_PATTERN;
        velocity = new Vector2(0, 0);

        this.facingRight = !this.facingRight;

        float balloonX = -2;
        float balloonVelocity = 4;
        if (position.x > 0) {
            balloonX = level.tiles.tileWidth * level.tiles.tileCols + 2;
        }
        if (position.x > 0) {
            balloonVelocity = -4;
        }
        if (level.gm.gameData.IsMeanMode()) {
            balloonVelocity *= 1.5f;
        }

        int blanketIndex = UnityEngine.Random.Range(0, 4);
        float balloonY = -4;
        for (int i = 0; i <= 3; i++) {
            if (i != blanketIndex) {
                var balloon = new NormalBalloonModel(level, balloonX, balloonY, NormalBalloonModel.NormalBalloonTypes.Purple);
                level.AddMonster(balloon);
                balloon.Activate();
                balloon.velocity = new Vector2(balloonVelocity, 0);
                balloon.forceInflateTimer = 240;
                balloon.popAllBalloonsUponPopping = !level.gm.gameData.IsMeanMode();

                // Set inside the loop, but always to the same 240.
                PurpleBalloonTimer = 240;
            }
            balloonY -= 2;
        }
    }

    /// <summary>
    /// Hits in the second-fight states count as level 2; all others count as 1.
    /// </summary>
    public override float GetDamageToChrisLevel() {
        if (behaviorState == BehaviorStates.FLYING_STRAIGHT2 || behaviorState == BehaviorStates.FLYING_WAVE2 ||
                behaviorState == BehaviorStates.SUMMONING_PURPLE_BALLOONS2 || behaviorState == BehaviorStates.PRE_SUMMONING_PURPLE_BALLOONS2 ||
                behaviorState == BehaviorStates.PHASE2_AIMING_DART2 || behaviorState == BehaviorStates.PHASE2_THROWING_DART2) {
            return 2;
        }
        return 1;
    }

    public override bool CanBounce() {
        return corporeal;
    }

    /// <summary>
    /// Draw rebuilds it. Because it is nested, it can read the model's private state directly.
    /// </summary>
    class WoeView : MonsterView {
        WoeModel woeModel;
        float frame;

        public WoeView(WoeModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY) {
            this.woeModel = monsterModel;
        }

        public override void Update() {
            float deltaTimeRate = Time.deltaTime / Time.fixedDeltaTime;
            
            monsterPrefab.transform.position = monsterModel.GetInterpolatedUpdatePosition();

            // When corporeal she is fully opaque with a black tint. Otherwise she is half
            // transparent with a teal tint, except during the balloon stun, when the last tint set
            // is kept.
            if (woeModel.corporeal) {
                Color color = spriteRenderer.color;
                color.a = 1;
                spriteRenderer.color = color;

                this.forceTint = Color.black;
            } else {
                spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, 0.5f);
                
                if (woeModel.behaviorState != BehaviorStates.HIT_BY_PURPLE_BALLOON) {
                    this.forceTint = new Color(0, 0.5f, 0.5f);
                }
            }

            // The sprite is drawn unflipped when she faces left and flipped when she faces right.
            if (woeModel.facingRight) {
                spriteRenderer.flipX = true;
            } else {
                spriteRenderer.flipX = false;
            }

            // Idle loop for the flying, stunned and pre-summon states. The exit sprites come
            // first: 17 after the dart pass, then 24 after a summon. Otherwise frame cycles
            // through sprites 0 to 6, 7 steps each, over 49 steps.
            if (woeModel.behaviorState == BehaviorStates.IDLE || woeModel.behaviorState == BehaviorStates.FINISHED_WITH_DARTS || woeModel.behaviorState == BehaviorStates.FLYING_STRAIGHT ||
                    woeModel.behaviorState == BehaviorStates.FLYING_WAVE || woeModel.behaviorState == BehaviorStates.HIT_BY_FIREBALL || woeModel.behaviorState == BehaviorStates.HIT_BY_PURPLE_BALLOON || 
                    woeModel.behaviorState == BehaviorStates.PRE_SUMMONING_FIREBALL || woeModel.behaviorState == BehaviorStates.PRE_SUMMONING_PURPLE_BALLOONS ||
                    woeModel.behaviorState == BehaviorStates.SUMMONING_PURPLE_BALLOON_PATTERN || woeModel.behaviorState == BehaviorStates.FLYING_WAVE2 ||
                    woeModel.behaviorState == BehaviorStates.PRE_SUMMONING_PURPLE_BALLOONS2 || woeModel.behaviorState == BehaviorStates.FLYING_STRAIGHT2) {
                if (woeModel.TransitionOutOfDartThrowTimer > 0) {
                    this.spriteRenderer.sprite = monsterModel.level.gm.spriteManager.woe[17];
                } else if (woeModel.TransitionOutOfSummonTimer > 0) {
                    this.spriteRenderer.sprite = monsterModel.level.gm.spriteManager.woe[24];
                } else {
                    frame += deltaTimeRate;
                    if (frame > 49) {
                        frame -= 49;
                    }
                    if (frame < 7) {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.woe[0];
                    } else if (frame < 14) {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.woe[1];
                    } else if (frame < 21) {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.woe[2];
                    } else if (frame < 28) {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.woe[3];
                    } else if (frame < 35) {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.woe[4];
                    } else if (frame < 42) {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.woe[5];
                    } else {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.woe[6];
                    }
                }
            } else if (woeModel.behaviorState == BehaviorStates.AIMING_DART || woeModel.behaviorState == BehaviorStates.PHASE2_AIMING_DART || woeModel.behaviorState == BehaviorStates.PHASE2_AIMING_DART2) {
                // Aiming loop of 27 steps: sprite 8 for 12 steps, then 9, 7 and 9 for 5 each.
                // frame is shared with the idle loop and isn't reset when switching between them.
                frame += deltaTimeRate;
                if (frame > 27) {
                    frame -= 27;
                }
                if (frame < 12) {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.woe[8];
                } else if (frame < 17) {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.woe[9];
                } else if (frame < 22) {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.woe[7];
                } else {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.woe[9];
                }
            } else if (woeModel.behaviorState == BehaviorStates.THROWING_DART) {
                // Keyed to ThrowingDartTimer, so sprite 12 appears at 43, the step the dart is
                // released.
                if (woeModel.ThrowingDartTimer > 45) {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.woe[10];
                } else if (woeModel.ThrowingDartTimer > 43) {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.woe[11];
                } else if (woeModel.ThrowingDartTimer > 40) {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.woe[12];
                } else if (woeModel.ThrowingDartTimer > 16) {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.woe[13];
                } else if (woeModel.ThrowingDartTimer > 8) {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.woe[15];
                } else {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.woe[16];
                }
            } else if (woeModel.behaviorState == BehaviorStates.PHASE2_THROWING_DART || woeModel.behaviorState == BehaviorStates.PHASE2_THROWING_DART2) {
                // The same sequence, shifted to the phase-2 release at 33.
                if (woeModel.ThrowingDartTimer > 35) {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.woe[10];
                } else if (woeModel.ThrowingDartTimer > 33) {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.woe[11];
                } else if (woeModel.ThrowingDartTimer > 30) {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.woe[12];
                } else if (woeModel.ThrowingDartTimer > 16) {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.woe[13];
                } else if (woeModel.ThrowingDartTimer > 8) {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.woe[15];
                } else {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.woe[16];
                }
            } else if (woeModel.behaviorState == BehaviorStates.SUMMONING_FIREBALL || woeModel.behaviorState == BehaviorStates.SUMMONING_PURPLE_BALLOONS || woeModel.behaviorState == BehaviorStates.SUMMONING_PURPLE_BALLOONS2) {
                // A 15-step opening through sprites 18 to 20, then 21 to 23 repeating every 15
                // steps. Each Start* summon resets AnimationFrame to 0, so the opening replays.
                if (woeModel.AnimationFrame < 5) {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.woe[18];
                } else if (woeModel.AnimationFrame < 10) {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.woe[19];
                } else if (woeModel.AnimationFrame < 15) {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.woe[20];
                } else if (woeModel.AnimationFrame % 15 < 5) {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.woe[21];
                } else if (woeModel.AnimationFrame % 15 < 10) {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.woe[22];
                } else {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.woe[23];
                }
            } else if (woeModel.behaviorState == BehaviorStates.POSING) {
                // Sprite 25 for 5 steps, then 26 to 29 repeating every 20 steps.
                if (woeModel.AnimationFrame < 5) {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.woe[25];
                } else if (woeModel.AnimationFrame % 20 < 5) {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.woe[26];
                } else if (woeModel.AnimationFrame % 20 < 10) {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.woe[27];
                } else if (woeModel.AnimationFrame % 20 < 15) {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.woe[28];
                } else {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.woe[29];
                }
            }


            // Blinks by the parity of the timer's whole part. Example: 31.6 gives 31, odd, so she
            // is hidden; 30.2 gives 30, even, so she is shown.
            if (woeModel.BlinkingInvulnerableTimer > 0) {
                if ((int)(woeModel.BlinkingInvulnerableTimer) % 2 == 0) {
                    this.spriteRenderer.enabled = true;
                } else {
                    this.spriteRenderer.enabled = false;
                }
            } else {
                this.spriteRenderer.enabled = true;
            }

            UpdateShadingAndLighting(null, null, false, !woeModel.corporeal, 1);
        }
    }
}
