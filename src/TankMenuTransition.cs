/*
 * Chooses how a menu change is animated, based on the scene. In LoginScene both menus slide
 * sideways; in MenuScene and WorldScene the Lobby or Shop to FacebookMenu pairs pan the camera,
 * and other pairs snap the camera to the destination. ChangeMenu with a direction stores that
 * direction before starting the base change. Animated paths return false and report through
 * NotifyChange from transform callbacks; immediate paths notify at once and return true, as does
 * any other scene.
 */
using System;

public class TankMenuTransition : MenuTransitionManager
{
	public enum TransitionType
	{
		MoveMenuToLeft,
		MoveMenuToRight
	}

	private float transitionDefaultTime = 0.2f;

	private TransitionType currentTransitionType;

	public void ChangeMenu(string destination, MenuTransitionDelegate listener, TransitionType transitionType)
	{
		currentTransitionType = transitionType;
		ChangeMenu(destination, listener);
	}

	protected override bool DoChangeMenu()
	{
		switch (SceneManager.Instance.CurrentSceneName)
		{
		case "LoginScene":
			return DoChangeMenuForLoginScene();
		case "MenuScene":
			return DoChangeMenuForMenuScene();
		case "WorldScene":
			return DoChangeMenuForWorldScene();
		default:
			return true;
		}
	}

	private bool DoChangeMenuForLoginScene()
	{
		// The destination starts on the side opposite to the slide direction: with MoveMenuToLeft
		// it is placed one camera width to the right and then slides to where the source stands.
		TransitionType transition = ((currentTransitionType == TransitionType.MoveMenuToLeft) ? TransitionType.MoveMenuToRight : TransitionType.MoveMenuToLeft);
		MainMenuManager.Instance.Menus[destination].gameObject.transform.position = CalculateFinalPosition(MainMenuManager.Instance.Menus[destination].gameObject, transition);
		ITransform destinationSlide = new ST.PositionTransform(MainMenuManager.Instance.Menus[source].gameObject.transform.position, transitionDefaultTime, false);
		TransformManager.Instance.AddTransform(MainMenuManager.Instance.Menus[destination].gameObject, delegate(int id, UnityEngine.GameObject target, ITransform currentTransform, TransformEventType type)
		{
			if (type == TransformEventType.OnListFinished)
			{
				MainManager.SetActiveMenu(destination);
				NotifyChange();
			}
		}, destinationSlide);
		// The source slides one camera width off toward the chosen direction. The finish of each
		// slide calls NotifyChange, while only the destination's finish sets the active menu.
		ITransform sourceSlide = new ST.PositionTransform(CalculateFinalPosition(MainMenuManager.Instance.Menus[source].gameObject, currentTransitionType), transitionDefaultTime, false);
		TransformManager.Instance.AddTransform(MainMenuManager.Instance.Menus[source].gameObject, delegate(int id, UnityEngine.GameObject target, ITransform currentTransform, TransformEventType type)
		{
			if (type == TransformEventType.OnListFinished)
			{
				NotifyChange();
			}
		}, sourceSlide);
		return false;
	}

	private bool DoChangeMenuForMenuScene()
	{
		// These pairs use the camera pan in either direction; other pairs need no animation.
		if ((source == "Lobby" && destination == "FacebookMenu") || (source == "FacebookMenu" && destination == "Lobby") || (source == "Shop" && destination == "FacebookMenu") || (source == "FacebookMenu" && destination == "Shop"))
		{
			DoChangeLobbyFacebook();
			return false;
		}
		PositionHelper.AdjustElement(MenuCamera.gameObject, PositionHelper.Center, Menus[destination].gameObject, PositionHelper.Center, Axis.X, Axis.Y);
		MainManager.SetActiveMenu(destination);
		NotifyChange();
		return true;
	}

	private bool DoChangeMenuForWorldScene()
	{
		if ((source == "Shop" && destination == "FacebookMenu") || (source == "FacebookMenu" && destination == "Shop"))
		{
			DoChangeLobbyFacebook();
			return false;
		}
		PositionHelper.AdjustElement(MenuCamera.gameObject, PositionHelper.Center, Menus[destination].gameObject, PositionHelper.Center, Axis.X, Axis.Y);
		MainManager.SetActiveMenu(destination);
		NotifyChange();
		return true;
	}

	private UnityEngine.Vector3 CalculateFinalPosition(UnityEngine.GameObject obj, TransitionType transition)
	{
		// Example: a camera at x 0 with width 10 gives x -10 for MoveMenuToLeft and x 10 for
		// MoveMenuToRight; y and z follow the camera.
		float direction = ((transition == TransitionType.MoveMenuToLeft) ? (-1f) : 1f);
		UnityEngine.Vector3 offset = new UnityEngine.Vector3(direction * PositionHelper.GetSize(MainMenuManager.Instance.MenuCamera).x, 0f, 0f);
		return MainMenuManager.Instance.MenuCamera.transform.position + offset;
	}

	private void DoChangeLobbyFacebook()
	{
		if (destination.Contains("Facebook"))
		{
			// A Facebook destination is placed one camera width to the right of the source and the
			// other menu one width to the left, so the camera pans right toward Facebook and left
			// away from it.
			Menus[destination].transform.position = Menus[source].transform.position + new UnityEngine.Vector3(PositionHelper.GetSize(MenuCamera).x, 0f, 0f);
		}
		else
		{
			Menus[destination].transform.position = Menus[source].transform.position - new UnityEngine.Vector3(PositionHelper.GetSize(MenuCamera).x, 0f, 0f);
		}
		UnityEngine.Vector3 position = Menus[destination].gameObject.transform.position;
		// Keeps the camera's own depth so that only x and y move during the 0.4 second pan.
		position.z = MenuCamera.transform.position.z;
		ST.PositionTransform cameraPan = new ST.PositionTransform(position, 0.4f, false);
		ScrollableWindow window = (Menus[destination].EventCallback as TankMenu).Window;
		// The destination's scroll window is reset to its minimum before the pan so that it
		// appears at its start.
		window.MoveToPositionImmediately(window.Minimum);
		TransformManager.Instance.AddTransform(MenuCamera.gameObject, delegate(int id, UnityEngine.GameObject obj, ITransform currentTransform, TransformEventType type)
		{
			if (type == TransformEventType.OnListFinished)
			{
				MainManager.SetActiveMenu(destination);
				NotifyChange();
				if (destination.Contains("Facebook"))
				{
					Menus[source].transform.position = Menus[destination].transform.position - new UnityEngine.Vector3(PositionHelper.GetSize(MenuCamera).x, 0f, 0f);
				}
				else
				{
					Menus[source].transform.position = Menus[destination].transform.position + new UnityEngine.Vector3(PositionHelper.GetSize(MenuCamera).x, 0f, 0f);
				}
			}
		}, cameraPan);
	}
}
