/// <summary>
/// Button ids a dialog callback receives.
/// </summary>
public static class DialogResult
{
	public const int OK = DialogWindow.DIALOG_OK;
}
