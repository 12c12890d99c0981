using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of every menu script: the per-menu controller that sits beside the menu's
/// TouchMenuManager and receives its events and its load, transition and translation calls.
/// </summary>
public class MenuEventCallback : MonoBehaviour
{
	#region Fields

	private TouchMenuManager menuManager;

	#endregion

	#region Properties

	public TouchMenuManager MenuManager
	{
		get
		{
			if (menuManager == null)
			{
				menuManager = GetComponent<TouchMenuManager>();
			}
			return menuManager;
		}
	}

	public ImmutableDictionary<string, MenuElement> Elements
	{
		get { return MenuManager.Elements; }
	}

	public MainMenuManager MainManager
	{
		get { return MainMenuManager.Instance; }
	}

	public Dictionary<string, TouchMenuManager> Menus
	{
		get { return MainManager.Menus; }
	}

	public Camera MenuCamera
	{
		get { return MainManager.MenuCamera; }
	}

	public MenuTransitionManager TransitionManager
	{
		get { return MainManager.TransitionManager; }
	}

	public bool IsActive
	{
		get { return MenuManager != null && MenuManager.IsActive; }
	}

	/// <summary>
	/// How many times this menu has been loaded, the current load included.
	/// </summary>
	public int OnLoadCounter
	{
		get { return MenuManager.OnLoadCounter; }
	}

	#endregion

	#region Virtual methods

	/// <summary>
	/// Called once, when the menu is registered, after its elements were initialized.
	/// </summary>
	public virtual void Initialize()
	{
	}

	/// <summary>
	/// Called each time the menu is added to the active menus.
	/// </summary>
	public virtual void OnLoad()
	{
	}

	/// <summary>
	/// Called each time the menu leaves the active menus.
	/// </summary>
	public virtual void OnUnload()
	{
	}

	public virtual void BeforeTransition(bool isDestination)
	{
	}

	public virtual void AfterTransition(bool isDestination)
	{
	}

	/// <summary>
	/// An event an element of this menu took, or a special event an element sent.
	/// </summary>
	public virtual void OnMenuEvent(MenuElement element, MenuEvent evt)
	{
	}

	/// <summary>
	/// An event no element took, such as the back key.
	/// </summary>
	public virtual void OnUncaughtEvent(MenuEvent evt)
	{
	}

	public virtual void AfterTranslation(Language language)
	{
	}

	#endregion

	#region Public methods

	/// <summary>
	/// Translates the menu if the language changed since its last translation.
	/// </summary>
	public void Translate()
	{
		MenuManager.Translate(false);
	}

	public void Translate(bool force)
	{
		MenuManager.Translate(force);
	}

	public List<T> FindElements<T>() where T : MenuElement
	{
		List<T> result = new List<T>();
		foreach (MenuElement element in GetComponentsInChildren<MenuElement>(true))
		{
			T typed = element as T;
			if (typed != null)
			{
				result.Add(typed);
			}
		}
		return result;
	}

	public DialogWindow ShowDialog(string text, DialogDelegate onFinish, params int[] buttons)
	{
		return MainManager.ShowDialog(text, onFinish, buttons);
	}

	public DialogWindow ShowInfoDialog(string text)
	{
		return MainManager.ShowInfoDialog(text);
	}

	#endregion
}
