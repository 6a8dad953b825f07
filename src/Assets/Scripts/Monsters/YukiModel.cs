/*
 * Runs one boss monster as a state machine: `behaviorState` picks what each fixed step does, and
 * `AnimationFrame` times most states. Scripted, out-of-fight states are entered through
 * `PlayAnimation` and run in `Move`. The fight states run in `UpdateCombatMovement`, and
 * `ChooseNextMove` picks the next attack from two countdowns, a random roll and where
 * `level.chris` stands. `Damage` and `IsImmuneToHits` walk the same checks, so a hit counts as
 * blocked, ignored or damaging in both the same way. The nested view reads the model's private
 * fields every frame to choose sprites. Sounds and afterimages go through `view`, so `Draw` must
 * have made the view before `Move` runs.
 */
using System;
using UnityEngine;

public class YukiModel : MonsterModel
{
    /// <summary>
    /// Same size as the 1 by 1.8 box that `GetHitbox` builds from literal values outside the flip
    /// states.
    /// </summary>
    public const float YUKI_WIDTH = 1f;

    public const float YUKI_HEIGHT = 1.8f;

    /// <summary>
    /// The view mirrors the sprite when this is true. Most combat states turn it toward
    /// `level.chris` each step, and during a flip it sets which way the corner index runs.
    /// </summary>
    public bool facingRight;

    /// <summary>
    /// The one state that `Move`, `UpdateCombatMovement`, `Damage`, `IsImmuneToHits` and the view
    /// all branch on. The enum's first member, `NONCOMBAT_IDLE`, is the default, so a new instance
    /// starts out of combat.
    /// </summary>
    private YukiModel.BehaviorStates behaviorState;

    /// <summary>
    /// Wind-up countdown in fixed-step units. In `NONCOMBAT_IDLE` it delays a scripted jump. In
    /// `NONCOMBAT_DASHING` it delays the dash. The view also reads it to choose the wind-up
    /// sprites.
    /// </summary>
    private float PreJumpingTimer;

    /// <summary>
    /// Set to 8 when she lands falling faster than 4 units per step, then counted down so the view
    /// can hold a landing sprite. It only counts down in `NONCOMBAT_IDLE`, `IDLE` and `RECOVERING`.
    /// </summary>
    private float JustLandedTimer;

    /// <summary>
    /// Despite the name, this is the vertical speed copied into `velocity.y` each step, lowered by
    /// gravity and kept at -14 or above.
    /// </summary>
    private float yAccel;

    /// <summary>
    /// Picks the scripted jump profile: a short hop drifting left when true, a tall straight jump
    /// when false.
    /// </summary>
    private bool JumpLeft;

    /// <summary>
    /// Per-state clock in fixed-step units, set back to 0 on almost every state change. The model
    /// uses it for timing and the view uses it to pick frames.
    /// </summary>
    private float AnimationFrame;

    /// <summary>
    /// Set when `IDLE`, `RECOVERING` or `BLOCKING` has run long enough. `Move` reads it at the
    /// start of the next step and calls `ChooseNextMove`.
    /// </summary>
    private bool ChooseMoveNextTurn;

    /// <summary>
    /// Allows one star per throw cycle. It is cleared each time the cycle rewinds at frame 22.
    /// </summary>
    private bool FiredStar;

    /// <summary>
    /// Flipped at the end of each throw cycle. Only the view reads it, to switch between two throw
    /// sprite sets. The star's direction comes from `facingRight`.
    /// </summary>
    private bool ThrowingRight = true;

    /// <summary>
    /// Counts down chosen moves until the `INJURED` state. `ChooseNextMove` lowers it by 1. A fresh
    /// block and a reflected hit each raise it by 1, and a flip sets it to 2.
    /// </summary>
    private int MovesTilInjured = 3;

    /// <summary>
    /// Stars fired during the current `THROWING` state. Reaching 5 returns her to `IDLE`.
    /// </summary>
    private int StarsThrown;

    /// <summary>
    /// Once a reflected projectile has hurt her, this makes later reflected hits go through the
    /// normal block test. Starting a new throw clears it.
    /// </summary>
    private bool BlockingOwn;

    /// <summary>
    /// Throws chosen in a row. Below 2 a throw may still be chosen; every other kind of choice sets
    /// it back to 0.
    /// </summary>
    private int TimesStarsThrown;

    /// <summary>
    /// Set by the first reflected hit, and nothing here clears it. In mean mode it stops new throws
    /// while `level.chris.Blocking` is true.
    /// </summary>
    private bool ScaredOfReflection;

    /// <summary>
    /// Flip corners reached so far. The fifth arrival ends the flip. The view shows a separate
    /// opening sprite while this is 0.
    /// </summary>
    private int FlipPhase;

    /// <summary>
    /// Starts at the default 0, so the first choice made while hp is under half can already start a
    /// flip. After a flip is chosen it is set to 4 and drops by 1 per choice.
    /// </summary>
    private int MovesTilFlip;

    /// <summary>
    /// Index of the corner the current flip path is heading to.
    /// </summary>
    private int CurFlipPoint;

    /// <summary>
    /// Four fixed world positions at the corners of a rectangle, x 2.5 and 13.6 by y -2.5 and -9.5.
    /// In index order the path runs around its edges.
    /// </summary>
    private Vector2[] FlipPoints1 = new Vector2[]
    {
            new Vector2(2.5f, -2.5f),
            new Vector2(2.5f, -9.5f),
            new Vector2(13.6f, -9.5f),
            new Vector2(13.6f, -2.5f)
    };

    /// <summary>
    /// The same four corners in an order that alternates a diagonal with a horizontal leg, tracing
    /// a bow-tie.
    /// </summary>
    private Vector2[] FlipPoints2 = new Vector2[]
    {
            new Vector2(2.5f, -2.5f),
            new Vector2(13.6f, -9.5f),
            new Vector2(2.5f, -9.5f),
            new Vector2(13.6f, -2.5f)
    };

    /// <summary>
    /// Set only by the "Watch Chris" command and cleared by every `PlayAnimation` call. While set,
    /// she turns toward `level.chris` each step in `NONCOMBAT_IDLE`.
    /// </summary>
    private bool watchingChris;

    /// <summary>
    /// Set by the "Weak" command. On reaching zero hp she then runs the custom script and enters
    /// `DEFEATED` instead of starting the victory script.
    /// </summary>
    private bool weakMode;

    /// <summary>
    /// Starts with 45 hp, or 80 in mean mode. `behaviorState` starts at its default
    /// `NONCOMBAT_IDLE`, so she ignores hits until a script sends "Fight".
    /// </summary>
    public YukiModel(LevelModel level, float startX, float startY) : base(level, startX, startY)
    {
        this.dead = false;
        this.type = "yuki";
        this.shadowScale = 1f;
        this.hp = 45f;
        this.maxHp = 45f;
        if (level.gm.gameData.IsMeanMode())
        {
            this.hp = 80f;
            this.maxHp = 80f;
        }
        this.infront = true;
    }

    /// <summary>
    /// True for the resting, wind-up, attack-recovery and throwing states, and for `BLOCKING`
    /// itself, so a blocking stance keeps absorbing hits. A dash blocks only hits from the front.
    /// Example: facing right, a pow with `xforce` -2 pushes her left, so it came from her right
    /// side, and `true == true` means blocked. `INJURED`, `UPPERCUT`, `FALLING` and flips are not
    /// listed here.
    /// </summary>
    private bool IsBlocked(Pow pow)
    {
        return this.behaviorState == YukiModel.BehaviorStates.BLOCKING || this.behaviorState == YukiModel.BehaviorStates.IDLE || this.behaviorState == YukiModel.BehaviorStates.SLASHING || this.behaviorState == YukiModel.BehaviorStates.THROWING || this.behaviorState == YukiModel.BehaviorStates.PREDASH || this.behaviorState == YukiModel.BehaviorStates.PREFLIP || this.behaviorState == YukiModel.BehaviorStates.PREUPPERCUT || this.behaviorState == YukiModel.BehaviorStates.RECOVERING || (this.behaviorState == YukiModel.BehaviorStates.DASHING && this.facingRight == (pow.xforce < 0f));
    }

