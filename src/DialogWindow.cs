using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A dialog is a menu of its own: Show puts the text and the buttons named by the button ids on
/// the window and adds it on top of the active menus, where it keeps presses from the menus below.
/// A click on one of its buttons closes it and hands the button's id to the callback.
/// </summary>
public class DialogWindow : MenuEventCallback
{
	#region Constants

	public const int DIALOG_BUTTON_1 = 0;

	public const int DIALOG_BUTTON_2 = 1;

	public const int DIALOG_OK = 2;

	#endregion

	#region Fields

	public tk2dTextMesh Text;

	/// <summary>
	/// Shade behind the window.
	/// </summary>
	public GameObject Background;

	/// <summary>
	/// The window's buttons by id: DIALOG_BUTTON_1, DIALOG_BUTTON_2, DIALOG_OK.
	/// </summary>
	public ProcedurallyAnimatedButton[] Buttons = new ProcedurallyAnimatedButton[0];

	/// <summary>
	/// The buttons shown now, in the order of the ids given to Show.
	/// </summary>
	protected List<ProcedurallyAnimatedButton> buttons = new List<ProcedurallyAnimatedButton>();

	private DialogDelegate onFinish;

	#endregion

	#region Properties

	public bool IsShown { get; private set; }

	public bool BlockInput
	{
		get { return MenuManager.BlockInput; }
		set { MenuManager.BlockInput = value; }
	}

	/// <summary>
	/// A button press counts only while the dialog is shown and takes input.
	/// </summary>
	public bool CanRespond
	{
		get { return IsShown && !BlockInput; }
	}

	#endregion

	#region Public methods

	public virtual DialogWindow Show(string text, DialogDelegate onFinish, int[] buttons)
	{
		this.onFinish = onFinish;

		if (Text != null)
		{
			Text.text = text;
			Text.Commit();
		}
		AfterSetText();

		SetButtons(buttons ?? new int[0]);
		EmplaceButtons();

		if (!IsShown)
		{
			IsShown = true;
			MenuManager.Register();
			MainManager.AddActiveMenu(name);
		}
		return this;
	}

	/// <summary>
	/// A dialog closed with the menus (a scene change) is no longer shown and answers nobody.
	/// </summary>
	public override void OnUnload()
	{
		IsShown = false;
		onFinish = null;
	}

	public override void OnMenuEvent(MenuElement element, MenuEvent evt)
	{
		ProcedurallyAnimatedButton button = element as ProcedurallyAnimatedButton;
		if (button != null && buttons.Contains(button) && evt.Type == MenuEventType.Special && evt.SpecialValue == (int)MenuEventSpecialValue.ButtonPressed)
		{
			OnButtonPressed(Array.IndexOf(Buttons, button));
		}
	}

	#endregion

	#region Protected methods

	protected virtual void AfterSetText()
	{
	}

	/// <summary>
	/// Places the shown buttons after they were chosen and spread across the window.
	/// </summary>
	protected virtual void EmplaceButtons()
	{
	}

	/// <summary>
	/// Closes the dialog and reports the button to the callback of Show.
	/// </summary>
	protected virtual void OnButtonPressed(int button)
	{
		if (!IsShown)
		{
			return;
		}

		DialogDelegate finished = onFinish;
		onFinish = null;
		IsShown = false;
		MainManager.CloseMenu(name);

		if (finished != null)
		{
			finished(this, button);
		}
	}

	#endregion

	#region Private methods

	/// <summary>
	/// Shows the buttons of the ids, spread evenly across the window's width, and hides the rest.
	/// </summary>
	private void SetButtons(int[] ids)
	{
		buttons.Clear();
		for (int id = 0; id < Buttons.Length; id++)
		{
			if (Buttons[id] == null)
			{
				continue;
			}
			bool used = Array.IndexOf(ids, id) >= 0;
			Buttons[id].CancelPress();
			Buttons[id].gameObject.SetActiveRecursively(used);
			Buttons[id].ResponseForEvents = used;
		}

		foreach (int id in ids)
		{
			if (id >= 0 && id < Buttons.Length && Buttons[id] != null && !buttons.Contains(Buttons[id]))
			{
				buttons.Add(Buttons[id]);
			}
		}

		float width = PositionHelper.GetSize(gameObject).x;
		for (int i = 0; i < buttons.Count; i++)
		{
			Vector3 position = buttons[i].transform.position;
			position.x = transform.position.x + (i - 0.5f * (buttons.Count - 1)) * width / buttons.Count;
			buttons[i].transform.position = position;
		}
	}

	#endregion
}
