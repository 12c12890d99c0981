/*
 * Implements a menu element that tracks a drag from press to release, keeping per-move and summed
 * screen and world deltas, times and path lengths that listeners read. Each phase is reported with
 * SendSpecialEvent: 1 on press, 2 on move, 3 on release. Once pressed, it claims every move and
 * release event wherever the touch goes, until release or MarkAsReleased. It also draws an arrow
 * above or below its background, which ShowArrow grows from zero to full length through
 * ArrowTransform.
 */
using System;
using UnityEngine;

public class MenuChangeSlider : MenuElement
{
	/// <summary>
	/// Interpolates the arrow's shown fraction linearly from the initial to the target value over
	/// the given time.
	/// </summary>
	private class ArrowTransform : ITransform
	{
		private float time;

		private float percent;

		private float target;

		private float velocity;

		private bool top;

		public ArrowTransform(bool top, float initPercent, float targetPercent, float time)
		{
			this.top = top;
			percent = initPercent;
			target = targetPercent;
			this.time = time;
			// Example: 0 to 1 over 0.35 s gives about 2.857 per second, so after 0.1 s percent is
			// about 0.286.
			velocity = (targetPercent - initPercent) / time;
		}

		protected override void DoInit(GameObject obj)
		{
			obj.GetComponent<MenuChangeSlider>().ShowArrowPartImmediately(top, percent);
		}

		protected override bool DoTransform(GameObject obj, float dt)
		{
			percent += velocity * dt;
			time -= dt;
			// Snaps to the exact target once time runs out and returns true.
			if (time <= 0f)
			{
				obj.GetComponent<MenuChangeSlider>().ShowArrowPartImmediately(top, target);
				return true;
			}
			obj.GetComponent<MenuChangeSlider>().ShowArrowPartImmediately(top, percent);
			return false;
		}
	}

	public const int SLIDE_STARTED = 1;

	public const int SLIDE_MOVE = 2;

	public const int SLIDE_FINISHED = 3;

	public const int CLICK = 4;

	public const int FLICK = 5;

	private bool isPressed;

	private int arrowAnimationId;

	/// <summary>
	/// Captured in Awake as the full-length arrow scale; AdjustArrowSize scales only its Z by the
	/// fraction.
	/// </summary>
	private Vector3 initArrowSize;

	private Vector3 tmpLastFrameScreenDelta;

	private Vector3 tmpLastFrameWorldDelta;

	private Vector3 tmpSummaryScreenDelta;

	private Vector3 tmpSummaryWorldDelta;

	private float tmpLastFrameTime;

	private float tmpSummaryTime;

	private float tmpSummaryScreenLength;

	private float tmpSummaryWorldLength;

	public GameObject Arrow;

	public GameObject Background;

	public Vector3 LastFrameScreenDelta { get; private set; }

	public Vector3 LastFrameWorldDelta { get; private set; }

	public Vector3 SummaryScreenDelta { get; private set; }

	public Vector3 SummaryWorldDelta { get; private set; }

	public float LastFrameTime { get; private set; }

	public float SummaryTime { get; private set; }

	public float SummaryScreenLength { get; private set; }

	public float SummaryWorldLength { get; private set; }

	/// <summary>
	/// True when fewer than two receivers got the press that started the drag.
	/// </summary>
	public bool AllowClick { get; private set; }

	public void Awake()
	{
		initArrowSize = Arrow.transform.localScale;
	}

	/// <summary>
	/// A press is claimed only inside the touch box and only when not already pressed.
	/// </summary>
	public override bool CheckEvent(MenuEvent e)
	{
		if (e.Type == MenuEventType.Press && !isPressed && IsInTouchBox(e.WorldPosition.x, e.WorldPosition.y))
		{
			return true;
		}
		if (isPressed && (e.Type == MenuEventType.Move || e.Type == MenuEventType.Release))
		{
			return true;
		}
		return false;
	}

	public override void ProcessEvent(MenuEvent e)
	{
		switch (e.Type)
		{
		case MenuEventType.Press:
			ProcessPressEvent(e);
			break;
		case MenuEventType.Move:
			ProcessMoveEvent(e);
			break;
		case MenuEventType.Release:
			ProcessReleaseEvent(e);
			break;
		}
	}

	public void ShowArrowImmediately(bool enabled, bool top)
	{
		TransformManager.Instance.Cancel(arrowAnimationId);
		Arrow.renderer.enabled = enabled;
		ShowArrowPartImmediately(top, 1f);
	}

	/// <summary>
	/// Cancels any running animation and draws the arrow at full size, then starts a 0.35 s grow
	/// from 0 to 1; DoInit redraws it at 0.
	/// </summary>
	public void ShowArrow(bool top)
	{
		TransformManager.Instance.Cancel(arrowAnimationId);
		ShowArrowImmediately(true, top);
		float time = 0.35f;
		ArrowTransform arrowTransform = new ArrowTransform(top, 0f, 1f, time);
		arrowAnimationId = TransformManager.Instance.AddTransform(base.gameObject, arrowTransform);
	}

	/// <summary>
	/// Clears the pressed flag without sending SLIDE_FINISHED, so later moves and releases are no
	/// longer claimed.
	/// </summary>
	public void MarkAsReleased()
	{
		isPressed = false;
	}

	private void ProcessPressEvent(MenuEvent evt)
	{
		InitializeParameters();
		isPressed = true;
		AllowClick = evt.Receivers.Count < 2;
		SendSpecialEvent(SLIDE_STARTED);
	}

