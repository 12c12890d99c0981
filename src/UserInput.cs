/*
 * Reads game-layer touches every frame and runs a small state machine whose current state is the
 * mode field. Update dispatches on that mode. UpdateForNoneMode turns fresh presses into a one- or
 * two-finger mode, and UpdateOneFingerMode and UpdateTwoFinderMode follow the stored touch ids,
 * switching modes as fingers press or lift and calling a mode's finish handler once the mode has
 * changed. Drive moves the current tank through the joystick and a delayed scheduler task, turning
 * the planet view as the tank nears the screen edge. Target turns the finger into an aim angle and
 * power, and on release sends Shot and ChangePlayer moves through OnMoveGenerated, but only after
 * every activated mine has exploded.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class UserInput : MonoBehaviour
{	
	/// <summary>
	/// The numeric values are explicit, so casting a mode to or from int gives a fixed result.
	/// </summary>
	public enum InputMode
	{
		None	= 0,
		Drive	= 1,
		Rotate 	= 2,
		Shift	= 3,
		Target	= 4,
		TwoFinger = 5
	}
	
	/// <summary>
	/// Set in Awake, so if several instances awaken the last one wins.
	/// </summary>
	public static UserInput 	Instance { get; private set; }
	
	/// <summary>
	/// Update switches on this each frame. Every Start* method writes it, and the one-finger and
	/// two-finger updaters compare its old and new values to decide whether a finish handler runs.
	/// </summary>
	private InputMode mode;
	/// <summary>
	/// Ids of the tracked touches, looked up again in TouchManager each frame. One-finger modes use
	/// only firstPressId; two-finger mode also uses secondPressId.
	/// </summary>
	private int firstPressId = 0;
	private int secondPressId = 0;
	
	/// <summary>
	/// Handle of the inertial planet rotation added in FinishRotateMode. It is cancelled whenever a
	/// non-rotate mode or two-finger mode starts.
	/// </summary>
	private int rotationTransformId;
	/// <summary>
	/// Not null while an inertial rotation runs. The transform's OnListFinished callback clears it,
	/// and UpdateRotate clears it when the finger drags against the inertia.
	/// </summary>
	private PlanetRotationTransform planetRotationTransform;
	/// <summary>
	/// Recent per-frame rotation angles and frame times. They are cleared when a one-finger mode
	/// starts, and FinishRotateMode sums each series to get the release velocity.
	/// </summary>
	private SampleManager<float> lastRotationAngles = new SampleManager<float>(1);
	private SampleManager<float> lastRotationTimes = new SampleManager<float>(1);
				   
	/// <summary>
	/// Clamped aim angle in degrees and shot power, written by UpdateTarget and read by
	/// RedrawTargetLine and GenerateShotMove.
	/// </summary>
	private float lastTargetAngle;
	private float lastTargetPower;
	
	/// <summary>
	/// True once joystick power exceeds 25 percent. It decides both whether the aim line is drawn
	/// and whether releasing the finger fires a shot.
	/// </summary>
	private bool shouldDrawTargetLine = false;
	
	/// <summary>
	/// Set by TryDrive. driveAngleSign is -1 for counterclockwise and +1 for clockwise, and it
	/// signs the camera rotation in UpdatePlanetRotationOnDrive.
	/// </summary>
	private RotateDirection driveDirection;
	
	/// <summary>
	/// The boundary exists only after a successful delayed drive start. Once the tank passes it,
	/// isCurrentlyDriveRotationEnabled switches on and the camera begins turning the planet.
	/// </summary>
	private bool doesBoundaryToRotateExist;
	private float driveBoundaryToStartRotate;
	private bool isCurrentlyDriveRotationEnabled;
	
	private float driveAngleSign;
	
	private bool waitForTwoClick = false;
	private float twoClickTime = 0f;
	private float twoClickDistance = 0f;
	private int twoClickTouchCount = 0;
	
	/// <summary>
	/// Scheduler task that starts the tank after the drive delay. It is cancelled on a direction
	/// change, on a stop in the joystick dead zone and in FinishDriveMode.
	/// </summary>
	private int driveStartSchedulerId;

	/// <summary>
	/// Last world point UpdateTarget acted on. Finger moves closer than 0.06 world units to it are
	/// ignored.
	/// </summary>
	private Vector3 lastPos = new Vector3(0, 0, 0);

	/// <summary>
	/// Of these flags, TwoFingerEnabled is checked in UpdateForNoneMode and StartTwoFingerMode, and
	/// ShiftEnabled chooses Shift as the fallback when two-finger input is off.
	/// </summary>
	public bool RotateEnabled = true;
	public bool ShiftEnabled = true;
	public bool TargetEnabled = true;
	public bool DriveEnabled = true;
	public bool TwoFingerEnabled = true;

	/// <summary>
	/// True while the joystick reports a direction. It goes false when the finger returns to the
	/// dead zone, which stops the tank.
	/// </summary>
	private bool isDriving;	

	/// <summary>
	/// Wraps MonoBehaviour.enabled, so Unity stops calling Update while it is false. Disabling also
	/// drops to None, so re-enabling never resumes a stale mode with an old touch id.
	/// </summary>
	public 					bool 						IsEnabled	 	    
	{ 
		get { return enabled; } 
		set
		{ 
			enabled = value; 
			if (!enabled)
				StartNoneMode();
		} 
	}
	
	/// <summary>
	/// Receives every Shot and ChangePlayer move built here. A shot is only queued when this is
	/// set.
	/// </summary>
	public ActionDelegate<Move> OnMoveGenerated;
	/// <summary>
	/// Run by CheckMinesIteration once mines have settled, unless the drive-finish path owns the
	/// check. FinishTargetMode sets it to send the shot and then the player change.
	/// </summary>
	private ActionDelegate checkMinesOnFinish;
	/// <summary>
	/// Static, so it is shared by all instances. It stops FinishMoveBeforeMineExplode from
	/// re-entering and tells CheckMinesIteration to emit only the player change; it is cleared once
	/// that move is sent.
	/// </summary>
	private static bool minesCheckFlag = false;


	public void Awake()
	{
		Instance 	= this;
		IsEnabled 	= true;
	}

	/// <summary>
	/// In Drive and Target the action runs even while the finger holds still, so the camera keeps
	/// following and zooming. In Target the order is resize, then read the touch, then redraw, so
	/// the line uses this frame's angle and power.
	/// </summary>
	public void Update()
	{
		switch (mode)
		{
			case InputMode.None:
				UpdateForNoneMode(true);
				break;

			case InputMode.Shift:
				UpdateOneFingerMode((touch) => UpdateShift(touch), null, false);
				break;

			case InputMode.Rotate:
				UpdateOneFingerMode((touch) => UpdateRotate(touch), () => FinishRotateMode(), false);
				break;

			case InputMode.Drive:
				UpdateOneFingerMode((touch) => UpdateDrive(touch), () => FinishDriveMode(), true);
				break;

			case InputMode.Target:
				UpdateSizeAtTarget();
				UpdateOneFingerMode((touch) => UpdateTarget(touch), () => FinishTargetMode(), true);
				RedrawTargetLine();
				break;

			case InputMode.TwoFinger:
				UpdateTwoFinderMode((touch1, touch2) => UpdateTwoFinger(touch1, touch2));
				break;

		}
	}
	
	/// <summary>
	/// Touches can be lost during a pause, so the aim is hidden, any drive is stopped, and the mode
	/// is reset to None so it cannot stay stuck.
	/// </summary>
	public void OnApplicationPause(bool pauseStatus)
	{
		if (mode == InputMode.Target)
			Map.Instance.CurrentTank.StopAim();
		
		if (mode == InputMode.Drive)
			FinishDriveMode();
		
		StartNoneMode();
	}
	
	public InputMode GetInputMode()
	{
		return mode;
	}
	
	/// <summary>
	/// A collision stops the tank and ends the drive immediately, without waiting for the finger to
	/// lift.
	/// </summary>
	public void OnTankInCollision(Tank tank)
	{
		FinishDriveMode();
		StartNoneMode();
	}
	
	private void StartNoneMode()
	{
		mode = InputMode.None;
	}
	
//-----------------------------------One Finger Mode-----------------------
	private void StartOneFingerMode(InputMode mode, TouchInfo touch)
	{
		if (mode == InputMode.None)
		{
			StartNoneMode();
			return;
		}

		if (mode != InputMode.Rotate)
		{
			TransformManager.Instance.Cancel(rotationTransformId);
		}
		
		this.mode = mode;
		firstPressId = touch.Id;
		
		lastRotationAngles.Clear();
		lastRotationTimes.Clear();
		
		if (mode == InputMode.Drive)
			StartDriveMode(touch);
		
		if (mode == InputMode.Target)
			StartTargetMode(touch);
	}
	
	/// <summary>
	/// In the tutorial, driving is only allowed in the MOVE_LEFT and MOVE_RIGHT states. This only
	/// shows the joystick at the finger; the tank moves later, through TryDrive from UpdateDrive.
	/// </summary>
	private void StartDriveMode(TouchInfo touch)
	{
		if (TutorialMode.IsTutorial)
		{
			if (TutorialMode.State != TutorialState.MOVE_LEFT
			    && TutorialMode.State != TutorialState.MOVE_RIGHT)
			{
				StartNoneMode();
				return;
			}
		}
		
		isDriving = false;
		isCurrentlyDriveRotationEnabled = false;
		Joystick.Instance.Show(touch.Position.ToVector3());
	}
	
	/// <summary>
	/// In the tutorial, aiming is only allowed in the four shooting states. The refuel control is
	/// hidden while aiming, and FinishTargetMode may show it again.
	/// </summary>
	private void StartTargetMode(TouchInfo touch)
	{
		if (TutorialMode.IsTutorial)
		{
			if (TutorialMode.State != TutorialState.SHOT_BASE_1
			    && TutorialMode.State != TutorialState.SHOT_BASE_2
			    && TutorialMode.State != TutorialState.SHOT_DISINTEGRATOR
			    && TutorialMode.State != TutorialState.SHOT_SEED)
			{
				StartNoneMode();
				return;
			}
		}
		
		GameGui.Instance.NotifyStartTargeting();
		Joystick.Instance.Show(touch.Position.ToVector3()); 
		GameGui.Instance.Refuel.SetVisible(false);
	}
	
	/// <summary>
	/// Places the boundary 30 percent of the visible arc in from one end of it, chosen by drive
	/// direction. With ends fst and snd a distance d apart, counterclockwise gives fst + 0.3d and
	/// clockwise gives snd - 0.3d. If the planet edge is not on screen, no boundary is set and the
	/// camera never follows.
	/// </summary>
	private void InitCameraMoveOnDrive()
	{
		doesBoundaryToRotateExist = false;
		
		float fst, snd;
		if (GetCameraAndPlanetIntersectionArc(out fst, out snd))
		{
			doesBoundaryToRotateExist = true;
			float distance = CircleHelper.GetDistance(fst, snd);
			driveBoundaryToStartRotate = 
					driveDirection == RotateDirection.Counterclockwise ? fst + 0.3f * distance : snd - 0.3f * distance; 
		}	
	}
	
	/// <summary>
	/// Intersects the planet circle with the camera rectangle, converts each crossing point to its
	/// angle, sorts the angles, and picks the arc that holds the tank's angular Position. With
	/// fewer than two crossings it returns false and both outputs stay 0.
	/// </summary>
	private bool GetCameraAndPlanetIntersectionArc(out float min, out float max)
	{
		min = max = 0;
		
		Circle2D planetGeometry = Circle2D.FromCenterAndRadius(Map.Instance.Planet.transform.position.ToVector2(), Map.Instance.Planet.Radius);
		Rectangle2D cameraGeometry = Rectangle2D.FromOrtographicCamera(GameCamera.Instance.camera);
		
		Vector2[] intersection = Intersection2D.GetIntersectionPoints(planetGeometry, cameraGeometry); 
		if (intersection.Length >= 2)
		{
			float[] beta = new float[intersection.Length];
			for (int i  = 0; i < intersection.Length; i++)
				beta[i] = Complex.FromCartesian(intersection[i]).Argument;
			
			System.Array.Sort(beta);	
			GetArcWithPoint(beta, Map.Instance.CurrentTank.Position, out min, out max);
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Scans adjacent pairs of the sorted angles for one that brackets the point, writing the lower
	/// angle to max and the upper one to min. For example, bounds [-1, 0.5, 2] with point 1 give
	/// max 0.5 and min 2. If no pair brackets the point, for example 2.5, the wrap-around pair is
	/// used: max is the last angle and min the first.
	/// </summary>
	private void GetArcWithPoint(float[] bounds, float point, out float min, out float max)
	{
		for (int i = 0; i < bounds.Length - 1; i++)
		{
			if (bounds[i] <= point && point <= bounds[i + 1])
			{
				max = bounds[i];
				min = bounds[i + 1];
				return;
			}
		}
		
		max = bounds[bounds.Length - 1];
		min = bounds[0];
	}
	
//---------------------------------Two Finger Mode----------------------------
	private void StartTwoFingerMode(TouchInfo touch1, TouchInfo touch2)
	{
		if (!TwoFingerEnabled)
		{
			StartOneFingerMode(ShiftEnabled ? InputMode.Shift : InputMode.None, touch1);
			return;
		}
		
		TransformManager.Instance.Cancel(rotationTransformId);
		
		mode = InputMode.TwoFinger;
		firstPressId = touch1.Id;
		secondPressId = touch2.Id;
	}
//----------------------------Util----------------------------
	private InputMode RecogniseOnFingerMode(TouchInfo touch)
	{
		if (GameGui.Instance.CurrentMode == GameGui.Mode.Aiming)
			return InputMode.Target;
		else
			return Map.Instance.PlayerTank.Fuel > 0 ? InputMode.Drive : InputMode.None;
	}
	
	private bool DoesTouchRepresentsTarget(TouchInfo touch)
	{
		if (!TargetEnabled)
			return false;
		
		Complex targetPosition = Complex.FromCartesian(GameCamera.Instance.camera.ScreenToWorldPoint(new Vector3(touch.Position.x, touch.Position.y, 0)));
		Complex aimCenter = Complex.FromCartesian(Map.Instance.CurrentTank.GetAimCenter());  

		return (targetPosition - aimCenter).Absolute < Balance.CurrentBalance.TankControllColliderRadius;
	}
	
	private bool DoesTouchRepresentsDrive(TouchInfo touch)
	{		
		if (!DriveEnabled)
			return false;

		if (!IsTankVisible())
			return false;
		
		return IsTouchInDriveArea(touch);
	}

	private bool IsTankVisible()
	{
		Rectangle2D cameraGeometry = Rectangle2D.FromOrtographicCamera(GameCamera.Instance.camera);
		Circle2D tankGeometry = Circle2D.FromCenterAndRadius(Map.Instance.CurrentTank.GetAimCenter().ToVector2(), 2f);

		return Intersection2D.Intersects(cameraGeometry, tankGeometry) || cameraGeometry.ContainsPoint(tankGeometry.Center);
	}
	
	private bool IsTouchInDriveArea(TouchInfo touch)
	{
		Complex position = ScreenToWorld(touch.Position);
		Complex pMinusR = position - Complex.FromCartesian(Map.Instance.Planet.transform.position);
		
		float rOrt = pMinusR.Absolute - Map.Instance.Planet.Radius;
		float rOrtInScreenPixels = 0.5f * (rOrt * Screen.height) / GameCamera.Instance.camera.orthographicSize;
		
		return rOrtInScreenPixels > 0 && rOrtInScreenPixels < Balance.CurrentBalance.ThicknessOfDriveArea
				&& CircleHelper.GetDistance(pMinusR.Argument, Map.Instance.CurrentTank.Position) <= Balance.CurrentBalance.AngularSizeOfDriveArea; 	
	}
	
	private bool DoesTouchRepresentsRotation(TouchInfo touch)
	{
		if (!RotateEnabled)
			return false;
		
		Complex position = ScreenToWorld(touch.Position);
		Complex pMinusR = position - Complex.FromCartesian(Map.Instance.Planet.transform.position);
		
		float rOrt = Map.Instance.Planet.Radius - pMinusR.Absolute;
		float rOrtInScreenPixels = 0.5f * (rOrt * Screen.height) / GameCamera.Instance.camera.orthographicSize;
		
		return rOrtInScreenPixels > 0 && rOrtInScreenPixels < Balance.CurrentBalance.ThicknessOfRotateArea; 	
	}
	
	private RotateDirection GetDriveDirection(TouchInfo touch)
	{
		Complex position = ScreenToWorld(touch.Position);
		Complex pMinusR = position - Complex.FromCartesian(Map.Instance.Planet.transform.position);
		
		float positionAngle = pMinusR.Argument;
		float tankAngle = Map.Instance.CurrentTank.Position;
		
		float distance1 = CircleHelper.GetDistance(positionAngle, tankAngle, RotateDirection.Clockwise);
		float distance2 = CircleHelper.GetDistance(positionAngle, tankAngle, RotateDirection.Counterclockwise);
		
		return distance1 > distance2 ? RotateDirection.Counterclockwise : RotateDirection.Clockwise;
	}
	
//-----------------------------Mode process-----------------------------------
	private void UpdateForNoneMode(bool checkOnlyPressedLastFrame)
	{
		List<TouchInfo> pressedTouches = checkOnlyPressedLastFrame ? 
						TouchManager.Instance.GetTouches(InputLayer.Game, TouchManager.PressedLastFrame) :
						TouchManager.Instance.GetTouches(InputLayer.Game, TouchManager.CurrentlyPressed);
	
		if (pressedTouches.Count == 1)
			StartOneFingerMode(RecogniseOnFingerMode(pressedTouches[0]), pressedTouches[0]);
		else if (pressedTouches.Count >= 2 && TwoFingerEnabled)
			StartTwoFingerMode(pressedTouches[0], pressedTouches[1]);
	}
	
	/// <summary>
	/// The checks run in order. A new press while the first finger is held starts two-finger mode.
	/// If the first finger is released, two new presses start two-finger mode, one new press is
	/// classified again, and none means None. Otherwise the action runs when the finger moved this
	/// frame, or always when the flag is set, because &amp;&amp; binds tighter than ||.
	/// </summary>
	private void UpdateOneFingerMode(ActionDelegate<TouchInfo> action, ActionDelegate onFinish, bool runActionWhenFingerDoesntChange)
	{
		TouchInfo firstPressTouch = TouchManager.Instance.GetTouch(InputLayer.Game, firstPressId);
		bool isFirstTouchReleased = firstPressTouch == null || firstPressTouch.Phase == TouchPhase.Ended;

		List<TouchInfo> touches = TouchManager.Instance.GetTouches(InputLayer.Game, TouchManager.PressedLastFrame);
	
		//проверка есть ли свежие нажатия
		InputMode oldMode 	= mode;

		if (!isFirstTouchReleased && touches.Count >= 1)
		{
			shouldDrawTargetLine = false;
			StartTwoFingerMode(firstPressTouch, touches[0]);
		}
		else if (isFirstTouchReleased && touches.Count >= 2)
		{
			shouldDrawTargetLine = false;
			StartTwoFingerMode(touches[0], touches[1]);
		}
		else if (isFirstTouchReleased && touches.Count == 1)
		{
			StartOneFingerMode(RecogniseOnFingerMode(touches[0]), touches[0]);
		}
		else if (isFirstTouchReleased)
		{
			StartNoneMode();
		}
		else if (firstPressTouch.HasChangedLastFrame && firstPressTouch.Phase == TouchPhase.Moved || runActionWhenFingerDoesntChange)
		{
			if (action != null)
				action(firstPressTouch);
		}
		
		// onFinish runs after the new mode has already started, and only if the mode differs. A
		// Drive-to-Drive restart therefore does not call FinishDriveMode.
		if (oldMode != mode && onFinish != null)
			onFinish();
	}
	
	/// <summary>
	/// While both fingers are held, the action runs only if either one changed this frame. If both
	/// are released, any fingers still held are scanned again. If one is released, the other is
	/// paired with another held finger, or the mode drops to None and the remaining finger is
	/// ignored until a fresh press.
	/// </summary>
	private void UpdateTwoFinderMode(ActionDelegate<TouchInfo, TouchInfo> action)
	{
		TouchInfo firstPressTouch = TouchManager.Instance.GetTouch(InputLayer.Game, firstPressId);
		TouchInfo secondPressTouch = TouchManager.Instance.GetTouch(InputLayer.Game, secondPressId);
		
		bool isFirstTouchReleased = firstPressTouch == null || firstPressTouch.Phase == TouchPhase.Ended;
		bool isSecondTouchReleased = secondPressTouch == null || secondPressTouch.Phase == TouchPhase.Ended;
		
		if (!isFirstTouchReleased && !isSecondTouchReleased)
		{
			if (firstPressTouch.HasChangedLastFrame || secondPressTouch.HasChangedLastFrame)
			{
			   if (action != null)
				  action(firstPressTouch, secondPressTouch);
			}
				
			return;
		}
		
		if (isFirstTouchReleased && isSecondTouchReleased)
		{
			StartNoneMode();
			UpdateForNoneMode(false);
			return;
		}
		else
		{
			ChangeModeUsingSpecifiedTouch(isFirstTouchReleased ? secondPressTouch : firstPressTouch);
			return;	
		}
	}
	
	/// <summary>
	/// Finds any other finger currently pressed on the game layer to pair with the one that is
	/// still held.
	/// </summary>
	private void ChangeModeUsingSpecifiedTouch(TouchInfo touch)
	{
		TouchInfo pressedTouch = TouchManager.Instance.GetFirstTouch(InputLayer.Game,	
				t => TouchManager.CurrentlyPressed(t) && t.Id != touch.Id);
		
		if (pressedTouch == null)
			StartNoneMode();
		else 
			StartTwoFingerMode(touch, pressedTouch);
	}
	
//--------------------------------Shift-----------------------------------
	private void UpdateShift(TouchInfo touch)
	{
		Complex lastFrameWorldPosition = ScreenToWorld(touch.Position - touch.DeltaFromLastFrame);
		Complex currentFrameWorldPosition = ScreenToWorld(touch.Position);
		
		Complex shift = currentFrameWorldPosition - lastFrameWorldPosition;
		
		GameCamera.Instance.Position -= shift;
		
		ConstraintCameraPosition();
	}
	
	/// <summary>
	/// For each rectangle axis, two corners are projected onto it relative to the planet centre
	/// divided by aspect. If a projected distance exceeds its limit, the camera moves back along
	/// that axis by the excess. For example, with a limit of 10 and d11 of 12, the camera shifts 2
	/// units along axis[1]. The horizontal limit is MaxCameraSize and the vertical limit is aspect
	/// times MaxCameraSize.
	/// </summary>
	private void ConstraintCameraPosition()
	{
		Vector3 correctedPlanet1Center = Map.Instance.Planet.transform.position / GameCamera.Instance.camera.aspect;
		
		float limitedHorizontalSize = Balance.CurrentBalance.MaxCameraSize;
		float limitedVerticalSize = GameCamera.Instance.camera.aspect * Balance.CurrentBalance.MaxCameraSize;
		
		Rectangle2D cameraGeometry = Rectangle2D.FromOrtographicCamera(GameCamera.Instance.camera);
		Vector3[] corners = cameraGeometry.ToCorners().ToVector3();
		Vector3[] axis = cameraGeometry.ToDirVectors().ToVector3();
		
		float d11 = Mathf.Abs(Vector3.Dot(corners[0] - correctedPlanet1Center, axis[1]));
		if (d11 > limitedHorizontalSize)
		{
			Vector2 d11Vector = (d11 - limitedHorizontalSize) * axis[1];
			GameCamera.Instance.Position += Complex.FromCartesian(d11Vector);
		}
			
		float d31 = Mathf.Abs(Vector3.Dot(corners[2] - correctedPlanet1Center, axis[1]));
		if (d31 > limitedHorizontalSize)
		{
			Vector2 d31Vector = (d31 - limitedHorizontalSize) * axis[1];
			GameCamera.Instance.Position -= Complex.FromCartesian(d31Vector);
		}
		
		float d12 = Mathf.Abs(Vector3.Dot(corners[0] - correctedPlanet1Center, axis[0]));
		if (d12 > limitedVerticalSize)
		{
			Vector2 d12Vector = (d12 - limitedVerticalSize) * axis[0];
			GameCamera.Instance.Position += Complex.FromCartesian(d12Vector);
		}
			
		float d32 = Mathf.Abs(Vector3.Dot(corners[1] - correctedPlanet1Center, axis[0]));
		if (d32 > limitedVerticalSize)
		{
			Vector2 d32Vector = (d32 - limitedVerticalSize) * axis[0];
			GameCamera.Instance.Position -= Complex.FromCartesian(d32Vector);
		}
	}
	
//---------------------------------Drive--------------------------------------
	private void UpdateDrive(TouchInfo touch)
	{		
		if (Map.Instance.CurrentTank.Fuel > 0) {
			UpdatePlanetRotationOnDrive();
			UpdateCameraSizeOnDrive();
		}
		
		if (touch.HasChangedLastFrame)
		{
			RotateDirection dir = RotateDirection.Clockwise;
			if (Joystick.Instance.GetRotateDirection(ref dir, touch.Position.ToVector3()))
			{
				if (!isDriving || dir != driveDirection)
				{
					isDriving = true;
					TryDrive(dir);
				}
			}
			else
			{
				if (isDriving)
				{
					isDriving = false;
					isCurrentlyDriveRotationEnabled = false;
					Scheduler.Instance.CancelTask(driveStartSchedulerId);
					Map.Instance.PlayerTank.StopMoving();
				}
			}

			if (isDriving)
				Joystick.Instance.UpdateDrive(touch.Position);
		}
	}
	
	/// <summary>
	/// If the tank refuses to move, the mode drops to None, and UpdateOneFingerMode then calls
	/// FinishDriveMode because the mode changed. Counterclockwise maps to the RunRight animation
	/// and clockwise to RunLeft.
	/// </summary>
	private void TryDrive(RotateDirection dir) 
	{
		driveDirection = dir;
		driveAngleSign = driveDirection == RotateDirection.Counterclockwise ? -1f : 1f;
		
		if (!Map.Instance.CurrentTank.CanStartMoving(driveDirection))
		{
			StartNoneMode();
			return;
		}
		
		isCurrentlyDriveRotationEnabled = false;
		Map.Instance.CurrentTank.ChangeAnimationImmediately(
			driveDirection == RotateDirection.Counterclockwise 
				? TankAnimationType.RunRight 
				: TankAnimationType.RunLeft);
		
		// Any earlier pending start is cancelled first, so quick reversals within the delay start
		// only one task. The task reads driveDirection when it fires, so it uses the latest
		// direction.
		Scheduler.Instance.CancelTask(driveStartSchedulerId);
		driveStartSchedulerId = Scheduler.Instance.AddTask(Balance.CurrentBalance.DelayBeforeTankDrive, () => 
		{
			isCurrentlyDriveRotationEnabled = false;
			// Converts linear tank speed into angular speed on the planet's radius before starting
			// the tank. The camera boundary is only set once the tank actually moves.
			float tankAngleVelocity = CircleHelper.ToAngularUnit(Balance.CurrentBalance.TankVelocity, Map.Instance.Planet.Radius);
			if (Map.Instance.CurrentTank.StartMoving(tankAngleVelocity, driveDirection))
				InitCameraMoveOnDrive();
			else 
				StartNoneMode();
		});
		
		GameGui.Instance.NotifyTankStartDriving();
	}
	
	/// <summary>
	/// Works in two phases. First it waits until the shortest way from the tank to the start
	/// boundary runs in the drive direction, then enables following. While following, it sets a
	/// mirrored boundary 30 percent from the other end of the arc and uses the driving speed factor
	/// when that boundary lies in the drive direction. Each frame the planet turns by sign times
	/// angular speed times deltaTime. If the planet edge leaves the screen, following stops.
	/// </summary>
	private void UpdatePlanetRotationOnDrive()
	{
		if (!doesBoundaryToRotateExist)
			return;
		
		float fst, snd;
		if (!GetCameraAndPlanetIntersectionArc(out fst, out snd))
		{
			doesBoundaryToRotateExist = false;
			isCurrentlyDriveRotationEnabled = false;
			return;
		}
		
		if (isCurrentlyDriveRotationEnabled)
		{			
			float bound = CircleHelper.GetDistance(fst, snd);
			float boundaryToMaxCameraMove = driveDirection == RotateDirection.Counterclockwise ? snd - 0.3f * bound : fst + 0.3f * bound;
			
			RotateDirection nearlyDirection;
			CircleHelper.GetDistance(Map.Instance.CurrentTank.Position, boundaryToMaxCameraMove, out nearlyDirection);
			
			float cameraVelocityFactor = driveDirection == nearlyDirection ? Balance.CurrentBalance.CameraVelocityFactorWhenDriving : 1f;
			float cameraAngleVelocity = CircleHelper.ToAngularUnit(cameraVelocityFactor * Balance.CurrentBalance.TankVelocity, Map.Instance.Planet.Radius);
			GameCamera.Instance.RotatePlanet(driveAngleSign * cameraAngleVelocity * Time.deltaTime);
		}
		else
		{
			if (isDriving)
			{
				RotateDirection cameraNearlyDirection;
				CircleHelper.GetDistance(Map.Instance.CurrentTank.Position, driveBoundaryToStartRotate, out cameraNearlyDirection);
				if (driveDirection == cameraNearlyDirection)
					isCurrentlyDriveRotationEnabled = true;
			}
		}
	}
	
	private bool ShouldPlanetBeRotatetInDriveMode()
	{
		float rest = 2.5f;

		Bounds cameraWorldBounds = new Bounds(GameCamera.Instance.transform.position, GameCamera.Instance.camera.GetSize());
		Vector3 tankToPlanetDir = new Vector3(Mathf.Sin(Map.Instance.CurrentTank.Position), -Mathf.Cos(Map.Instance.CurrentTank.Position), 0);
		if (driveDirection == RotateDirection.Counterclockwise)
			tankToPlanetDir *= -1f;
			
		if (Vector3.Dot(Vector3.left, tankToPlanetDir) < 0)
			if (Map.Instance.CurrentTank.transform.position.x + rest >= cameraWorldBounds.max.x)
				return true;
			
		if (Vector3.Dot(Vector3.right, tankToPlanetDir) < 0)
			if (Map.Instance.CurrentTank.transform.position.x - rest <= cameraWorldBounds.min.x)
				return true;
			
		if (Vector3.Dot(Vector3.down, tankToPlanetDir) < 0)
			if (Map.Instance.CurrentTank.transform.position.y + rest >= cameraWorldBounds.max.y)
				return true;
			
		if (Vector3.Dot(Vector3.up, tankToPlanetDir) < 0)
			if (Map.Instance.CurrentTank.transform.position.y - rest <= cameraWorldBounds.min.y)
				return true;
		
		return false;
	}
	
	/// <summary>
	/// Grows the scale at a per-second rate, then clamps the position again, since a larger view
	/// can exceed the limits.
	/// </summary>
	private void UpdateCameraSizeOnDrive()
	{
		GameCamera.Instance.Scale += Balance.CurrentBalance.CameraSizeChangeVelocityWhenDriving * Time.deltaTime;
			
		ConstraintCameraPosition();
	}
	
//--------------------------------Target-----------------------------
	private void UpdateTarget(TouchInfo touch)
	{
		if (Mine.activatedMines != Mine.explodedMines)
		{
			StartNoneMode();
			return;
		}
		
		var position = GameCamera.Instance.camera.ScreenToWorldPoint(new Vector3(touch.Position.x, touch.Position.y, 0));
		position.z = 0;

		if (Vector3.Distance(lastPos, position) < 0.06f)
		{
			return;
		}
		lastPos = position;
		
		Vector3 dir = position - GetWorldAimCenter();
		Vector3 tankUp = -(Map.Instance.CurrentTank.transform.up);
		Vector3 tankRight = Map.Instance.CurrentTank.transform.right;
		Vector3 aimCenter = GetWorldAimCenter();

		// The arccosine of the negated dot product with the tank's right axis gives 0 to pi. The
		// sign then comes from which side of the tank's down axis the finger is on.
		float rawAngle = Mathf.Acos(-Vector3.Dot(tankRight.normalized, (position - aimCenter).normalized));
		if (Vector3.Dot(position - aimCenter, tankUp) < 0)
			rawAngle *= -1;
	
		// The unclamped angle is passed to the joystick display, while the clamped copy is stored
		// for the shot.
		float angle = Mathf.Rad2Deg*CircleHelper.ConverAngle(rawAngle, -Mathf.PI/2);
		lastTargetAngle = MathHelper.Bound(Mathf.Rad2Deg*CircleHelper.ConverAngle(rawAngle, -Mathf.PI/2), Balance.CurrentBalance.MinTargetAngle, Balance.CurrentBalance.MaxTargetAngle);
		
		float distance = dir.magnitude;
		LinearInterpolation powerFromDistanceInterpolation = 
					new LinearInterpolation(Balance.CurrentBalance.TargetInnerCircleRadius, 0, Balance.CurrentBalance.TargetOuterCircleRadius, Balance.CurrentBalance.MaxShotPower);
		
		// Power is the joystick percentage scaled to MaxShotPower. For example, 0.5 with a maximum
		// of 100 gives 50, and the line is drawn because 0.5 exceeds 0.25.
		float powerPercent = Joystick.Instance.GetPowerPercent(touch.Position);
		lastTargetPower = Balance.CurrentBalance.MaxShotPower * powerPercent;
		
		shouldDrawTargetLine = powerPercent > 0.25f;
		
		Joystick.Instance.UpdateAim(angle, powerPercent);
	}

	private Vector3 GetWorldAimCenter()
	{
		return Joystick.Instance.GetCenterInWorldCoordinates();
	}

	/// <summary>
	/// Zooms out while the aiming finger is within TargetAreaSizeWithResizeCamera pixels of any
	/// screen edge, or while the tank reports the aim line is not fully visible. With a width of
	/// 1080 and an area of 100, x below 100 or above 980 triggers it.
	/// </summary>
	private void UpdateSizeAtTarget()
	{
		if (ShouldCameraBeResizedAtTarget())
			GameCamera.Instance.Scale += Balance.CurrentBalance.CameraSizeChangeVelocityOnTarget * Time.deltaTime;
	}
	
	private bool ShouldCameraBeResizedAtTarget()
	{
		TouchInfo touch = TouchManager.Instance.GetTouch(InputLayer.Game, firstPressId);
		if (touch == null)
			return false;
		Complex tp = ScreenToWorld(touch.Position);
		
		if (touch.Position.x < Balance.CurrentBalance.TargetAreaSizeWithResizeCamera 
			|| touch.Position.x > Screen.width - Balance.CurrentBalance.TargetAreaSizeWithResizeCamera
			|| touch.Position.y < Balance.CurrentBalance.TargetAreaSizeWithResizeCamera
			|| touch.Position.y > Screen.height - Balance.CurrentBalance.TargetAreaSizeWithResizeCamera)
			return true;
		
		return !Map.Instance.CurrentTank.DoesGameCameraSeeEntireLine();
	}
	
	/// <summary>
	/// Outside the allowed tutorial states this returns before touching the aim. Otherwise the aim
	/// starts on first use and is updated every frame while the power threshold holds, and it is
	/// stopped when the threshold no longer holds or the mode is no longer Target.
	/// </summary>
	private void RedrawTargetLine()
	{
		if (TutorialMode.IsTutorial)
		{
			if (TutorialMode.State != TutorialState.SHOT_BASE_1
			    && TutorialMode.State != TutorialState.SHOT_BASE_2
			    && TutorialMode.State != TutorialState.SHOT_DISINTEGRATOR
			    && TutorialMode.State != TutorialState.SHOT_SEED)
			{
				return;
			}
		}
		
		if (mode == InputMode.Target && shouldDrawTargetLine)
		{
			
			if (!Map.Instance.CurrentTank.IsAimActive())
				Map.Instance.CurrentTank.StartAim();
			
			Map.Instance.CurrentTank.UpdateAim(lastTargetPower, lastTargetAngle);
			
		}
		else if (Map.Instance.CurrentTank.IsAimActive())
			Map.Instance.CurrentTank.StopAim();
	}
	
//-----------------------------Rotate--------------------------------
	private void UpdateRotate(TouchInfo touch)
	{
		float distance = CalculateRotateAngle(touch);
		if (planetRotationTransform != null && distance * planetRotationTransform.CurrentDirection < 0)
		{
			planetRotationTransform = null;
			TransformManager.Instance.Cancel(rotationTransformId);
		}
		
		GameCamera.Instance.RotatePlanet(distance);
		lastRotationAngles.AddSample(distance);
		lastRotationTimes.AddSample(touch.TimeFromLastFrame);
	}
	
//----------------------------TwoFinger---------------------------------
	private void UpdateTwoFinger(TouchInfo touch1, TouchInfo touch2)
	{
		float oldScale 	= GameCamera.Instance.Scale;
		
		Complex worldLastMiddle = ScreenToWorld(touch1.Position - touch1.DeltaFromLastFrame);
		Complex worldLastSecond = ScreenToWorld(touch2.Position - touch2.DeltaFromLastFrame);
		Complex worldCurrentMiddle = ScreenToWorld(touch1.Position);
		Complex worldCurrentSecond = ScreenToWorld(touch2.Position);

		Complex centerFromLastFrame = 0.5f * (worldLastMiddle + worldLastSecond);
		Complex centerDirFromLastFrame = worldLastSecond - worldLastMiddle;
		Complex centerDirFromThisFrame = worldCurrentSecond - worldCurrentMiddle;
		float angle = centerDirFromLastFrame.Argument - centerDirFromThisFrame.Argument;

		if (centerDirFromThisFrame.Absolute < 0.01f)
			return;
		
		GameCamera.Instance.Scale *= centerDirFromLastFrame.Absolute / centerDirFromThisFrame.Absolute;
		
		LinearInterpolation scaleInterpolation = new LinearInterpolation(Balance.CurrentBalance.MinCameraSize, 0, Balance.CurrentBalance.MaxCameraSize, 1);
		float t = scaleInterpolation.GetValue(GameCamera.Instance.Scale);
		Vector3 newCenter = Vector3.Lerp(Map.Instance.CurrentTank.transform.position, Map.Instance.Planet.transform.position, t);
 		GameCamera.Instance.Position = Complex.FromCartesian(newCenter);
	}
	
//--------------------------Device specific-------------------------
	private float CalculateRotateAngle(TouchInfo touch)
	{
		if (!touch.HasChangedLastFrame)
		{
			return 0;
		}
		
		Complex position = ScreenToWorld(touch.Position - touch.DeltaFromLastFrame);
		Complex newPosition = ScreenToWorld(touch.Position);
		
		Complex pMinusR = position - Complex.FromCartesian(Map.Instance.Planet.transform.position);
		Complex newPMinusR = newPosition - Complex.FromCartesian(Map.Instance.Planet.transform.position);
		
		RotateDirection dir;
		float distance = CircleHelper.GetDistance(newPMinusR.Argument, pMinusR.Argument, out dir);
		
		if (dir == RotateDirection.Clockwise)
			distance *= -1;
		
		return distance;
	}
	
	/// <summary>
	/// Reads the running inertia's velocity before any early return. Inertia is added only when no
	/// finger remains and the first touch is still known. With a summed angle of 0.2 over 0.05
	/// seconds, the velocity is 4; with a factor of 1, no old velocity and a maximum of 3, it
	/// starts at 3 with the sign of the drag. Sums of 0.07 or less give no inertia.
	/// </summary>
	private void FinishRotateMode()
	{
		float oldTransformVelocity = 0;
		if (planetRotationTransform != null)
			oldTransformVelocity = planetRotationTransform.CurrentVelocity;

		if (TouchManager.Instance.GetTouches(InputLayer.Game, TouchManager.CurrentlyPressed).Count > 0)
			return;
		
		TouchInfo touch = TouchManager.Instance.GetTouch(InputLayer.Game, firstPressId);
		if (touch == null)
			return;
		
		float distance = lastRotationAngles.MakeStats((x) => Sum(x));
		float time = lastRotationTimes.MakeStats((x) => Sum(x));

		if (Mathf.Abs(distance) > 0.07f)
		{
			float sign = Mathf.Sign(distance);
			float velocity = Mathf.Abs(distance / time);
			float initVelocity = sign * Mathf.Min(Balance.CurrentBalance.RotateInertiaInitVelocityFactor*velocity + oldTransformVelocity,
			                                        Balance.CurrentBalance.RotateInertiaMaxInitVelocity);
			
			planetRotationTransform = new PlanetRotationTransform(initVelocity);
			rotationTransformId = TransformManager.Instance.AddTransform(gameObject,
				(int id, GameObject obj, ITransform transform, TransformEventType t) =>
				{
					// Clears the field when the transform list finishes, so UpdateRotate stops
					// comparing against an ended rotation.
					if (t == TransformEventType.OnListFinished)
						planetRotationTransform = null;
				}, planetRotationTransform);
		}
	}

	private float Sum(float[] values) 
	{
		float sum = 0;
		foreach (float f in values)
			sum += f;

		return sum;		
	} 	

	/// <summary>
	/// The static flag makes repeated calls no-ops until the player-change move has been sent.
	/// </summary>
	public void FinishMoveBeforeMineExplode()
	{
		if (minesCheckFlag) return;
		minesCheckFlag = true;
		FinishDriveMode();
		CheckMines();
	}
	
	/// <summary>
	/// Outside the tutorial a drive-mode move is inserted first. The GUI is then hidden and mine
	/// polling begins.
	/// </summary>
	private void CheckMines()
	{
		if (!TutorialMode.IsTutorial)
		{
			GameManager.InsertDriveModeIfNeeded();
		}
		
		HideGui();
		CheckMinesIteration();
	}
	
	/// <summary>
	/// Re-schedules itself with a delay of 1 until the exploded and activated counts match. Then it
	/// inserts a wait of the per-mine delay times the count, so 3 mines at 0.5 give 1.5, except
	/// when a single mine hit the tank. The flag decides whether the player-change path or the
	/// stored callback runs.
	/// </summary>
	private void CheckMinesIteration()
	{
		if (Mine.activatedMines == Mine.explodedMines)
		{
			if (Mine.activatedMines > 0)
			{
				if (Mine.activatedMines != 1 || !Mine.isTankHittedAfterShot)
				{
					GameManager.InsertWaitMove(Balance.CurrentBalance.MineShotExplosionDelayTime * Mine.activatedMines);
				}
			}
			if (minesCheckFlag)
			{
				GeneratePlayerChangeMove();
				minesCheckFlag = false;
			}
			else
			{
				if (checkMinesOnFinish != null)
					checkMinesOnFinish();
			}
		}
		else
		{
			Scheduler.Instance.AddTask(1, CheckMinesIteration);
		}
	}
	
	
	private void HideGui()
	{
		GameGui.Instance.Windows.SetModeWindowVisible(false);
		GameGui.Instance.Weapons2.Hide(() => {
			GameGui.Instance.Weapons2.HideInfo();
			GameGui.Instance.Weapons2.Refresh();
		});
		GameGui.Instance.Refuel.SetVisible(false);
	}
	
	/// <summary>
	/// Runs after the mode has already changed. The joystick hide receives whether the shot was
	/// cancelled, and refuel is offered only on a cancelled aim with no fuel. A shot is queued only
	/// when no finger is still down, the first touch is still known, and power passed the
	/// threshold.
	/// </summary>
	private void FinishTargetMode()
	{
		Debug.Log("UserInput::FinishTargetMode()");
		
		Map.Instance.CurrentTank.StopAim();
		
		Map.Instance.Environment.Sun.ChangeState(SunState.FollowTank);

		Joystick.Instance.Hide(!shouldDrawTargetLine);

		if (!shouldDrawTargetLine && Map.Instance.CurrentTank.Fuel <= 0)
		{
			GameGui.Instance.Refuel.SetVisible(true);
		}
	
		GameGui.Instance.NotifyStopTargeting();
		
		if (TouchManager.Instance.GetTouches(InputLayer.Game, TouchManager.CurrentlyPressed).Count > 0)
			return;
	
		TouchInfo firstPressTouch = TouchManager.Instance.GetTouch(InputLayer.Game, firstPressId);
	
		if (firstPressTouch == null)
			return;
		
		if (shouldDrawTargetLine && OnMoveGenerated != null)
		{
			// The shot and player change wait in the callback until CheckMinesIteration sees every
			// mine settled.
			checkMinesOnFinish = () => { GenerateShotMove(); GeneratePlayerChangeMove(); };
			CheckMines();
		}
	}
	
	/// <summary>
	/// Always stops the tank, cancels a pending start and turns off camera follow. Outside the
	/// tutorial it recentres the camera between the tank and the planet by zoom, for example the
	/// midpoint at half zoom, rotated to the tank angle minus pi/2.
	/// </summary>
	private void FinishDriveMode()
	{
		Joystick.Instance.Hide(true);
		GameGui.Instance.NotifyTrankStopDriving();
		Scheduler.Instance.CancelTask(driveStartSchedulerId);
		
		Map.Instance.CurrentTank.StopMoving();
		Map.Instance.CurrentTank.ChangeAnimationImmediately(TankAnimationType.Idle);
		
		doesBoundaryToRotateExist = false;
		
		if (TutorialMode.IsTutorial)
			return;
		
		LinearInterpolation scaleInterpolation = new LinearInterpolation(Balance.CurrentBalance.MinCameraSize, 0, Balance.CurrentBalance.MaxCameraSize, 1);
		float t = scaleInterpolation.GetValue(GameCamera.Instance.Scale);
		Vector3 newCenter = Vector3.Lerp(Map.Instance.CurrentTank.transform.position, Map.Instance.Planet.transform.position, t);
		GameCamera.Instance.SetCamera(Complex.FromCartesian(newCenter), Map.Instance.CurrentTank.Position - 0.5f*Mathf.PI, GameCamera.Instance.Scale, null);
	}
	
	/// <summary>
	/// Uses the angle and power left by the last UpdateTarget. In the tutorial, shooting states
	/// also forward the shot to the tutorial menu.
	/// </summary>
	private void GenerateShotMove()
	{
		Shot move = new Shot();
		move.MoveId = Map.Instance.CurrentTank.GetBulletType();
		move.Angle = lastTargetAngle;
		move.Power = lastTargetPower;
		
		if (OnMoveGenerated != null)
			OnMoveGenerated(move);
		
		if (TutorialMode.IsTutorial) 
		{
			if (TutorialMode.State != TutorialState.MOVE_RIGHT && TutorialMode.State != TutorialState.MOVE_LEFT) {
				var tutorialMenu = MainMenuManager.Instance.Menus["TutorialMenu"].EventCallback as TutorialMenu;
				tutorialMenu.MakeShot (move);
			}
		}
	}
	
	/// <summary>
	/// ChangeToPlayer is true when the enemy tank just acted. The mine counters are reset before
	/// the move is sent, so the next turn starts from zero.
	/// </summary>
	private void GeneratePlayerChangeMove()
	{
		ChangePlayer move = new ChangePlayer();
		move.ChangeToPlayer = Map.Instance.CurrentTank == Map.Instance.EnemyTank;
		Mine.ResetCounters();
		if (OnMoveGenerated != null)
			OnMoveGenerated(move);
	}
	
	/// <summary>
	/// Projects a pixel position through the game camera at depth 0 and returns the world x and y
	/// as a Complex, which this class uses as a 2D vector.
	/// </summary>
	private Complex ScreenToWorld(Vector2 position)
	{
		Vector3 screenPoint = new Vector3(position.x, position.y, 0);
		return Complex.FromCartesian(GameCamera.Instance.camera.ScreenToWorldPoint(screenPoint));
	}

// ------------------ TWO CLICK
	private void UpdateTwoClick()
	{
		if (waitForTwoClick)
		{
			twoClickTime += Time.deltaTime;
			
			if (mode == InputMode.None)
			{
				List<TouchInfo> pressedTouches = TouchManager.Instance.GetTouches(InputLayer.Game, TouchManager.PressedLastFrame);
				if (pressedTouches.Count == 1)
				{
					twoClickTouchCount++;
				}
			}
			else
			{
				TouchInfo pressedLastFrame = TouchManager.Instance.GetFirstTouch(InputLayer.Game, TouchManager.PressedLastFrame);
				TouchInfo movedLastFrame = TouchManager.Instance.GetFirstTouch(InputLayer.Game, TouchManager.MovedLastFrame);
				TouchInfo releasedAfterMoveLastFrame = TouchManager.Instance.GetFirstTouch(InputLayer.Game, TouchManager.ReleasedLastFrame);
				
				if (movedLastFrame != null)
				{
					twoClickDistance += movedLastFrame.DeltaFromLastFrame.magnitude;
				}
				if (pressedLastFrame != null)
				{
					waitForTwoClick = false;
				}
				else if (releasedAfterMoveLastFrame != null)
				{
					if(twoClickTouchCount == 1) {
						waitForTwoClick = false;
						OnTwoClick();
					}
				}
			}
			
			if (twoClickTime > Balance.CurrentBalance.MaxTwoClickTime || twoClickDistance > Balance.CurrentBalance.MaxTwoClickScreenDistance)
			{
				waitForTwoClick = false;
			}
		}
		else
		{
			if (mode == InputMode.None)
			{
				List<TouchInfo> pressedTouches = TouchManager.Instance.GetTouches(InputLayer.Game, TouchManager.PressedLastFrame);
				if (pressedTouches.Count == 1)
				{
					TouchInfo pressedLastFrame = pressedTouches[0];
					waitForTwoClick = true;
					twoClickTime = 0;
					twoClickDistance = 0;
					twoClickTouchCount = 0;
				}
			}
		}
	}
	
	private void OnTwoClick()
	{
		if (mode == InputMode.Drive) 
		{
			FinishDriveMode();
		}
		
		if (Mathf.Abs(Balance.CurrentBalance.MaxCameraSize - GameCamera.Instance.Scale) < Mathf.Abs(Balance.CurrentBalance.MinCameraSize - GameCamera.Instance.Scale))
		{
			TouchInfo releasedAfterMoveLastFrame = TouchManager.Instance.GetFirstTouch(InputLayer.Game, TouchManager.ReleasedLastFrame);
			Complex worldPosition = ScreenToWorld(releasedAfterMoveLastFrame.Position);
			
			Complex pMinusR = worldPosition - Complex.FromCartesian(Map.Instance.transform.position);
			
            float safeRadius = Balance.CurrentBalance.Planet1Radius + Balance.CurrentBalance.TowerHeight;
			if (pMinusR.Absolute < safeRadius) {
				IsEnabled = false;
				GameCamera.Instance.SetCamera(
					worldPosition,
					GameCamera.Instance.Rotation,
					Balance.CurrentBalance.MinCameraSize,
					25, 25, 25,
					() => { IsEnabled = true; }
				);
			}
		}
		else
		{
			IsEnabled = false;
			GameCamera.Instance.SetCamera(
				Complex.Zero,
				GameCamera.Instance.Rotation,
				Balance.CurrentBalance.MaxCameraSize,
				25, 25, 25,
				() => { IsEnabled = true; }
			);
		}
	}
}
