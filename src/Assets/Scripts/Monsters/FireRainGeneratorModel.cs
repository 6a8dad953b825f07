/*
 * Runs a repeating 450-tick cycle. At tick 200 it shakes the camera, plays a heavy step sound and
 * starts a screen fade-out. From tick 250 it drops FireRainModel objects at random x across the
 * camera view. At 450 it resets to zero and fades back in. Move does all the work, and the nested
 * view only follows the interpolated position with its sprite switched off, so the generator is
 * never seen. Outside level builder mode the hitbox is a zero-sized rect at x -50, so nothing in
 * play can touch it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Rewired;

public class FireRainGeneratorModel : MonsterModel
{
    public const float GENERATOR_WIDTH = 0.2f;
    public const float GENERATOR_HEIGHT = 0.2f;
    /// <summary>
    /// Counts fixed-step ticks. It is advanced by timeFactor, so the cycle takes the same game time
    /// at any frame rate.
    /// </summary>
    public float GeneratorTimer;
    /// <summary>
    /// Guards the rumble block so the shake, sound and fade-out fire once per cycle, not on every
    /// tick past 200.
    /// </summary>
    public bool StartedRumble;
    /// <summary>
    /// Starts at zero, so the first drop of each rain phase happens on the first tick at or past
    /// 250.
    /// </summary>
    public float FireRainCooldown;

    public FireRainGeneratorModel(LevelModel level, float startX, float startY) : base(level, startX, startY)
    {
        dead = false;
        type = "fire_rain_generator";
        shadowScale = 0;
    }

    public override void Damage(Pow pow)
    {
    }

    public override void Draw()
    {
        view = new FireRainGeneratorView(this, position.x, position.y);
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
        // Turns this frame's length into fixed-step units, e.g. a 1/60 s frame with a 0.02 s fixed
        // step gives about 0.83.
        float timeFactor = Time.deltaTime / Time.fixedDeltaTime;

        GeneratorTimer += timeFactor;
        // Reset comes first, so the 200 and 250 checks below see the fresh timer on this same
        // tick, and clearing StartedRumble arms the next rumble.
        if (GeneratorTimer >= 450)
        {
            GeneratorTimer = 0;
            StartedRumble = false;
            level.gm.faderController.StartFadeIn(0.45f);
        }

        if (GeneratorTimer >= 200 && !StartedRumble)
        {
            StartedRumble = true;
            level.view.ShakeCamera(3, 0.05f);
            level.gm.soundManager.PlayGlobalSound(level.gm.soundManager.monsterBigStep, 1f, 1f, 0.55f, 0.6f, true);
            level.gm.faderController.StartFadeOut(0.45f);
        }

        // The rain window runs from 250 until the reset at 450. The cooldown only counts down
        // inside it, so any value left over carries into the next cycle's rain.
        if (GeneratorTimer >= 250)
        {
            FireRainCooldown -= timeFactor;
            if (FireRainCooldown <= 0)
            {
                // Adding instead of assigning keeps the overshoot, e.g. a cooldown of -0.3 plus a
                // roll of 4.2 gives 3.9 ticks to the next drop.
                FireRainCooldown += UnityEngine.Random.Range(3f, 6f);
                Rect cameraRect = level.gm.GetCameraRect();
                // The x range reaches 3 units past the camera's right edge. Every drop starts at
                // the fixed y of -1.5 whatever the camera height.
                float x = UnityEngine.Random.Range(cameraRect.x, cameraRect.x + cameraRect.width + 3);
                FireRainModel fireRainModel = new FireRainModel(level, x, -1.5f);
                level.AddMonster(fireRainModel);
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

    class FireRainGeneratorView : MonsterView
    {
        public FireRainGeneratorView(FireRainGeneratorModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY)
        {
        }

        public override void Update()
        {
            monsterPrefab.transform.position = this.monsterModel.GetInterpolatedUpdatePosition();

            // The sprite is switched off on every update, so the generator stays invisible while
            // its position and lighting still update.
            spriteRenderer.enabled = false;

            UpdateShadingAndLighting();
        }
    }
}
