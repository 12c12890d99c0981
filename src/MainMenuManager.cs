using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Owns every menu. Menus register themselves by name in Menus; the active ones form a stack whose
/// last entry is the top menu. Each frame the touches of the menu input layer become MenuEvents: a
/// press goes to the active menus from the top down until one of them takes it, and that menu then
/// owns the touch's moves and release. The back key goes to the top menu. Input stops while
/// EnableInput is off, a menu change runs or a loading overlay is shown, and a menu with
/// BlockInput set is skipped. A shown dialog keeps the presses from the menus below it.
/// </summary>
public class MainMenuManager : MonoBehaviour
{
	#region Fields

	public Camera MenuCamera;

	/// <summary>
	/// The dialog windows ShowDialog can use, by index (0 is the common one).
	/// </summary>
	public DialogWindow[] dialogs;

	/// <summary>
	/// While false, no menu receives input.
	/// </summary>
	public bool EnableInput = true;

	private Dictionary<string, TouchMenuManager> menus = new Dictionary<string, TouchMenuManager>();

	private List<TouchMenuManager> activeMenus = new List<TouchMenuManager>();

	/// <summary>
	/// The menu each touch in progress belongs to, by finger id.
	/// </summary>
	private Dictionary<int, TouchMenuManager> touchOwners = new Dictionary<int, TouchMenuManager>();

	private MenuTransitionManager transitionManager;

	private bool hasTranslatedLanguage;

	private Language translatedLanguage;

	#endregion

	#region Events

	public event ActionDelegate<TouchMenuManager> OnMenuLoaded;

	public event ActionDelegate<TouchMenuManager> OnMenuUnloaded;

	#endregion

	#region Properties

	public static MainMenuManager Instance { get; private set; }

	public Dictionary<string, TouchMenuManager> Menus
	{
		get { return menus; }
	}

	public TouchMenuManager TopMenu
	{
		get { return activeMenus.Count > 0 ? activeMenus[activeMenus.Count - 1] : null; }
	}

	public string TopMenuName
	{
		get { return TopMenu != null ? TopMenu.name : null; }
	}

	/// <summary>
	/// The top menu before the last SetActiveMenu.
	/// </summary>
	public string PreviousMenu { get; private set; }

	public MenuTransitionManager TransitionManager
	{
		get
		{
			if (transitionManager == null)
			{
				transitionManager = GetComponent<MenuTransitionManager>();
			}
			return transitionManager;
		}
	}

	#endregion

	#region MonoBehaviour members

	public void Awake()
	{
		Instance = this;

		if (MenuCamera == null)
		{
			MenuCamera = camera;
		}
	}

	public void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public void Update()
	{
		TranslateActiveMenusIfNeeded();

		if (Input.GetKeyUp(KeyCode.Escape))
		{
			DispatchBack();
		}

		foreach (TouchInfo touch in TouchManager.Instance.GetTouches(InputLayer.Menu, TouchManager.PressedLastFrame))
		{
			DispatchTouch(MenuEventType.Press, touch);
		}
		foreach (TouchInfo touch in TouchManager.Instance.GetTouches(InputLayer.Menu, TouchManager.MovedLastFrame))
		{
			DispatchTouch(MenuEventType.Move, touch);
		}
		foreach (TouchInfo touch in TouchManager.Instance.GetTouches(InputLayer.Menu, TouchManager.ReleasedLastFrame))
		{
			DispatchTouch(MenuEventType.Release, touch);
		}
	}

	#endregion

	#region Menu list

	/// <summary>
	/// Puts the menu on top of the active menus and loads it. A menu that is already active only
	/// moves to the top.
	/// </summary>
	public void AddActiveMenu(string menuName)
	{
		TouchMenuManager menu = GetMenu(menuName);
		if (menu == null)
		{
			return;
		}

		if (menu.IsActive)
		{
			activeMenus.Remove(menu);
			activeMenus.Add(menu);
			return;
		}

		activeMenus.Add(menu);
		menu.IsActive = true;
		menu.Load();

		if (OnMenuLoaded != null)
		{
			OnMenuLoaded(menu);
		}
	}

