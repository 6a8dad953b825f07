/*
 * Models a fixed elevator marker whose lock state is derived each step from the level: a Down
 * elevator is always unlocked, and an Up elevator unlocks only when every monster of type
 * "gas_receptacle" in the level reports isFilled. The nested view stacks a body, a direction arrow
 * and a lock sprite, and makes the unlocked Up lock blink.
 */
using System;
using UnityEngine;

public class ElevatorModel : MonsterModel
{
	public const float OBJECT_WIDTH = 2f;
	public const float OBJECT_HEIGHT = 4f;
	public ElevatorModel.Directions direction;
	/// <summary>
	/// Starts locked and is recomputed on every Move call.
	/// </summary>
	public bool isLocked = true;

	public ElevatorModel(LevelModel level, float startX, float startY, ElevatorModel.Directions direction) : base(level, startX, startY)
	{
		this.dead = false;
		this.type = "elevator";
		this.shadowScale = 0f;
		this.direction = direction;
		// The tag is the enum name, "Up" or "Down".
		this.tag = direction.ToString();
	}

	public override void Damage(Pow pow)
	{
	}

	public override void Draw()
	{
		this.view = new ElevatorModel.ElevatorView(this, this.position.x, this.position.y);
	}

	public override Rect GetHitbox()
	{
		Rect result = new Rect(this.position.x - 1f, this.position.y, 2f, 4f);
		return result;
	}

	public override void Move(bool blockControls)
	{
		if (this.direction == ElevatorModel.Directions.Down)
		{
			this.isLocked = false;
		}
		else
		{
			// Starts true, so a level with no receptacles leaves an Up elevator unlocked.
			bool allReceptaclesFilled = true;
			for (int i = 0; i < this.level.monsters.Count; i++)
			{
				// The cast relies on every monster whose type is "gas_receptacle" being a
				// GasReceptacleModel.
				if (this.level.monsters[i].type == "gas_receptacle" && !((GasReceptacleModel)this.level.monsters[i]).isFilled)
				{
					allReceptaclesFilled = false;
				}
			}
			this.isLocked = !allReceptaclesFilled;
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

	public enum Directions
	{
		Up,
		Down
	}

	private class ElevatorView : MonsterView
	{
		private Component arrowPrefab;
		private SpriteRenderer arrowRenderer;
		private Component lockedPrefab;
		private SpriteRenderer lockedRenderer;
		private float frame;

		public ElevatorView(ElevatorModel monsterModel, float startX, float startY) : base(monsterModel, startX, startY)
		{
			this.spriteRenderer.sortingLayerName = "Default";
			// Sorted far back so the elevator draws behind most other sprites; the arrow and lock
			// sprites sit one order in front of it.
			this.spriteRenderer.sortingOrder = -1000;
			this.arrowPrefab = UnityEngine.Object.Instantiate<Transform>(monsterModel.level.gm.monsterPrefab, new Vector3(startX, startY), Quaternion.identity);
			this.arrowRenderer = this.arrowPrefab.GetComponent<SpriteRenderer>();
			this.arrowRenderer.sortingLayerName = this.spriteRenderer.sortingLayerName;
			this.arrowRenderer.sortingOrder = this.spriteRenderer.sortingOrder + 1;
			this.lockedPrefab = UnityEngine.Object.Instantiate<Transform>(monsterModel.level.gm.monsterPrefab, new Vector3(startX, startY), Quaternion.identity);
			this.lockedRenderer = this.lockedPrefab.GetComponent<SpriteRenderer>();
			this.lockedRenderer.sortingLayerName = this.spriteRenderer.sortingLayerName;
			this.lockedRenderer.sortingOrder = this.spriteRenderer.sortingOrder + 1;
			// Raises the shared counter by two, one for each extra object.
			MonsterView.maxMonsterId += 2;
		}

		public override void Update()
		{
			float deltaTimeRate = Time.deltaTime / Time.fixedDeltaTime;
			this.monsterPrefab.transform.position = this.monsterModel.GetInterpolatedUpdatePosition();
			this.spriteRenderer.sprite = this.monsterModel.level.gm.spriteManager.gasTank[3];
			ElevatorModel elevatorModel = (ElevatorModel)this.monsterModel;
			if (elevatorModel.direction == ElevatorModel.Directions.Up)
			{
				this.arrowRenderer.sprite = this.monsterModel.level.gm.spriteManager.gasTank[7];
			}
			else
			{
				this.arrowRenderer.sprite = this.monsterModel.level.gm.spriteManager.gasTank[6];
			}
			if (elevatorModel.isLocked)
			{
				this.lockedRenderer.sprite = this.monsterModel.level.gm.spriteManager.gasTank[4];
				this.lockedRenderer.enabled = true;
			}
			else
			{
				this.lockedRenderer.sprite = this.monsterModel.level.gm.spriteManager.gasTank[5];
				// frame advances only while unlocked; for Up it blinks the lock sprite 20 fixed
				// steps on, 20 off (frame % 40 < 20).
				this.frame += deltaTimeRate;
				if (elevatorModel.direction == ElevatorModel.Directions.Up)
				{
					this.lockedRenderer.enabled = ((this.frame % 40f) < 20f);
				}
				else
				{
					this.lockedRenderer.enabled = true;
				}
			}
			// Extras follow the body's position, scale and flip every frame.
			this.arrowPrefab.transform.position = this.monsterPrefab.transform.position;
			this.arrowPrefab.transform.localScale = this.monsterPrefab.transform.localScale;
			this.arrowRenderer.flipX = this.spriteRenderer.flipX;
			this.lockedPrefab.transform.position = this.monsterPrefab.transform.position;
			this.lockedPrefab.transform.localScale = this.monsterPrefab.transform.localScale;
			this.lockedRenderer.flipX = this.spriteRenderer.flipX;
			base.UpdateShadingAndLighting(null, null, false, false, 1f);
		}

		public override void Undraw()
		{
			UnityEngine.Object.Destroy(this.arrowPrefab.gameObject);
			UnityEngine.Object.Destroy(this.lockedPrefab.gameObject);
			base.Undraw();
		}
	}
}
