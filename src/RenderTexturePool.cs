using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Screen-sized render textures kept for reuse, since making one is costly.
/// </summary>
public static class RenderTexturePool
{
	private static readonly List<RenderTexture> fullscreenTextures = new List<RenderTexture>();

	/// <summary>
	/// A screen-sized texture from the pool, or a new one when none fits.
	/// </summary>
	public static RenderTexture PopFullscreen()
	{
		for (int i = fullscreenTextures.Count - 1; i >= 0; i--)
		{
			RenderTexture texture = fullscreenTextures[i];
			fullscreenTextures.RemoveAt(i);
			if (texture != null && texture.width == Screen.width && texture.height == Screen.height)
			{
				return texture;
			}
		}
		return new RenderTexture(Screen.width, Screen.height, 24);
	}

	public static void Push(RenderTexture texture)
	{
		if (texture != null && !fullscreenTextures.Contains(texture))
		{
			fullscreenTextures.Add(texture);
		}
	}
}
