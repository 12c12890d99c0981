/*
 * Builds the client's requests to a SmartFoxServer extension and reads back the friend lobby
 * reply. The requests cover login and registration, user-existence checks, option and push sync,
 * password reset, the friend lobby, invitations, friend deletion, game moves, pokes, server time
 * and balance sync. Most methods fill an SFSObject with a COMMAND name and an ACTION byte, wrap it
 * in an OutgoingRequest and add it to SFSAPIRequestQueue. LoginSend and CheckUserExistSend instead
 * take a finished parameter object and send a LoginRequest straight to SmartFox. Static fields
 * hold values from the last request of each kind. ParseLoadFriendsRequest rebuilds the stored
 * friend, Facebook-id and deleted-friend data from the lobby reply and fires the list-change
 * events around that work.
 */
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using SFSRequestType = RequestType;
using SFSExtensionResponseErrorCode = SFSAPIExtensionResponses.ExtensionResponseErrorCode;

/// <summary>
/// Every member is static. The one coroutine runs on SFSAPICoreInternal.Instance, so the class
/// needs no instance of its own in a scene.
/// </summary>
public class SFSAPIExtensionInternal : MonoBehaviour
{

  //  Login constants

  public const string COMMAND = "command";

  /// <summary>
  /// Key for the byte that picks the variant of a command. For logins it holds one of the
  /// registration mode constants below, and LoginSend and CheckUserExistSend branch on it.
  /// </summary>
  public const string ACTION = "a";

  /// <summary>
  /// Sent with every login built by LoginPrepare, whatever the mode.
  /// </summary>
  public const string APP_VERSION = "v";

  //parameters for login (e-mail registration)
  public const string EMAIL = "e";
  /** Parameter key */
  public const string NICK = "n";
  /** Parameter key */
  public const string PASSWORD = "p";
  /** Parameter key */
  public const string FORCE_REGISTER = "f";

  /** Parameter key */
  public const string KEY_FORCE_RESET_PASSWORD = "rp";

  /** Parameter key */
  public const string KEY_EMAIL_FOR_FORCE_RESET_PASSWORD = "erp";
  /** Parameter key */
  public const string KEY_COUNTRY = "c";

  /** Parameter key */
  public const string KEY_ECONOMIC_BALANCE_VERSION = "ev";
  /** Parameter key */
  public const string KEY_GAMEPLAY_BALANCE_VERSION = "gv";
  /** Parameter key */
  public const string KEY_ECONOMIC_BALANCE = "eb";
  /** Parameter key */
  public const string KEY_GAMEPLAY_BALANCE = "gb";

  /** Parameter key */
  public const string ERROR_CODE = "errorCode";

  /** Parameter key */
  public const string ERROR_CODE_STRING = "errorMessage";
  /** Registration mode */
  public const byte FACEBOOK_REGISTRATION = 0;
  /** Registration mode */
  public const byte EMAIL_REGISTRATION = 1;
  /** Registration mode */
  public const byte NICK_REGISTRATION = 2;
  /** Registration mode */
  public const byte AUTOMATIC_REGISTRATION = 3;
  /** Registration mode */
  public const byte UUID_REGISTRATION = 4;
  /** Registration mode **/
  public const byte CHECK_USER_EXIST = 5;
  /** Check user exists key **/
  public const string KEY_CHECK_USEREXIST_NE = "ne";
  /** Check user exists key **/
  public const string KEY_CHECK_USEREXIST_EMAILORNICK = "email_or_nick";

  /** Parameter key */
  public const string UUID = "u";

  //parameters for the synchronize options command

  public const string SYNCHRONIZE_OPTIONS_COMMAND = "synch_options";
  /** Command action */
  public const byte SYNCHRONIZE_OPTIONS_ACTION = 0;
  /** Parameter key */
  public const string SYNCHRONIZE_OPTIONS_DATA = "d";

  /** Parameter keys **/
  public const string PUSH_STATUS = "pst";
  /// <summary>
  /// The push config goes out at login and in option syncs. The device id and XID go only in option
  /// syncs, and only when PushNotificationManager returns non-null values.
  /// </summary>
  public const string PUSH_XC = "pxc";
  public const string PUSH_DID = "pdid";
  public const string PUSH_XID = "pxid";
  public const string FBID = "fbid";

  /** Parameter key */
  public const string SYNCHRONIZE_OPTIONS_FBID = "f";
  /** Parameter key */
  public const string SYNCHRONIZE_OPTIONS_LANGUAGE = "l";
  /** Parameter key */
  public const string ALLOW_RANDOM_ATTACK = "r";

  //parameters for the reset password command
  public const string RESET_PASSWORD_COMMAND = "reset_password";
  /** Command action */
  public const byte KEY_RESET_PASSWORD_ACTION = 0;

  //parameters for the invitations command

  public const string INVITE_FRIEND_COMMAND = "invite";
  /** Parameter key */
  public const string INVITE_FRIEND_DATA = "d";

  /** Invitation type */
  public const byte NICK_INVITATION = 0;
  /** Invitation type */
  public const byte EMAIL_INVITATION = 1;
  /** Invitation type */ //DO NOT CHANGE THESE ID's as extension depends on them from stage
  public const byte FACEBOOK_INVITATION = 2;
  /** Invitation type */
  public const byte RANDOM_INVITATION = 3;
  /** Invitation type */
  public const byte RANDOM_PREVIEW = 4;
  /** Invitation type */
  public const byte TWITTER_INVITATION = 5;
  /** Invitation type */
  public const byte SMS_INVITATION = 6;


  /** Parameter key */
  public const string FBID_INVITATION = "f";

