/// <summary>
/// Four directions, Left 0 through Down 3, with Left as the default.
/// </summary>
public enum TankDirection {
	Left,
    Right,
    Up,
	Down
}
