/*
 * Holds the single game camera and drives its position, rotation and zoom. Position is a complex
 * offset from the planet, placed 10 units back along z. Rotation is the transform's z Euler angle,
 * exposed in radians, and scale is the clamped orthographic size. Animated moves go to the
 * transform manager as CameraTargetTransform or CameraLookAtTranform items, while following an
 * object runs from FixedUpdate as position, rotation and zoom steps. Both routes write through the
 * same Position, Rotation and Scale setters.
 */
using System;
using UnityEngine;

public class GameCamera : MonoBehaviour
{
	private const float DistanceFromMap = 10f;

	/// <summary>
	/// An offset from the planet rather than a world position; UpdatePosition adds the planet's
	/// position to it.
	/// </summary>
	private Complex position;

	private GameObject objectToFollow;

	private float maxFollowVelocity;

	private float followZoomVelocity;

	private float maxRotateVelocity;

	private float lastFollowedObjectAngle;

	private Complex lastFollowedObjectPosition;

	private DeviceOrientation lastOrientation;

	private float upAngleOnStartFollowing;

	private bool attachToObject;

	private bool attachRotationToObject;

	/// <summary>
	/// Ids of the latest LookAt and SetCamera transforms, kept so OnDestroy can cancel them; each
	/// new call overwrites the earlier id.
	/// </summary>
	private int lookAtTransformId;

	private int setCameraTransformId;

	/// <summary>
	/// DoFollowScaleStep applies minZoom only when it is above zero and maxZoom only when it is
	/// zero or more, so the -1 set by the plain Follow overload turns both limits off.
	/// </summary>
	private float minZoom;

	private float maxZoom;

	public static GameCamera Instance { get; private set; }

	public Complex Position
	{
		get
		{
			return position;
		}
		set
		{
			position = value;
			UpdatePosition();
		}
	}

	public float Rotation
	{
		get
		{
			// Degrees to radians; Unity reports local Euler angles in 0..360, so this yields
			// 0..2π.
			return (float)Math.PI / 180f * base.transform.localEulerAngles.z;
		}
		set
		{
			Vector3 localEulerAngles = base.transform.localEulerAngles;
			localEulerAngles.z = Mathf.Rad2Deg * value;
			base.transform.localEulerAngles = localEulerAngles;
			Map.Instance.Environment.ChangeRotation(localEulerAngles);
		}
	}

	public float Scale
	{
		get
		{
			return base.camera.orthographicSize;
		}
		set
		{
			// Clamping to the balance range lets callers add velocity steps freely without leaving
			// it. In tutorial mode the menu is notified on every set that leaves the size below
			// 18, not only the first.
			base.camera.orthographicSize = MathHelper.Bound(value, Balance.CurrentBalance.MinCameraSize, Balance.CurrentBalance.MaxCameraSize);
			if (TutorialMode.IsTutorial && base.camera.orthographicSize < 18f)
			{
				MainMenuManager.Instance.Menus["TutorialMenu"].gameObject.GetComponent<TutorialMenu>().NotifyScaleFinish();
			}
		}
	}

	public void Awake()
	{
		Instance = this;
		lastOrientation = Input.deviceOrientation;
	}

	public void FixedUpdate()
	{
		if (!GameManager.IsGamePaused)
		{
			UpdateOrientation();
			DoFollowStep();
		}
	}

	public void OnDestroy()
	{
		TransformManager.Instance.Cancel(lookAtTransformId);
		TransformManager.Instance.Cancel(setCameraTransformId);
	}

	/// <summary>
	/// Sets all three values without animation and skips the tutorial check in the Scale setter;
	/// the environment rotation and the transform position are updated once at the end.
	/// </summary>
	public void SetCameraImmediately(Complex position, float rotation, float scale)
	{
		this.position = position;
		Vector3 localEulerAngles = base.transform.localEulerAngles;
		localEulerAngles.z = Mathf.Rad2Deg * rotation;
		base.transform.localEulerAngles = localEulerAngles;
		base.camera.orthographicSize = MathHelper.Bound(scale, Balance.CurrentBalance.MinCameraSize, Balance.CurrentBalance.MaxCameraSize);
		Map.Instance.Environment.ChangeRotation(base.transform.localEulerAngles);
		UpdatePosition();
	}

