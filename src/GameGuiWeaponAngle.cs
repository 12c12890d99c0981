/*
 * Claims touch events for an aiming control: it takes a press inside its box when not already
 * held, then follows only that pointer's moves and release.
 */
using System;
using UnityEngine;

public class GameGuiWeaponAngle : MenuElement
{
	private int pressId;
	private bool isPressed;

	public override bool CheckEvent (MenuEvent e)
	{
		Vector3 pos = e.WorldPosition;

		bool inTouchBox = IsInTouchBox(pos.x, pos.y);

		// In Moving mode only Release events get past this check, so a press already held can
		// still end.
		if(e.Type != MenuEventType.Release && GameGui.Instance.CurrentMode == GameGui.Mode.Moving)
		{
			return false;
		}

		if(e.Type == MenuEventType.Press && inTouchBox && !isPressed)
			return true;

		if(e.Type == MenuEventType.Move && isPressed && e.Id == pressId)
			return true;

		if(e.Type == MenuEventType.Release && isPressed && e.Id == pressId)
			return true;

		return false;
	}

	public override void ProcessEvent (MenuEvent e)
	{
		switch(e.Type)
		{
		case MenuEventType.Press:
			isPressed = true;
			pressId = e.Id;
			break;
		case MenuEventType.Release:
			isPressed = false;
			break;
		default:
			break;
		}
	}
}
