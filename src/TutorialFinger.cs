/*
 * Drives the tutorial hand that demonstrates taps, presses, swipes, drags and aiming over the game
 * GUI. Each Run method sets a flag and starts an animation whose finish callback restarts it while
 * the flag is still true. The matching Stop method clears the flag and cancels the stored
 * transform ids, which ends the loop. Tap and press animations are tracked in fingerAnimationId,
 * while moves and fades go through the inherited animationId. A separate delayed path shows a
 * looping tap on the fire button outside tutorial mode.
 */
using UnityEngine;

public class TutorialFinger : TutorialElement
{
	public bool CanShowFinger = true;

	private float fingerOffset = 1.0f;
	/// <summary>
	/// These loop flags are checked in the finish callbacks, so clearing one stops the matching
	/// animation from restarting.
	/// </summary>
	private bool moveAnimation = false;
	private bool pressAnimation = false;
	private bool tapAnimation = false;
	private bool aimAnimation = false;
	private bool swipeAnimation = false;
	/// <summary>
	/// Tap and press animations are stored here; CancelLastAnimation cancels only this id.
	/// </summary>
	private int fingerAnimationId;
	/// <summary>
	/// Delayed joystick hide that is scheduled by OnAimAnimationFinished.
	/// </summary>
	private int schedulerId;
	private GameObject press;
	private float factor;
	/// <summary>
	/// Pending 8-second task that shows the tap-to-arm finger.
	/// </summary>
	private int schId;

	public bool IsTapToArmFingerAvaliable;	
	
	private void Start()
	{
		this.press = this.transform.FindChild("Press").gameObject;
	}
	
	/// <summary>
	/// The rotation is applied first, then the finger is aligned to the target and shifted by
	/// offset in world units.
	/// </summary>
	public void ChangePosition(Vector3 fingerPosition, GameObject target, Vector3 position, float rotation, Vector3 offset)
	{
		this.transform.localEulerAngles = new Vector3(0.0f, 0.0f, rotation);
		PositionHelper.AdjustElement(this.gameObject, fingerPosition, target, position, Axis.X, Axis.Y);
		this.transform.position += offset;
	}

	public void CancelLastAnimation()
	{
		TransformManager.Instance.Cancel(this.fingerAnimationId);
	}

	public void RunTapAnimation()
	{
		this.tapAnimation = true;
		this.RunTapAnimation(OnTapAnimationFinished);
	}
	
	public void StopTapAnimation()
	{
		this.tapAnimation = false;
		CancelLastAnimation();
	}

	public void RunPressAnimation()
	{
		this.pressAnimation = true;
		this.RunPressAnimation(OnPressAnimationFinished);
	}
	
	public void StopPressAnimation()
	{
		this.pressAnimation = false;		
		CancelLastAnimation();
	}
	
	public void RunSwipeAnimation()
	{		
		var switchWeaponButton = MainMenuManager.Instance.Menus["GameGui"].transform.FindChild("Weapons2/Top/Choose/ChangeModeButton").gameObject;
		// The finger is positioned twice: first at the end offset to read finalPosition, then at
		// the start offset where the motion begins. Here it swipes 4 units along x, from -3 to +1.
		this.ChangePosition(PositionHelper.LeftBottom, switchWeaponButton, PositionHelper.Center, 180.0f, new Vector3(1.0f, 0.0f, 0.0f));
		var finalPosition = new Vector2(this.transform.position.x, this.transform.position.y);
		this.ChangePosition(PositionHelper.LeftBottom, switchWeaponButton, PositionHelper.Center, 180.0f, new Vector3(-3.0f, 0.0f, 0.0f));
		this.swipeAnimation = true;
		this.RunMoveElementAnimation(1.0f, finalPosition, OnSwipeAnimationFinished);
	}

	public void StopSwipeAnimaiton()
	{
		this.swipeAnimation = false;
		// The swipe move is stored in animationId, not fingerAnimationId, so CancelLastAnimation
		// would not stop it.
		TransformManager.Instance.Cancel(this.animationId);
	}
	
