/*
 * Models a projectile that flies along its velocity and bursts into particles when it reaches a
 * solid tile, is struck, or touches Chris, then removes itself from the level. Move runs each
 * fixed step in this order: a death left pending by Damage, then the tile check, then, once
 * reflected, a damaging Pow laid over its own hitbox, and finally FixedUpdateMovement.
 * ReflectProjectile only sets a flag. After that, Damage is ignored and the slimeball no longer
 * hurts Chris. The nested view turns the sprite to face along the velocity and switches between
 * two frames over time.
 */
using System;
using UnityEngine;

public class SlimeballModel : MonsterModel
{
    public const float SLIMEBALL_WIDTH = .4f;
    public const float SLIMEBALL_HEIGHT = .4f;

    /// <summary>
    /// 0 means alive. Damage sets it to 1 so that the next Move splats the slimeball, instead of
    /// splatting it during the hit.
    /// </summary>
    private int FramesTilDead = 0;
    /// <summary>
    /// Once set, the slimeball ignores Damage and contact with Chris, and each Move emits a Pow
    /// that can hurt other monsters.
    /// </summary>
    private bool reflected = false;

    public SlimeballModel(LevelModel level, float startX, float startY) : base(level, startX, startY)
    {
        this.dead = false;
        this.type = "slimeball";
        this.shadowScale = 0;
        this.infront = true;
        this.FramesTilDead = 0;
        this.isProjectile = true;
    }

    public override void Damage(Pow pow)
    {
        if (reflected)
            return;

        // In mean mode every hit is ignored, so only a tile, Chris or a monster collision can end
        // the slimeball.
        if (level.gm.gameData.IsMeanMode())
            return;

        // A defense Pow splats at once. Any other Pow defers the splat to the next Move through
        // FramesTilDead.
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
        view = new SlimeballView(this, position.x, position.y);
    }

    public override Rect GetHitbox()
    {
        // The box is centred on position. For example, at (3, 2) it spans x 2.8 to 3.2 and y 1.8
        // to 2.2.
        Rect r = new Rect(position.x - SLIMEBALL_WIDTH / 2,
                position.y - SLIMEBALL_HEIGHT / 2, SLIMEBALL_WIDTH, SLIMEBALL_HEIGHT);
        return r;
    }

    public override void Move(bool blockControls)
    {
        
        if (FramesTilDead == 1)
        {
            dead = true;
            Splat();
        }

        if (level.tiles.getObstacle(position.x, position.y, true, true, false))
        {
            Splat();
        }

        if (reflected)
        {
            // The Pow covers the current hitbox and carries 1.5 times the velocity. For example, a
            // velocity of (4, 0) gives (6, 0).
            Pow pow = new Pow(GetHitbox(), velocity.x * 1.5f, velocity.y * 1.5f, 1, 8, false, false, true, false);
            pow.reflected = true;
            level.pows.Add(pow);
            // Touching any other monster while reflected ends the slimeball.
            if (CheckForCollisionWithOtherMonster())
            {
                Splat();
            }
        }

        FixedUpdateMovement();
    }

    private void Splat()
    {
        ParticleModel particle = new ParticleModel("Slimeball Splat", level, position.x, position.y);
        // The angle is measured from the leftward direction and negated. A velocity of (0, -1) has
        // a signed angle of -90 to the left, so the splat is rotated 90 degrees.
        particle.rotation = -Vector2.SignedAngle(velocity, new Vector2(-1, 0));
        particle.timeToLive = 4f;
        particle.fadeOutImmediately = true;
        particle.ay = 0;
        level.AddParticle(particle);

        // Four pieces are spawned. Each has an even chance of either sprite and random x and y
        // speeds in the range -12 to 12.
        for (int i = 0; i < 4; i++)
        {
            string name = "Slimeball Piece1";
            if (UnityEngine.Random.Range(0, 1f) < .5f)
            {
                name = "Slimeball Piece2";
            }

            particle = new ParticleModel(name, level, position.x, position.y);
            particle.velocity.x = UnityEngine.Random.Range(-12f, 12f);
            particle.velocity.y = UnityEngine.Random.Range(-12f, 12f);
            particle.checkCollisions = true;
            particle.timeToLive = 16f;
            level.AddParticle(particle);
        }

        // Deactivate also removes the slimeball from the level, so Splat always ends it.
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
    }

    public override bool CanHurtChris()
    {
        return !reflected;
    }

    public override void PlayAnimation(string animationName)
    {
    }

    public override void Deactivate()
    {
        // The base deactivation runs before the level drops the monster.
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

    private class SlimeballView : MonsterView
    {
        private float frame = 0;

        public SlimeballView(SlimeballModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY)
        {
        }

        public override void Update()
        {
            // This converts the render delta into fixed-step units. At 60 fps with a 0.02 s fixed
            // step, 0.0167 / 0.02 gives about 0.83 per frame, so the animation speed does not
            // depend on frame rate.
            float frames = Time.deltaTime / Time.fixedDeltaTime;

            //Set position:
            monsterPrefab.transform.position = monsterModel.GetInterpolatedUpdatePosition();

            //Set rotation:
            Quaternion rotation = spriteRenderer.transform.localRotation;
            // The same leftward-relative angle as the splat particle keeps the sprite pointing
            // along the flight direction.
            double angle = -Vector2.SignedAngle(monsterModel.velocity, new Vector2(-1, 0));
            rotation.eulerAngles = new Vector3(0, 0, (float)angle);
            spriteRenderer.transform.localRotation = rotation;

            //Update frame:
            frame += frames;
            // The first sprite shows for 8 fixed steps. After that the second one holds, because
            // frame keeps growing.
            if (frame < 8)
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.slime[21];
            else
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.slime[22];

            showHighlights = false;
            UpdateShadingAndLighting(null, null, false, false, 1.0f);
        }
    }
}
