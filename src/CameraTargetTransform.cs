/*
 * Animates the shared GameCamera from its current position, rotation and scale to given targets
 * under caller-supplied speed caps. DoInit copies the camera position into a local field and
 * measures the angular distance between the normalized rotations. It sets the duration to the
 * slowest of the three capped moves and derives constant velocities, so all three finish together.
 * Each DoTransform advances the local position and writes it to the camera, adds rotation and
 * scale steps, and on timeout sets every value to its target.
 */
using UnityEngine;

public class CameraTargetTransform : ITransform
{
	private WorldObject wObject;

	private Vector2 targetPosition;

	private float targetScale;

	private float targetRotation;

	private Vector2 positionVelocity;

	private float scaleVelocity;

	private float rotationVelocity;

	private float maxPositionVelocity;

	private float maxScaleVelocity;

	private float maxRotationVelocity;

	private float time;

	/// <summary>
	/// Copied from the camera at DoInit; UpdateValues advances this copy and overwrites the camera
	/// position with it, so other changes to the camera position during the move are not kept.
	/// </summary>
	private Vector2 position;

	private float angularDistance;

	public CameraTargetTransform(Complex position, float rotation, float scale, float maxPositionVelocity, float maxRotationVelocity, float maxScaleVelocity)
	{
		targetPosition = position.ToVector2();
		targetRotation = rotation;
		targetScale = scale;
		this.maxPositionVelocity = maxPositionVelocity;
		this.maxRotationVelocity = maxRotationVelocity;
		this.maxScaleVelocity = maxScaleVelocity;
	}

	protected override void DoInit(GameObject obj)
	{
		position = GameCamera.Instance.Position.ToVector2();
		CalculateTime();
		CalculateVelocities();
	}

	protected override bool DoTransform(GameObject obj, float dt)
	{
		UpdateValues(dt);
		time -= dt;
		if (time <= 0f)
		{
			UpdateCameraToTagerValues();
			return true;
		}
		return false;
	}

	private void CalculateTime()
	{
		float currentBaseAngle = CircleHelper.ToBaseAngle(GameCamera.Instance.Rotation);
		float targetBaseAngle = CircleHelper.ToBaseAngle(targetRotation);
		RotateDirection direction;
		angularDistance = CircleHelper.GetDistance(currentBaseAngle, targetBaseAngle, out direction);
		// The distance takes its sign from the direction, with clockwise negative, so
		// rotationVelocity turns the right way while rotationTime uses the absolute value.
		if (direction == RotateDirection.Clockwise)
		{
			angularDistance *= -1f;
		}
		float positionTime = (targetPosition - position).magnitude / maxPositionVelocity;
		float scaleTime = Mathf.Abs(targetScale - GameCamera.Instance.Scale) / maxScaleVelocity;
		float rotationTime = Mathf.Abs(angularDistance) / maxRotationVelocity;
		// Example: 10 units at cap 20 take 0.5 s, a scale change of 4 at cap 2 takes 2 s and 1 rad
		// at cap 1 takes 1 s, so time is 2 s and the position moves at 5 units per second.
		time = Mathf.Max(new float[3] { positionTime, scaleTime, rotationTime });
	}

	private void CalculateVelocities()
	{
		// Below 0.01 s the velocities keep their default of zero, so the first DoTransform makes
		// no step, drops time to zero or below and jumps to the targets.
		if (time < 0.01f)
		{
			time = 0f;
		}
		else
		{
			positionVelocity = (targetPosition - position) / time;
			scaleVelocity = (targetScale - GameCamera.Instance.Scale) / time;
			rotationVelocity = angularDistance / time;
		}
	}

	private void UpdateValues(float dt)
	{
		position += positionVelocity * dt;
		GameCamera.Instance.Position = Complex.FromCartesian(position);
		GameCamera.Instance.Rotation += rotationVelocity * dt;
		GameCamera.Instance.Scale += scaleVelocity * dt;
	}

	private void UpdateCameraToTagerValues()
	{
		GameCamera.Instance.Position = Complex.FromCartesian(targetPosition);
		// The rotation is normalized with ToBaseAngle, the same form used to measure the distance.
		GameCamera.Instance.Rotation = CircleHelper.ToBaseAngle(targetRotation);
		GameCamera.Instance.Scale = targetScale;
	}
}
