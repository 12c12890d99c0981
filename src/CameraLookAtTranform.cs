/*
 * Eases the shared GameCamera toward a world object's position and a given scale, as a transform
 * stepped by the transform manager. DoInit reads the object's position and picks one duration: the
 * largest of the times the constant speed caps allow for each quantity. It then derives constant
 * per-second velocities from that duration, so position and scale share it. Each DoTransform call
 * adds velocity times dt to the camera. When the remaining time runs out, it snaps the camera to
 * the targets and reports completion.
 */
using UnityEngine;

public class CameraLookAtTranform : ITransform
{
	private const float MaxPositionVelocity = 3f;

	private const float MaxScaleVelocity = 1f;

	private const float MaxRotationVelocity = 3f;

	private WorldObject wObject;

	private float scale;

	private Vector2 targetPosition;

	private float targetScale;

	private float targetRotation;

	private Vector2 positionVelocity;

	private float scaleVelocity;

	private float rotationVelocity;

	private float time;

	public CameraLookAtTranform(WorldObject wObject, float scale)
	{
		this.wObject = wObject;
		this.scale = scale;
	}

	protected override void DoInit(GameObject obj)
	{
		SetTargetValues();
		CalculateTime();
		CalculateVelocities();
	}

	protected override bool DoTransform(GameObject obj, float dt)
	{
		// A zero time means CalculateVelocities judged the move shorter than 0.01 s, so the
		// transform ends at once without moving or snapping the camera.
		if (time == 0f)
		{
			return true;
		}
		UpdateValues(dt);
		time -= dt;
		if (time <= 0f)
		{
			UpdateCameraToTagerValues();
			return true;
		}
		return false;
	}

	private void SetTargetValues()
	{
		targetPosition = MathHelper.ToVector2(wObject.transform.position);
		targetScale = scale;
		targetRotation = wObject.Position;
	}

	private void CalculateTime()
	{
		float positionTime = (targetPosition - GameCamera.Instance.Position.ToVector2()).magnitude / MaxPositionVelocity;
		// The rotation difference is signed, so a negative rotation gives a negative time and never
		// lengthens the move.
		float scaleTime = Mathf.Abs(targetScale - GameCamera.Instance.Scale) / MaxScaleVelocity;
		float rotationTime = (targetRotation - GameCamera.Instance.Rotation) / MaxRotationVelocity;
		// Example: a camera 6 units away at scale 5, going to scale 7, gives positionTime 6 / 3 =
		// 2 and scaleTime 2 / 1 = 2, so time is 2 s; positionTime and scaleTime are never
		// negative, so time is never below 0.
		time = Mathf.Max(new float[3] { positionTime, scaleTime, rotationTime });
	}

	private void CalculateVelocities()
	{
		// Moves under 0.01 s are skipped, which also keeps the distances from being divided by a
		// near-zero time.
		if (time < 0.01f)
		{
			time = 0f;
			return;
		}
		positionVelocity = (targetPosition - MathHelper.ToVector2(GameCamera.Instance.transform.position)) / time;
		scaleVelocity = (targetScale - GameCamera.Instance.Scale) / time;
		rotationVelocity = (targetRotation - GameCamera.Instance.Rotation) / time;
	}

	private void UpdateValues(float dt)
	{
		Vector3 step = (Vector3)positionVelocity * dt;
		step.x *= -1f;
		GameCamera.Instance.Position += Complex.FromCartesian(step);
		GameCamera.Instance.Scale += scaleVelocity * dt;
	}

	private void UpdateCameraToTagerValues()
	{
		// Setting the exact targets removes the overshoot left when the last dt carries time below
		// zero.
		GameCamera.Instance.Position = Complex.FromCartesian(targetPosition);
		GameCamera.Instance.Scale = targetScale;
	}
}
