using System.Collections;
using Sfs2X.Entities.Data;

/// <summary>
/// Static senders the game calls. Each one prepares its request through SFSAPIExtensionInternal
/// (or SFSAPICoreInternal, SFSAPIFacebookInternal) and puts it in the request queue; the reply
/// comes back through SFSAPIExtensionResponses.onRequestResponse.
/// </summary>
public class SFSAPIExtensionRequests
{
	#region Login
	/// <summary>
	/// Registers a new account; the server chooses its nick.
	/// </summary>
	public static void Login(string language)
	{
		SFSAPIExtensionInternal.LoginPrepare(SFSAPIExtensionInternal.AUTOMATIC_REGISTRATION, LanguageParameters(language));
	}

	/// <summary>
	/// Logs in again with the UUID stored on this device.
	/// </summary>
	public static void AutoLogin(string language)
	{
		SFSAPIExtensionInternal.LoginPrepare(SFSAPIExtensionInternal.UUID_REGISTRATION, LanguageParameters(language));
	}

	public static bool CanAutoLogin()
	{
		return SFSAPICoreInternal.Instance.CanAutoLogin();
	}

	public static void Logout()
	{
		SFSAPICoreInternal.Instance.Logout();
	}

	/// <summary>
	/// The Facebook login runs through the plugin first; SFSAPIFacebookInternal reads both values
	/// when it prepares the login.
	/// </summary>
	public static void LoginByFacebook(bool forceRegister, string language)
	{
		SFSAPIFacebookInternal.forceRegister = forceRegister;
		SFSAPIFacebookInternal.facebookLoginLanguage = language;
		SFSAPIFacebookInternal.LoginByFacebook();
	}

	public static void LoginByNick(string nick, string password, bool forceRegister, string language, string emailForPasswordReset)
	{
		Hashtable parameters = CredentialParameters(password, forceRegister, language, emailForPasswordReset);
		parameters[SFSAPIExtensionInternal.NICK] = nick;
		SFSAPIExtensionInternal.LoginPrepare(SFSAPIExtensionInternal.NICK_REGISTRATION, parameters);
	}

	public static void LoginByEmail(string email, string password, bool forceRegister, string language, string emailForPasswordReset)
	{
		Hashtable parameters = CredentialParameters(password, forceRegister, language, emailForPasswordReset);
		parameters[SFSAPIExtensionInternal.EMAIL] = email;
		SFSAPIExtensionInternal.LoginPrepare(SFSAPIExtensionInternal.EMAIL_REGISTRATION, parameters);
	}

	public static void CheckIfNickExist(string nick)
	{
		SFSAPIExtensionInternal.CheckIfUserExistPrepare(nick, null);
	}

	public static void CheckIfEmailExist(string email)
	{
		SFSAPIExtensionInternal.CheckIfUserExistPrepare(null, email);
	}
	#endregion

	#region Friends
	public static void LoadFriendList()
	{
		SFSAPIExtensionInternal.LoadFriendList();
	}

	public static void DeleteFriend(string uuid)
	{
		SFSAPIExtensionInternal.PrepareDeleteFriend(uuid);
	}

	public static void Poke(string uuid)
	{
		SFSAPIExtensionInternal.PreparePokeRequest(uuid);
	}

	public static void InviteByNick(string nick)
	{
		SFSAPIExtensionInternal.PrepareInviteFriend(SFSAPIExtensionInternal.NICK_INVITATION, nick);
	}

	public static void InviteByEmail(string email)
	{
		SFSAPIExtensionInternal.PrepareInviteFriend(SFSAPIExtensionInternal.EMAIL_INVITATION, email);
	}

	public static void IniviteByFacebook(string fbid)
	{
		SFSAPIExtensionInternal.PrepareInviteFriend(SFSAPIExtensionInternal.FACEBOOK_INVITATION, fbid);
	}

	public static void InviteRandom()
	{
		SFSAPIExtensionInternal.PrepareInviteFriend(SFSAPIExtensionInternal.RANDOM_INVITATION, null);
	}

	public static void InviteByTwitter()
	{
		SFSAPIExtensionInternal.PrepareInviteFriend(SFSAPIExtensionInternal.TWITTER_INVITATION, null);
	}

	public static void InviteBySMS()
	{
		SFSAPIExtensionInternal.PrepareInviteFriend(SFSAPIExtensionInternal.SMS_INVITATION, null);
	}

	/// <summary>
	/// Asks for up to count random opponents without inviting them.
	/// </summary>
	public static void PreviewRandom(int count)
	{
		SFSAPIExtensionInternal.PreparePreviewRandom(SFSAPIExtensionInternal.RANDOM_PREVIEW, count);
	}
	#endregion

	#region Games
	public static void StartGame(string uuid)
	{
		SFSAPIExtensionInternal.PrepareGameRequest(SFSAPIExtensionInternal.START_GAME_ACTION, uuid, null, null);
	}

	public static void MakeMove(string uuid, SFSObject gameState, SFSObject playerInfo)
	{
		SFSAPIExtensionInternal.PrepareGameRequest(SFSAPIExtensionInternal.MAKE_MOVE_ACTION, uuid, gameState, playerInfo);
	}

	public static void SynchronizePlayerInfo(SFSObject playerInfo)
	{
		SFSAPIExtensionInternal.PrepareSynchronizePlayerInfo(playerInfo);
	}

	public static void SynchronizeGameplayBalance(int version)
	{
		SFSAPIExtensionInternal.PrepareSynchronizeGameplayBalance(version);
	}

	public static void GetServerTime()
	{
		SFSAPIExtensionInternal.GetServerTime();
	}
	#endregion

	#region Private methods
	private static Hashtable LanguageParameters(string language)
	{
		Hashtable parameters = new Hashtable();
		parameters[SFSAPIExtensionInternal.SYNCHRONIZE_OPTIONS_LANGUAGE] = language;
		return parameters;
	}

	/// <summary>
	/// A non-null emailForPasswordReset asks the server to reset the password (an empty one
	/// resets it without naming an address).
	/// </summary>
	private static Hashtable CredentialParameters(string password, bool forceRegister, string language, string emailForPasswordReset)
	{
		Hashtable parameters = LanguageParameters(language);
		parameters[SFSAPIExtensionInternal.PASSWORD] = password;
		parameters[SFSAPIExtensionInternal.FORCE_REGISTER] = forceRegister;
		parameters[SFSAPIExtensionInternal.KEY_EMAIL_FOR_FORCE_RESET_PASSWORD] = emailForPasswordReset;
		return parameters;
	}
	#endregion
}
