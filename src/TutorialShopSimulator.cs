using UnityEngine;

/// <summary>
/// Runs the shop step of the tutorial. It leaves user input as it is, waits for the menu's finish
/// event, unsubscribes, resets the camera to its default position and then reports success.
/// </summary>
public class TutorialShopSimulator : MoveSimulator
{
	private MoveSimulationFinish onFinish;
	private TutorialShop move;
	
	public override void ProcessMove(Move move, MoveSimulationFinish onFinish)
	{
		this.move = move as TutorialShop;
		this.onFinish = onFinish;
		
		MainMenuManager.Instance.Menus["TutorialMenu"].gameObject
			.GetComponent<TutorialMenu>().OnTutorialShopFinish += OnTutorialShopFinish;
		MainMenuManager.Instance.Menus["TutorialMenu"].gameObject
			.GetComponent<TutorialMenu>().StartTutorialShop();
	}
	
	private void OnTutorialShopFinish()
	{
		// Unsubscribing here keeps the shared menu from calling this finished simulator again.
		MainMenuManager.Instance.Menus["TutorialMenu"].gameObject
			.GetComponent<TutorialMenu>().OnTutorialShopFinish -= OnTutorialShopFinish;
		
		MainMenuManager.Instance.Menus["TutorialMenu"].gameObject
			.GetComponent<TutorialMenu>().SetDefaultCameraPosition(delegate {
				
				if (onFinish != null)
				{
					onFinish(true);
				}
			});
	}
}