  /** Parameter key */
  public const string PLAYER_INFO = "pi";
  /** Parameter key */
  public const string KEY_FRIEND_INFO = "fi";
  /** Parameter key */
  public const string GAME_STATE = "g";
  /** Parameter key */
  public const string FACEBOOK_INVITATION_STATUS = "i";

  /** Parameter key */
  public const string KEY_PREVIEW_FRIEND_FOUND_STATUS = "p";

  /** Parameter key */
  public const string KEY_NUM_FRIENDS_TO_PREVIEW = "pn";
  /** Parameter key */
  public const string KEY_PREVIEW_FRIENDS_ARRAY = "pf";

  /** Parameter Value */
  public const byte VALUE_PREVIEW_FRIEND_NOT_FOUND = 5;

  /** Parameter Value */
  public const byte VALUE_PREVIEW_FRIEND_FOUND = 6;

  //parameters for the delete friend command
  public const string DELETE_FRIEND_COMMAND = "del_friend";
  /** Command action */
  public const int DELETE_FRIEND_ACTION = 0;
  /** Parameter key */
  public const string DELETE_FRIEND_UUID = "u";
  /** Parameter key */
  public const string DELETE_FRIEND_IS_FB_FRIEND = "fb";

  //parameters for the make moves handlers command
  public const string MOVE_HANDLER_COMMAND = "game_handler";
  public const string MOVE_START_HANDLER_COMMAND_RESPONSE = "start_handler";
  public const string START_UPDATE_COMMAND = "start_update_handler";

  public const string MOVE_MAKE_HANDLER_COMMAND_RESPONSE = "move_handler";
  public const string MOVE_UPDATE_COMMAND = "move_update_handler";

  public const string SYNC_PLAYER_INFO_COMMAND_RESPONSE = "player_info_synch_handler";

  public const string GET_SERVER_TIME_COMMAND_RESPONSE = "get_server_time";

  /** Player action */
  public const byte START_GAME_ACTION = 0;
  /** Player action */
  public const byte MAKE_MOVE_ACTION = 1;
  /** Player action */
  public const byte GET_SERVER_TIME = 4;
  /** Parameter key */
  public const string MAKE_MOVE_NAME = "n";


  /** Player action */
  public const byte SYNCHRONIZE_PLAYER_INFO_ACTION = 2;
  /** Parameter key */
  public const string PLAYER_INFO_RESPONSE = "m";

  //parameters for the poke command
  public const string POKE_COMMAND = "poke";
  /** Command action */
  public const byte POKE_ACTION = 0;

  //parameters for the synchronize balance command
  public const string SYNCHRONIZE_BALANCE_COMMAND = "balance_synch_handler";
  /** Command action */
  public const byte KEY_SYNCHRONIZE_BALANCE_ACTION = 3;

  /// <summary>
  /// Set by SynchronizeOptionsPrepare only when a nick is passed. It keeps the last nick requested,
  /// not one the server has confirmed.
  /// </summary>
  public static string newSynchronizedNick;

  /// <summary>
  /// Same rule as newSynchronizedNick, for the e-mail argument.
  /// </summary>
  public static string newSynchronizedEmail;

  /// <summary>
  /// These are static fields rather than consts, so they can be reassigned at runtime. FBID_LIST
  /// and LOBBY_FBID are equal strings used in opposite directions: one names the outgoing id list,
  /// the other names the id inside each friend entry of the reply.
  /// </summary>
  public static string SYNCHRONIZE_FRIENDS_COMMAND = "load_lobby";
  public static string FBID_LIST = "f";
  public static string FRIEND_LIST = "fr";
  public static string LOBBY_FBID = "f";
  public static string LOBBY_INVITED_FBIDS = "inv";
  public static string DELETED_FRIENDS = "del";

  /// <summary>
  /// Set only by PrepareInviteFriend for Facebook invitations, and never cleared here.
  /// </summary>
  public static string FBIDToInvite = string.Empty;

  public static byte SYNCHRONIZE_FRIENDS_ACTION = 0;

  /// <summary>
  /// Written by PrepareGameRequest for every action, even before its parameter check can reject a
  /// move.
  /// </summary>
  public static string makeMoveUUID;

  /// <summary>
  /// Hold the last player info and game state passed to PrepareGameRequest or
  /// PrepareSynchronizePlayerInfo. PrepareSynchronizePlayerInfo updates only the player info.
  /// </summary>
  public static SFSObject playerInfoToSynchronize;
  public static SFSObject gameStateToSynchronize;
  public static string uuidToSynchronizeGameState;

  /// <summary>
  /// Set to true when a lobby request carries the Facebook id list. Nothing in this class sets it
  /// back to false.
  /// </summary>
  public static bool automatchingFacebookFriendsRequest;

  /// <summary>
  /// If CheckIfUserExistPrepare gets two nulls, the value from the previous call is sent again.
  /// </summary>
  public static string emailOrNickToCheck;

  /// <summary>
  /// Once true, SynchronizePushDataDelayed never sends again, because nothing here resets it.
  /// </summary>
  static bool delayedPushSent;

