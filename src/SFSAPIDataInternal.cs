using System;
using System.Collections.Generic;
using UnityEngine;

using Sfs2X;

using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;

public class SFSAPIDataInternal {

  // Identifier
  private string uuid = string.Empty; // uuid is the universal identifier, does not change, SHOULD be the same as used on server
  private string fbid = string.Empty; // FB ID, does not change, we should be the same as Facebook.FB.UserId
  private string name = string.Empty; // Name of requesting user
  private string email = string.Empty; // Email of requesting user
  private string nick = string.Empty; // Screen name of requesting user

  static String  KEY_UUID = "uuid";
  static String  KEY_FBID = "fbid";
  static String  KEY_NAME = "name";
  static String  KEY_EMAIL = "email";
  static String  KEY_NICK = "nick";

  private Texture2D playerAvatar = null; // PlayerAvatar if applicable

  static String  KEY_AUTOMATCH_FRIEND_TIME = "automatch_friend_time";
  private int automatchFriendTime = 0;

  public const int GENERATED_NICK_LENGTH = 12;

  private Dictionary<string, Texture2D> facebookFriendsFBIDsToTexture = new Dictionary<string, Texture2D>();

  private SFSObject playerInfo = null; // PlayerInfo, byte[] is a graphic
  /// <summary>
  /// Each setter writes through to PlayerPrefs and saves, so ClearLoginData also erases these
  /// values on disk.
  /// </summary>
  public string UUID { get { return uuid; } set { uuid = value; PlayerPrefs.SetString(KEY_UUID, uuid); PlayerPrefs.Save(); } }
  public string FBID { get { return fbid; } set { fbid = value; PlayerPrefs.SetString(KEY_FBID, fbid); PlayerPrefs.Save(); } }
  /// <summary>
  /// An empty stored name falls back to Nick, so Name is empty only when both are.
  /// </summary>
  public string Name { get { return name.Equals (string.Empty) ? Nick : name; } set { name = value; PlayerPrefs.SetString(KEY_NAME, name); PlayerPrefs.Save(); } }
  public string Email { get { return email; } set { email = value; PlayerPrefs.SetString(KEY_EMAIL, email); PlayerPrefs.Save(); } }
  public string Nick { get { return nick; } set { nick = value; PlayerPrefs.SetString(KEY_NICK, nick); PlayerPrefs.Save(); } }

  public int GetAutomatchFriendTimePOSIXForUUID() {
    // The key is suffixed with UUID, so each account on the device keeps its own time, and an
    // empty UUID reads a shared key. The default is 0 when nothing is stored.
    automatchFriendTime = PlayerPrefs.GetInt(KEY_AUTOMATCH_FRIEND_TIME + UUID, 0);
    return automatchFriendTime;
  }

  public void SetAutomatchFriendTimePOSIXForUUID(int time) {
    automatchFriendTime = time;
    PlayerPrefs.SetInt(KEY_AUTOMATCH_FRIEND_TIME + UUID, automatchFriendTime);
    PlayerPrefs.Save();
  }

  
  /// <summary>
  /// Stored per UUID as a comma-joined string, so it must be saved while UUID still names the
  /// player it belongs to. An FBID containing a comma would not round-trip.
  /// </summary>
  public void SaveDeletedFacebookFriends() {
	string key = UUID+"_dff";
	string joinedIds = string.Join (",", DeletedFacebookFriends.ToArray());
	PlayerPrefs.SetString(key, joinedIds);
	PlayerPrefs.Save ();
  }

  public void LoadDeletedFacebookFriends() {
	string key = UUID+"_dff";
	if (PlayerPrefs.HasKey(key)) {
	  string storedIds = PlayerPrefs.GetString(key);
	  // An empty stored value splits into one empty entry, so the loaded list holds "" rather than
	  // being empty.
	  string[] fbids = storedIds.Split(',');
	  List<string> fbidList = new List<string>(fbids.Length);
	  fbidList.AddRange(fbids);
	  DeletedFacebookFriends = fbidList;
	}
  }


  public Texture2D PlayerAvatar { get { return playerAvatar; } set { playerAvatar = value; } }
  public SFSObject PlayerInfo { get { return playerInfo; } set { playerInfo = value;
      if (playerInfo != null) {
	if (playerInfo.ContainsKey("UUID")) {
	}
	if (playerInfo.ContainsKey("s")) {
	  byte[] bytes = playerInfo.GetByteArray("s").Bytes;
	}
      }
    } }
  // The avatars of Facebook friends are indexed by FBID
  public Dictionary<string, Texture2D> FacebookFriendsFBIDsToTexture { get { return facebookFriendsFBIDsToTexture; } set { facebookFriendsFBIDsToTexture = value; } }