    /// <summary>
    /// The order of the checks matters. Combat state, invulnerability, propulsion kick and flip are
    /// tested first, then the reflection and block rules. Only hits that pass all of them reach the
    /// hp loss.
    /// </summary>
    public override void Damage(Pow pow)
    {
        // The scripted states in `InCombat` ignore every hit.
        if (!this.InCombat())
        {
            return;
        }
        if (this.BlinkingInvulnerableTimer > 0f)
        {
            return;
        }
        // A propulsion kick does nothing while she dashes or slashes, and it also causes no block
        // reaction.
        if (pow.isPropulsionKick)
        {
            if (this.behaviorState == YukiModel.BehaviorStates.DASHING || this.behaviorState == YukiModel.BehaviorStates.SLASHING)
            {
                return;
            }
        }
        // During a flip, a hit that was not reflected only clinks and is dropped. A reflected hit
        // falls through to the rules below.
        if (this.behaviorState == YukiModel.BehaviorStates.FLIPPING1 || this.behaviorState == YukiModel.BehaviorStates.FLIPPING2)
        {
            if (!pow.reflected)
            {
                SoundManager.PlaySound(this.level.gm.soundManager.metalClinkSound, this.view.audioSource, 0.9f, 1f, 0.95f, 1.05f, true, this.position);
                return;
            }
        }
        // The `else` branch runs only for a reflected hit while `BlockingOwn` is false, so her
        // first reflected projectile skips blocking entirely.
        if (!pow.reflected || this.BlockingOwn)
        {
            if (this.IsBlocked(pow))
            {
                // She turns to face the side the hit came from, worked out from the push direction
                // as in `IsBlocked`.
                this.facingRight = (pow.xforce < 0f);
                // Only the hit that starts a block clinks and delays injury by one move. Further
                // hits while already `BLOCKING` only set the frame back to 0, which stretches the
                // block because the next move is chosen at frame 18.
                if (this.behaviorState != YukiModel.BehaviorStates.BLOCKING)
                {
                    SoundManager.PlaySound(this.level.gm.soundManager.metalClinkSound, this.view.audioSource, 0.9f, 1f, 0.95f, 1.05f, true, this.position);
                    this.MovesTilInjured++;
                }
                this.AnimationFrame = 0f;
                this.behaviorState = YukiModel.BehaviorStates.BLOCKING;
                this.velocity = new Vector2(0f, 0f);
                return;
            }
        }
        else
        {
            // The pow's own damage is raised in place. With the doubling below, a reflected star
            // costs 3 times its damage: 5 becomes 7.5 here and 15 hp.
            this.BlockingOwn = true;
            pow.damage *= 1.5f;
            this.MovesTilInjured++;
            this.ScaredOfReflection = true;
        }
        this.PlayDamageSound();
        this.level.bossHealthBarTarget = this;
        // Every hit that gets through is doubled: a pow of 4 removes 8 hp.
        this.hp -= pow.damage * 2f;
        // `Move` counts this down, and while it is above zero the view blinks the sprite and both
        // damage paths ignore hits.
        this.BlinkingInvulnerableTimer = pow.iframes;
        // At zero hp the normal fight only starts the victory script and leaves the state alone.
        // In weak mode she enters `DEFEATED`, which `InCombat` treats as out of combat.
        if (this.hp <= 0f)
        {
            if (!this.weakMode)
            {
                this.level.StartVictoryScript();
            } else
            {
                this.level.StartCustomScript1();
                behaviorState = BehaviorStates.DEFEATED;
            }
        }
    }

    /// <summary>
    /// Repeats `Damage`'s checks in the same order and returns true wherever `Damage` would return
    /// without taking hp. Only hits that would do damage fall to the base test. Any change to one
    /// method's rules must be made in the other too.
    /// </summary>
    public override bool IsImmuneToHits(Pow pow)
    {
        if (!this.InCombat())
        {
            return true;
        }
        if (this.BlinkingInvulnerableTimer > 0f)
        {
            return true;
        }
        if (pow.isPropulsionKick)
        {
            if (this.behaviorState == YukiModel.BehaviorStates.DASHING || this.behaviorState == YukiModel.BehaviorStates.SLASHING)
            {
                return true;
            }
        }
        if (this.behaviorState == YukiModel.BehaviorStates.FLIPPING1 || this.behaviorState == YukiModel.BehaviorStates.FLIPPING2)
        {
            if (!pow.reflected)
            {
                return true;
            }
        }
        if (!pow.reflected || this.BlockingOwn)
        {
            if (this.IsBlocked(pow))
            {
                return true;
            }
        }
        return base.IsImmuneToHits(pow);
    }

    /// <summary>
    /// Replaces the view on each call. Sound calls and `LeaveShadow` use whichever view this field
    /// holds.
    /// </summary>
    public override void Draw()
    {
        this.view = new YukiModel.YukiView(this, this.position.x, this.position.y);
    }

    public override bool IsActive()
    {
        return true;
    }

    /// <summary>
    /// The box is 1 wide, centred on `position.x`, and rises 1.8 from `position.y`. During flips it
    /// becomes a 2.6 square, while the view raises and spins the sprite.
    /// </summary>
    public override Rect GetHitbox()
    {
        if (this.behaviorState == YukiModel.BehaviorStates.FLIPPING1 || this.behaviorState == YukiModel.BehaviorStates.FLIPPING2)
        {
            return new Rect(this.position.x - 1.3f, this.position.y, 2.6f, 2.6f);
        }
        Rect result = new Rect(this.position.x - 0.5f, this.position.y, 1f, 1.8f);
        return result;
    }

