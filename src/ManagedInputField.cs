/*
 * Implements a menu element that groups several InputFields behind an open button and an OK
 * button, and draws each field's text through a replacement text mesh or a row of password dots.
 * ProcessThisInput routes menu events from those buttons and fields to StartInput, FinishInput or
 * a redraw of one field, and returns an Operation for the caller to act on. SetVisible switches
 * the screen colorize effect, icons, description and every field's display together. Three pieces
 * of state drive all drawing: isVisible (open now), wasVisible (opened at least once since Reset)
 * and currentInputNumber (index of the active field, or -1).
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ManagedInputField : MenuElement
{
	/// <summary>
	/// Inspector data for one field; dots holds the dot objects currently drawn for it and is
	/// emptied by DeletePasswordDots.
	/// </summary>
	[Serializable]
	public class InputFieldInfo
	{
		public InputField Field;

		public GameObject Background;

		public tk2dTextMesh ReplaceText;

		public int InitReplaceTextId;

		[NonSerialized]
		public List<GameObject> dots = new List<GameObject>();
	}

	public enum Operation
	{
		OkButton,
		Closed,
		None,
		Open
	}

	private bool wasVisible;

	private bool isVisible;

	private int currentInputNumber = -1;

	public InputFieldInfo[] Inputs;

	public ProcedurallyAnimatedButton Button;

	public ProcedurallyAnimatedButton OkButton;

	public tk2dTextMesh DescriptionText;

	public int ClosedDescriptionId;

	public int OpenDescriptionId;

	public GameObject ClosedIcon;

	public GameObject OpenIcon;

	public GameObject Separator;

	public GameObject PasswordDot;

	/// <summary>
	/// Starts hidden and turns off each field's own event response so its events go through
	/// ProcessThisInput; when a replacement mesh exists the field's own text renderer is hidden and
	/// the placeholder text is shown if its id is above zero.
	/// </summary>
	public override void Initialize()
	{
		SetVisible(false);
		foreach (InputFieldInfo inputFieldInfo in Inputs)
		{
			inputFieldInfo.Field.ResponseForEvents = false;
			if ((bool)inputFieldInfo.ReplaceText)
			{
				inputFieldInfo.Field.textProvider.renderer.enabled = false;
				if (inputFieldInfo.InitReplaceTextId > 0)
				{
					inputFieldInfo.ReplaceText.text = LanguageManager.Instance.Text[inputFieldInfo.InitReplaceTextId];
				}
			}
		}
	}

	/// <summary>
	/// Special value 2 from Button opens input at the first field; Button is matched by name, but
	/// OkButton is matched by reference.
	/// </summary>
	public Operation ProcessThisInput(TouchMenuManager manager, MenuElement element, MenuEvent evt)
	{
		Operation result = Operation.None;
		if (element.name == Button.name)
		{
			if (evt.Type == MenuEventType.Special)
			{
				switch (evt.SpecialValue)
				{
				case 2:
					result = Operation.Open;
					StartInput();
					break;
				}
			}
		}
		if (element == OkButton && evt.Type == MenuEventType.Special && evt.SpecialValue == 2)
		{
			// With no active field, OK only reports a confirm if the panel was opened before and
			// some field has text; otherwise it opens input.
			if (currentInputNumber == -1)
			{
				if (wasVisible && HasAnyFieldContent())
				{
					return Operation.OkButton;
				}
				result = Operation.Open;
				StartInput();
			}
			else
			{
				// Runs as a scheduled task, and lastOne is computed when the task runs; with two
				// inputs and index 1, lastOne is true, so typing stops and OK is clicked.
				Scheduler.Instance.AddTaskAtFrame(0, delegate
				{
					bool lastOne = currentInputNumber + 1 >= Inputs.Length;
					Inputs[currentInputNumber].Field.StopTyping();
					if (lastOne && (bool)OkButton)
					{
						OkButton.SimulateClick();
					}
				});
			}
		}
		// For a field's special event, 2 means its text changed and 0 means editing ended.
		for (int i = 0; i < Inputs.Length; i++)
		{
			if (element.name == Inputs[i].Field.name && evt.Type == MenuEventType.Special)
			{
				switch (evt.SpecialValue)
				{
				case 2:
					OnInputChanged(element as InputField);
					break;
				case 0:
					FinishInput();
					// Only ending the last field reports OkButton, unless that field was canceled;
					// ending any earlier field reports Closed.
					if (i == Inputs.Length - 1)
					{
						return (!Inputs[i].Field.WasCanceled) ? Operation.OkButton : Operation.Closed;
					}
					return Operation.Closed;
				}
			}
		}
		return result;
	}

	public void StartInput()
	{
		SetVisible(true);
		Inputs[0].Field.StartTyping();
		currentInputNumber = 0;
		AfterInputStarted();
	}

	/// <summary>
	/// When several fields share the name, the last match wins; an unknown name changes nothing.
	/// </summary>
	public void StartInput(string inputName)
	{
		int inputIndex = -1;
		for (int i = 0; i < Inputs.Length; i++)
		{
			if (Inputs[i].Field.name == inputName)
			{
				inputIndex = i;
			}
		}
		if (inputIndex != -1)
		{
			SetVisible(true);
			Inputs[inputIndex].Field.StartTyping();
			currentInputNumber = inputIndex;
			AfterInputStarted();
		}
	}

	public void FinishInput()
	{
		currentInputNumber = -1;
		SetVisible(false);
	}

	public void OnInputChanged(InputField input)
	{
		foreach (InputFieldInfo inputFieldInfo in Inputs)
		{
			if (inputFieldInfo.Field == input)
			{
				FillInput(inputFieldInfo);
			}
		}
	}

	public bool IsVisible()
	{
		return isVisible;
	}

	/// <summary>
	/// The closed icon is on while open, or after being opened when some field has text.
	/// </summary>
	public bool HasUnconfirmedChanges()
	{
		return ClosedIcon.renderer.enabled;
	}

	/// <summary>
	/// Clearing wasVisible takes effect at the next SetVisible or FillInput, where closed fields
	/// fall back to placeholders.
	/// </summary>
	public void Reset()
	{
		wasVisible = false;
	}

	/// <summary>
	/// wasVisible and isVisible are updated before the helpers because SetElementsVisible,
	/// SetInputsVisible and FillInput read them.
	/// </summary>
	private void SetVisible(bool visible)
	{
		ScreenColorize screenColorize = UnityEngine.Object.FindObjectOfType(typeof(ScreenColorize)) as ScreenColorize;
		screenColorize.SetEnabled(visible);
		if (visible)
		{
			wasVisible = true;
		}
		isVisible = visible;
		SetElementsVisible(visible);
		SetDescription(visible);
		SetInputsVisible(visible);
	}

	private void SetElementsVisible(bool visible)
	{
		// Example: closed after typing "abc" gives visible false, wasVisible true, hasContent
		// true, so the closed icon and separator show and the open icon hides.
		bool hasContent = HasAnyFieldContent();
		if ((bool)ClosedIcon)
		{
			ClosedIcon.renderer.enabled = visible || (wasVisible && hasContent);
		}
		if ((bool)OpenIcon)
		{
			OpenIcon.renderer.enabled = !(visible || (wasVisible && hasContent));
		}
		if ((bool)Separator)
		{
			Separator.renderer.enabled = visible || (wasVisible && hasContent);
		}
	}

	private void SetDescription(bool visible)
	{
		if ((bool)DescriptionText)
		{
			DescriptionText.text = LanguageManager.Instance.Text[visible ? OpenDescriptionId : ClosedDescriptionId];
			DescriptionText.Commit();
		}
	}

	public void RefreshDescription()
	{
		SetDescription(isVisible);
	}

	private void SetInputsVisible(bool visible)
	{
		bool hasContent = HasAnyFieldContent();
		foreach (InputFieldInfo inputFieldInfo in Inputs)
		{
			if ((bool)inputFieldInfo.Background)
			{
				inputFieldInfo.Background.renderer.enabled = visible || (wasVisible && hasContent);
			}
			FillInput(inputFieldInfo);
		}
	}

	/// <summary>
	/// Shows the real text, or dots for a password, while open or when the field has text after
	/// having been opened; otherwise shows dots or the placeholder.
	/// </summary>
	private void FillInput(InputFieldInfo info)
	{
		DeletePasswordDots(info);
		if ((wasVisible && !string.IsNullOrEmpty(info.Field.textProvider.GetComponent<tk2dTextMesh>().text)) || isVisible)
		{
			if (info.Field.Password)
			{
				info.ReplaceText.renderer.enabled = false;
				UpdatePasswordDots(info);
			}
			else
			{
				info.ReplaceText.renderer.enabled = true;
				info.ReplaceText.text = info.Field.textProvider.GetComponent<tk2dTextMesh>().text;
				info.ReplaceText.Commit();
			}
			return;
		}
		// Reached while closed when the panel was never opened or the field's text mesh is empty.
		if (info.Field.Password)
		{
			info.ReplaceText.renderer.enabled = false;
			UpdatePasswordDots(info);
			return;
		}
		info.ReplaceText.renderer.enabled = true;
		// Without a placeholder id the field's own text is shown instead.
		if (info.InitReplaceTextId > 0)
		{
			info.ReplaceText.text = LanguageManager.Instance.Text[info.InitReplaceTextId];
		}
		else
		{
			info.ReplaceText.text = info.Field.textProvider.GetComponent<tk2dTextMesh>().text;
		}
		info.ReplaceText.Commit();
	}

	/// <summary>
	/// Creates one dot per character, parented to this element and sized to 45% of the background
	/// height; the first aligns to the text's left edge and background, each later one is placed
	/// against the previous dot.
	/// </summary>
	private void UpdatePasswordDots(InputFieldInfo info)
	{
		DeletePasswordDots(info);
		for (int i = 0; i < info.Field.textProvider.Text.Length; i++)
		{
			GameObject dot = UnityEngine.Object.Instantiate(PasswordDot) as GameObject;
			dot.transform.parent = base.transform;
			Vector3 localPosition = dot.transform.localPosition;
			localPosition.z = -0.2f;
			dot.transform.localPosition = localPosition;
			PositionHelper.AdjustSizePerserveAspect(dot, info.Background, Axis.Y, 0.45f, Axis.X, Axis.Y);
			if (info.dots.Count > 0)
			{
				PositionHelper.AdjustElement(dot, PositionHelper.Left, info.dots[info.dots.Count - 1], new Vector3(1.1f, 0.5f, 0f), Axis.X, Axis.Y);
			}
			else
			{
				PositionHelper.AdjustElement(dot, PositionHelper.Left, info.Field.textProvider.gameObject, PositionHelper.Left, Axis.X);
				PositionHelper.AdjustElement(dot, PositionHelper.Left, info.Background, PositionHelper.Left, Axis.Y);
			}
			info.dots.Add(dot);
			// The span from the first dot's left edge to the last dot's right edge, plus one dot
			// width, is checked after adding, so the dot that passes MaxLineLength is kept and the
			// rest are skipped.
			if (Mathf.Abs(info.dots[0].renderer.bounds.min.x - info.dots[info.dots.Count - 1].renderer.bounds.max.x) + dot.renderer.bounds.size.x > info.Field.MaxLineLength)
			{
				break;
			}
		}
	}

	private void DeletePasswordDots(InputFieldInfo info)
	{
		foreach (GameObject dot in info.dots)
		{
			UnityEngine.Object.Destroy(dot);
		}
		info.dots.Clear();
	}

	private bool HasAnyFieldContent()
	{
		foreach (InputFieldInfo inputFieldInfo in Inputs)
		{
			if (!string.IsNullOrEmpty(inputFieldInfo.Field.Text))
			{
				return true;
			}
		}
		return false;
	}

	private void AfterInputStarted()
	{
		if ((bool)OkButton)
		{
		}
	}
}