  // We keep an SFSAPI copy of the nick of our friends
  private Dictionary<string, SFSAPIFriend> friendList = new Dictionary<string, SFSAPIFriend>();
  public Dictionary<string, SFSAPIFriend> FriendList { get { return friendList; } set { friendList = value; } }

  // The FacebookFriendList is exclusively from Facebook.  The reason is that
  // if we implement a "invite Facebook friend" feature *around* the "add friends"
  // feature, then a hacked client will notice that it is sending invites to
  // accounts that it is not friends with.
  private Dictionary<string, SFSAPIFacebookFriend> facebookFriendList = new Dictionary<string, SFSAPIFacebookFriend>();
  public Dictionary<string, SFSAPIFacebookFriend> FacebookFriendList { get { return facebookFriendList; } set { facebookFriendList = value; } }

  private Dictionary<string, string> fbidToUUID = new Dictionary<string, string>();
  public Dictionary<string, string> FBIDtoUUID { get { return fbidToUUID; } set { fbidToUUID = value; } }

  // This is a temporary cache where we first store Facebook friend invites before sending
  // an SmartFox extension to the server.  If we get a response, we clear this these strings
  // from this list and add relationships to fbidToUUID.  If we get a disconnect, we assume
  // that we failed, and the subsequent reconnect will transfer these FBIDs into fbidToUUID
  // as "optimistically added Facebook friends", which will be treated as being offline
  // for the friends-autocomplete feature.
  private string[] invitedFacebookFriends = new string[]{};
  public string[] InvitedFacebookFriends { get { return invitedFacebookFriends; } set { invitedFacebookFriends = value; } }

  private List<string> deletedFriends = new List<string>();
  public List<string> DeletedFriends { get { return deletedFriends; } set { deletedFriends = value; } }

  // The data we have from the user's deleted Facebook friends, encoded in the PlayerPrefs.
  // Necessary because we need to indicate that a Facebook friend has been unfriended by the
  // press of a button, but the server only gets the data after a sync, and we want a disconnect
  // event to wipe out our state, including all data sent to the server.  Hence we need to also
  // maintain a copy of the deleted facebook friends outside of the server sync.
  private List<string> deletedFacebookFriends = new List<string>();
  public List<string> DeletedFacebookFriends { get { return deletedFacebookFriends; } set { deletedFacebookFriends = value; } }

  private Dictionary<string, string> facebookFBIDToName = new Dictionary<string, string>();
  public Dictionary<string, string> FacebookFBIDToName { get { return facebookFBIDToName; } set { facebookFBIDToName = value; } }


  private bool pushDataSynchronized = false;
  public bool PushDataSynchronized { get { return pushDataSynchronized; } set { pushDataSynchronized = value; } }

  // This is a flag which is set to true whenever we synchronize with separate
  // server state, data which may contain changes to the Facebook Friend Lisst
  // (e.g., FriendInfo, Deleted Friends).  Once we have actually synchronized
  // this update, the flag will be set to false again.  While it is true, the
  // Facebook Friend List will not be trusted, and facebook friends (esp. the
  // list-generating FriendAutoComplete) will avoid using the FBID as the name
  // is they know they must be friends, instead waiting for their list update.
  private bool shouldRefreshFacebookFriendList = false;
  public bool ShouldRefreshFacebookFriendList { get { return shouldRefreshFacebookFriendList; } set { shouldRefreshFacebookFriendList = value; } }

  public void SetFacebookUserData(string inFBID, string inName, string inEmail) {
    // FBID and Email are only filled when still empty, so the first social login wins. Name is
    // overwritten on every call.
    if (inFBID != null && FBID.Equals(string.Empty)) {
      FBID = inFBID;
    }
    if (inName != null) {
      // The stored name is the short form, e.g. "Jane Doe" is stored as "Jane D.".
      Name = ProcessRawName(inName, false); // old MagicMole behavior
    }
    if (inEmail != null && Email.Equals(string.Empty)) {
      Email = inEmail;
    }
  }


