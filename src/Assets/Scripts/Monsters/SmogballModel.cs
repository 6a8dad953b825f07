/*
 * Models a small smog projectile or, when isTendril is set, a segment of a smog monster's tendril,
 * with a nested view that draws it. Move runs each step: it grows the spawn scale, applies
 * vertical acceleration, and removes the ball after delayed damage, on hitting an obstacle, or
 * when a reflected ball hits another monster. The view reads the model's fields every frame for
 * flip, scale, rotation and animation sprite. Tendrils skip this movement logic, ignore damage and
 * deactivation, and are sized and turned relative to smogMonster.
 */
using System;
using UnityEngine;

public class SmogballModel : MonsterModel
{
    public const float SMOGBALL_WIDTH = 0.5f;
    public const float SMOGBALL_HEIGHT = 0.5f;
    
    /// <summary>
    /// Set to 1 by non-defensive damage so that the next Move call removes the ball.
    /// </summary>
    private int FramesTilDead = 0;
    public float ay = 0;
    public float distPercentage = 0;
    public bool isTendril = false;
    public SmogMonsterModel smogMonster;
    private bool reflected = false;
    /// <summary>
    /// Spawn scale that grows toward 1; obstacle collisions are only checked once it reaches
    /// exactly 1.
    /// </summary>
    public float startScale = 1f;

    public SmogballModel(LevelModel level, float startX, float startY) : base(level, startX, startY)
    {
        this.dead = false;
        this.type = "smogball";
        this.shadowScale = 0;
        this.infront = true;
        this.FramesTilDead = 0;
        this.isProjectile = true;
    }

    public override void Damage(Pow pow)
    {
        // Tendrils, mean mode and already-reflected balls all ignore hits.
        if (isTendril)
            return;

        if (level.gm.gameData.IsMeanMode())
            return;

        if (reflected)
            return;

        // A defensive hit removes the ball at once; any other hit only puffs now and leaves
        // removal to the next Move.
        if (pow.defense)
        {
            Poof();
            dead = true;
            base.Deactivate();
            level.RemoveMonster(this);
        }
        else
        {
            Poof();
            FramesTilDead = 1;
        }
    }

    public override void Draw()
    {
        if (isTendril)
        {
            infront = false;
        }

        view = new SmogballView(this, position.x, position.y);
    }

    public override Rect GetHitbox()
    {
        Rect r = new Rect(position.x - .5f / 2,
                position.y - SMOGBALL_HEIGHT / 2, SMOGBALL_WIDTH, SMOGBALL_HEIGHT);
        return r;
    }

    public override void Move(bool blockControls)
    {
        // Converts this frame's time into fixed-step units, so per-step amounts scale with frame
        // rate; a frame twice the fixed step gives frames = 2.
        float frames = Time.deltaTime / Time.fixedDeltaTime;

        // Grows by 0.04 per step, so a ball starting at 0.2 reaches 1 after 20 steps; the clamp
        // below makes it exactly 1, which the obstacle check needs.
        if (startScale < 1)
            startScale += .04f * frames;

        if (startScale > 1)
            startScale = 1;

        if (!isTendril)
        {
            // Acceleration is only added while vertical speed is inside ±12, which bounds how fast
            // ay can drive it.
            if (velocity.y < 12 && velocity.y > -12)
                velocity.y += ay;

            if (FramesTilDead == 1)
            {
                dead = true;
                base.Deactivate();
                level.RemoveMonster(this);
            }

            // Obstacles are ignored while the ball is still growing, so a ball spawned inside a
            // tile is not removed at once.
            if (level.tiles.getObstacle(position.x, position.y, true, true, false) && startScale == 1)
            {
                Poof();
                dead = true;
                base.Deactivate();
                level.RemoveMonster(this);
            }

            if (reflected)
            {
                // A reflected ball creates a new hit area each step at 1.5 times its velocity, so
                // it can damage whatever it passes through.
                Pow pow = new Pow(GetHitbox(), velocity.x * 1.5f, velocity.y * 1.5f, 1, 8, false, false, true, false);
                pow.reflected = true;
                level.pows.Add(pow);
                if (CheckForCollisionWithOtherMonster())
                {
                    Poof();
                    dead = true;
                    base.Deactivate();
                    level.RemoveMonster(this);
                }
            }
        }

        FixedUpdateMovement();
    }

