/// <summary>
/// Special values as the options menu reads them: a slider's drag start (the user begins to close
/// the menu by its slider) and a button's click.
/// </summary>
public enum SpecialValue
{
	CloseSlider = 1,
	ButtonUp = 2
}
