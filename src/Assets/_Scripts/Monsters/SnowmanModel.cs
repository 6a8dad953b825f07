/*
 * Drives a stationary snowman with hit points that shatters into five falling pieces when killed,
 * and that fires snowballs at the player character whenever the path is clear. ShootTimer counts
 * down in fixed-step frames. On reaching zero, with a clear line and the snowman on camera, it is
 * raised to ShootWaitFrames + 4 * ShootFrameSpeed and the shot is re-armed. The descent back to
 * zero plays the aim, fire and idle phases, which SnowmanView also reads. Damage and Move share
 * BlinkingInvulnerableTimer, which blocks hits and drives the blink after each one.
 */
using UnityEngine;

/// Snowman is shooting type monster that aims at lining up with chris
public class SnowmanModel : MonsterModel
{
    public const float SNOWMAN_WIDTH = 1.35f;
    public const float SNOWMAN_HEIGHT = 2.15f;

    public bool facingRight;

    /// <summary>
    /// Starts at the wait value with ShotAlready true, so a new snowman idles down to zero before
    /// its first reload and shot.
    /// </summary>
    public float ShootTimer = 60f;
    public float ShootWaitFrames = 60f;
    public float ShootFrameSpeed = 5f;
    public bool ShotAlready = true;

    public SnowmanModel(LevelModel level, float startX, float startY) :
      base(level, startX, startY)
    {
        dead = false;
        type = "snowman";
        shadowScale = 1.5f;
        // hp is 3, doubled to 6 in mean mode, which also shortens the wait to 40.
        hp = 3f;
        maxHp = 3f;

        if (level.gm.gameData != null && level.gm.gameData.IsMeanMode())
        {
            hp = 6f;
            maxHp = 6f;
            ShootWaitFrames = 40f;
        }
    }

    /// <summary>
    /// While the blink timer runs, hits do nothing. Otherwise each hit subtracts pow.damage and
    /// restarts the timer with pow.iframes. The hit that brings hp to zero or below breaks the
    /// snowman apart and sends it flying at three quarters of the hit's force.
    /// </summary>
    public override void Damage(Pow pow)
    {
        if (BlinkingInvulnerableTimer > 0)
        {
            return;
        }

        if (!dead)
        {
            PlayDamageSound();
            hp -= pow.damage;
            BlinkingInvulnerableTimer = pow.iframes;
            if (hp <= 0f)
            {
                BreakApart(pow);
                velocity.x = (pow.xforce * .75f);
                velocity.y = (pow.yforce * .75f);
                dead = true;
            }
        }
    }

    /// <summary>
    /// Reports immunity during the same blink window in which Damage ignores hits.
    /// </summary>
    public override bool IsImmuneToHits(Pow pow)
    {
        if (BlinkingInvulnerableTimer > 0f)
        {
            return true;
        }
        else
        {
            return base.IsImmuneToHits(pow);
        }
    }