	public void RunMoveUpAnimation()
	{
		// Alpha is set to zero so the finger is invisible while it jumps to the start point,
		// before the 0.5-speed fade-in.
		ChangeAlphaImmediately.Change(this.gameObject, 0);
		this.ChangePosition(PositionHelper.RightBottom, MainMenuManager.Instance.MenuCamera.gameObject, PositionHelper.Center, 270.0f,  new Vector3(0.0f, 2.0f, 0.0f));
		var finalPosition = new Vector2(this.transform.position.x, this.transform.position.y);
		// The finger starts at y -1 and ends at y +2, a 3-unit upward drag.
		this.ChangePosition(PositionHelper.RightBottom, MainMenuManager.Instance.MenuCamera.gameObject, PositionHelper.Center, 270.0f, new Vector3(0.0f, -1.0f, 0.0f));
		this.moveAnimation = true;
		this.RunFadeInAnimation(() => 
		{
			this.RunMoveElementAnimation(1.0f, finalPosition, this.OnMoveUpAnimationFinished);
		}, 0.5f);
	}
		
	public void RunMoveDownAnimation()
	{
		ChangeAlphaImmediately.Change(this.gameObject, 0);
		// The finger starts at y +1 and ends at y -2, a 3-unit downward drag.
		this.ChangePosition(PositionHelper.LeftTop, MainMenuManager.Instance.MenuCamera.gameObject, PositionHelper.Center, 90.0f,  new Vector3(0.0f, -2.0f, 0.0f));
		var finalPosition = new Vector2(this.transform.position.x, this.transform.position.y);
		this.ChangePosition(PositionHelper.LeftTop, MainMenuManager.Instance.MenuCamera.gameObject, PositionHelper.Center, 90.0f, new Vector3(0.0f, 1.0f, 0.0f));
		this.moveAnimation = true;
		this.RunFadeInAnimation(() => 
		{
			this.RunMoveElementAnimation(1.0f, finalPosition, this.OnMoveDownAnimationFinished);
		}, 0.5f);
	}

	public void RunDriveLeftAnimation()
	{
		ChangeAlphaImmediately.Change(this.gameObject, 0);
		// The end is x -3 and the start is x +1, so the finger drags 4 units left at y -6.
		this.ChangePosition(PositionHelper.RightTop, MainMenuManager.Instance.MenuCamera.gameObject, PositionHelper.Center, 0.0f,  new Vector3(-3.0f, -6.0f, 0.0f));
		var finalPosition = new Vector2(this.transform.position.x, this.transform.position.y);
		this.ChangePosition(PositionHelper.RightTop, MainMenuManager.Instance.MenuCamera.gameObject, PositionHelper.Center, 0.0f, new Vector3(1.0f, -6.0f, 0.0f));
		this.moveAnimation = true;
		this.RunFadeInAnimation(() => 
		{
			// A press plays first; then the joystick appears 2.1 units left of the finger, and the
			// move runs with an end offset of 0.5.
			this.RunPressAnimation(() =>
			{				
				Joystick.Instance.Show(transform.position - new Vector3(2.1f, 0.0f, 0.0f), false);
				this.RunMoveElementAnimation(1.0f, 0.5f, finalPosition, this.OnDriveLeftAnimationFinished);
			});
		}, 0.5f);
	}
	
	public void RunDriveRightAnimation()
	{
		ChangeAlphaImmediately.Change(this.gameObject, 0);
		// The end is x +5 and the start is x +1, a 4-unit drag to the right at y -6.
		this.ChangePosition(PositionHelper.RightTop, MainMenuManager.Instance.MenuCamera.gameObject, PositionHelper.Center, 0.0f, new Vector3(5.0f, -6.0f, 0.0f));
		var finalPosition = new Vector2(this.transform.position.x, this.transform.position.y);
		this.ChangePosition(PositionHelper.RightTop, MainMenuManager.Instance.MenuCamera.gameObject, PositionHelper.Center, 0.0f, new Vector3(1f, -6f, 0.0f));
		this.moveAnimation = true;
		this.RunFadeInAnimation(() => 
		{
			this.RunPressAnimation(() =>
			{				
				Joystick.Instance.Show(transform.position, false);
				this.RunMoveElementAnimation(1.0f, 0.5f, finalPosition, this.OnDriveRightAnimationFinished);
			});
		}, 0.5f);
	}
	
