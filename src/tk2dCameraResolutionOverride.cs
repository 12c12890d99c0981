/*
 * Serializable width, height and scale entry; Match returns true only for an exact pixel-size
 * match.
 */
using System;

[Serializable]
public class tk2dCameraResolutionOverride
{
	public int width;
	public int height;
	public float scale;
	
	public tk2dCameraResolutionOverride()
	{
	}
	
	public bool Match(int pixelWidth, int pixelHeight)
	{
		return (pixelWidth == width && pixelHeight == height);
	}
}
