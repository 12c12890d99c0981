/*
 * Controls a tutorial signpost standing on the planet. SetHidden places it on the surface,
 * mirrored for the left side and turned away. ShowSignpost and HideSignpost queue a
 * RotateSignpostAnimation with TransformManager. The repeating pulse is a loop: a Scheduler delay,
 * then a SignpostScaleAnimation, kept going by the scaleAnimation flag until StopScaleAnimation
 * clears it.
 */
using UnityEngine;

public class TutorialSignpost : MonoBehaviour
{
	public float Position;

	private float height;

	private int animationId;

	private int schedulerId;

	private bool scaleAnimation;

	public void ShowSignpost(bool left, ActionDelegate onFinish)
	{
		float direction = 1f;
		if (left)
		{
			direction = -1f;
		}
		// For the right side this totals -130 degrees, which RotateSignpost turns into +2.268928
		// radians, cancelling the -2.268928 turn in SetHidden.
		this.RunRotateSignpostAnimation(true, -130f * direction, onFinish);
	}

	public void HideSignpost(bool left, ActionDelegate onFinish)
	{
		float direction = 1f;
		if (left)
		{
			direction = -1f;
		}
		// Same angle as showing, but without the shake phases.
		this.RunRotateSignpostAnimation(false, -130f * direction, onFinish);
	}

	public void SetHidden(bool left)
	{
		if (left)
		{
			base.transform.localScale = new Vector3(-5f, 5f, 5f);
		}
		else
		{
			base.transform.localScale = new Vector3(5f, 5f, 5f);
		}
		// Height is added to the planet radius, so -0.12 puts the base slightly inside the
		// surface.
		this.height = -0.12f;
		this.MoveToPositionImmediately(this.Position, this.height);
		if (left)
		{
			// 2.268928 radians is 130 degrees, the same size of turn the rotate animation uses.
			base.transform.RotateAround(Vector3.back, 2.268928f);
		}
		else
		{
			base.transform.RotateAround(Vector3.back, -2.268928f);
		}
	}

	public void RunScaleAnimation()
	{
		this.schedulerId = Scheduler.Instance.AddTask(2.5f, delegate()
		{
			this.scaleAnimation = true;
			this.RunSignpostScaleAnimation(new ActionDelegate(this.OnSignpostScaleAnimationFinished));
		});
	}

	public void StopScaleAnimation()
	{
		// The flag is cleared first so a finish callback cannot schedule another pulse; cancelling
		// the transform lets its cancel event restore the scale through HandleCancel.
		this.scaleAnimation = false;
		Scheduler.Instance.CancelTask(this.schedulerId);
		TransformManager.Instance.Cancel(this.animationId);
	}

	private void RunSignpostScaleAnimation(ActionDelegate onFinish)
	{
		SignpostScaleAnimation animation = new SignpostScaleAnimation();
		// animationId keeps only the latest pulse, which is the one StopScaleAnimation cancels.
		this.animationId = TransformManager.Instance.AddTransform(base.gameObject, delegate(int id, GameObject obj, ITransform transform, TransformEventType t)
		{
			if (t == TransformEventType.OnListFinished && onFinish != null)
			{
				onFinish();
			}
			if (t == TransformEventType.OnTransformCancel)
			{
				animation.HandleCancel();
			}
		}, new ITransform[]
		{
			animation
		});
	}

	private void OnSignpostScaleAnimationFinished()
	{
		// While the flag is set, each finished pulse schedules the next one 2.5 seconds later.
		if (this.scaleAnimation)
		{
			this.schedulerId = Scheduler.Instance.AddTask(2.5f, delegate()
			{
				this.scaleAnimation = true;
				this.RunSignpostScaleAnimation(new ActionDelegate(this.OnSignpostScaleAnimationFinished));
			});
		}
	}

	private void RunRotateSignpostAnimation(bool shake, float rotation, ActionDelegate onFinish)
	{
		RotateSignpostAnimation rotateSignpostAnimation = new RotateSignpostAnimation(shake, rotation);
		int transformId = TransformManager.Instance.AddTransform(base.gameObject, delegate(int id, GameObject obj, ITransform transform, TransformEventType t)
		{
			if (t == TransformEventType.OnListFinished && onFinish != null)
			{
				onFinish();
			}
		}, new ITransform[]
		{
			rotateSignpostAnimation
		});
	}

	private void MoveToPositionImmediately(float position, float height)
	{
		// The saved z is written back at the end, so only x and y follow the planet position.
		float z = base.transform.position.z;
		// The offset from the planet centre has length radius plus height at angle Position; up is
		// aligned with it, then the rotation is cut down to its z part.
		Complex offset = Complex.FromPolar(Map.Instance.Planet.Radius + height, position);
		base.transform.up = offset.ToVector3().normalized;
		base.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, base.transform.rotation.eulerAngles.z));
		Complex worldPosition = Complex.FromCartesian(Map.Instance.Planet.transform.position) + offset;
		base.transform.position = worldPosition.ToVector3();
		base.transform.position = new Vector3(base.transform.position.x, base.transform.position.y, z);
	}
}
