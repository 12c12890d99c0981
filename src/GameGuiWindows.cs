/*
 * Shows a mode indicator window that slides between an on-screen spot and an off-screen spot
 * beside it. It switches the window's sprite and text between aiming and the other mode, and opens
 * or closes named menus through MainMenuManager. FitToResolution must run before any slide,
 * because it records both positions that the other methods read. Slides run through
 * TransformManager, and the id of the running slide is kept so that a new request can cancel it.
 */
using UnityEngine;
using ST;

public class GameGuiWindows : MonoBehaviour {
	
	public tk2dSprite ModeWindow;
	public tk2dTextMesh ModeText;
	
	private Vector3 visibleModeWindowPosition;
	private Vector3 invisibleModeWindowPosition;
	private int modeWindowTransformId;
	
	public void FitToResolution() {
		FitModeWindowToResolution();
		// The window starts hidden, and it moves there at once, without a slide.
		SetModeWindowVisibleImmediately(false);
	}
	
	public void SetModeWindowVisibleImmediately(bool visible) {
		ModeWindow.transform.position = visible ? visibleModeWindowPosition : invisibleModeWindowPosition; 
	}
	
	public void SetModeWindowVisible(bool visible, ActionDelegate onFinish = null) {
		// Cancels any slide still running, so that two slides never move the window at the same
		// time; the new id is stored once AddTransform returns.
		TransformManager.Instance.Cancel(modeWindowTransformId);
		
		// Speed is set so a full trip takes 0.5 s, so a shorter trip takes less time. For example,
		// from halfway the slide lasts 0.25 s, and Mathf.Min keeps it at no more than 0.5 s.
		float moveSpeed = (visibleModeWindowPosition-invisibleModeWindowPosition).magnitude/0.5f;
		Vector3 position = visible ? visibleModeWindowPosition : invisibleModeWindowPosition;
		float distance = (position-ModeWindow.transform.position).magnitude;
		float time = distance/moveSpeed;
		time = Mathf.Min(time, 0.5f);
		
		PositionTransform action = new PositionTransform(position, time, false);
		TransformExecutionDelegate callback = delegate(int id, GameObject obj, ITransform transform2, TransformEventType t) {
		
			// The callback is given every event type, but only OnListFinished runs onFinish.
			if (t == TransformEventType.OnListFinished && onFinish != null) {
				onFinish();	
			}
		};
		modeWindowTransformId = TransformManager.Instance.AddTransform(ModeWindow.gameObject, callback, new ITransform[] {action});
	}
		
	
	public void UpdateModeWindow() {
		// During the tutorial the window is turned off and its sprite and text are left unchanged.
		if (TutorialMode.IsTutorial) {
			ModeWindow.gameObject.SetActiveRecursively(false);
			return;
		}
		
		if (GameGui.Instance.CurrentMode == GameGui.Mode.Aiming) {
			ModeWindow.spriteId = ModeWindow.GetSpriteIdByName("bar_aim-mode_sd");
			ModeText.text = LanguageManager.Instance.Text[394];
		} else {
			ModeWindow.spriteId = ModeWindow.GetSpriteIdByName("bar_ride-mode_sd");
			ModeText.text = LanguageManager.Instance.Text[395];
		}
		// Commit makes the tk2d text mesh rebuild with the new string.
		ModeText.Commit();
	}
	
	public void ShowSummary(bool shown) {
		if (shown)
			MainMenuManager.Instance.AddActiveMenu("Summary");
		else
			MainMenuManager.Instance.CloseMenu("Summary");
		// Summary and LevelUp are handed to the menu's BeforeTransition, while the screens below
		// switch their GameObject active state directly.
		MainMenuManager.Instance.Menus["Summary"].BeforeTransition(shown);
	}
	
	public void ShowLevelUp(bool shown) {
		if (shown)
			MainMenuManager.Instance.AddActiveMenu("LevelUp");
		else
			MainMenuManager.Instance.CloseMenu("LevelUp");
		MainMenuManager.Instance.Menus["LevelUp"].BeforeTransition(shown);
	}
			
	public void ShowFinalScreen(bool shown) {
		if (shown)
			MainMenuManager.Instance.AddActiveMenu("FinalScreen");
		else
			MainMenuManager.Instance.CloseMenu("FinalScreen");
		MainMenuManager.Instance.Menus["FinalScreen"].gameObject.SetActiveRecursively(shown);
	}
			
	public void ShowEndOfRound(bool shown) {
		if (shown)
			MainMenuManager.Instance.AddActiveMenu("EndOfBattle");
		else
			MainMenuManager.Instance.CloseMenu("EndOfBattle");
		MainMenuManager.Instance.Menus["EndOfBattle"].gameObject.SetActiveRecursively(shown);
	}
		
	public void ShowTutorial(bool shown) {
		if (shown) {
			MainMenuManager.Instance.AddActiveMenu("TutorialMenu");
		} else {
			MainMenuManager.Instance.CloseMenu("TutorialMenu");
		}
		MainMenuManager.Instance.Menus["TutorialMenu"].gameObject.SetActiveRecursively(shown);
	}

	private void FitModeWindowToResolution() {
		// Scales the window to 0.35 of the menu camera along X, keeping its aspect, and then
		// anchors its right-top corner at (1.0, 0.9) relative to that camera.
		PositionHelper.AdjustSizePerserveAspect(ModeWindow.gameObject, MainMenuManager.Instance.MenuCamera, Axis.X, 0.35f, Axis.X, Axis.Y);
		PositionHelper.AdjustElement(ModeWindow.gameObject, PositionHelper.RightTop, MainMenuManager.Instance.MenuCamera, new Vector3(1.0f, 0.9f, 0), Axis.X, Axis.Y);

		// The spot reached after fitting becomes the visible position, and the hidden position is
		// shifted from it along X by an amount taken from the window's size.
		visibleModeWindowPosition = ModeWindow.transform.position;
		invisibleModeWindowPosition = visibleModeWindowPosition + PositionHelper.FilterVector(PositionHelper.GetSize(ModeWindow.gameObject), 0, Axis.X);
	
		// The touch box is rebuilt after resizing so that the touch area matches the new size.
		ModeWindow.GetComponent<MenuElement>().GenerateTouchbox();
	}
}
