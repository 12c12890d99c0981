/// <summary>
/// Status byte "p" of a random-opponent preview reply.
/// </summary>
public enum ServerStatus : byte
{
	/// <summary>
	/// Opponents were found and are listed under "pf".
	/// </summary>
	ON = SFSAPIExtensionInternal.VALUE_PREVIEW_FRIEND_FOUND,
}
