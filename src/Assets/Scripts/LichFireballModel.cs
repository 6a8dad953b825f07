/*
 * Drives a fireball projectile. Each Move throws off one spark, explodes if the tile map reports
 * an obstacle a quarter unit above it, and then moves by the shared fixed-step routine. Explode
 * throws off a burst of sparks and removes the fireball through Deactivate. Touching Chris also
 * calls Explode, while a defensive pow removes it quietly. The nested view follows the
 * interpolated position, faces the sprite along horizontal velocity and loops four sprites, and
 * the light methods give a fixed range and color.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Rewired;

public class LichFireballModel : MonsterModel
{	
	public const float FIREBALL_WIDTH = 0.2f;
	public const float FIREBALL_HEIGHT = 0.1f;
	

	public LichFireballModel(LevelModel level, float startX, float startY) : base(level, startX, startY)
	{
		dead = false;

		type = "lich_fireball";
		
		shadowScale = 0;
		infront = true;
		shade = false;
        isProjectile = true;
    }

	/// <summary>
	/// Only a pow flagged as defense has any effect. It marks the fireball dead and removes it
	/// without the spark burst that Explode gives.
	/// </summary>
	public override void Damage(Pow pow)
	{
        if (pow.defense)
        {
            dead = true;
            base.Deactivate();
            level.RemoveMonster (this);
        }
        
	}

	public override void Draw()
	{
		view = new LichFireballView (this, position.x, position.y);
	}

	public override Rect GetHitbox()
	{
		Rect ret = new Rect(position.x - FIREBALL_HEIGHT, position.y - 0.05f, FIREBALL_WIDTH, FIREBALL_HEIGHT);
		return ret;
	}

	public override void Move(bool blockControls)
	{
        // The probe point sits 0.25 above the position. Even after exploding, the rest of this
        // step still runs.
        if (level.tiles.getObstacle(position.x, position.y + 0.25f, true, false, true))
        {
            Explode();
        }

        Util.ThrowOffSpark(position, level);

        FixedUpdateMovement();
	}

    /// <summary>
    /// Nine sparks at the current position, then Deactivate, which also takes the monster out of
    /// the level.
    /// </summary>
    public void Explode()
    {
        Util.ThrowOffSpark(position, level);
        Util.ThrowOffSpark(position, level);
        Util.ThrowOffSpark(position, level);
        Util.ThrowOffSpark(position, level);
        Util.ThrowOffSpark(position, level);
        Util.ThrowOffSpark(position, level);
        Util.ThrowOffSpark(position, level);
        Util.ThrowOffSpark(position, level);
        Util.ThrowOffSpark(position, level);

    Deactivate();
    }

    public override void OnDamageChris()
    {
        Explode();
    }

    public override bool CanHurtChris()
    {
        return true;
    }

    public override void PlayAnimation(string animationName)
    {
       
    }

    /// <summary>
    /// Runs the base deactivation and then removes the monster from the level, so Explode and the
    /// collision path both end here.
    /// </summary>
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

	public override float GetLightRange()
	{
		return 5;
	}

	public override Color GetLightColor()
	{		
		Color c;
		ColorUtility.TryParseHtmlString("#472B06FF", out c);
		return c;
	}

	class LichFireballView : MonsterView
	{
		private float frame;
		public LichFireballView(LichFireballModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY)
		{
		}

		public override void Update()
		{
			// Ratio of real frame time to the fixed step, so the animation runs at the same speed
			// at any frame rate. For example, a frame twice as long as the fixed step advances
			// frame by 2.
			float multiplier = Time.deltaTime / Time.fixedDeltaTime;
            
			monsterPrefab.transform.position = monsterModel.GetInterpolatedUpdatePosition ();
			if (monsterModel.velocity.x > 0)
			{
				spriteRenderer.flipX = false;
			}
			else
			{
				spriteRenderer.flipX = true;
			}

            frame += multiplier;

            // Two fixed steps per sprite, four sprites per loop. For example, frame 5.3 gives r 5,
            // which shows fireball[2].
            int r = (((int)frame) % 8);
            if (r < 2)
            {
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.fireball[0];
            }
            else if (r < 4)
            {
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.fireball[1];
            }
            else if (r < 6)
            {
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.fireball[2];
            }
            else
            {
                spriteRenderer.sprite = monsterModel.level.gm.spriteManager.fireball[3];
            }
            
			UpdateShadingAndLighting ();

		}


	}
}