    /// <summary>
    /// Each step runs in this order: invulnerability countdown, forced pose once `level.chris` is
    /// no longer alive, any pending move choice, the scripted-state physics,
    /// `UpdateCombatMovement`, and finally the base `FixedUpdateMovement` with the velocity just
    /// set.
    /// </summary>
    public override void Move(bool blockControls)
    {
        // Scales every counter to frame time. For example, if a frame lasts twice the fixed step,
        // every frame-based counter advances by 2.
        float deltaTimeRate = Time.deltaTime / Time.fixedDeltaTime;
        if (this.BlinkingInvulnerableTimer > 0f)
        {
            this.BlinkingInvulnerableTimer -= deltaTimeRate;
            if (this.BlinkingInvulnerableTimer < 0f)
            {
                this.BlinkingInvulnerableTimer = 0f;
            }
        }
        // When `level.chris` is not alive she switches to `POSING`, which is out of combat.
        // Uppercuts, falls and flips are left to finish first. A flip then ends in `FALLING`, then
        // `IDLE` on landing, and the next step turns that into the pose.
        if (this.level.chris.DeathState != ChrisModel.DeathStateEnum.ALIVE && this.behaviorState != YukiModel.BehaviorStates.POSING && this.behaviorState != YukiModel.BehaviorStates.UPPERCUT && this.behaviorState != YukiModel.BehaviorStates.FALLING && this.behaviorState != YukiModel.BehaviorStates.FLIPPING1 && this.behaviorState != YukiModel.BehaviorStates.FLIPPING2)
        {
            this.AnimationFrame = 0f;
            this.behaviorState = YukiModel.BehaviorStates.POSING;
            this.velocity = new Vector2(0f, 0f);
        }
        // The choice runs before the state branches, so the newly chosen state gets its first
        // update in this same step.
        if (this.ChooseMoveNextTurn)
        {
            this.ChooseNextMove();
        }
        if (this.behaviorState == YukiModel.BehaviorStates.NONCOMBAT_JUMPING)
        {
            // Vertical speed is applied before gravity lowers it by 1 per step, down to -14. A
            // "Jump Away" launch at 27 therefore rises for about 27 steps.
            this.velocity.y = this.yAccel;
            this.yAccel -= 1f * deltaTimeRate;
            if (this.yAccel < -14f)
            {
                this.yAccel = -14f;
            }
            // Two probes 0.4 either side of centre, 0.1 below the feet, look for ground.
            bool obstacle = this.level.tiles.getObstacle(this.position.x - 0.4f, this.position.y - 0.1f, false, true, false);
            bool obstacle2 = this.level.tiles.getObstacle(this.position.x + 0.4f, this.position.y - 0.1f, false, true, false);
            if (obstacle || obstacle2)
            {
                // Landing only while descending. At take-off the feet still touch the ground, and
                // this keeps the jump from being cancelled at once.
                if (this.velocity.y < 0f)
                {
                    float landingY = this.position.y;
                    // Moves the test height up a whole unit at a time while either probe is inside
                    // solid ground, stopping above 0. The snap then puts the feet 0.05 above the
                    // unit boundary below. Example: at -3.2 with no overlap, `ceil(-3.3)` is -3,
                    // minus 1 is -4, and plus 0.05 gives -3.95.
                    while (landingY <= 0f && (this.level.tiles.getObstacle(this.position.x - 0.44f, landingY - 0.1f, false, true, false) || this.level.tiles.getObstacle(this.position.x + 0.44f, landingY - 0.1f, false, true, false)))
                    {
                        landingY += 1f;
                    }
                    this.position.y = (float)Math.Ceiling((double)(landingY - 0.1f)) - 1f + 0.05f;
                    // A landing faster than 4 downward starts the 8-step landing pose.
                    if (this.velocity.y < -4f)
                    {
                        this.JustLandedTimer = 8f;
                    }
                    // Landing also ends the -3 horizontal drift of a "Jump Left" hop and goes back
                    // to the scripted idle.
                    this.velocity.x = 0f;
                    this.velocity.y = 0f;
                    this.behaviorState = YukiModel.BehaviorStates.NONCOMBAT_IDLE;
                    this.yAccel = 0f;
                    // The landing sound comes from the tile half a unit below the feet.
                    TilesModel.TileSoundClass soundClass = this.level.tiles.getSoundClass(this.position.x, this.position.y - 0.5f);
                    SoundManager.PlaySound(this.level.gm.soundManager.GetLandSound(soundClass), this.view.audioSource2, 0.45f, 0.55f, 0.8f, 1.2f, true, this.position);
                }
            }
        } else
        {
            if (this.behaviorState == YukiModel.BehaviorStates.NONCOMBAT_IDLE)
            {
                if (this.watchingChris)
                {
                    this.facingRight = (this.level.chris.position.x > this.position.x);
                }
                // "Jump Away" and "Jump Left" set this timer to 8 without changing the state. It
                // only counts down, and the jump only starts, while the state is `NONCOMBAT_IDLE`.
                if (this.PreJumpingTimer > 0f)
                {
                    this.PreJumpingTimer -= deltaTimeRate;
                    if (this.PreJumpingTimer <= 0f)
                    {
                        this.PreJumpingTimer = 0f;
                        // The short hop launches at 16 with drift; the tall jump launches at 27
                        // straight up.
                        if (this.JumpLeft)
                        {
                            this.yAccel = 16f;
                            this.velocity = new Vector2(-3f, 0f);
                        } else
                        {
                            this.yAccel = 27f;
                        }
                        this.behaviorState = YukiModel.BehaviorStates.NONCOMBAT_JUMPING;
                    }
                }
                // Counts down the landing pose that the view shows.
                if (this.JustLandedTimer > 0f)
                {
                    this.JustLandedTimer -= deltaTimeRate;
                    if (this.JustLandedTimer <= 0f)
                    {
                        this.JustLandedTimer = 0f;
                    }
                }
            } else if (this.behaviorState == YukiModel.BehaviorStates.SQUASHED || this.behaviorState == YukiModel.BehaviorStates.POSING)
            {
                // These two states only advance the clock that the view animates from.
                this.AnimationFrame += deltaTimeRate;
            } else if (this.behaviorState == YukiModel.BehaviorStates.NONCOMBAT_DASHING)
            {
                // The scripted dash holds still for 12 steps of wind-up, then moves at 14 toward
                // the side she faces and plays the start sound once. This branch never leaves the
                // state; only another `PlayAnimation` call does.
                if (this.PreJumpingTimer > 0f)
                {
                    this.PreJumpingTimer -= deltaTimeRate;
                    this.velocity = new Vector2(0f, 0f);
                    if (this.PreJumpingTimer <= 0f)
                    {
                        if (this.facingRight)
                        {
                            this.velocity = new Vector2(14f, 0f);
                        } else
                        {
                            this.velocity = new Vector2(-14f, 0f);
                        }
                        SoundManager.PlaySound(this.level.gm.soundManager.superBounceStartSound, this.view.audioSource2, 0.8f, 0.8f, 0.7f, 0.8f, true, this.position);
                    }
                } else
                {
                    if (this.facingRight)
                    {
                        this.velocity = new Vector2(14f, 0f);
                    } else
                    {
                        this.velocity = new Vector2(-14f, 0f);
                    }
                }
            }
        }
        // `UpdateCombatMovement` has no branch for the scripted states, so for them it does
        // nothing before the base movement runs.
        this.UpdateCombatMovement(deltaTimeRate);
        this.FixedUpdateMovement();
    }

    /// <summary>
    /// When a dash touches `level.chris` and no propulsion kick is active, the dash ends in a slash
    /// right away.
    /// </summary>
    public override void OnDamageChris()
    {
        if (this.behaviorState == YukiModel.BehaviorStates.DASHING && this.level.chris.PropulsionKickDurationTimer <= 0f)
        {
            this.Slash();
        }
    }

    /// <summary>
    /// While injured she does no contact damage, although she is still in combat and can be hit.
    /// </summary>
    public override bool CanHurtChris()
    {
        return this.InCombat() && this.behaviorState != YukiModel.BehaviorStates.INJURED;
    }

    public override bool CanBeLightninged()
    {
        return this.InCombat();
    }

    public override bool BlocksSpells()
    {
        return this.InCombat();
    }

    /// <summary>
    /// Six states are out of combat. Every other state counts as in combat, `RECOVERING` included.
    /// </summary>
    public bool InCombat()
    {
        return this.behaviorState != YukiModel.BehaviorStates.SQUASHED && this.behaviorState != YukiModel.BehaviorStates.NONCOMBAT_IDLE && this.behaviorState != YukiModel.BehaviorStates.NONCOMBAT_JUMPING && this.behaviorState != YukiModel.BehaviorStates.POSING && this.behaviorState != YukiModel.BehaviorStates.DEFEATED && this.behaviorState != YukiModel.BehaviorStates.NONCOMBAT_DASHING;
    }

    public override int GetBossPortraitIndex()
    {
        return 8;
    }

    /// <summary>
    /// Takes script commands by exact string. Every call first clears `watchingChris`, so watching
    /// lasts only until the next command. An unknown string changes nothing else. The turn and jump
    /// commands leave the state as it is.
    /// </summary>
    public override void PlayAnimation(string animationName)
    {
        this.watchingChris = false;
        if (animationName == "Idle")
        {
            this.behaviorState = YukiModel.BehaviorStates.NONCOMBAT_IDLE;
        } else if (animationName == "Turn Left")
        {
            this.facingRight = false;
        } else if (animationName == "Turn Right")
        {
            this.facingRight = true;
        } else if (animationName == "Watch Chris")
        {
            this.watchingChris = true;
            this.facingRight = (this.level.chris.position.x > this.position.x);
        } else if (animationName == "Jump Away")
        {
            this.PreJumpingTimer = 8f;
            this.JumpLeft = false;
        } else if (animationName == "Fall")
        {
            // Zero vertical speed with the jump state makes gravity pull her straight down until
            // she lands.
            this.behaviorState = YukiModel.BehaviorStates.NONCOMBAT_JUMPING;
            this.yAccel = 0f;
        } else if (animationName == "Dash")
        {
            // Starts the scripted dash with a 12-step wind-up.
            this.behaviorState = YukiModel.BehaviorStates.NONCOMBAT_DASHING;
            this.PreJumpingTimer = 12f;
        } else if (animationName == "Jump Left")
        {
            this.PreJumpingTimer = 8f;
            this.JumpLeft = true;
        } else if (animationName == "Squashed")
        {
            this.behaviorState = YukiModel.BehaviorStates.SQUASHED;
            this.AnimationFrame = 0f;
        } else if (animationName == "Pose")
        {
            this.behaviorState = YukiModel.BehaviorStates.POSING;
            this.AnimationFrame = 0f;
        } else if (animationName == "Fight")
        {
            // Starts the fight: `IDLE` counts as in combat and leads to the first move choice
            // after 28 steps.
            this.behaviorState = YukiModel.BehaviorStates.IDLE;
            this.AnimationFrame = 0f;
        } else if (animationName == "Weak")
        {
            // Lowers both hp and max hp to 35. A flip then needs hp below 17.5, and zero hp leads
            // to `DEFEATED`.
            this.weakMode = true;
            this.hp = 35f;
            this.maxHp = 35f;
        }
    }

