/// <summary>
/// A tutorial move with no data, serialized as only its type byte.
/// </summary>
public class TutorialSpecialWeapons : Move
{
	public TutorialSpecialWeapons()
	{
		MoveId = MoveType.TutorialSpecialWeapons;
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
