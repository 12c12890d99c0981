using UnityEngine;

/// <summary>
/// Tint laid over the screen while the user types, so the field being edited stands out.
/// </summary>
public class ScreenColorize : MonoBehaviour
{
	public void SetEnabled(bool enabled)
	{
		if (renderer != null)
		{
			renderer.enabled = enabled;
		}
	}
}
