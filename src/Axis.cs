/// <summary>
/// The three spatial axes, numbered X 0, Y 1 and Z 2.
/// </summary>
public enum Axis {
	X,
	Y,
	Z
}
