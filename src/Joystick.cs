using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Singleton on-screen joystick that grows into view where a touch lands and shrinks away on
/// release. It turns touch positions into a power fraction, a rotate direction and the positions of
/// the aim and center-circle sprites. Initialize must run before Show or Hide, because both divide
/// by the width it records.
/// </summary>
public class Joystick : MonoBehaviour
{
	public const float AnimationTime = 0.2f;
	public const float JoystickSize = 0.35f;

	public static Joystick Instance { get; private set; }

	public void Awake()
	{
		// The most recently awakened Joystick becomes the shared instance.
		Instance = this;
	}

	public void Initialize()
	{
		PositionHelper.AdjustSizePerserveAspect(gameObject, MainMenuManager.Instance.MenuCamera, Axis.X, JoystickSize, Axis.X, Axis.Y);
		// This must come before the scale is zeroed below, or visibleSize would be zero and the
		// animation-time ratios in Show and Hide would divide by zero.
		visibleSize = transform.localScale;
		isVisible = false;
		// sizeOnScreen is in pixels, while radius is in world units and is the farthest the center
		// circle or aim may sit from the joystick's position.
		sizeOnScreen = 0.315f * Screen.width;
		radius = 0.4f * PositionHelper.GetSize(gameObject).x;
		transform.localScale = Vector3.zero;
		GetComponent<tk2dSprite>().color = new Color(1, 1, 1, 0);
		Aim.color = new Color(1, 1, 1, 0);
	}

	public bool CheckVisible()
	{
		return isVisible;
	}

	public void Show(Vector3 screenPosition)
	{
		Show(screenPosition, true);
	}

	/// <summary>
	/// When fromUserInput is false, screenPosition is treated as a world position and used
	/// unconverted, and centerOnScreen receives the argument as passed.
	/// </summary>
	public void Show(Vector3 screenPosition, bool fromUserInput)
	{
		Aim.transform.position = transform.position;
		CenterCircle.transform.position = transform.position;

		if(GameGui.Instance.CurrentMode == GameGui.Mode.Moving && fromUserInput)
			GameGui.Instance.Finger.HideTapToArmFinger();

		// Any running grow or shrink animation is stopped first, so the new animations start from
		// the current scale instead of fighting the old ones.
		CancelTransform();
		Vector3 pos = MainMenuManager.Instance.MenuCamera.ScreenToWorldPoint(screenPosition);
		Vector3 screenPos = pos;
		if (!fromUserInput)
			screenPos = screenPosition;
		screenPos.z = transform.position.z;
		transform.position = screenPos;
		centerOnScreen = screenPosition;

		if(fromUserInput)
			GameGui.Instance.Weapons2.Hide();

		InitGraphic();

		if (TutorialMode.IsTutorial
			   && TutorialMode.State < TutorialState.GET_STAR_LASER_UPGRADE_1
			   && fromUserInput)
		{
			(MainMenuManager.Instance.Menus["TutorialMenu"].EventCallback as TutorialMenu).Finger.SetEnabled(false);
			if (TutorialMode.State == TutorialState.MOVE_LEFT || TutorialMode.State == TutorialState.MOVE_RIGHT)
				(MainMenuManager.Instance.Menus["TutorialMenu"].EventCallback as TutorialMenu).Finger.StopDriveAnimation();

			if (TutorialMode.State == TutorialState.SHOT_BASE_1
				|| TutorialMode.State == TutorialState.SHOT_BASE_2
				|| TutorialMode.State == TutorialState.SHOT_DISINTEGRATOR
				|| TutorialMode.State == TutorialState.SHOT_SEED)
				(MainMenuManager.Instance.Menus["TutorialMenu"].EventCallback as TutorialMenu).Finger.StopAimAnimation();
		}

		// isVisible turns true only when the grow animation finishes, so a Show during a grow
		// restarts it, while a Show on a fully shown joystick just moves it.
		if (isVisible) // This is for not allowing animations to overlap
		{
			return;
		}

		CenterCircle.transform.localPosition = Vector3.zero;
		// The grow time scales with the remaining distance; at half of visibleSize.x the ratio is
		// 0.5, giving 0.5 * 0.2 = 0.1 seconds, and from zero scale it takes the full 0.2.
		float currentScaleRatio = (visibleSize.x - transform.localScale.x) / visibleSize.x;
		float animationTime = currentScaleRatio * AnimationTime;
		ST.LinearSizeTransform size = new ST.LinearSizeTransform(visibleSize, animationTime);

		scaleTransformId = TransformManager.Instance.AddTransform(gameObject, delegate(int id, GameObject obj, ITransform itransform, TransformEventType t)
		{
			if (t == TransformEventType.OnListFinished)
			{
				isVisible = true;
			}
		}, size);


		ST.ToolkitColorTransform colorTransform1 = new ST.ToolkitColorTransform(Color.white, animationTime);
		colorTransformId1 = TransformManager.Instance.AddTransform(this.gameObject, colorTransform1);
		ST.ToolkitColorTransform colorTransform2 = new ST.ToolkitColorTransform(Color.white, animationTime);
		colorTransformId2 = TransformManager.Instance.AddTransform(Aim.gameObject, colorTransform2);

		ST.ToolkitColorTransform colorTransform3 = new ST.ToolkitColorTransform(Color.white, animationTime);
		colorTransformId3 = TransformManager.Instance.AddTransform(CenterCircle.gameObject, colorTransform3);
	}