    public override void OnDamageChris()
    {
        //Does nothing on damage
    }

    public override void ReflectProjectile()
    {
        reflected = true;
    }

    public override bool CanHurtChris()
    {
        // Returns false only for a reflected non-tendril ball; tendrils always hurt.
        return !(reflected && !isTendril);
    }

    public override void PlayAnimation(string animationName)
    {
    }

    public override void Deactivate()
    {
        // Tendrils stay in the level when deactivated, so only free balls are removed here.
        if (isTendril)
            return;

        base.Deactivate();
        level.RemoveMonster(this);
    }

    public override bool IsActive()
    {
        return true;
    }

    public override Sharpness GetSharpness()
    {
        return Sharpness.BLUNT;
    }

    public override bool CanBeLightninged()
    {
        return false;
    }

    public void Poof()
    {
        for (int i = 0; i < 4; i++)
        {
            string name = "Smog Puff";

            ParticleModel particle = new ParticleModel(name, level, position.x, position.y);
            // Each of the four puffs keeps a quarter of the ball's velocity plus a random spread
            // of up to 4 on each axis.
            particle.velocity.x = velocity.x * .25f + UnityEngine.Random.Range(-4f, 4f);
            particle.velocity.y = velocity.y * .25f + UnityEngine.Random.Range(-4f, 4f);
            particle.checkCollisions = false;
            particle.timeToLive = 8f;
            particle.fadeOut = true;
            particle.fadeOutImmediately = true;
            particle.ay = 1f;
            particle.scale = .4f;
            particle.rotation = UnityEngine.Random.Range(0, 360);
            level.AddParticle(particle);
        }
    }

    //////////////////////////////////////////////////////

    private class SmogballView : MonsterView
    {
        private float frame = 0;
        private SmogballModel smogballModel;

        public SmogballView(SmogballModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY)
        {
            smogballModel = monsterModel;
            // Draws the sprite at 75% opacity while keeping its colour.
            spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, .75f);
            spriteRenderer.sortingLayerName = "Default";
            spriteRenderer.sortingOrder = 11;
        }

        public override void Update()
        {
            float frames = Time.deltaTime / Time.fixedDeltaTime;

            if (!smogballModel.isTendril)
            {
                //Flip x
                if (monsterModel.velocity.x < 0)
                {
                    spriteRenderer.flipX = true;
                }
                else
                {
                    spriteRenderer.flipX = false;
                }
            }

            // Tendril segments grow with distPercentage: 0 gives 0.6 and 0.5 gives 0.75. Free
            // balls use 0.7 times startScale.
            if (smogballModel.isTendril)
                monsterPrefab.transform.localScale = new Vector3(.6f + .3f * smogballModel.distPercentage, .6f + .3f * smogballModel.distPercentage, 1);
            else
                monsterPrefab.transform.localScale = new Vector3(.7f * smogballModel.startScale, .7f * smogballModel.startScale, 1);

            //Set position:
            monsterPrefab.transform.position = monsterModel.GetInterpolatedUpdatePosition();

            //Set rotation:
            if (smogballModel.isTendril)
            {
                Quaternion rotation = spriteRenderer.transform.localRotation;
                // Rotates the segment to match the direction from the smog monster to this
                // segment, measured against the left-pointing axis.
                double angle = -Vector2.SignedAngle(smogballModel.position - smogballModel.smogMonster.position, new Vector2(-1, 0));
                rotation.eulerAngles = new Vector3(0, 0, (float)angle);
                spriteRenderer.transform.localRotation = rotation;
            }

            //Update frame:
            frame += frames;
            // Cycles through four sprites every 16 steps, showing each for 4; frame 9.5 gives 9.5
            // % 16 = 9.5, which picks sprite 12.
            if (frame % 16 < 4)
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.smogMonster[10];
            else if (frame % 16 < 8)
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.smogMonster[11];
            else if (frame % 16 < 12)
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.smogMonster[12];
            else
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.smogMonster[13];

            UpdateShadingAndLighting(null, null, false, false, 1.0f);
        }
    }
}
