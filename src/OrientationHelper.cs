using UnityEngine;

/// <summary>
/// Current physical orientation of the device, as the engine reports it.
/// </summary>
public static class OrientationHelper
{
	public static DeviceOrientation Orientation
	{
		get { return Input.deviceOrientation; }
	}
}