	public void RotatePlanet(float angle)
	{
		// Rotates the view but keeps the planet at the same screen point. It records the planet's
		// screen position, rotates, finds the world point that now maps to that screen point, and
		// shifts the camera by the difference.
		Vector3 planetScreenPoint = Instance.camera.WorldToScreenPoint(Map.Instance.Planet.transform.position);
		Instance.Rotation -= angle;
		Complex rotatedPlanetPosition = Complex.FromCartesian(Instance.camera.ScreenToWorldPoint(planetScreenPoint));
		Complex planetShift = rotatedPlanetPosition - Complex.FromCartesian(Map.Instance.Planet.transform.position);
		Instance.Position -= planetShift;
	}

	public void SetCamera(Complex position, float rotation, float scale, ActionDelegate onFinish)
	{
		SetCamera(position, rotation, scale, 20f, 20f, 20f, onFinish);
	}

	public void SetCamera(Complex position, float rotation, float scale, float maxPositionVelocity, float maxRotationVelocity, float maxScaleVelocity, ActionDelegate onFinish)
	{
		CameraTargetTransform item = new CameraTargetTransform(position, rotation, scale, maxPositionVelocity, maxRotationVelocity, maxScaleVelocity);
		// Only OnListFinished is handled, so onFinish runs once when the whole transform list
		// ends.
		setCameraTransformId = TransformManager.Instance.AddTransform(Instance.gameObject, delegate(int id, GameObject cameraObject, ITransform transform, TransformEventType t)
		{
			if (t == TransformEventType.OnListFinished && onFinish != null)
			{
				onFinish();
			}
		}, item);
	}

	public void LookAt(WorldObject obj, float scale, ActionDelegate onFinish)
	{
		CameraLookAtTranform item = new CameraLookAtTranform(obj, scale);
		lookAtTransformId = TransformManager.Instance.AddTransform(Instance.gameObject, delegate(int id, GameObject cameraObject, ITransform transform, TransformEventType t)
		{
			if (t == TransformEventType.OnListFinished && onFinish != null)
			{
				onFinish();
			}
		}, item);
	}

	public void Follow(GameObject objectToFollow, float maxCameraVelocity, float maxRotateVelocity, float zoomVelocity)
	{
		// Clearing both attach flags makes following begin with capped steps again instead of
		// snapping to the object.
		attachToObject = false;
		attachRotationToObject = false;
		upAngleOnStartFollowing = GetUpAngle();
		this.objectToFollow = objectToFollow;
		maxFollowVelocity = maxCameraVelocity;
		followZoomVelocity = zoomVelocity;
		this.maxRotateVelocity = maxRotateVelocity;
		minZoom = -1f;
		maxZoom = -1f;
	}

	public void Follow(GameObject objectToFollow, float maxCameraVelocity, float maxRotateVelocity, float zoomVelocity, float minZoom, float maxZoom)
	{
		attachToObject = false;
		attachRotationToObject = false;
		upAngleOnStartFollowing = GetUpAngle();
		this.objectToFollow = objectToFollow;
		maxFollowVelocity = maxCameraVelocity;
		followZoomVelocity = zoomVelocity;
		this.maxRotateVelocity = maxRotateVelocity;
		this.minZoom = minZoom;
		this.maxZoom = maxZoom;
	}

	public void StopFollowing()
	{
		objectToFollow = null;
	}

	public float GetUpAngle()
	{
		return (float)Math.PI / 2f;
	}

	private void UpdatePosition()
	{
		Vector3 to = position.ToVector3() + new Vector3(0f, 0f, -DistanceFromMap);
		base.transform.position = Map.Instance.Planet.transform.position + to;
	}

