/*
 * An invisible sandstorm effect. Every 5 ticks it spawns a faint Sand particle 3 units right of
 * the camera, at a random height within 2 units of the camera's vertical extent, flying left at
 * speed 16 and fading out over 60 ticks. When throwCrap is set, it also throws a flying object
 * from the same edge after a first delay of 50–89 ticks and then every 5–24 ticks. Each object is
 * a FlyingRockModel with a 5-in-6 chance, otherwise a thrown BatModel. Its hitbox exists only in
 * level builder mode.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Rewired;

public class SandstormGeneratorModel : MonsterModel
{
    public const float GENERATOR_WIDTH = 0.2f;
    public const float GENERATOR_HEIGHT = 0.2f;
    public float GeneratorTimer;
    /// <summary>
    /// Chosen at construction. When false, ThrowCrapTimer stays 0 and the throw block never runs.
    /// </summary>
    public bool throwCrap;
    /// <summary>
    /// Counts down to the next thrown object. Every reload is at least 5, so it stays positive
    /// while throwing is on.
    /// </summary>
    public float ThrowCrapTimer;

    public SandstormGeneratorModel(LevelModel level, float startX, float startY, bool throwCrap) : base(level, startX, startY)
    {
        dead = false;
        type = "sandstorm_generator";
        shadowScale = 0;
        this.throwCrap = throwCrap;
        // The integer Range excludes its upper bound, so the first throw comes after 50 to 89
        // ticks.
        if (throwCrap)
            ThrowCrapTimer = UnityEngine.Random.Range(50, 90);
    }

    public override void Damage(Pow pow)
    {
    }

    public override void Draw()
    {
        view = new SandstormGeneratorView(this, position.x, position.y);
    }

    public override Rect GetHitbox()
    {
        if (!level.gm.LEVEL_BUILDER_MODE)
            return new Rect(-50, 0, 0, 0);
        Rect rect = new Rect(position.x - GENERATOR_WIDTH, position.y, GENERATOR_WIDTH, GENERATOR_HEIGHT);
        return rect;
    }

    public override void Move(bool blockControls)
    {
        float timeFactor = Time.deltaTime / Time.fixedDeltaTime;

        GeneratorTimer += timeFactor;
        if (GeneratorTimer >= 5)
        {
            // Zeroing drops the overshoot, so the interval is at least 5 ticks.
            GeneratorTimer = 0;

            Rect cameraRect = level.gm.GetCameraRect();

            ParticleModel particle = new ParticleModel("Sand", level, cameraRect.xMax + 3, UnityEngine.Random.Range(cameraRect.yMin - 2, cameraRect.yMax + 2));
            // No vertical acceleration, so the sand flies level apart from its tiny vertical
            // drift.
            particle.ay = 0;
            particle.velocity = new Vector2(-16, UnityEngine.Random.Range(-0.01f, 0.01f));
            particle.alpha = UnityEngine.Random.Range(0.05f, 0.15f);
            particle.rotation = UnityEngine.Random.Range(0f, 360f);
            particle.scale = UnityEngine.Random.Range(0.9f, 1.3f);
            particle.timeToLive = 60;
            particle.fadeOut = true;
            level.AddParticle(particle);
        }

        if (ThrowCrapTimer > 0)
        {
            ThrowCrapTimer -= timeFactor;
            if (ThrowCrapTimer <= 0)
            {
                Rect cameraRect = level.gm.GetCameraRect();
                // Range(0, 6) gives 0–5, so values 0–4 (5 in 6) throw a rock and 5 throws a bat.
                if (UnityEngine.Random.Range(0, 6) < 5)
                {
                    FlyingRockModel flyingRock = new FlyingRockModel(level, cameraRect.xMax + 3, UnityEngine.Random.Range(cameraRect.yMin - 2, cameraRect.yMax + 2));
                    // The rock is activated before it is given its velocity and added to the
                    // level.
                    flyingRock.Activate();
                    flyingRock.velocity = new Vector2(-16, UnityEngine.Random.Range(-0.01f, 0.01f));
                    level.AddMonster(flyingRock);
                }
                else
                {
                    BatModel bat = new BatModel(level, cameraRect.xMax + 3, UnityEngine.Random.Range(cameraRect.yMin - 2, cameraRect.yMax + 2));
                    // The bat is flagged as thrown before activation, then given the same leftward
                    // flight as the rock.
                    bat.thrown = true;
                    bat.Activate();
                    bat.velocity = new Vector2(-16, UnityEngine.Random.Range(-0.01f, 0.01f));
                    level.AddMonster(bat);
                }

                // Following throws come every 5 to 24 ticks, since the upper bound is excluded.
                ThrowCrapTimer = UnityEngine.Random.Range(5, 25);
            }
        }

        FixedUpdateMovement();
    }

    public override void OnDamageChris()
    {
    }

    public override bool CanHurtChris()
    {
        return false;
    }

    public override void PlayAnimation(string animationName)
    {
    }

    public override bool IsActive()
    {
        return true;
    }

    public override void Deactivate()
    {
    }

    public override Sharpness GetSharpness()
    {
        return MonsterModel.Sharpness.BLUNT;
    }

    public override bool CanBeLightninged()
    {
        return false;
    }

    public override bool BlocksSpells()
    {
        return false;
    }

    class SandstormGeneratorView : MonsterView
    {
        public SandstormGeneratorView(SandstormGeneratorModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY)
        {
        }

        public override void Update()
        {
            monsterPrefab.transform.position = this.monsterModel.GetInterpolatedUpdatePosition();

            // The sprite is switched off on every update, so the generator is never drawn.
            spriteRenderer.enabled = false;

            UpdateShadingAndLighting();
        }
    }
}
