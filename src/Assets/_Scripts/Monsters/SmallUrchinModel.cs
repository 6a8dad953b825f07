/*
 * Drives a stationary urchin fixed to a surface in one of four directions. While near the camera,
 * it periodically launches a spine toward the player character's hitbox center. The constructor
 * turns the tag into the aiming vector and nudges the position against it; GetHitbox, the spine
 * spawn point and the view's rotation all read that vector. Move counts the shot timer down and
 * spawns spines. A hit kills the urchin outright and leaves it falling under gravity until
 * Deactivate removes it.
 */
using UnityEngine;

public class SmallUrchinModel : MonsterModel
{
    // columns: 4, rows: 1
    // velocity is defined at a different constant for small and large urchins
    // Note: Small URCHINS DO NOT COLLIDE WITH EACH OTHER. They can only collide with chris and
    // their spines.
    public const float URCHIN_WIDTH = .625f;
    public const float URCHIN_HEIGHT = .9375f;

    /// <summary>
    /// Unit vector set from the tag: down, left or right, and up for any other tag value.
    /// </summary>
    public Vector2 aiming; // a unit vector. Retracts any unit vector into a cardinal direction.
    /// <summary>
    /// Fixed-step frames until the next spine; counts down from 92 and restarts at 92 after each
    /// shot.
    /// </summary>
    private float ShootTimer = 92f;

    public SmallUrchinModel(LevelModel level, float startX, float startY, string tag) :
      base(level, startX, startY)
    {
        this.dead = false;
        this.type = "small_urchin";
        this.shadowScale = 0.8f;
        this.tag = tag;

        // Unit Vector to retract any given direction into 
        if (tag == "down")
        {
            this.aiming = new Vector2(0f, -1f);
        }
        else if (tag == "left")
        {
            this.aiming = new Vector2(-1f, 0f);
        }
        else if (tag == "right")
        {
            this.aiming = new Vector2(1f, 0f);
        }
        else
        {
            this.aiming = new Vector2(0f, 1f);
        }

        // Offset for aiming so that the hitbox lines up on the edge of the floor 
        this.position -= (Vector3)aiming * (.100f);
        this.prePosition = this.position;
    }

    public override void Damage(Pow pow)
    {
        if (!this.dead)
        {
            PlayDamageSound();
            velocity.x = (pow.xforce * .75f);
            velocity.y = (pow.yforce * .75f);
            // A downward urchin drops its anchor by 1.3375 on death, with prePosition moved along
            // with it, so the corpse starts from the lower point.
            if (tag == "down")
            {
                this.position.y -= 1.3375f;  // annoying positional offset
                this.prePosition.y = this.position.y;
            }
            this.dead = true;
        }
    }

    public override void Draw()
    {
        this.view = new SmallUrchinView(this, this.position.x, this.position.y);
    }

    /// <summary>
    /// Hitbox for small urchin, below the anchor when hanging down
    /// </summary>
    public override Rect GetHitbox()
    {
        // Both boxes are 0.625 by 0.9375 and centered on x. A downward urchin's box hangs below y
        // - 0.4; every other urchin's sits above y + 0.4, whether it aims left, right or up.
        if (this.tag == "down")
        {
            return new Rect(this.position.x - (SmallUrchinModel.URCHIN_WIDTH / 2f),
                          this.position.y - .4f - SmallUrchinModel.URCHIN_HEIGHT,
                          SmallUrchinModel.URCHIN_WIDTH,
                          SmallUrchinModel.URCHIN_HEIGHT);
        }
        else
        {
            Rect hitbox = new Rect(this.position.x - (SmallUrchinModel.URCHIN_WIDTH / 2f),
                             this.position.y + .4f,
                             SmallUrchinModel.URCHIN_WIDTH,
                             SmallUrchinModel.URCHIN_HEIGHT);

            return hitbox;
        }
    }

