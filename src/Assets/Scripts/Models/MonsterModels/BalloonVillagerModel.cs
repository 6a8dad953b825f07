/*
 * Drives one balloon villager in two roles: a scripted non-player character and, for the Dave
 * name, a jousting boss fight against level.chris. Cutscene strings passed to PlayAnimation change
 * the fields that Move reads each step. Those strings set behaviorState, start a velocity chain,
 * or switch on isDaveFighting. While isDaveFighting is true, UpdateDaveCombat runs a timer-driven
 * state machine, and Damage pushes it into INJURED or BLOCKING. The nested BalloonVillagerView
 * reads the same private fields every frame to choose sprites, shading, sword pose, string and
 * tether, so model and view must agree on behaviorState's meaning.
 */
using System;
using UnityEngine;

/// <summary>
/// The same model class serves every villager name; per-name differences live in the constructor,
/// CreatePoppedPieces and the view's sprite selection.
/// </summary>
public class BalloonVillagerModel : MonsterModel
{
    /// <summary>
    /// The hitbox is centred on position: half of this width (0.49) and half of the height (0.55)
    /// are the offsets used in GetHitbox and in every tile obstacle probe.
    /// </summary>
    public const float BALLOON_VILLAGER_WIDTH = 0.98f;
    public const float BALLOON_VILLAGER_HEIGHT = 1.1f;
    public bool facingRight;
    /// <summary>
    /// Seconds into a 4-second hover cycle, kept in [0, 4) by Move; it feeds the sine that bobs the
    /// balloon.
    /// </summary>
    public float hoverFrame;
    /// <summary>
    /// Last vertical nudge added by Move; the view also hands it to the sword view so the sword
    /// follows the same bob.
    /// </summary>
    public float hoverYAdjust;

    /// <summary>
    /// This and the timers below count in fixed-step units: each frame subtracts Time.deltaTime /
    /// Time.fixedDeltaTime, so a value of 28 lasts 28 fixed-step durations whatever the frame rate.
    /// </summary>
    public float PreJoustPauseTimer;

    public float JoustTimer;
    public float InjuredTimer;
    public float StuckTimer;
    public float PostJoustPauseTimer;
    public float BlockingTimer;

    /// <summary>
    /// Set only by the "Portal" command; only the Aerial branch of the view reacts, hiding the
    /// string and using the portal sprite.
    /// </summary>
    public bool isPortal;
    public VillagerNames name;

    /// <summary>
    /// Shared between Move, UpdateDaveCombat, the capability queries and the view, which reaches
    /// this private field through the nested class.
    /// </summary>
    private BehaviorStates behaviorState;
    private bool isDaveSmiling;
    private bool isDaveFighting;

    /// <summary>
    /// One leg of a scripted path: a constant velocity held for a number of seconds.
    /// </summary>
    private class MoveChainParts
    {
        public float velocityX;
        public float velocityY;
        public float seconds;
    }
    /// <summary>
    /// Filled by StartMoveChain and stepped through by Move; currentMoveTime holds the seconds
    /// spent in the current leg.
    /// </summary>
    private MoveChainParts[] moveChain;
    private float currentMoveTime;

    /// <summary>
    /// Chooses between two joust tunings. It starts at 2 and is not reassigned in this class, so
    /// the phase-1 branches apply only if it holds 1.
    /// </summary>
    private int DavePhase = 2;
    /// <summary>
    /// An index of -1 means no move chain is running; Move then leaves velocity to the
    /// behavior-state code.
    /// </summary>
    private int currentMove = -1;

    /// <summary>
    /// When true, Move skips the model hover and the view applies a bob that follows level.chris
    /// instead, plus a drawn rope.
    /// </summary>
    public bool TetheredDirectlyToChris;

    public BalloonVillagerModel(LevelModel level, float startX, float startY, VillagerNames name) : base(level, startX, startY)
    {
        dead = false;
        type = "balloon_villager";
        shadowScale = 1f;
        this.name = name;
        tag = name.ToString();
        // A random start phase keeps several villagers from bobbing in lockstep.
        hoverFrame = UnityEngine.Random.Range(0f, 3.9f);
        // Only Dave gets boss health. At 12 damage per vulnerable hit, 48 hp takes 4 hits, and the
        // mean-mode 64 hp takes 6 (60 after five hits leaves 4).
        if (this.name == VillagerNames.Dave)
        {
            infront = true;
            hp = 48f;
            maxHp = 48f;

            // The null check on gameData lets the villager be built before game data is loaded,
            // keeping the normal 48 hp.
            if (level.gm.gameData != null && level.gm.gameData.IsMeanMode())
            {
                hp = 64f;
                maxHp = 64f;
            }
        }
    }

    /// <summary>
    /// Hits do nothing unless the fight has started. Damage lands only when Dave is STUCK, or in
    /// phase 1 when level.chris is behind him. Other hits clink off, and in phase 2 they also put
    /// him into BLOCKING.
    /// </summary>
    public override void Damage(Pow pow)
    {
        if(!isDaveFighting)
        {
            return;
        }

        // While INJURED, further hits are ignored entirely, so one hit cannot be counted twice
        // during the knockback.
        if (behaviorState != BehaviorStates.INJURED)
        {
            // "Behind" means level.chris is to the right while Dave faces left, or to the left
            // while he faces right.
            if (behaviorState == BehaviorStates.STUCK || (DavePhase == 1 && ((level.chris.position.x > position.x && !facingRight) || (level.chris.position.x < position.x && facingRight))))
            {
                hp -= 12f;
                PlayDamageSound();
                behaviorState = BehaviorStates.INJURED;
                Vector2 injuredVelocity = UnityEngine.Random.insideUnitCircle.normalized;
                // Rerolls random unit vectors until the x sign matches the blow's xforce and |x|
                // <= |y|, giving a knockback within 45 degrees of vertical on the side the blow
                // pushes toward.
                while (Math.Sign(injuredVelocity.x) != Math.Sign(pow.xforce) || Math.Abs(injuredVelocity.x) > Math.Abs(injuredVelocity.y))
                {
                    injuredVelocity = UnityEngine.Random.insideUnitCircle.normalized;
                }
                // Launch speed 40, which UpdateDaveCombat damps by 0.9 per step while INJURED for
                // 42 fixed steps.
                this.velocity = injuredVelocity * 40f;
                this.InjuredTimer = 42f;
            }
            else
            {
                // Checking isPlaying keeps rapid blocked hits from restarting the clink sound over
                // itself.
                if (!view.audioSource.isPlaying)
                {
                    SoundManager.PlaySound(level.gm.soundManager.metalClinkSound, view.audioSource, 0.9f, 1f, 0.95f, 1.05f, true, position);
                }

                // A charge in progress is not interrupted by a block; otherwise Dave stops and
                // faces level.chris for 10 fixed steps.
                if (DavePhase == 2 && behaviorState != BehaviorStates.JOUSTING)
                {
                    behaviorState = BehaviorStates.BLOCKING;
                    facingRight = level.chris.position.x > position.x;
                    velocity = new Vector2(0f, 0f);
                    BlockingTimer = 10f;
                }
            }
        }
    }

