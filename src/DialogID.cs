/// <summary>
/// Text ids (lines of the strings file) of dialog messages.
/// </summary>
public enum DialogID
{
	/// <summary>
	/// [X]:[Y]:[Z] are the hours, minutes and seconds left.
	/// </summary>
	YOU_CAN_SHARE_AFTER = 429,

	/// <summary>
	/// [NAME] is the invited player.
	/// </summary>
	INVITED_ENEMY_WILL_APPEAR = 430
}
