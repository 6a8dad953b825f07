/*
 * Runs the same dart projectile behaviour as the blow dart but with no tile-obstacle check in
 * Move, so this dart leaves the level only through Damage or Deactivate. Its sparkle is placed at
 * a fixed pixel of the drawn sprite mapped into world space, which needs the view created by Draw
 * to exist before the sparkle timer runs out. The view shows one fixed sprite and mirrors it by
 * horizontal direction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DartModel : MonsterModel
{
    public const float DART_WIDTH = 0.05f;
    public const float DART_HEIGHT = 0.2f;
    public float TimeToSparkle;
    public DartModel(LevelModel level, float startX, float startY) : base(level, startX, startY)
    {
        dead = false;
        type = "dart";
        shadowScale = 0.1f;
        infront = true;
        // Random delay in seconds, counted down in Move; the sparkle fires once, when it first
        // drops to zero or below.
        TimeToSparkle = UnityEngine.Random.Range(0.1f, 0.3f);
        isProjectile = true;
    }

    public override void Damage(Pow pow)
    {
        // Defensive Pows remove the dart; all others are ignored.
        if (pow.defense)
        {
            this.dead = true;
            base.Deactivate();
            this.level.RemoveMonster(this);
        }
    }

    public override void Draw()
    {
        this.view = new DartModel.DartView(this, this.position.x, this.position.y);
    }

    public override Rect GetHitbox()
    {
        // Centred horizontally by half of DART_WIDTH and extending 0.2 upward from position.y.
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

        // Move itself never removes this dart, whatever it runs into.
        this.FixedUpdateMovement();
    }

    private void AddSparkle()
    {
        // Maps bitmap point (16, 73) through the view's sprite renderer, so the sparkle appears at
        // that spot on the drawn dart rather than at the model position.
        Vector2 worldPoint = Util.ConvertBitmapPointToWorldPoint(this.view.spriteRenderer, new Vector2(16f, 73f), false);
        string animationName = "Sparkle";
        ParticleModel particleModel = new ParticleModel(animationName, this.level, worldPoint.x, worldPoint.y);
        particleModel.checkCollisions = false;
        // The sparkle inherits the dart's velocity and has no vertical acceleration, so it keeps
        // pace with the dart.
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

    private class DartView : MonsterView
    {
        public DartView(DartModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY)
        {
        }

        public override void Update()
        {
            // Mirrors the sprite while moving right; zero or negative horizontal speed leaves it
            // unflipped.
            if ((double)this.monsterModel.velocity.x > 0.0)
                this.spriteRenderer.flipX = true;
            else
                this.spriteRenderer.flipX = false;
            
            this.monsterPrefab.transform.position = this.monsterModel.GetInterpolatedUpdatePosition();
            this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.woe[14];
            this.UpdateShadingAndLighting(null, null, false, false, 1f);
        }
    }
}