	private Complex ConstraintPosition(Complex position)
	{
		Vector3 size = PositionHelper.GetSize(base.camera);
		return new Complex(MathHelper.Bound(position.Real, Balance.CurrentBalance.MinCameraX + 0.5f * size.x, Balance.CurrentBalance.MaxCameraX - 0.5f * size.x), MathHelper.Bound(position.Imaginary, Balance.CurrentBalance.MinCameraY + 0.5f * size.y, Balance.CurrentBalance.MaxCameraY - 0.5f * size.y));
	}

	private void DoFollowStep()
	{
		if (objectToFollow != null)
		{
			DoFollowPositionStep();
			DoFollowRotationStep();
			DoFollowScaleStep();
		}
	}

	private void DoFollowPositionStep()
	{
		float margin = 0.3f;
		Vector3 relativePosition = PositionHelper.GetRelativePosition(Instance.camera, objectToFollow.transform.position);
		// The camera moves only when the object leaves the central band of the view, where both
		// relative coordinates lie strictly between 0.3 and 0.7; for example, x 0.2 triggers a
		// step, while x 0.5 with y 0.5 does not.
		if (!(relativePosition.x > margin) || !(relativePosition.x < 1f - margin) || !(relativePosition.y > margin) || !(relativePosition.y < 1f - margin))
		{
			Vector3 toObject = objectToFollow.transform.position - base.transform.position;
			float magnitude = toObject.magnitude;
			float step = maxFollowVelocity * Time.deltaTime;
			// The cap grows 3% for each step the object is outside the band, so the camera catches
			// up with a fast object; Follow resets it.
			maxFollowVelocity *= 1.03f;
			// Once the remaining distance falls within 0.7 of a step, attachToObject latches, and
			// later steps jump straight to the object until Follow is called again.
			if (!attachToObject && magnitude > 0.7f * step)
			{
				Position += Complex.FromCartesian(step * toObject.normalized);
				return;
			}
			attachToObject = true;
			Position = Complex.FromCartesian(objectToFollow.transform.position);
		}
	}

	private void DoFollowRotationStep()
	{
		Complex objectOffset = Complex.FromCartesian(objectToFollow.transform.position) - Complex.FromCartesian(Map.Instance.Planet.transform.position);
		float argument = objectOffset.Argument;
		float rotation = Instance.Rotation;
		RotateDirection direction;
		// The target rotation is the object's angle around the planet minus the up angle recorded
		// by Follow.
		float distance = CircleHelper.GetDistance(rotation, argument - upAngleOnStartFollowing, out direction);
		float maxStep = maxRotateVelocity * Time.deltaTime;
		if (!attachRotationToObject && distance > 0.35f * maxStep)
		{
			float step = maxStep;
			if (direction == RotateDirection.Clockwise)
			{
				step *= -1f;
			}
			// A capped step is applied only if the object's angle has moved since the last step in
			// the step's direction; a still or receding object leaves the rotation unchanged.
			// lastFollowedObjectAngle starts at 0, so the first test is against 0.
			if ((argument - lastFollowedObjectAngle) * step > 0f)
			{
				Instance.Rotation += step;
			}
		}
		else
		{
			attachRotationToObject = true;
			Instance.Rotation = argument - upAngleOnStartFollowing;
		}
		lastFollowedObjectAngle = argument;
	}

	private void DoFollowScaleStep()
	{
		// A positive zoom velocity shrinks the orthographic size, zooming in; for example, size 20
		// with velocity 4 and dt 0.02 becomes 19.92 before the limits and the setter's clamp.
		float scale = Instance.Scale - followZoomVelocity * Time.deltaTime;
		if (minZoom > 0f && scale < minZoom)
		{
			scale = minZoom;
		}
		if (maxZoom >= 0f && scale > maxZoom)
		{
			scale = maxZoom;
		}
		Instance.Scale = scale;
	}

	private void UpdateOrientation()
	{
		DeviceOrientation orientation = OrientationHelper.Orientation;
		// Face-up, face-down and unknown readings are skipped, so lastOrientation keeps the last
		// other reading.
		if (orientation != DeviceOrientation.Unknown && orientation != DeviceOrientation.FaceDown && orientation != DeviceOrientation.FaceUp)
		{
			lastOrientation = orientation;
		}
	}
}