	public void CloseMenu(string menuName)
	{
		TouchMenuManager menu;
		if (menus.TryGetValue(menuName, out menu) && menu.IsActive)
		{
			Close(menu);
		}
	}

	/// <summary>
	/// Closes every active menu, the top one first.
	/// </summary>
	public void ClearActiveMenus()
	{
		while (activeMenus.Count > 0)
		{
			Close(activeMenus[activeMenus.Count - 1]);
		}
	}

	/// <summary>
	/// Makes the menu the only active one. A dialog that is shown stays open above it.
	/// </summary>
	public void SetActiveMenu(string menuName)
	{
		PreviousMenu = TopScreenName;

		List<TouchMenuManager> dialogsShown = new List<TouchMenuManager>();
		for (int i = activeMenus.Count - 1; i >= 0; i--)
		{
			if (i >= activeMenus.Count)
			{
				continue;
			}
			if (IsDialog(activeMenus[i]))
			{
				dialogsShown.Insert(0, activeMenus[i]);
			}
			else
			{
				Close(activeMenus[i]);
			}
		}

		AddActiveMenu(menuName);
		foreach (TouchMenuManager dialog in dialogsShown)
		{
			activeMenus.Remove(dialog);
			activeMenus.Add(dialog);
		}
	}

	/// <summary>
	/// The active menu at the index, counted from the bottom, or null.
	/// </summary>
	public TouchMenuManager GetMenuFromActiveMenusList(int index)
	{
		return (index >= 0 && index < activeMenus.Count) ? activeMenus[index] : null;
	}

	/// <summary>
	/// Hands every touch in progress to the menu; null drops the rest of those touches.
	/// </summary>
	public void SetMenuOwners(TouchMenuManager menu)
	{
		foreach (int id in new List<int>(touchOwners.Keys))
		{
			touchOwners[id] = menu;
		}
	}

	#endregion

	#region Dialogs

	public DialogWindow ShowDialog(string text, DialogDelegate onFinish, params int[] buttons)
	{
		return ShowDialog(DialogWindowType.OKDialog, text, onFinish, buttons);
	}

	/// <summary>
	/// Shows the text with the buttons in the dialog window of that index; onFinish (may be null)
	/// gets the id of the button pressed.
	/// </summary>
	public DialogWindow ShowDialog(int dialogIndex, string text, DialogDelegate onFinish, params int[] buttons)
	{
		if (dialogs == null || dialogIndex < 0 || dialogIndex >= dialogs.Length || dialogs[dialogIndex] == null)
		{
			Debug.LogError("MainMenuManager: no dialog window " + dialogIndex + " for: " + text);
			return null;
		}
		return dialogs[dialogIndex].Show(text, onFinish, buttons);
	}

	public DialogWindow ShowInfoDialog(string text)
	{
		return ShowDialog(text, null, DialogWindow.DIALOG_OK);
	}

	#endregion

	#region Internal methods

	/// <summary>
	/// The top active menu that is not a dialog.
	/// </summary>
	internal string TopScreenName
	{
		get
		{
			for (int i = activeMenus.Count - 1; i >= 0; i--)
			{
				if (!IsDialog(activeMenus[i]))
				{
					return activeMenus[i].name;
				}
			}
			return null;
		}
	}

	internal void Unregister(TouchMenuManager menu)
	{
		TouchMenuManager registered;
		if (menus.TryGetValue(menu.name, out registered) && registered == menu)
		{
			menus.Remove(menu.name);
		}
		activeMenus.Remove(menu);
		foreach (int id in new List<int>(touchOwners.Keys))
		{
			if (touchOwners[id] == menu)
			{
				touchOwners.Remove(id);
			}
		}
	}

