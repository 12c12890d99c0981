using UnityEngine;

/// <summary>
/// The refuel panel of the game screen. It springs out of nothing when shown and shrinks away when
/// hidden; hidden, its renderers are off.
/// </summary>
public class Refuel : MenuElement
{
	#region Constants

	private const float ShowTime = 0.3f;

	private const float HideTime = 0.2f;

	#endregion

	#region Fields

	private Vector3 visibleScale;

	private bool hasVisibleScale;

	private int transformId = -1;

	#endregion

	#region Public methods

	public void SetVisible(bool visible)
	{
		SetVisible(visible, null);
	}

	/// <summary>
	/// Animates the panel in or out; onFinish (may be null) runs when the animation ends.
	/// </summary>
	public void SetVisible(bool visible, ActionDelegate onFinish)
	{
		RememberVisibleScale();
		CancelAnimation();

		ITransform animation;
		if (visible)
		{
			SetRenderersEnabled(true);
			transform.localScale = Vector3.zero;
			animation = new ST.SpringScaleTransform(visibleScale, 0.6f * ShowTime, 1.2f * visibleScale, 0.4f * ShowTime, false);
		}
		else
		{
			animation = new ST.LinearSizeTransform(Vector3.zero, HideTime);
		}

		transformId = TransformManager.Instance.AddTransform(gameObject, delegate(int id, GameObject obj, ITransform t, TransformEventType type)
		{
			// A cancelled animation is no longer the current one and changes nothing.
			if (type != TransformEventType.OnListFinished || id != transformId)
			{
				return;
			}
			transformId = -1;
			SetVisibleImmediately(visible);
			if (onFinish != null)
			{
				onFinish();
			}
		}, animation);
	}

	public void SetVisibleImmediately(bool visible)
	{
		RememberVisibleScale();
		CancelAnimation();
		transform.localScale = visibleScale;
		SetRenderersEnabled(visible);
	}

	#endregion

	#region Private methods

	private void RememberVisibleScale()
	{
		if (!hasVisibleScale && transform.localScale != Vector3.zero)
		{
			visibleScale = transform.localScale;
			hasVisibleScale = true;
		}
	}

	private void CancelAnimation()
	{
		if (transformId >= 0)
		{
			int id = transformId;
			transformId = -1;
			TransformManager.Instance.Cancel(id);
		}
	}

	private void SetRenderersEnabled(bool enabled)
	{
		foreach (Renderer childRenderer in GetComponentsInChildren<Renderer>(true))
		{
			childRenderer.enabled = enabled;
		}
	}

	#endregion
}