    public override void Deactivate()
    {
    }

    public override MonsterModel.Sharpness GetSharpness()
    {
        return MonsterModel.Sharpness.SHARP;
    }

    /// <summary>
    /// Checks run in priority order: injury when its countdown runs out, a flip below half hp, a
    /// star throw on a random 0, a dash when `level.chris` is low in the level, and otherwise an
    /// uppercut. Every branch except injury sets `TimesStarsThrown`.
    /// </summary>
    private void ChooseNextMove()
    {
        this.ChooseMoveNextTurn = false;
        // Both countdowns drop on every choice, including the one that picks injury.
        this.MovesTilInjured--;
        this.MovesTilFlip--;
        if (this.MovesTilInjured <= 0)
        {
            this.TimesStarsThrown = 0;
            // The integer form of `Random.Range` leaves out the upper bound, so the next injury
            // comes after 4, 5 or 6 moves.
            this.MovesTilInjured = UnityEngine.Random.Range(4, 7);
            this.behaviorState = YukiModel.BehaviorStates.INJURED;
            this.AnimationFrame = 0f;
            return;
        }
        // The threshold is max hp over 2: below 22.5 normally, 40 in mean mode, 17.5 in weak mode.
        // The reset to 4 means the next flip needs four more choices.
        if (this.MovesTilFlip <= 0 && (float)this.hp < (float)(this.maxHp * 0.5f))
        {
            this.TimesStarsThrown = 0;
            this.MovesTilFlip = 4;
            this.behaviorState = YukiModel.BehaviorStates.PREFLIP;
            this.AnimationFrame = 0f;
            this.FlipPhase = 0;
            return;
        }
        // Yields 0 or 1, so about half the choices try a throw. A throw also needs fewer than two
        // throws in a row. It is blocked in one more case: mean mode is on, a reflection has
        // already hurt her, and `level.chris.Blocking` is true, all at once.
        int nextMove = UnityEngine.Random.Range(0, 2);
        if (nextMove == 0 && this.behaviorState != YukiModel.BehaviorStates.THROWING && this.TimesStarsThrown < 2 && (!this.ScaredOfReflection || !this.level.chris.Blocking || !this.level.gm.gameData.IsMeanMode()))
        {
            this.TimesStarsThrown++;
            this.behaviorState = YukiModel.BehaviorStates.THROWING;
            this.AnimationFrame = 0f;
            this.StarsThrown = 0;
            this.BlockingOwn = false;
            this.FiredStar = false;
            return;
        }
        // Compares the height of `level.chris` with -tileHeight times (tileRows - 5). With height
        // 1 and 12 rows the limit is -7, so `level.chris` at y -8 is low enough for a dash.
        if (this.level.chris.position.y < (float)(-(float)this.level.tiles.tileHeight * (float)(this.level.tiles.tileRows - 5)))
        {
            this.TimesStarsThrown = 0;
            this.AnimationFrame = 0f;
            this.behaviorState = YukiModel.BehaviorStates.PREDASH;
            // The dash direction is fixed here; the wind-up reuses this facing when it launches.
            this.facingRight = (this.level.chris.position.x > this.position.x);
            return;
        }
        this.TimesStarsThrown = 0;
        this.AnimationFrame = 0f;
        this.behaviorState = YukiModel.BehaviorStates.PREUPPERCUT;
        this.facingRight = (this.level.chris.position.x > this.position.x);
    }