  /// <summary>
  /// Login the specified parameters.
  /// </summary>
  /// <param name='parameters'>
  /// Parameters.
  /// </param>
  public static void LoginSend (SFSObject parameters)
  {
    // The stored Facebook profile fields are cleared for every non-Facebook login. This stops an
    // earlier Facebook attempt from staying attached to a session that logs in some other way.
    if(parameters.GetByte(ACTION)!=FACEBOOK_REGISTRATION) {
      SFSAPIFacebookInternal.facebookDataFBID = null;
      SFSAPIFacebookInternal.facebookDataEmail = null;
      SFSAPIFacebookInternal.facebookDataName = null;
    }

    // Each branch picks the LoginRequest user name: empty for automatic, the Facebook id, the
    // stored UUID, the e-mail or the nick. The ACTION values differ, so at most one branch sends.
    // A value with no branch, such as CHECK_USER_EXIST, sends nothing.
    if(parameters.GetByte(ACTION)==AUTOMATIC_REGISTRATION) {
      SFSAPICoreInternal.Instance.SmartFox.Send(new LoginRequest(string.Empty,string.Empty,SFSAPIAdditionalConfig.ZONE_NAME,parameters));
    }

    if(parameters.GetByte(ACTION)==FACEBOOK_REGISTRATION) {
      SFSAPICoreInternal.Instance.SmartFox.Send(new LoginRequest(SFSAPIFacebookInternal.facebookDataFBID,string.Empty,SFSAPIAdditionalConfig.ZONE_NAME,parameters));
    }

    if(parameters.GetByte(ACTION)==UUID_REGISTRATION) {
      //extension will choose the right nickname when logging in with for the first time
      //registration with UUID
      SFSAPICoreInternal.Instance.SmartFox.Send(new LoginRequest(SFSAPICoreInternal.Instance.GetDataInternal().UUID,string.Empty,SFSAPIAdditionalConfig.ZONE_NAME,parameters));
    }

    if(parameters.GetByte(ACTION)==EMAIL_REGISTRATION) {
      //account registration with email
      string email = parameters.GetUtfString(EMAIL);
      string password = parameters.GetUtfString(PASSWORD);
      // The e-mail is removed once it has been copied into the user name, so it travels only as
      // the login name. The password stays in the parameters and is also the LoginRequest
      // password.
      parameters.RemoveElement(EMAIL);
      SFSAPICoreInternal.Instance.SmartFox.Send(new LoginRequest(email,password,SFSAPIAdditionalConfig.ZONE_NAME,parameters));
    }

    if(parameters.GetByte(ACTION)==NICK_REGISTRATION) {
      //account registration with nickname
      string nick = parameters.GetUtfString(NICK);
      string password = parameters.GetUtfString(PASSWORD);
      // As with e-mail, the nick leaves the parameter object and is sent only as the login name.
      parameters.RemoveElement(NICK);
      SFSAPICoreInternal.Instance.SmartFox.Send(new LoginRequest(nick,password,SFSAPIAdditionalConfig.ZONE_NAME,parameters));
    }
  }

  /// <summary>
  /// Fills in the fields every mode shares, then adds the ones for the chosen mode. Facebook mode
  /// reads the static Facebook data and ignores loginParameters. E-mail and nick modes need
  /// FORCE_REGISTER stored as a bool, because unboxing a missing entry throws. A missing string
  /// entry is simply sent as null.
  /// </summary>
  public static void LoginPrepare(byte action, Hashtable loginParameters)
  {
    SFSObject parameters = new SFSObject();
    OutgoingRequest request = null;
    parameters.PutByte(ACTION, action);
    parameters.PutUtfString(APP_VERSION, SFSAPICoreInternal.GetAppVersionName());
    // Balance versions go to the server as strings, not numbers.
    parameters.PutUtfString(KEY_ECONOMIC_BALANCE_VERSION, SFSAPIBalanceInternal.currentEconomicBalanceVersion.ToString());
    parameters.PutUtfString(KEY_GAMEPLAY_BALANCE_VERSION, SFSAPIBalanceInternal.currentGameplayBalanceVersion.ToString());
    parameters.PutUtfString(KEY_COUNTRY, PingAND.Instance.GetCountry());
    parameters.PutUtfString(PUSH_XC, PushNotificationManager.Instance.GetPushConfiguration());

    if(action==AUTOMATIC_REGISTRATION) {
      parameters.PutUtfString(SYNCHRONIZE_OPTIONS_LANGUAGE, (string)loginParameters[SYNCHRONIZE_OPTIONS_LANGUAGE]);
      request = new OutgoingRequest(SFSRequestType.REQUEST_LOGIN, parameters);
    }

    if(action==FACEBOOK_REGISTRATION) {
      string generatedNick = SFSAPIFacebookInternal.CreateNick(SFSAPIFacebookInternal.facebookDataName);
      parameters.PutUtfString(EMAIL, SFSAPIFacebookInternal.facebookDataEmail);
      parameters.PutUtfString(NICK, generatedNick);
      parameters.PutBool(FORCE_REGISTER, SFSAPIFacebookInternal.forceRegister);
      parameters.PutUtfString(SYNCHRONIZE_OPTIONS_LANGUAGE, SFSAPIFacebookInternal.facebookLoginLanguage);
      // The language is cleared after use, so each Facebook login uses it only once.
      SFSAPIFacebookInternal.facebookLoginLanguage = null;
      request = new OutgoingRequest(SFSRequestType.REQUEST_LOGIN, parameters);
    }

    if(action==UUID_REGISTRATION) {
      parameters.PutUtfString(SYNCHRONIZE_OPTIONS_LANGUAGE, (string)loginParameters[SYNCHRONIZE_OPTIONS_LANGUAGE]);
      request = new OutgoingRequest(SFSRequestType.REQUEST_LOGIN, parameters);
    }

    if(action==EMAIL_REGISTRATION) {
      parameters.PutUtfString(EMAIL, (string)loginParameters[EMAIL]);
      parameters.PutUtfString(PASSWORD, (string)loginParameters[PASSWORD]);
      parameters.PutBool(FORCE_REGISTER, (bool)loginParameters[FORCE_REGISTER]);
      parameters.PutUtfString(SYNCHRONIZE_OPTIONS_LANGUAGE, (string)loginParameters[SYNCHRONIZE_OPTIONS_LANGUAGE]);

      // The reset flag is set whenever the entry exists, even if it is empty. The e-mail is added
      // only when it is not empty. For example, "" sends just rp=true, while "a@b" sends both
      // keys.
      if(loginParameters[KEY_EMAIL_FOR_FORCE_RESET_PASSWORD]!=null) {
        if(!((string)loginParameters[KEY_EMAIL_FOR_FORCE_RESET_PASSWORD]).Equals(string.Empty)) {
          parameters.PutUtfString(KEY_EMAIL_FOR_FORCE_RESET_PASSWORD, (string)loginParameters[KEY_EMAIL_FOR_FORCE_RESET_PASSWORD]);
        }
        parameters.PutBool(KEY_FORCE_RESET_PASSWORD, true);
      }
      request = new OutgoingRequest(SFSRequestType.REQUEST_LOGIN, parameters);
    }

    if(action==NICK_REGISTRATION) {
      parameters.PutUtfString(NICK, (string)loginParameters[NICK]);
      parameters.PutUtfString(PASSWORD, (string)loginParameters[PASSWORD]);
      parameters.PutBool(FORCE_REGISTER, (bool)loginParameters[FORCE_REGISTER]);
      parameters.PutUtfString(SYNCHRONIZE_OPTIONS_LANGUAGE, (string)loginParameters[SYNCHRONIZE_OPTIONS_LANGUAGE]);

      // Same reset-password handling as the e-mail branch.
      if(loginParameters[KEY_EMAIL_FOR_FORCE_RESET_PASSWORD]!=null) {
        if(!((string)loginParameters[KEY_EMAIL_FOR_FORCE_RESET_PASSWORD]).Equals(string.Empty)) {
          parameters.PutUtfString(KEY_EMAIL_FOR_FORCE_RESET_PASSWORD, (string)loginParameters[KEY_EMAIL_FOR_FORCE_RESET_PASSWORD]);
        }
        parameters.PutBool(KEY_FORCE_RESET_PASSWORD, true);
      }
      request = new OutgoingRequest(SFSRequestType.REQUEST_LOGIN, parameters);
    }
    SFSAPIRequestQueue.Instance.AddToRequestQueue(request);
  }

