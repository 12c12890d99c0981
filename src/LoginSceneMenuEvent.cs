using UnityEngine;

public class LoginSceneMenuEvent : MenuEventCallback
{
	/// <summary>
	/// Returns the scale from fitting the frame to 80% of the camera width; subclasses resize touch
	/// boxes with it. The camera is moved to centre on this menu and restored at the end.
	/// </summary>
	protected Vector3 FitToResolution()
	{
		Vector3 position = MenuCamera.transform.position;
		GameObject gameObject = base.transform.FindChild("Frame").gameObject;
		PositionHelper.AdjustElement(MenuCamera.gameObject, PositionHelper.Center, base.gameObject, PositionHelper.Center, Axis.X, Axis.Y);
		Vector3 result = PositionHelper.AdjustSizePerserveAspect(gameObject, MenuCamera, Axis.X, 0.8f, Axis.X, Axis.Y);
		PositionHelper.AdjustElement(gameObject, PositionHelper.Top, MenuCamera, new Vector3(0.5f, 0.7f, 0f), Axis.Y);
		if (Elements.ContainsKey("BackButton"))
		{
			PositionHelper.AdjustSizePerserveAspect(Elements["BackButton"].gameObject, MenuCamera, Axis.X, 0.1f, Axis.X, Axis.Y);
			Elements["BackButton"].GenerateTouchbox();
			PositionHelper.AdjustElement(Elements["BackButton"].gameObject, PositionHelper.Left, MenuCamera, new Vector3(0f, 0.2f, 0f), Axis.X, Axis.Y);
			GridTexture component = base.transform.FindChild("Frame").GetComponent<GridTexture>();
			// The back button's top sits 0.866 of the first row below the frame top. With rows
			// 100, 200 and 100, that is 1 - 86.6/400 = 0.7835 of the frame height.
			float num = component.RowHeights[0] + component.RowHeights[1] + component.RowHeights[2];
			float num2 = 0.866f * component.RowHeights[0];
			PositionHelper.AdjustElement(Elements["BackButton"].gameObject, PositionHelper.Top, component.gameObject, new Vector3(0f, 1f - num2 / num, 0f), Axis.Y);
		}
		MenuCamera.transform.position = position;
		return result;
	}

	/// <summary>
	/// Width is 20% of the main menu camera, and the touch box uses the same scale.
	/// </summary>
	protected void FitBackButton()
	{
		GameObject gameObject = base.transform.FindChild("BackButton").gameObject;
		Vector3 result = PositionHelper.AdjustSizePerserveAspect(gameObject, MainMenuManager.Instance.MenuCamera, Axis.X, 0.2f, Axis.X, Axis.Y);
		PositionHelper.AdjustElement(gameObject, PositionHelper.Top, MenuCamera, new Vector3(0.2f, 0.12f, 0f), Axis.X, Axis.Y);
		gameObject.GetComponent<MenuElement>().ResizeTouchBox(result.x);
	}

	public override void AfterTransition(bool isDestination)
	{
		base.AfterTransition(isDestination);
	}
}
