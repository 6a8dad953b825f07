/*
 * Runs a boss monster's behavior and its nested view. Scripts move it through states via
 * PlayAnimation; "Fight" starts combat and "Sit" or "Lollipop" leave it. Move is called each
 * frame: it advances timers in fixed-step units, hovers the boss between two points, then stops to
 * charge a spell. The spell is fired either at Chris or upward, and an upward shot is followed by
 * a falling green beam. Hits only land during the charge. The view reads the model's private state
 * every Update to choose sprites, tint and blinking.
 */
using System;
using UnityEngine;

public class SelqetModel : MonsterModel
{
    /// <summary>
    /// Used by GetHitbox. The box is centred on position.x and spans from position.y + 0.3 to
    /// position.y + 3.1.
    /// </summary>
    public const float SELQET_WIDTH = 0.8f;
    public const float SELQET_HEIGHT = 2.8f;

    /// <summary>
    /// The view reads this to set flipX. Changing it while moving also starts a 12-tick turn
    /// animation through TurnTimer.
    /// </summary>
    public bool facingRight;

    enum BehaviorStates
    {
        NONCOMBAT_SITTING,
        FLOATING,
        CHARGING,
        SHOOTING,
        GETTING_UP,
        LOLLIPOP
    }

    /// <summary>
    /// Only PlayAnimation moves the boss out of NONCOMBAT_SITTING or LOLLIPOP. InCombat is false in
    /// both of those states.
    /// </summary>
    private BehaviorStates behaviorState = BehaviorStates.NONCOMBAT_SITTING;
    private float AnimationFrame;
    private float hoverFrame;
    private Vector2 hoverTarget;
    private float ShootTimer;
    /// <summary>
    /// The first shot waits 180 ticks of moving. After each shot, Random.Range with int arguments
    /// picks the next wait from 50 to 109.
    /// </summary>
    private float TimeToShoot = 180f;
    private float ChargeTimer;
    private float TurnTimer;
    private bool ShootingPurple = true;
    /// <summary>
    /// Makes the first shot after hp drops below half green, whatever the random roll gives.
    /// </summary>
    private bool ShotAtLeastOneGreen = false;
    /// <summary>
    /// Counts down from 15 after a green spell is released; reaching zero spawns the falling beam
    /// in Move.
    /// </summary>
    private float GreenShotTimer;
    private float GreenShotX;
    private bool GreenShotRight;

    /// <summary>
    /// Holds the current spell so the CHARGING branch can set its velocity when the charge ends.
    /// </summary>
    private SelqetSpellModel spell;

    /// <summary>
    /// Starts with 36 hp, or 50 in mean mode. shadowScale stays tiny until "Fight" sets it to 1.
    /// </summary>
    public SelqetModel(LevelModel level, float startX, float startY) :
        base(level, startX, startY)
    {
        dead = false;
        type = "selqet";
        shadowScale = 0.01f;
        hp = 36;
        maxHp = 36;

        if (level.gm.gameData.IsMeanMode())
        {
            hp = 50;
            maxHp = 50;
        }

        infront = false;
    }

    /// <summary>
    /// Ignores hits outside combat and during blinking. Outside CHARGING, a hit that is not
    /// reflected only clinks, and the clink plays only if the audio source is idle. Reflected hits
    /// always land. Damage is doubled: a pow.damage of 3 removes 6 hp, so a 36 hp boss falls after
    /// six such hits. At zero the victory script starts.
    /// </summary>
    public override void Damage(Pow pow)
    {
        if (!InCombat()) {
            return;
        }

        if (BlinkingInvulnerableTimer > 0)
        {
            return;
        }

        if (behaviorState != BehaviorStates.CHARGING && !pow.reflected)
        {
            if (!view.audioSource.isPlaying)
            {
                SoundManager.PlaySound(level.gm.soundManager.metalClinkSound, view.audioSource, 0.9f, 1f, 0.95f, 1.05f, true, position);
            }

            return;
        }

        PlayDamageSound();
        hp -= pow.damage * 2;
        BlinkingInvulnerableTimer = pow.iframes;

        if (hp <= 0)
        {
            level.StartVictoryScript();
        }
    }
    /// <summary>
    /// Unlike Damage, this ignores whether the pow was reflected. The boss is immune in every state
    /// except CHARGING.
    /// </summary>
    public override bool IsImmuneToHits(Pow pow)
    {
        if (BlinkingInvulnerableTimer > 0)
        {
            return true;
        }

        if (behaviorState != BehaviorStates.CHARGING) 
            return true;

        return base.IsImmuneToHits(pow);
    }

    public override void Draw()
    {
        // Builds a new view on each call.
        view = new SelqetView(this, position.x, position.y);
    }

    public override bool IsActive()
    {
        return true;
    }

