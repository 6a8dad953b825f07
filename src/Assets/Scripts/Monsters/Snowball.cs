/*
 * Models a blunt projectile that flies along its velocity and bursts into five particles when it
 * reaches a solid tile, is struck, or touches Chris, then removes itself from the level. Move
 * applies a death left pending by Damage, checks tiles, emits a damaging Pow while reflected, and
 * then moves. Once reflected, Damage is ignored and it no longer hurts Chris. The view draws one
 * fixed sprite with no rotation.
 */
using System;
using UnityEngine;

public class SnowballModel : MonsterModel
{
    public const float SNOWBALL_WIDTH = .4f;
    public const float SNOWBALL_HEIGHT = .4f;

    /// <summary>
    /// Set to 1 by a non-defense hit, so that the next Move splats the snowball.
    /// </summary>
    private int FramesTilDead = 0;
    private bool reflected = false;

    public SnowballModel(LevelModel level, float startX, float startY) : base(level, startX, startY)
    {
        this.dead = false;
        this.type = "snowball";
        this.shadowScale = 0;
        this.infront = true;
        this.FramesTilDead = 0;
        this.isProjectile = true;
    }

    /// <summary>
    /// Hits are honoured in every game mode. Only reflection makes the snowball ignore them.
    /// </summary>
    public override void Damage(Pow pow)
    {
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
        view = new SnowballView(this, position.x, position.y);
    }

    public override Rect GetHitbox()
    {
        Rect r = new Rect(position.x - SNOWBALL_WIDTH / 2,
                position.y - SNOWBALL_HEIGHT / 2, SNOWBALL_WIDTH, SNOWBALL_HEIGHT);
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
            // The Pow covers the hitbox and carries 1.5 times the velocity. For example, (0, -8)
            // becomes (0, -12).
            Pow pow = new Pow(GetHitbox(), velocity.x * 1.5f, velocity.y * 1.5f, 1, 8, false, false, true, false);
            pow.reflected = true;
            level.pows.Add(pow);
            if (CheckForCollisionWithOtherMonster())
            {
                Splat();
            }
        }

        FixedUpdateMovement();
    }

    private void Splat()
    {
        for (int i = 0; i < 5; i++)
        {
            string name = "Snowball Piece1";
            // Each 0.2-wide band below 0.8 picks pieces 2 to 5, and values from 0.8 upward keep
            // piece 1. For example, 0.55 picks Piece4.
            float rand = UnityEngine.Random.Range(0, 1f);
            if (rand < .2f)
            {
                name = "Snowball Piece2";
            }
            else if (rand < .4f)
            {
                name = "Snowball Piece3";
            }
            else if (rand < .6f)
            {
                name = "Snowball Piece4";
            }
            else if (rand < .8f)
            {
                name = "Snowball Piece5";
            }

            ParticleModel particle = new ParticleModel(name, level, position.x, position.y);
            // Each piece gets independent random x and y speeds in the range -12 to 12.
            particle.velocity.x = UnityEngine.Random.Range(-12f, 12f);
            particle.velocity.y = UnityEngine.Random.Range(-12f, 12f);
            particle.checkCollisions = true;
            particle.timeToLive = 16f;
            level.AddParticle(particle);
        }

        // Deactivate removes the snowball from the level.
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
        base.Deactivate();
        level.RemoveMonster(this);
    }

    public override Sharpness GetSharpness()
    {
        // Reports a blunt impact, where the slimeball and spine report sharp.
        return Sharpness.BLUNT;
    }

    public override bool CanBeLightninged()
    {
        return false;
    }

    //////////////////////////////////////////////////////

    private class SnowballView : MonsterView
    {
        public SnowballView(SnowballModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY)
        {
        }

        public override void Update()
        {
            //Set position:
            monsterPrefab.transform.position = monsterModel.GetInterpolatedUpdatePosition();

            // A single static frame with no rotation, since a round sprite needs no heading.
            spriteRenderer.sprite = monsterModel.level.gm.spriteManager.snowman[0];

            showHighlights = false;
            UpdateShadingAndLighting(null, null, false, false, 1.0f);
        }
    }
}
