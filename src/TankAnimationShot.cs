/*
 * Animates a tank part by part for one shot. DoActivate fetches the Tank, builds a
 * TankAnimationHelper and picks the offsets for the facing direction. Each DoTransform call then
 * adds dt to the elapsed time and passes it to position, rotation, scale and barrel calls. Every
 * start and length in those calls is scaled by timeScale, and the call returns true once the time
 * passes animationLength. HandleCancel asks the helper to restore the parts' defaults.
 */
using UnityEngine;

public class TankAnimationShot : TankAnimation
{
	private Tank tank;

	private float time;

	private TankAnimationHelper animationHelper;

	private float direction;

	private TankDirection tankDirection;

	/// <summary>
	/// The static timeScale is already 0.6 when this runs, so the shot lasts 1.1 * 0.6 = 0.66 s.
	/// </summary>
	private float animationLength = 1.1f * timeScale;

	private float barrelScaleX = -0.1f;

	private float barrelScaleY = 0.4f;

	private Vector2 body3Offset;

	private Vector2 body2Offset1;

	private Vector2 body2Offset2;

	private Vector2 headOffset1;

	private Vector2 headOffset2;

	private Vector2 headOffset3;

	private Vector2 tracksOffset;

	private Vector2 wheel1Offset;

	private Vector2 wheel2Offset;

	private Vector2 wheel3Offset;

	private Vector2 wheel1Offset1;

	private Vector2 wheel2Offset1;

	private Vector2 wheel3Offset1;

	private Vector2 wheel1Offset2;

	private Vector2 wheel2Offset2;

	private Vector2 wheel3Offset2;

	private float body3Rotation;

	private float body2Rotation;

	private float headScaleX;

	private float headScaleY;

	/// <summary>
	/// Multiplies every timing value below; for example, the second head window starts at 0.4 * 0.6
	/// = 0.24 s.
	/// </summary>
	private static float timeScale = 0.6f;

	/// <summary>
	/// direction is -1 for Left and 1 for Right, and it stays 0 for any other value. A zero
	/// direction also makes both rotation values 0, and DoTransform uses those rotations only when
	/// the tank does not face Up.
	/// </summary>
	public TankAnimationShot(TankDirection td)
	{
		tankDirection = td;
		if (td == TankDirection.Left)
		{
			direction = -1f;
		}
		else if (td == TankDirection.Right)
		{
			direction = 1f;
		}
	}

	protected override void DoActivate(GameObject obj)
	{
		tank = obj.GetComponent<Tank>();
		animationHelper = new TankAnimationHelper(tank, true, true, true);
		time = 0f;
		// Side shots mirror each x offset by direction. An Up shot uses vertical-only offsets and
		// also sets the head scale values, which only the Up branch of DoTransform reads.
		if (tankDirection != TankDirection.Up)
		{
			body3Offset = new Vector2(-0.025f * direction, 0f);
			body2Offset1 = new Vector2(-0.05f * direction, -0.02f);
			body2Offset2 = new Vector2(0.015f * direction, 0.01f);
			headOffset1 = new Vector2(-0.1f * direction, -0.055f);
			headOffset2 = new Vector2(0.05f * direction, 0f);
			headOffset3 = new Vector2(-0.01f * direction, 0.015f);
			tracksOffset = new Vector2(-0.015f * direction, 0f);
		}
		else
		{
			body3Offset = new Vector2(0f, -0.01f);
			body2Offset1 = new Vector2(0f, -0.03f);
			body2Offset2 = new Vector2(0f, 0.015f);
			headOffset1 = new Vector2(0f, -0.07f);
			headOffset2 = new Vector2(0f, 0.02f);
			headOffset3 = new Vector2(0f, -0.01f);
			tracksOffset = new Vector2(0f, 0f);
			headScaleX = 0.1f;
			headScaleY = -0.3f;
		}
		// Wheel offsets do not depend on direction. Each wheel gets three offsets, played in
		// back-to-back windows of 0.2 that start at 0, 0.2 and 0.4 before scaling.
		wheel1Offset = new Vector2(-0.075f, 0.04f);
		wheel2Offset = new Vector2(0f, 0.05f);
		wheel3Offset = new Vector2(0.055f, 0.03f);
		wheel1Offset1 = new Vector2(0.04f, -0.025f);
		wheel2Offset1 = new Vector2(0f, -0.035f);
		wheel3Offset1 = new Vector2(-0.03f, -0.02f);
		wheel1Offset2 = new Vector2(-0.025f, 0.01f);
		wheel2Offset2 = new Vector2(0f, 0.025f);
		wheel3Offset2 = new Vector2(0.02f, 0.015f);
		body3Rotation = -0.04f * direction;
		body2Rotation = 0.06f * direction;
	}

