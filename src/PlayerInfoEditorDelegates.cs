/// <summary>
/// Static accessors so the editor can pass player fields as delegates.
/// </summary>
public class PlayerInfoEditorDelegates
{
	public static void SetCash(int c)
	{
		CurrentPlayer.Cash = c;
	}

	public static int GetCash()
	{
		return CurrentPlayer.Cash;
	}

	public static void SetExp(int e)
	{
		CurrentPlayer.Experience = e;
	}

	public static int GetExp()
	{
		return CurrentPlayer.Experience;
	}
}