	public void RunAimAnimation()
	{
		// Does nothing while the joystick is already on screen, so it does not fight a real
		// player's input.
		if (Joystick.Instance.CheckVisible() == true)
		{
			return;
		}
		ChangeAlphaImmediately.Change(this.gameObject, 0);
		this.ChangePosition(PositionHelper.RightTop, MainMenuManager.Instance.MenuCamera.gameObject, PositionHelper.Center, 0.0f, new Vector3(-3.0f, -5.0f, 0.0f));
		var finalPosition = new Vector2(this.transform.position.x, this.transform.position.y);
		// The finger moves from (-1, -3) to (-3, -5) relative to the camera's right-top corner.
		// The move uses an end offset of 0.2.
		this.ChangePosition(PositionHelper.RightTop, MainMenuManager.Instance.MenuCamera.gameObject, PositionHelper.Center, 0.0f, new Vector3(-1.0f, -3.0f, 0.0f));
		this.aimAnimation = true;
		this.RunFadeInAnimation(() => 
		{
			this.RunPressAnimation(() =>
			{			
				Joystick.Instance.Show(transform.position, false);
				this.RunMoveElementAnimation(1.0f, 0.2f, finalPosition, this.OnAimAnimationFinished);
			});
		}, 0.5f);
	}
	
	public void StopAimAnimation()
	{
		// Alpha is restored to 1 so that a finger stopped mid-fade is not left invisible.
		ChangeAlphaImmediately.Change(this.gameObject, 1);
		this.aimAnimation = false;
		this.pressAnimation = false;
		TransformManager.Instance.Cancel(this.animationId);
		TransformManager.Instance.Cancel(this.fingerAnimationId);
		// Cancels the delayed joystick hide so it cannot fire after the stop.
		Scheduler.Instance.CancelTask(this.schedulerId);
	}
	
	public void StopMoveAnimaiton()
	{
		ChangeAlphaImmediately.Change(this.gameObject, 1);
		this.moveAnimation = false;
		TransformManager.Instance.Cancel(this.animationId);
	}
	
	public void StopDriveAnimation()
	{
		ChangeAlphaImmediately.Change(this.gameObject, 1);
		this.moveAnimation = false;
		this.pressAnimation = false;		
		TransformManager.Instance.Cancel(this.animationId);
		TransformManager.Instance.Cancel(this.fingerAnimationId);
	}
	
	public void StopAllAnimationsAndHide()
	{
		// Clears every loop flag before cancelling, so finish callbacks that still fire do not
		// restart anything.
		ChangeAlphaImmediately.Change(this.gameObject, 1);
		this.moveAnimation = false;
		this.pressAnimation = false;
		this.tapAnimation = false;
		this.aimAnimation = false;
		this.swipeAnimation = false;
		this.SetEnabled(false);
		this.gameObject.SetActiveRecursively(false);
		TransformManager.Instance.Cancel(this.animationId);
		TransformManager.Instance.Cancel(this.fingerAnimationId);
		
		Scheduler.Instance.CancelTask(this.schedulerId);
	}

	public void ShowTapToArmFinger()
	{
		// Any earlier pending show is cancelled first, so repeated calls keep only one 8-second
		// timer.
		Scheduler.Instance.CancelTask(schId);
		if (TutorialMode.IsTutorial == false && this.IsTapToArmFingerAvaliable == true)
		{
			if (MainMenuManager.Instance.TopMenuName.Equals("GameGui"))
			{
				schId = Scheduler.Instance.AddTask(8.0f, () =>
				{
					gameObject.SetActiveRecursively(true);
					var tapToFireButton = MainMenuManager.Instance.Menus["GameGui"].transform.FindChild("Weapons2/Top/TapToFireButton").gameObject;
					
					RunTapAnimation();
					ChangePosition(PositionHelper.RightBottom, tapToFireButton, PositionHelper.Left, 270.0f, new Vector3(1.0f, -1.0f, 0.0f));
					SetEnabled(true);
					// The top menu is checked again after the 8-second delay, because the player
					// may have left the game GUI in the meantime.
					if (!MainMenuManager.Instance.TopMenuName.Equals("GameGui"))
					{
						HideTapToArmFinger();
					}
				});
			}
		}
	}

	public void HideTapToArmFinger()
	{
		// In tutorial mode this does nothing, so the tutorial's own use of the finger is left
		// alone.
		if (!TutorialMode.IsTutorial){
			Scheduler.Instance.CancelTask(schId);
			gameObject.SetActiveRecursively(false);		
			StopTapAnimation();
			SetEnabled(false);
		}
	}

