/*
 * Drives a thrown star. While live, each Move checks five tile points and splats on any solid one.
 * A splat plays a clink, bounces the star back with 30 percent of its speed plus random jitter,
 * and marks it dead. After that it only falls under capped gravity. A defensive pow removes a live
 * star at once. After ReflectProjectile, the star ignores damage and no longer hurts Chris.
 * Instead it drops a pow at its own hitbox each step and splats when it meets another monster. The
 * view spins the sprite in the direction of travel.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Rewired;

public class NinjaStarModel : MonsterModel
{	
	public const float STAR_WIDTH = 0.2f;
	public const float STAR_HEIGHT = 0.2f;
    private int FramesTilDead;
    private Boolean reflected;

	public NinjaStarModel(LevelModel level, float startX, float startY) : base(level, startX, startY)
	{
		dead = false;
		   
		type = "ninjastar";
		shadowScale = 0f;
        infront = true;
        active = true;

        FramesTilDead = 0;
        isProjectile = true;
    }

	/// <summary>
	/// The reflected check comes first, so a reflected star ignores every pow, defensive or not.
	/// </summary>
	public override void Damage(Pow pow)
	{
        if (reflected)
        {
            return;
        }

        if (dead)
            return;

        if (pow.defense)
        {
            dead = true;
            base.Deactivate();
            level.RemoveMonster (this);
        }
        
	}

	public override void Draw()
	{
		view = new NinjaStarView (this, position.x, position.y);
	}

	public override Rect GetHitbox()
	{
		Rect ret = new Rect(position.x - 0.1f, position.y - 0.1f, 0.2f, 0.2f);
		return ret;
	}

	public override void Move(bool blockControls)
	{
		float multiplier = Time.deltaTime / Time.fixedDeltaTime;

        // A dead star skips all collision checks. Its vertical speed drops by 0.75 per fixed step,
        // capped at -14. For example, at multiplier 1 it falls from 0 to -14 in about 19 steps.
        if (dead)
        {
          
            velocity.y -= 1.0f * multiplier * 0.75f;
            if (velocity.y < -14.0f)
                velocity.y = -14.0f;
        }
        else
        {
            if (FramesTilDead == 1)
            {
                dead = true;
                Deactivate();
            }

            // Probe points are the center and 0.2 units left, right, below and above. Any solid
            // tile among them splats the star.
            if (level.tiles.getObstacle(position.x, position.y, true, false, false) ||
                level.tiles.getObstacle(position.x - 0.2f, position.y, true, false, false) ||
                level.tiles.getObstacle(position.x + 0.2f, position.y, true, false, false) ||
                level.tiles.getObstacle(position.x, position.y - 0.2f, true, false, false) ||
                level.tiles.getObstacle(position.x, position.y + 0.2f, true, false, false))
            {
                Splat();
            }

            if (reflected)
            {
                // The reflected star harms others through a pow placed at its hitbox. The pow is
                // built from the star's velocity scaled by 1.5, flagged reflected, and added to
                // the level's pow list each step.
                Pow p = new Pow(GetHitbox(), velocity.x * 1.5f, velocity.y * 1.5f, 1, 8, false, false, true, false);
                p.reflected = true;
                level.pows.Add(p);
                if (CheckForCollisionWithOtherMonster())
                {
                    Splat();
                }
            }
        }

FixedUpdateMovement();
	}

    void Splat()
    {
        SoundManager.PlaySound(level.gm.soundManager.metalClinkSound, view.audioSource, 0.3f, 0.4f, 1.5f, 1.6f, true, position);
        // Each component is reversed, cut to 30 percent, and jittered by up to 2 either way. For
        // example, a speed of 10 becomes -3, give or take 2.
        velocity.x = -velocity.x * 0.3f + UnityEngine.Random.Range(-2f, 2f);
        velocity.y = -velocity.y * 0.3f + UnityEngine.Random.Range(-2f, 2f);
        dead = true;

    }

    public override void OnDamageChris()
    {
        // A reflected star passes through Chris without splatting.
        if (!reflected)
        { 
            Splat();
        }
    }

    public override void ReflectProjectile()
    {
        reflected = true;
    }

    public override bool CanHurtChris()
    {
        return !reflected && !dead;
    }

    public override void PlayAnimation(string animationName)
    {
       
    }

    public override void Deactivate()
    {
        base.Deactivate();
        level.RemoveMonster(this);
    }

    public override MonsterModel.Sharpness GetSharpness()
    {
        return MonsterModel.Sharpness.SHARP;
    }

    public override bool CanBeLightninged()
    {
        return false;
    }

    class NinjaStarView : MonsterView
    {
        private float angle;
        
        public NinjaStarView(NinjaStarModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY)
		{
	 }

		public override void Update()
		{
            float multiplier = Time.deltaTime / Time.fixedDeltaTime;
			
			monsterPrefab.transform.position = monsterModel.GetInterpolatedUpdatePosition ();
			
            
			Quaternion newRotation = spriteRenderer.transform.localRotation;
            
            // Spins 60 degrees per fixed step, counter to the sign of horizontal velocity, and
            // wraps into the 0 to 360 range.
            if (monsterModel.velocity.x < 0)
            {
                angle -= multiplier * 60.0f;
            }
            else
            {
                angle += multiplier * 60.0f;
            }

            if (angle > 360)
            {
                angle -= 360;
            }
            if (angle < 0)
            {
                angle += 360;
            }

            newRotation.eulerAngles = new Vector3(0, 0, angle);
			spriteRenderer.transform.localRotation = newRotation;

	
            spriteRenderer.sprite = monsterModel.level.gm.spriteManager.ninjaCat[16];
            
            showHighlights = false;

            // Dark fixed tint with highlights off.
            forceTint = new Color(0.2f,0.2f,0.2f);

			UpdateShadingAndLighting ();

		}


    }
}
