/*
 * Models a falling blood drop that ends either on the surface of an optional blood pool or on
 * solid ground, spawning splash particles before it removes itself. Move applies capped gravity
 * and calls FixedUpdateMovement first, then tests the moved position, so the landing checks see
 * this step's motion. On landing it snaps position.y so the drop's bottom rests on the surface,
 * zeroes velocity, calls CreateSplash and then Deactivate, which takes it out of the level. The
 * private view only chooses between a thin and a normal sprite from isThin.
 */
using System;
using UnityEngine;

public class BloodDropModel : MonsterModel
{
    private class BloodDropView : MonsterView
    {
        public BloodDropView(BloodDropModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY)
        {
        }

        public override void Update()
        {
            this.monsterPrefab.transform.position = this.monsterModel.GetInterpolatedUpdatePosition();
            if (((BloodDropModel)this.monsterModel).isThin)
                spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.mayanIdol[19];
            else
                spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.mayanIdol[18];
            UpdateShadingAndLighting();
        }
    }

    public const float DROP_WIDTH = 0.400f;

    public const float DROP_HEIGHT = 0.35f;

    /// <summary>
    /// Read by the view each frame to choose the thinner sprite.
    /// </summary>
    public bool isThin;

    /// <summary>
    /// Optional; when null, only ground can stop the drop.
    /// </summary>
    public BloodPoolModel bloodPool;

    public BloodDropModel(LevelModel level, float startX, float startY) : base(level, startX, startY)
    {
        this.dead = false;
        this.type = "blood_drop";
        this.shadowScale = 0f;
        this.infront = true;
    }

    public override void Damage(Pow pow)
    {
        // Only a hit whose defense flag is set destroys the drop; other hits leave it falling.
        if (pow.defense)
        {
            this.dead = true;
            base.Deactivate();
            this.level.RemoveMonster(this);
        }
    }

    public override void Draw()
    {
        this.view = new BloodDropView(this, this.position.x, this.position.y);
    }

    public override Rect GetHitbox()
    {
        // position marks the top of the drop: the box spans from position.y - 0.35 up to
        // position.y and is centred on x.
        Rect rect = new Rect(this.position.x - BloodDropModel.DROP_WIDTH * 0.5f, this.position.y - BloodDropModel.DROP_HEIGHT, BloodDropModel.DROP_WIDTH, BloodDropModel.DROP_HEIGHT);
        return rect;
    }

    public override void Move(bool blockControls)
    {
        float frameFactor = Time.deltaTime / Time.fixedDeltaTime;
        // Gravity is one unit per fixed-step equivalent, capped at -14.
        this.velocity.y -= 1f * frameFactor;
        if (velocity.y < -14f)
        {
            velocity.y = -14f;
        }
        this.FixedUpdateMovement();
        // The pool surface rises with its fill level. A pool at y 2 that is half full has its
        // surface at 2 + 1.8 * 0.5 = 2.9, so a drop whose bottom goes below 2.9 is placed with
        // position.y = 2.9 + 0.35 = 3.25.
        if (bloodPool != null && position.y - DROP_HEIGHT < 
            bloodPool.position.y + 1.8f * bloodPool.PercentFilled)
        {
            position.y = bloodPool.position.y + 1.8f * bloodPool.PercentFilled + DROP_HEIGHT;
            velocity = new Vector2(0, 0);
            CreateSplash();
            Deactivate();
        }
        else if (this.level.tiles.getObstacle(this.position.x + DROP_WIDTH * 0.5f, this.position.y - 
            BloodDropModel.DROP_HEIGHT - 0.2f, true, true, false) || 
            this.level.tiles.getObstacle(this.position.x - DROP_WIDTH *0.5f, this.position.y - 
            BloodDropModel.DROP_HEIGHT - 0.2f, true, true, false))
        {
            // Unity collision detection doesn't line up exactly with what my original tiling algorithm
            // determined is ground, so if Unity detects ground 0.2 pixels too early, we need to fix it
            float dropLandingY = this.position.y - BloodDropModel.DROP_HEIGHT - 0.2f;
            // Starting from the probe point 0.2 below the drop, y steps up one whole unit while
            // either bottom corner is still inside an obstacle, and only while y is at or below 0.
            // For a probe above 0 the loop does not run.
            while (dropLandingY <= 0f && (this.level.tiles.getObstacle(this.position.x - DROP_WIDTH * 0.5f, dropLandingY, false, true, false) ||
            this.level.tiles.getObstacle(this.position.x + DROP_WIDTH * 0.5f, dropLandingY, false, true, false)))
            {
                ++dropLandingY;
            }
            // Rounds to a tile edge. A probe at -3.4 that is blocked there but clear at -2.4 gives
            // ceil(-2.4) - 1 = -3, so position.y becomes -3 + 0.35 + 0.2 = -2.45.
            dropLandingY = (int)Math.Ceiling(dropLandingY) - 1f;
            position.y =  dropLandingY + BloodDropModel.DROP_HEIGHT + 0.2f;
            velocity = new Vector2(0, 0);
            CreateSplash();
            Deactivate();
        }
    }

