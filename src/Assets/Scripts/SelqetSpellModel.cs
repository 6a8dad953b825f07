/*
 * Drives a spell that grows from 0.1 to full size at 0.04 per fixed step. It stays frozen in place
 * and harmless until fully grown. Its first Move plays a portal sound once. A purple spell splats
 * on a solid tile at its center; the other kind splats below y -20. A splat throws 24 sparks in
 * matching color and removes the spell. It also splats on touching Chris, on being reflected, on a
 * defensive pow, or when its owning selqet is dead and it is fully grown. Its light range and
 * color shrink with its size.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Rewired;

public class SelqetSpellModel : MonsterModel
{	
	public const float SELQET_SPELL_WIDTH = 0.6f;
	public const float SELQET_SPELL_HEIGHT = 0.6f;
    private int FramesTilDead;
	public Vector2 dir;
	private Boolean playedInitSound;
	public Boolean isPurple = true;
	/// <summary>
	/// The scale reaches 1.02 after 23 fixed steps at multiplier 1, and the next Move clamps it to
	/// exactly 1. The owner-dead check needs that exact value.
	/// </summary>
	private float scale = 0.1f;
	public SelqetModel selqet;

	public SelqetSpellModel(LevelModel level, float startX, float startY) : base(level, startX, startY)
	{
		dead = false;
		   
		type = "selqet_spell";
		shadowScale = 0;
		infront = true;

		FramesTilDead = 0;
        isProjectile = true;
    }

	public override void Damage(Pow pow)
	{
        if (FramesTilDead > 0)
            return;

        if (pow.defense)
        {
			Splat ();
        }
        
	}

	public override void Draw()
	{
		view = new SelqetSpellView (this, position.x, position.y);
	}

	public override Rect GetHitbox()
	{
		float size = SELQET_SPELL_WIDTH;
		Rect ret = new Rect(position.x - size / 2f, position.y - size / 2f, size, size);
		return ret;
	}

	public override void Move(bool blockControls)
	{
		float multiplier = Time.deltaTime / Time.fixedDeltaTime;

		if(scale <1)
			scale+=(multiplier * 0.04f);
		else
		{
			scale = 1;
		}

		// The flag makes the portal sound play on the first Move only.
		if (!playedInitSound)
		{
			playedInitSound = true;
			SoundManager.PlaySound(level.gm.soundManager.portalSound, view.audioSource, 0.9f, 1f, 1.4f,1.5f,true,position);
		}

		if (FramesTilDead > 1)
			FramesTilDead--;

        if (FramesTilDead == 1)
        {
			dead = true;
			Splat();
        }

		// Only a fully grown spell splats when its owner is dead. The null check lets spells with
		// no owner skip this.
		if(selqet!=null && selqet.IsDead() && scale == 1)
		{
			dead = true;
			Splat();
		}

		// Solid-tile splats apply only to the purple kind. The green kind is removed only once it
		// falls below y -20.
		if (isPurple && FramesTilDead == 0 && level.tiles.getObstacle (position.x, position.y, true, true, false))
		{
			Splat ();
			velocity = new Vector2 (0, 0);
		}

		if (!isPurple && position.y<-20)
		{
			Splat ();
		}
		// Growing spells don't move; movement starts once scale reaches 1.
		if (scale >= 1)
		{
			FixedUpdateMovement ();
		}
	   	}

	void Splat()
	{

		// Both kinds throw 24 sparks in their own color, then Deactivate removes the spell from
		// the level.
		if (isPurple)
		{			
			for (int i = 0; i < 24; i++)
				Util.ThrowOffPurpleSpark(position, level);
		}
		else
		{
			for (int i = 0; i < 24; i++)
				Util.ThrowOffGreenSpark(position, level);
		}

        Deactivate();
	}

    public override void OnDamageChris()
    {
        Splat();
    }

    public override void ReflectProjectile()
    {
        Splat();
    }

    public override bool CanHurtChris()
    {
        if (FramesTilDead>0)
            return false;

		// A spell that is still growing cannot hurt Chris.
		if (scale < 1)
			return false;

		return true;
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
        return MonsterModel.Sharpness.BLUNT;
    }

    public override bool CanBeLightninged()
    {
        return false;
    }
    public override bool BlocksSpells()
    {
        return false;
    }
	public override float GetLightRange()
	{
		return 5 * scale;
	}
	public override Color GetLightColor()
	{
        Color c;
        if (isPurple)
        {
            ColorUtility.TryParseHtmlString("#572a61FF", out c);
        }
        else
        {
            ColorUtility.TryParseHtmlString("#75fa79FF", out c);
        }
        // Scaling the color dims every channel, alpha included, while the spell grows.
        c = (c * scale);
        return c;
    }
	public override float GetDamageToChrisLevel()
	{
		return 1.5f;
	}

	class SelqetSpellView : MonsterView
    {

		private float frame;

		public SelqetSpellView(SelqetSpellModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY)
        {
        }

        public override void Update()
        {
            float multiplier = Time.deltaTime / Time.fixedDeltaTime;
			monsterPrefab.transform.position = monsterModel.GetInterpolatedUpdatePosition ();
            
			frame+= multiplier;
			// One sprite per fixed step, looping through four.
			if (frame % 4 < 1)
			{
				spriteRenderer.sprite = monsterModel.level.gm.spriteManager.selqet[17];
			}
			else if (frame % 4 < 2)
			{
				spriteRenderer.sprite = monsterModel.level.gm.spriteManager.selqet[18];
			}
			else if (frame % 4 < 3)
			{
				spriteRenderer.sprite = monsterModel.level.gm.spriteManager.selqet[19];
			}
			else
			{
				spriteRenderer.sprite = monsterModel.level.gm.spriteManager.selqet[20];
			}

			Vector2 scale = spriteRenderer.transform.localScale;
			// The model's scale is copied to the sprite each frame, so the sprite grows with the
			// model.
			scale = new Vector2(((SelqetSpellModel)monsterModel).scale, ((SelqetSpellModel)monsterModel).scale);
			spriteRenderer.transform.localScale = scale;

			// Only the non-purple kind is tinted, using the same green as its light. The purple
			// kind keeps the renderer's existing color.
			if(!((SelqetSpellModel)monsterModel).isPurple)
			{
				Color c;
				ColorUtility.TryParseHtmlString("#75fa79FF", out c);
				spriteRenderer.color = c;
			}

            showHighlights = false;
        }
    }
}
