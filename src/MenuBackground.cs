/*
 * Shows either a layered static backdrop (gradient, tanks, clouds, title) or a single quad
 * carrying a supplied texture, and lays these out against BackgroundCamera. The instance registers
 * itself in Awake and starts with the static backdrop. SetRenderedBackground discards the old
 * render texture before switching; FitToResolution sizes and places every layer.
 */
using UnityEngine;

public class MenuBackground : MonoBehaviour
{
	public GameObject Gradient;

	public GameObject Tanks;

	public GameObject Clouds;

	public GameObject RenderedBackground;

	public GameObject Title;

	public Camera BackgroundCamera;

	/// <summary>
	/// Read only in SetInitialMenuVisible, so SetTitleVisible has no effect until the next
	/// SetRenderedBackground.
	/// </summary>
	private bool isTitleVisible = true;

	public static MenuBackground Instance { get; private set; }

	public void Awake()
	{
		Instance = this;
		Gradient.GetComponent<GradientPlane>().RecreatePlane();
		SetRenderedBackground(null);
	}

	/// <summary>
	/// A null texture shows the static layers and hides the quad; any other texture does the
	/// reverse.
	/// </summary>
	public void SetRenderedBackground(Texture texture)
	{
		// Runs before the new texture is assigned, so it discards the contents of the previously
		// assigned render texture.
		DispatchTexture();
		SetInitialMenuVisible(texture == null);
		SetRenderedBackgroundVisible(texture != null);
		RenderedBackground.renderer.material.mainTexture = texture;
	}

	public void SetTitleVisible(bool visible)
	{
		isTitleVisible = visible;
	}

	public RenderTexture GetRenderTexture()
	{
		return RenderedBackground.renderer.sharedMaterial.mainTexture as RenderTexture;
	}

	public void FitToResolution()
	{
		PositionHelper.AdjustSize(Gradient, BackgroundCamera, new Vector3(1f, 1f, 1f), Axis.X, Axis.Y);
		PositionHelper.AdjustElement(Gradient, PositionHelper.Center, BackgroundCamera, PositionHelper.Center, Axis.X, Axis.Y);
		PositionHelper.AdjustSizePerserveAspect(Tanks, BackgroundCamera, Axis.X, 1f, Axis.X, Axis.Y);
		PositionHelper.AdjustElement(Tanks, PositionHelper.Bottom, BackgroundCamera, PositionHelper.Bottom, Axis.X, Axis.Y);
		PositionHelper.AdjustSizePerserveAspect(Clouds, BackgroundCamera, Axis.X, 1f, Axis.X, Axis.Y);
		PositionHelper.AdjustElement(Clouds, new Vector3(0.5f, 1.3f, 0f), BackgroundCamera, PositionHelper.Top, Axis.X, Axis.Y);
		PositionHelper.AdjustSizePerserveAspect(Title, BackgroundCamera, Axis.X, 0.75f, Axis.X, Axis.Y);
		PositionHelper.AdjustElement(Title, new Vector3(0.5f, 1.7f, 0f), BackgroundCamera, PositionHelper.Top, Axis.X, Axis.Y);
		// Fits the quad to the camera width, then, if it is shorter than the view, to the height,
		// so it covers the whole view.
		Vector3 size = PositionHelper.AdjustSizePerserveAspect(RenderedBackground, BackgroundCamera, Axis.X, 1f, Axis.X, Axis.Y);
		if (PositionHelper.GetSize(RenderedBackground).y < PositionHelper.GetSize(BackgroundCamera).y)
		{
			PositionHelper.AdjustSizePerserveAspect(RenderedBackground, BackgroundCamera, Axis.Y, 1f, Axis.X, Axis.Y);
		}
		PositionHelper.AdjustElement(RenderedBackground, PositionHelper.Center, BackgroundCamera, PositionHelper.Center, Axis.X, Axis.Y);
	}

	private void DispatchTexture()
	{
		RenderTexture renderTexture = RenderedBackground.renderer.sharedMaterial.mainTexture as RenderTexture;
		if ((bool)renderTexture)
		{
			renderTexture.DiscardContents();
		}
	}

	private void SetInitialMenuVisible(bool visible)
	{
		Gradient.renderer.enabled = visible;
		Tanks.renderer.enabled = visible;
		Clouds.renderer.enabled = visible;
		Title.renderer.enabled = visible && isTitleVisible;
	}

	private void SetRenderedBackgroundVisible(bool visible)
	{
		RenderedBackground.renderer.enabled = visible;
	}
}
