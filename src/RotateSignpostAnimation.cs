/*
 * Rotates a signpost about the back axis over several frames as one ITransform step. It first
 * turns through the requested angle, then, if shaking is on, swings through six back-and-forth
 * angles that rise and then shrink. DoActivate sets the shake angles from the sign of the
 * rotation. Each DoTransform call advances only the first angle that is still nonzero, through
 * AnimateRotation.
 */
using UnityEngine;

public class RotateSignpostAnimation : ITransform
{
	private GameObject signpost;

	private float time;

	/// <summary>
	/// Total run time must pass this before the step can finish: 0.4 seconds with shaking, or 0.225
	/// seconds once the constructor resets it for no shaking.
	/// </summary>
	private float animationLength = RotateSignpostAnimation.timeScale * 0.8f;

	/// <summary>
	/// Direction of the first shake; it becomes -1 only for a negative rotation, so the first swing
	/// matches the direction of the turn.
	/// </summary>
	private float sign = 1f;

	private float rotation;

	private float fullRotation;

	private bool shake;

	/// <summary>
	/// Remaining angle, in degrees, of each shake phase; the matching fullShake field keeps its
	/// starting value, which sets the step size.
	/// </summary>
	private float shake1;

	private float shake2;

	private float shake3;

	private float shake4;

	private float shake5;

	private float shake6;

	private float fullShake1;

	private float fullShake2;

	private float fullShake3;

	private float fullShake4;

	private float fullShake5;

	private float fullShake6;

	private static float timeScale = 0.5f;

	public RotateSignpostAnimation(bool shake, float rotation)
	{
		this.shake = shake;
		this.rotation = rotation;
		this.fullRotation = rotation;
		if (!shake)
		{
			this.animationLength = RotateSignpostAnimation.timeScale * 0.45f;
		}
	}

	protected override void DoActivate(GameObject obj)
	{
		this.signpost = obj;
		this.time = 0f;
		if (this.rotation < 0f)
		{
			this.sign = -1f;
		}
		// The amplitudes alternate direction and add up to zero (20-35+26-18+10-3 = 0), so without
		// shaking the unplayed values still let the finish test pass.
		this.shake1 = 20f * this.sign;
		this.shake2 = 35f * -this.sign;
		this.shake3 = 26f * this.sign;
		this.shake4 = 18f * -this.sign;
		this.shake5 = 10f * this.sign;
		this.shake6 = 3f * -this.sign;
		this.fullShake1 = this.shake1;
		this.fullShake2 = this.shake2;
		this.fullShake3 = this.shake3;
		this.fullShake4 = this.shake4;
		this.fullShake5 = this.shake5;
		this.fullShake6 = this.shake6;
	}

	protected override bool DoTransform(GameObject obj, float dt)
	{
		this.time += dt;
		if (this.rotation != 0f)
		{
			// With timeScale 0.5 the turn takes 0.2 seconds of frame time, and each shake phase
			// takes 0.025 seconds.
			this.AnimateRotation(this.fullRotation, this.rotation, out this.rotation, RotateSignpostAnimation.timeScale * 0.4f, dt);
		}
		else if (this.shake)
		{
			if (this.shake1 != 0f)
			{
				this.AnimateRotation(this.fullShake1, this.shake1, out this.shake1, RotateSignpostAnimation.timeScale * 0.05f, dt);
			}
			else if (this.shake2 != 0f)
			{
				this.AnimateRotation(this.fullShake2, this.shake2, out this.shake2, RotateSignpostAnimation.timeScale * 0.05f, dt);
			}
			else if (this.shake3 != 0f)
			{
				this.AnimateRotation(this.fullShake3, this.shake3, out this.shake3, RotateSignpostAnimation.timeScale * 0.05f, dt);
			}
			else if (this.shake4 != 0f)
			{
				this.AnimateRotation(this.fullShake4, this.shake4, out this.shake4, RotateSignpostAnimation.timeScale * 0.05f, dt);
			}
			else if (this.shake5 != 0f)
			{
				this.AnimateRotation(this.fullShake5, this.shake5, out this.shake5, RotateSignpostAnimation.timeScale * 0.05f, dt);
			}
			else if (this.shake6 != 0f)
			{
				this.AnimateRotation(this.fullShake6, this.shake6, out this.shake6, RotateSignpostAnimation.timeScale * 0.05f, dt);
			}
		}
		// Both tests must hold, so a motion that finishes early still waits for animationLength.
		return this.time > this.animationLength && this.rotation + this.shake1 + this.shake2 + this.shake3 + this.shake4 + this.shake5 + this.shake6 == 0f;
	}

	private void RotateSignpost(float angle)
	{
		// Angles are in degrees; the negative factor converts them to radians and reverses the
		// direction, so -130 becomes +2.268928 radians.
		this.signpost.transform.RotateAround(Vector3.back, -0.0174532924f * angle);
	}

	private void AnimateRotation(float fullAngle, float angleIn, out float angleOut, float animLength, float dt)
	{
		// Each frame moves a fixed share of the full angle. For a full angle of -130 over 0.2 s
		// with dt 0.02, progress is 0.1 and the step is -13, so ten frames use it up. When the
		// remainder is no larger than a step, exactly the remainder is applied and zero is
		// returned, so the motion never overshoots.
		float progress = dt / animLength;
		float step = fullAngle * progress;
		if (Mathf.Abs(angleIn) - Mathf.Abs(step) <= 0f)
		{
			this.RotateSignpost(angleIn);
			angleOut = 0f;
		}
		else
		{
			this.RotateSignpost(step);
			angleOut = angleIn - step;
		}
	}
}
