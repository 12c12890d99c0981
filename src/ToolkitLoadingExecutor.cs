using UnityEngine;

/// <summary>
/// One kind of loading overlay, drawn with toolkit sprites by its own camera. Loading shows and
/// hides it; while shown, its sprites and text are on and the animated sprite plays.
/// </summary>
public class ToolkitLoadingExecutor : MonoBehaviour
{
	#region Fields

	public Camera LoadingCamera;

	public tk2dAnimatedSprite Sprite;

	public tk2dSprite StaticSprite;

	/// <summary>
	/// The overlay's message; Loading sets it before the overlay is shown.
	/// </summary>
	public tk2dTextMesh Text;

	#endregion

	#region Virtual methods

	public virtual void Initialize()
	{
		SetPartsEnabled(false);
	}

	public virtual void OnThisLoadingShown()
	{
		SetPartsEnabled(true);
		if (Sprite != null)
		{
			Sprite.Play();
		}
	}

	public virtual void OnThisLoadingHidden()
	{
		if (Sprite != null)
		{
			Sprite.Stop();
		}
		SetPartsEnabled(false);
	}

	#endregion

	#region Private methods

	private void SetPartsEnabled(bool enabled)
	{
		if (Sprite != null)
		{
			Sprite.renderer.enabled = enabled;
		}
		if (StaticSprite != null)
		{
			StaticSprite.renderer.enabled = enabled;
		}
		if (Text != null)
		{
			Text.renderer.enabled = enabled;
		}
	}

	#endregion
}