    /// <summary>
    /// Builds a fresh view each call; the view reads this model directly.
    /// </summary>
    public override void Draw()
    {
        view = new BalloonVillagerView(this, position.x, position.y);
    }

    /// <summary>
    /// Always active, so the villager is updated even when away from the screen.
    /// </summary>
    public override bool IsActive()
    {
        return true;
    }

    /// <summary>
    /// The doubled width while STUCK widens the target area for hits during the vulnerable window.
    /// </summary>
    public override Rect GetHitbox()
    {
        if (isDaveFighting && behaviorState == BehaviorStates.STUCK)
        {
            // Spans x - 0.98 to x + 0.98, twice the normal width, centred the same way.
            Rect rect = new Rect(position.x - BALLOON_VILLAGER_WIDTH, position.y - 0.55f, BALLOON_VILLAGER_WIDTH * 2f, BALLOON_VILLAGER_HEIGHT);
            return rect;
        }
        else
        {
            Rect rect = new Rect(position.x - 0.49f, position.y - 0.55f, BALLOON_VILLAGER_WIDTH, BALLOON_VILLAGER_HEIGHT);
            return rect;
        }
    }

    /// <summary>
    /// Fighting replaces all scripted behavior; either way FixedUpdateMovement at the end applies
    /// the velocity chosen here.
    /// </summary>
    public override void Move(bool blockControls)
    {
        if (isDaveFighting)
        {
            UpdateDaveCombat();
        }
        else
        {
            // Skipped while tethered because the view then takes its bob from level.chris.
            if (!TetheredDirectlyToChris)
            {
                hoverFrame += Time.deltaTime;
                if (hoverFrame > 4f)
                {
                    hoverFrame -= 4f;
                }
                // Period 4 seconds and peak 1/288 per call. At hoverFrame 1, sin(pi/2) = 1 adds
                // about 0.0035; the adds accumulate, so position drifts up for half the cycle and
                // back down for the other half.
                hoverYAdjust = Mathf.Sin(hoverFrame / 2 * Mathf.PI) / 288f;
                position.y += hoverYAdjust;
            }

            // Both states only turn the villager to face level.chris, flipping as soon as
            // level.chris crosses its x.
            if (behaviorState == BehaviorStates.WATCHING_CHRIS || behaviorState == BehaviorStates.DISTRAUGHT)
            {
                if (level.chris.position.x < position.x)
                {
                    facingRight = false;
                }
                else
                {
                    facingRight = true;
                }
            }
            else if (behaviorState == BehaviorStates.RACING)
            {
                // Constant rightward speed until the finish x, which is further along in mean
                // mode.
                velocity.x = 5.5f;

                float donePos = 130.054f;
                if (level.gm.gameData.IsMeanMode()) { donePos = 147.54f; }

                if (position.x > donePos)
                {
                    velocity = new Vector2(0f, 0f);
                    // Publishes the finish through the global game data so other scripts can
                    // react. Switching to WATCHING_CHRIS also ensures this branch runs only once.
                    level.gm.gameData.global["RacerBalloonFinishedRace"] = "true";
                    PlayAnimation("Watch Chris");
                }
            }

            // A running move chain overrides any velocity set above for this step.
            if (currentMove > -1)
            {
                velocity.x = moveChain[currentMove].velocityX;
                velocity.y = moveChain[currentMove].velocityY;
                currentMoveTime += Time.deltaTime;
                if (currentMoveTime >= moveChain[currentMove].seconds)
                {
                    // Subtracting instead of zeroing carries leftover time into the next leg. With
                    // a 1-second leg and 1.02 elapsed, the next leg starts 0.02 in.
                    currentMoveTime -= moveChain[currentMove].seconds;

                    ++currentMove;
                    if (currentMove >= moveChain.Length)
                    {
                        // After the last leg the villager stops and faces left.
                        currentMove = -1;
                        facingRight = false;
                        velocity.x = 0;
                        velocity.y = 0;
                    }
                }
            }
        }

        FixedUpdateMovement();
    }

