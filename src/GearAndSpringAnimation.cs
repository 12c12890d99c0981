/*
 * Plays a timed animation on the "Gear" and "Spring" children of the object it is activated on.
 * Each frame adds dt to the elapsed time, hands that time to AnimationHelper.AnimateScale for the
 * spring, rotates the gear by a fixed step, and reports done once the time passes animationLength.
 */
using UnityEngine;

public class GearAndSpringAnimation : ITransform
{
	private GameObject gear;

	private GameObject spring;

	private float time;

	private AnimationHelper animationHelper;

	/// <summary>
	/// The static timeScale is set before any instance initializer runs, so this is 1.1 * 2 = 2.2
	/// seconds.
	/// </summary>
	private float animationLength = 1.1f * timeScale;

	private float scale = 0.3f;

	private float rotation = 0.05f;

	private static float timeScale = 2f;

	protected override void DoActivate(GameObject obj)
	{
		gear = obj.transform.FindChild("Gear").gameObject;
		spring = obj.transform.FindChild("Spring").gameObject;
		animationHelper = new AnimationHelper();
		time = 0f;
	}

	protected override bool DoTransform(GameObject obj, float dt)
	{
		time += dt;
		animationHelper.AnimateScale(spring, 1f, 0f, scale, 0f, 1f * timeScale, 0.5f * timeScale, 0.5f * timeScale, time);
		animationHelper.RotatePart(gear, rotation);
		if (time > animationLength)
		{
			return true;
		}
		return false;
	}
}
