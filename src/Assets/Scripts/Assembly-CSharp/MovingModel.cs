/*
 * Holds a 2D position advanced from velocity in fixed steps, plus the position from the previous
 * step, so that rendering can blend the two. StorePreviousPosition must run before
 * FixedUpdateMovement for the blend to cover exactly one step.
 */
using UnityEngine;
using Rewired;

public class MovingModel
{
	public Vector3 position = new Vector3(0f, 0f, 0f);

	public Vector3 prePosition = new Vector3(0f, 0f, 0f);

	public Vector2 velocity = new Vector2(0f, 0f);

	public float startX;

	public float startY;

	public bool shade = true;

	public bool noAmbientLight;

	public MovingModel(float startX, float startY)
	{
		this.startX = startX;
		this.startY = startY;
		this.position.x = startX;
		this.position.y = startY;
		this.prePosition.x = startX;
		this.prePosition.y = startY;
	}

	public void StorePreviousPosition()
	{
		this.prePosition.x = this.position.x;
		this.prePosition.y = this.position.y;
	}

	public void FixedUpdateMovement()
	{
		this.position.x = this.position.x + this.velocity.x * 0.02f;
		this.position.y = this.position.y + this.velocity.y * 0.02f;
	}

	public Vector3 GetInterpolatedUpdatePosition()
	{
		// For example, with a fixed step of 0.02 s and a read 0.01 s after it, the fraction is
		// 0.5, so the result lies halfway from prePosition to position.
		float timeSinceFixedStep = Time.time - Time.fixedTime;
		return Vector3.Lerp(this.prePosition, this.position, timeSinceFixedStep / Time.fixedDeltaTime);
	}

	public void SetX(float x)
	{
		// Setting both coordinates moves the model without any interpolated slide across the jump.
		this.position.x = x;
		this.prePosition.x = x;
	}

	public void SetY(float y)
	{
		this.position.y = y;
		this.prePosition.y = y;
	}

	public virtual Vector2 GetActiveAtLongRangeDistance()
	{
		return new Vector2(0f, 0f);
	}
}
