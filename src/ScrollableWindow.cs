using UnityEngine;

/// <summary>
/// Vertical scroll area. Its Elements are stacked top to bottom, edge to edge. Position is the
/// scroll in fractions of Length, the stacked height: at Position p the top of the first element
/// lies p * Length above the top of the visible area. Minimum (0) shows the start, Maximum the
/// end. A drag may pull the content up to MaxPositionOutOfRange past either end; on release it
/// slides back.
/// </summary>
public class ScrollableWindow : MenuElement
{
	#region Constants

	/// <summary>
	/// Time to slide back from past an end.
	/// </summary>
	private const float ReturnTime = 0.25f;

	#endregion

	#region Fields

	public ScrollableWindowElement[] Elements = new ScrollableWindowElement[0];

	/// <summary>
	/// How far past Minimum or Maximum a drag may go, in fractions of Length.
	/// </summary>
	public float MaxPositionOutOfRange;

	private float position;

	private float viewTop;

	private float viewHeight;

	private bool hasView;

	private float[] offsets = new float[0];

	private bool isPressed;

	private int pressId;

	private bool isMoving;

	private float moveTarget;

	private float moveSpeed;

	private ActionDelegate onMoveFinished;

	#endregion

	#region Properties

	public float Position
	{
		get { return position; }
	}

	public float Minimum
	{
		get { return 0f; }
	}

	public float Maximum
	{
		get { return Length > 0f ? Mathf.Max(0f, (Length - viewHeight) / Length) : 0f; }
	}

	/// <summary>
	/// Stacked height of the elements, in world units.
	/// </summary>
	public float Length { get; private set; }

	#endregion

	#region MonoBehaviour members

	public void Update()
	{
		if (!isMoving)
		{
			return;
		}

		float step = moveSpeed * Time.deltaTime;
		if (Mathf.Abs(moveTarget - position) <= step)
		{
			isMoving = false;
			ApplyPosition(moveTarget);

			ActionDelegate finished = onMoveFinished;
			onMoveFinished = null;
			if (finished != null)
			{
				finished();
			}
			return;
		}
		ApplyPosition(position + Mathf.Sign(moveTarget - position) * step);
	}

	#endregion

	#region MenuElement members

	public override bool CheckEvent(MenuEvent e)
	{
		return CheckHeldPress(e, isPressed, pressId);
	}

	public override void ProcessEvent(MenuEvent e)
	{
		switch (e.Type)
		{
		case MenuEventType.Press:
			isPressed = true;
			pressId = e.Id;
			StopMoving();
			break;
		case MenuEventType.Move:
			if (Length > 0f)
			{
				// Pixels to world units of the orthographic menu camera; a drag up moves the
				// content up, which is a larger Position.
				float worldDelta = 2f * e.DY * MenuCamera.orthographicSize / MenuCamera.pixelHeight;
				float newPosition = position + worldDelta / Length;
				ApplyPosition(Mathf.Clamp(newPosition, Minimum - MaxPositionOutOfRange, Maximum + MaxPositionOutOfRange));
			}
			break;
		case MenuEventType.Release:
			isPressed = false;
			float inRange = Mathf.Clamp(position, Minimum, Maximum);
			if (inRange != position)
			{
				MoveToPosition(inRange, null, ReturnTime);
			}
			break;
		}
	}

	#endregion

	#region Public methods

	/// <summary>
	/// The visible area lies between the heights of the two points; the content starts at the
	/// upper one.
	/// </summary>
	public void SetMinimumAndMaximumWithPosition(Vector3 first, Vector3 second)
	{
		viewTop = Mathf.Max(first.y, second.y);
		viewHeight = Mathf.Abs(first.y - second.y);
		hasView = true;
		ApplyPosition(position);
	}

	/// <summary>
	/// Stacks the elements again, after they changed size or were replaced.
	/// </summary>
	public void EmplaceElements()
	{
		offsets = new float[Elements.Length];
		float length = 0f;
		for (int i = 0; i < Elements.Length; i++)
		{
			offsets[i] = length;
			if (Elements[i] != null)
			{
				length += Elements[i].TouchBoxHeight;
			}
		}
		Length = length;

		if (!hasView && Elements.Length > 0 && Elements[0] != null)
		{
			viewTop = ElementTop(Elements[0]);
		}
		ApplyPosition(position);
	}

	public void MoveToPositionImmediately(float newPosition)
	{
		StopMoving();
		ApplyPosition(newPosition);
	}

	public void MoveToPosition(float newPosition, ActionDelegate onFinish)
	{
		MoveToPosition(newPosition, onFinish, ReturnTime);
	}

	/// <summary>
	/// Scrolls at constant speed to the position within duration seconds.
	/// </summary>
	public void MoveToPosition(float newPosition, ActionDelegate onFinish, float duration)
	{
		StopMoving();
		moveTarget = newPosition;
		onMoveFinished = onFinish;
		isMoving = true;
		moveSpeed = duration > 0f ? Mathf.Abs(newPosition - position) / duration : float.MaxValue;
	}

	#endregion

	#region Private methods

	private void StopMoving()
	{
		isMoving = false;
		onMoveFinished = null;
	}

	private static float ElementTop(MenuElement element)
	{
		return element.transform.position.y + element.TouchBoxY + 0.5f * element.TouchBoxHeight;
	}

	private void ApplyPosition(float newPosition)
	{
		position = newPosition;
		if (offsets.Length != Elements.Length)
		{
			return;
		}

		float top = viewTop + position * Length;
		for (int i = 0; i < Elements.Length; i++)
		{
			ScrollableWindowElement element = Elements[i];
			if (element == null)
			{
				continue;
			}
			Vector3 elementPosition = element.transform.position;
			elementPosition.y += (top - offsets[i]) - ElementTop(element);
			element.transform.position = elementPosition;
		}
	}

	#endregion
}