    public override void OnDamageChris()
    {
        // No action needed
    }

    public override bool CanHurtChris()
    {
        return true;
    }

    public override void PlayAnimation(string animationName)
    {
    }

    public void CreateSplash()
    {
        string type;
        // Unity's integer Random.Range excludes the upper bound, so rand is 0, 1 or 2 and each of
        // the three splash sprites is equally likely.
        float rand = UnityEngine.Random.Range(0, 3);
        if (rand < 1)
            type = "Blood Splash1";
        else if (rand < 2)
            type = "Blood Splash2";
        else if (rand < 3)
            type = "Blood Splash3";
        else
            return;
        // The splash sits 0.2 below the drop's bottom. It stays still with no gravity and fades
        // over a lifetime of 2.
        ParticleModel m1 = new ParticleModel(type, level, position.x + 0.05f, position.y - DROP_HEIGHT - 0.2f);
        m1.velocity = new Vector2(0, 0);
        m1.ay = 0;
        m1.timeToLive = 2f;
        m1.fadeOut = true;
        m1.inFront = true;
        level.AddParticle(m1);
        // Each call may or may not add a droplet, so one splash throws zero to two of them.
        ThrowDroplet();
        ThrowDroplet();
    }

    public void ThrowDroplet()
    {
        string type = null;
        // rand is an integer from 0 to 6. Values 0 to 4 pick one of five droplet sprites, and 5 or
        // 6 return without a particle, so each call spawns a droplet with a chance of 5 in 7.
        float rand = UnityEngine.Random.Range(0, 7);
        if (rand < 1)
            type = "Blood Splash Drop1";
        else if (rand < 2)
            type = "Blood Splash Drop2";
        else if (rand < 3)
            type = "Blood Splash Drop3";
        else if (rand < 4)
            type = "Blood Splash Drop4";
        else if (rand < 5)
            type = "Blood Splash Drop5";
        else
            return;
        ParticleModel m1 = new ParticleModel(type, level, position.x + 0.05f + UnityEngine.Random.Range(-0.1f, 0.1f), 
            position.y - DROP_HEIGHT + UnityEngine.Random.Range(-0.1f, 0.1f));
        m1.checkCollisions = true;
        // Droplets burst upward at 10 to 15 with up to 10 sideways either way. They fall under ay
        // -1, collide with the level and live between 4 and 12.
        m1.velocity.x = UnityEngine.Random.Range(-10f, 10f);
        m1.velocity.y = UnityEngine.Random.Range(10f, 15f);
        m1.ay = -1;
        m1.timeToLive = 8f + UnityEngine.Random.Range(-4f, 4f);
        m1.fadeOut = true;
        m1.inFront = true;
        level.AddParticle(m1);
    }

    /// <summary>
    /// Removes the drop from the level after the base deactivation; both landing paths in Move end
    /// the drop this way.
    /// </summary>
    public override void Deactivate()
    {
        base.Deactivate();
        this.level.RemoveMonster(this);
    }

    public override Sharpness GetSharpness()
    {
        return Sharpness.SHARP;
    }

    public override bool CanBeLightninged()
    {
        return false;
    }
}
