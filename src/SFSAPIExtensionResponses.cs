using Sfs2X.Entities.Data;

/// <summary>
/// Static channel through which every server reply reaches the game. The request queue and the
/// SFSAPI*Internal classes raise these delegates; menus and managers subscribe with += and
/// remove themselves once their reply has come.
/// </summary>
public class SFSAPIExtensionResponses
{
	#region Types
	/// <summary>
	/// Result of a request as the game sees it. Success has the single value NO_ERROR; every
	/// other member names one way a request can fail.
	/// </summary>
	public enum ExtensionResponseErrorCode
	{
		NO_ERROR = 0,
		TIMEOUT,
		GENERAL_ERROR,
		MAKE_MOVE_INVALID_FRIEND,
		MAKE_MOVE_INVALID_PARAMETERS,
		LOGIN_BAD_USERNAME,
		LOGIN_BAD_PASSWORD,
		LOGIN_USER_ALREADY_LOGGED,
		LOGIN_PASSWORD_RESET_SENT,
		CHECK_NICK_EMAIL_NOT_EXIST,
		FACEBOOK_LOGIN_FAILED,
		FACEBOOK_INVITE_FAILED,
		FACEBOOK_INVALID_LOGIN,
		SYNC_PLAYER_INFO_FAILED,
	}

	public delegate void RequestResponseDelegate(RequestType type, ExtensionResponseErrorCode errorCode, SFSObject parameters);

	public delegate void RequestStartedDelegate(RequestType type, SFSObject parameters);

	public delegate void GameUpdateDelegate(string uuid, SFSObject gameState, SFSObject playerInfo);
	#endregion

	#region Reply keys
	/// <summary>
	/// Server time in milliseconds since 1970-01-01 (long), sent with the lobby, the player info
	/// sync and the server time replies.
	/// </summary>
	public const string SERVER_TIME = "st";

	public const string ERROR_CODE_STRING = SFSAPIExtensionInternal.ERROR_CODE_STRING;

	public const string NICK = SFSAPIExtensionInternal.NICK;

	public const string EMAIL = SFSAPIExtensionInternal.EMAIL;

	public const string PASSWORD = SFSAPIExtensionInternal.PASSWORD;

	/// <summary>
	/// Byte keys of the login data.
	/// </summary>
	public const string LOGIN_STATUS = "ls";

	public const string NICK_STATUS = "ns";

	/// <summary>
	/// 1 means the client version equals the server's (see SFSApiResponseParser.VersionCompare).
	/// </summary>
	public const string VERSION_STATUS = "vs";

	/// <summary>
	/// Byte status of an invitation reply; 0 is a new friend.
	/// </summary>
	public const string FRIEND_INVITE_STATUS = "s";
	#endregion

	#region Delegates
	public static RequestResponseDelegate onRequestResponse;

	public static RequestStartedDelegate onRequestStarted;

	public static GameUpdateDelegate onGameUpdateReceived;
	#endregion
}
