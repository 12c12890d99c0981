using UnityEngine;

/// <summary>
/// Button that animates itself by named transforms: TransformOnClick runs when it is pressed,
/// TransformOnRelease when the press ends. A release inside the touch box is a click: the button
/// plays the button sound and sends special value 2.
/// Known transform names: "Press" (shrinks to 90%), "Release" (back to the resting size),
/// "MakeBlue" and "MakeWhite" (tint the sprites).
/// </summary>
public class ProcedurallyAnimatedButton : MenuElement
{
	#region Constants

	private const float PressScale = 0.9f;

	private const float ScaleTime = 0.06f;

	private const float ColorTime = 0.1f;

	private static readonly Color PressedBlue = new Color(0.55f, 0.75f, 1.0f, 1.0f);

	#endregion

	#region Fields

	public string TransformOnClick = "Press";

	public string TransformOnRelease = "Release";

	private bool isPressed;

	private int pressId;

	private int transformId = -1;

	private Vector3 restScale;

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
			RunTransform(TransformOnClick);
			break;
		case MenuEventType.Release:
			isPressed = false;
			RunTransform(TransformOnRelease);
			if (IsInTouchBox(e.WorldPosition.x, e.WorldPosition.y))
			{
				Click();
			}
			break;
		}
	}

	#endregion

	#region Public methods

	/// <summary>
	/// Ends a press without a click.
	/// </summary>
	public void CancelPress()
	{
		if (!isPressed)
		{
			return;
		}
		isPressed = false;
		RunTransform(TransformOnRelease);
	}

	/// <summary>
	/// Stops the running press or release animation where it is.
	/// </summary>
	public void CancelTransform()
	{
		if (transformId >= 0)
		{
			TransformManager.Instance.Cancel(transformId);
		}
		transformId = -1;
	}

	/// <summary>
	/// Clicks the button as if it had been pressed and released.
	/// </summary>
	public void SimulateClick()
	{
		isPressed = false;
		RunTransform(TransformOnRelease);
		Click();
	}

	#endregion

	#region Private methods

	private void Click()
	{
		SoundManager.Instance.PlaySound("Button");
		SendSpecialEvent((int)MenuEventSpecialValue.ButtonPressed);
	}

	private void RunTransform(string transformName)
	{
		// The resting size is taken while no animation runs, so a press never shrinks from an
		// already shrunken size.
		if (transformId < 0)
		{
			restScale = transform.localScale;
		}

		ITransform animation = CreateTransform(transformName);
		if (animation == null)
		{
			return;
		}

		CancelTransform();
		transformId = TransformManager.Instance.AddTransform(gameObject, delegate(int id, GameObject obj, ITransform t, TransformEventType type)
		{
			if (type == TransformEventType.OnListFinished && id == transformId)
			{
				transformId = -1;
			}
		}, animation);
	}

	private ITransform CreateTransform(string transformName)
	{
		switch (transformName)
		{
		case "Press":
			return new ST.LinearSizeTransform(PressScale * restScale, ScaleTime);
		case "Release":
			return new ST.LinearSizeTransform(restScale, ScaleTime);
		case "MakeBlue":
			return new ST.ToolkitColorTransform(PressedBlue, ColorTime, false);
		case "MakeWhite":
			return new ST.ToolkitColorTransform(Color.white, ColorTime, false);
		default:
			return null;
		}
	}

	#endregion
}
