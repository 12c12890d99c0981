/*
 * Grows both tear sprites from scale 0 toward 1 over a time window that is scaled by timeScale. It
 * reports that it has finished once the elapsed time passes animationLength.
 */
using UnityEngine;

public class TearsAnimation : ITransform
{
	private GameObject leftTear;
	private GameObject rightTear;

	/// <summary>
	/// The static timeScale is already set when this instance initializer runs, so the length is
	/// 1.1 × 0.9 = 0.99 seconds.
	/// </summary>
	private float animationLength = 1.1f * timeScale;
	private float time;

	private float scale = 1f;

	private AnimationHelper animationHelper;

	private static float timeScale = 0.9f;
	
	protected override void DoActivate(GameObject obj)
	{
		animationHelper = new AnimationHelper();
		time = 0;
		// The tears are looked up under the animated object, which is the sun that registered this
		// transform.
		leftTear = obj.transform.FindChild("Eyes/TearLeft").gameObject;
		rightTear = obj.transform.FindChild("Eyes/TearRight").gameObject;
	}
	
	protected override bool DoTransform(GameObject obj, float dt)
	{
		time += dt;

		animationHelper.AnimateScale(leftTear, 0f, scale, 0f * timeScale, 1f * timeScale, time);
		animationHelper.AnimateScale(rightTear, 0f, scale, 0f * timeScale, 1f * timeScale, time);

		if (time > animationLength)
			return true;

		return false;
	}
}
