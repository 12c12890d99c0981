using UnityEngine;

/// <summary>
/// Static front of the Facebook and Twitter side: requests go to SFSAPIFacebookInternal and
/// SFSAPITwitterInternal, results come back through the delegates below.
/// </summary>
public class SFSAPISocialRequestsAndResponses
{
	#region Types
	public enum SocialResponseErrorCode
	{
		NO_ERROR = 0,
		FACEBOOK_ERROR_OBTAINING_FRIENDS_FROM_FB,
		FACEBOOK_ERROR_OBTAINING_FRIENDS_FROM_SERVER,
		FACEBOOK_ERROR_POST_TO_WALL,
		FACEBOOK_INVALID_LOGIN,
		TWITTER_INVALID_LOGIN,
		TWITTER_POST_FAILED,
		TWITTER_STATUS_IS_A_DUPLICATE,
	}

	public delegate void FacebookResultDelegate(bool success, SocialResponseErrorCode errorCode, string message);

	public delegate void FacebookAvatarDelegate(string fbid, Texture2D avatar);

	public delegate void TwitterResultDelegate(bool success, SocialResponseErrorCode errorCode);
	#endregion

	#region Delegates
	public static FacebookResultDelegate onFacebookPostDelegate;

	public static FacebookResultDelegate onFacebookFriendsLoadedDelegate;

	public static FacebookAvatarDelegate onFacebookAvatarLoadedDelegate;

	public static TwitterResultDelegate onTwitterLoginDelegate;

	public static TwitterResultDelegate onTwitterPostDelegate;
	#endregion

	#region Public methods
	/// <summary>
	/// Loads the Facebook friends and then the lobby with them; the result arrives in
	/// onFacebookFriendsLoadedDelegate.
	/// </summary>
	public static void FacebookLoadFriends()
	{
		SFSAPIFacebookInternal.action = SFSAPIFacebookInternal.FacebookAction.GET_FRIENDS;
		SFSAPIFacebookInternal.GetFriends();
	}

	public static void FacebookLoadAvatar(string fbid)
	{
		SFSAPIFacebookInternal.LoadAvatar(fbid);
	}

	/// <summary>
	/// Posts on the player's own wall.
	/// </summary>
	public static void FacebookPostToWall(string title, string text, string link)
	{
		SFSAPIFacebookInternal.FacebookPost(title, text, link, null, false);
	}

	public static void TwitterLogin()
	{
		SFSAPITwitterInternal.Login();
	}

	public static void TwitterPostStatusUpdate(string status)
	{
		SFSAPITwitterInternal.PostStatusUpdate(status);
	}
	#endregion
}