    /// <summary>
    /// Runs the combat state for one step. Each branch sets velocity, advances `AnimationFrame`
    /// and, at its thresholds, moves to the next state or asks for a new choice.
    /// </summary>
    private void UpdateCombatMovement(float deltaTimeRate)
    {
        // Stands still and turns toward `level.chris`. After 28 steps it flags a choice.
        // `RECOVERING` gets the same 28 steps, and the view shows its first 16 as the pose.
        if (this.behaviorState == YukiModel.BehaviorStates.IDLE || this.behaviorState == YukiModel.BehaviorStates.RECOVERING)
        {
            if (this.JustLandedTimer > 0f)
            {
                this.JustLandedTimer -= deltaTimeRate;
                if (this.JustLandedTimer <= 0f)
                {
                    this.JustLandedTimer = 0f;
                }
            }
            this.velocity = new Vector2(0f, 0f);
            this.facingRight = (this.level.chris.position.x > this.position.x);
            this.AnimationFrame += deltaTimeRate;
            if (this.AnimationFrame >= 28f)
            {
                this.ChooseMoveNextTurn = true;
            }
        } else if (this.behaviorState == YukiModel.BehaviorStates.PREFLIP || this.behaviorState == YukiModel.BehaviorStates.PREUPPERCUT || this.behaviorState == YukiModel.BehaviorStates.PREDASH)
        {
            this.velocity = new Vector2(0f, 0f);
            this.AnimationFrame += deltaTimeRate;
            // The wind-up lasts 20 steps, or 10 in mean mode, and is the same for all three
            // attacks.
            float windUpFrames = 20f;
            if (this.level.gm.gameData.IsMeanMode())
            {
                windUpFrames = 10f;
            }
            if (this.AnimationFrame >= windUpFrames)
            {
                this.AnimationFrame = 0f;
                if (this.behaviorState == YukiModel.BehaviorStates.PREFLIP)
                {
                    this.FlipPhase = 0;
                    // Setting this to 2 makes injury come on the second choice after the flip: 2
                    // drops to 1 on landing, then to 0. Any blocks in between push it further
                    // back.
                    this.MovesTilInjured = 2;
                    if (UnityEngine.Random.Range(0, 2) < 1)
                    {
                        this.behaviorState = YukiModel.BehaviorStates.FLIPPING1;
                        // Finds the nearest corner. The strict `<` keeps the lower index on a tie.
                        float closestDistance = float.MaxValue;
                        for (int i = 0; i < this.FlipPoints1.Length; i++)
                        {
                            float distance = ((Vector2)this.position - this.FlipPoints1[i]).magnitude;
                            if (distance < closestDistance)
                            {
                                closestDistance = distance;
                                this.CurFlipPoint = i;
                            }
                        }
                        // Faces the nearest corner. The step below then aims one corner away and
                        // reverses facing, so she starts along the path instead of at the corner
                        // next to her.
                        this.facingRight = (this.FlipPoints1[this.CurFlipPoint].x > this.position.x);
                    } else
                    {
                        this.behaviorState = YukiModel.BehaviorStates.FLIPPING2;
                        float closestDistance = float.MaxValue;
                        for (int j = 0; j < this.FlipPoints2.Length; j++)
                        {
                            float distance = ((Vector2)this.position - this.FlipPoints2[j]).magnitude;
                            if (distance < closestDistance)
                            {
                                closestDistance = distance;
                                this.CurFlipPoint = j;
                            }
                        }
                        this.facingRight = (this.FlipPoints2[this.CurFlipPoint].x > this.position.x);
                    }
                    // Both paths hold four corners, so either array's length bounds the index
                    // here. Example on path 1 from (3,-3): corner 0 is nearest and lies to her
                    // left, so facing is false and the index becomes 1. Facing then flips to true,
                    // so she goes 1, 2, 3, 0, 1.
                    if (this.facingRight)
                    {
                        this.CurFlipPoint--;
                        if (this.CurFlipPoint < 0)
                        {
                            this.CurFlipPoint = this.FlipPoints1.Length - 1;
                        }
                    } else
                    {
                        this.CurFlipPoint++;
                        if (this.CurFlipPoint > this.FlipPoints1.Length - 1)
                        {
                            this.CurFlipPoint = 0;
                        }
                    }
                    this.facingRight = !this.facingRight;
                } else if (this.behaviorState == YukiModel.BehaviorStates.PREDASH || this.behaviorState == YukiModel.BehaviorStates.PREUPPERCUT)
                {
                    // Dash or uppercut is decided again when the wind-up ends, using the same
                    // height test. An uppercut wind-up can still turn into a dash if `level.chris`
                    // dropped in the meantime, and the reverse also holds.
                    if (this.level.chris.position.y < (float)(-(float)this.level.tiles.tileHeight * (float)(this.level.tiles.tileRows - 5)))
                    {
                        if (this.facingRight)
                        {
                            this.velocity = new Vector2(14f, 0f);
                        } else
                        {
                            this.velocity = new Vector2(-14f, 0f);
                        }
                        if (this.level.gm.gameData.IsMeanMode())
                        {
                            // A dash moves at 14, or 17.5 in mean mode.
                            this.velocity.x = this.velocity.x * 1.25f;
                        }
                        SoundManager.PlaySound(this.level.gm.soundManager.superBounceStartSound, this.view.audioSource2, 0.8f, 0.8f, 0.7f, 0.8f, true, this.position);
                        this.behaviorState = YukiModel.BehaviorStates.DASHING;
                    } else
                    {
                        // The uppercut aims once, at launch, from her hitbox centre to that of
                        // `level.chris` at speed 14, and then keeps that velocity.
                        this.velocity = (this.level.chris.GetHitbox(false).center - this.GetHitbox().center).normalized * 14f;
                        SoundManager.PlaySound(this.level.gm.soundManager.superBounceStartSound, this.view.audioSource2, 0.8f, 0.8f, 0.8f, 0.9f, true, this.position);
                        this.behaviorState = YukiModel.BehaviorStates.UPPERCUT;
                    }
                }
            }
        } else if (this.behaviorState == YukiModel.BehaviorStates.INJURED)
        {
            // Stays still for 100 steps, or 30 in mean mode, and then recovers. `CanHurtChris` is
            // false for this whole stretch.
            this.velocity = new Vector2(0f, 0f);
            this.AnimationFrame += deltaTimeRate;
            float injuredFrames = 100f;
            if (this.level.gm.gameData.IsMeanMode())
            {
                injuredFrames = 30f;
            }
            if (this.AnimationFrame >= injuredFrames)
            {
                this.AnimationFrame = 0f;
                this.behaviorState = YukiModel.BehaviorStates.RECOVERING;
            }
        } else if (this.behaviorState == YukiModel.BehaviorStates.BLOCKING)
        {
            // Holds for 18 steps and then flags a choice. Each further blocked hit sets the frame
            // back to 0 through `Damage`.
            this.velocity = new Vector2(0f, 0f);
            this.AnimationFrame += deltaTimeRate;
            if (this.AnimationFrame >= 18f)
            {
                this.ChooseMoveNextTurn = true;
            }
        } else if (this.behaviorState == YukiModel.BehaviorStates.THROWING)
        {
            this.velocity = new Vector2(0f, 0f);
            this.AnimationFrame += deltaTimeRate;
            this.facingRight = (this.level.chris.position.x > this.position.x);
            // Fires one star once the frame passes 16. It spawns 0.4 out on her facing side and
            // 1.85 up, aimed at the centre of `level.chris` raised by 0.3, at speed 12. The aim is
            // taken once at release.
            if (this.AnimationFrame > 16f && !this.FiredStar)
            {
                Rect hitbox = this.level.chris.GetHitbox(false);
                this.FiredStar = true;
                NinjaStarModel ninjaStarModel = new NinjaStarModel(this.level, this.position.x + (this.facingRight ? 0.4f : -0.4f), this.position.y + 1.85f);
                Vector2 starTarget = new Vector2(hitbox.center.x, hitbox.center.y + 0.3f);
                ninjaStarModel.velocity = (starTarget - (Vector2)ninjaStarModel.position).normalized * 12f;
                this.level.AddMonster(ninjaStarModel);
                SoundManager.PlaySound(this.level.gm.soundManager.superBounceStartSound, this.view.audioSource2, 0.8f, 0.8f, 1.3f, 1.4f, true, this.position);
                this.StarsThrown++;
            }
            // Past frame 22 the cycle rewinds to 10, so after the first star at about 17 the next
            // ones come about 12 steps apart. The fifth star ends the state.
            if (this.AnimationFrame > 22f)
            {
                this.AnimationFrame = 10f;
                this.FiredStar = false;
                this.ThrowingRight = !this.ThrowingRight;
                if (this.StarsThrown >= 5)
                {
                    this.AnimationFrame = 0f;
                    this.behaviorState = YukiModel.BehaviorStates.IDLE;
                }
            }
        } else if (this.behaviorState == YukiModel.BehaviorStates.DASHING)
        {
            // Leaves an afterimage when the frame count mod 4 equals 1.
            this.AnimationFrame += deltaTimeRate;
            if (this.AnimationFrame % 4f == 1f)
            {
                this.LeaveShadow();
            }
            // The wall probes sit 0.55 from centre at 0.5 above the feet. The ledge probes sit 0.3
            // below the feet and count a ledge when no ground is found.
            bool wallLeft = this.level.tiles.getObstacle(this.position.x - 0.5f - 0.05f, this.position.y + 0.5f, false, true, false);
            bool ledgeLeft = !this.level.tiles.getObstacle(this.position.x - 0.5f - 0.05f, this.position.y - 0.3f, false, true, false);
            bool wallRight = this.level.tiles.getObstacle(this.position.x + 0.5f + 0.05f, this.position.y + 0.5f, false, true, false);
            bool ledgeRight = !this.level.tiles.getObstacle(this.position.x + 0.5f + 0.05f, this.position.y - 0.3f, false, true, false);
            // Only the side she is moving toward matters. Running into a wall or off an edge ends
            // the dash in a slash.
            if ((this.velocity.x < 0f && (wallLeft || ledgeLeft)) || (this.velocity.x > 0f && (wallRight || ledgeRight)))
            {
                this.Slash();
            }
            // Once she is more than 1 unit past `level.chris`, each step has a 1 in 15 chance
            // (`Range(0,15) < 1`) of slashing early.
            if (UnityEngine.Random.Range(0, 15) < 1 && ((this.velocity.x < 0f && this.level.chris.position.x > this.position.x + 1f) || (this.velocity.x > 0f && this.level.chris.position.x < this.position.x - 1f)))
            {
                this.Slash();
            }
        } else if (this.behaviorState == YukiModel.BehaviorStates.SLASHING)
        {
            // Stands still for 16 steps and then returns to `IDLE`.
            this.velocity = new Vector2(0f, 0f);
            this.AnimationFrame += deltaTimeRate;
            if (this.AnimationFrame >= 16f)
            {
                this.AnimationFrame = 0f;
                this.behaviorState = YukiModel.BehaviorStates.IDLE;
            }
        } else if (this.behaviorState == YukiModel.BehaviorStates.UPPERCUT)
        {
            this.AnimationFrame += deltaTimeRate;
            if (this.AnimationFrame % 4f == 1f)
            {
                this.LeaveShadow();
            }
            // Wall probes sit 1.3 from centre, so the uppercut stops well before reaching the
            // wall.
            bool obstacle3 = this.level.tiles.getObstacle(this.position.x - 0.5f - 0.8f, this.position.y + 0.5f, false, true, false);
            bool obstacle4 = this.level.tiles.getObstacle(this.position.x + 0.5f + 0.8f, this.position.y + 0.5f, false, true, false);
            if ((this.velocity.x < 0f && obstacle3) || (this.velocity.x > 0f && obstacle4))
            {
                this.velocity = new Vector2(0f, 0f);
                this.behaviorState = YukiModel.BehaviorStates.FALLING;
                this.yAccel = 0f;
                this.DestroyAllShadows();
            }
            // Rising to y -3.8 or higher also ends the uppercut, and it restarts the frame count
            // for the fall sprites.
            if (this.position.y >= -3.8f)
            {
                this.velocity = new Vector2(0f, 0f);
                this.behaviorState = YukiModel.BehaviorStates.FALLING;
                this.AnimationFrame = 0f;
                this.yAccel = 0f;
                this.DestroyAllShadows();
            }
        } else if (this.behaviorState == YukiModel.BehaviorStates.FALLING)
        {
            // Gravity here is 0.5 per step, half the scripted jump's, with the same -14 limit. She
            // lands only while descending, and the landing returns her to `IDLE` through `Land`.
            this.AnimationFrame += deltaTimeRate;
            this.velocity.y = this.yAccel;
            this.yAccel -= 0.5f * deltaTimeRate;
            if (this.yAccel < -14f)
            {
                this.yAccel = -14f;
            }
            bool obstacle5 = this.level.tiles.getObstacle(this.position.x - 0.5f - 0.04f, this.position.y - 0.1f, false, true, false);
            bool obstacle6 = this.level.tiles.getObstacle(this.position.x + 0.5f + 0.04f, this.position.y - 0.1f, false, true, false);
            if (obstacle5 || obstacle6)
            {
                if (this.velocity.y < 0f)
                {
                    this.behaviorState = YukiModel.BehaviorStates.IDLE;
                    this.AnimationFrame = 0f;
                    this.Land();
                }
            }
        } else if (this.behaviorState == YukiModel.BehaviorStates.FLIPPING1)
        {
            this.AnimationFrame += deltaTimeRate;
            // Steering toward the target is worked out again each step. Speed is 11, or 16.5 in
            // mean mode. Mean mode also widens the arrival radius from 0.15 to 0.2.
            Vector2 toFlipPoint = this.FlipPoints1[this.CurFlipPoint] - (Vector2)this.position;
            this.velocity = toFlipPoint.normalized * 11f;
            if (this.level.gm.gameData.IsMeanMode())
            {
                this.velocity *= 1.5f;
            }
            float arrivalDistance = 0.15f;
            if (this.level.gm.gameData.IsMeanMode())
            {
                arrivalDistance = 0.2f;
            }
            // Each arrival moves the target one corner in the facing direction, wrapping around,
            // and counts a phase. The fifth arrival stops her and starts `FALLING`.
            if (toFlipPoint.magnitude < arrivalDistance)
            {
                if (this.facingRight)
                {
                    this.CurFlipPoint++;
                    if (this.CurFlipPoint >= this.FlipPoints1.Length)
                    {
                        this.CurFlipPoint = 0;
                    }
                } else
                {
                    this.CurFlipPoint--;
                    if (this.CurFlipPoint < 0)
                    {
                        this.CurFlipPoint = this.FlipPoints1.Length - 1;
                    }
                }
                this.FlipPhase++;
                if (this.FlipPhase > 4)
                {
                    this.behaviorState = YukiModel.BehaviorStates.FALLING;
                    this.AnimationFrame = 0f;
                    this.velocity = new Vector2(0f, 0f);
                    this.yAccel = 0f;
                }
            }
        } else if (this.behaviorState == YukiModel.BehaviorStates.FLIPPING2)
        {
            this.AnimationFrame += deltaTimeRate;
            Vector2 toFlipPoint = this.FlipPoints2[this.CurFlipPoint] - (Vector2)this.position;
            // Path 2 moves at 12, or 18 in mean mode. Otherwise the arrival and end rules match
            // path 1.
            this.velocity = toFlipPoint.normalized * 12f;
            if (this.level.gm.gameData.IsMeanMode())
            {
                this.velocity *= 1.5f;
            }
            float arrivalDistance = 0.15f;
            if (this.level.gm.gameData.IsMeanMode())
            {
                arrivalDistance = 0.2f;
            }
            if (toFlipPoint.magnitude < arrivalDistance)
            {
                if (this.facingRight)
                {
                    this.CurFlipPoint++;
                    if (this.CurFlipPoint >= this.FlipPoints2.Length)
                    {
                        this.CurFlipPoint = 0;
                    }
                } else
                {
                    this.CurFlipPoint--;
                    if (this.CurFlipPoint < 0)
                    {
                        this.CurFlipPoint = this.FlipPoints2.Length - 1;
                    }
                }
                this.FlipPhase++;
                if (this.FlipPhase > 4)
                {
                    this.behaviorState = YukiModel.BehaviorStates.FALLING;
                    this.AnimationFrame = 0f;
                    this.velocity = new Vector2(0f, 0f);
                    this.yAccel = 0f;
                }
            }
        } else if (this.behaviorState == YukiModel.BehaviorStates.DEFEATED)
        {
            // Holds x still. In the air gravity adds 0.5 per step. Once ground is found while
            // descending, `Land` snaps her to it. After that, with zero vertical speed, nothing
            // more moves.
            this.AnimationFrame += Time.deltaTime / Time.fixedDeltaTime;
            bool groundBelowLeft = level.tiles.getObstacle(position.x - 0.5f - 0.04f, position.y - 0.1f, false, true, false);
            bool groundBelowRight = level.tiles.getObstacle(position.x + 0.5f + 0.04f, position.y - 0.1f, false, true, false);
            velocity.x = 0;
            if (groundBelowLeft || groundBelowRight)
            {
                if (velocity.y < 0)
                {
                    Land();
                }
            }
            else
            {
                velocity.y = yAccel;
                yAccel -= 0.5f * Time.deltaTime / Time.fixedDeltaTime;

                if (yAccel < -14)
                {
                    yAccel = -14;
                }
            }
        }
    }