    /// <summary>
    /// All five pieces start at the snowman's position, live 40 frames and fall with ay -0.75;
    /// their speeds are the hit force scaled by 0.75 and divided per piece.
    /// </summary>
    private void BreakApart(Pow pow)
    {
        // Pieces the snowman breaks into
        ParticleModel topBodyA = new ParticleModel("Snowman Piece1", level, position.x, position.y);
        ParticleModel middleBodyA = new ParticleModel("Snowman Piece2", level, position.x, position.y);
        ParticleModel bottomBodyA = new ParticleModel("Snowman Piece3", level, position.x, position.y);
        ParticleModel topBodyB = new ParticleModel("Snowman Piece4", level, position.x, position.y);
        ParticleModel bottomBodyB = new ParticleModel("Snowman Piece5", level, position.x, position.y);

        //set the time to live of the pieces
        topBodyA.timeToLive = 40;
        middleBodyA.timeToLive = 40;
        bottomBodyA.timeToLive = 40;
        topBodyB.timeToLive = 40;
        bottomBodyB.timeToLive = 40;
        topBodyA.ay = -.75f;
        middleBodyA.ay = -.75f;
        bottomBodyA.ay = -.75f;
        topBodyB.ay = -.75f;
        bottomBodyB.ay = -.75f;

        // A hit landing above the body center sends the top pieces fastest: xforce 10 gives the
        // first piece 7.5 / 1.1 = 6.82 and the last 7.5 / 1.39 = 5.40. A hit from below reverses
        // the order and gives the last piece the full 7.5.
        if (pow.rect.center.y > this.GetHitbox().center.y)
        {
            this.velocity.x = pow.xforce * .75f;
            this.velocity.y = pow.yforce * .75f;
            topBodyA.velocity = new Vector2(pow.xforce * .75f / 1.1f, pow.yforce * .75f / 1.1f);
            middleBodyA.velocity = new Vector2(pow.xforce * .75f / 1.2f, pow.yforce * .75f / 1.2f);
            bottomBodyA.velocity = new Vector2(pow.xforce * .75f / 1.24f, pow.yforce * .75f / 1.24f);
            topBodyB.velocity = new Vector2(pow.xforce * .75f / 1.32f, pow.yforce * .75f / 1.32f);
            bottomBodyB.velocity = new Vector2(pow.xforce * .75f / 1.39f, pow.yforce * .75f / 1.39f);
        }
        else
        {
            this.velocity.x = pow.xforce * .75f / 1.5f;
            this.velocity.y = pow.yforce * .75f / 1.5f;
            topBodyA.velocity = new Vector2(pow.xforce * .75f / 1.42f, pow.yforce * .75f / 1.42f);
            middleBodyA.velocity = new Vector2(pow.xforce * .75f / 1.39f, pow.yforce * .75f / 1.39f);
            bottomBodyA.velocity = new Vector2(pow.xforce * .75f / 1.3f, pow.yforce * .75f / 1.3f);
            topBodyB.velocity = new Vector2(pow.xforce * .75f / 1.2f, pow.yforce * .75f / 1.2f);
            bottomBodyB.velocity = new Vector2(pow.xforce * .75f, pow.yforce * .75f);
        }


        level.AddParticle(topBodyA);
        level.AddParticle(middleBodyA);
        level.AddParticle(bottomBodyA);
        level.AddParticle(topBodyB);
        level.AddParticle(bottomBodyB);
    }

    public override void Draw()
    {
        this.view = new SnowmanView(this, position.x, position.y);
    }

    public override Rect GetHitbox()
    {
        Rect hitbox = new Rect(position.x - (SNOWMAN_WIDTH / 2f),
                               position.y,
                               SNOWMAN_WIDTH, SNOWMAN_HEIGHT);

        return hitbox;
    }

    public override void Move(bool blockControls)
    {
        float deltaTimeRate = (Time.deltaTime / Time.fixedDeltaTime);

        // The blink timer decreases in fixed-step units and is clamped at zero, so the > 0 checks
        // in Damage and the view end cleanly.
        if (BlinkingInvulnerableTimer > 0f)
        {
            BlinkingInvulnerableTimer -= deltaTimeRate;
            if (BlinkingInvulnerableTimer < 0f)
            {
                BlinkingInvulnerableTimer = 0f;
            }
        }

        if (!dead)
        {
            HandleShooterMovement(deltaTimeRate);
        }
        // Dead snowman gets gravity
        else
        {
            // A dead snowman falls with gravity of 0.75 per step, capped at 14.
            velocity.y -= 1f * deltaTimeRate * .75f;
            if (velocity.y < -14f)
            {
                velocity.y = -14f;
            }
        }

        FixedUpdateMovement();
    }

    /// <summary>
    /// Stops and aims. Fires at Chris.
    /// </summary>
    private void HandleShooterMovement(float deltaTimeRate)
    {
        velocity = new Vector2(0f, 0f);

        // Counting stops once the timer reaches zero, so it waits there until the line-of-sight
        // check below reloads it.
        if (ShootTimer > 0)
        {
            ShootTimer -= deltaTimeRate;
        }

        // Shot Fired
        if (ShootTimer > ShootWaitFrames + (2f * ShootFrameSpeed) &&
           ShootTimer <= ShootWaitFrames + (3f * ShootFrameSpeed))
        {
            if (level.chris.position.x > position.x)
            {
                facingRight = true;
            }
            else
            {
                facingRight = false;
            }

            if (!view.audioSource.isPlaying)
            {
                SoundManager.PlaySound(
                  level.gm.soundManager.superBounceStartSound,
                  view.audioSource2, .8f,
                  .8f, .68f, .72f, // random pitch
                  true, position);
            }
        }

        // Fire bullet
        if (!ShotAlready && ShootTimer < ShootWaitFrames + (2f * ShootFrameSpeed))
        {
            ShotAlready = true;

            // Fire a shot.
            SnowballModel snowball = new SnowballModel(
                level,
                position.x + (facingRight ? 1.3f : -1.3f), position.y + 1.55f
            );
            snowball.velocity = (level.chris.GetHitbox(false).center -
                                 (Vector2)snowball.position).normalized;
            if(level.gm.gameData.IsMeanMode())
            {
                snowball.velocity *= 1.2f;
            }
            snowball.velocity *= 9f;
            level.AddMonster((MonsterModel)snowball);
        }

        // Shot finished, reset and check for line of sight.
        Vector2 snowballHeightPos = new Vector2(position.x, this.GetHitbox().center.y + 1.5f);
        // While the path is blocked or the snowman is off camera, the timer stays at zero and the
        // check repeats every step.
        if (ShootTimer <= 0f)
        {

            // Time for a shot. But check another condition also.
            // check if shot trajectory blocked, if not, we can fire our shot.
            if (!level.tiles.IsLineObstructed(level.chris.GetHitbox(false).center,
                                              snowballHeightPos) && level.IsInCameraStrict(this))
            {
                ShootTimer = ShootWaitFrames + (4f * ShootFrameSpeed);
                ShotAlready = false;
            }
        }
    }

