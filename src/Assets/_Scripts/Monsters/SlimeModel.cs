/*
 * Drives a slime enemy through one of two timer-driven cycles, chosen at construction. A jumper
 * waits, then hops sideways and turns at walls and ledges. A shooter waits, turns toward the
 * player character and fires one slimeball at it. Move advances JumpTimer or ShootTimer in
 * fixed-step units and calls the matching handler. The same timer value then decides the hitbox in
 * GetHitbox, the sprite in SlimeView.Update, and whether Damage, BlocksSpells and CanBeLightninged
 * treat the slime as exposed. Once dead, only gravity updates its velocity until Deactivate
 * removes it from the level.
 */
using System;
using UnityEngine;

/// Slime model is either jumper type or shooter slime type
/// Jumper Type:
///     Hops towards the left or right, then stops for a wait before the next hop.
///     It turns around at walls and ledges.
///     
/// Shooter Type:
///     Stops and shoots a projectile at Chris
///     
/// Also all slimes are sharp now
///     
public class SlimeModel : MonsterModel
{
    public const float SLIME_WIDTH = 2f;
    /// <summary>
    /// Height of the flat resting hitbox that GetHitbox returns outside the animated phases.
    /// </summary>
    public const float SLIME_HEIGHT = .35f;
    /// <summary>
    /// Overwritten by the constructor argument; selects which timer and handler every other method
    /// reads.
    /// </summary>
    public bool isJumper = true;

    /// <summary>
    /// The jumper reads this to pick its hop direction, the shooter to place the spawn point, and
    /// SlimeView to flip the sprite.
    /// </summary>
    public bool facingRight;

    /// <summary>
    /// Counts fixed-step frames through one jumper cycle. At or below JumpWaitFrames the slime
    /// rests; above it the hop animation plays; past JumpWaitFrames + 10 * JumpFrameSpeed it wraps
    /// to zero. With the defaults that is 60 resting frames in a 110-frame cycle.
    /// </summary>
    public float JumpTimer;
    /// <summary>
    /// Length of the resting phase; mean mode shortens it to 30 in the constructor.
    /// </summary>
    public float JumpWaitFrames = 60f;
    /// <summary>
    /// Frames per animation step after the wait; hitbox, velocity, sprites and sounds are all keyed
    /// to multiples of it.
    /// </summary>
    public float JumpFrameSpeed = 5f;
    /// <summary>
    /// Makes the hop speed get set once per jump, so a wall or ledge stop that zeroes velocity.x is
    /// not undone on the next step.
    /// </summary>
    public bool SetSpeedForThisJump = false;

    /// <summary>
    /// Counts fixed-step frames through one shooter cycle: rest until ShootWaitFrames, then aim,
    /// fire once, and wrap to zero past ShootWaitFrames + 10 * ShootFrameSpeed.
    /// </summary>
    public float ShootTimer;
    public float ShootWaitFrames = 60f;
    public float ShootFrameSpeed = 5f;
    /// <summary>
    /// Prevents a second shot in the same shooter cycle; it is cleared only when ShootTimer wraps.
    /// </summary>
    public bool ShotAlready = false;

    public SlimeModel(LevelModel level, float startX, float startY, bool isJumper) : base(level, startX, startY)
    {
        dead = false;
        type = "slime";
        shadowScale = 1f;
        this.isJumper = isJumper;

        // The tag records the variant as "jump" or "spit".
        if(isJumper)
        {
            tag = "jump";
        }
        else
        {
            tag = "spit";
        }

        // Mean mode only shortens the waits, so every later phase boundary moves earlier by the
        // same amount; the null check lets construction proceed without game data.
        if (level.gm.gameData != null && level.gm.gameData.IsMeanMode())
        {
            JumpWaitFrames = 30f;
            ShootWaitFrames = 40f;
        }
    }

