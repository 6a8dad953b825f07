/*
 * Runs a falling egg grenade: each Move adds gravity with a capped falling speed, and the grenade
 * bursts into an explosion particle with a sound when it meets a tile obstacle or hits Chris. Once
 * ReflectProjectile has been called it stops hurting Chris, ignores Damage, and on each Move adds
 * a reflected Pow around itself so it can strike other monsters, bursting when it touches one. A
 * non-defensive hit only arms FramesTilDead, so removal happens on the following Move.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class EggGrenadeModel : MonsterModel
{
    public const float GRENADE_WIDTH = 0.4f;
    public const float GRENADE_HEIGHT = 0.4f;
    /// <summary>
    /// Set to 1 by a non-defensive hit; the next Move sees it and removes the grenade.
    /// </summary>
    private int FramesTilDead;
    private bool reflected;
    public EggGrenadeModel(LevelModel level, float startX, float startY) : base(level, startX, startY)
    {
        this.dead = false;
        this.type = "egg_grenade";
        this.shadowScale = 0.0f;
        this.infront = true;
        this.FramesTilDead = 0;
        this.isProjectile = true;
    }

    public override void Damage(Pow pow)
    {
        // After reflection the grenade can no longer be destroyed or armed by Pows.
        if (this.reflected)
            return;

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
        this.view = new EggGrenadeModel.EggGrenadeView(this, this.position.x, this.position.y);
    }

    public override Rect GetHitbox()
    {
        // A 0.4 by 0.4 box centred on the position.
        return new Rect(this.position.x - 0.2f, this.position.y - 0.2f, 0.4f, 0.4f);
    }

    public override void Move(bool blockControls)
    {
        float deltaTimeRate = Time.deltaTime / Time.fixedDeltaTime;
        // Gravity of 0.75 per fixed step, scaled by frame time; from rest at one fixed step per
        // frame the speed reaches the -14 cap after 19 Moves (14 / 0.75 is about 18.7).
        this.velocity.y -= 1f * deltaTimeRate * 0.75f;
        
        if ((double) this.velocity.y < -14.0)
            this.velocity.y = -14f;
        
        // This removal does not return, so the obstacle check, the reflected branch and movement
        // below still run in the same call.
        if (this.FramesTilDead == 1)
        {
            this.dead = true;
            base.Deactivate();
            this.level.RemoveMonster(this);
        }
        if (this.level.tiles.getObstacle(this.position.x, this.position.y, true, true, false))
            this.Splat();

        if(this.reflected)
        {
            // A fresh Pow is added on every Move while reflected, built from the current hitbox
            // with 1.5 times the grenade's velocity.
            var boom = new Pow(GetHitbox(), (this.velocity.x) * 1.5f, (this.velocity.y) * 1.5f, 1, 8, false, false, true, false);
            boom.reflected = true;
            this.level.pows.Add(boom);

            if (CheckForCollisionWithOtherMonster())
                this.Splat();
        }

        this.FixedUpdateMovement();
    }

    private void Splat()
    {
        var exp = new ParticleModel("Explosion", this.level, this.position.x, this.position.y);
        exp.velocity.x = 0.0f;
        exp.velocity.y = 0.0f;
        exp.ay = 0.0f;
        exp.timeToLive = 16f;
        exp.fadeOut = true;
        exp.inFront = true;
        this.level.AddParticle(exp);
        
        this.level.gm.soundManager.PlayGlobalSound(this.level.gm.soundManager.fireballLandBigSound, 0.9f, 1f, 0.8f, 1.2f, false);
        this.Deactivate();
    }

    public override void OnDamageChris()
    {
        // A reflected grenade passes Chris without bursting.
        if (!this.reflected)
            this.Splat();
    }

    public override void ReflectProjectile()
    {
        this.reflected = true;
    }

    public override bool CanHurtChris()
    {
        return !this.reflected;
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

    private class EggGrenadeView : MonsterView
    {
        public EggGrenadeView(EggGrenadeModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY)
        {
            // Enlarges the sprite to 1.5 times on both axes once at construction.
            this.spriteRenderer.transform.localScale = (Vector3)new Vector2(1.5f, 1.5f);
        }

        public override void Update()
        {
            this.monsterPrefab.transform.position = this.monsterModel.GetInterpolatedUpdatePosition();
            this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.penguin[28];
            this.showHighlights = false;
            this.UpdateShadingAndLighting(null, null, false, false, 1f);
        }
    }
}
