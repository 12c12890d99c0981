/// <summary>
/// A tutorial move with no data, serialized as only its type byte.
/// </summary>
public class TutorialShot : Move
{
	public TutorialShot()
	{
		MoveId = MoveType.TutorialShot;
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
