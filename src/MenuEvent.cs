using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One event of the menu input: a touch (press, move, release), the device back key, or a special
/// event a MenuElement sends about itself. SpecialValue is meaningful only for Special events:
/// 0 = focus lost / typing ended, 1 = press / drag start / selection changed, 2 = click, 3 = drag
/// release / typing started.
/// </summary>
public class MenuEvent
{
	#region Nested types

	/// <summary>
	/// Names of the special values.
	/// </summary>
	public enum MenuType
	{
		CLICK = 2
	}

	#endregion

	#region Fields

	public MenuEventType Type;

	public int SpecialValue;

	/// <summary>
	/// Finger id of the touch; -1 for the back key.
	/// </summary>
	public int Id;

	/// <summary>
	/// Touch position in the world space of the menu camera.
	/// </summary>
	public Vector3 WorldPosition;

	/// <summary>
	/// Screen movement of the touch since the last frame, in pixels.
	/// </summary>
	public float DX;

	public float DY;

	/// <summary>
	/// Elements of the menu that accepted the event.
	/// </summary>
	public List<MenuElement> Receivers = new List<MenuElement>();

	#endregion

	#region Constructors

	public MenuEvent(MenuEventType type)
	{
		Type = type;
		Id = -1;
	}

	#endregion
}
