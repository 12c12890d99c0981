using System;
using System.Text;


/// <summary>
/// A shot move with angle and power, stored in 9 bytes: the type byte, then each value as a 4-byte
/// float.
/// </summary>
public class Shot : Move
{
	public float Angle;
	public float Power;
	
	public Shot() : base()
	{
	}
	
	public override string ToString()
	{
		return string.Format("[Shot angle = {0}, power = {1}]", Angle, Power);
	}
	
	public override int InitWithBytes(byte[] bytes, int first)
	{
		int position = 0;
		// MoveId is taken from the data, so one Shot object can carry whichever MoveType byte was
		// written.
		MoveId= (MoveType) bytes[first];
		position++;
		Angle = BitConverter.ToSingle(bytes, first + position);
		position += 4;
		Power = BitConverter.ToSingle(bytes, first + position);
		position += 4;
		
		// Returns 9: 1 type byte and two 4-byte floats.
		return position;
	}
	
	public override byte[] ToBytes()
	{
		byte[] typeBytes = new byte[] {(byte) MoveId};
		byte[] angleBytes = BitConverter.GetBytes(Angle);
		byte[] powerBytes = BitConverter.GetBytes(Power);
		byte[] bytes = ArrayHelper.Merge<byte>(new byte[][] { typeBytes, angleBytes , powerBytes });
		
		return bytes;
	}
}
