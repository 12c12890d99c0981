using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Changes the top menu from source to destination. Both menus get BeforeTransition, DoChangeMenu
/// runs the change, and the change ends when DoChangeMenu returns true or a subclass calls
/// NotifyChange (later calls are ignored): the destination is then the active menu, both get
/// AfterTransition and the listener is told. No menu receives input meanwhile.
/// </summary>
public class MenuTransitionManager : MonoBehaviour
{
	#region Fields

	protected string source;

	protected string destination;

	private MenuTransitionDelegate listener;

	#endregion

	#region Properties

	protected MainMenuManager MainManager
	{
		get { return MainMenuManager.Instance; }
	}

	protected Camera MenuCamera
	{
		get { return MainManager.MenuCamera; }
	}

	protected Dictionary<string, TouchMenuManager> Menus
	{
		get { return MainManager.Menus; }
	}

	/// <summary>
	/// True from ChangeMenu until the change has ended.
	/// </summary>
	internal bool IsChanging { get; private set; }

	#endregion

	#region Public methods

	public void ChangeMenu(string destination)
	{
		ChangeMenu(destination, null);
	}

	public void ChangeMenu(string destination, MenuTransitionDelegate listener)
	{
		if (!Menus.ContainsKey(destination))
		{
			Debug.LogError("MenuTransitionManager: unknown menu " + destination);
			return;
		}

		source = MainManager.TopScreenName;
		this.destination = destination;
		this.listener = listener;
		IsChanging = true;

		if (source != null && Menus.ContainsKey(source))
		{
			Menus[source].BeforeTransition(false);
		}
		Menus[destination].BeforeTransition(true);

		if (DoChangeMenu())
		{
			NotifyChange();
		}
	}

	#endregion

	#region Protected methods

	/// <summary>
	/// Runs the change; false means it goes on and ends with NotifyChange.
	/// </summary>
	protected virtual bool DoChangeMenu()
	{
		return true;
	}

	protected void NotifyChange()
	{
		if (!IsChanging)
		{
			return;
		}
		IsChanging = false;

		if (MainManager.TopScreenName != destination)
		{
			MainManager.SetActiveMenu(destination);
		}

		if (source != null && source != destination && Menus.ContainsKey(source))
		{
			Menus[source].AfterTransition(false);
		}
		if (Menus.ContainsKey(destination))
		{
			Menus[destination].AfterTransition(true);
		}

		if (listener != null)
		{
			MenuTransitionDelegate finished = listener;
			listener = null;
			finished(source, destination);
		}
	}

	#endregion
}