    public override Rect GetHitbox()
    {
        Rect hitbox = new Rect(position.x - SELQET_WIDTH / 2f, position.y + 0.3f, SELQET_WIDTH, SELQET_HEIGHT);
        return hitbox;
    }
    public override void Move(bool blockControls)
    {
        // Ratio of frame time to fixed step, so timers count in fixed ticks. For example, at 30
        // fps with a 1/60 fixed step it is 2, and each call advances two ticks.
        float frameTimeMultiplier = Time.deltaTime / Time.fixedDeltaTime;

        if (BlinkingInvulnerableTimer > 0f)
        {
            BlinkingInvulnerableTimer -= frameTimeMultiplier;

            if (BlinkingInvulnerableTimer < 0f)
            {
                BlinkingInvulnerableTimer = 0f;
            }
        }

        // hoverFrame is in seconds and wraps at 4, so the sine has a 4-second period. The offset
        // is added to position each call rather than set, so it nudges the boss by at most 1/52
        // unit per call.
        if (behaviorState != BehaviorStates.NONCOMBAT_SITTING && behaviorState != BehaviorStates.LOLLIPOP)
        {
            // Hover with sine wave
            hoverFrame += Time.deltaTime;
            if (hoverFrame > 4f)
            {
                hoverFrame -= 4f;
            }
            float offsetY = Mathf.Sin(hoverFrame / 2f * Mathf.PI) / 52f;
            position.y += offsetY;
        }


        // While this is positive, the view shows the turn sprites.
        if (TurnTimer > 0)
        {
            TurnTimer -= frameTimeMultiplier;
        }

        // When the countdown crosses zero, a green laser spawns at Chris's x at that moment, at y
        // 12, with length 22, falling at 24. The timer is reset to 0 so it fires only once.
        if (GreenShotTimer > 0)
        {
            GreenShotTimer -= frameTimeMultiplier;

            if (GreenShotTimer <= 0)
            {
                Vector2 pos = new Vector2(level.chris.position.x, 12f);
                SoundManager.PlaySound(level.gm.soundManager.laserStreamSound, view.audioSource2, 0.3f, 0.4f, 0.9f, 1.1f, true, pos);
                LaserStreamModel model = new LaserStreamModel(level, pos.x, pos.y);
                model.isGreen = true;
                model.length = 22f;
                model.angle = 0;
                model.velocity = new Vector2(0f, -24f);
                model.Activate();
                level.AddMonster(model);
                GreenShotTimer = 0;
            }
        }

        if (behaviorState == BehaviorStates.GETTING_UP || behaviorState == BehaviorStates.FLOATING)
        {
            // Moving between
            velocity = (hoverTarget - (Vector2)position).normalized * 5f;
            bool SetRight = level.chris.position.x > position.x;
            if (SetRight != facingRight)
                TurnTimer = 12f;
            facingRight = SetRight;

            // Arriving within 0.5 switches to the other target, alternating between (16,-6) and
            // (2,-6). The exact x == 16 test works because targets are only set from these
            // literals. GETTING_UP becomes FLOATING on the first arrival.
            if ((hoverTarget - (Vector2)position).magnitude < 0.5f)
            {
                if (hoverTarget.x == 16f)
                {
                    hoverTarget = new Vector2(2f, -6f);
                    behaviorState = BehaviorStates.FLOATING;
                }
                else
                {
                    hoverTarget = new Vector2(16f, -6f);
                    behaviorState = BehaviorStates.FLOATING;
                }
            }

            // ShootTimer only counts while moving, so charging and shooting do not shorten the
            // next wait.
            ShootTimer += frameTimeMultiplier;

            if (ShootTimer > TimeToShoot)
            {
                behaviorState = BehaviorStates.CHARGING;
                ChargeTimer = 0;
                ShootTimer = 0;
                velocity = new Vector2(0f, 0f);
                facingRight = level.chris.position.x > position.x;

                // Above half hp every shot is purple. Below half, Random.Range(0,2) < 1.4 makes
                // about 70% of shots green.
                ShootingPurple = true;

                if (hp < maxHp * 0.5f && UnityEngine.Random.Range(0f, 2f) < 1.4f)
                {
                    ShootingPurple = false;
                }

                if (hp < maxHp * 0.5f && !ShotAtLeastOneGreen)
                {
                    ShotAtLeastOneGreen = true;
                    ShootingPurple = false;
                }

                // The spell appears 1 unit toward the facing side and 2 units up. Its velocity is
                // zero, so it hangs there until the charge ends.
                Vector2 spellpos = (Vector2)position + new Vector2(facingRight ? 1f : -1f, 2f);
                spell = new SelqetSpellModel(level, spellpos.x, spellpos.y);
                spell.velocity = new Vector2(0, 0);
                spell.selqet = this;
                spell.isPurple = ShootingPurple;
                spell.Activate();
                level.AddMonster(spell);
                TimeToShoot = UnityEngine.Random.Range(50, 110);
            }
        }
        else if (behaviorState == BehaviorStates.CHARGING)
        {
            // Holds still and tracks Chris for 72 ticks, or 32 in mean mode. This is the only
            // window in which hits do damage.
            ChargeTimer += frameTimeMultiplier;

            velocity = new Vector2(0f, 0f);
            facingRight = level.chris.position.x > position.x;

            float chargeTimeMax = 72;
            
            if (level.gm.gameData.IsMeanMode()) {
                chargeTimeMax = 32;
            }

            // On release, a purple spell is aimed at the centre of Chris's hitbox at 14, or 16.8
            // in mean mode (14 × 1.2). A green spell flies straight up at 13 and arms the 15-tick
            // beam countdown.
            if (ChargeTimer > chargeTimeMax)
            {
                AnimationFrame = 0f;
                behaviorState = BehaviorStates.SHOOTING;
                if (ShootingPurple)
                {
                    float speed = 14f;
                    spell.velocity = (level.chris.GetHitbox(false).center - (Vector2)spell.position).normalized * speed;

                    if (level.gm.gameData.IsMeanMode()) {
                        spell.velocity *= 1.2f;
                    }
                }
                else
                {
                    spell.velocity = new Vector2(0f, 13f);
                    GreenShotTimer = 15f;
                    GreenShotX = spell.position.x + (facingRight ? 2f : -2f);
                    GreenShotRight = facingRight;
                }
            }
        }
        else if (behaviorState == BehaviorStates.SHOOTING)
        {
            // Stays still for 15 ticks, then returns to FLOATING. hoverTarget is unchanged, so the
            // boss resumes toward the same point.
            AnimationFrame += frameTimeMultiplier;
            velocity = new Vector2(0f, 0f);
            if (AnimationFrame > 15f)
            {
                AnimationFrame = 0f;
                behaviorState = BehaviorStates.FLOATING;
            }
        }

        FixedUpdateMovement();
    }

