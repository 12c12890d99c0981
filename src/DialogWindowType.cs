/// <summary>
/// Indexes of the dialog windows in MainMenuManager.dialogs, as the first argument of ShowDialog.
/// </summary>
public static class DialogWindowType
{
	public const int OKDialog = 0;
}
