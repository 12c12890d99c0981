using System;
using System.Text;

/// <summary>
/// A move that carries a tank's new position, fuel and life. Its byte form is 13 bytes: the type
/// byte, then the three values as 4-byte floats in that order.
/// </summary>
public class Drive : Move
{
	public float Position;
	public float Fuel;
	public float Life;
	
	public Drive()
	{
		MoveId = MoveType.Drive;
	}
	
	public override string ToString()
	{
		return string.Format("[Drive] position = {0}, fuel = {1}, life = {2}", Position, Fuel, Life);
	}
	
	public override int InitWithBytes(byte[] bytes, int first)
	{
		// Starts at 1 to skip the type byte at bytes[first]. Each float advances 4, so the method
		// returns 13, which the caller can use to find the next move.
		int position = 1;
		Position = BitConverter.ToSingle(bytes, first + position);
		position += 4;
		Fuel = BitConverter.ToSingle(bytes, first + position);
		position += 4;
		Life = BitConverter.ToSingle(bytes, first + position);
		position += 4;
		
		return position;
	}
	
	public override byte[] ToBytes()
	{
		byte[] typeBytes = new byte[] {(byte) MoveId};
		// BitConverter uses the machine's byte order, so this and InitWithBytes agree only when
		// both ends share it.
		byte[] positionBytes = BitConverter.GetBytes(Position);
		byte[] fuelBytes = BitConverter.GetBytes(Fuel);
		byte[] lifeBytes = BitConverter.GetBytes(Life);
		return ArrayHelper.Merge<byte>(new byte[][] { typeBytes, positionBytes, fuelBytes, lifeBytes });
	}
}
