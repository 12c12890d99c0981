/// <summary>
/// One finger pressing or releasing, as passed to the PressDelegates of InputManager.
/// </summary>
public class Press
{
	public int fingerId;

	public Press(int fingerId)
	{
		this.fingerId = fingerId;
	}
}