  /// <summary>
  /// A user-existence check is sent as a LoginRequest: the e-mail or nick is the user name and the
  /// password is empty. Any other ACTION is reported as GENERAL_ERROR through onRequestResponse, if
  /// it has a subscriber.
  /// </summary>
  public static void CheckUserExistSend(SFSObject parameters)
  {
    if(parameters.GetByte(ACTION)==CHECK_USER_EXIST) {
      string emailOrNick = parameters.GetUtfString(KEY_CHECK_USEREXIST_EMAILORNICK);
      parameters.RemoveElement(KEY_CHECK_USEREXIST_EMAILORNICK);
      SFSAPICoreInternal.Instance.SmartFox.Send(new LoginRequest(emailOrNick,string.Empty,SFSAPIAdditionalConfig.ZONE_NAME,parameters));
    } else {
      if(SFSAPIExtensionResponses.onRequestResponse!=null) {
        SFSAPIExtensionResponses.onRequestResponse.Invoke(SFSRequestType.REQUEST_CHECK_USER_EXIST,SFSExtensionResponseErrorCode.GENERAL_ERROR,null);
      }
    }
  }

  /// <summary>
  /// A nick takes precedence over an e-mail. For example, nick "x" with e-mail "y" sends type "n"
  /// and value "x". If both are null, the type stays empty and the value is whatever the previous
  /// call stored.
  /// </summary>
  public static void CheckIfUserExistPrepare(string nick, string email)
  {
    SFSObject parameters = new SFSObject();
    OutgoingRequest request = null;
    string nickEmailType = string.Empty;
    if(nick!=null) {
      nickEmailType = "n";
      emailOrNickToCheck = nick;
    } else if(email!=null) {
      nickEmailType = "e";
      emailOrNickToCheck = email;
    }
    parameters.PutByte(ACTION, CHECK_USER_EXIST);
    parameters.PutUtfString(KEY_CHECK_USEREXIST_NE, nickEmailType);
    parameters.PutUtfString(KEY_CHECK_USEREXIST_EMAILORNICK, emailOrNickToCheck);
    request = new OutgoingRequest(SFSRequestType.REQUEST_CHECK_USER_EXIST, parameters);
    SFSAPIRequestQueue.Instance.AddToRequestQueue(request);
  }

  /// <summary>
  /// Server time is asked for through the game handler command with action GET_SERVER_TIME; the
  /// request has no other parameters.
  /// </summary>
  public static void GetServerTime()
  {
    SFSObject parameters = new SFSObject();
    parameters.PutUtfString(COMMAND, MOVE_HANDLER_COMMAND);
    parameters.PutByte(ACTION, GET_SERVER_TIME);
    OutgoingRequest request = new OutgoingRequest(RequestType.REQUEST_GET_SERVER_TIME, parameters);
    SFSAPIRequestQueue.Instance.AddToRequestQueue(request);
  }

