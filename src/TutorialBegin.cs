/// <summary>
/// A tutorial move; only its single type byte is written and read.
/// </summary>
public class TutorialBegin : Move
{
	public float BeginSniperShotPosition;
	
	public TutorialBegin()
	{
		MoveId = MoveType.TutorialBegin;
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
