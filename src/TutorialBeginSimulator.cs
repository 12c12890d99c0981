/*
 * Sets up the tutorial's opening scene and waits for the tutorial menu to finish it. ProcessMove
 * hides the loading screen, starts the clouds and fixes the sun at a set height and angle. It then
 * hides the sliders, mode window, tank bars and weapon panel, and places the camera beside the sun
 * before starting the tutorial menu. The menu's OnTutorialBeginFinish event then removes its own
 * handler and reports success with true.
 */
using UnityEngine;

public class TutorialBeginSimulator : MoveSimulator
{
	private MoveSimulationFinish onFinish;
	private TutorialBegin move;

	public override void ProcessMove(Move move, MoveSimulationFinish onFinish)
	{
		this.move = move as TutorialBegin;
		this.onFinish = onFinish;

		Loading.Instance.Hide(TankLoading.SceneLoading);
		Map.Instance.Environment.MoveClouds = true;
		Map.Instance.Environment.MoveSun = false;
		Map.Instance.Environment.CloudsVisible(true);
		Map.Instance.Environment.Sun.Height = 10f;
		Map.Instance.Environment.Sun.Position = 1.2566371f;
		Map.Instance.Environment.Sun.MoveToPositionImmediately(Map.Instance.Environment.Sun.Position, Map.Instance.Environment.Sun.Height);

		MainMenuManager.Instance.Menus["GameGui"].Elements["TopSlider"].gameObject.SetActiveRecursively(false);
		MainMenuManager.Instance.Menus["GameGui"].Elements["BottomSlider"].gameObject.SetActiveRecursively(false);

		MainMenuManager.Instance.Menus["GameGui"].transform.GetComponent<GameGui>().Windows.ModeWindow.gameObject.SetActiveRecursively(false);
		MainMenuManager.Instance.Menus["GameGui"].transform.GetComponent<GameGui>().playerBars.SetVisible(false);
		MainMenuManager.Instance.Menus["GameGui"].transform.GetComponent<GameGui>().enemyBars.SetVisible(false);
		MainMenuManager.Instance.Menus["GameGui"].transform.GetComponent<GameGui>().Weapons2.SetVisible(false);

		// The camera centre sits 0.6 of the sun's height above the planet surface and 0.1 further
		// along in angle than the sun, at a quarter of the way from minimum to maximum size.
		Complex initPos = Complex.FromPolar(Map.Instance.Planet.Radius + Map.Instance.Environment.Sun.Height * 0.6f,
											  Map.Instance.Environment.Sun.Position + 0.1f);
		float upAngle = Map.Instance.Environment.Sun.Position - GameCamera.Instance.GetUpAngle();
		float scale = Mathf.Lerp(Balance.CurrentBalance.MinCameraSize, Balance.CurrentBalance.MaxCameraSize, 0.25f);

		GameCamera.Instance.SetCameraImmediately(initPos, upAngle, scale);

		GameGui.Instance.Windows.ShowTutorial(true);

		MainMenuManager.Instance.Menus["TutorialMenu"].gameObject.GetComponent<TutorialMenu>().OnTutorialBeginFinish += OnTutorialBeginFinish;
		MainMenuManager.Instance.Menus["TutorialMenu"].gameObject.GetComponent<TutorialMenu>().StartTutorial();
	}

	private void OnTutorialBeginFinish()
	{
		// Unsubscribing first keeps the menu from calling this simulator again on a later tutorial
		// start.
		MainMenuManager.Instance.Menus["TutorialMenu"].gameObject.GetComponent<TutorialMenu>().OnTutorialBeginFinish -= OnTutorialBeginFinish;

		if (onFinish != null)
		{
			onFinish(true);
		}
	}
}