  /// <summary>
  /// Each non-null argument is added under its key. Push status and random-attack settings are
  /// added only when calledByUser is true. Internal callers such as SynchronizePushData therefore
  /// leave those two settings out of the request.
  /// </summary>
  public static void SynchronizeOptionsPrepare(string inNick, string inEmail, string inPassword, string inFbid, string inLanguage,
      bool inPushStatus, bool allowRandomAttack, bool calledByUser)
  {
    SFSObject parameters = new SFSObject();
    //go to the request queue
    parameters.PutUtfString(COMMAND, SYNCHRONIZE_OPTIONS_COMMAND);
    parameters.PutByte(ACTION, SYNCHRONIZE_OPTIONS_ACTION);

    if(inNick!=null) {
      parameters.PutUtfString(NICK, inNick);
      newSynchronizedNick = inNick;
    }

    if(inEmail!=null) {
      parameters.PutUtfString(EMAIL, inEmail);
      newSynchronizedEmail = inEmail;
    }

    if(inPassword!=null) {
      parameters.PutUtfString(PASSWORD, inPassword);
    }

    if(inFbid!=null) {
      parameters.PutUtfString(SYNCHRONIZE_OPTIONS_FBID, inFbid);
    }

    if(inLanguage!=null) {
      parameters.PutUtfString(SYNCHRONIZE_OPTIONS_LANGUAGE, inLanguage);
    }

    if(calledByUser) {
      parameters.PutBool(PUSH_STATUS, inPushStatus);
      parameters.PutBool(ALLOW_RANDOM_ATTACK, allowRandomAttack);
    }

    // The push device id, XID and configuration are read fresh on every call and added only when
    // they are non-null.
    if(PushNotificationManager.Instance.GetDeviceID()!=null) {
      parameters.PutUtfString(PUSH_DID, PushNotificationManager.Instance.GetDeviceID());
    }

    if(PushNotificationManager.Instance.GetXID()!=null) {
      parameters.PutUtfString(PUSH_XID, PushNotificationManager.Instance.GetXID());
    }

    if(PushNotificationManager.Instance.GetPushConfiguration()!=null) {
      parameters.PutUtfString(PUSH_XC, PushNotificationManager.Instance.GetPushConfiguration());
    }

    // COMMAND and ACTION are always put first, so the size is at least 2 and the request is always
    // queued.
    if(parameters.Size()>0) {
      OutgoingRequest request = new OutgoingRequest(SFSRequestType.REQUEST_SYNCHRONIZE_OPTIONS, parameters);
      SFSAPIRequestQueue.Instance.AddToRequestQueue(request);
    }
  }

  /// <summary>
  /// The reset request carries only the command and action keys; it names no account.
  /// </summary>
  public static void ResetPasswordPrepare () 
  {
    SFSObject parameters = new SFSObject();
    parameters.PutUtfString(COMMAND, RESET_PASSWORD_COMMAND);
    parameters.PutByte(ACTION, KEY_RESET_PASSWORD_ACTION);
    OutgoingRequest request = new OutgoingRequest(SFSRequestType.REQUEST_RESET_PASSWORD, parameters);
    SFSAPIRequestQueue.Instance.AddToRequestQueue(request);
  }

  /// <summary>
  /// Calls SynchronizeOptionsPrepare with every user field null and calledByUser false. The
  /// resulting request holds only the command, the action and whatever push identifiers the push
  /// manager has.
  /// </summary>
  public static void SynchronizePushData()
  {
    SFSObject parameters = new SFSObject();
    parameters.PutUtfString(COMMAND, RESET_PASSWORD_COMMAND);
    parameters.PutByte(ACTION, KEY_RESET_PASSWORD_ACTION);
    SynchronizeOptionsPrepare(null, null, null, null, null, true, true, false);
  }

  /// <summary>
  /// StartCoroutine is an instance method, so the static code borrows the SFSAPICoreInternal
  /// component to run the delay.
  /// </summary>
  public static void TryDelayedSynchronizePushData()
  {
    SFSAPICoreInternal.Instance.StartCoroutine(SynchronizePushDataDelayed());
  }

  public static IEnumerator SynchronizePushDataDelayed()
  {
    // After 45 seconds, push data is sent only if it is still unsynchronized, the client is still
    // logged in, and no earlier delay has sent it. Each call starts its own coroutine, but
    // delayedPushSent lets at most one of them send.
    yield return new WaitForSeconds(45);
    if(!SFSAPICoreInternal.Instance.GetDataInternal().PushDataSynchronized && SFSAPICoreInternal.Instance.LoggedIn && !delayedPushSent) {
      delayedPushSent = true;
      SynchronizePushData();
    }
  }

  /// <summary>
  /// Loads the friend list.
  /// </summary>
  public static void LoadFriendList ()
  {
    // The Facebook friend fetch is used only when Facebook is synchronized, the session is valid
    // and the automatch delay has passed. In every other case the lobby is requested at once,
    // without Facebook ids.
    if(SFSAPIData.IsFacebookSynchronized()) {
      if(SFSAPIFacebookInternal.IsSessionValid() && ShouldAutomatchFacebookFriendsAndInvitations()) {
        SFSAPIFacebookInternal.action = SFSAPIFacebookInternal.FacebookAction.LOAD_LOBBY;
        SFSAPIFacebookInternal.GetFriends();
      } else {
        PrepareLobbyDataRequest(null);
      }
    } else {
      PrepareLobbyDataRequest(null);
    }
  }

  /// <summary>
  /// Entries lacking "id" or "name" are skipped. A repeated id throws from Dictionary.Add. Both
  /// stored maps are replaced; every texture starts as null. The ids are returned in list order.
  /// </summary>
  public static List<string> PrepareFacebookFriends (IList fbFriendsList)
  {
    List<string> fbidList = new List<string>();
    Dictionary<string,Texture2D> fbidToDownloadedTexture = new Dictionary<string,Texture2D>();
    Dictionary<string,SFSAPIFacebookFriend> friendsByFbid = new Dictionary<string,SFSAPIFacebookFriend>();

    // Take the fbids
    foreach(IDictionary friend in fbFriendsList) {
      if(friend.Contains("id") && friend.Contains("name")) {
        fbidList.Add(friend["id"].ToString());
        fbidToDownloadedTexture.Add(friend["id"].ToString(), null);
        SFSAPIFacebookFriend facebookFriend = new SFSAPIFacebookFriend(friend["id"].ToString(),friend["name"].ToString());
        facebookFriend.LoadInvitationStatusFromRMS();
        friendsByFbid.Add(friend["id"].ToString(),facebookFriend);
      }
    }
    SFSAPICoreInternal.Instance.GetDataInternal().FacebookFriendsFBIDsToTexture = fbidToDownloadedTexture;
    SFSAPICoreInternal.Instance.GetDataInternal().FacebookFriendList = friendsByFbid;
    return fbidList;
  }