    /// <summary>
    /// Uses the same ground snap and hard-landing test as the scripted landing. It leaves
    /// `behaviorState` and `velocity.x` alone; callers set those themselves.
    /// </summary>
    private void Land()
    {
        float landingY = this.position.y;
        while (landingY <= 0f && (this.level.tiles.getObstacle(this.position.x - 0.44f, landingY - 0.1f, false, true, false) || this.level.tiles.getObstacle(this.position.x + 0.44f, landingY - 0.1f, false, true, false)))
        {
            landingY += 1f;
        }
        this.position.y = (float)Math.Ceiling((double)(landingY - 0.1f)) - 1f + 0.05f;
        if (this.velocity.y < -4f)
        {
            this.JustLandedTimer = 8f;
        }
        this.velocity.y = 0f;
        this.yAccel = 0f;
        TilesModel.TileSoundClass soundClass = this.level.tiles.getSoundClass(this.position.x, this.position.y - 0.5f);
        SoundManager.PlaySound(this.level.gm.soundManager.GetLandSound(soundClass), this.view.audioSource2, 0.45f, 0.55f, 0.8f, 1.2f, true, this.position);
    }

    /// <summary>
    /// Reached from a dash hitting a wall or ledge, from the random pass and from `OnDamageChris`.
    /// It clears afterimages, stops her and starts a 16-step slash.
    /// </summary>
    private void Slash()
    {
        this.DestroyAllShadows();
        this.behaviorState = YukiModel.BehaviorStates.SLASHING;
        this.AnimationFrame = 0f;
        SoundManager.PlaySound(this.level.gm.soundManager.swordSound, this.view.audioSource2, 0.8f, 0.8f, 1.3f, 1.4f, true, this.position);
        this.velocity = new Vector2(0f, 0f);
    }

