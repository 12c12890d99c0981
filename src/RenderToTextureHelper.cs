using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Renders parts of the scene into textures. "Pixel perfect" means one texture pixel per screen
/// pixel of the given orthographic camera.
/// </summary>
public static class RenderToTextureHelper
{
	#region Public methods

	/// <summary>
	/// A texture for an area of size (world units) seen by the camera, at the camera's pixel
	/// density.
	/// </summary>
	public static RenderTexture CreatePixelPerfectTexture(Camera camera, Vector2 size, bool depth)
	{
		float pixelsPerUnit = camera.pixelHeight / (2f * camera.orthographicSize);
		int width = Mathf.Max(1, Mathf.CeilToInt(size.x * pixelsPerUnit));
		int height = Mathf.Max(1, Mathf.CeilToInt(size.y * pixelsPerUnit));
		return new RenderTexture(width, height, depth ? 16 : 0);
	}

	/// <summary>
	/// Renders the area of size (world units) centred on position, as the camera sees it (its
	/// culling mask and clear settings), into texture. The texture is made when missing.
	/// </summary>
	public static void RenderPixelPerfect(Camera camera, Vector3 position, Vector2 size, ref RenderTexture texture)
	{
		if (texture == null)
		{
			texture = CreatePixelPerfectTexture(camera, size, true);
		}

		GameObject cameraObject = new GameObject("RenderToTextureCamera");
		Camera renderCamera = cameraObject.AddComponent<Camera>();
		renderCamera.CopyFrom(camera);
		renderCamera.transform.position = position;
		renderCamera.transform.rotation = camera.transform.rotation;
		renderCamera.orthographic = true;
		renderCamera.orthographicSize = 0.5f * size.y;
		renderCamera.aspect = size.x / size.y;
		renderCamera.targetTexture = texture;
		renderCamera.Render();
		renderCamera.targetTexture = null;
		UnityEngine.Object.DestroyImmediate(cameraObject);
	}

	/// <summary>
	/// Renders every camera the filter accepts, lowest depth first, into texture, as they would
	/// draw the screen. The texture is made screen-sized when missing.
	/// </summary>
	public static void MakeScreenshot(Func<Camera, bool> filter, ref RenderTexture texture)
	{
		if (texture == null)
		{
			texture = new RenderTexture(Screen.width, Screen.height, 24);
		}

		List<Camera> cameras = new List<Camera>();
		foreach (Camera camera in Camera.allCameras)
		{
			if (filter(camera))
			{
				cameras.Add(camera);
			}
		}
		cameras.Sort((a, b) => a.depth.CompareTo(b.depth));

		foreach (Camera camera in cameras)
		{
			RenderTexture target = camera.targetTexture;
			camera.targetTexture = texture;
			camera.Render();
			camera.targetTexture = target;
		}
	}

	#endregion
}