  /// <summary>
  /// Prepares the lobby data request.
  /// </summary>
  public static void PrepareLobbyDataRequest (List<string> facebookFriends)
  {
    SFSObject sfs = new SFSObject();
    sfs.PutUtfString(COMMAND, SYNCHRONIZE_FRIENDS_COMMAND);
    sfs.PutByte(ACTION, SYNCHRONIZE_FRIENDS_ACTION);

    // The id list is attached only when one is given and the automatch delay has passed. It is
    // then checked again here for callers that pass a list directly. The whole array becomes
    // element 0 of the SFSArray.
    if(facebookFriends!=null && ShouldAutomatchFacebookFriendsAndInvitations()) {
      automatchingFacebookFriendsRequest = true;
      SFSArray fblist = new SFSArray();
      fblist.AddUtfStringArray(facebookFriends.ToArray());
      sfs.PutSFSArray(FBID_LIST,fblist);
    }

    OutgoingRequest request = new OutgoingRequest(SFSRequestType.REQUEST_SYNCHRONIZE_FRIEND_LIST,sfs);
    SFSAPIRequestQueue.Instance.AddToRequestQueue(request);
  }

  static bool ShouldRefreshFacebookFriends()
  {
    return true;
  }

  /// <summary>
  /// Returns true once the last automatch time plus the delay has passed. For example, a stored
  /// 1,000,000 with a 24-hour delay adds 86,400. The result is true only when now is above
  /// 1,086,400; at exactly 1,086,400 it is false. A stored 0 makes the check pass at any current
  /// time later than the delay itself.
  /// </summary>
  public static bool ShouldAutomatchFacebookFriendsAndInvitations()
  {
    int automatchFacebookFriendsSyncTimePOSIX = SFSAPICoreInternal.Instance.GetDataInternal().GetAutomatchFriendTimePOSIXForUUID();
    int currentTimePOSIX = (int)SFSAPIFacebookFriend.CurrentPOSIXTimeSeconds();
    int automatchDelaySeconds = 3600 * SFSAPIAdditionalConfig.AUTOMATCH_FACEBOOK_FRIENDS_DELAY_HOURS;
    if(automatchFacebookFriendsSyncTimePOSIX+automatchDelaySeconds<currentTimePOSIX) {
      return true;
    } else {
      DateTime nextTime = SFSAPIFacebookFriend.UnixTimeStampToDateTime(automatchFacebookFriendsSyncTimePOSIX+automatchDelaySeconds);
      return false;
    }
  }

  /// <summary>
  /// Stores the current time as the last automatch time.
  /// ShouldAutomatchFacebookFriendsAndInvitations then returns false until the delay has passed
  /// again.
  /// </summary>
  public static void SetAutomatchedFacebookFriends()
  {
    int automatchFacebookFriendsSyncTimePOSIX = (int)SFSAPIFacebookFriend.CurrentPOSIXTimeSeconds();
    SFSAPICoreInternal.Instance.GetDataInternal().SetAutomatchFriendTimePOSIXForUUID(automatchFacebookFriendsSyncTimePOSIX);
  }

  /// <summary>
  /// Parses the load friends request.
  /// </summary>
  /// <param name='parameters'>
  /// Parameters.
  /// </param>
  public static void ParseLoadFriendsRequest(SFSObject parameters)
  {
    // The will-change event fires before any stored data is touched.
    SFSAPIData.delegateFriendListWillChange?.Invoke(null,null,true);

    // Both collections are emptied even when the reply has no friend list. In that case they stay
    // empty and the changed event is not fired.
    SFSAPICoreInternal.Instance.GetDataInternal().FriendList.Clear();
    SFSAPICoreInternal.Instance.GetDataInternal().FBIDtoUUID.Clear();

    if(parameters.ContainsKey(PLAYER_INFO)) {
      SFSAPICoreInternal.Instance.GetDataInternal().PlayerInfo = (SFSObject)parameters.GetSFSObject(PLAYER_INFO);
    }

    if(parameters.ContainsKey(FRIEND_LIST)) {
      SFSArray friendList = (SFSArray)parameters.GetSFSArray(FRIEND_LIST);

      // Take the list of uuids
      foreach(SFSObject friend in friendList) {
        // Entries without a UUID or a nick are skipped. A Facebook id is added to FBIDtoUUID only
        // when the entry carries one.
        if(friend.ContainsKey(UUID) && friend.ContainsKey(SFSAPIExtensionResponses.NICK)) {
          SFSAPIFriend lobbyFriend = new SFSAPIFriend(friend.GetUtfString(UUID),friend.GetUtfString(SFSAPIExtensionResponses.NICK),string.Empty);
          if(friend.ContainsKey(LOBBY_FBID)) {
            lobbyFriend.FBID = friend.GetUtfString(LOBBY_FBID);
            SFSAPICoreInternal.Instance.GetDataInternal().FBIDtoUUID.Add(lobbyFriend.FBID,lobbyFriend.UUID);
          }
          if(friend.ContainsKey(KEY_FRIEND_INFO)) {
            lobbyFriend.PlayerInfo = (SFSObject)friend.GetSFSObject(KEY_FRIEND_INFO);
          }
          if(friend.ContainsKey(GAME_STATE)) {
            lobbyFriend.GameState = (SFSObject)friend.GetSFSObject(GAME_STATE);
          }
          lobbyFriend.LoadPokeStatusFromRMS();
          SFSAPICoreInternal.Instance.GetDataInternal().FriendList.Add(lobbyFriend.UUID,lobbyFriend);
        }
      }

      // The invited ids arrive as one string array at element 0, the same shape
      // PrepareLobbyDataRequest sends. The whole array is stored. Only ids already in
      // FacebookFriendList are marked invited; the others are ignored.
      if(parameters.ContainsKey(LOBBY_INVITED_FBIDS)) {
        SFSArray invitedFbids = (SFSArray)parameters.GetSFSArray(LOBBY_INVITED_FBIDS);
        string[] invitedFbidsArray = invitedFbids.GetUtfStringArray(0);
        SFSAPICoreInternal.Instance.GetDataInternal().InvitedFacebookFriends = invitedFbidsArray;

        foreach(string invitedFbid in invitedFbidsArray) {
          if(SFSAPIData.FacebookFriendList.ContainsKey(invitedFbid)) {
            SFSAPIData.FacebookFriendList[invitedFbid].SetIsInvited();
          }
        }
      }

      // The deleted-friend list is cleared and refilled only inside the friend-list branch.
      SFSAPICoreInternal.Instance.GetDataInternal().DeletedFriends.Clear();
      if(parameters.ContainsKey(DELETED_FRIENDS)) {
        SFSArray deletedFriends = (SFSArray)parameters.GetSFSArray(DELETED_FRIENDS);
        foreach(string deletedFriend in deletedFriends) {
          SFSAPICoreInternal.Instance.GetDataInternal().DeletedFriends.Add(deletedFriend);
        }
      }

      // The changed event fires only after friends, invitations and deletions have all been
      // rebuilt.
      SFSAPIData.delegateFriendListChanged?.Invoke(null,null,true);
    }
  }

