/// <summary>
/// Text ids (lines of the strings file) of in-game messages.
/// </summary>
public static class UITexts
{
	public const int CANT_PLANT_A_MINE = 431;
}
