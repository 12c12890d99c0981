using UnityEngine;

/// <summary>
/// Dialog whose frame grows or shrinks with its text: the frame's height becomes the text's height
/// plus the tallest shown button and a margin above, between and below them.
/// </summary>
public class ResizableDialogWindow : DialogWindow
{
	#region Constants

	/// <summary>
	/// Space around the text and the buttons, in world units.
	/// </summary>
	private const float Margin = 0.1f;

	#endregion

	#region Fields

	public GameObject Frame;

	#endregion

	#region Public methods

	public override DialogWindow Show(string text, DialogDelegate onFinish, int[] buttons)
	{
		DialogWindow window = base.Show(text, onFinish, buttons);

		if (FitFrameToContent())
		{
			// The layout hangs on the frame, so it is done again for the new size.
			AfterSetText();
			EmplaceButtons();
		}
		return window;
	}

	#endregion

	#region Private methods

	private bool FitFrameToContent()
	{
		if (Frame == null || Text == null || Frame.renderer == null || Text.renderer == null)
		{
			return false;
		}

		float buttonsHeight = 0f;
		foreach (ProcedurallyAnimatedButton button in buttons)
		{
			if (button.renderer != null)
			{
				buttonsHeight = Mathf.Max(buttonsHeight, button.renderer.bounds.size.y);
			}
		}

		float height = Text.renderer.bounds.size.y + buttonsHeight + 3f * Margin;
		float currentHeight = Frame.renderer.bounds.size.y;
		if (currentHeight <= 0f)
		{
			return false;
		}

		Vector3 scale = Frame.transform.localScale;
		scale.y *= height / currentHeight;
		Frame.transform.localScale = scale;
		return true;
	}

	#endregion
}