    /// <summary>
    /// Scans backwards over all of the level's particles and sets every "YukiShadow" particle's
    /// life to 0, so the particle system ends them. It does not remove them from the list.
    /// </summary>
    private void DestroyAllShadows()
    {
        for (int i = this.level.particles.Count - 1; i >= 0; i--)
        {
            if (this.level.particles[i].type == "YukiShadow")
            {
                this.level.particles[i].timeToLive = 0f;
            }
        }
    }

    /// <summary>
    /// Copies the current sprite into a dark afterimage at 30% alpha. The afterimage drifts at 60%
    /// of her velocity with no gravity or collisions, fades, and lives 15 to 25 steps. Its
    /// `forceLeft` and `forceRight` come from `facingRight`, set in opposite senses.
    /// </summary>
    private void LeaveShadow()
    {
        ParticleModel particleModel = new ParticleModel("YukiShadow", this.level, this.position.x, this.position.y);
        particleModel.velocity = this.velocity * 0.6f;
        particleModel.spriteOverride = this.view.spriteRenderer.sprite;
        particleModel.checkCollisions = false;
        particleModel.ay = 0f;
        particleModel.timeToLive = 20f + UnityEngine.Random.Range(-5f, 5f);
        particleModel.fadeOut = true;
        particleModel.forceLeft = this.facingRight;
        particleModel.forceRight = !this.facingRight;
        particleModel.tint = new Color(0.2f, 0.2f, 0.2f);
        particleModel.alpha = 0.3f;
        this.level.AddParticle(particleModel);
    }

    /// <summary>
    /// The first member, `NONCOMBAT_IDLE`, is the default value of a new `behaviorState`, so the
    /// member order here decides her starting state.
    /// </summary>
    private enum BehaviorStates
    {
        NONCOMBAT_IDLE,
        NONCOMBAT_JUMPING,
        SQUASHED,
        POSING,
        IDLE,
        BLOCKING,
        THROWING,
        DASHING,
        SLASHING,
        UPPERCUT,
        FALLING,
        INJURED,
        FLIPPING1,
        PREDASH,
        PREUPPERCUT,
        PREFLIP,
        FLIPPING2,
        RECOVERING,
        DEFEATED,
        NONCOMBAT_DASHING
    }

    /// <summary>
    /// Works out each frame's sprite from the model's state and private fields. It keeps its own
    /// looping counters for idle, jump, dash and fight-idle animation, plus the spin angle used
    /// during flips.
    /// </summary>
    private class YukiView : MonsterView
    {
        private YukiModel yukiModel;

        /// <summary>
        /// Loops over 64 steps, showing each of eight idle sprites for 8 steps.
        /// </summary>
        public float idleFrame;

        /// <summary>
        /// A 16-step loop shared by the scripted jump and by `FALLING` after its first 8 steps.
        /// </summary>
        public float jumpFrame;

        public float dashFrame;

        public float fightIdleFrame;

        /// <summary>
        /// Spin in degrees during flips. Every update outside a flip sets it back to 0.
        /// </summary>
        public float angle = 0f;

        public YukiView(YukiModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY)
        {
            this.yukiModel = monsterModel;
        }