	protected override bool DoTransform(GameObject obj, float dt)
	{
		time += dt;
		// One part can get several calls with later start times. The head, for example, has
		// windows at 0, 0.4 and 0.7, which is 0, 0.24 and 0.42 s. TankAnimationHelper decides how
		// these calls combine.
		animationHelper.AnimatePosition(TankPart.Head, headOffset1, 0f * timeScale, 0.4f * timeScale, 0.15f * timeScale, 0.15f * timeScale, time);
		animationHelper.AnimatePosition(TankPart.Head, headOffset2, 0.4f * timeScale, 0.3f * timeScale, 0.1f * timeScale, 0.2f * timeScale, time);
		animationHelper.AnimatePosition(TankPart.Head, headOffset3, 0.7f * timeScale, 0.3f * timeScale, 0.1f * timeScale, 0.2f * timeScale, time);
		animationHelper.AnimatePosition(TankPart.Body3, body3Offset, 0f * timeScale, 0.5f * timeScale, 0.15f * timeScale, 0.35f * timeScale, time);
		animationHelper.AnimatePosition(TankPart.Body2, body2Offset1, 0f * timeScale, 0.3f * timeScale, 0.15f * timeScale, 0.15f * timeScale, time);
		animationHelper.AnimatePosition(TankPart.Body2, body2Offset2, 0.3f * timeScale, 0.5f * timeScale, 0.1f * timeScale, 0.4f * timeScale, time);
		animationHelper.AnimatePosition(TankPart.Tracks, tracksOffset, 0f * timeScale, 0.5f * timeScale, 0.1f * timeScale, 0.35f * timeScale, time);
		animationHelper.AnimatePosition(TankPart.Wheel1, wheel1Offset, 0f * timeScale, 0.2f * timeScale, 0.1f * timeScale, 0.1f * timeScale, time);
		animationHelper.AnimatePosition(TankPart.Wheel2, wheel2Offset, 0f * timeScale, 0.2f * timeScale, 0.1f * timeScale, 0.1f * timeScale, time);
		animationHelper.AnimatePosition(TankPart.Wheel3, wheel3Offset, 0f * timeScale, 0.2f * timeScale, 0.1f * timeScale, 0.1f * timeScale, time);
		animationHelper.AnimatePosition(TankPart.Wheel1, wheel1Offset1, 0.2f * timeScale, 0.2f * timeScale, 0.1f * timeScale, 0.1f * timeScale, time);
		animationHelper.AnimatePosition(TankPart.Wheel2, wheel2Offset1, 0.2f * timeScale, 0.2f * timeScale, 0.1f * timeScale, 0.1f * timeScale, time);
		animationHelper.AnimatePosition(TankPart.Wheel3, wheel3Offset1, 0.2f * timeScale, 0.2f * timeScale, 0.1f * timeScale, 0.1f * timeScale, time);
		animationHelper.AnimatePosition(TankPart.Wheel1, wheel1Offset2, 0.4f * timeScale, 0.2f * timeScale, 0.1f * timeScale, 0.1f * timeScale, time);
		animationHelper.AnimatePosition(TankPart.Wheel2, wheel2Offset2, 0.4f * timeScale, 0.2f * timeScale, 0.1f * timeScale, 0.1f * timeScale, time);
		animationHelper.AnimatePosition(TankPart.Wheel3, wheel3Offset2, 0.4f * timeScale, 0.2f * timeScale, 0.1f * timeScale, 0.1f * timeScale, time);
		// Side shots tilt Body3 and Body2, while an upward shot scales the head instead.
		if (tankDirection != TankDirection.Up)
		{
			animationHelper.AnimateRotation(TankPart.Body3, body3Rotation, 0.25f * timeScale, 0.7f * timeScale, 0.1f * timeScale, 0.6f * timeScale, time);
			animationHelper.AnimateRotation(TankPart.Body2, body2Rotation, 0f * timeScale, 0.4f * timeScale, 0.1f * timeScale, 0.3f * timeScale, time);
		}
		else
		{
			animationHelper.AnimateScale(TankPart.Head, headScaleX, headScaleY, 0f * timeScale, 0.4f * timeScale, 0.15f * timeScale, 0.15f * timeScale, time);
		}
		animationHelper.AnimateBarrelShot(barrelScaleX, barrelScaleY, 0f * timeScale, 0.6f * timeScale, time);
		// The test is strict, so a frame where time is exactly 0.66 still returns false.
		if (time > animationLength)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// animationHelper is still null if the cancel comes before DoActivate, so the reset is skipped
	/// then.
	/// </summary>
	public override void HandleCancel()
	{
		if (animationHelper != null)
		{
			animationHelper.SetDefault();
		}
	}
}
