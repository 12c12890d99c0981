/// <summary>
/// A move that switches the turn to the player or the enemy, sent as two bytes: the type byte, then
/// 1 for player or 0 for enemy.
/// </summary>
public class ChangePlayer : Move
{
	public bool ChangeToPlayer;
	/// <summary>
	/// Kept only in memory: ToBytes and InitWithBytes leave it out, so a move read from bytes has
	/// it false.
	/// </summary>
	public bool IsInitialChange;
	
	public ChangePlayer()
	{
		MoveId = MoveType.ChangePlayer;
	}
	
	/// <summary>
	/// The flag is the byte after the type, at bytes[first + 1].
	/// </summary>
	public override int InitWithBytes(byte[] bytes, int first)
	{
		int position = 1;
		// Only a byte of exactly 1 means player; 0 or any other value reads as enemy.
		ChangeToPlayer = bytes[first + position] == 1;
		position++;
		
		// Returns 2: the type byte plus the flag byte.
		return position;
	}
	
	public override byte[] ToBytes()
	{
		byte[] typeBytes = new byte[] {(byte) MoveId};
		byte[] playerBytes = new byte[] {(ChangeToPlayer) ? (byte) 1 : (byte) 0};
				
		return ArrayHelper.Merge<byte>(new byte[][] { typeBytes, playerBytes });
	}
	
	public override string ToString()
	{
		return string.Format("[ChangePlayer, destination = {0}, isInitial = {1}]", (ChangeToPlayer) ? "player" : "enemy", IsInitialChange);
	}
}
