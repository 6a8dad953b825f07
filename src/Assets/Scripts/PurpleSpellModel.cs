/*
 * Drives a spell projectile whose behavior depends on movementStyle. Each Move throws off sparks
 * unless it is orbiting: purple sparks by default, ordinary ones once isRed or isBlue is set. It
 * then sets vertical velocity for the style and moves by the fixed-step routine.
 * ROTATE_AROUND_CHRIS instead writes the position directly on a flattened, tilted orbit around
 * Chris. Only the four travelling styles get a hitbox, are SHARP and can hurt Chris. PlayAnimation
 * strings set the color flags, trigger Explode or start the open and close scaling, which the view
 * animates and the light methods read.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Rewired;

public class PurpleSpellModel : MonsterModel
{
    /// <summary>
    /// UNDEFINED falls with ROTATE_AROUND_CHRIS into the harmless, zero-hitbox group.
    /// </summary>
    public enum MovementStyles{UNDEFINED, HORIZONTAL_HIGH, HORIZONTAL_LOW, ARC, ROTATE_AROUND_CHRIS, DIRECT};

	/// <summary>
	/// Edge length of the square hitbox centered on the position.
	/// </summary>
	private float SPELL_SIZE = 0.075f;
	public int frame;
    public MovementStyles movementStyle;
    public float rotateAngle = 0;
    public float ay = 0;
    public float rotateZAngle = 0;
    public Boolean isRed;
    public Boolean isBlue;
    public Boolean isBig;
    /// <summary>
    /// Shared with the nested view. PlayAnimation sets opening and can reset scale. The view's
    /// Update moves scale toward 1 or 0, and the light range and color scale with it.
    /// </summary>
    private Boolean opening = true;
    private float scale = 1.0f;

    public PurpleSpellModel(LevelModel level, float startX, float startY) : base(level, startX, startY)
	{
		dead = false;
		   
		type = "purple_spell";
		
		shadowScale = 0;
		infront = true;

        velocity = new Vector2(0,0);

        shade = false;
        isProjectile = true;
    }

	public override void Damage(Pow pow)
	{
      
	}
    
	public override void Draw()
	{
		view = new PurpleSpellView (this, position.x, position.y);
	}

	public override Rect GetHitbox()
	{
		if (movementStyle==MovementStyles.HORIZONTAL_HIGH ||
            movementStyle == MovementStyles.HORIZONTAL_LOW ||
            movementStyle == MovementStyles.ARC ||
            movementStyle == MovementStyles.DIRECT)
        {
			Rect ret = new Rect(position.x - SPELL_SIZE / 2f, position.y - SPELL_SIZE / 2f, SPELL_SIZE, SPELL_SIZE);
			return ret;
		}
		else
		{
			// UNDEFINED and orbiting spells get a zero-size rectangle at the origin.
			Rect ret = new Rect(0,0,0,0);
			return ret;
		}
		
	}

	public override void Move(bool blockControls)
	{
		float multiplier = Time.deltaTime / Time.fixedDeltaTime;

        if( movementStyle != MovementStyles.ROTATE_AROUND_CHRIS) { 
            if (!isRed && !isBlue)
            {
                Util.ThrowOffPurpleSpark(position, level);
            }
            else
            {
                Util.ThrowOffSpark(position, level);
            }
        }

            // HORIZONTAL_HIGH descends at 5 until it is 0.4 below startY, then holds level.
            // HORIZONTAL_LOW does the same down to 1.7 below. Horizontal velocity is not touched
            // here.
            if(movementStyle == MovementStyles.HORIZONTAL_HIGH)
        {
            if (position.y > startY - 0.4f)
            {
                velocity.y = -5;
            }
            else
            {
                velocity.y = 0;
            }
        }

        if (movementStyle == MovementStyles.HORIZONTAL_LOW)
        {
            if (position.y > startY - 1.7)
            {
                velocity.y = -5;
            }
            else
            {
                velocity.y = 0;
            }
        }

        // ay is copied into velocity.y before being lowered by 1 per fixed step, with a floor of
        // -14. For example, ay 6 gives vertical speeds 6, 5, 4 and so on.
        if (movementStyle == MovementStyles.ARC)
        {
            velocity.y = ay;
            ay -= 1.0f * multiplier;
            if (ay < -14.0f)
                ay = -14.0f;
        }

        // rotateAngle rises 6 degrees per Move, not scaled by multiplier, so a lap takes 60 calls.
        // The path is an ellipse 1.05 wide and 0.21 tall on each side, centered 0.95 above Chris.
        // That ellipse is then rotated by rotateZAngle about the same center.
        if (movementStyle == MovementStyles.ROTATE_AROUND_CHRIS)
        {
            float orbitDistance = 1.05f;
            rotateAngle += 6;
            if (rotateAngle > 360)
            {
                rotateAngle -= 360;
            }
            float newX, newY;
            newX = level.chris.position.x + Mathf.Cos(rotateAngle * Mathf.PI / 180) * orbitDistance;
            newY = (level.chris.position.y + 0.95f) + Mathf.Sin(rotateAngle * Mathf.PI / 180) * orbitDistance * 0.2f;

            Vector3 p = new Vector3(newX, newY, 0);
            p = Util.RotatePointAroundPivot(p, new Vector3(level.chris.position.x, level.chris.position.y + 0.95f, 0), new Vector3(0,0,rotateZAngle));

            position = p;
        }
        // Orbiting skips the movement routine because its position was just written directly.
        if (movementStyle != MovementStyles.ROTATE_AROUND_CHRIS)
        {
            FixedUpdateMovement();
        }
	}

    public override void OnDamageChris()
    {
        Explode();
    }

    /// <summary>
    /// Red or blue spells burst into 32 ordinary sparks and purple ones into 8 purple sparks. Then
    /// the spell is removed from the level.
    /// </summary>
    public void Explode()
    {
        if (isRed || isBlue)
        {
            for (int i = 0; i < 32; i++)
            {
                Util.ThrowOffSpark(position, level);
            }
        }
        else
        {
            for (int i = 0; i < 8; i++)
            {
                Util.ThrowOffPurpleSpark(position, level);
            }
        }

        level.RemoveMonster(this);
    }

    /// <summary>
    /// "Open" restarts the grow-in from scale 0.01, and "Close" lets the view shrink it to 0.
    /// "FireMagic" and "IceMagic" set color flags that nothing here clears. Any other name is
    /// ignored.
    /// </summary>
    public override void PlayAnimation(string animationName)
    {
        if (animationName == "Open")
        {
            opening = true;
            scale = 0.01f;
        }
        else if(animationName == "Close")
        {
            opening = false;
        }
        else if (animationName == "FireMagic")
        {
            isRed = true;
        }
        else if (animationName == "IceMagic")
        {
            isBlue = true;
        }
        else if (animationName == "Explode")
        {
            Explode();
        }
    }

    public override void Deactivate()
    {
        
    }

    public override Boolean IsActive()
    {
        return true;
    }

    public override MonsterModel.Sharpness GetSharpness()
    {
        if (movementStyle == MovementStyles.HORIZONTAL_HIGH ||
            movementStyle == MovementStyles.HORIZONTAL_LOW ||
            movementStyle == MovementStyles.ARC ||
            movementStyle == MovementStyles.DIRECT)
        {
            return MonsterModel.Sharpness.SHARP;
        }
        else
        {
            return MonsterModel.Sharpness.BOUNCY;
        }
    }

    public override Boolean CanHurtChris()
    {
        if (movementStyle == MovementStyles.HORIZONTAL_HIGH ||
            movementStyle == MovementStyles.HORIZONTAL_LOW ||
            movementStyle == MovementStyles.ARC ||
            movementStyle == MovementStyles.DIRECT)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public override bool CanBeLightninged()
    {
        return false;
    }

    public override bool BlocksSpells()
    {
        return false;
    }

	/// <summary>
	/// Range follows scale. For example, a red spell at scale 0.5 gives 4.
	/// </summary>
	public override float GetLightRange()
	{
        if (isRed || isBlue)
        {
            return 8 * scale;
        }
        else {
            return 5 * scale;
        }
	}

	public override Color GetLightColor()
	{
        Color c;
        if (isRed || isBlue)
        {
            // If both flags are set, the blue light wins here. The view checks isRed first, so it
            // shows red sprites.
            if (!isBlue)
            {
                ColorUtility.TryParseHtmlString("#472B06FF", out c);
            }
            else
            {
                ColorUtility.TryParseHtmlString("#272f33FF", out c);
            }
        }
        else { 
            ColorUtility.TryParseHtmlString("#572a61FF", out c);
        }
        // Multiplying by scale dims all four channels, alpha included, while the spell opens or
        // closes.
        c = c * scale;

        return c;
    }

    class PurpleSpellView : MonsterView
	{
        private float frame;

		public PurpleSpellView(MonsterModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY)
		{
		}

		public override void Update()
		{
			float multiplier = Time.deltaTime / Time.fixedDeltaTime;
			monsterPrefab.transform.position = monsterModel.GetInterpolatedUpdatePosition ();
            // frame wraps by 9 once it passes 9, and each color uses three sprites for three fixed
            // steps each. A frame of exactly 9 matches no branch and keeps the previous sprite.
            frame += multiplier;
            if (frame > 9)
            {
                frame -= 9;
            }

            if(((PurpleSpellModel)monsterModel).isRed)
            {
                if (frame < 3)
                {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.purpleSpell[3];
                }
                else if (frame < 6)
                {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.purpleSpell[4];
                }
                else if (frame < 9)
                {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.purpleSpell[5];
                }
            }
            else if(((PurpleSpellModel)monsterModel).isBlue)
            {
                if (frame < 3)
                {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.purpleSpell[6];
                }
                else if (frame < 6)
                {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.purpleSpell[7];
                }
                else if (frame < 9)
                {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.purpleSpell[8];
                }
            }
            else
            {
                if (frame < 3)
                {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.purpleSpell[0];
                }
                else if (frame < 6)
                {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.purpleSpell[1];
                }
                else if (frame < 9)
                {
                    spriteRenderer.sprite = monsterModel.level.gm.spriteManager.purpleSpell[2];
                }
            }

            

            PurpleSpellModel m = (PurpleSpellModel)monsterModel;

            // Scale is animated here in real time at 8 per second. For example, growing from 0.01
            // to 1 takes about 0.12 seconds.
            if (m.opening && m.scale<1.0f)
            {
                m.scale += Time.deltaTime * 8.0f;
                if (m.scale > 1)
                {
                    m.scale = 1f;
                }
            }

            if (!m.opening && m.scale > 0.0f)
            {
                m.scale -= Time.deltaTime * 8.0f;
                if (m.scale < 0)
                {
                    m.scale = 0f;
                }
            }

            float newScale = m.scale;

            // isBig affects only the drawn size. The hitbox and light use the unenlarged scale.
            if (m.isBig)
            {
                newScale *= 1.5f;
            }

            Vector3 s = spriteRenderer.transform.localScale;
            s.x = newScale;
            s.y = newScale;
            spriteRenderer.transform.localScale = s;

            // While orbiting, angles below 180 draw on the behind layer, so the spell passes
            // behind for half of each lap.
            if (m.movementStyle == MovementStyles.ROTATE_AROUND_CHRIS)
            {
                if (m.rotateAngle < 180)
                {
                    spriteRenderer.sortingLayerName = "Spells Behind";
				}
                else
                {
                    spriteRenderer.sortingLayerName = "Spells";
                }
            }

			UpdateShadingAndLighting ();
		}

        
    }
}