    public override void Move(bool blockControls)
    {
        float deltaTimeRate = (Time.deltaTime / Time.fixedDeltaTime);
        if (dead)
        {
            this.velocity.y -= 1f * deltaTimeRate * .75f;
            if (this.velocity.y < -14f)
            {
                this.velocity.y = -14f;
            }
        }
        else if (level.IsInCamera(this, 2f))
        {
            ShootTimer -= deltaTimeRate;
            if (ShootTimer <= 0f)
            {
                ShootTimer = 92f;
                Vector2 shootingDir = (level.chris.GetHitbox(false).center - (Vector2)this.position).normalized;
                // The spine starts 0.6 out along aiming plus 0.2 toward the target, then travels
                // at 4.75 in that target direction. dir keeps the launch direction, and urchin
                // links the spine back to its shooter.
                Vector2 spinePos = (Vector2)position + (aiming.normalized * .600f) + (.2f * shootingDir);
                SmallUrchinSpineModel spike =
                    new SmallUrchinSpineModel(level, spinePos.x, spinePos.y);

                spike.velocity = shootingDir * 4.75f;
                spike.dir = spike.velocity;
                spike.urchin = this;
                spike.Activate();

                level.AddMonster(spike);
            }
        }

        FixedUpdateMovement();
    }

    public override void OnDamageChris()
    {
    }

    public override void PlayAnimation(string animationName)
    {
    }

    public override void Deactivate()
    {
        base.Deactivate();

        // Only dead urchins are removed from the level on deactivation.
        if (dead)
        {
            level.RemoveMonster(this);
        }
    }

    public override Sharpness GetSharpness()
    {
        return Sharpness.SHARP;
    }

    //
    // Animations Below
    //
    /// <summary>
    /// Puffer Urchins Animating
    /// </summary>
    private class SmallUrchinView : MonsterView
    {
        private float frame;

        public SmallUrchinView(MonsterModel monsterModel, float startX, float startY) :
          base(monsterModel, startX, startY)
        {
        }


        public override void Update()
        {
            float deltaTimeRate = (Time.deltaTime / Time.fixedDeltaTime);

            monsterPrefab.transform.position = monsterModel.GetInterpolatedUpdatePosition();
            SmallUrchinModel smallUrchinModel = (SmallUrchinModel)monsterModel;
            Quaternion rot = spriteRenderer.transform.localRotation;

            string xmlAnimationName = null;
            /// Address all of the sprite animation possibilities
            /// If dead, show the dead sprite
            if (monsterModel.IsDead())
            {
                this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smallUrchin[3];
                if (this.monsterModel.velocity.x < 0)
                {
                    this.spriteRenderer.flipX = true;
                }
                else
                {
                    this.spriteRenderer.flipX = false;
                }
                // The dead sprite is drawn upright, mirrored when moving left.
                rot.eulerAngles = new Vector3(0, 0, 0);
            }
            else
            {
                // Normal Frame
                frame += deltaTimeRate;
                // Idle cycle of 24 frames, 8 each for sprites 0, 1 and 2; subtracting rather than
                // zeroing keeps the leftover fraction.
                if (this.frame > 24f)
                {
                    this.frame -= 24f;
                }

                if (frame < 8f)
                {
                    this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smallUrchin[0];
                }
                else if (frame < 16f)
                {
                    this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smallUrchin[1];
                }
                else
                {
                    this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.smallUrchin[2];
                }

                // Finally rotate to point toward stuff
                double angle = -Vector2.SignedAngle(smallUrchinModel.aiming, new Vector2(-1f, 0f));

                rot.eulerAngles = new Vector3(0, 0, (float)(angle + 90));

                xmlAnimationName = "SmallUrchinIdle1";
            }
            spriteRenderer.transform.localRotation = rot;
            // Rotation and scale are reapplied on every update, for both the live and the dead
            // sprite.
            spriteRenderer.transform.localScale = new Vector2(1.25f, 1.25f);
            UpdateShadingAndLighting(null, xmlAnimationName);
        }
    }
}