        public override void Update()
        {
            float deltaTimeRate = Time.deltaTime / Time.fixedDeltaTime;
            // Draws at the model's interpolated position, then mirrors the sprite when she faces
            // right.
            this.monsterPrefab.transform.position = this.monsterModel.GetInterpolatedUpdatePosition();
            if (this.yukiModel.facingRight)
            {
                this.spriteRenderer.flipX = true;
            } else
            {
                this.spriteRenderer.flipX = false;
            }
            if (this.yukiModel.behaviorState == YukiModel.BehaviorStates.NONCOMBAT_IDLE)
            {
                // The landing sprite takes priority over the jump wind-up sprite, and either one
                // replaces the idle loop.
                if (this.yukiModel.JustLandedTimer > 0f)
                {
                    this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.yuki[13];
                } else if (this.yukiModel.PreJumpingTimer > 0f)
                {
                    this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.yuki[8];
                } else
                {
                    this.idleFrame += deltaTimeRate;
                    // Subtracting 64 instead of setting 0 keeps any overshoot, so the loop timing
                    // does not drift.
                    if (this.idleFrame > 64f)
                    {
                        this.idleFrame -= 64f;
                    }
                    if (this.idleFrame < 8f)
                    {
                        this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.yuki[0];
                    } else if (this.idleFrame < 16f)
                    {
                        this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.yuki[1];
                    } else if (this.idleFrame < 24f)
                    {
                        this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.yuki[2];
                    } else if (this.idleFrame < 32f)
                    {
                        this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.yuki[3];
                    } else if (this.idleFrame < 40f)
                    {
                        this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.yuki[4];
                    } else if (this.idleFrame < 48f)
                    {
                        this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.yuki[5];
                    } else if (this.idleFrame < 56f)
                    {
                        this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.yuki[6];
                    } else
                    {
                        this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.yuki[7];
                    }
                }
            } else if (this.yukiModel.behaviorState == YukiModel.BehaviorStates.NONCOMBAT_JUMPING)
            {
                this.jumpFrame += deltaTimeRate;
                if (this.jumpFrame > 16f)
                {
                    this.jumpFrame -= 16f;
                }
                // The sign of the vertical speed picks the rising or falling pair, and the loop
                // swaps between the two every 8 steps.
                if (this.yukiModel.yAccel > 0f)
                {
                    if (this.jumpFrame < 8f)
                    {
                        this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.yuki[9];
                    } else
                    {
                        this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.yuki[10];
                    }
                } else if (this.jumpFrame < 8f)
                {
                    this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.yuki[11];
                } else
                {
                    this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.yuki[12];
                }
            } else if (this.yukiModel.behaviorState == YukiModel.BehaviorStates.SQUASHED)
            {
                // One sprite for the first 4 steps, then two sprites alternating every 4 steps.
                if (this.yukiModel.AnimationFrame <= 4f)
                {
                    this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.yuki[29];
                } else if (this.yukiModel.AnimationFrame % 8f <= 4f)
                {
                    this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.yuki[46];
                } else
                {
                    this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.yuki[47];
                }
            } else if (this.yukiModel.behaviorState == YukiModel.BehaviorStates.POSING || (this.yukiModel.behaviorState == YukiModel.BehaviorStates.RECOVERING && this.yukiModel.AnimationFrame <= 16f))
            {
                if (this.yukiModel.AnimationFrame <= 4f)
                {
                    this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.yuki[15];
                } else if (this.yukiModel.AnimationFrame <= 8f)
                {
                    this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.yuki[16];
                } else if (this.yukiModel.AnimationFrame <= 12f)
                {
                    this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.yuki[17];
                } else
                {
                    this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.yuki[18];
                }
            } else if (this.yukiModel.behaviorState == YukiModel.BehaviorStates.IDLE || (this.yukiModel.behaviorState == YukiModel.BehaviorStates.RECOVERING && this.yukiModel.AnimationFrame > 16f))
            {
                this.fightIdleFrame += deltaTimeRate;
                if (this.fightIdleFrame > 16f)
                {
                    this.fightIdleFrame -= 16f;
                }
                if (this.fightIdleFrame < 4f)
                {
                    this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.yuki[19];
                } else if (this.fightIdleFrame < 8f)
                {
                    this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.yuki[20];
                } else if (this.fightIdleFrame < 12f)
                {
                    this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.yuki[21];
                } else
                {
                    this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.yuki[22];
                }
            } else if (this.yukiModel.behaviorState == YukiModel.BehaviorStates.INJURED || this.yukiModel.behaviorState == YukiModel.BehaviorStates.DEFEATED)
            {
                if (this.yukiModel.AnimationFrame < 4f)
                {
                    this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.yuki[23];
                } else if (this.yukiModel.AnimationFrame % 12f < 4f)
                {
                    this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.yuki[26];
                } else if (this.yukiModel.AnimationFrame % 12f < 8f)
                {
                    this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.yuki[24];
                } else
                {
                    this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.yuki[25];
                }
            } else if (this.yukiModel.behaviorState == YukiModel.BehaviorStates.BLOCKING)
            {
                // One sprite for the first 4 steps of a block, then a second. Each new blocked hit
                // restarts the pair.
                if (this.yukiModel.AnimationFrame < 4f)
                {
                    this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.yuki[27];
                } else
                {
                    this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.yuki[28];
                }
            } else if (this.yukiModel.behaviorState == YukiModel.BehaviorStates.DASHING)
            {
                this.dashFrame += deltaTimeRate;
                if (this.dashFrame > 8f)
                {
                    this.dashFrame -= 8f;
                }
                if (this.dashFrame < 4f)
                {
                    this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.yuki[30];
                } else
                {
                    this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.yuki[31];
                }
            } else if (this.yukiModel.behaviorState == YukiModel.BehaviorStates.SLASHING)
            {
                if (this.yukiModel.AnimationFrame < 4f)
                {
                    this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.yuki[32];
                } else if (this.yukiModel.AnimationFrame < 8f)
                {
                    this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.yuki[33];
                } else if (this.yukiModel.AnimationFrame < 12f)
                {
                    this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.yuki[18];
                } else
                {
                    this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.yuki[19];
                }
            } else if (this.yukiModel.behaviorState == YukiModel.BehaviorStates.THROWING)
            {
                // The thresholds 14 and 18 fall around the star release at frame 16.
                // `ThrowingRight` flips each cycle, so the two sprite sets alternate from throw to
                // throw.
                if (this.yukiModel.ThrowingRight)
                {
                    if (this.yukiModel.AnimationFrame < 14f)
                    {
                        this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.yuki[34];
                    } else if (this.yukiModel.AnimationFrame < 18f)
                    {
                        this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.yuki[35];
                    } else
                    {
                        this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.yuki[36];
                    }
                } else if (this.yukiModel.AnimationFrame < 14f)
                {
                    this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.yuki[37];
                } else if (this.yukiModel.AnimationFrame < 18f)
                {
                    this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.yuki[38];
                } else
                {
                    this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.yuki[39];
                }
            } else if (this.yukiModel.behaviorState == YukiModel.BehaviorStates.UPPERCUT)
            {
                if (this.yukiModel.AnimationFrame < 4f)
                {
                    this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.yuki[40];
                } else if (this.yukiModel.AnimationFrame % 8f < 4f)
                {
                    this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.yuki[41];
                } else
                {
                    this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.yuki[42];
                }
            } else if (this.yukiModel.behaviorState == YukiModel.BehaviorStates.FALLING)
            {
                // The first 8 steps of a fall reuse the slash's second sprite, then the shared
                // falling jump loop.
                if (this.yukiModel.AnimationFrame < 8f)
                {
                    this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.yuki[33];
                } else
                {
                    this.jumpFrame += deltaTimeRate;
                    if (this.jumpFrame > 16f)
                    {
                        this.jumpFrame -= 16f;
                    }
                    if (this.jumpFrame < 8f)
                    {
                        this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.yuki[11];
                    } else
                    {
                        this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.yuki[12];
                    }
                }
            } else if (this.yukiModel.behaviorState == YukiModel.BehaviorStates.FLIPPING1 || this.yukiModel.behaviorState == YukiModel.BehaviorStates.FLIPPING2)
            {
                // Only the first 4 steps of the first leg show the opening sprite. After that the
                // sprite is drawn 1.5 higher and spins 30 degrees per step, in the direction of
                // the horizontal velocity.
                if (this.yukiModel.FlipPhase == 0 && this.yukiModel.AnimationFrame <= 4f)
                {
                    this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.yuki[44];
                } else
                {
                    this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.yuki[45];
                    this.monsterPrefab.transform.position = new Vector3(this.monsterPrefab.transform.position.x, this.monsterPrefab.transform.position.y + 1.5f);
                    Quaternion localRotation = this.spriteRenderer.transform.localRotation;
                    if (this.monsterModel.velocity.x < 0f)
                    {
                        this.angle -= deltaTimeRate * 30f;
                    } else
                    {
                        this.angle += deltaTimeRate * 30f;
                    }
                    // Keeps the angle between 0 and 360 either way it turns.
                    if (this.angle > 360f)
                    {
                        this.angle -= 360f;
                    }
                    if (this.angle < 0f)
                    {
                        this.angle += 360f;
                    }
                    localRotation.eulerAngles = new Vector3(0f, 0f, this.angle);
                    this.spriteRenderer.transform.localRotation = localRotation;
                    // The sword sound plays again whenever the second audio source has gone quiet,
                    // so it keeps repeating through the flip.
                    if (!this.audioSource2.isPlaying)
                    {
                        SoundManager.PlaySound(this.yukiModel.level.gm.soundManager.swordSound, this.audioSource2, 0.8f, 0.8f, 1.9f, 2.1f, true, this.yukiModel.position);
                    }
                }
            } else if (this.yukiModel.behaviorState == YukiModel.BehaviorStates.PREUPPERCUT || this.yukiModel.behaviorState == YukiModel.BehaviorStates.PREFLIP || this.yukiModel.behaviorState == YukiModel.BehaviorStates.PREDASH)
            {
                if (this.yukiModel.AnimationFrame < 4f)
                {
                    this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.yuki[48];
                } else if (this.yukiModel.AnimationFrame < 8f)
                {
                    this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.yuki[49];
                } else
                {
                    this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.yuki[50];
                }
            } else if (this.yukiModel.behaviorState == YukiModel.BehaviorStates.NONCOMBAT_DASHING)
            {
                // The remaining timer picks the wind-up sprites. Counting down from 12 shows the
                // last-index sprite first and the first-index one last, the reverse of the combat
                // wind-up, which counts up.
                if (this.yukiModel.PreJumpingTimer > 0f)
                {
                    if (this.yukiModel.PreJumpingTimer < 4f)
                    {
                        this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.yuki[48];
                    } else if (this.yukiModel.PreJumpingTimer < 8f)
                    {
                        this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.yuki[49];
                    } else
                    {
                        this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.yuki[50];
                    }
                } else
                {
                    this.dashFrame += deltaTimeRate;
                    if (this.dashFrame > 8f)
                    {
                        this.dashFrame -= 8f;
                    }
                    if (this.dashFrame < 4f)
                    {
                        this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.yuki[30];
                    } else
                    {
                        this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.yuki[31];
                    }
                }
            }
            // Sets the rotation back to upright in every state except the flips.
            if (this.yukiModel.behaviorState != YukiModel.BehaviorStates.FLIPPING1 && this.yukiModel.behaviorState != YukiModel.BehaviorStates.FLIPPING2)
            {
                this.angle = 0f;
                Quaternion uprightRotation = this.spriteRenderer.transform.localRotation;
                uprightRotation.eulerAngles = new Vector3(0f, 0f, this.angle);
                this.spriteRenderer.transform.localRotation = uprightRotation;
            }
            // While invulnerable, the integer part of the timer shows the sprite on even values
            // and hides it on odd ones. `DEFEATED` blinks the same way from its frame clock
            // without end.
            if (this.yukiModel.BlinkingInvulnerableTimer > 0f)
            {
                if ((int)this.yukiModel.BlinkingInvulnerableTimer % 2 == 0)
                {
                    this.spriteRenderer.enabled = true;
                } else
                {
                    this.spriteRenderer.enabled = false;
                }
            } else if (this.yukiModel.behaviorState == YukiModel.BehaviorStates.DEFEATED)
            {
                if ((int)this.yukiModel.AnimationFrame % 2 == 0)
                {
                    this.spriteRenderer.enabled = true;
                } else
                {
                    this.spriteRenderer.enabled = false;
                }
            } else
            {
                this.spriteRenderer.enabled = true;
            }
            this.UpdateShadingAndLighting(null, null, false, false, 1f);
        }
    }
}
