using System;
using System.Text;


/// <summary>
/// A move that pauses play for Time seconds, stored in 5 bytes: the type byte and one 4-byte float.
/// </summary>
public class WaitMove : Move
{
	public float Time;
	
	public WaitMove()
	{
		MoveId = MoveType.Wait;
	}
	
	public override int InitWithBytes(byte[] bytes, int first)
	{
		int position = 0;
		// The type is read back from the data, so MoveId follows the byte rather than the
		// constructor.
		MoveId = (MoveType) bytes[first];
		position++;
		Time = BitConverter.ToSingle(bytes, first + position);
		position += 4;
		
		// Returns 5, the bytes consumed.
		return position;
	}
	
	public override byte[] ToBytes()
	{
		byte[] typeBytes = new byte[] {(byte) MoveId};
		byte[] timeBytes = BitConverter.GetBytes(Time);
		byte[] bytes = ArrayHelper.Merge<byte>(new byte[][] { typeBytes, timeBytes });
		
		return bytes;
	}
}
