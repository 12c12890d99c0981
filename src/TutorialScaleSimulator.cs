using UnityEngine;

/// <summary>
/// Runs the zoom step of the tutorial. It limits input to two-finger gestures, starts the step on
/// the TutorialMenu, and reports success once the menu says it is done and the camera is back in
/// its default position.
/// </summary>
public class TutorialScaleSimulator : MoveSimulator
{
	private MoveSimulationFinish onFinish;
	private TutorialScale move;
	
	public override void ProcessMove(Move move, MoveSimulationFinish onFinish)
	{
		this.move = move as TutorialScale;
		this.onFinish = onFinish;
		
		// Input stays enabled, but rotation, shift, targeting and driving are turned off, leaving
		// only two-finger input.
		UserInput.Instance.IsEnabled = true;
		UserInput.Instance.RotateEnabled = false;
		UserInput.Instance.ShiftEnabled = false;
		UserInput.Instance.TargetEnabled = false;
		UserInput.Instance.DriveEnabled = false;
		UserInput.Instance.TwoFingerEnabled = true;
		
		MainMenuManager.Instance.Menus["TutorialMenu"].gameObject
			.GetComponent<TutorialMenu>().OnTutorialScaleFinish += OnTutorialScaleFinish;
		MainMenuManager.Instance.Menus["TutorialMenu"].gameObject
			.GetComponent<TutorialMenu>().StartTutorialScale();
	}
	
	private void OnTutorialScaleFinish()
	{
		// Unsubscribes first, so a later run of this step does not call back into this finished
		// simulator.
		MainMenuManager.Instance.Menus["TutorialMenu"].gameObject
			.GetComponent<TutorialMenu>().OnTutorialScaleFinish -= OnTutorialScaleFinish;
		
		MainMenuManager.Instance.Menus["TutorialMenu"].gameObject
			.GetComponent<TutorialMenu>().SetDefaultCameraPosition(delegate {
				
				// onFinish is called only after the camera reset completes.
				if (onFinish != null)
				{
					onFinish(true);
				}
			});
	}
}
