/*
 * Models a drop of vomit that falls under its own gravity and breaks into smaller particle drops
 * when it nears a solid tile or touches Chris. Splat only spawns the drops and sets FramesTilDead
 * to 1. The next Move then marks the drop dead and removes it. Only defense Pows can destroy it,
 * and reflection is not overridden. The view picks a random rotation and one of three sprites when
 * it is created.
 */
using System;
using UnityEngine;

public class VomitModel : MonsterModel
{
    public const float VOMIT_WIDTH = .2f;
    public const float VOMIT_HEIGHT = .2f;
    
    /// <summary>
    /// Splat sets this to 1, and the following Move removes the drop.
    /// </summary>
    private int FramesTilDead = 0;

    public VomitModel(LevelModel level, float startX, float startY) : base(level, startX, startY)
    {
        this.dead = false;
        this.type = "vomit";
        this.shadowScale = 0;
        this.infront = false;
        this.active = true;
        this.FramesTilDead = 0;
        this.isProjectile = true;
    }

    public override void Damage(Pow pow)
    {
        // The dead guard stops a second removal once the drop has already been destroyed.
        if (dead)
            return;

        // Non-defense Pows leave the drop untouched.
        if (pow.defense)
        {
            this.dead = true;
            base.Deactivate();
            level.RemoveMonster(this);
        }
    }

    public override void Draw()
    {
        view = new VomitView(this, position.x, position.y);
    }

    public override Rect GetHitbox()
    {
        Rect r = new Rect(position.x - VOMIT_WIDTH / 2,
                position.y - VOMIT_HEIGHT / 2, VOMIT_WIDTH, VOMIT_HEIGHT);
        return r;
    }

    public override void Move(bool blockControls)
    {
        float frames = Time.deltaTime / Time.fixedDeltaTime;
        
        if (FramesTilDead == 1)
        {
            dead = true;
            base.Deactivate();
            level.RemoveMonster(this);
        }

        // Gravity adds -0.75 per fixed step, capped at -14. Starting from 0, the cap is reached
        // after about 19 steps (14 / 0.75 = 18.7).
        velocity.y -= 1 * frames * .75f;
        if (velocity.y < -14f)
        {
            velocity.y = -14f;
        }
        // The centre and four points one drop-size (0.2) away on each axis are tested, so the drop
        // splats just before its centre reaches a wall.
        if (level.tiles.getObstacle(position.x, position.y, true, false, false) ||
            level.tiles.getObstacle(position.x - VOMIT_WIDTH, position.y, true, false, false) ||
            level.tiles.getObstacle(position.x + VOMIT_WIDTH, position.y, true, false, false) ||
            level.tiles.getObstacle(position.x, position.y - VOMIT_HEIGHT, true, false, false) ||
            level.tiles.getObstacle(position.x, position.y + VOMIT_HEIGHT, true, false, false))
        {
            Splat();
        }

        FixedUpdateMovement();
    }

    private void Splat()
    {
        // There are two attempts, and each one may produce no particle.
        for (int i = 0; i < 2; i++)
        {
            ThrowOffVomitDrop((Vector2)position, level);
        }

        FramesTilDead = 1;
    }

    private void ThrowOffVomitDrop(Vector2 start, LevelModel level)
    {
        string name;

        // Both arguments are ints, so the int overload returns 0 to 4. Values 0, 1 and 2 pick
        // Vomit1, Vomit2 and Vomit3, while 3 and 4 return with no drop, so each attempt succeeds 3
        // times in 5.
        float rand = UnityEngine.Random.Range(0, 5);
        if (rand < 1)
        {
            name = "Vomit1";
        }
        else if (rand < 2)
        {
            name = "Vomit2";
        }
        else if(rand < 3)
        {
            name = "Vomit3";
        }
        else
        {
            return;
        }

        // No drop is spawned when the start is exactly the origin (0, 0).
        if (start.x != 0 || start.y != 0)
        {
            ParticleModel particle = new ParticleModel(name, level, start.x + UnityEngine.Random.Range(-.1f, .1f), start.y + UnityEngine.Random.Range(-.1f, .1f));
            particle.checkCollisions = true;
            particle.velocity.x = UnityEngine.Random.Range(-5f, 5f);
            particle.velocity.y = UnityEngine.Random.Range(-5f, 5f);
            particle.ay = -1f;
            // The lifetime is random, from 0 to 20.
            particle.timeToLive = 10f + UnityEngine.Random.Range(-10f, 10f);
            particle.fadeOut = true;
            particle.scale = .05f;
            level.AddParticle(particle);
        }
    }

    public override void OnDamageChris()
    {
        Splat();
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

    public override float GetDamageToChrisLevel()
    {
        // Evaluates to 2.
        return .5f * 4;
    }

    private class VomitView : MonsterView
    {
        private int _type;

        public VomitView(VomitModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY)
        {
            Quaternion rotation = spriteRenderer.transform.localRotation;
            // The int overload gives whole-degree rotations from 0 to 359.
            rotation.eulerAngles = new Vector3(0, 0, (float)UnityEngine.Random.Range(0, 360));
            spriteRenderer.transform.localRotation = rotation;
            spriteRenderer.transform.localScale = new Vector2(.3f, .3f);
            // The int overload gives 0, 1 or 2, which selects one of three sprites in Update.
            _type = (int)UnityEngine.Random.Range(0, 3);
        }

        public override void Update()
        {
            //Set position:
            monsterPrefab.transform.position = monsterModel.GetInterpolatedUpdatePosition();

            if (_type == 0)
            {
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.mummy[12];
            }
            if (_type == 1)
            {
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.mummy[13];
            }
            if (_type == 2)
            {
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.mummy[14];
            }

            showHighlights = false;
            UpdateShadingAndLighting(null, null, false, false, 1.0f);
        }
    }
}