	public void Hide(bool showWeaponWindow)
	{
		Hide(showWeaponWindow, true);
	}

	public void Hide(bool showWeaponWindow, bool fromUserInput)
	{
		CancelTransform();
		// Cleared at once, not after shrinking, so a Show arriving mid-shrink runs the grow
		// animation again.
		isVisible = false;
		// This ratio equals localScale.x / visibleSize.x, so shrinking from full size takes 0.2
		// seconds and from half size 0.1.
		float currentScaleRatio = 1 - (visibleSize.x - transform.localScale.x) / visibleSize.x;
		float animationTime = currentScaleRatio * AnimationTime;
		ST.LinearSizeTransform size = new ST.LinearSizeTransform(Vector3.zero, animationTime);
		scaleTransformId = TransformManager.Instance.AddTransform(gameObject, delegate(int id, GameObject obj, ITransform transform, TransformEventType t)
		{
		}, size);

		ST.ToolkitColorTransform colorTransform = new ST.ToolkitColorTransform(new Color(1, 1, 1, 0), animationTime);
		colorTransformId1 = TransformManager.Instance.AddTransform(gameObject, colorTransform);
		ST.ToolkitColorTransform colorTransform2 = new ST.ToolkitColorTransform(new Color(1, 1, 1, 0), animationTime);
		colorTransformId2 = TransformManager.Instance.AddTransform(Aim.gameObject, colorTransform2);

		if(fromUserInput && TutorialMode.IsTutorial && TutorialMode.State >= TutorialState.GET_STAR_LASER_UPGRADE_1)
		{
			(MainMenuManager.Instance.Menus["TutorialMenu"].EventCallback as TutorialMenu).Finger.StopAimAnimation();
			(MainMenuManager.Instance.Menus["TutorialMenu"].EventCallback as TutorialMenu).Finger.RunAimAnimation();
			(MainMenuManager.Instance.Menus["TutorialMenu"].EventCallback as TutorialMenu).Finger.SetEnabled(true);			
		}

		if(fromUserInput && TutorialMode.IsTutorial && (TutorialMode.State == TutorialState.MOVE_LEFT || TutorialMode.State == TutorialState.MOVE_RIGHT))
		{
			(MainMenuManager.Instance.Menus["TutorialMenu"].EventCallback as TutorialMenu).Finger.StopDriveAnimation();
			if(TutorialMode.State == TutorialState.MOVE_LEFT)
				(MainMenuManager.Instance.Menus["TutorialMenu"].EventCallback as TutorialMenu).Finger.RunDriveLeftAnimation();
			else
				(MainMenuManager.Instance.Menus["TutorialMenu"].EventCallback as TutorialMenu).Finger.RunDriveRightAnimation();	
			(MainMenuManager.Instance.Menus["TutorialMenu"].EventCallback as TutorialMenu).Finger.SetEnabled(true);			
		}
			 

		ST.ToolkitColorTransform colorTransform3 = new ST.ToolkitColorTransform(new Color(1, 1, 1, 0), animationTime);
		colorTransformId3 = TransformManager.Instance.AddTransform(CenterCircle.gameObject, colorTransform3);

		// Early tutorial steps return here, so the weapon window and the tap-to-arm finger are not
		// shown.
		if (
			   TutorialMode.IsTutorial
			   && TutorialMode.State < TutorialState.GET_STAR_LASER_1_FREE_PAUSE
			   )
			return;

		if (showWeaponWindow
			|| (TutorialMode.IsTutorial && fromUserInput))
			GameGui.Instance.Weapons2.Show();

		if(GameGui.Instance.CurrentMode == GameGui.Mode.Moving && fromUserInput)
			GameGui.Instance.Finger.ShowTapToArmFinger();

	}