    /// <summary>
    /// Hits are ignored while the active timer is still below its wait, so a resting slime cannot
    /// be killed. Once it is hopping or shooting, a single hit kills it and flings it.
    /// </summary>
    public override void Damage(Pow pow)
    {
        if (!dead)
        {
            if (isJumper)
            {
                if(JumpTimer < JumpWaitFrames)
                {
                    return;
                }
            }
            else
            {
                if(ShootTimer < ShootWaitFrames)
                {
                    return;
                }
            }

            PlayDamageSound();
            // The hit force is scaled by 0.75, so xforce 8 gives velocity.x 6; this velocity
            // carries the falling corpse.
            velocity.x = (pow.xforce * .75f);
            velocity.y = (pow.yforce * .75f);
            dead = true;
        }
    }

    public override void Draw()
    {
        // Each call creates a new SlimeView bound to this model.
        view = new SlimeView(this, position.x, position.y);
    }

    /// <summary>
    /// Each jumper phase of JumpFrameSpeed frames after the wait gets its own box. With defaults,
    /// timer 72 falls in (70, 75] and yields a 2.5 by 1.6 box starting 0.8 left of position.x.
    /// Every box is anchored at position.y except the fifth phase, which is raised 1.5 above it.
    /// </summary>
    public override Rect GetHitbox()
    {
        // For Jumper
        if (isJumper)
        {
            if (JumpTimer > JumpWaitFrames && JumpTimer <= JumpWaitFrames + (JumpFrameSpeed * 1f))
            {
                return new Rect(position.x - (2f / 2f), position.y, 2f, .8f);
            }
            else if (JumpTimer > JumpWaitFrames + (JumpFrameSpeed * 1f) && JumpTimer <= JumpWaitFrames + (JumpFrameSpeed * 2f))
            {
                return new Rect(position.x - .6f, position.y, 1.5f, 1.2f);
            }
            else if (JumpTimer > JumpWaitFrames + (JumpFrameSpeed * 2f) && JumpTimer <= JumpWaitFrames + (JumpFrameSpeed * 3f))
            {
                return new Rect(position.x - .8f, position.y, 2.5f, 1.6f);
            }
            else if (JumpTimer > JumpWaitFrames + (JumpFrameSpeed * 3f) && JumpTimer <= JumpWaitFrames + (JumpFrameSpeed * 4f))
            {
                return new Rect(position.x - (2.2f / 2f), position.y, 2.2f, 2.3f);
            }
            else if (JumpTimer > JumpWaitFrames + (JumpFrameSpeed * 4f) && JumpTimer <= JumpWaitFrames + (JumpFrameSpeed * 5f))
            {
                return new Rect(position.x - (2.4f / 2f), position.y + 1.5f, 2.4f, 1.2f);
            }
            else if (JumpTimer > JumpWaitFrames + (JumpFrameSpeed * 5f) && JumpTimer <= JumpWaitFrames + (JumpFrameSpeed * 6f))
            {
                return new Rect(position.x - (2f / 2f), position.y, 2f, 2f);
            }
        }
        // For Shooter
        else
        {
            // With default values the shooter boxes cover (60, 65], (65, 80] and (80, 100]; the
            // taller middle box spans the frames in which the slimeball is fired, at timer above
            // 70.
            if (ShootTimer > ShootWaitFrames && ShootTimer <= ShootWaitFrames + (ShootFrameSpeed * 1f))
            {
                return new Rect(position.x - (1.6f / 2f), position.y, 1.6f, 1f);
            }
            else if (ShootTimer > ShootWaitFrames + (ShootFrameSpeed * 1f) && ShootTimer <= ShootWaitFrames + (ShootFrameSpeed * 4f))
            {
                return new Rect(position.x - (2f / 2f), position.y, 2f, 1.7f);
            }
            else if (ShootTimer > ShootWaitFrames + (ShootFrameSpeed * 4f) && ShootTimer <= ShootWaitFrames + (ShootFrameSpeed * 8f))
            {
                return new Rect(position.x - (1.6f / 2f), position.y, 1.6f, 1f);
            }
        }

        // Shooter falls back to jumper.
        Rect hitbox = new Rect(position.x - (2f / 2f), position.y, 2f, SLIME_HEIGHT);
        return hitbox;
    }