    /// <summary>
    /// Contact damage, lightning and spell blocking all follow InCombat, so none of them apply
    /// while sitting or in the lollipop state.
    /// </summary>
    public override bool CanHurtChris()
    {
        return InCombat();
    }

    public override bool CanBeLightninged()
    {
        return InCombat();
    }

    public override bool BlocksSpells()
    {
        return InCombat();
    }

    public bool InCombat()
    {
        return behaviorState != BehaviorStates.NONCOMBAT_SITTING && behaviorState != BehaviorStates.LOLLIPOP;
    }

    public override int GetBossPortraitIndex()
    {
        return 11;
    }

    /// <summary>
    /// "Fight" resets the target to (16,-6) and gives the boss a full shadow. The turn commands
    /// only change facing and leave the state alone.
    /// </summary>
    public override void PlayAnimation(string animationName)
    {
        if (animationName == "Sit") {
            behaviorState = BehaviorStates.NONCOMBAT_SITTING;
        } else if (animationName == "Turn Left") {
            facingRight = false;
        } else if (animationName == "Turn Right") {
            facingRight = true;
        } else if (animationName == "Fight") {
            behaviorState = BehaviorStates.GETTING_UP;
            AnimationFrame = 0f;
            hoverTarget = new Vector2(16f, -6f);
            shadowScale = 1f;
        } else if (animationName == "Lollipop"){
            behaviorState = BehaviorStates.LOLLIPOP;
        }
    }

    public override void Deactivate()
    {
        
    }

    public override Sharpness GetSharpness()
    {
        return Sharpness.BLUNT;
    }

    public override void OnDamageChris()
    {
        
    }

    #region view

    /// <summary>
    /// Has no state machine of its own. It reads the outer model's private fields each Update,
    /// including behaviorState, TurnTimer, ChargeTimer, AnimationFrame and ShootingPurple.
    /// </summary>
    private class SelqetView : MonsterView
    {
        SelqetModel selqetModel;
        float idleFrame;
        float frame;

        public SelqetView(SelqetModel monsterModel, float startX, float startY) :
            base(monsterModel, startX, startY)
        {
            selqetModel = monsterModel;
            tintHighlights = false;
        }

