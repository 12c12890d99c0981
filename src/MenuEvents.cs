/// <summary>
/// Special value of a full press and release on a button.
/// </summary>
public enum MenuEvents
{
	PressAndRelease = 2
}