	public Vector3 GetCenterInWorldCoordinates()
	{
		// This uses the game camera rather than the menu camera that Show uses, and the depth
		// comes from the current tank.
		Vector3 pos = GameCamera.Instance.camera.ScreenToWorldPoint(centerOnScreen);
		pos.z = Map.Instance.CurrentTank.transform.position.z;
		return pos;
	}

	public float GetPowerPercent(Vector3 screenTouchPosition)
	{
		// The distance is doubled and divided by sizeOnScreen, then bounded to 0..1; with a
		// 1000-pixel-wide screen, sizeOnScreen is 315, so a 100-pixel drag gives about 0.63 and
		// 157.5 pixels or more gives 1.
		float distance = (screenTouchPosition - centerOnScreen).magnitude;
		return MathHelper.Bound(2 * distance / sizeOnScreen, 0, 1);
	}

	public void UpdateAim(float angle, float percent)
	{
		// The aim sits at the full radius when percent exceeds 0.2, the value of AnimationTime;
		// otherwise both sprites collapse to the center.
		float distance = percent > Joystick.AnimationTime ? radius : 0;
		angle *= Mathf.Deg2Rad;
		Aim.transform.position = transform.position + new Vector3(distance * Mathf.Cos(angle), distance * Mathf.Sin(angle), -0.1f);
		angle += Mathf.PI;
		// Adding PI points the center circle opposite the aim, at percent of the radius; for
		// example, percent 0.5 puts it half the radius away on the far side.
		CenterCircle.transform.position = transform.position + new Vector3(percent * distance * Mathf.Cos(angle), percent * distance * Mathf.Sin(angle), -0.1f);
	}

	public void UpdateTutorialAim(Vector2 touchScreenPosition)
	{
		UpdateDrive(touchScreenPosition, false);

		// The aim goes to the side opposite the center circle at the full radius; if the circle
		// sits exactly at the center, the normalized vector is zero and the aim stays at the
		// center.
		Aim.transform.position = transform.position + (transform.position - CenterCircle.transform.position).normalized * radius;
		Aim.transform.position = new Vector3(Aim.transform.position.x, Aim.transform.position.y, -0.001f);
	}

	public void UpdateDrive(UnityEngine.Vector2 touchScreenPosition)
	{
		UpdateDrive(touchScreenPosition, true);
	}

