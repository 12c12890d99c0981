using UnityEngine;

/// <summary>
/// Drives the tank round the planet while fuel lasts; it never reports finished, so something else
/// must stop it.
/// </summary>
public class TankDriveTransform : ITransform
{
	private float velocity;

	private Tank tank;

	public TankDriveTransform(float angularVelocity, RotateDirection direction)
	{
		// Clockwise (a falling angle, as CircleHelper counts it) gives a negative angular step,
		// counterclockwise a positive one.
		velocity = (direction == RotateDirection.Clockwise ? (-1) : 1) * angularVelocity;
	}

	protected override void DoActivate(GameObject obj)
	{
		tank = obj.GetComponent<Tank>();
	}

	protected override bool DoTransform(GameObject obj, float dt)
	{
		// Movement stops once fuel hits zero, but the transform keeps running.
		if (tank.Fuel > 0f)
		{
			float step = velocity * dt;
			tank.MoveToPositionImmediately(tank.Position + step);
			// Fuel burned is proportional to the distance moved in either direction, scaled by the
			// balance setting.
			tank.UseFuel(Mathf.Abs(step * Balance.CurrentBalance.FuelBurning));
		}
		return false;
	}
}