	public void RestartTapToArmFinger()
	{
		// Hiding first cancels the pending task, so this restarts the 8-second countdown.
		HideTapToArmFinger();
		ShowTapToArmFinger();
	}

	private void RunTapAnimation(ActionDelegate onFinish)
	{
		RunTapAnimation(false, onFinish);
	}
	
	private void RunTapAnimation(bool onlyScaleUp, ActionDelegate onFinish)
	{
        // With onlyScaleUp set, the tap plays only its scale-up part; the aim loop uses this form.
        TutorialFingerTapAnimation animation = new TutorialFingerTapAnimation(onlyScaleUp);
		this.fingerAnimationId = TransformManager.Instance.AddTransform(this.gameObject, (id, obj, transform, t) =>
		{
			if (t == TransformEventType.OnListFinished && onFinish != null)
			{
				onFinish();
			}
			if (t == TransformEventType.OnTransformCancel)
			{
				animation.HandleCancel();
			}
		}, 
		new ITransform[]
		{
			animation
		}); 
	}

	private void OnTapAnimationFinished()
	{
		if (this.tapAnimation == true)
		{
			RunTapAnimation(OnTapAnimationFinished);
		}
	}
	
	private void RunPressAnimation(ActionDelegate onFinish)
	{
		TutorialFingerPressAnimation animation = new TutorialFingerPressAnimation(); 
		this.fingerAnimationId = TransformManager.Instance.AddTransform(this.gameObject, (id, obj, transform, t) =>
		{
			if (t == TransformEventType.OnListFinished && onFinish != null)
			{
				onFinish();
			}
			if (t == TransformEventType.OnTransformCancel)
			{
				animation.HandleCancel();
			}
		}, 
		new ITransform[]
		{
			animation
		});	
	}

	private void OnPressAnimationFinished()
	{
		if (this.pressAnimation == true)
		{
			RunPressAnimation(OnPressAnimationFinished);
		}
	}

	private void OnSwipeAnimationFinished()
	{
		if (this.swipeAnimation == true)
		{
			this.RunSwipeAnimation();
		}
	}
	
	private void OnMoveUpAnimationFinished()
	{
		if (this.moveAnimation == true)
		{
			// The flag is checked again inside the fade-out callback, so a stop during the fade
			// ends the loop.
			RunFadeOutAnimation(() => 
			{
				if (this.moveAnimation == true)
				{
					this.RunMoveUpAnimation();
				}
			}, 0.5f);
		}
	}

	private void OnMoveDownAnimationFinished()
	{
		if (this.moveAnimation == true)
		{
			RunFadeOutAnimation(() => 
			{
				if (this.moveAnimation == true)
				{
					this.RunMoveDownAnimation();
				}
			}, 0.5f);
		}
	}

	private void OnDriveRightAnimationFinished()
	{
		// The joystick is hidden whether or not the loop continues.
		Joystick.Instance.Hide(false, false);
		if (this.moveAnimation == true)
		{
			// Alpha is reset to 1 so the fade-out starts from full opacity.
			ChangeAlphaImmediately.Change(this.gameObject, 1);
			RunFadeOutAnimation(() => 
			{
				if (this.moveAnimation == true)
				{
					this.RunDriveRightAnimation();
				}
			}, 0.5f);
		}
	}
	
	private void OnDriveLeftAnimationFinished()
	{
		Joystick.Instance.Hide(false, false);
		if (this.moveAnimation == true)
		{
			ChangeAlphaImmediately.Change(this.gameObject, 1);
			RunFadeOutAnimation(() => 
			{
				if (this.moveAnimation == true)
				{
					this.RunDriveLeftAnimation();
				}
			}, 0.5f);
		}
	}

	private void OnAimAnimationFinished()
	{
		if (this.aimAnimation == true)
		{
			ChangeAlphaImmediately.Change(this.gameObject, 1);
			// After a scale-up-only tap, the aim sequence restarts while the flag holds. Meanwhile
			// the scheduled task hides the joystick and fades the finger out at speed 0.6, 0.2
			// seconds later.
			RunTapAnimation(true, () =>
			{
				if (this.aimAnimation == true)
				{
					this.RunAimAnimation();
				}
			});
			this.schedulerId = Scheduler.Instance.AddTask(0.2f, () =>
			{
				Joystick.Instance.Hide(false, false);
				RunFadeOutAnimation(null, 0.6f);
			});
		}
	}
}
