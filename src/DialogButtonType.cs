/// <summary>
/// Button ids of a dialog window.
/// </summary>
public static class DialogButtonType
{
	public const int OK = DialogWindow.DIALOG_OK;
}
