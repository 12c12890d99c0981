/// <summary>
/// One block of a ScrollableWindow. Its touch box gives the block's height and where it lies
/// around the object, so the window stacks the blocks by their touch boxes.
/// </summary>
public class ScrollableWindowElement : MenuElement
{
	/// <summary>
	/// The blocks only hold the layout; touches go to the window and the buttons.
	/// </summary>
	public override bool CheckEvent(MenuEvent e)
	{
		return false;
	}
}
