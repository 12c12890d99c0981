/*
 * Draws life and fuel bars under a tank and slides the fuel bar between two layouts. In Life the
 * fuel bar sits at the life bar's place; in LifeAndFuel it sits at its own. Driving notifications
 * start a 0.45 second countdown, and Update switches the layout only if the driving state still
 * matches when the countdown ends. UpdateForTank sets progress and placement, and Update scales
 * the bars against camera zoom.
 */
using UnityEngine;


public class TankBars : MonoBehaviour
{
	public void Awake()
	{
		// The life position takes the fuel bar's z, so sliding between the two positions keeps
		// depth.
		initFuelBarPosition = FuelBar.transform.localPosition;
		initLifeBarPosition = new Vector3(LifeBar.transform.localPosition.x, LifeBar.transform.localPosition.y, initFuelBarPosition.z);

		SetStateImmediately(State.Life);
		
		FitToResolution();
	}
	
	public void Update()
	{
		// -1 means idle. The switch applies only if the layout still disagrees with isTankDriving
		// when the countdown expires.
		if(timeToChange > 0) {
			timeToChange -= Time.deltaTime;
			if(timeToChange <= 0) {
				timeToChange = -1;
				if(currentState == State.Life && isTankDriving) {
					SetState(State.LifeAndFuel);
				} else if(currentState == State.LifeAndFuel && !isTankDriving) {
					SetState(State.Life);
				}
			}
		}

		// The zoom is the menu size divided by the game size, floored at 1.15. A menu size of 10
		// over a game size of 5 gives 2, halving the scale; a game size of 10 gives 1, which
		// becomes 1.15.
		float zoom = MainMenuManager.Instance.MenuCamera.orthographicSize / GameCamera.Instance.camera.orthographicSize;
		zoom = Mathf.Max(zoom, 1.15f);
		transform.localScale = size / zoom;
	}
	
	public void PausePositionUpdating(bool enabled)
	{
		pausePositionUpdating = enabled;
	}
	
	public void SetStateImmediately(State newState)
	{
		FuelBar.transform.localPosition = newState == State.Life ? initLifeBarPosition : initFuelBarPosition;
		
		currentState = newState;
		isCurrentlyChanging = false;
	}
	
	public void NotifyTankStartDriving()
	{
		isTankDriving = true;
		// A running countdown is not restarted. A steady LifeAndFuel layout cancels a pending
		// return to Life.
		if(currentState == State.Life || (currentState == State.LifeAndFuel && isCurrentlyChanging)) {
			if(timeToChange < 0) {
				timeToChange = Delay;
			}
			return;
		}
		timeToChange = -1;
	}
	
	public void NotifyTrankStopDriving()
	{
		isTankDriving = false;
		// Each stop restarts the full Delay, even if a countdown was already running.
		if(currentState == State.LifeAndFuel || isCurrentlyChanging) {
			timeToChange = Delay;
		}	
	}
	
	public void SetState(State newState, ActionDelegate onFinish = null)
	{
		if(currentState == newState) return;
		
		// When the animation ends, SetStateImmediately snaps to the final position and updates
		// currentState.
		ActionDelegate animationEnd = () => {
			isCurrentlyChanging = false;
			SetStateImmediately(newState);
			if(onFinish != null) onFinish();
		};
		
		isCurrentlyChanging = true;
		if(newState == State.Life) {
			DoFuelPositionAnimation(initFuelBarPosition, initLifeBarPosition, animationEnd);
		} else {
			DoFuelPositionAnimation(initLifeBarPosition, initFuelBarPosition, animationEnd);
		}
	}

	public void SetVisible(bool visible, ActionDelegate onFinish = null)
	{
		TransformManager.Instance.Cancel(visiblilityTransformId);
		
		// The rate makes any fade take 0.5 seconds: alpha 0.4 to 1 gives a delta of 0.6 and a rate
		// of 1.2.
		float currentAlpha = FuelBar.Background.color.a;
		float targetAlpha = visible ? 1 : 0;
		float absAlphaDelta = Mathf.Abs(targetAlpha - currentAlpha);
		float animationDuration = 0.5f;
		float rate = absAlphaDelta / animationDuration;

		ST.RecursiveVisibilityTransform visibilityTransform = new ST.RecursiveVisibilityTransform(true, targetAlpha, rate);
		visiblilityTransformId = TransformManager.Instance.AddTransform(gameObject, (id, obj, transform, t) => {
			if(t == TransformEventType.OnListFinished) {
				if(onFinish != null) onFinish();
			}
		}, visibilityTransform);
	}

	public void UpdateForTank(Tank tank)
	{
		if(tank == null) return;
		
		LifeBar.SetProgress(tank.Life / Balance.CurrentBalance.InitialTankLife);
		// FuelModifier raises the maximum, so the same fuel shows a shorter bar.
		FuelBar.SetProgress(tank.Fuel / (Balance.CurrentBalance.InitialTankFuel + tank.FuelModifier));

		if(pausePositionUpdating == false) {
			previousCenter = tank.transform.FindChild("Collider/ColliderBody").transform.position;
		}
		// While paused, the last center is reused, so the bars stay put; they sit 1.3 units below
		// it along the camera's up direction.
		transform.position = previousCenter - 1.3f * GameCamera.Instance.transform.up - new Vector3(0, 0, 5);
		transform.up = GameCamera.Instance.transform.up;
	}
	
	private void DoFuelPositionAnimation(Vector3 initPosition, Vector3 targetPosition, ActionDelegate onFinish = null)
	{
		float animationTime = 0.3f;
		FuelBar.transform.localPosition = initPosition;
		ST.LocalPositionTransform fuelAnimation = new ST.LocalPositionTransform(targetPosition, animationTime);
		TransformManager.Instance.AddTransform(FuelBar.gameObject, (id, obj, transform, t) => {
			if(t == TransformEventType.OnListFinished) {
				if(onFinish != null) onFinish();
			}
		}, fuelAnimation);
	}
	
	private void FitToResolution()
	{
		// Scales by tower height; the stored size is the base that Update divides by zoom.
		float ratio = Balance.CurrentBalance.TowerHeight * 2.0f / 23.125f;
		transform.localScale *= ratio;
		size = transform.localScale;
	}

	#region Private Constants
	private const float Delay = 0.45f;
	#endregion
	
	#region Public Types
	public enum State
	{
		Life,
		LifeAndFuel,
	}
	#endregion

	#region Public Variables
	public GuiBar LifeBar;
	public GuiBar FuelBar;
	#endregion
	
	#region Private Variables
	private State currentState = State.Life;
	private Vector3 initLifeBarPosition;
	private Vector3 initFuelBarPosition;

	private Tank tank;
	
	private float timeToChange = -1;
	
	private bool isCurrentlyChanging;

	private int visiblilityTransformId = 0;
	
	private bool isTankDriving = false;

	private Vector3 size;

	private float xSize = 0;
	
	private bool pausePositionUpdating = false;
	private Vector3 previousCenter;
	#endregion
}
