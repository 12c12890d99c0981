/// <summary>
/// Rotation sense, Clockwise 0 and Counterclockwise 1, so Clockwise is the default.
/// </summary>
public enum RotateDirection
{
	Clockwise,
	Counterclockwise
}
