/*
 * Models a drip that hangs from a mosquito and then falls, with a private view that picks its
 * sprite from a countdown. The owner must assign mosquito before the first Move or view Update,
 * since both read its position, velocity and sprite renderer while frame is above zero. Move
 * counts frame down from 12; once it reaches zero the drip stops tracking the mosquito and falls
 * under its own gravity until it touches an obstacle, when Deactivate removes it from the level.
 * Damage also removes it at once.
 */
using UnityEngine;

public class AcidDripModel : MonsterModel
{
    private class AcidDripView : MonsterView
    {
        private AcidDripModel acidDripModel;

        public AcidDripView(AcidDripModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY)
        {
            this.acidDripModel = monsterModel;
        }

        /// <summary>
        /// The sprite steps through four images as the countdown drops: frames above 8 show the
        /// first, 8 down to just above 4 the second, 4 down to just above 0 the third, and exactly
        /// 0 (falling) the last.
        /// </summary>
        public override void Update()
        {
            this.monsterPrefab.transform.position = this.monsterModel.GetInterpolatedUpdatePosition();
            this.monsterPrefab.transform.localScale = new Vector3(1.2f, 1.2f);
            if (acidDripModel.frame > 8)
                spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.mosquito[33];
            else if (acidDripModel.frame > 4)
                spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.mosquito[34];
            else if (acidDripModel.frame > 0)
                spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.mosquito[35];
            else
                spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.mosquito[36];
            // The drip mirrors the mosquito only while still attached; after release, flipX keeps
            // its last value.
            if (acidDripModel.frame > 0)
            {
                spriteRenderer.flipX = this.acidDripModel.mosquito.view.spriteRenderer.flipX;
            }
            UpdateShadingAndLighting();
        }
    }

    public const float DRIP_WIDTH = 0.030f;

    public const float DRIP_HEIGHT = 0.15f;

    public MosquitoModel mosquito;

    /// <summary>
    /// Countdown in fixed-step units. It starts at 12 and is clamped to 0, which marks the drip as
    /// released.
    /// </summary>
    public float frame;

    public AcidDripModel(LevelModel level, float startX, float startY) : base(level, startX, startY)
    {
        this.dead = false;
        this.type = "acid_drip";
        this.shadowScale = 0f;
        this.infront = true;
        this.frame = 12f;
        this.isProjectile = true;
    }

    public override void Damage(Pow pow)
    {
        // Any hit destroys the drip, whatever the Pow holds.
        this.dead = true;
        base.Deactivate();
        this.level.RemoveMonster(this);
    }

    public override void Draw()
    {
        this.view = new AcidDripModel.AcidDripView(this, this.position.x, this.position.y);
    }

    public override Rect GetHitbox()
    {
        // The box is centred on x and extends upward from position.y.
        Rect rect = new Rect(this.position.x - AcidDripModel.DRIP_WIDTH/2, this.position.y, DRIP_WIDTH, DRIP_HEIGHT);
        return rect;
    }

    public override void Move(bool blockControls)
    {
        // Ratio of this frame's time to the fixed step. With 1/60 s frames and a 1/50 s fixed
        // step, each call counts down 0.833 and gravity is scaled the same way.
        float frameFactor = Time.deltaTime / Time.fixedDeltaTime;
        if (this.frame > 0f)
        {
            this.frame -= frameFactor;
            if (this.frame <= 0f)
            {
                this.frame = 0f;
                // On the step that reaches zero, the drip is placed at the mosquito's bitmap point
                // one last time; from the next call on it falls.
                position = Util.ConvertBitmapPointToWorldPoint(mosquito.view.spriteRenderer, new Vector2(93, 186));
            }
            else
            {
                this.velocity = mosquito.velocity;
                position = Util.ConvertBitmapPointToWorldPoint(mosquito.view.spriteRenderer, new Vector2(93, 186));
                if (mosquito.IsDead())
                {
                    // Uses the base version, which skips the RemoveMonster call made by this
                    // class's override.
                    base.Deactivate();
                }
            }
        }
        else
        {
            this.velocity.x = 0f;
            // Gravity is 0.75 per fixed-step equivalent, capped at -15.
            this.velocity.y -= 1f * frameFactor * 0.75f;
            if (velocity.y < -15f)
            {
                velocity.y = -15f;
            }
            if (this.level.tiles.getObstacle(this.position.x, this.position.y, false, true, false))
            {
                Deactivate();
            }
        }
        // Runs in both phases: while attached, the copied mosquito velocity drives it; after
        // release, the gravity velocity does.
        this.FixedUpdateMovement();
    }

    public override void OnDamageChris()
    {
        // No action needed
    }

    public override bool CanHurtChris()
    {
        return true;
    }

    public override void PlayAnimation(string animationName)
    {
    }

    public override void Deactivate()
    {
        base.Deactivate();
        this.level.RemoveMonster(this);
    }

    public override Sharpness GetSharpness()
    {
        return Sharpness.SHARP;
    }

    public override bool CanBeLightninged()
    {
        return false;
    }
}