    public override Sharpness GetSharpness()
    {
        return Sharpness.BLUNT;
    }

    public override void OnDamageChris()
    {
    }

    public override void PlayAnimation(string animationName)
    {
    }

    public override void Deactivate()
    {
        // Reset to 30, so a reactivated snowman idles 30 frames before its next reload check.
        ShootTimer = 30f;
        base.Deactivate();

        if (dead == true)
        {
            level.RemoveMonster(this);
        }
    }

    private class SnowmanView : MonsterView
    {
        private SnowmanModel snowmanModel;
        private float frame;

        public SnowmanView(SnowmanModel monsterModel, float startX, float startY) :
          base(monsterModel, startX, startY)
        {
            this.snowmanModel = monsterModel;
        }

        public override void Update()
        {
            float deltaTimeRate = (Time.deltaTime / Time.fixedDeltaTime);

            monsterPrefab.transform.position = monsterModel.GetInterpolatedUpdatePosition();

            // Update Sprite
            if (monsterModel.IsDead())
            {
                // The dead sprite is mirrored unless the snowman is moving right.
                this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.snowman[5];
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
                // flip x on direction facing
                if (!snowmanModel.facingRight)
                {
                    this.spriteRenderer.flipX = false;
                }
                else
                {
                    this.spriteRenderer.flipX = true;
                }

                // idle animation
                if (this.snowmanModel.ShootTimer <= this.snowmanModel.ShootWaitFrames)
                {
                    this.frame += deltaTimeRate;
                    if (this.frame > 120f)
                    {
                        this.frame -= 120f;
                    }

                    if (this.frame < 50f)
                    {
                        this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.snowman[1];
                    }
                    else if (this.frame < 60f)
                    {
                        this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.snowman[2];
                    }
                    else if (this.frame < 110f)
                    {
                        this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.snowman[3];
                    }
                    else
                    {
                        this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.snowman[4];
                    }
                }
                else // shooting animation
                {
                    // Shooting sprites follow the reload descent; with defaults, above 75 shows
                    // sprite 6, above 70 sprite 7, above 65 sprite 8, and sprite 9 until the timer
                    // reaches 60.
                    if (this.snowmanModel.ShootTimer > this.snowmanModel.ShootWaitFrames + (3f * this.snowmanModel.ShootFrameSpeed))
                    {
                        this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.snowman[6];
                    }
                    else if (this.snowmanModel.ShootTimer > this.snowmanModel.ShootWaitFrames + (2f * this.snowmanModel.ShootFrameSpeed))
                    {
                        this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.snowman[7];
                    }
                    else if (this.snowmanModel.ShootTimer > this.snowmanModel.ShootWaitFrames + (1f * this.snowmanModel.ShootFrameSpeed))
                    {
                        this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.snowman[8];
                    }
                    else
                    {
                        this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.snowman[9];
                    }
                }
            }

            // Hurt Blinking
            if (snowmanModel.BlinkingInvulnerableTimer > 0 && !snowmanModel.dead)
            {
                // Visibility toggles on the integer part of the timer, hidden on odd values, so
                // the sprite flickers every fixed-step frame; a dead snowman is always shown.
                if ((int)snowmanModel.BlinkingInvulnerableTimer % 2 == 0)
                {
                    this.spriteRenderer.enabled = true;
                }
                else
                {
                    this.spriteRenderer.enabled = false;
                }
            }
            else
            {
                this.spriteRenderer.enabled = true;

            }
            UpdateShadingAndLighting();
        }
    }
}
