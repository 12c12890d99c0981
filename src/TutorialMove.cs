/// <summary>
/// A tutorial move with no data, serialized as only its type byte.
/// </summary>
public class TutorialMove : Move
{
	public TutorialMove()
	{
		MoveId = MoveType.TutorialMove;
	}
	
	public override int InitWithBytes(byte[] bytes, int first)
	{
		return 1;
	}
	
	public override byte[] ToBytes()
	{
		return new byte[] {(byte) MoveId};
	}
}
