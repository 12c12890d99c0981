using System;
using UnityEngine;

/// <summary>
/// A Facebook friend of the player who may be invited to the game. Whether he was invited, and
/// when, is kept in PlayerPrefs under the logged-in user; a reminder can be sent only
/// INVITE_DELAY_SECONDS after the last invitation.
/// </summary>
public class SFSAPIFacebookFriend
{
	#region Fields
	private const int INVITE_DELAY_SECONDS = 24 * 60 * 60;

	private const string KEY_INVITED = "fb_invited_";

	private const string KEY_INVITE_TIME = "fb_invite_time_";

	private static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	private string fbid;
	private string name;

	private bool invited;

	/// <summary>
	/// POSIX seconds of the last invitation; 0 means none.
	/// </summary>
	private int inviteTimePOSIX;
	#endregion

	public SFSAPIFacebookFriend(string fbid, string name)
	{
		this.fbid = fbid;
		this.name = name;
	}

	#region Properties
	public string FBID
	{
		get { return fbid; }
	}

	public string Name
	{
		get { return name; }
	}

	public Texture2D Avatar
	{
		get
		{
			Texture2D avatar = null;
			SFSAPICoreInternal.Instance.GetDataInternal().FacebookFriendsFBIDsToTexture.TryGetValue(fbid, out avatar);
			return avatar;
		}
	}
	#endregion

	#region Invitation
	public bool IsAlreadyInvited()
	{
		return invited;
	}

	public bool CanBeRemindedAboutInvitation()
	{
		return SecondsLeftOfDelay(inviteTimePOSIX, INVITE_DELAY_SECONDS) == 0;
	}

	/// <summary>
	/// True when the player removed this friend from his game friends on this device.
	/// </summary>
	public bool WasDeleted()
	{
		return SFSAPICoreInternal.Instance.GetDataInternal().DeletedFacebookFriends.Contains(fbid);
	}

	/// <summary>
	/// Time left until a reminder may be sent, zero when it may be sent now.
	/// </summary>
	public TimeSpan TimeToNextInviteFormatted()
	{
		return TimeSpan.FromSeconds(SecondsLeftOfDelay(inviteTimePOSIX, INVITE_DELAY_SECONDS));
	}

	/// <summary>
	/// The server reports the friend as invited. The reminder clock starts now unless an
	/// invitation time is already known.
	/// </summary>
	public void SetIsInvited()
	{
		invited = true;
		UserPlayerPrefs.SetUserBool(KEY_INVITED + fbid, true);
		if (inviteTimePOSIX == 0)
		{
			SaveInviteTime();
		}
		PlayerPrefs.Save();
	}

	/// <summary>
	/// An invitation was just posted to the friend's wall: the reminder clock starts again.
	/// </summary>
	public void SetInvitePosted()
	{
		invited = true;
		UserPlayerPrefs.SetUserBool(KEY_INVITED + fbid, true);
		SaveInviteTime();
		PlayerPrefs.Save();
	}

	public void ClearInviteTime()
	{
		inviteTimePOSIX = 0;
		UserPlayerPrefs.DeleteUserKey(KEY_INVITE_TIME + fbid);
	}

	public void LoadInvitationStatusFromRMS()
	{
		invited = UserPlayerPrefs.GetUserBool(KEY_INVITED + fbid);
		inviteTimePOSIX = UserPlayerPrefs.GetUserInt(KEY_INVITE_TIME + fbid);
	}
	#endregion

	#region Time
	public static long CurrentPOSIXTimeSeconds()
	{
		return (long)(DateTime.UtcNow - epoch).TotalSeconds;
	}

	public static DateTime UnixTimeStampToDateTime(int timeStamp)
	{
		return epoch.AddSeconds(timeStamp).ToLocalTime();
	}

	/// <summary>
	/// Seconds left of a wait of delaySeconds that started at startPOSIX; 0 when it is over or
	/// never started (startPOSIX 0).
	/// </summary>
	internal static long SecondsLeftOfDelay(int startPOSIX, int delaySeconds)
	{
		return startPOSIX == 0 ? 0 : Math.Max(0, startPOSIX + delaySeconds - CurrentPOSIXTimeSeconds());
	}
	#endregion

	private void SaveInviteTime()
	{
		inviteTimePOSIX = (int)CurrentPOSIXTimeSeconds();
		UserPlayerPrefs.SetUserInt(KEY_INVITE_TIME + fbid, inviteTimePOSIX);
	}
}