    public override void Move(bool blockControls)
    {
        // Ratio of frame time to fixed time, so counters and velocities advance in fixed-step
        // units; 0.01 s frames with a 0.02 s fixed step add 0.5 per call.
        float deltaTimeRate = (Time.deltaTime / Time.fixedDeltaTime);

        if (!dead)
        {
            if (isJumper)
            {
                HandleJumperMovement(deltaTimeRate);
            }
            else
            {
                HandleShooterMovement(deltaTimeRate);
            }
        }
        // Dead slime gets gravity
        else
        {
            // Gravity of 0.75 per fixed step, capped at a fall speed of 14.
            velocity.y -= 1f * deltaTimeRate * .75f;
            if (velocity.y < -14f)
            {
                velocity.y = -14f;
            }
        }

        FixedUpdateMovement();
    }

    /// <summary>
    /// Makes the sprite jump one longer strong jump. And then stop for a wait before restarting
    /// </summary>
    private void HandleJumperMovement(float deltaTimeRate)
    {
        // The timer advances before any check, so this step's phase is decided by the new value.
        JumpTimer += deltaTimeRate;

        // For facing direction purposes
        bool isSurroundingLeft = level.tiles.getObstacle(position.x - 1f - .05f, position.y + .2f) ||
                               !level.tiles.getObstacle(position.x - 1f - .05f, position.y - .3f);
        bool isSurroundingRight = level.tiles.getObstacle(position.x + 1f + .05f, position.y + .2f) ||
                                !level.tiles.getObstacle(position.x + 1f + .05f, position.y - .3f);

        // Not Jumping. IDLE
        if (JumpTimer <= JumpWaitFrames + (JumpFrameSpeed * 1.5f) || JumpTimer > JumpWaitFrames + (JumpFrameSpeed * 6.5f))
        {
            velocity = new Vector2(0f, 0f);
            SetSpeedForThisJump = false;

            // Set the facing direction.
            if (JumpTimer <= JumpWaitFrames)
            {
                if (!facingRight && (isSurroundingLeft))
                {
                    facingRight = true;
                }
                else if (facingRight && (isSurroundingRight))
                {
                    facingRight = false;
                }
            }
        }

        // Jumping Logic
        else
        {
            // Vertical velocity stays zero, so the hop moves only horizontally, at speed 5.
            velocity.y = 0f;
            if(!SetSpeedForThisJump)
            {
                if(facingRight)
                {
                    velocity.x = 5f;
                }
                else
                {
                    velocity.x = -5f;
                }
                SetSpeedForThisJump = true;
            }

            // check against walls and ledges
            if(velocity.x < 0f && (isSurroundingLeft))
            {
                velocity.x = 0;
            }
            else if (velocity.x > 0 && (isSurroundingRight))
            {
                velocity.x = 0;
            }
        }

        // At end of a sequence, Reset Timer.
        if (JumpTimer > JumpWaitFrames + (10f * JumpFrameSpeed))
        {
            JumpTimer = 0f;
        }

        // Sounds for being a slime
        if (JumpTimer > JumpWaitFrames && JumpTimer < JumpWaitFrames + 2f &&
          !view.audioSource.isPlaying && level.IsInCameraStrict(this))
        {
            SoundManager.PlaySound(
              level.gm.soundManager.slime2Sound,
              view.audioSource,
              0.3f, 0.4f,
              0.9f, 1.1f,
              true, position);
        }
        if (JumpTimer > JumpWaitFrames + (6f * JumpFrameSpeed) && JumpTimer < JumpWaitFrames + (7f * JumpFrameSpeed) &&
          !view.audioSource2.isPlaying && level.IsInCameraStrict(this))
        {
            SoundManager.PlaySound(
              level.gm.soundManager.slime1Sound,
              view.audioSource2,
              0.3f, 0.4f,
              0.9f, 1.1f,
              true, position);
        }
    }

