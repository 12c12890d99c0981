/*
 * Shows a destroyed tank in stages. RunDestructionAnimation moves this object to the tank's spot,
 * hides three children and plays the destruction sprite. A task 0.4 s later pauses the matching
 * GUI bars and starts hiding the tank over 2.5 s. When the hiding ends, the children reappear and
 * the gear-and-spring transform begins, restarting itself after every run. When the destruction
 * sprite completes, its handler hides it, resumes the bars chosen by isPlayerTank and calls the
 * caller's callback.
 */
using System;
using UnityEngine;

public class TankDestroyed : MonoBehaviour
{
	private tk2dAnimatedSprite destructionAnimation;

	private ActionDelegate onDestructionFinish;

	private float position;

	private bool isPlayerTank;

	public void RunDestructionAnimation(Tank tank, ActionDelegate onFinish)
	{
		onDestructionFinish = onFinish;
		MoveToPositionImmediately(tank.Position, tank.Height);
		transform.FindChild("Spring").renderer.enabled = false;
		transform.FindChild("Gear").renderer.enabled = false;
		transform.FindChild("TankDestroyedAnimation").renderer.enabled = false;
		destructionAnimation = transform.FindChild("DestructionAnimation").gameObject.GetComponent<tk2dAnimatedSprite>();
		// Delegate.Combine appends this handler, so calling RunDestructionAnimation twice on the
		// same object registers it twice.
		destructionAnimation.animationCompleteDelegate = (tk2dAnimatedSprite.AnimationCompleteDelegate)Delegate.Combine(destructionAnimation.animationCompleteDelegate, new tk2dAnimatedSprite.AnimationCompleteDelegate(OnDestructionAnimationFinish));
		destructionAnimation.Play();
		int scheduleId = 0;
		// The task compares the tank with PlayerTank and stores the result in isPlayerTank, which
		// OnDestructionAnimationFinish later reads to resume the same bars.
		scheduleId = Scheduler.Instance.AddTask(0.4f, delegate
		{
			if (tank == Map.Instance.PlayerTank)
			{
				isPlayerTank = true;
				GameGui.Instance.playerBars.PausePositionUpdating(true);
			}
			else
			{
				isPlayerTank = false;
				GameGui.Instance.enemyBars.PausePositionUpdating(true);
			}
			tank.RunHideWorldObjectAnimation(2.5f, OnHideTankFinish);
		});
	}

	private void RunGearAndSpringAnimation(ActionDelegate onFinish)
	{
		GearAndSpringAnimation gearAndSpringAnimation = new GearAndSpringAnimation();
		int id = TransformManager.Instance.AddTransform(base.gameObject, delegate(int animationId, GameObject obj, ITransform tran, TransformEventType eventType)
		{
			if (eventType == TransformEventType.OnListFinished && onFinish != null)
			{
				onFinish();
			}
		}, gearAndSpringAnimation);
	}

	/// <summary>
	/// Passes itself as the finish callback, so every completed run starts another one and the
	/// animation loops without end.
	/// </summary>
	private void OnGearAndSpringAnimationFinish()
	{
		RunGearAndSpringAnimation(OnGearAndSpringAnimationFinish);
	}

	private void OnDestructionAnimationFinish(tk2dAnimatedSprite sprite, int clipId)
	{
		destructionAnimation.renderer.enabled = false;
		if (isPlayerTank)
		{
			GameGui.Instance.playerBars.PausePositionUpdating(false);
		}
		else
		{
			GameGui.Instance.enemyBars.PausePositionUpdating(false);
		}
		onDestructionFinish();
	}

	/// <summary>
	/// Places this object on a circle around the planet, using Radius + height and the angle
	/// position. It points the object's up axis along that offset and sets its position to the
	/// planet's position plus the offset.
	/// </summary>
	private void MoveToPositionImmediately(float position, float height)
	{
		float z = base.transform.position.z;
		Complex offset = Complex.FromPolar(Map.Instance.Planet.Radius + height, position);
		base.transform.up = offset.ToVector3().normalized;
		// Rebuilding the rotation from the Euler z angle alone discards any x or y rotation that
		// setting up introduced.
		base.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, base.transform.rotation.eulerAngles.z));
		Complex worldPosition = Complex.FromCartesian(Map.Instance.Planet.transform.position) + offset;
		base.transform.position = worldPosition.ToVector3();
		// Restores the z value read at the start, so the object keeps its original depth.
		base.transform.position = new Vector3(base.transform.position.x, base.transform.position.y, z);
	}

	private void OnHideTankFinish()
	{
		transform.FindChild("Spring").renderer.enabled = true;
		transform.FindChild("Gear").renderer.enabled = true;
		transform.FindChild("TankDestroyedAnimation").renderer.enabled = true;
		RunGearAndSpringAnimation(OnGearAndSpringAnimationFinish);
	}
}
