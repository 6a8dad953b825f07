/*
 * Drives a rotating sword that no hit can harm. A shown sword only clinks when struck, and while
 * shown it can hurt Chris and blocks spells. A hidden sword ignores damage and is not drawn. Its
 * damaging area is not the hitbox but four half-unit squares laid along the blade axis, rebuilt
 * from angle on each GetMonsterPows call. A purple sword trails magenta smoke every step and is
 * tinted by its view. Deactivate does nothing here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Rewired;

public class LichSwordModel : MonsterModel
{	
	public const float SWORD_WIDTH = 0.5f;
    public const float SWORD_HEIGHT = 0.5f;
	public float angle;
	public bool shown = true;
    public bool isPurple;
    /// <summary>
    /// The four squares are stored in the pows list, which is reused. GetMonsterPows overwrites the
    /// list entries on each call, so callers get the same list with fresh contents.
    /// </summary>
    private Rect pow1;
    private Rect pow2;
    private Rect pow4;
    private Rect pow5;
    private List<Rect> pows = new List<Rect>();

	public LichSwordModel(LevelModel level, float startX, float startY) : base(level, startX, startY)
	{
		dead = false;

		type = "lich_sword";
		
		shadowScale = 0.7f;
		infront = true;
        pow1 = new Rect(0, 0, 0.5f, 0.5f);
        pow2 = new Rect(0, 0, 0.5f, 0.5f);
        pow4 = new Rect(0, 0, 0.5f, 0.5f);
        pow5 = new Rect(0, 0, 0.5f, 0.5f);
        pows.Add(pow1);
        pows.Add(pow2);
        pows.Add(pow4);
        pows.Add(pow5);
        
    }

	public override void Damage(Pow pow)
	{
		// A hidden sword ignores damage. A shown one only plays a clink, and only when its audio
		// source is idle, so quick repeated hits don't stack sounds.
		if (!shown)
			return;
        if (!view.audioSource.isPlaying)
        {
            SoundManager.PlaySound(level.gm.soundManager.metalClinkSound, view.audioSource, 0.9f, 1f, 0.95f, 1.05f, true, position);
        }
	}

	/// <summary>
	/// Every pow leaves the sword unharmed.
	/// </summary>
	public override Boolean IsImmuneToHits(Pow pow)
	{
		return true;
	}

	public override void Draw()
	{
		view = new LichSwordView (this, position.x, position.y);
	}

	public override Rect GetHitbox()
	{
		if (Math.Sin ((angle * Mathf.Deg2Rad))>.5)
		{
			Rect ret = new Rect(position.x - 0.25f, position.y - 0.25f, 0.5f, 0.5f);
			return ret;
		}
		else
		{
			Rect ret = new Rect(position.x - 0.25f, position.y - 0.25f, 0.5f, 0.5f);
			return ret;
		}
		
	}

	public override void Move(bool blockControls)
	{
        if (isPurple)
        {
            GeneratePurpleSmoke();
        }

		FixedUpdateMovement();
	}

    public override void OnDamageChris()
    {
       
    }

    public override bool CanHurtChris()
    {
        return shown;
    }

    public override void PlayAnimation(string animationName)
    {
      
    }

    public override void Deactivate()
    {
       
    }

    public override MonsterModel.Sharpness GetSharpness()
    {
        return MonsterModel.Sharpness.SHARP;
    }

    public override Boolean CanBeLightninged()
    {
        return false;
    }

    public override Boolean BlocksSpells()
	{
      return shown;		       
	}

	public override Boolean CheckMonsterPowsAsHitbox()
	{
		return true;
	}

    public override List<Rect> GetMonsterPows()
	{
        // The extra 90 degrees makes angle 0 point the blade axis straight up. Square centers sit
        // 1.0 and 0.5 units to either side of the position, and the -0.25 centers each 0.5 square.
        // For example, at angle 0 the cosine is 0 and the sine is 1, so the centers are at y+1,
        // y+0.5, y-0.5 and y-1 with x unchanged.
        float correctedAngle = (angle + 90) * Mathf.Deg2Rad;
        pows[0] = new Rect(position.x + (float)Math.Cos(correctedAngle) * 1.0F - 0.25f, position.y + (float)Math.Sin(correctedAngle) * 1.0F - 0.25f, 0.5f, 0.5f);
        pows[1] = new Rect(position.x + (float)Math.Cos(correctedAngle) * 0.5F - 0.25f, position.y + (float)Math.Sin(correctedAngle) * 0.5F - 0.25f, 0.5f, 0.5f);
        pows[2] = new Rect(position.x - (float)Math.Cos(correctedAngle) * 0.5F - 0.25f, position.y - (float)Math.Sin(correctedAngle) * 0.5F - 0.25f, 0.5f, 0.5f);
        pows[3] = new Rect(position.x - (float)Math.Cos(correctedAngle) * 1.0F - 0.25f, position.y - (float)Math.Sin(correctedAngle) * 1.0F - 0.25f, 0.5f, 0.5f);

        return pows;
	}

	/// <summary>
	/// One magenta air puff at the hitbox center, with a 0.5 alpha and an immediate fade-out. The
	/// integer Range calls exclude their maximum, so the lifetime is 5 to 9, the rotation 0 to 359
	/// and each velocity component -7 to 6.
	/// </summary>
	private void GeneratePurpleSmoke()
	{
        Vector2 pos = GetHitbox().center;
        ParticleModel p = new ParticleModel("Air Puff", level, pos.x, pos.y);
        p.timeToLive = UnityEngine.Random.Range(5, 10);
        p.multiplyScale = 1.05f;
        p.ay = 0.0f;
        p.alpha = 0.5f;
        p.fadeOut = true;
        p.fadeOutImmediately = true;
        p.tint = Color.magenta;
        p.rotation = UnityEngine.Random.Range(0, 360);
        p.inFront = true;
        p.velocity = new Vector2(UnityEngine.Random.Range(-7, 7), UnityEngine.Random.Range(-7, 7));
        level.AddParticle(p);
    }

    class LichSwordView : MonsterView
	{
		public LichSwordView(LichSwordModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY)
		{
		}

		public override void Update()
		{
			monsterPrefab.transform.position = monsterModel.GetInterpolatedUpdatePosition ();

			// Always the same sprite. Only the z rotation changes, copied from the model's angle
			// each frame.
			spriteRenderer.sprite = monsterModel.level.gm.spriteManager.lich[17];
            
            Quaternion newRotation = spriteRenderer.transform.localRotation;
			float angle = ((LichSwordModel)monsterModel).angle;
            
            newRotation.eulerAngles = new Vector3(0, 0, angle);
            spriteRenderer.transform.localRotation = newRotation;

            if (((LichSwordModel)monsterModel).isPurple)
            {
                // The tint is set only when the sword is purple. Nothing here clears it.
                forceTint = new Color(0.7f, 0, 0.7f);
            }
            // Hiding only disables the renderer; the model keeps moving.
            spriteRenderer.enabled = ((LichSwordModel)monsterModel).shown;
			UpdateShadingAndLighting ();
		}

	}
}
