/// <summary>
/// Menu input event kinds numbered 0 to 4: press, release, move, back and special.
/// </summary>
public enum MenuEventType {
	Press,
	Release,
	Move,
	Back,
	Special
}