	/// <summary>
	/// The center circle follows the touch but is clamped to radius; with radius 1 and a touch 3
	/// units away, it stops 1 unit out along the same direction.
	/// </summary>
	public void UpdateDrive(UnityEngine.Vector2 touchScreenPosition, bool fromUserInput)
	{
		Vector3 pos = MainMenuManager.Instance.MenuCamera.ScreenToWorldPoint(MathHelper.ToVector3(touchScreenPosition));
		if (!fromUserInput)
			pos = new Vector3 (touchScreenPosition.x, touchScreenPosition.y, 0);
		Vector3 dir = pos - transform.position;
		// The small negative z is set before measuring, so it counts toward the length and is
		// scaled along with x and y.
		dir.z = -0.001f;
		float dist = Mathf.Min(radius, dir.magnitude);
		dir.Normalize();
		dir *= dist;
		CenterCircle.transform.position = transform.position + dir;
	}

	/// <summary>
	/// A horizontal dead zone of 8% of sizeOnScreen (about 25 pixels on a 1000-pixel-wide screen)
	/// returns false and leaves dir untouched.
	/// </summary>
	public bool GetRotateDirection(ref RotateDirection dir, Vector3 screenTouchPosition)
	{
		float dx = screenTouchPosition.x - centerOnScreen.x;
		if (dx > 0.08f * sizeOnScreen)
		{
			dir = RotateDirection.Clockwise;
			return true;
		}
		else if (dx < -0.08f * sizeOnScreen)
		{
			dir = RotateDirection.Counterclockwise;
			return true;
		}
		return false;
	}

	private void CancelTransform()
	{
		TransformManager.Instance.Cancel(scaleTransformId);
		TransformManager.Instance.Cancel(colorTransformId1);
		TransformManager.Instance.Cancel(colorTransformId2);
		TransformManager.Instance.Cancel(colorTransformId3);
	}

	/// <summary>
	/// In Moving mode the aim sprite is hidden; in other modes it is shown and recentered.
	/// </summary>
	private void InitGraphic()
	{
		tk2dSprite sprite = GetComponent<tk2dSprite>();
		if(GameGui.Instance.CurrentMode == GameGui.Mode.Moving)
		{
			Aim.renderer.enabled = false;
		}else
		{
			Aim.renderer.enabled = true;
			Aim.transform.localPosition = Vector3.zero;
		}
	}

	/// <summary>
	/// These are the ids of the latest scale and color transforms, kept so CancelTransform can stop
	/// them before new ones start.
	/// </summary>
	private int scaleTransformId;
	private int colorTransformId1;
	private int colorTransformId2;
	private int colorTransformId3;
	private Vector3 visibleSize;
	private bool isVisible;
	private Vector3 centerOnScreen;
	private float sizeOnScreen;
	private float radius;
	
	public tk2dSprite Aim;
	public tk2dSprite CenterCircle;
}


/// <summary>
/// Spins the planet through the game camera with a speed that decays linearly until it reaches
/// zero.
/// </summary>
public class PlanetRotationTransform : ITransform
{
	public PlanetRotationTransform(float initVelocity)
	{
		velocity = initVelocity;
		// Mathf.Sign returns 1 for zero, so a zero initial velocity makes the first DoTransform
		// rotate by nothing and report the end condition at once.
		direction = Mathf.Sign(velocity);
	}

	public float CurrentVelocity
	{
		get
		{
			return velocity;
		}
	}

	public float CurrentDirection
	{
		get
		{
			return direction;
		}
	}

	protected override bool DoTransform(GameObject obj, float dt)
	{
		GameCamera.Instance.RotatePlanet(velocity * dt);
		// The rotation uses the velocity from before this step's deceleration; with velocity 10,
		// deceleration 20 and dt 0.1, it rotates 1 and the velocity drops to 8, reaching zero
		// after five steps.
		velocity -= direction * Balance.CurrentBalance.RotateInertiaAcceleration * dt;
		// Returns true once the velocity has reached zero or passed it in the other direction.
		return velocity * direction <= 0;
	}

	float velocity;
	float direction;
}
