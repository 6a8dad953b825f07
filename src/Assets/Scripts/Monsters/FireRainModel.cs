/*
 * Simulates one falling fire drop: Move forces a fixed diagonal velocity every tick, starts its
 * sound once through the view's audio source, and splats on the first tile obstacle, scattering
 * firesparks and removing itself. Contact with Chris splats it too; a defensive Pow removes it at
 * once, while any other Pow arms FramesTilDead so the next Move removes it without sparks. Its own
 * Deactivate is empty, so each removal calls base.Deactivate and RemoveMonster directly. It
 * supplies a light range and colour and deals 24 damage in mean mode, and the view gives each drop
 * a random size and loops three flame sprites.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class FireRainModel : MonsterModel
{
    public const float FIRE_RAIN_WIDTH = 0.3f;
    public const float FIRE_RAIN_HEIGHT = 0.3f;
    private int FramesTilDead;
    /// <summary>
    /// Keeps the sound to the first Move; it reads the view's audio source, so Draw must have run
    /// by then.
    /// </summary>
    private bool playedSound;

    public FireRainModel(LevelModel level, float startX, float startY) : base(level, startX, startY)
    {
        this.dead = false;
        this.type = "fire_rain";
        this.shadowScale = 0.0f;
        this.infront = false;
        this.FramesTilDead = 0;
        this.isProjectile = true;
    }

    public override void Damage(Pow pow)
    {
        if (pow.defense)
        {
            this.dead = true;
            base.Deactivate();
            this.level.RemoveMonster(this);
        }
        else
            this.FramesTilDead = 1;
    }

    public override void Draw()
    {
        this.view = new FireRainModel.FireRainView(this, this.position.x, this.position.y);
    }

    public override Rect GetHitbox()
    {
        return new Rect(this.position.x - 0.15f, this.position.y - 0.15f, FIRE_RAIN_WIDTH , FIRE_RAIN_HEIGHT );
    }

    public override void Move(bool blockControls)
    {
        if(!this.playedSound)
        {
            SoundManager.PlaySound(this.level.gm.soundManager.fireballBigSound, this.view.audioSource, 0.6f, 0.6f, 2f, 2.3f, true, this.position);
            this.playedSound = true;
        }

        if (this.FramesTilDead == 1)
        {
            this.dead = true;
            base.Deactivate();
            this.level.RemoveMonster(this);
        }
        // Reset every tick, so the drop always moves 5.5 to the left and 12 down whatever its
        // velocity was before.
        this.velocity.x = -5.5f;
        this.velocity.y = -12f;

        if (this.level.tiles.getObstacle(this.position.x, this.position.y, true, true, false))
            this.Splat();
        this.FixedUpdateMovement();
    }

    private void Splat()
    {
        // Sixteen attempts, but ThrowOffFirespark returns without a particle for one of its four
        // outcomes, so about twelve sparks appear.
        for (int index = 1; index <= 16; ++index)
            this.ThrowOffFirespark(true);
        this.dead = true;
        base.Deactivate();
        this.level.RemoveMonster(this);
    }

    public void ThrowOffFirespark(bool anyDirection)
    {
        string animationName;

        // The integer overload of Random.Range excludes the upper bound, giving 0, 1, 2 or 3; a 3
        // reaches the final branch and spawns nothing.
        float sparkVariant = UnityEngine.Random.Range(0, 4);

        if ((double) sparkVariant < 1.0)
            animationName = "Firespark1";
        else if ((double) sparkVariant < 2.0)
            animationName = "Firespark2";
        else if ((double) sparkVariant < 3.0)
            animationName = "Firespark3";
        else
            return;
        
        // Sparks start one unit above the drop with up to 0.1 of random jitter on each axis.
        ParticleModel particleModel = new ParticleModel(animationName, this.level, this.position.x + UnityEngine.Random.Range(-0.1f, 0.1f), this.position.y + 1f + UnityEngine.Random.Range(-0.1f, 0.1f));
        particleModel.checkCollisions = true;
        // Throws the spark against the drop's horizontal direction: with velocity.x = -5.5,
        // Mathf.Sign gives -1 and the result is (-5.5 + 20) / 5 = 2.9.
        particleModel.velocity.x = (this.velocity.x - (float) Mathf.Sign(this.velocity.x) * 20f) / 5.0f;
        particleModel.velocity.y = UnityEngine.Random.Range(-10f, 10f) / 5.0f;
        particleModel.ay = -0.1f;

        // anyDirection replaces both velocity components with random values in -10..10 and a
        // stronger downward pull.
        if (anyDirection)
        {
            particleModel.velocity.x = UnityEngine.Random.Range(-10f, 10f);
            particleModel.velocity.y = UnityEngine.Random.Range(-10f, 10f);
            particleModel.ay = -0.5f;
        }
        // Lifetime falls between 20 and 40.
        particleModel.timeToLive = 30f + UnityEngine.Random.Range(-10f, 10f);
        particleModel.fadeOut = true;
        this.level.AddParticle(particleModel);
    }

    public override void OnDamageChris()
    {
        this.Splat();
    }

    public override bool CanHurtChris()
    {
        return true;
    }

    public override void PlayAnimation(string animationName)
    {
    }

    /// <summary>
    /// Left empty, so calling Deactivate leaves the drop in the level; removal goes through the
    /// explicit base calls in Damage, Move and Splat.
    /// </summary>
    public override void Deactivate()
    {
    }

    public override bool IsActive()
    {
        return true;
    }

    public override MonsterModel.Sharpness GetSharpness()
    {
        return MonsterModel.Sharpness.SHARP;
    }

    public override bool CanBeLightninged()
    {
        return false;
    }

    public override float GetLightRange()
    {
        return 5f;
    }

    public override Color GetLightColor()
    {
        Color color;
        ColorUtility.TryParseHtmlString("#472B06FF", out color);
        return color;
    }

    /// <summary>
    /// Mean mode fixes the damage at 24; otherwise the base value is used.
    /// </summary>
    public override float GetDamageToChrisLevel()
    {
        if (level.gm.gameData.IsMeanMode())
            return 24f;

        return base.GetDamageToChrisLevel();
    }

    private class FireRainView : MonsterView
    {
        private float frame;

        public FireRainView(FireRainModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY)
        {
            // Random per-drop scale between 0.7 and 1, kept for the drop's whole life.
            float scale = UnityEngine.Random.Range(0.7f, 1f);
            this.spriteRenderer.transform.localScale = new Vector3(scale, scale, scale);
        }

        public override void Update()
        {
            float deltaTimeRate = Time.deltaTime / Time.fixedDeltaTime;
            this.monsterPrefab.transform.position = this.monsterModel.GetInterpolatedUpdatePosition();
            this.frame += deltaTimeRate;
            
            // Wraps the counter into a 9-step cycle with three steps per sprite, keeping the
            // fraction: frame 7.5 shows [24], 4 shows [25], 2 shows [26].
            if ((double) this.frame > 9.0)
                this.frame -= 9f;
            
            if ((double) this.frame > 6.0)
                this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.miscellaneousMonsters[24];
            else if ((double) this.frame > 3.0)
                this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.miscellaneousMonsters[25];
            else
                this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.miscellaneousMonsters[26];
            
            this.showHighlights = false;
            
            this.UpdateShadingAndLighting(null, null, false, false, 1f);
        }
    }
}
