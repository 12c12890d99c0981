/*
 * Steps a tank's barrel angle toward a target at a set velocity through LinearFloatTransform,
 * reading the angle and writing it back on Tank.
 */
using UnityEngine;

public class TankBarrelAnimation : LinearFloatTransform<Tank>
{
	public TankBarrelAnimation(float target, float velocity)
		: base(target, velocity, GetValue, SetValue)
	{
	}

	private static float GetValue(Tank tank)
	{
		return tank.GetBarrelLocalAngle();
	}

	private static void SetValue(Tank tank, float v)
	{
		tank.MoveBarrel(v);
	}
}