    /// <summary>
    /// Stops and aims. Fires at Chris.
    /// </summary>
    private void HandleShooterMovement(float deltaTimeRate)
    {
        // The shooter never moves; its timer runs in the same fixed-step units as the jumper's.
        velocity = new Vector2(0f, 0f);
        ShootTimer += deltaTimeRate;

        // Shot Fired
        if(ShootTimer > ShootWaitFrames && ShootTimer <= ShootWaitFrames + (1f * ShootFrameSpeed))
        {
            if(level.chris.position.x > position.x)
            {
                facingRight = true;
            }
            else
            {
                facingRight = false;
            }

            if (!view.audioSource.isPlaying && level.IsInCameraStrict(this))
            {
                SoundManager.PlaySound(
                  level.gm.soundManager.slime1Sound,
                  view.audioSource2,
                  0.5f, 0.6f,
                  0.8f, 1.2f,
                  true, position);
            }
        }

        // Fire bullet
        if (!ShotAlready && ShootTimer > ShootWaitFrames + (2f * ShootFrameSpeed) )
        {
            ShotAlready = true;

            if (level.IsInCameraStrict(this))
            {
                // Fire a shot.
                SlimeballModel slimeball = new SlimeballModel(
                    level,
                    position.x + (facingRight ? 1f : -1f), position.y + 1.75f
                );
                // The slimeball spawns 1 unit toward the facing side and 1.75 up, aimed at the
                // player's hitbox center at speed 9, or 13.5 in mean mode.
                slimeball.velocity = (level.chris.GetHitbox(false).center -
                                 (Vector2)slimeball.position).normalized * 9f;
                if(level.gm.gameData.IsMeanMode())
                {
                    slimeball.velocity *= 1.5f;
                }
                level.AddMonster((MonsterModel)slimeball);
            }
        }

        // Shot finished, reset.
        if (ShootTimer > ShootWaitFrames + (10f * ShootFrameSpeed))
        {
            ShootTimer = 0f;
            ShotAlready = false;
        }
    }

    public override void OnDamageChris()
    {
    }

    public override void PlayAnimation(string animationName)
    {
    }

    /// <summary>
    /// Only a dead slime is removed from the level; a live one stays registered after the base
    /// deactivation.
    /// </summary>
    public override void Deactivate()
    {
        base.Deactivate();

        if (dead == true)
        {
            level.RemoveMonster(this);
        }
    }

    public override Sharpness GetSharpness()
    {
        return Sharpness.SHARP;
    }

    /// <summary>
    /// Slimes can be blocked with a shield when shooting or jumping.
    /// </summary>
    public override bool BlocksSpells()
    {
        // Returns true only once the active timer is past its wait, the same phases in which
        // Damage accepts hits.
        if (isJumper)
        {
            return JumpTimer > JumpWaitFrames;
        }
        else
        {
            return ShootTimer > ShootWaitFrames;

        }
    }

    /// <summary>
    /// Uses the same rule as BlocksSpells, so a resting slime is neither blockable nor open to
    /// lightning.
    /// </summary>
    public override bool CanBeLightninged()
    {
        if (isJumper)
        {
            return JumpTimer > JumpWaitFrames;
        }
        else
        {
            return ShootTimer > ShootWaitFrames;
        }
    }

    /// <summary>
    /// Slime has its own view because it's hitbox moves with the animations
    /// </summary>
    private class SlimeView : MonsterView
    {
        /// <summary>
        /// Kept as the concrete type so Update can read the timers and the facing flag without
        /// casting.
        /// </summary>
        private SlimeModel slimeModel;
        public SlimeView(SlimeModel monsterModel, float startX, float startY) :
            base(monsterModel, startX, startY)
        {
            this.slimeModel = monsterModel;
            forceHighlightAlpha = .75f;
        }

