/*
 * Moves a thrown rock that keeps whatever velocity it already has, since Move sets none, and
 * breaks it into four falling debris particles when it is destroyed. Every Pow plays a crumble
 * sound; a defensive Pow or contact with Chris removes and breaks it at once, while any other Pow
 * arms FramesTilDead so the next Move does the same. It counts as blunt and can be struck by
 * lightning, and its view picks one of four rock sprites per rock.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class FlyingRockModel : MonsterModel
{
    public const float ROCK_WIDTH = 0.5f;
    public const float ROCK_HEIGHT = 0.5f;
    /// <summary>
    /// Set to 1 by a non-defensive Pow; Move removes and breaks the rock when it sees 1.
    /// </summary>
    private int FramesTilDead;
    public FlyingRockModel(LevelModel level, float startX, float startY) : base(level, startX, startY)
    {
        this.dead = false;
        this.type = "flying_rock";
        this.shadowScale = 0.0f;
        this.infront = true;
        this.FramesTilDead = 0;
        this.isProjectile = true;
    }

    public override void Damage(Pow pow)
    {
        // The crumble plays for every Pow, before the defense check.
        this.level.gm.soundManager.PlayGlobalSound(this.level.gm.soundManager.crumbleSound, 1f, 1f, 0.6f, 0.7f, true);
        if (pow.defense)
        {
            this.dead = true;
            base.Deactivate();
            this.level.RemoveMonster(this);
            this.Splat();
        }
        else
            this.FramesTilDead = 1;
    }

    public override void Draw()
    {
        this.view = new FlyingRockModel.FlyingRockView(this, this.position.x, this.position.y);
    }

    public override Rect GetHitbox()
    {
        return new Rect(this.position.x - 0.25f, this.position.y - 0.25f, 0.5f, 0.5f);
    }

    public override void Move(bool blockControls)
    {
        
        if (this.FramesTilDead == 1)
        {
            this.dead = true;
            base.Deactivate();
            this.Splat();
            this.level.RemoveMonster(this);
        }

        // Runs even after removal in the same call.
        this.FixedUpdateMovement();
    }

    public void Splat()
    {
        // Four pieces spread around the rock, each given the rock's velocity plus a fixed push
        // with a downward y part, falling under -0.75 acceleration for 40 units of lifetime. E.g.
        // a rock moving at (5, 0) sends p1 off at (-1, -6).
        var p1 = new ParticleModel("Skull Pillar Piece3", this.level, this.position.x - 0.3f, this.position.y + 0.25f);
        var p2 = new ParticleModel("Skull Pillar Piece2", this.level, this.position.x + 0.2f, this.position.y - 0.4f);
        var p3 = new ParticleModel("Skull Pillar Piece3", this.level, this.position.x - 0.1f, this.position.y + 0.4f);
        var p4 = new ParticleModel("Skull Pillar Piece4", this.level, this.position.x + 0.4f, this.position.y - 0.3f);
        p1.timeToLive = 40;
        p2.timeToLive = 40;
        p3.timeToLive = 40;
        p4.timeToLive = 40;
        p1.ay = -0.75f;
        p2.ay = -0.75f;
        p3.ay = -0.75f;
        p4.ay = -0.75f;
        p1.velocity = velocity + new Vector2(-6.0f, -6.0f);
        p2.velocity = velocity + new Vector2(-2.0f, -8.0f);
        p3.velocity = velocity + new Vector2(2.0f, -7.0f);
        p4.velocity = velocity + new Vector2(-7.0f, -4.0f);
        this.level.AddParticle(p1);
        this.level.AddParticle(p2);
        this.level.AddParticle(p3);
        this.level.AddParticle(p4);
    }

    public override void OnDamageChris()
    {
        this.dead = true;
        base.Deactivate();
        this.level.RemoveMonster(this);
        this.Splat();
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
        return MonsterModel.Sharpness.BLUNT;
    }

    public override bool CanBeLightninged()
    {
        return true;
    }

    private class FlyingRockView : MonsterView
    {
        private float frame;
        private int version;

        public FlyingRockView(FlyingRockModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY)
        {
            // The integer Range excludes 4, so version is 0 to 3 and picks miscParticles[110] to
            // [113] for this rock's whole life.
            version = UnityEngine.Random.Range(0, 4);
        }

        public override void Update()
        {
            this.monsterPrefab.transform.position = this.monsterModel.GetInterpolatedUpdatePosition();
            this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.miscParticles[110 + version];
            this.UpdateShadingAndLighting(null, null, false, false, 1f);
        }
    }
}
