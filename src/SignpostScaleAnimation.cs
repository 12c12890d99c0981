/*
 * Pulses a signpost's scale through AnimationHelper as one ITransform step, and puts back the
 * starting scale when the step ends or is cancelled.
 */
using UnityEngine;

public class SignpostScaleAnimation : ITransform
{
	private GameObject signpost;

	private float time;

	private AnimationHelper animationHelper;

	private Vector3 startScale;

	private float animationLength = SignpostScaleAnimation.timeScale * 0.6f;

	/// <summary>
	/// Scale factors; DoActivate flips the sign on any mirrored axis so the pulse keeps the
	/// mirroring, such as the -5 x scale TutorialSignpost uses on the left.
	/// </summary>
	private float scalex = 0.6f;

	private float scaley = 0.6f;

	private static float timeScale = 0.8f;

	protected override void DoActivate(GameObject obj)
	{
		this.signpost = obj;
		this.startScale = this.signpost.transform.localScale;
		if (this.startScale.x < 0f)
		{
			this.scalex *= -1f;
		}
		if (this.startScale.y < 0f)
		{
			this.scaley *= -1f;
		}
		this.animationHelper = new AnimationHelper();
		this.time = 0f;
	}

	protected override bool DoTransform(GameObject obj, float dt)
	{
		this.time += dt;
		this.animationHelper.AnimateScale(this.signpost, this.startScale, this.scalex, this.scaley, 0f * SignpostScaleAnimation.timeScale, 0.5f * SignpostScaleAnimation.timeScale, 0.25f * SignpostScaleAnimation.timeScale, 0.25f * SignpostScaleAnimation.timeScale, this.time);
		// The step lasts 0.48 seconds (0.6 × 0.8); the frame that ends it snaps the scale back to
		// startScale.
		if (this.time <= this.animationLength)
		{
			return false;
		}
		this.signpost.transform.localScale = this.startScale;
		return true;
	}

	/// <summary>
	/// Called from the cancel event; the null check covers a cancel that arrives before DoActivate
	/// has run.
	/// </summary>
	public void HandleCancel()
	{
		if (this.signpost != null)
		{
			this.signpost.transform.localScale = this.startScale;
		}
	}
}
