using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One menu: the MenuElements under this object and the MenuEventCallback beside it. It registers
/// itself in MainMenuManager.Menus under its object's name. MainMenuManager hands it the touch
/// events while it is active; an event goes to every element that takes it (CheckEvent, then
/// ProcessEvent) and then, for each of them, to the callback's OnMenuEvent.
/// </summary>
public class TouchMenuManager : MonoBehaviour
{
	#region Fields

	private MenuEventCallback eventCallback;

	private Dictionary<string, MenuElement> elementMap;

	private ImmutableDictionary<string, MenuElement> elements;

	private bool isInitialized;

	private bool isTranslated;

	private Language translatedLanguage;

	#endregion

	#region Properties

	public MenuEventCallback EventCallback
	{
		get
		{
			if (eventCallback == null)
			{
				eventCallback = GetComponent<MenuEventCallback>();
			}
			return eventCallback;
		}
	}

	/// <summary>
	/// The menu's elements by object name.
	/// </summary>
	public ImmutableDictionary<string, MenuElement> Elements
	{
		get
		{
			if (elements == null)
			{
				RetrieveElements();
			}
			return elements;
		}
	}

	/// <summary>
	/// True while the menu is in MainMenuManager's list of active menus.
	/// </summary>
	public bool IsActive { get; internal set; }

	/// <summary>
	/// A blocked menu receives no input.
	/// </summary>
	public bool BlockInput { get; set; }

	/// <summary>
	/// How many times the menu has been loaded.
	/// </summary>
	internal int OnLoadCounter { get; private set; }

	#endregion

	#region MonoBehaviour members

	public void Start()
	{
		Register();
	}

	public void OnDestroy()
	{
		if (MainMenuManager.Instance != null)
		{
			MainMenuManager.Instance.Unregister(this);
		}
	}

	#endregion

	#region Public methods

	/// <summary>
	/// Collects the MenuElements under this object again, after elements were added or removed.
	/// </summary>
	public void RetrieveElements()
	{
		Dictionary<string, MenuElement> found = new Dictionary<string, MenuElement>();
		foreach (MenuElement element in GetComponentsInChildren<MenuElement>(true))
		{
			if (!found.ContainsKey(element.name))
			{
				found.Add(element.name, element);
			}
		}
		elementMap = found;
		elements = new ImmutableDictionary<string, MenuElement>(found);
	}

	/// <summary>
	/// Runs the callback's AfterTranslation when the language changed since the menu was last
	/// translated, or always when force is set.
	/// </summary>
	public void Translate(bool force)
	{
		Language language = LanguageManager.Instance.CurrentLanguage;
		if (!force && isTranslated && translatedLanguage == language)
		{
			return;
		}

		isTranslated = true;
		translatedLanguage = language;
		if (EventCallback != null)
		{
			EventCallback.AfterTranslation(language);
		}
	}

	public void BeforeTransition(bool isDestination)
	{
		if (EventCallback != null)
		{
			EventCallback.BeforeTransition(isDestination);
		}
	}

	#endregion

	#region Internal methods

	/// <summary>
	/// Puts the menu in MainMenuManager.Menus under its name and initializes it once: the elements
	/// first, then the callback.
	/// </summary>
	internal void Register()
	{
		if (MainMenuManager.Instance == null)
		{
			return;
		}

		MainMenuManager.Instance.Menus[name] = this;

		if (isInitialized)
		{
			return;
		}
		isInitialized = true;

		RetrieveElements();
		foreach (MenuElement element in GetComponentsInChildren<MenuElement>(true))
		{
			element.Initialize();
		}
		if (EventCallback != null)
		{
			EventCallback.Initialize();
		}
	}

	internal void AfterTransition(bool isDestination)
	{
		if (EventCallback != null)
		{
			EventCallback.AfterTransition(isDestination);
		}
	}

	internal void Load()
	{
		OnLoadCounter++;
		if (EventCallback != null)
		{
			EventCallback.OnLoad();
		}
	}

	internal void Unload()
	{
		if (EventCallback != null)
		{
			EventCallback.OnUnload();
		}
	}

	/// <summary>
	/// Gives the event to the elements that take it; returns false when none does.
	/// </summary>
	internal bool HandleEvent(MenuEvent e)
	{
		if (elementMap == null)
		{
			RetrieveElements();
		}

		List<MenuElement> receivers = new List<MenuElement>();
		foreach (MenuElement element in new List<MenuElement>(elementMap.Values))
		{
			if (element != null && element.ResponseForEvents && element.gameObject.active && element.CheckEvent(e))
			{
				receivers.Add(element);
			}
		}

		if (receivers.Count == 0)
		{
			return false;
		}

		e.Receivers = receivers;
		foreach (MenuElement element in receivers)
		{
			element.ProcessEvent(e);
		}
		foreach (MenuElement element in receivers)
		{
			if (EventCallback != null)
			{
				EventCallback.OnMenuEvent(element, e);
			}
		}
		return true;
	}

	internal void HandleUncaughtEvent(MenuEvent e)
	{
		if (EventCallback != null)
		{
			EventCallback.OnUncaughtEvent(e);
		}
	}

	#endregion
}