    /// <summary>
    /// Boss state machine, advanced once per Move call. Every state but INJURED returns to
    /// PREPARING_TO_JOUST when its timer runs out, and defeat is checked only there.
    /// </summary>
    void UpdateDaveCombat()
    {
        // Dave approaches a band 0.2 tall around level.chris's hitbox centre and within 4 units
        // sideways, then starts a joust.
        if (behaviorState == BehaviorStates.PREPARING_TO_JOUST)
        {
            if (position.x < level.chris.position.x)
            {
                facingRight = true;
            }
            else
            {
                facingRight = false;
            }

            // Uses the hitbox centre rather than position so Dave lines up with the middle of
            // level.chris's body.
            float chrisY = level.chris.GetHitbox(false).center.y;
            if (position.y > chrisY - 0.1 && position.y < chrisY + 0.1 && position.x < level.chris.position.x + 4 && position.x > level.chris.position.x - 4)
            {
                behaviorState = BehaviorStates.JOUSTING;
                velocity = new Vector2(0f, 0f);
                // The charge itself begins only after this 28-step wind-up, counted in the
                // JOUSTING branch.
                PreJoustPauseTimer = 28f;

                SoundManager.PlaySound(level.gm.soundManager.superBounceStartSound, view.audioSource, 0.45f, 0.45f, 1.7f, 1.7f, true, position);
            }
            else
            {
                // Moves at 4 units per second on each axis toward the band, and stops on an axis
                // once inside it.
                if (position.y < chrisY - 0.1)
                {
                    velocity.y = 4;
                }
                else if (position.y > chrisY + 0.1)
                {
                    velocity.y = -4;
                }
                else
                {
                    velocity.y = 0f;
                }

                if (position.x <= level.chris.position.x - 4)
                {
                    velocity.x = 4;
                }
                else if (position.x >= level.chris.position.x + 4)
                {
                    velocity.x = -4;
                }
                else
                {
                    velocity.x = 0f;
                }
            }

            // Records that horizontal blocking has already chosen a vertical detour, so the
            // vertical check below does not also force a sideways move.
            bool isDetouringVertically = false;
            // Probes just past the left or right edge, only on the side Dave is moving toward.
            if ((level.tiles.getObstacle(position.x + 0.49f, position.y, true, true, false) && velocity.x > 0) ||
                (level.tiles.getObstacle(position.x - 0.49f, position.y, true, true, false) && velocity.x < 0))
            {
                velocity.x = 0f;

                // A horizontal blockage becomes a vertical move toward level.chris's height; at
                // equal height it goes up.
                if (position.y <= chrisY)
                {
                    velocity.y = 4f;
                }
                else
                {
                    velocity.y = -4f;
                }

                isDetouringVertically = true;
            }

            // If the vertical move is blocked, Dave slides sideways toward level.chris, unless
            // that sideways move was itself blocked a moment ago.
            if ((level.tiles.getObstacle(position.x, position.y - 0.55f, true, true, false) && velocity.y < 0) ||
                (level.tiles.getObstacle(position.x, position.y + 0.55f, true, true, false) && velocity.y > 0))
            {
                velocity.y = 0f;
                if (!isDetouringVertically)
                {
                    if (position.x <= level.chris.position.x)
                    {
                        velocity.x = 4f;
                    }
                    else
                    {
                        velocity.x = -4f;
                    }
                }
            }
        }
        else if (behaviorState == BehaviorStates.JOUSTING)
        {
            if (PreJoustPauseTimer > 0f)
            {
                // Once the wind-up hits zero, the charge length is set in the same step: 28 steps
                // in phase 1, 100 in phase 2.
                PreJoustPauseTimer -= Time.deltaTime / Time.fixedDeltaTime;

                if (PreJoustPauseTimer <= 0f)
                {
                    PreJoustPauseTimer = 0f;

                    if (DavePhase == 1)
                    {
                        JoustTimer = 28f;
                    }
                    else
                    {
                        JoustTimer = 100f;
                    }

                    SoundManager.PlaySound(level.gm.soundManager.propulsionKickSound, view.audioSource, 0.5f, 0.5f, 1.5f, 1.5f, true, position);
                }
            }
            else
            {
                // The direction was fixed by facingRight while preparing; the charge does not
                // steer.
                if (facingRight)
                {
                    velocity.x = 11;
                    if (level.gm.gameData.IsMeanMode()) { velocity.x = 14; }
                }
                else
                {
                    velocity.x = -11;
                    if (level.gm.gameData.IsMeanMode()) { velocity.x = -14; }
                }

                // At speed 11 and 100 steps the charge can run far, so it usually ends on a wall
                // rather than on this timer.
                JoustTimer -= Time.deltaTime / Time.fixedDeltaTime;

                if (JoustTimer < 0f)
                {
                    JoustTimer = 0f;

                    // Phase 1 rests twice as long after a charge (48 steps versus 24).
                    behaviorState = BehaviorStates.POST_JOUST_PAUSING;
                    PostJoustPauseTimer = 24f;

                    if (DavePhase == 1)
                    {
                        PostJoustPauseTimer = 48f;
                    }
                }
                else
                {
                    // Two puffs per step from the same bitmap point, thrown backward at 66% and
                    // 75% of the charge speed.
                    ThrowOffAirPuff(new Vector2(1027f, 936f), -velocity.x * 0.66f, 0.2f);
                    ThrowOffAirPuff(new Vector2(1027f, 936f), -velocity.x * 0.75f, 0.2f);

                    bool facingObstacle = false;
                    if (level.tiles.getObstacle(position.x + 0.49f, position.y, true, true, false) && velocity.x > 0)
                    {
                        facingObstacle = true;
                    }
                    if (level.tiles.getObstacle(position.x - 0.49f, position.y, true, true, false) && velocity.x < 0)
                    {
                        facingObstacle = true;
                    }

                    // Only a wall in the direction of travel counts.
                    if (facingObstacle)
                    {
                        // In phase 2 a wall hit makes Dave STUCK, the state in which Damage lands.
                        // It lasts 144 steps, or 32 in mean mode. In phase 1 he just halts until
                        // the joust timer expires.
                        if (DavePhase == 2)
                        {
                            StuckTimer = 144f;
                            if (level.gm.gameData.IsMeanMode()) { StuckTimer = 32f; }
                            JoustTimer = 0f;
                            velocity = new Vector2(0f, 0f);
                            behaviorState = BehaviorStates.STUCK;
                            SoundManager.PlaySound(level.gm.soundManager.snowStep1Sound, view.audioSource, 1f, 1f, 0.5f, 0.5f, true, position);
                        }
                        else
                        {
                            velocity = new Vector2(0f, 0f);
                        }
                    }
                }
            }
        }
        else if (behaviorState == BehaviorStates.POST_JOUST_PAUSING)
        {
            // Velocity is held at zero each step so no outside push moves him during the pause.
            velocity = new Vector2(0f, 0f);
            PostJoustPauseTimer -= Time.deltaTime / Time.fixedDeltaTime;
            if (PostJoustPauseTimer <= 0f)
            {
                PostJoustPauseTimer = 0f;
                behaviorState = BehaviorStates.PREPARING_TO_JOUST;
            }
        }
        else if (behaviorState == BehaviorStates.STUCK)
        {
            velocity = new Vector2(0f, 0f);
            StuckTimer -= Time.deltaTime / Time.fixedDeltaTime;
            if (StuckTimer <= 0f)
            {
                StuckTimer = 0f;
                behaviorState = BehaviorStates.PREPARING_TO_JOUST;
            }
        }
        else if (behaviorState == BehaviorStates.BLOCKING)
        {
            // Keeps facing level.chris each step of the 10-step block.
            velocity = new Vector2(0f, 0f);
            facingRight = level.chris.position.x > position.x;

            BlockingTimer -= Time.deltaTime / Time.fixedDeltaTime;
            if (BlockingTimer <= 0f)
            {
                BlockingTimer = 0f;
                behaviorState = BehaviorStates.PREPARING_TO_JOUST;
            }
        }
        else if (behaviorState == BehaviorStates.INJURED)
        {
            // Each wall check flips only the velocity component heading into the wall, so the
            // knockback bounces around tiles.
            if (level.tiles.getObstacle(position.x + 0.49f, position.y, true, true, false) && velocity.x > 0)
            {
                velocity.x *= -1;
                SoundManager.PlaySound(level.gm.soundManager.lightBounceSound, view.audioSource2, 0.4f, 0.6f, 0.95f, 1.05f, true, position);
            }
            if (level.tiles.getObstacle(position.x - 0.49f, position.y, true, true, false) && velocity.x < 0)
            {
                velocity.x *= -1;
                SoundManager.PlaySound(level.gm.soundManager.lightBounceSound, view.audioSource2, 0.4f, 0.6f, 0.95f, 1.05f, true, position);
            }
            if (level.tiles.getObstacle(position.x, position.y - 0.55f, true, true, false) && velocity.y < 0)
            {
                velocity.y *= -1;
                SoundManager.PlaySound(level.gm.soundManager.lightBounceSound, view.audioSource2, 0.4f, 0.6f, 0.95f, 1.05f, true, position);
            }
            if (level.tiles.getObstacle(position.x, position.y + 0.55f, true, true, false) && velocity.y > 0)
            {
                velocity.y *= -1;
                SoundManager.PlaySound(level.gm.soundManager.lightBounceSound, view.audioSource2, 0.4f, 0.6f, 0.95f, 1.05f, true, position);
            }
            // Damping of 0.9 per step; from speed 40, after 10 steps about 40 * 0.35, roughly 14,
            // remains.
            velocity *= 0.9f;

            InjuredTimer -= Time.deltaTime / Time.fixedDeltaTime;
            if (InjuredTimer <= 0f)
            {
                InjuredTimer = 0f;
                behaviorState = BehaviorStates.PREPARING_TO_JOUST;

                // Defeat is checked only after the knockback finishes, so the last hit still plays
                // its full injured bounce first.
                if (hp <= 0)
                {
                    isDaveFighting = false;
                    level.StartVictoryScript();
                }
            }
        }
    }

