/*
 * Provides shared layout helpers for login-scene menus, sizing and placing the menu frame and back
 * button relative to the menu camera. FitToResolution returns the frame's scale so subclasses can
 * size their own touch boxes to match.
 */
using UnityEngine;

public class LoginSceneMenuEvent : MenuEventCallback
{
	protected Vector3 FitToResolution()
	{
		// The camera position is saved and put back at the end because the first AdjustElement
		// call is handed the camera object.
		Vector3 position = MenuCamera.transform.position;
		GameObject frame = base.transform.FindChild("Frame").gameObject;
		PositionHelper.AdjustElement(MenuCamera.gameObject, PositionHelper.Center, base.gameObject, PositionHelper.Center, Axis.X, Axis.Y);
		Vector3 result = PositionHelper.AdjustSizePerserveAspect(frame, MenuCamera, Axis.X, 0.8f, Axis.X, Axis.Y);
		PositionHelper.AdjustElement(frame, PositionHelper.Top, MenuCamera, new Vector3(0.5f, 0.7f, 0f), Axis.Y);
		if (Elements.ContainsKey("BackButton"))
		{
			PositionHelper.AdjustSizePerserveAspect(Elements["BackButton"].gameObject, MenuCamera, Axis.X, 0.1f, Axis.X, Axis.Y);
			Elements["BackButton"].GenerateTouchbox();
			PositionHelper.AdjustElement(Elements["BackButton"].gameObject, PositionHelper.Left, MenuCamera, new Vector3(0f, 0.2f, 0f), Axis.X, Axis.Y);
			GridTexture frameGrid = base.transform.FindChild("Frame").GetComponent<GridTexture>();
			// Example: row heights 100, 200 and 100 give frameHeight 400 and backButtonTop 86.6,
			// so the button's top sits at 1 − 86.6/400 = 0.7835 of the frame height.
			float frameHeight = frameGrid.RowHeights[0] + frameGrid.RowHeights[1] + frameGrid.RowHeights[2];
			float backButtonTop = 0.866f * frameGrid.RowHeights[0];
			PositionHelper.AdjustElement(Elements["BackButton"].gameObject, PositionHelper.Top, frameGrid.gameObject, new Vector3(0f, 1f - backButtonTop / frameHeight, 0f), Axis.Y);
		}
		MenuCamera.transform.position = position;
		return result;
	}

	protected void FitBackButton()
	{
		GameObject backButton = base.transform.FindChild("BackButton").gameObject;
		// The returned scale's x is reused below to size the button's touch box.
		Vector3 scale = PositionHelper.AdjustSizePerserveAspect(backButton, MainMenuManager.Instance.MenuCamera, Axis.X, 0.2f, Axis.X, Axis.Y);
		PositionHelper.AdjustElement(backButton, PositionHelper.Top, MenuCamera, new Vector3(0.2f, 0.12f, 0f), Axis.X, Axis.Y);
		backButton.GetComponent<MenuElement>().ResizeTouchBox(scale.x);
	}

	public override void AfterTransition(bool isDestination)
	{
		base.AfterTransition(isDestination);
	}
}
