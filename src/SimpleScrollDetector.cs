using UnityEngine;

/// <summary>
/// Touch area that measures a drag: whether a finger is down on it, how long the drag has lasted
/// and how far it has moved on the screen in pixels.
/// </summary>
public class SimpleScrollDetector : MenuElement
{
	#region Fields

	private int pressId;

	private float pressTime;

	#endregion

	#region Properties

	public bool IsPressed { get; private set; }

	/// <summary>
	/// Seconds from the press to the last move or the release.
	/// </summary>
	public float FullTime { get; private set; }

	public Vector2 FullScreenMoveDelta { get; private set; }

	#endregion

	#region MenuElement members

	public override bool CheckEvent(MenuEvent e)
	{
		return CheckHeldPress(e, IsPressed, pressId);
	}

	public override void ProcessEvent(MenuEvent e)
	{
		switch (e.Type)
		{
		case MenuEventType.Press:
			IsPressed = true;
			pressId = e.Id;
			pressTime = Time.time;
			FullTime = 0f;
			FullScreenMoveDelta = Vector2.zero;
			break;
		case MenuEventType.Move:
			FullTime = Time.time - pressTime;
			FullScreenMoveDelta += new Vector2(e.DX, e.DY);
			break;
		case MenuEventType.Release:
			IsPressed = false;
			FullTime = Time.time - pressTime;
			FullScreenMoveDelta += new Vector2(e.DX, e.DY);
			break;
		}
	}

	#endregion
}