  /// <summary>
  /// Prepares the invite friend.
  /// </summary>
  /// <param name='type'>
  /// Type.
  /// </param>
  /// <param name='additional'>
  /// Additional.
  /// </param>
  public static void PrepareInviteFriend(byte type, string additional )
  {
    // The additional argument is stored under the key for the type: nick, e-mail or Facebook id.
    // Random invitations and any other type send only the command and action.
    SFSObject parameters = new SFSObject();
    parameters.PutUtfString(COMMAND, INVITE_FRIEND_COMMAND);
    parameters.PutByte(ACTION, type);
    switch(type) {
      case NICK_INVITATION:
        parameters.PutUtfString(NICK, additional);
        break;
      case EMAIL_INVITATION:
        parameters.PutUtfString(EMAIL, additional);
        break;
      case FACEBOOK_INVITATION:
        parameters.PutUtfString(FBID_INVITATION, additional);
        FBIDToInvite = additional;
        break;
      case RANDOM_INVITATION:
        break;
    }
    OutgoingRequest request = new OutgoingRequest(SFSRequestType.REQUEST_INVITE_FRIEND,parameters);
    SFSAPIRequestQueue.Instance.AddToRequestQueue(request);
  }

  /// <summary>
  /// The caller's type is sent as ACTION, and the requested count goes under its own key.
  /// </summary>
  public static void PreparePreviewRandom(byte type, int numFriendsToPreview )
  {
    SFSObject parameters = new SFSObject();
    parameters.PutUtfString(COMMAND, INVITE_FRIEND_COMMAND);
    parameters.PutInt(KEY_NUM_FRIENDS_TO_PREVIEW, numFriendsToPreview);
    parameters.PutByte(ACTION, type);
    OutgoingRequest request = new OutgoingRequest(SFSRequestType.REQUEST_PREVIEW_RANDOM,parameters);
    SFSAPIRequestQueue.Instance.AddToRequestQueue(request);
  }

  /// <summary>
  /// The Facebook flag is true only when the UUID is a known friend with a non-empty Facebook id
  /// that is also in FacebookFriendList. An unknown UUID sends false.
  /// </summary>
  public static void PrepareDeleteFriend(string uuid)
  {
    SFSObject parameters = new SFSObject();
    parameters.PutUtfString(COMMAND, DELETE_FRIEND_COMMAND);
    parameters.PutByte(ACTION, DELETE_FRIEND_ACTION);
    parameters.PutUtfString(DELETE_FRIEND_UUID, uuid);
    SFSAPIFriend friend = null;

    if(SFSAPIData.FriendList.ContainsKey(uuid))
      friend = SFSAPIData.FriendList[uuid];

    if(friend!=null && !friend.FBID.Equals(string.Empty) && SFSAPIData.FacebookFriendList.ContainsKey(friend.FBID))
      parameters.PutBool(DELETE_FRIEND_IS_FB_FRIEND, true);
    else
      parameters.PutBool(DELETE_FRIEND_IS_FB_FRIEND, false);
    OutgoingRequest request = new OutgoingRequest(SFSRequestType.REQUEST_DELETE_FRIEND,parameters);
    SFSAPIRequestQueue.Instance.AddToRequestQueue(request);
  }