  /// <summary>
  /// Reads the identity fields straight into the backing fields so that loading does not re-save
  /// them through the setters. Friend data and deleted Facebook friends are not loaded here.
  /// </summary>
  public static SFSAPIDataInternal LoadData() {
    SFSAPIDataInternal data = new SFSAPIDataInternal();
    data.uuid = PlayerPrefs.GetString(KEY_UUID, string.Empty);
    data.name = PlayerPrefs.GetString(KEY_NAME, string.Empty);
    data.nick = PlayerPrefs.GetString(KEY_NICK, string.Empty);
    data.email = PlayerPrefs.GetString(KEY_EMAIL, string.Empty);
    data.fbid = PlayerPrefs.GetString(KEY_FBID, string.Empty);

    SFSAPIBalanceInternal.LoadCurrentEconomicBalanceVersionFromRMS();
    SFSAPIBalanceInternal.LoadCurrentGameplayBalanceVersionFromRMS();

    return data;
  }

  /// <summary>
  /// This is true once any non-empty FBID has been stored. It does not check that a Facebook
  /// session is active.
  /// </summary>
  public bool IsFacebookSynchronized() {
    return !fbid.Equals(string.Empty);
  }

  /// <summary>
  /// deletedFacebookFriends and the FBID-to-name map are left untouched here. The deleted list
  /// lives in PlayerPrefs under the UUID key, outside this reset.
  /// </summary>
  public void ClearLoginData() {
    UUID = string.Empty;
    Nick = string.Empty;
    Email = string.Empty;
    Name = string.Empty;
    FBID = string.Empty;
    facebookFriendsFBIDsToTexture = new Dictionary<string, Texture2D>();
    invitedFacebookFriends = new string[]{};
    friendList = new Dictionary<string, SFSAPIFriend>();
    facebookFriendList = new Dictionary<string, SFSAPIFacebookFriend>();
    fbidToUUID = new Dictionary<string, string>();
    deletedFriends = new List<string>();
  
    PlayerInfo = null;
    pushDataSynchronized = false;
    shouldRefreshFacebookFriendList = false;
    playerAvatar = null;
  }

  public void AddInvitedFriend(SFSObject parameters) {
    string uuid = string.Empty;
    string fbid = string.Empty;
    string nick = string.Empty;
    string name = string.Empty;
    string email = string.Empty;
    SFSAPIFriend friend = null;

    if (!parameters.ContainsKey("d")) {
      return;
    }

    SFSObject friendData = (SFSObject)parameters.GetSFSObject("d");
    byte status = parameters.GetByte(SFSAPIExtensionResponses.FRIEND_INVITE_STATUS);
    // The friend object is built only when both "u" and "n" are present. The "f", "pi" and "g"
    // fields are applied to that object, and "f", "pi" and "g" depend on it existing.
    if (friendData.ContainsKey("u") && friendData.ContainsKey("n")) {
      uuid = friendData.GetUtfString("u");
      nick =  friendData.GetUtfString("n");
      friend =  new SFSAPIFriend(uuid, nick, string.Empty);
      if (friendData.ContainsKey("f")) {
	friend.FBID = friendData.GetUtfString("f");
      }
      if (friendData.ContainsKey("pi")) {
	friend.PlayerInfo = (SFSObject)friendData.GetSFSObject("pi");
      }
      if (friendData.ContainsKey("g")) {
	friend.GameState = (SFSObject)friendData.GetSFSObject("g");
      }

      if (SFSAPIData.delegateFriendListWillChange != null) {
	// Status 7 is the one case where listeners are asked to raise an alert (third argument true).
	// Every other status adds the friend silently.
	if (status != 7) {
	  SFSAPIData.delegateFriendListWillChange(friend, null, false);
	} else {
	  SFSAPIData.delegateFriendListWillChange(friend, null, true); // send alert
	}
      }

      // If this UUID is already a friend, a repeated reply for the same friend replaces the
      // stored entry.
      friendList[friend.UUID] = friend;
    }
    // A value of 2 under "a" marks an automatic friend invite. The full friend list is
    // re-requested so the new friend's data arrives with everything else.
    if (parameters.ContainsKey("a") && (parameters.GetByte("a") == 2)) {
      // if we just received an autofriend invite
      SFSAPIFacebookInternal.GetFriends(); // ask for, and get, a list of our friends and their data
    }

    // This fires even when "d" had no "u", in which case the added friend passed to listeners is
    // null.
    if (SFSAPIData.delegateFriendListChanged != null) {
      if (status != 7) {
	SFSAPIData.delegateFriendListChanged(friend, null, false);
      } else {
	SFSAPIData.delegateFriendListChanged(friend, null, true);
      }
    }
  }

