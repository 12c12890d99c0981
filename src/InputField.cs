using UnityEngine;

/// <summary>
/// Text field of the menus, typed into through the device keyboard. The typed text is shown by
/// the text mesh on the field's object, as dots when Password is set. Special events: 1 when the
/// field is tapped, 3 when typing starts, 2 when the text changes, 0 when typing ends.
/// </summary>
public class InputField : MenuElement
{
	#region Constants

	private const char PasswordCharacter = '*';

	#endregion

	#region Fields

	public bool Password;

	/// <summary>
	/// Widest the shown text may be, in world units; longer text ends with dots.
	/// </summary>
	public float MaxLineLength = float.MaxValue;

	private string text = string.Empty;

	private bool fitText;

	private bool isTyping;

	private TouchScreenKeyboard keyboard;

	#endregion

	#region Properties

	public string Text
	{
		get { return text; }
	}

	/// <summary>
	/// True when the last typing was ended by cancelling the keyboard.
	/// </summary>
	public bool WasCanceled { get; private set; }

	/// <summary>
	/// What shows the text: the field itself, whose object carries the text mesh.
	/// </summary>
	public InputField textProvider
	{
		get { return this; }
	}

	#endregion

	#region MonoBehaviour members

	public void Update()
	{
		if (!isTyping || keyboard == null)
		{
			return;
		}

		string typed = keyboard.text ?? string.Empty;
		if (typed != text)
		{
			SetText(typed, true);
		}

		if (keyboard.done || keyboard.wasCanceled || !keyboard.active)
		{
			WasCanceled = keyboard.wasCanceled;
			FinishTyping();
		}
	}

	#endregion

	#region MenuElement members

	public override bool CheckEvent(MenuEvent e)
	{
		return e.Type == MenuEventType.Press && IsInTouchBox(e.WorldPosition.x, e.WorldPosition.y);
	}

	public override void ProcessEvent(MenuEvent e)
	{
		if (e.Type == MenuEventType.Press && !isTyping)
		{
			SendSpecialEvent(1);
			StartTyping();
		}
	}

	#endregion

	#region Public methods

	public void SetText(string newText)
	{
		SetText(newText, false, false);
	}

	public void SetText(string newText, bool notify)
	{
		SetText(newText, notify, false);
	}

	/// <summary>
	/// notify sends special value 2 as typing does; fit ends the shown text with dots when it is
	/// wider than MaxLineLength.
	/// </summary>
	public void SetText(string newText, bool notify, bool fit)
	{
		text = newText ?? string.Empty;
		fitText = fit;
		if (keyboard != null && isTyping)
		{
			keyboard.text = text;
		}
		RefreshText();

		if (notify)
		{
			SendSpecialEvent(2);
		}
	}

	/// <summary>
	/// Shows the text again, e.g. after Password changed.
	/// </summary>
	public void RefreshText()
	{
		tk2dTextMesh mesh = GetComponent<tk2dTextMesh>();
		if (mesh == null)
		{
			return;
		}

		mesh.text = Password ? new string(PasswordCharacter, text.Length) : text;
		mesh.Commit();
		if (fitText && MaxLineLength < float.MaxValue)
		{
			TextHelper.EndWithDotsIfNeeded(mesh, MaxLineLength);
		}
	}

	/// <summary>
	/// Opens the keyboard on the field's text.
	/// </summary>
	public void StartTyping()
	{
		WasCanceled = false;
		isTyping = true;
		keyboard = TouchScreenKeyboard.Open(text, TouchScreenKeyboardType.Default, false, false, Password);
		SendSpecialEvent(3);
	}

	/// <summary>
	/// Closes the keyboard and keeps the text typed so far.
	/// </summary>
	public void StopTyping()
	{
		if (!isTyping)
		{
			return;
		}
		FinishTyping();
	}

	#endregion

	#region Private methods

	private void FinishTyping()
	{
		isTyping = false;
		if (keyboard != null)
		{
			keyboard.active = false;
			keyboard = null;
		}
		SendSpecialEvent(0);
	}

	#endregion
}
