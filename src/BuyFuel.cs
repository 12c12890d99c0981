/// <summary>
/// A move with no data, whose byte form is only its type byte.
/// </summary>
public class BuyFuel : Move
{
	public BuyFuel()
	{
		MoveId = MoveType.BuyFuel;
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
