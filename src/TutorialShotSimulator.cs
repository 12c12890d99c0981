using UnityEngine;

/// <summary>
/// Runs the weapons step of the tutorial. It enables rotating, driving and two-finger input, starts
/// the step on the TutorialMenu, and on its finish event moves the camera to the shooting position
/// before reporting success.
/// </summary>
public class TutorialShotSimulator : MoveSimulator
{
	private MoveSimulationFinish onFinish;
	private TutorialShot move;
	
	public override void ProcessMove(Move move, MoveSimulationFinish onFinish)
	{
		this.move = move as TutorialShot;
		this.onFinish = onFinish;
		
		UserInput.Instance.IsEnabled = true;
		// Rotate, drive and two-finger input are on; shift and targeting stay off.
		UserInput.Instance.RotateEnabled = true;
		UserInput.Instance.ShiftEnabled = false;
		UserInput.Instance.TargetEnabled = false;
		UserInput.Instance.DriveEnabled = true;
		UserInput.Instance.TwoFingerEnabled = true;
		
		MainMenuManager.Instance.Menus["TutorialMenu"].gameObject
			.GetComponent<TutorialMenu>().OnTutorialShotFinish += OnTutorialShotFinish;
		MainMenuManager.Instance.Menus["TutorialMenu"].gameObject
			.GetComponent<TutorialMenu>().StartTutorialWeapons();
	}
	
	private void OnTutorialShotFinish()
	{
		MainMenuManager.Instance.Menus["TutorialMenu"].gameObject
			.GetComponent<TutorialMenu>().OnTutorialShotFinish -= OnTutorialShotFinish;
		
		// Unlike the other tutorial steps, this one ends with the camera in the shooting position,
		// not the default one.
		MainMenuManager.Instance.Menus["TutorialMenu"].gameObject
			.GetComponent<TutorialMenu>().SetCameraShootPosition(delegate {
				
				if (onFinish != null)
				{
					onFinish(true);
				}
			});
	}
}
