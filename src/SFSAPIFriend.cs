using System;
using Sfs2X.Entities.Data;
using UnityEngine;

/// <summary>
/// A friend (opponent) as the server lists him: identity, his player info and the state of the
/// game with him. The time of the last poke is kept in PlayerPrefs under the logged-in user, so
/// a poke can be sent again only after POKE_DELAY_SECONDS.
/// </summary>
public class SFSAPIFriend
{
	#region Fields
	private const int POKE_DELAY_SECONDS = 24 * 60 * 60;

	private const string KEY_POKE_TIME = "poke_time_";

	private string uuid;
	private string nick;
	private string fbid;

	private SFSObject playerInfo;
	private SFSObject gameState;

	/// <summary>
	/// POSIX seconds of the last poke; 0 means none.
	/// </summary>
	private int pokeTimePOSIX;
	#endregion

	public SFSAPIFriend(string uuid, string nick, string fbid)
	{
		this.uuid = uuid;
		this.nick = nick;
		this.fbid = fbid;
	}

	#region Properties
	public string UUID
	{
		get { return uuid; }
	}

	public string Nick
	{
		get { return nick; }
	}

	public string FBID
	{
		get { return fbid; }
		set { fbid = value; }
	}

	/// <summary>
	/// The name from the player's Facebook friend table when the friend is one of them, the nick
	/// otherwise.
	/// </summary>
	public string Name
	{
		get
		{
			string facebookName;
			if (!string.IsNullOrEmpty(fbid) && SFSAPICoreInternal.Instance.GetDataInternal().FacebookFBIDToName.TryGetValue(fbid, out facebookName))
			{
				return facebookName;
			}
			return nick;
		}
	}

	/// <summary>
	/// The Facebook avatar once it has been downloaded, else null.
	/// </summary>
	public Texture2D Avatar
	{
		get
		{
			Texture2D avatar = null;
			if (!string.IsNullOrEmpty(fbid))
			{
				SFSAPICoreInternal.Instance.GetDataInternal().FacebookFriendsFBIDsToTexture.TryGetValue(fbid, out avatar);
			}
			return avatar;
		}
	}

	public SFSObject PlayerInfo
	{
		get { return playerInfo; }
		set { playerInfo = value; }
	}

	public SFSObject GameState
	{
		get { return gameState; }
		set { gameState = value; }
	}
	#endregion

	#region Poke
	public bool CanBePoked()
	{
		return SFSAPIFacebookFriend.SecondsLeftOfDelay(pokeTimePOSIX, POKE_DELAY_SECONDS) == 0;
	}

	public void SetPokeSent()
	{
		pokeTimePOSIX = (int)SFSAPIFacebookFriend.CurrentPOSIXTimeSeconds();
		UserPlayerPrefs.SetUserInt(KEY_POKE_TIME + uuid, pokeTimePOSIX);
		PlayerPrefs.Save();
	}

	public void ClearPokeSent()
	{
		pokeTimePOSIX = 0;
		UserPlayerPrefs.DeleteUserKey(KEY_POKE_TIME + uuid);
	}

	/// <summary>
	/// Time left until the next poke, zero when a poke can be sent.
	/// </summary>
	public TimeSpan TimeToNextPokeFormatted()
	{
		return TimeSpan.FromSeconds(SFSAPIFacebookFriend.SecondsLeftOfDelay(pokeTimePOSIX, POKE_DELAY_SECONDS));
	}

	public void LoadPokeStatusFromRMS()
	{
		pokeTimePOSIX = UserPlayerPrefs.GetUserInt(KEY_POKE_TIME + uuid);
	}
	#endregion
}