  /// <summary>
  /// Prepares the game request.
  /// </summary>
  public static void PrepareGameRequest (byte action,string friendUUID, SFSObject gameState, SFSObject playerInfo)
  {
    makeMoveUUID = friendUUID;
    SFSObject parameters = new SFSObject();
    parameters.PutUtfString(COMMAND, MOVE_HANDLER_COMMAND);
    parameters.PutByte(ACTION , action);
    parameters.PutUtfString(UUID, friendUUID);
    OutgoingRequest request = null;

    // A move needs both a game state and player info. If either is missing,
    // MAKE_MOVE_INVALID_PARAMETERS is reported and nothing is queued.
    if(action == MAKE_MOVE_ACTION ) {
      if(gameState == null || playerInfo == null) {
        //send back the response to the onRequestResponse event
        SFSAPIExtensionResponses.onRequestResponse(RequestType.REQUEST_MAKE_MOVE,SFSExtensionResponseErrorCode.MAKE_MOVE_INVALID_PARAMETERS,null);
        return;
      }
    }

    if(action == MAKE_MOVE_ACTION ) {
      parameters.PutSFSObject(GAME_STATE,gameState);
      parameters.PutSFSObject(PLAYER_INFO, playerInfo);
      // The state, player info and friend UUID sent with this move are kept in the static fields.
      gameStateToSynchronize = gameState;
      playerInfoToSynchronize = playerInfo;
      uuidToSynchronizeGameState = friendUUID;

      // The sender name for the push comes from GetNameForPushAddressedTo, which matches the name
      // the friend sees.
      string nameForPush = GetNameForPushAddressedTo(friendUUID);

      parameters.PutUtfString(MAKE_MOVE_NAME, nameForPush);
      request = new OutgoingRequest(SFSRequestType.REQUEST_MAKE_MOVE, parameters);
    }

    if(action == START_GAME_ACTION) {
      request = new OutgoingRequest(SFSRequestType.REQUEST_START_GAME, parameters);
    }
    SFSAPIRequestQueue.Instance.AddToRequestQueue(request);
  }

  /// <summary>
  /// SFSAPIData.Name() is used only when the friend has a Facebook id that is also in
  /// FacebookFBIDToName. Otherwise Nick() is used. For example, an unknown UUID gives a null id, so
  /// the nick is sent.
  /// </summary>
  static string GetNameForPushAddressedTo(string friendUUID)
  {
    string nameForPush = SFSAPIData.Name();
    string fbid = SFSAPIData.FriendList.ContainsKey(friendUUID) ? SFSAPIData.FriendList[friendUUID].FBID : null;
    //show the nick that the other user is seeing
    if(string.IsNullOrEmpty(fbid) ||
        !string.IsNullOrEmpty(fbid) && !SFSAPICoreInternal.Instance.GetDataInternal().FacebookFBIDToName.ContainsKey(fbid)) {
      nameForPush = SFSAPIData.Nick();
    }

    return nameForPush;
  }

  /// <summary>
  /// Prepares the sync player info request.
  /// </summary>
  /// <param name='playerInfo'>
  /// Player info.
  /// </param>
  public static void PrepareSynchronizePlayerInfo(SFSObject playerInfo)
  {
    // Player info is synced under the player's own UUID, not a friend's, and is also kept in
    // playerInfoToSynchronize.
    SFSObject parameters = new SFSObject();
    parameters.PutUtfString(COMMAND, MOVE_HANDLER_COMMAND);
    parameters.PutByte(ACTION , SYNCHRONIZE_PLAYER_INFO_ACTION);
    parameters.PutUtfString(UUID, SFSAPICoreInternal.Instance.GetDataInternal().UUID);
    parameters.PutSFSObject(PLAYER_INFO, playerInfo);
    playerInfoToSynchronize = playerInfo;
    OutgoingRequest request = new OutgoingRequest(SFSRequestType.REQUEST_SYNCHRONIZE_PLAYER_INFO,parameters);
    SFSAPIRequestQueue.Instance.AddToRequestQueue(request);
  }


  /// <summary>
  /// Prepares the poke request
  /// </summary>
  public static void PreparePokeRequest (string friendUUID )
  {
    SFSObject parameters = new SFSObject();
    parameters.PutUtfString(COMMAND, POKE_COMMAND);
    parameters.PutByte(ACTION , POKE_ACTION);
    parameters.PutUtfString(UUID, friendUUID);
    // The poke uses the same name choice as a move, so the push shows the name the friend knows.
    parameters.PutUtfString(MAKE_MOVE_NAME, GetNameForPushAddressedTo(friendUUID));
    OutgoingRequest request = new OutgoingRequest(SFSRequestType.REQUEST_POKE, parameters);
    SFSAPIRequestQueue.Instance.AddToRequestQueue(request);
  }

  /// <summary>
  /// Prepares the synchronize gameplay balance.
  /// </summary>
  /// <param name="gameplayBalanceVersion">Gameplay balance version.</param>
  public static void PrepareSynchronizeGameplayBalance(int gameplayBalanceVersion)
  {
    // The balance version is sent as a string through the game handler command with the balance
    // action.
    SFSObject parameters = new SFSObject();
    parameters.PutUtfString(COMMAND, MOVE_HANDLER_COMMAND);
    parameters.PutByte(ACTION , KEY_SYNCHRONIZE_BALANCE_ACTION);
    parameters.PutUtfString(KEY_GAMEPLAY_BALANCE_VERSION, gameplayBalanceVersion.ToString());
    OutgoingRequest request = new OutgoingRequest(SFSRequestType.REQUEST_SYNCHRONIZE_BALANCE, parameters);
    SFSAPIRequestQueue.Instance.AddToRequestQueue(request);
  }

  /// <summary>
  /// Runs only when reconnect is allowed and push data is not yet synchronized.
  /// SynchronizeOptionsPrepare reads the XID itself from PushNotificationManager. The sync is sent
  /// now, and a 45-second retry is scheduled as well.
  /// </summary>
  public static void OnPushXIDUpdated(string xid)
  {
    if(SFSAPICoreInternal.Instance.AllowReconnect && !SFSAPICoreInternal.Instance.GetDataInternal().PushDataSynchronized) {
      SynchronizePushData();
      TryDelayedSynchronizePushData();
    }
  }
}