	private void ProcessMoveEvent(MenuEvent evt)
	{
		AdvanceParameters(evt);
		SendSpecialEvent(SLIDE_MOVE);
	}

	private void ProcessReleaseEvent(MenuEvent evt)
	{
		isPressed = false;
		AdvanceParameters(evt);
		SendSpecialEvent(SLIDE_FINISHED);
	}

	private void InitializeParameters()
	{
		LastFrameScreenDelta = Vector3.zero;
		LastFrameWorldDelta = Vector3.zero;
		SummaryScreenDelta = Vector3.zero;
		SummaryWorldDelta = Vector3.zero;
		LastFrameTime = 0f;
		SummaryTime = 0f;
		SummaryScreenLength = 0f;
		SummaryWorldLength = 0f;
	}

	private void AdvanceParameters(MenuEvent evt)
	{
		LastFrameScreenDelta = new Vector3(evt.DX, evt.DY, 0f);
		// Converts pixels to world units for the orthographic camera: the view is 2 *
		// orthographicSize high and that times aspect wide; with size 5, height 1000 px and DY
		// 100, the Y delta is 1 unit.
		LastFrameWorldDelta = new Vector3(2f * evt.DX * MenuCamera.orthographicSize * MenuCamera.aspect / MenuCamera.pixelWidth, 2f * evt.DY * MenuCamera.orthographicSize / MenuCamera.pixelHeight);
		// Uses the frame's delta time, not a time carried by the event.
		LastFrameTime = Time.deltaTime;
		SummaryScreenDelta += LastFrameScreenDelta;
		SummaryWorldDelta += LastFrameWorldDelta;
		SummaryTime += LastFrameTime;
		// Running sum of the move lengths since the press.
		SummaryScreenLength += LastFrameScreenDelta.magnitude;
		SummaryWorldLength += LastFrameWorldDelta.magnitude;
	}

	private void SaveParametersState()
	{
		tmpLastFrameScreenDelta = LastFrameScreenDelta;
		tmpLastFrameWorldDelta = LastFrameWorldDelta;
		tmpSummaryScreenDelta = SummaryScreenDelta;
		tmpSummaryWorldDelta = SummaryWorldDelta;
		tmpLastFrameTime = LastFrameTime;
		tmpSummaryTime = SummaryTime;
		tmpSummaryScreenLength = SummaryScreenLength;
		tmpSummaryWorldLength = SummaryWorldLength;
	}

	private void RestoreParametersState()
	{
		LastFrameScreenDelta = tmpLastFrameScreenDelta;
		LastFrameWorldDelta = tmpLastFrameWorldDelta;
		SummaryScreenDelta = tmpSummaryScreenDelta;
		SummaryWorldDelta = tmpSummaryWorldDelta;
		LastFrameTime = tmpLastFrameTime;
		SummaryTime = tmpSummaryTime;
		SummaryScreenLength = tmpSummaryScreenLength;
		SummaryWorldLength = tmpSummaryWorldLength;
	}

	private void ShowArrowPartImmediately(bool top, float percent)
	{
		AdjustArrowSize(top, percent);
		AdjustArrowPosition(top, percent);
		AdjustArrowTexture(top, percent);
	}

	private void AdjustArrowSize(bool top, float percent)
	{
		Arrow.transform.localScale = new Vector3(initArrowSize.x, initArrowSize.y, percent * initArrowSize.z);
	}

	/// <summary>
	/// Anchors the arrow's top or bottom edge to a Y point on Background chosen by the functions
	/// below.
	/// </summary>
	private void AdjustArrowPosition(bool top, float percent)
	{
		if (top)
		{
			PositionHelper.AdjustElement(Arrow, PositionHelper.Top, Background, new Vector3(0f, GetTopArrowAdjustPosition(), 0f), Axis.Y);
		}
		else
		{
			PositionHelper.AdjustElement(Arrow, PositionHelper.Bottom, Background, new Vector3(0f, GetBottomArowAdjustPosition(), 0f), Axis.Y);
		}
	}

	/// <summary>
	/// The anchor depends on Medium asset quality and on whether this object's name contains "Top".
	/// </summary>
	private float GetTopArrowAdjustPosition()
	{
		if (AssetQualityManager.Instance.Quality == AssetQuality.Medium)
		{
			if (base.name.Contains("Top"))
			{
				return 0.25f;
			}
			return 0.09f;
		}
		if (base.name.Contains("Top"))
		{
			return 0.26f;
		}
		return 0.09f;
	}

	private float GetBottomArowAdjustPosition()
	{
		if (AssetQualityManager.Instance.Quality == AssetQuality.Medium)
		{
			if (base.name.Contains("Top"))
			{
				return 0.9f;
			}
			return 0.76f;
		}
		if (base.name.Contains("Top"))
		{
			return 0.93f;
		}
		return 0.78f;
	}

	/// <summary>
	/// The texture scale follows the fraction shown, so the visible part of the texture shrinks
	/// with the arrow; the top arrow uses offset (1,1) with negative scale to mirror it on both
	/// axes.
	/// </summary>
	private void AdjustArrowTexture(bool top, float percent)
	{
		if (top)
		{
			Arrow.renderer.material.mainTextureOffset = new Vector2(1f, 1f);
			Arrow.renderer.material.mainTextureScale = new Vector2(-1f, 0f - percent);
		}
		else
		{
			Arrow.renderer.material.mainTextureOffset = new Vector2(0f, 0f);
			Arrow.renderer.material.mainTextureScale = new Vector2(1f, percent);
		}
	}
}
