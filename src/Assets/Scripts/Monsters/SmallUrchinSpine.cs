/*
 * Models a spine that grows in place, waits, then flies, sticks briefly in a wall, and is removed.
 * Move grows scale from 0.1 to 1, then counts DelayTimer to 20, and it calls FixedUpdateMovement
 * only after both have finished. Hitting a solid tile zeroes the velocity and starts a 25-step
 * countdown in FramesTilDead. If the owning urchin dies before launch, the spine is removed at
 * once. The view rotates by dir rather than by velocity and scales the sprite by the model's
 * growth.
 */
using System;
using UnityEngine;

public class SmallUrchinSpineModel : MonsterModel
{
    public const float SPINE_WIDTH = .1f;
    public const float SPINE_HEIGHT = .4f;
    
    /// <summary>
    /// 0 means live. 1 means remove on this Move. Larger values are the countdown that runs while
    /// the spine is stuck in a wall.
    /// </summary>
    private int FramesTilDead = 0;
    private bool reflected = false;
    /// <summary>
    /// Counts fixed steps after the spine is fully grown. Movement starts only when it reaches 20.
    /// </summary>
    private float DelayTimer = 0;
    private bool playedInitSound = false;

    /// <summary>
    /// The view rotates by this rather than by velocity, so a stuck spine with zero velocity keeps
    /// its angle. ReflectProjectile mirrors its x.
    /// </summary>
    public Vector2 dir;
    private float scale = .1f;
    /// <summary>
    /// If this urchin is dead while the spine is still in its launch delay, the spine is removed.
    /// </summary>
    public SmallUrchinModel urchin;

    public SmallUrchinSpineModel(LevelModel level, float startX, float startY) : base(level, startX, startY)
    {
        this.dead = false;
        this.type = "small_urchin_spine";
        this.shadowScale = 0;
        this.infront = false;
        this.FramesTilDead = 0;
        this.isProjectile = true;
    }

    public override void Damage(Pow pow)
    {
        // A spine that is stuck or about to be removed ignores further hits.
        if (FramesTilDead > 0)
            return;

        if (reflected)
            return;

        if (pow.defense)
        {
            Splat();
        }
        else
        {
            FramesTilDead = 1;
        }
    }

    public override void Draw()
    {
        view = new SmallUrchinSpineView(this, position.x, position.y);
    }

    public override Rect GetHitbox()
    {
        //Flip width and height so if the spine is going horizontally, hitbox is narrow in height and wide in width:
        float angle = -Vector2.SignedAngle(velocity, new Vector2(-1, 0));
        // The angle is in degrees from the leftward direction. The 0.4-wide, 0.1-tall box is used
        // when its sine exceeds 0.5, meaning an angle strictly between 30 and 150 degrees. Every
        // other angle gets the 0.1-wide, 0.4-tall box.
        if (Math.Sin(angle * Math.PI / 180) > .5f)
        {
            Rect r = new Rect(position.x - SPINE_HEIGHT / 2,
                    position.y - (SPINE_WIDTH) / 2, SPINE_HEIGHT, SPINE_WIDTH);
            return r;
        }
        else
        { 
            Rect r = new Rect(position.x - (SPINE_WIDTH) / 2,
                        position.y - SPINE_HEIGHT / 2, SPINE_WIDTH, SPINE_HEIGHT);
            return r;
        }
    }