	#endregion

	#region Private methods

	private static bool IsDialog(TouchMenuManager menu)
	{
		return menu.EventCallback is DialogWindow;
	}

	private TouchMenuManager GetMenu(string menuName)
	{
		TouchMenuManager menu;
		if (menuName == null || !menus.TryGetValue(menuName, out menu))
		{
			Debug.LogError("MainMenuManager: unknown menu " + menuName);
			return null;
		}
		return menu;
	}

	private void Close(TouchMenuManager menu)
	{
		activeMenus.Remove(menu);
		menu.IsActive = false;
		menu.Unload();

		if (OnMenuUnloaded != null)
		{
			OnMenuUnloaded(menu);
		}
	}

	/// <summary>
	/// A language change translates the menus that are active.
	/// </summary>
	private void TranslateActiveMenusIfNeeded()
	{
		Language language = LanguageManager.Instance.CurrentLanguage;
		if (hasTranslatedLanguage && translatedLanguage == language)
		{
			return;
		}

		hasTranslatedLanguage = true;
		translatedLanguage = language;
		foreach (TouchMenuManager menu in new List<TouchMenuManager>(activeMenus))
		{
			menu.Translate(false);
		}
	}

	private bool IsInputEnabled()
	{
		if (!EnableInput)
		{
			return false;
		}
		if (TransitionManager != null && TransitionManager.IsChanging)
		{
			return false;
		}
		return Loading.Instance == null || !Loading.Instance.IsEnabled;
	}

	private void DispatchBack()
	{
		if (!IsInputEnabled())
		{
			return;
		}

		TouchMenuManager menu = TopMenu;
		if (menu == null || menu.BlockInput)
		{
			return;
		}

		MenuEvent e = new MenuEvent(MenuEventType.Back);
		if (!menu.HandleEvent(e))
		{
			menu.HandleUncaughtEvent(e);
		}
	}

	private void DispatchTouch(MenuEventType type, TouchInfo touch)
	{
		bool enabled = IsInputEnabled();

		MenuEvent e = new MenuEvent(type);
		e.Id = touch.Id;
		e.DX = touch.DeltaFromLastFrame.x;
		e.DY = touch.DeltaFromLastFrame.y;
		if (MenuCamera != null)
		{
			e.WorldPosition = MenuCamera.ScreenToWorldPoint(new Vector3(touch.Position.x, touch.Position.y, 0f));
		}

		if (type == MenuEventType.Press)
		{
			touchOwners.Remove(touch.Id);
			if (enabled)
			{
				DispatchPress(e);
			}
			return;
		}

		TouchMenuManager owner;
		if (!touchOwners.TryGetValue(touch.Id, out owner))
		{
			return;
		}
		if (type == MenuEventType.Release)
		{
			touchOwners.Remove(touch.Id);
		}

		if (enabled && owner != null && owner.IsActive && !owner.BlockInput)
		{
			owner.HandleEvent(e);
		}
	}

	/// <summary>
	/// The first active menu from the top that takes the press owns the touch. Presses no menu
	/// takes go to the top menu as uncaught.
	/// </summary>
	private void DispatchPress(MenuEvent e)
	{
		TouchMenuManager topMenu = TopMenu;

		for (int i = activeMenus.Count - 1; i >= 0; --i)
		{
			if (i >= activeMenus.Count)
			{
				continue;
			}
			TouchMenuManager menu = activeMenus[i];
			if (!menu.BlockInput && menu.HandleEvent(e))
			{
				touchOwners[e.Id] = menu;
				return;
			}
			// A dialog is modal: nothing below it gets the press.
			if (IsDialog(menu))
			{
				break;
			}
		}

		if (topMenu != null && !topMenu.BlockInput && topMenu.IsActive)
		{
			topMenu.HandleUncaughtEvent(e);
		}
	}

	#endregion
}
