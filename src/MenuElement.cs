using UnityEngine;

/// <summary>
/// Base of every touch widget of a menu. The touch box is a rectangle in world units around the
/// element's position: its centre is offset by (TouchBoxX, TouchBoxY) and it spans TouchBoxWidth by
/// TouchBoxHeight. The owning TouchMenuManager asks CheckEvent whether the element takes an event,
/// then hands it over with ProcessEvent.
/// </summary>
public class MenuElement : MonoBehaviour
{
	#region Fields

	/// <summary>
	/// An element that does not respond is skipped by the menu.
	/// </summary>
	public bool ResponseForEvents = true;

	public float TouchBoxX;

	public float TouchBoxY;

	public float TouchBoxWidth;

	public float TouchBoxHeight;

	#endregion

	#region Properties

	public Camera MenuCamera
	{
		get { return MainMenuManager.Instance.MenuCamera; }
	}

	#endregion

	#region Virtual methods

	public virtual void Initialize()
	{
	}

	/// <summary>
	/// By default an element takes a touch that lies in its touch box.
	/// </summary>
	public virtual bool CheckEvent(MenuEvent e)
	{
		if (e.Type != MenuEventType.Press && e.Type != MenuEventType.Move && e.Type != MenuEventType.Release)
		{
			return false;
		}

		return IsInTouchBox(e.WorldPosition.x, e.WorldPosition.y);
	}

	public virtual void ProcessEvent(MenuEvent e)
	{
	}

	#endregion

	#region Public methods

	/// <summary>
	/// The touch box becomes the bounds of the element's own renderer.
	/// </summary>
	public void GenerateTouchbox()
	{
		if (renderer != null)
		{
			GenerateTouchbox(renderer.bounds);
		}
	}

	public void GenerateTouchbox(Bounds bounds)
	{
		TouchBoxX = bounds.center.x - transform.position.x;
		TouchBoxY = bounds.center.y - transform.position.y;
		TouchBoxWidth = bounds.size.x;
		TouchBoxHeight = bounds.size.y;
	}

	/// <summary>
	/// Scales the touch box by factor, as after the element itself was scaled by it.
	/// </summary>
	public void ResizeTouchBox(float factor)
	{
		TouchBoxX *= factor;
		TouchBoxY *= factor;
		TouchBoxWidth *= factor;
		TouchBoxHeight *= factor;
	}

	public void ChangeTouchbox(float width, float height)
	{
		TouchBoxWidth = width;
		TouchBoxHeight = height;
	}

	public bool IsInTouchBox(float x, float y)
	{
		float centerX = transform.position.x + TouchBoxX;
		float centerY = transform.position.y + TouchBoxY;

		return Mathf.Abs(x - centerX) <= 0.5f * TouchBoxWidth && Mathf.Abs(y - centerY) <= 0.5f * TouchBoxHeight;
	}

	/// <summary>
	/// For an element that follows one finger: it takes a press in its touch box while it holds
	/// none, then the moves and the release of the finger that pressed it.
	/// </summary>
	protected bool CheckHeldPress(MenuEvent e, bool isPressed, int pressId)
	{
		if (e.Type == MenuEventType.Press)
		{
			return !isPressed && IsInTouchBox(e.WorldPosition.x, e.WorldPosition.y);
		}
		if (e.Type == MenuEventType.Move || e.Type == MenuEventType.Release)
		{
			return isPressed && e.Id == pressId;
		}
		return false;
	}

	/// <summary>
	/// Tells the menu that owns this element about something the element did (value as in
	/// MenuEvent). The event goes straight to the menu's OnMenuEvent.
	/// </summary>
	public void SendSpecialEvent(int value)
	{
		TouchMenuManager menu = gameObject.GetComponentInAncestor<TouchMenuManager>();
		if (menu == null || menu.EventCallback == null)
		{
			return;
		}

		MenuEvent e = new MenuEvent(MenuEventType.Special);
		e.SpecialValue = value;
		e.WorldPosition = transform.position;
		e.Receivers.Add(this);
		menu.EventCallback.OnMenuEvent(this, e);
	}

	#endregion
}