    public override void Move(bool blockControls)
    {
        float frames = Time.deltaTime / Time.fixedDeltaTime;

        // Scale grows 0.04 per fixed step. Going from 0.1 to 1 takes about 23 steps (0.9 / 0.04 =
        // 22.5).
        if (scale < 1)
            scale += .04f * frames;
        else
        {
            // This clamps any overshoot, so for example 1.02 becomes exactly 1 before the launch
            // delay counts.
            scale = 1;
            if (DelayTimer < 20)
                DelayTimer += frames;
        }

        // The sound plays only once, on the first Move.
        if (!playedInitSound)
        {
            playedInitSound = true;
            SoundManager.PlaySound(level.gm.soundManager.spearTrapSound, view.audioSource, SPINE_HEIGHT * 1, .5f, 1.4f, 1.6f, true, position);
        }

        // The countdown starts at 25 when the spine sticks. After 24 decrements it reaches 1, and
        // the check below removes the spine on that same Move.
        if (FramesTilDead > 1)
            FramesTilDead--;

        if (FramesTilDead == 1)
        {
            dead = true;
            Splat();
        }

        if (urchin != null && urchin.IsDead() && DelayTimer < 20)
        {
            dead = true;
            Splat();
        }

        // Only the first wall contact starts the countdown. Zeroing the velocity keeps the stuck
        // spine in place even though FixedUpdateMovement still runs.
        if (FramesTilDead == 0 && level.tiles.getObstacle(position.x, position.y, true, true, false))
        {
            FramesTilDead = 25;
            velocity = new Vector2(0, 0);
        }

        if (reflected)
        {
            Pow pow = new Pow(GetHitbox(), velocity.x * 1.5f, velocity.y * 1.5f, 1, 8, false, false, true, false);
            pow.reflected = true;
            level.pows.Add(pow);
            if (CheckForCollisionWithOtherMonster())
            {
                Splat();
            }
        }

        // The spine stays put until it is fully grown and the 20-step delay has passed.
        if (scale >= 1 && DelayTimer >= 20)
            FixedUpdateMovement();
    }

    private void Splat()
    {
        // Unlike the other projectiles, this spawns no particles. It only removes the spine.
        Deactivate();
    }

    public override void OnDamageChris()
    {
        if (!reflected)
            Splat();
    }

    public override void ReflectProjectile()
    {
        reflected = true;
        // Only dir is mirrored here. The velocity is left as it is.
        dir.x = -dir.x;
    }

    public override bool CanHurtChris()
    {
        // A spine that is stuck in a wall or pending removal cannot hurt Chris.
        if (FramesTilDead > 0)
            return false;
        return !reflected;
    }

    public override void PlayAnimation(string animationName)
    {
    }

    public override void Deactivate()
    {
        base.Deactivate();
        level.RemoveMonster(this);
    }

    public override Sharpness GetSharpness()
    {
        return Sharpness.SHARP;
    }

    public override bool CanBeLightninged()
    {
        return false;
    }

    //////////////////////////////////////////////////////

    private class SmallUrchinSpineView : MonsterView
    {
        public SmallUrchinSpineView(SmallUrchinSpineModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY)
        {
            // The low sorting order draws the spine behind other sprites, and forceTint darkens it
            // to grey.
            spriteRenderer.sortingOrder = -100;
            forceTint = new Color(.2f, .2f, .2f);
        }

        public override void Update()
        {
            //Set position:
            monsterPrefab.transform.position = monsterModel.GetInterpolatedUpdatePosition();

            //Set rotation:
            Quaternion rotation = spriteRenderer.transform.localRotation;
            double angle = -Vector2.SignedAngle(((SmallUrchinSpineModel)monsterModel).dir, new Vector2(-1, 0));
            // Using dir instead of velocity keeps the orientation after the spine stops. A fixed
            // 45 degrees is added to the angle.
            rotation.eulerAngles = new Vector3(0, 0, (float)angle + 45);
            spriteRenderer.transform.localRotation = rotation;

            spriteRenderer.sprite = monsterModel.level.gm.spriteManager.smallUrchin[4];

            Vector2 scale = spriteRenderer.transform.localScale;
            // The model's growth value scales the sprite equally on both axes.
            scale = new Vector2(((SmallUrchinSpineModel)monsterModel).scale, ((SmallUrchinSpineModel)monsterModel).scale);
            spriteRenderer.transform.localScale = scale;

            showHighlights = false;
            UpdateShadingAndLighting(null, null, false, false, 1.0f);
        }
    }
}