  public void RemoveDeletedFriend(SFSObject parameters) {
    byte status = parameters.GetByte("s");
    // Only statuses 0 and 1 remove a friend. Status 1 also records the nick in
    // SFSAPIData.DeletedFriends.
    if (status == 0 || status == 1) {
      if (parameters.ContainsKey("u")) {
	string uuid = parameters.GetUtfString("u");
	// The lookup goes through SFSAPIData and the removal through SFSAPICoreInternal.Instance
	// rather than this instance. Both must refer to the same data for the lookup and the removal
	// to agree.
	if (SFSAPIData.FriendList.ContainsKey(uuid)) {
	  SFSAPIFriend friend = SFSAPIData.FriendList[uuid];

	  if (SFSAPIData.delegateFriendListWillChange != null) {
	    SFSAPIData.delegateFriendListWillChange(null, friend, false);
	  }
	  
	  // add to the list of Facebook friends we have deleted, in case the question
	  // is asked before we get a server synchronization
	  if (friend.FBID != null && !friend.FBID.Equals(string.Empty)) {

	    // now that we have a Facebook Friend which has been deleted, we should invalidate
	    // our list of Facebook friends and re-retrieve it; we do this by ONLY flagging
	    // the FacebookFriendList when it currently contains the person being deleted.  If
	    // we are deleting someone whom we have not yet (via a Sync) acknowledged as a
	    // Facebook friend, we do not need to re-retrieve the FacebookFriendList; *however*
	    // we do need to invalidate it if someone is deleted and we have not yet done
	    // a facebook friend syncrhonization
	    if (FacebookFriendList != null && FacebookFriendList.Count > 0) {
	      // A non-empty list that lacks this FBID has already been synced without them, so no
	      // refresh is needed. An empty list has never been synced, so it is always flagged.
	      if (FacebookFriendList.ContainsKey(friend.FBID)) { // if we still know that they're a FB friend
		shouldRefreshFacebookFriendList = true;
	      }
	    } else {
	      shouldRefreshFacebookFriendList = true;
	    }
	    
	    // Persisted immediately so the deletion survives a disconnect that wipes the in-memory
	    // state before the server sync.
	    DeletedFacebookFriends.Add(friend.FBID);
	    SaveDeletedFacebookFriends();
	  }
	  
	  // reset friend invite time clock for Facebook friend
	  if (friend.FBID != null && !friend.FBID.Equals(string.Empty) && SFSAPICoreInternal.Instance.GetDataInternal().facebookFriendList.ContainsKey(friend.FBID)) {
	    SFSAPICoreInternal.Instance.GetDataInternal().facebookFriendList[friend.FBID].ClearInviteTime();
	  }

	  // remove the friend from the friend list
	  SFSAPICoreInternal.Instance.GetDataInternal().FriendList.Remove(friend.UUID);
	  if (status == 1) {
	    SFSAPIData.DeletedFriends.Add(friend.Nick);
	  }
	  
	  if (SFSAPIData.delegateFriendListChanged != null) {
	    SFSAPIData.delegateFriendListChanged(null, friend, false);
	  }
	}
      }
    }
  }

  /// <summary>
  /// Builds a short name from the first two space-separated words. The first word is capped at
  /// GENERATED_NICK_LENGTH - 1 characters, leaving room for one initial. Example: "Christopher
  /// Robin" becomes "Christophe" + "R" = "ChristopheR" when generateNick is true, or "Christophe
  /// R." when it is false. Only the second word's first letter is used, and later words are
  /// ignored. rawName must not be null, since Split is called on it directly.
  /// </summary>
  public static string ProcessRawName(string rawName, bool generateNick) {
    string[] nameList = rawName.Split(' ');

    string processedName = string.Empty;
    if (nameList.Length > 0 && nameList[0] != null) {
      processedName += nameList[0].Substring(0, Math.Min(nameList[0].Length, GENERATED_NICK_LENGTH - 1));
    }
    if (nameList.Length > 1) {
      if (generateNick) {
	// Split(' ') yields empty entries for doubled spaces, so "Ann  Lee" gives an empty second word
	// and no initial is appended.
	if (!string.IsNullOrEmpty(nameList[1])) {
	  processedName += nameList[1][0]; // slightly different than MagicMole, which took the *last* initial rather than the first
	}
      } else {
	if (!string.IsNullOrEmpty(nameList[1])) {
	  processedName += " ";
	  processedName += nameList[1][0]; // slightly different than MagicMole, which took the *last* initial rather than the first
	  processedName += ".";
	}
      }
    }

    return processedName;
  }
}
