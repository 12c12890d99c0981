/*
 * Hands one tutorial driving step to the tutorial menu and reports when it is done. Input is
 * opened for rotating, driving and two-finger gestures while shift and target stay off. In the
 * SCALE state the move-right step runs, otherwise the move-left step. Each finish handler removes
 * itself, moves the camera to the default or shooting position, and then reports true.
 */
using UnityEngine;

public class TutorialMoveSimulator : MoveSimulator
{
	private MoveSimulationFinish onFinish;
	private TutorialMove move;

	public override void ProcessMove(Move move, MoveSimulationFinish onFinish)
	{
        this.move = (move as TutorialMove);

		this.onFinish = onFinish;
		UserInput.Instance.IsEnabled = true;
		UserInput.Instance.RotateEnabled = true;
		UserInput.Instance.ShiftEnabled = false;
		UserInput.Instance.TargetEnabled = false;
		UserInput.Instance.DriveEnabled = true;
		UserInput.Instance.TwoFingerEnabled = true;

		// The state is read once here and picks which finish event this instance waits on.
		if (TutorialMode.State == TutorialState.SCALE)
		{
			MainMenuManager.Instance.Menus["TutorialMenu"].gameObject.GetComponent<TutorialMenu>().OnTutorialMoveRightFinish += OnTutorialMoveRightFinish;
			MainMenuManager.Instance.Menus["TutorialMenu"].gameObject.GetComponent<TutorialMenu>().StartTutorialMoveRight();
		}
		else
		{
			MainMenuManager.Instance.Menus["TutorialMenu"].gameObject.GetComponent<TutorialMenu>().OnTutorialMoveLeftFinish += OnTutorialMoveLeftFinish;
			MainMenuManager.Instance.Menus["TutorialMenu"].gameObject.GetComponent<TutorialMenu>().StartTutorialMoveLeft();
		}
	}

	private void OnTutorialMoveRightFinish()
	{
		MainMenuManager.Instance.Menus["TutorialMenu"].gameObject.GetComponent<TutorialMenu>().OnTutorialMoveRightFinish -= OnTutorialMoveRightFinish;

		MainMenuManager.Instance.Menus["TutorialMenu"].gameObject.GetComponent<TutorialMenu>().SetDefaultCameraPosition(() =>
		{
			if (onFinish != null)
			{
				onFinish(true);
			}
		});
	}

	private void OnTutorialMoveLeftFinish()
	{
		MainMenuManager.Instance.Menus["TutorialMenu"].gameObject.GetComponent<TutorialMenu>().OnTutorialMoveLeftFinish -= OnTutorialMoveLeftFinish;

		MainMenuManager.Instance.Menus["TutorialMenu"].gameObject.GetComponent<TutorialMenu>().SetCameraShootPosition(() =>
		{
			if (onFinish != null)
			{
				onFinish(true);
			}
		});
	}
}
