/*
 * Models a coloured gas receptacle that becomes filled when Chris, in the MORPH_OUT float state
 * and carrying non-helium gas of the matching colour, overlaps its hitbox. ElevatorModel scans for
 * this type and unlocks Up elevators once every receptacle is filled; the view swaps between an
 * empty and a filled sprite per colour.
 */
using System;
using UnityEngine;

public class GasReceptacleModel : MonsterModel
{
	public const float OBJECT_WIDTH = 1f;
	public const float OBJECT_HEIGHT = 2f;
	public GasReceptacleModel.Colors color;
	/// <summary>
	/// Set to true here and never cleared in this class.
	/// </summary>
	public bool isFilled;

	public GasReceptacleModel(LevelModel level, float startX, float startY, GasReceptacleModel.Colors color) : base(level, startX, startY)
	{
		this.dead = false;
		this.type = "gas_receptacle";
		this.shadowScale = 0f;
		this.color = color;
		this.tag = color.ToString();
	}

	public override void Damage(Pow pow)
	{
	}

	public override void Draw()
	{
		this.view = new GasReceptacleModel.GasReceptacleView(this, this.position.x, this.position.y);
	}

	public override Rect GetHitbox()
	{
		Rect result = new Rect(this.position.x - 0.5f, this.position.y, 1f, 2f);
		return result;
	}

	public override void Move(bool blockControls)
	{
		// The gas colour must equal Color.red, Color.green or Color.blue exactly to match Red,
		// Green or Blue; any other colour fills nothing.
		if (this.level.chris.FloatState == ChrisModel.FloatStateEnum.MORPH_OUT && this.GetHitbox().Overlaps(this.level.chris.GetHitbox(false)) && this.level.chris.NonHeliumGas && ((this.level.chris.NonHeliumGasColor == Color.red && this.color == GasReceptacleModel.Colors.Red) || (this.level.chris.NonHeliumGasColor == Color.green && this.color == GasReceptacleModel.Colors.Green) || (this.level.chris.NonHeliumGasColor == Color.blue && this.color == GasReceptacleModel.Colors.Blue)))
		{
			this.isFilled = true;
			// Played on every step in which the fill conditions hold.
			SoundManager.PlaySound(this.level.gm.soundManager.defenseOnSound, this.view.audioSource, 0.9f, 1f, 0.5f, 0.6f, true, this.position);
		}
		base.FixedUpdateMovement();
	}

	public override void OnDamageChris()
	{
	}

	public override bool CanHurtChris()
	{
		return false;
	}

	public override void PlayAnimation(string animationName)
	{
	}

	public override void Deactivate()
	{
	}

	public override MonsterModel.Sharpness GetSharpness()
	{
		return MonsterModel.Sharpness.BOUNCY;
	}

	public override bool BlocksSpells()
	{
		return false;
	}

	public override bool CanBeLightninged()
	{
		return false;
	}

	public enum Colors
	{
		Red,
		Green,
		Blue
	}

	private class GasReceptacleView : MonsterView
	{
		public GasReceptacleView(GasReceptacleModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY)
		{
		}

		public override void Update()
		{
			this.monsterPrefab.transform.position = this.monsterModel.GetInterpolatedUpdatePosition();
			// Six sprites, one empty and one filled per colour.
			GasReceptacleModel.Colors color = ((GasReceptacleModel)this.monsterModel).color;
			if (!((GasReceptacleModel)this.monsterModel).isFilled)
			{
				if (color == GasReceptacleModel.Colors.Red)
				{
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.gasTank[8];
				}
				else if (color == GasReceptacleModel.Colors.Green)
				{
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.gasTank[9];
				}
				else if (color == GasReceptacleModel.Colors.Blue)
				{
					this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.gasTank[10];
				}
			}
			else if (color == GasReceptacleModel.Colors.Red)
			{
				this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.gasTank[11];
			}
			else if (color == GasReceptacleModel.Colors.Green)
			{
				this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.gasTank[12];
			}
			else if (color == GasReceptacleModel.Colors.Blue)
			{
				this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.gasTank[13];
			}
			// Passes "GasReceptacle" as both of the first two names to the base shading routine.
			base.UpdateShadingAndLighting("GasReceptacle", "GasReceptacle", false, false, 1f);
		}
	}
}
