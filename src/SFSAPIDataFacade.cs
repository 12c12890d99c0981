using System.Collections.Generic;
using Sfs2X.Entities.Data;
using UnityEngine;

/// <summary>
/// Static view of the logged-in player's data and friend lists. Everything is read from and
/// written to SFSAPICoreInternal.Instance.GetDataInternal(), so it lives as long as that
/// singleton.
/// </summary>
public class SFSAPIData
{
	#region Types
	/// <summary>
	/// added or removed is null when the whole list is rebuilt; alert asks listeners to tell the
	/// player.
	/// </summary>
	public delegate void FriendListDelegate(SFSAPIFriend added, SFSAPIFriend removed, bool alert);
	#endregion

	#region Delegates
	public static FriendListDelegate delegateFriendListWillChange;

	public static FriendListDelegate delegateFriendListChanged;
	#endregion

	#region Properties
	private static SFSAPIDataInternal Data
	{
		get { return SFSAPICoreInternal.Instance.GetDataInternal(); }
	}

	public static string UUID
	{
		get { return Data.UUID; }
	}

	public static Texture2D Avatar
	{
		get { return Data.PlayerAvatar; }
	}

	public static SFSObject PlayerInfo
	{
		get { return Data.PlayerInfo; }
		set { Data.PlayerInfo = value; }
	}

	public static Dictionary<string, SFSAPIFriend> FriendList
	{
		get { return Data.FriendList; }
	}

	public static Dictionary<string, SFSAPIFacebookFriend> FacebookFriendList
	{
		get { return Data.FacebookFriendList; }
	}

	public static Dictionary<string, string> FBIDtoUUID
	{
		get { return Data.FBIDtoUUID; }
	}

	/// <summary>
	/// Nicks of the friends the server removed, kept until the lobby has told the player.
	/// </summary>
	public static List<string> DeletedFriends
	{
		get { return Data.DeletedFriends; }
	}

	public static bool ShouldRefreshFacebookFriendList
	{
		get { return Data.ShouldRefreshFacebookFriendList; }
		set { Data.ShouldRefreshFacebookFriendList = value; }
	}
	#endregion

	#region Public methods
	public static string Name()
	{
		return Data.Name;
	}

	public static string Nick()
	{
		return Data.Nick;
	}

	public static string Email()
	{
		return Data.Email;
	}

	public static string FBID()
	{
		return Data.FBID;
	}

	public static bool IsFacebookSynchronized()
	{
		return Data.IsFacebookSynchronized();
	}
	#endregion
}
