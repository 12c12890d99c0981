/// <summary>
/// Tutorial step marker with no payload; one byte on the wire.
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
		byte[] a = new byte[] {(byte) MoveId};
		return a;
	}
}
