/// <summary>
/// Static getter and setter methods that pass the current player's cash and experience to the
/// player editor.
/// </summary>
public class PlayerInfoEditorDelegates
{
	public static void SetCash(int cash)
	{
		CurrentPlayer.Cash = cash;
	}

	public static int GetCash()
	{
		return CurrentPlayer.Cash;
	}

	public static void SetExp(int experience)
	{
		CurrentPlayer.Experience = experience;
	}

	public static int GetExp()
	{
		return CurrentPlayer.Experience;
	}
}