        public override void Update()
        {
            // Drawn 0.2 below the interpolated model position. The shift is applied to a freshly
            // set position each update, so it does not accumulate.
            monsterPrefab.transform.position = monsterModel.GetInterpolatedUpdatePosition();

            var top = monsterPrefab.transform.position;
            top.y -= .2f;
            monsterPrefab.transform.position = top;


            // Update Sprite
            if (monsterModel.IsDead())
            {
                // dead slime
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.slime[26];
                // A dead slime shows one fixed sprite, mirrored unless it is moving right.
                if (monsterModel.velocity.x > 0f)
                {
                    spriteRenderer.flipX = false;
                }
                else
                {
                    spriteRenderer.flipX = true;
                }
            }
            else
            {
                // Jumper Sprite
                if (!slimeModel.facingRight)
                {
                    spriteRenderer.flipX = false;
                }
                else
                {
                    spriteRenderer.flipX = true;
                }
                // Sprite 0 is the default and stays while the timer is at or below the wait; the
                // chain below overrides it, checking the latest phase first.
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.slime[0];

                if (slimeModel.isJumper)
                {
                    // Jumper sprites 1 to 10 map to the ten JumpFrameSpeed steps after the wait;
                    // for example, timer 83 with defaults is above 80 but not above 85, which
                    // gives sprite 5.
                    if (slimeModel.JumpTimer > slimeModel.JumpWaitFrames + (slimeModel.JumpFrameSpeed * 9f))
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.slime[10];
                    }
                    else if (slimeModel.JumpTimer > slimeModel.JumpWaitFrames + (slimeModel.JumpFrameSpeed * 8f))
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.slime[9];
                    }
                    else if (slimeModel.JumpTimer > slimeModel.JumpWaitFrames + (slimeModel.JumpFrameSpeed * 7f))
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.slime[8];
                    }
                    else if (slimeModel.JumpTimer > slimeModel.JumpWaitFrames + (slimeModel.JumpFrameSpeed * 6f))
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.slime[7];
                    }
                    else if (slimeModel.JumpTimer > slimeModel.JumpWaitFrames + (slimeModel.JumpFrameSpeed * 5f))
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.slime[6];
                    }
                    else if (slimeModel.JumpTimer > slimeModel.JumpWaitFrames + (slimeModel.JumpFrameSpeed * 4f))
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.slime[5];
                    }
                    else if (slimeModel.JumpTimer > slimeModel.JumpWaitFrames + (slimeModel.JumpFrameSpeed * 3f))
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.slime[4];
                    }
                    else if (slimeModel.JumpTimer > slimeModel.JumpWaitFrames + (slimeModel.JumpFrameSpeed * 2f))
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.slime[3];
                    }
                    else if (slimeModel.JumpTimer > slimeModel.JumpWaitFrames + (slimeModel.JumpFrameSpeed * 1f))
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.slime[2];
                    }
                    else if (slimeModel.JumpTimer > slimeModel.JumpWaitFrames + (slimeModel.JumpFrameSpeed * 0f))
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.slime[1];
                    }
                }
                // Shooter.
                else
                {
                    // Shooter sprites 11 to 20 use the same ten-step layout, keyed to ShootTimer.
                    if (slimeModel.ShootTimer > slimeModel.ShootWaitFrames + (slimeModel.ShootFrameSpeed * 9f))
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.slime[20];
                    }
                    else if (slimeModel.ShootTimer > slimeModel.ShootWaitFrames + (slimeModel.ShootFrameSpeed * 8f))
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.slime[19];
                    }
                    else if (slimeModel.ShootTimer > slimeModel.ShootWaitFrames + (slimeModel.ShootFrameSpeed * 7f))
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.slime[18];
                    }
                    else if (slimeModel.ShootTimer > slimeModel.ShootWaitFrames + (slimeModel.ShootFrameSpeed * 6f))
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.slime[17];
                    }
                    else if (slimeModel.ShootTimer > slimeModel.ShootWaitFrames + (slimeModel.ShootFrameSpeed * 5f))
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.slime[16];
                    }
                    else if (slimeModel.ShootTimer > slimeModel.ShootWaitFrames + (slimeModel.ShootFrameSpeed * 4f))
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.slime[15];
                    }
                    else if (slimeModel.ShootTimer > slimeModel.ShootWaitFrames + (slimeModel.ShootFrameSpeed * 3f))
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.slime[14];
                    }
                    else if (slimeModel.ShootTimer > slimeModel.ShootWaitFrames + (slimeModel.ShootFrameSpeed * 2f))
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.slime[13];
                    }
                    else if (slimeModel.ShootTimer > slimeModel.ShootWaitFrames + (slimeModel.ShootFrameSpeed * 1f))
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.slime[12];
                    }
                    else if (slimeModel.ShootTimer > slimeModel.ShootWaitFrames + (slimeModel.ShootFrameSpeed * 0f))
                    {
                        spriteRenderer.sprite = monsterModel.level.gm.spriteManager.slime[11];
                    }
                }
            }


            UpdateShadingAndLighting();
        }
    }
}
