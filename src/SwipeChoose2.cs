using UnityEngine;

/// <summary>
/// Carousel of objects shown through a plane. The objects stand in a row, one RenderRectangle
/// width apart, with the chosen one in the middle of the RenderRectangle; Render draws that
/// rectangle into the texture of the RenderPlane. A horizontal swipe pulls the row; on release
/// it settles on the nearest object. The row wraps around. Special value 1 tells the menu the
/// chosen object changed.
/// </summary>
public class SwipeChoose2 : MenuElement
{
	#region Constants

	private const float MoveTime = 0.25f;

	#endregion

	#region Fields

	public GameObject RenderPlane;

	/// <summary>
	/// The captured area; its touch box gives the size of one slot.
	/// </summary>
	public MenuElement RenderRectangle;

	public bool AllowSwipe = true;

	[SerializeField]
	private GameObject[] objectList = new GameObject[0];

	private int choosenIndex;

	/// <summary>
	/// How far the row is pulled away from the chosen object, in slots.
	/// </summary>
	private float offset;

	private bool isPressed;

	private int pressId;

	private bool isMoving;

	private float moveTarget;

	private ActionDelegate onMoveFinished;

	private RenderTexture renderTexture;

	#endregion

	#region Properties

	public GameObject[] ObjectList
	{
		get { return objectList; }
		set
		{
			GameObject choosen = ChoosenElement;
			objectList = value ?? new GameObject[0];
			int index = System.Array.IndexOf(objectList, choosen);
			choosenIndex = index >= 0 ? index : 0;
			offset = 0f;
			EmplaceObjects();
		}
	}

	public GameObject ChoosenElement
	{
		get { return (objectList.Length > 0 && choosenIndex < objectList.Length) ? objectList[choosenIndex] : null; }
	}

	/// <summary>
	/// True while a finger drags the row or the row settles.
	/// </summary>
	public bool IsDuringSwipe
	{
		get { return isPressed || isMoving; }
	}

	private float SlotWidth
	{
		get { return (RenderRectangle != null && RenderRectangle.TouchBoxWidth > 0f) ? RenderRectangle.TouchBoxWidth : 1f; }
	}

	#endregion

	#region MonoBehaviour members

	public void Update()
	{
		if (!isMoving)
		{
			return;
		}

		float step = Time.deltaTime / MoveTime;
		if (Mathf.Abs(moveTarget - offset) <= step)
		{
			isMoving = false;
			offset = moveTarget;
			Settle();

			ActionDelegate finished = onMoveFinished;
			onMoveFinished = null;
			if (finished != null)
			{
				finished();
			}
			return;
		}
		offset += Mathf.Sign(moveTarget - offset) * step;
		EmplaceObjects();
		Render();
	}

	#endregion

	#region MenuElement members

	public override bool CheckEvent(MenuEvent e)
	{
		if (e.Type == MenuEventType.Press && (!AllowSwipe || isMoving))
		{
			return false;
		}
		return CheckHeldPress(e, isPressed, pressId);
	}

	public override void ProcessEvent(MenuEvent e)
	{
		switch (e.Type)
		{
		case MenuEventType.Press:
			isPressed = true;
			pressId = e.Id;
			break;
		case MenuEventType.Move:
			// A drag to the left brings the next object in.
			float worldDelta = 2f * e.DX * MenuCamera.orthographicSize / MenuCamera.pixelHeight;
			offset = Mathf.Clamp(offset - worldDelta / SlotWidth, -1f, 1f);
			EmplaceObjects();
			Render();
			break;
		case MenuEventType.Release:
			isPressed = false;
			MoveTo(Mathf.Round(offset), null);
			break;
		}
	}

	#endregion

	#region Public methods

	public void MoveToNextObject(ActionDelegate onFinish)
	{
		MoveTo(1f, onFinish);
	}

	public void MoveToPreviousObject(ActionDelegate onFinish)
	{
		MoveTo(-1f, onFinish);
	}

	public void SetChoosenElementImmediately(GameObject element)
	{
		int index = System.Array.IndexOf(objectList, element);
		if (index < 0)
		{
			return;
		}

		isMoving = false;
		onMoveFinished = null;
		offset = 0f;
		bool changed = index != choosenIndex;
		choosenIndex = index;
		EmplaceObjects();
		Render();
		if (changed)
		{
			SendSpecialEvent(1);
		}
	}

	/// <summary>
	/// Draws the RenderRectangle into the texture of the RenderPlane.
	/// </summary>
	public void Render()
	{
		if (RenderPlane == null || RenderRectangle == null || objectList.Length == 0 || MainMenuManager.Instance == null)
		{
			return;
		}

		Vector3 center = RenderRectangle.transform.position + new Vector3(RenderRectangle.TouchBoxX, RenderRectangle.TouchBoxY, 0f);
		Vector2 size = new Vector2(RenderRectangle.TouchBoxWidth, RenderRectangle.TouchBoxHeight);
		if (size.x <= 0f || size.y <= 0f)
		{
			return;
		}

		Camera camera = MenuCamera;
		int mask = camera.cullingMask;
		camera.cullingMask = 1 << objectList[0].layer;
		RenderToTextureHelper.RenderPixelPerfect(camera, center, size, ref renderTexture);
		camera.cullingMask = mask;

		RenderPlane.renderer.material.mainTexture = renderTexture;
	}

	#endregion

	#region Private methods

	private void MoveTo(float target, ActionDelegate onFinish)
	{
		if (objectList.Length == 0)
		{
			if (onFinish != null)
			{
				onFinish();
			}
			return;
		}

		moveTarget = target;
		onMoveFinished = onFinish;
		isMoving = true;
	}

	/// <summary>
	/// A row pulled a whole slot makes the neighbour the chosen object.
	/// </summary>
	private void Settle()
	{
		int steps = Mathf.RoundToInt(offset);
		offset = 0f;
		if (steps != 0 && objectList.Length > 0)
		{
			choosenIndex = ((choosenIndex + steps) % objectList.Length + objectList.Length) % objectList.Length;
			EmplaceObjects();
			Render();
			SendSpecialEvent(1);
			return;
		}
		EmplaceObjects();
		Render();
	}

	/// <summary>
	/// Puts the objects in the row around the chosen one, the nearest way round.
	/// </summary>
	private void EmplaceObjects()
	{
		if (RenderRectangle == null || objectList.Length == 0)
		{
			return;
		}

		Vector3 center = RenderRectangle.transform.position + new Vector3(RenderRectangle.TouchBoxX, RenderRectangle.TouchBoxY, 0f);
		int count = objectList.Length;
		for (int i = 0; i < count; i++)
		{
			if (objectList[i] == null)
			{
				continue;
			}

			int slot = i - choosenIndex;
			if (slot > count / 2)
			{
				slot -= count;
			}
			if (slot < -(count - 1) / 2)
			{
				slot += count;
			}

			Vector3 position = objectList[i].transform.position;
			position.x = center.x + (slot - offset) * SlotWidth;
			position.y = center.y;
			objectList[i].transform.position = position;
		}
	}

	#endregion
}