    public override void OnDamageChris()
    {
    }

    /// <summary>
    /// JOUSTING counts only while fighting. PREPARING_TO_JOUST counts regardless of isDaveFighting.
    /// </summary>
    public override bool CanHurtChris()
    {
        if ((isDaveFighting && behaviorState == BehaviorStates.JOUSTING) ||
            behaviorState == BehaviorStates.PREPARING_TO_JOUST)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Dispatches cutscene commands by string. Unknown strings fall through and do nothing.
    /// </summary>
    public override void PlayAnimation(string animationName)
    {
        // "Idle" also ends the boss fight and stops motion.
        if (animationName == "Idle")
        {
            isDaveFighting = false;
            behaviorState = BehaviorStates.IDLE;
            velocity = new Vector2(0f, 0f);
        }
        else if (animationName == "Turn Left")
        {
            facingRight = false;
        }
        else if (animationName == "Turn Right")
        {
            facingRight = true;
        }
        else if (animationName == "Watch Chris")
        {
            behaviorState = BehaviorStates.WATCHING_CHRIS;
        }
        else if (animationName == "Distraught")
        {
            behaviorState = BehaviorStates.DISTRAUGHT;
        }
        else if (animationName == "Hide String")
        {
            ((BalloonVillagerView)view).HideString();
        }
        else if (animationName == "Show String")
        {
            ((BalloonVillagerView)view).ShowString();
        }
        else if (animationName.StartsWith("Move"))
        {
            // Substring(5) drops "Move" and the separator after it. "Move|2|0|1.5|0|1|0.5" yields
            // the legs (2, 0, 1.5 s) and (0, 1, 0.5 s).
            StartMoveChain(animationName.Substring(5).Split('|'));
        }
        else if (animationName == "Smile")
        {
            isDaveSmiling = true;
        }
        else if(animationName == "Fight")
        {
            // Starts the boss fight; Move routes to UpdateDaveCombat from the next step.
            isDaveFighting = true;
            behaviorState = BehaviorStates.PREPARING_TO_JOUST;
        }
        else if (animationName == "Pop")
        {
            // Removes the monster first, then spawns the pieces from the still-valid position and
            // plays a global sound, since the view's own audio is going away.
            level.RemoveMonster(this);
            level.CleanRemovedMonsters();
            CreatePoppedPieces();
            level.gm.soundManager.PlayGlobalSound(level.gm.soundManager.popSound, 1f, 1f, 1f, 1f, true);
        }
        else if (animationName == "Race")
        {
            behaviorState = BehaviorStates.RACING;
            facingRight = true;
        }
        else if (animationName == "Behind")
        {
            // Moves both the body and its string to a far sorting layer so they draw behind the
            // scene.
            view.spriteRenderer.sortingLayerName = "FarDecorations";
            ((BalloonVillagerView)view).stringView.stringRenderer.sortingLayerName = "FarDecorations";
        }
        else if (animationName == "Portal")
        {
            this.isPortal = true;
        }
        else if(animationName == "Struggle")
        {
            behaviorState = BehaviorStates.STRUGGLING;
        }
        else if(animationName == "TetherDirectlyToChris")
        {
            // Creates a rope GameObject owned by the view. Its two ends are updated each frame in
            // the view's Update and destroyed on "Untether" or Undraw.
            TetheredDirectlyToChris = true;
            Color tetherColor = new Color(0.2f, 0.2f, 0.2f);
            // A dark grey tinted by the ambient light at level.chris, so the rope matches the
            // lighting of what it hangs from.
            tetherColor *= level.chrisAmbientLightColor;

            BalloonVillagerView balloonView = (BalloonVillagerView)view;
            balloonView.DirectTetherPrefab = new GameObject("rope");
            balloonView.DirectTetherRenderer = balloonView.DirectTetherPrefab.AddComponent<LineRenderer>();
            balloonView.DirectTetherRenderer.material = Singleton<GameMaster>.Instance.spriteManager.materials.particleAlphaPremultiply;
            balloonView.DirectTetherRenderer.startColor = tetherColor;
            balloonView.DirectTetherRenderer.endColor = tetherColor;
            balloonView.DirectTetherRenderer.startWidth = 0.015f;
            balloonView.DirectTetherRenderer.endWidth = 0.015f;
            balloonView.DirectTetherRenderer.sortingLayerName = "Spells Behind";
            // The two points are the balloon and level.chris's attach point.
            balloonView.DirectTetherRenderer.positionCount = 2;
        }
        else if(animationName == "Untether")
        {
            // Undoes the tether, restores the normal string and returns to IDLE.
            TetheredDirectlyToChris = false;
            BalloonVillagerView balloonView = (BalloonVillagerView)view;
            if (balloonView.DirectTetherPrefab != null)
            {
                UnityEngine.Object.Destroy(balloonView.DirectTetherPrefab);
            }
            ((BalloonVillagerView)view).ShowString();
            behaviorState = BehaviorStates.IDLE;
        }
    }

    /// <summary>
    /// Reads the parts as triples of velocityX, velocityY and seconds, then starts at leg 0 with
    /// whatever currentMoveTime holds.
    /// </summary>
    private void StartMoveChain(string[] moveParts)
    {
        // Integer division sizes the array by complete triples, so six parts make two legs.
        moveChain = new MoveChainParts[moveParts.Length / 3];
        for(int i = 0; i < moveParts.Length; i += 3)
        {
            MoveChainParts parts = new MoveChainParts();
            parts.velocityX = Util.ParseFloat(moveParts[i]);
            parts.velocityY = Util.ParseFloat(moveParts[i + 1]);
            parts.seconds = Util.ParseFloat(moveParts[i + 2]);
            moveChain[i / 3] = parts;
        }
        currentMove = 0;
    }

    public override void Deactivate()
    {

    }

    /// <summary>
    /// The sharpness reported to colliders changes with the fight: BLUNT during it, BOUNCY
    /// otherwise.
    /// </summary>
    public override MonsterModel.Sharpness GetSharpness()
    {
        if (isDaveFighting)
        {
            return MonsterModel.Sharpness.BLUNT;
        }
        else
        {
            return MonsterModel.Sharpness.BOUNCY;
        }
    }

    /// <summary>
    /// Spawns one faint, growing, fading air puff at a point on the sprite bitmap, moving at the
    /// given velocity with small random jitter.
    /// </summary>
    public void ThrowOffAirPuff(Vector2 bitmapStart, float velocityX, float velocityY)
    {
        string tag = "Air Puff";
        Vector2 hit = Util.ConvertBitmapPointToWorldPoint(view.spriteRenderer, bitmapStart, true);
        // A result of exactly (0, 0) is treated as "no point" and nothing is spawned.
        if (hit.x != 0 || hit.y != 0)
        {
            ParticleModel pp = new ParticleModel(tag, level, hit.x, hit.y);
            pp.checkCollisions = false;
            pp.velocity.x = velocityX + UnityEngine.Random.Range(-0.1f, 0.1f);
            pp.velocity.y = velocityY + UnityEngine.Random.Range(-0.1f, 0.1f);
            pp.ay = UnityEngine.Random.Range(0f, 0.2f);
            // Lives 5 to 15 units, and grows by 1.25 in scale each update from 0.1.
            pp.timeToLive = 10f + UnityEngine.Random.Range(-5f, 5f);
            pp.fadeOut = true;
            pp.scale = 0.1f;
            pp.multiplyScale = 1.25f;
            pp.alpha = 0.2f;
            pp.rotation = UnityEngine.Random.Range(0, 360);
            level.AddParticle(pp);
        }
    }

    public override int GetBossPortraitIndex()
    {
        return 1;
    }

    /// <summary>
    /// Shared by model and view; some states (WATCHING_CHRIS, DISTRAUGHT, RACING, STRUGGLING) are
    /// set only by PlayAnimation commands.
    /// </summary>
    private enum BehaviorStates
    {
        IDLE,
        WATCHING_CHRIS,
        PREPARING_TO_JOUST,
        JOUSTING,
        STUCK,
        INJURED,
        POST_JOUST_PAUSING,
        BLOCKING,
        RACING,
        DISTRAUGHT,
        STRUGGLING
    }

    /// <summary>
    /// Blocks spells only during the boss fight.
    /// </summary>
    public override bool BlocksSpells()
    {
        if (isDaveFighting)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// The calm scripted states are immune to lightning; every other state, including STRUGGLING
    /// and all combat states, can be struck.
    /// </summary>
    public override bool CanBeLightninged()
    {
        if (behaviorState == BehaviorStates.IDLE
            || behaviorState == BehaviorStates.WATCHING_CHRIS
            || behaviorState == BehaviorStates.RACING
            || behaviorState == BehaviorStates.DISTRAUGHT)
            return false;

        return true;
    }

    /// <summary>
    /// Pop debris: Dave gets his own pieces and helmet, and every other name uses the Sensei pieces
    /// and hat.
    /// </summary>
    public void CreatePoppedPieces()
    {
        if (name == VillagerNames.Dave)
        {
            ParticleModel p = new ParticleModel("Popped Dave Piece", level, position.x + 0.55f, position.y + 0.82500005f);
            p.checkCollisions = true;
            // Random.Range with int arguments excludes the top value, so these speeds are whole
            // numbers 5 to 14 and 8 to 19.
            p.velocity.x = UnityEngine.Random.Range(5, 15);
            p.velocity.y = UnityEngine.Random.Range(8, 20);
            p.scale = 1.5f;
            level.AddParticle(p);

            ParticleModel p2 = new ParticleModel("Popped Dave Piece2", level, position.x - 0.55f, position.y + 0.66f);
            p2.checkCollisions = true;
            p2.velocity.x = -UnityEngine.Random.Range(5, 15);
            p2.velocity.y = UnityEngine.Random.Range(8, 20);
            p2.scale = 1.5f;
            level.AddParticle(p2);

            ParticleModel p3 = new ParticleModel("Popped Dave Piece3", level, position.x, position.y + 0.33f);
            p3.checkCollisions = true;
            // The integer range gives -3 to 2, so the centre piece drifts slightly and starts with
            // no upward speed.
            p3.velocity.x = UnityEngine.Random.Range(-3, 3);
            p3.velocity.y = 0f;
            p3.scale = 1.5f;
            level.AddParticle(p3);

            // The headgear starts at the top of the body height and rises gently at 2.
            ParticleModel p4 = new ParticleModel("Dave Helmet", level, position.x, position.y + BalloonVillagerModel.BALLOON_VILLAGER_HEIGHT);
            p4.checkCollisions = true;
            p4.velocity.x = 0f;
            p4.velocity.y = 2f;
            level.AddParticle(p4);
        }
        else
        {
            ParticleModel p = new ParticleModel("Popped Sensei Piece", level, position.x + 0.55f, position.y + 0.82500005f);
            p.checkCollisions = true;
            p.velocity.x = UnityEngine.Random.Range(5, 15);
            p.velocity.y = UnityEngine.Random.Range(8, 20);
            p.scale = 1.5f;
            level.AddParticle(p);

            ParticleModel p2 = new ParticleModel("Popped Sensei Piece2", level, position.x - 0.55f, position.y + 0.66f);
            p2.checkCollisions = true;
            p2.velocity.x = -UnityEngine.Random.Range(5, 15);
            p2.velocity.y = UnityEngine.Random.Range(8, 20);
            p2.scale = 1.5f;
            level.AddParticle(p2);

            ParticleModel p3 = new ParticleModel("Popped Sensei Piece3", level, position.x, position.y + 0.33f);
            p3.checkCollisions = true;
            p3.velocity.x = UnityEngine.Random.Range(-3, 3);
            p3.velocity.y = 0f;
            p3.scale = 1.5f;
            level.AddParticle(p3);

            ParticleModel p4 = new ParticleModel("Sensei Hat", level, position.x, position.y + BalloonVillagerModel.BALLOON_VILLAGER_HEIGHT);
            p4.checkCollisions = true;
            p4.velocity.x = 0f;
            p4.velocity.y = 2f;
            level.AddParticle(p4);
        }
    }

    /// <summary>
    /// Selects sprite, shading, sword, boss stats and pop debris per villager.
    /// </summary>
    public enum VillagerNames
    {
        Guard,
        Dave,
        Helio,
        Baker,
        Librarian,
        Musician,
        Tailor,
        Kid,
        Orange,
        Yellow,
        Green,
        Blue,
        Purple,
        Pink,
        Sensei,
        Cartographer,
        Aerial,
        Red,
        Dispatcher
    }

    /// <summary>
    /// Per-frame view for the model: it reads the model's private state to choose the sprite,
    /// shading, sword pose, string and tether, and interpolates the position.
    /// </summary>
    private class BalloonVillagerView : MonsterView
    {
        private BalloonVillagerModel balloonVillagerModel;

        /// <summary>
        /// Frame counter in fixed-step units, shared by the Yellow, Sensei, Aerial and Dave-stuck
        /// animations.
        /// </summary>
        public float frame;
        public BalloonStringView stringView;
        public BalloonSwordView swordView;
        /// <summary>
        /// When true, stringView has been undrawn and must not be updated or undrawn again.
        /// </summary>
        public bool stringHidden;

        /// <summary>
        /// Transition timers for the Aerial start and stop animation, each 12 steps long.
        /// </summary>
        private float wasMovingTimer;
        private float wasStoppedTimer;

        public GameObject DirectTetherPrefab;
        public LineRenderer DirectTetherRenderer;
        /// <summary>
        /// Reused each frame to pass the rope's two end points to the LineRenderer.
        /// </summary>
        private Vector3[] DirectTetherPositions = new Vector3[2];

        public BalloonVillagerView(BalloonVillagerModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY)
        {
            balloonVillagerModel = monsterModel;
            // The string is made at once for every villager; the sword only for Dave and Guard.
            stringView = new BalloonStringView(monsterModel.level, startX, startY, monsterModel, spriteRenderer);

            if (balloonVillagerModel.name == VillagerNames.Dave || balloonVillagerModel.name == VillagerNames.Guard)
            {
                // The last argument tells the sword view whether it belongs to Dave.
                swordView = new BalloonSwordView(monsterModel.level, startX, startY, monsterModel, spriteRenderer, balloonVillagerModel.name == VillagerNames.Dave);
            }

            // The Sensei opts out of highlight tinting and uses forceHighlightAlpha and an
            // eye-glow shadow shading instead.
            if (balloonVillagerModel.name == VillagerNames.Sensei)
            {
                tintHighlights = false;
            }
        }

        /// <summary>
        /// Undraws the string and marks it hidden, so Update and Undraw skip it from then on.
        /// </summary>
        public void HideString()
        {
            stringHidden = true;
            stringView.Undraw();
        }

        /// <summary>
        /// Builds a fresh string at the current prefab position, since the old one was undrawn.
        /// </summary>
        public void ShowString()
        {
            stringHidden = false;
            stringView = new BalloonStringView(monsterModel.level, monsterPrefab.transform.position.x, monsterPrefab.transform.position.y, monsterModel, spriteRenderer);
        }

        public override void Update()
        {
            // Frame-rate scaling factor: 1 when the frame took one fixed step, 2 when it took two,
            // and so on.
            float deltaTimeProportion = Time.deltaTime / Time.fixedDeltaTime;

            // The interpolated position is set before any offset, so the tether bob and the stuck
            // nudge below apply on top of it each frame.
            monsterPrefab.transform.position = monsterModel.GetInterpolatedUpdatePosition();

            if (balloonVillagerModel.TetheredDirectlyToChris)
            {
                // While tethered, the bob uses level.chris's suspended hover phase with amplitude
                // 0.1, so balloon and rope move together.
                float myHoverOffset = Mathf.Sin(monsterModel.level.chris.chrisView.suspendedHoverFrame / 2f * Mathf.PI) / 10f;
                Vector2 pos = monsterPrefab.transform.position;
                pos.y += myHoverOffset;
                monsterPrefab.transform.position = pos;
            }

            // The sprite is flipped when facing right.
            if (balloonVillagerModel.facingRight)
            {
                spriteRenderer.flipX = true;
            }
            else
            {
                spriteRenderer.flipX = false;
            }

            // Each name sets the sprite and shading for this frame; a null shading is passed on
            // unchanged to UpdateShadingAndLighting.
            string shading = null;
            string shadowShading = null;
            if (balloonVillagerModel.name == VillagerNames.Guard)
            {
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.balloonVillager[0];
                shading = "BalloonGuard";
            }
            else if (balloonVillagerModel.name == VillagerNames.Dave)
            {
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.balloonVillager[1];

                if (balloonVillagerModel.isDaveSmiling)
                {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.balloonVillager[23];
                }

                shading = "BalloonGuard";
                if (balloonVillagerModel.isDaveFighting)
                {
                    // The fight sprite and shading replace the normal or smiling sprite set just
                    // above.
                    UpdateDaveCombat(out shading);
                }
            }
            else if (balloonVillagerModel.name == VillagerNames.Baker)
            {
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.balloonVillager[2];

                if (balloonVillagerModel.behaviorState == BehaviorStates.DISTRAUGHT)
                {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.balloonVillager[55];
                }

                shading = "BalloonBakerIdle";
            }
            else if (balloonVillagerModel.name == VillagerNames.Kid)
            {
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.balloonVillager[3];
                shading = "BalloonShadow";
            }
            else if (balloonVillagerModel.name == VillagerNames.Librarian)
            {
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.balloonVillager[4];
                shading = "BalloonShadow";
            }
            else if (balloonVillagerModel.name == VillagerNames.Musician)
            {
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.balloonVillager[5];
            }
            else if (balloonVillagerModel.name == VillagerNames.Tailor)
            {
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.balloonVillager[7];
                shading = "BalloonShadow";
            }
            else if (balloonVillagerModel.name == VillagerNames.Blue)
            {
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.balloonVillager[8];
                if (balloonVillagerModel.behaviorState == BehaviorStates.STRUGGLING)
                {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.balloonVillager[56];
                }

                shading = "BalloonShadow";
            }
            else if (balloonVillagerModel.name == VillagerNames.Green)
            {
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.balloonVillager[9];
                if (balloonVillagerModel.behaviorState == BehaviorStates.STRUGGLING)
                {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.balloonVillager[57];
                }

                shading = "BalloonShadow";
            }
            else if (balloonVillagerModel.name == VillagerNames.Orange)
            {
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.balloonVillager[10];
                if (balloonVillagerModel.behaviorState == BehaviorStates.STRUGGLING)
                {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.balloonVillager[58];
                }

                shading = "BalloonShadow";
            }
            else if (balloonVillagerModel.name == VillagerNames.Red)
            {
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.balloonVillager[62];
                shading = "BalloonShadow";
            }
            else if (balloonVillagerModel.name == VillagerNames.Dispatcher)
            {
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.balloonVillager[63];
            }
            else if (balloonVillagerModel.name == VillagerNames.Pink)
            {
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.balloonVillager[11];
                if (balloonVillagerModel.behaviorState == BehaviorStates.STRUGGLING)
                {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.balloonVillager[59];
                }

                shading = "BalloonShadow";
            }
            else if (balloonVillagerModel.name == VillagerNames.Purple)
            {
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.balloonVillager[12];
                if (balloonVillagerModel.behaviorState == BehaviorStates.STRUGGLING)
                {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.balloonVillager[60];
                }

                shading = "BalloonShadow";
            }
            else if (balloonVillagerModel.name == VillagerNames.Yellow)
            {
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.balloonVillager[13];
                // Cycles three distraught sprites over a 24-step loop: steps 0 to 8, 8 to 16 and
                // 16 to 24.
                if (balloonVillagerModel.behaviorState == BehaviorStates.DISTRAUGHT)
                {
                    frame += deltaTimeProportion;
                    if (frame % 24f < 8f)
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.balloonVillager[34];
                    }
                    else if (frame % 24f < 16f)
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.balloonVillager[35];
                    }
                    else
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.balloonVillager[36];
                    }
                }
                // Checked after the distraught animation, so STRUGGLING takes priority if both
                // apply.
                if (balloonVillagerModel.behaviorState == BehaviorStates.STRUGGLING)
                {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.balloonVillager[61];
                }

                shading = "BalloonShadow";
            }
            else if (balloonVillagerModel.name == VillagerNames.Helio)
            {
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.balloonVillager[14];
            }
            else if (balloonVillagerModel.name == VillagerNames.Sensei)
            {
                frame += deltaTimeProportion;

                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.balloonVillager[33];

                // A 48-step ping-pong of eye glow: levels 1, 2, 3, then 2 again, 12 steps each.
                if (frame % 48 < 12)
                {
                    shadowShading = "BalloonSenseiEyeGlow1";
                }
                else if (frame % 48f < 24f)
                {
                    shadowShading = "BalloonSenseiEyeGlow2";
                }
                else if (frame % 48f < 36f)
                {
                    shadowShading = "BalloonSenseiEyeGlow3";
                }
                else
                {
                    shadowShading = "BalloonSenseiEyeGlow2";
                }

                forceHighlightAlpha = 0.5f;
            }
            else if (balloonVillagerModel.name == VillagerNames.Cartographer)
            {
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.balloonVillager[37];
            }
            else if (balloonVillagerModel.name == VillagerNames.Aerial)
            {
                //ANIMATIONS
                shading = "Aerial";
                frame += deltaTimeProportion;

                // "Moving" means a horizontal speed of at least 3; below that, the idle cycle
                // plays.
                bool isMovingAlongLevel = Math.Abs(balloonVillagerModel.velocity.x) >= 3f;

                if (isMovingAlongLevel)
                {
                    // While moving, the stop timer counts down first, playing two 6-step start
                    // sprites before the 60-step loop of ten sprites (6 steps each).
                    wasMovingTimer = 12f;

                    if (wasStoppedTimer > 0f)
                    {
                        wasStoppedTimer -= deltaTimeProportion;
                        if (wasStoppedTimer > 6f)
                        {
                            spriteRenderer.sprite = monsterModel.level.gm.spriteManager.balloonVillager[53];
                        }
                        else
                        {
                            spriteRenderer.sprite = monsterModel.level.gm.spriteManager.balloonVillager[52];
                        }
                    }
                    else if (frame % 60 < 6)
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.balloonVillager[42];
                    }
                    else if (frame % 60 < 12)
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.balloonVillager[43];
                    }
                    else if (frame % 60 < 18)
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.balloonVillager[44];
                    }
                    else if (frame % 60 < 24)
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.balloonVillager[45];
                    }
                    else if (frame % 60 < 30)
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.balloonVillager[46];
                    }
                    else if (frame % 60 < 36)
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.balloonVillager[47];
                    }
                    else if (frame % 60 < 42)
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.balloonVillager[48];
                    }
                    else if (frame % 60 < 48)
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.balloonVillager[49];
                    }
                    else if (frame % 60 < 54)
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.balloonVillager[50];
                    }
                    else
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.balloonVillager[51];
                    }
                }
                else
                {
                    // The reverse transition when stopping: two 6-step sprites in the other order,
                    // then the 24-step idle loop of four sprites.
                    wasStoppedTimer = 12f;

                    if (wasMovingTimer > 0f)
                    {
                        wasMovingTimer -= deltaTimeProportion;
                        if (wasMovingTimer > 6f)
                        {
                            spriteRenderer.sprite = monsterModel.level.gm.spriteManager.balloonVillager[52];
                        }
                        else
                        {
                            spriteRenderer.sprite = monsterModel.level.gm.spriteManager.balloonVillager[53];
                        }
                    }
                    else if (frame % 24 < 6)
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.balloonVillager[38];
                    }
                    else if (frame % 24f < 12f)
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.balloonVillager[39];
                    }
                    else if (frame % 24f < 18f)
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.balloonVillager[40];
                    }
                    else
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.balloonVillager[41];
                    }
                }

                // Portal mode overrides whatever animation frame was chosen, and the string is
                // hidden or restored to match isPortal.
                if (balloonVillagerModel.isPortal)
                {
                    if (!stringHidden)
                    {
                        HideString();
                    }

                    //special sprite when he's a portal
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.balloonVillager[54];
                }
                else
                {
                    if (stringHidden)
                    {
                        ShowString();
                    }
                }
            }

            // Passing the model's hover nudge lets the sword bob with the body.
            if(swordView != null)
            {
                swordView.Update(balloonVillagerModel.hoverYAdjust);
            }

            //slight offset when he's stuck, because the string is offset
            if (balloonVillagerModel.behaviorState == BehaviorStates.STUCK && frame >= 9f)
            {
                // Uses the shared frame, which in the STUCK state is the counter UpdateDaveCombat
                // cycles over 32 steps.
                Vector3 pos = monsterPrefab.transform.position;

                if (balloonVillagerModel.facingRight)
                {
                    pos.x -= 0.1f;
                }
                else
                {
                    pos.x += 0.1f;
                }
                monsterPrefab.transform.position = pos;
            }

            // Applied after the sprite is final so the shading matches this frame's sprite.
            UpdateShadingAndLighting(shadowShading, shading, false, false);

            if (!stringHidden)
            {
                stringView.Update();
            }

            // The rope runs from 0.6 below the balloon to a point 2.12 above level.chris, shifted
            // 0.38 toward the side level.chris faces.
            if(DirectTetherPrefab != null)
            {
                DirectTetherPositions[0] = monsterPrefab.transform.position + new Vector3(0f, -0.6f);
                DirectTetherPositions[1] = monsterModel.level.chris.chrisView.chrisPrefab.transform.position + new Vector3(monsterModel.level.chris.FacingRight ? 0.38f : -0.38f, 2.12f);
                DirectTetherRenderer.SetPositions(DirectTetherPositions);
            }

        }

        /// <summary>
        /// Cleans up every child the view created: string (unless already undrawn by HideString),
        /// sword and rope.
        /// </summary>
        public override void Undraw()
        {
            base.Undraw();
            if (!stringHidden)
            {
                stringView.Undraw();
            }
            if(swordView != null)
            {
                swordView.Undraw();
            }
            if(DirectTetherPrefab != null)
            {
                UnityEngine.Object.Destroy(DirectTetherPrefab);
            }
        }

        /// <summary>
        /// Picks Dave's fight sprite, sword pose and shading from behaviorState; shadingOverride is
        /// always assigned first, so callers get "BalloonGuard" unless a state changes it.
        /// </summary>
        private void UpdateDaveCombat(out string shadingOverride)
        {
            float deltaTimeProportion = Time.deltaTime / Time.fixedDeltaTime;

            shadingOverride = "BalloonGuard";
            // REST is the default for any state not matched below.
            swordView.swordPosition = BalloonSwordView.Positions.REST;

            // The three waiting states share one sprite and the READY sword.
            if (balloonVillagerModel.behaviorState == BehaviorStates.PREPARING_TO_JOUST || 
                balloonVillagerModel.behaviorState == BehaviorStates.POST_JOUST_PAUSING || 
                balloonVillagerModel.behaviorState == BehaviorStates.BLOCKING)
            {
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.balloonVillager[24];
                swordView.swordPosition = BalloonSwordView.Positions.READY;
            }
            else if (balloonVillagerModel.behaviorState == BehaviorStates.JOUSTING)
            {
                // During the wind-up the waiting sprite stays; the charge sprite appears once the
                // pause ends, while the sword is already in JOUST.
                if (balloonVillagerModel.PreJoustPauseTimer > 0)
                {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.balloonVillager[24];
                }
                else
                {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.balloonVillager[26];
                }
                swordView.swordPosition = BalloonSwordView.Positions.JOUST;
            }
            else if (balloonVillagerModel.behaviorState == BehaviorStates.INJURED)
            {
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.balloonVillager[25];
                shadingOverride = "DaveInjured";
            }
            else if (balloonVillagerModel.behaviorState == BehaviorStates.STUCK)
            {
                // A 32-step loop: 9 steps on the first stuck sprite, then 23 on the injured-shaded
                // one. Frame 9 onward also triggers the 0.1 position nudge in Update.
                frame += deltaTimeProportion;
                if (frame >= 32f)
                {
                    frame -= 32f;
                }

                if (frame < 9f)
                {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.balloonVillager[27];
                }
                else
                {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.balloonVillager[28];
                    shadingOverride = "DaveInjured";
                }

                swordView.swordPosition = BalloonSwordView.Positions.STUCK;
            }
        }
    }
}
