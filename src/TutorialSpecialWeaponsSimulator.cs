using UnityEngine;

/// <summary>
/// Waits for the TutorialMenu's special-weapons finish event, then resets the camera and reports
/// success. It calls no start method of its own, so the move ends only when the menu raises that
/// event.
/// </summary>
public class TutorialSpecialWeaponsSimulator : MoveSimulator
{
	private MoveSimulationFinish onFinish;
	private TutorialSpecialWeapons move;
	
	public override void ProcessMove(Move move, MoveSimulationFinish onFinish)
	{
		this.move = move as TutorialSpecialWeapons;
		this.onFinish = onFinish;
		
		MainMenuManager.Instance.Menus["TutorialMenu"].gameObject
			.GetComponent<TutorialMenu>().OnTutorialSpecialWeaponsFinish += OnTutorialSpecialWeaponsFinish;
	}
	
	private void OnTutorialSpecialWeaponsFinish()
	{
		// Unsubscribes before the camera reset so the handler runs once per move.
		MainMenuManager.Instance.Menus["TutorialMenu"].gameObject
			.GetComponent<TutorialMenu>().OnTutorialSpecialWeaponsFinish -= OnTutorialSpecialWeaponsFinish;
		
		MainMenuManager.Instance.Menus["TutorialMenu"].gameObject
			.GetComponent<TutorialMenu>().SetDefaultCameraPosition(delegate {
				
				if (onFinish != null)
				{
					onFinish(true);
				}
			});
	}
}