        public override void Update()
        {
            // Same tick scaling as Move, so the view's animation counters advance in fixed-step
            // units.
            var timeMult = UnityEngine.Time.deltaTime / UnityEngine.Time.fixedDeltaTime;

            monsterPrefab.transform.position = monsterModel.GetInterpolatedUpdatePosition();

            // Sets the base mirroring from facing. The turning branch below may invert it again.
            if (selqetModel.facingRight)
            {
                spriteRenderer.flipX = true;
            } else {
                spriteRenderer.flipX = false;
            }

            string activeSound = null;

            if (selqetModel.level.currentHotspot == null) {
                forceTint = Color.black;
            }

            // Three sprites on an 18-tick cycle, 6 ticks each. For example, frame 14 gives 14 % 18
            // = 14, which shows the third sprite.
            if (selqetModel.behaviorState == BehaviorStates.NONCOMBAT_SITTING) {
                frame += timeMult;
                if (frame % 18 < 6) {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.selqet[0];
                } else if (frame % 18 < 12) {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.selqet[21];
                } else {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.selqet[22];
                }

                // activeSound is only set in the sitting and lollipop states and stays null
                // otherwise. It is passed to UpdateShadingAndLighting at the end.
                activeSound = "SelqetSitting1";
            } else if (selqetModel.behaviorState == BehaviorStates.LOLLIPOP) {
                 frame += timeMult;
                if (frame % 18 < 6) {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.selqet[25];
                } else if (frame % 18 < 12) {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.selqet[26];
                } else {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.selqet[27];
                }

                activeSound = "SelqetLollipop1";
            } else if (selqetModel.behaviorState == BehaviorStates.FLOATING || selqetModel.behaviorState == BehaviorStates.GETTING_UP)
            {
                // Turning
                if (selqetModel.TurnTimer > 0) {
                    // TurnTimer starts at 12. Above 8 it shows the first turn sprite, 4–8 the
                    // second, and below 4 the third. flipX is inverted because facingRight has
                    // already switched while the turn is still playing.
                    if (selqetModel.TurnTimer > 8f)
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.selqet[9];
                    }
                    else if (selqetModel.TurnTimer > 4f)
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.selqet[10];
                    }
                    else
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.selqet[11];
                    }
                    spriteRenderer.flipX = !spriteRenderer.flipX;
                } else {
                    // Eight sprites on a 32-tick loop, 4 ticks each. The wrap subtracts 32 rather
                    // than resetting to 0, so leftover ticks carry over.
                    idleFrame += timeMult;

                    if (idleFrame > 32)
                    {
                        idleFrame -= 32f;
                    }

                    if (idleFrame < 4)
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.selqet[1];

                    }
                    else if (idleFrame < 8)
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.selqet[2];

                    }

                    else if (idleFrame < 12)
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.selqet[3];

                    }
                    else if (idleFrame < 16)
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.selqet[4];
                    }
                    else if (idleFrame < 20)
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.selqet[5];
                    }
                    else if (idleFrame < 24)
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.selqet[6];
                    }
                    else if (idleFrame < 28)
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.selqet[7];
                    }
                    else
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.selqet[8];
                    }
                }
            } else if (selqetModel.behaviorState == BehaviorStates.CHARGING)
            {
                // The first 4 ticks show one sprite, then three sprites cycle every 12 ticks. For
                // example, ChargeTimer 17 gives 17 % 12 = 5, which shows the second cycle sprite.
                if (selqetModel.ChargeTimer < 4)
                {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.selqet[12];
                }
                else if (selqetModel.ChargeTimer % 12 < 4)
                {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.selqet[13];
                }
                else if (selqetModel.ChargeTimer % 12 < 8)
                {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.selqet[14];
                }
                else
                {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.selqet[15];
                }

                // This is an exact float comparison, so the tint is only set on ticks where the
                // accumulated ChargeTimer lands exactly on a multiple of 3, such as the first tick
                // at 0. Purple or green matches the spell being charged.
                if (selqetModel.ChargeTimer % 3 == 0)
                {
                    if (selqetModel.ShootingPurple)
                        ColorUtility.TryParseHtmlString("#572a61FF", out forceTint);
                    else
                        ColorUtility.TryParseHtmlString("#75fa79FF", out forceTint);
                }
            } else if (selqetModel.behaviorState == BehaviorStates.SHOOTING)
            {
                // Shows one sprite for the first 9 of the 15 shooting ticks, then another until
                // the state ends.
                if (selqetModel.AnimationFrame < 9)
                {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.selqet[16];

                }
                else
                {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.selqet[23];
                }
            }

            if (selqetModel.BlinkingInvulnerableTimer > 0f) {
                // Uses the integer part of the timer, so the sprite shows on even ticks and hides
                // on odd ones while the boss is invulnerable.
                if ((int)selqetModel.BlinkingInvulnerableTimer % 2 == 0) {
                    spriteRenderer.enabled = true;
                } else {
                    spriteRenderer.enabled = false;
                }
            } else {
                spriteRenderer.enabled = true;
            }

            UpdateShadingAndLighting(null, activeSound, false, false, 1f);
        }
    }

    #endregion
}
