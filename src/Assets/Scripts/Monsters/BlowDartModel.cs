/*
 * Drives a dart projectile that moves through the base class's fixed-step movement, releases one
 * sparkle particle shortly after spawning, and takes itself out of the level when it meets a tile
 * obstacle or is struck by a defensive Pow. Every removal path pairs base deactivation with
 * LevelModel.RemoveMonster. The nested view follows the model's interpolated position and cycles
 * three trap sprites at a pace measured in fixed steps.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class BlowDartModel : MonsterModel
{
    public const float DART_WIDTH = 0.05f;
    public const float DART_HEIGHT = 0.2f;
    public float TimeToSparkle;
    public BlowDartModel(LevelModel level, float startX, float startY) : base(level, startX, startY)
    {
        dead = false;
        type = "blow_dart";
        shadowScale = 0.1f;
        infront = true;
        // Seconds until the one-off sparkle; Move counts it down with Time.deltaTime and stops
        // counting once it reaches zero or below, so AddSparkle runs at most once.
        TimeToSparkle = UnityEngine.Random.Range(0.1f, 0.3f);
        isProjectile = true;
    }

    /// <summary>
    /// Only a defensive Pow destroys the dart; any other Pow leaves it untouched.
    /// </summary>
    public override void Damage(Pow pow)
    {
        if (pow.defense)
        {
            this.dead = true;
            base.Deactivate();
            this.level.RemoveMonster(this);
        }
    }

    public override void Draw()
    {
        this.view = new BlowDartModel.BlowDartView(this, this.position.x, this.position.y);
    }

    public override Rect GetHitbox()
    {
        // The x offset of 0.025 is half of DART_WIDTH, so the box is centred horizontally on the
        // dart and reaches 0.2 upward from its y position.
        return new Rect(this.position.x - 0.025f, this.position.y, DART_WIDTH, DART_HEIGHT);
    }

    public override void Move(bool blockControls)
    {
        if ((double)this.TimeToSparkle > 0.0)
        {
            this.TimeToSparkle -= Time.deltaTime;
            if ((double)this.TimeToSparkle <= 0.0)
                this.AddSparkle();
        }
        // The obstacle test runs before movement, so the dart is removed where it stood after the
        // last tick; FixedUpdateMovement still runs afterwards in the same call.
        if (this.level.tiles.getObstacle(this.position.x, this.position.y, true, true, false))
        {
            this.Deactivate();
        }
        this.FixedUpdateMovement();
    }

    private void AddSparkle()
    {
        string animationName = "Sparkle";
        // The sparkle starts 0.4 above the dart and copies its velocity with no vertical
        // acceleration, so it travels alongside the dart for its 10-unit lifetime without fading.
        ParticleModel particleModel = new ParticleModel(animationName, this.level, this.position.x, this.position.y + 0.4f);
        particleModel.checkCollisions = false;        
        particleModel.velocity.x = this.velocity.x;
        particleModel.velocity.y = this.velocity.y;
        particleModel.ay = 0.0f;
        particleModel.timeToLive = 10f;
        particleModel.fadeOut = false;
        this.level.AddParticle(particleModel);
    }

    public override void OnDamageChris()
    {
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

    public override MonsterModel.Sharpness GetSharpness()
    {
        return MonsterModel.Sharpness.SHARP;
    }

    public override bool CanBeLightninged()
    {
        return false;
    }

    private class BlowDartView : MonsterView
    {
        private float frame;

        public BlowDartView(BlowDartModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY)
        {
            // Applied once at construction: the sprite is shrunk to 0.3 and turned a quarter turn
            // about z.
            this.spriteRenderer.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
            this.spriteRenderer.transform.Rotate(new Vector3(0f, 0f, 90f));
        }

        public override void Update()
        {
            // Ratio of render frame time to fixed step, so frame grows by one per fixed step's
            // worth of time; at 60 fps with a 0.02 s fixed step it adds about 0.83. frame % 3
            // picks the sprite, e.g. frame 4.2 gives 1.2 and templeTraps[6].
            float deltaTimeRate = Time.deltaTime / Time.fixedDeltaTime;
            this.monsterPrefab.transform.position = this.monsterModel.GetInterpolatedUpdatePosition();
            this.frame += deltaTimeRate;

            if ((double)this.frame % 3.0 < 1.0)
                this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.templeTraps[5];
            else if ((double)this.frame % 3.0 < 2.0)
                this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.templeTraps[6];
            else
                this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.templeTraps[7];

            this.UpdateShadingAndLighting(null, null, false, false, 1f);
        }
    }
}
