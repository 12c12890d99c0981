/*
 * Drives Facebook login, wall posts, friend invites and friend-list loading as a static state
 * machine keyed on the shared action field. A public entry point records the action and any post
 * fields, then CheckValidSession either calls OnFacebookLogin at once or starts a plugin login.
 * Plugin callbacks re-enter through the user data, options synchronization, post, reauthorization
 * and friends handlers, and each branches on action. Server replies are caught by handlers added
 * to onRequestResponse just before the request and removed when their reply arrives. Failures go
 * through OperationFailedResponse or InvalidUserLogged, and the friend ID-to-name table is cached
 * in PlayerPrefs under a UUID-prefixed key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using UnityEngine;

/// <summary>
/// Every member is static, so only one Facebook operation is tracked at a time; starting a new one
/// overwrites action and the post fields of any operation still in flight.
/// </summary>
public class SFSAPIFacebookInternal : MonoBehaviour
{
	/// <summary>
	/// Facebook possible actions
	/// </summary>
	public enum FacebookAction
	{
		/// <summary>
		/// NO_ACTION is the idle value: callbacks that find it match no action branch and report
		/// nothing.
		/// </summary>
		NO_ACTION = 0,
		LOGIN_BY_FACEBOOK,
		POST_TO_WALL,
		INVITE_FRIEND,
		GET_FRIENDS,
		/// <summary>
		/// LOAD_LOBBY is the one action whose login failure still requests lobby data, with a null
		/// friend list, instead of reporting an error.
		/// </summary>
		LOAD_LOBBY
	}

	/// <summary>
	/// Suffix of the PlayerPrefs key; the full key is UUID + "_" + this, so each UUID keeps its own
	/// table.
	/// </summary>
	private const string keyFBIDToNameSerialized = "fbid_to_name";

	/// <summary>
	/// Every callback branches on this value, so it must be set before the plugin call whose
	/// callback it is meant to govern.
	/// </summary>
	public static FacebookAction action;

	/// <summary>
	/// Target wall for POST_TO_WALL and INVITE_FRIEND; when null the post goes to the player's own
	/// stored FBID. After an invite succeeds it also names the friend to mark as invited.
	/// </summary>
	private static string targetWallFBID;
	/// <summary>
	/// Stored by FacebookPost so they survive the asynchronous login, user data, synchronization
	/// and reauthorization steps until PostOnWall reads them.
	/// </summary>
	private static string postTitle = String.Empty;
	private static string postContents = String.Empty;
	private static string postLink = String.Empty;

	/// <summary>
	/// Set while a publish-permission reauthorization is pending and cleared by its success or by
	/// Logout; while it is true, CheckValidSession starts no new plugin login.
	/// </summary>
	public static bool loggedIn = false;
	/// <summary>
	/// Set when a reauthorization succeeds; no method in this class clears it.
	/// </summary>
	public static bool reauthorizationSuccess = false;
	public static bool forceRegister = false;
	public static string facebookLoginLanguage;
	public static float facebookLoginDelaySeconds;

	/// <summary>
	/// Cleared at the start of each user data callback and set by InvalidUserLogged, whether or not
	/// that call goes on to report anything.
	/// </summary>
	public static bool IsInvalidUserLogged = false;

	/// <summary>
	/// Last user data from the plugin, held until a successful options synchronization passes it to
	/// SetFacebookUserData.
	/// </summary>
	public static string facebookDataFBID;
	public static string facebookDataEmail;
	public static string facebookDataName;
	
    /// <summary>
    /// Returns true if there is a valid Facebook session
    /// </summary>
	public static bool IsSessionValid()
	{
		return FacebookPlugin.Instance.IsSessionValid();
	}

	/// <summary>
	/// Success path: OnFacebookLogin, GetUserData, OnUserDataReceivedSuccess, then LoginPrepare.
	/// </summary>
	public static void LoginByFacebook()
	{
		action = FacebookAction.LOGIN_BY_FACEBOOK;
		SFSAPIFacebookInternal.CheckValidSession();
	}
	
	/// <summary>
	/// isInvite only changes the action. Both actions pass through the same synchronization,
	/// permission check and PostOnWall, and they differ mainly after the post succeeds.
	/// </summary>
	public static void FacebookPost(string inPostTitle, string inPostContents, string inLink, string inTargetWallFBID, bool isInvite)
	{
		action = FacebookAction.POST_TO_WALL;
		if(isInvite)
			action = FacebookAction.INVITE_FRIEND;
		
		targetWallFBID = inTargetWallFBID;
		postTitle = inPostTitle;
		postContents = inPostContents;
		postLink = inLink;
		SFSAPIFacebookInternal.CheckValidSession();
	}
	
	/// <summary>
	/// With a valid session this calls OnFacebookLogin(true) synchronously, so the rest of the
	/// chain may run before it returns. Without one it starts a plugin login, unless loggedIn is
	/// set, in which case nothing happens here.
	/// </summary>
	public static void CheckValidSession()
	{
		if(FacebookPlugin.Instance.IsSessionValid())
		{
			SFSAPIFacebookInternal.OnFacebookLogin(true, String.Empty);
		}
		else
		{
			if(!loggedIn)
			{
				FacebookPlugin.Instance.Login();
			}
		}
	}

	public static void GetUserData()
	{
		FacebookPlugin.Instance.GetLoggedUserData();
	}

	/// <summary>
	/// loggedIn is set first so that a CheckValidSession during the reauthorization does not start
	/// a second login; OnFBReauthorizationSuccess then retries the post.
	/// </summary>
	public static void AskForPostingPermissions()
	{
		SFSAPIFacebookInternal.loggedIn = true;
		FacebookPlugin.Instance.ReauthorizeWithPublishPermissions();
	}

	public static void Logout()
	{
		SFSAPIFacebookInternal.loggedIn = false;
		FacebookPlugin.Instance.Logout();
	}

	/// <summary>
	/// Sets no action itself: the chain follows whatever action is current, so GET_FRIENDS has to
	/// be assigned before this is called.
	/// </summary>
	public static void GetFriends()
	{
		SFSAPIFacebookInternal.CheckValidSession();
	}

	public static void LoadAvatar(string fbid)
	{
		// Requests a 100 by 100 avatar for the given ID from the downloader.
		FBAvatarDownloader.Instance.GetAvatar(fbid, 100, 100);
	}
	
	
	
	/// <summary>
	/// Every action except LOAD_LOBBY reacts the same way: success fetches the user data and
	/// failure reports through OperationFailedResponse. LOAD_LOBBY failure instead sets automatched
	/// friends and requests lobby data with a null friend list.
	/// </summary>
	public static void OnFacebookLogin(bool success, string errormsg)
	{
		if(action == FacebookAction.LOGIN_BY_FACEBOOK)
		{
			if(success)
			{
				GetUserData();
			}
			else
			{
				OperationFailedResponse(errormsg);
			}
		}
		
		if(action == FacebookAction.POST_TO_WALL)
		{
			if(success)
			{
				GetUserData();
			}
			else
			{
				OperationFailedResponse(errormsg);
			}
		}
		
		if(action == FacebookAction.GET_FRIENDS)
		{
			if(success)
			{
				GetUserData();
			}
			else
			{
				OperationFailedResponse(errormsg);
			}
		}
		
		if(action == FacebookAction.LOAD_LOBBY)
		{
			if(success)
			{
				GetUserData();
			}
			else
			{
				SFSAPIExtensionInternal.SetAutomatchedFacebookFriends();
				SFSAPIExtensionInternal.PrepareLobbyDataRequest(null);
			}
		}
		
		if(action == FacebookAction.INVITE_FRIEND)
		{
			if(success)
			{
				GetUserData();
			}
			else
			{
				OperationFailedResponse(errormsg);
			}
		}
	}
	
	/// <summary>
	/// Stores the received data, then continues per action. Login goes to LoginPrepare. Post,
	/// invite and friends first synchronize options with the server when not yet synchronized, and
	/// otherwise continue directly. Lobby fetches friends at once.
	/// </summary>
	public static void OnUserDataReceivedSuccess(string fbid, string name, string email)
	{
		IsInvalidUserLogged = false;
		// An FBID is already stored and differs from the received one: InvalidUserLogged reports
		// the mismatch and returns true for post, invite, friends and lobby, so the data is
		// dropped. For LOGIN_BY_FACEBOOK it returns false and the login goes on with the new
		// account.
		if(!SFSAPICoreInternal.Instance.GetDataInternal().FBID.Equals(String.Empty) && !SFSAPICoreInternal.Instance.GetDataInternal().FBID.Equals(fbid))
			if(InvalidUserLogged())
				return;
		
		facebookDataFBID = fbid;
		// A null email is stored as empty, so SetFacebookUserData later receives an empty string
		// rather than null.
		facebookDataEmail = (email != null) ? email : String.Empty;
		facebookDataName = name;
		
		if(action == FacebookAction.LOGIN_BY_FACEBOOK)
		{
			SFSAPIExtensionInternal.LoginPrepare(0, null);
		}
		
		if(action == FacebookAction.POST_TO_WALL)
		{
			if(!SFSAPIData.IsFacebookSynchronized())
			{
				// The handler is added before the request is sent so the reply cannot arrive
				// unhandled; OnFacebookOptionsSynchronized removes it again.
				SFSAPIExtensionResponses.onRequestResponse += OnFacebookOptionsSynchronized;
				// The Facebook email is sent only when no email is stored yet; otherwise null is
				// passed.
				string sendEmail = SFSAPIData.Email().Equals(String.Empty) ? facebookDataEmail : null;
				SFSAPIExtensionInternal.SynchronizeOptionsPrepare(null, sendEmail, null, fbid, null, true, true, false);
			}
			else 
			{
				// Without publish permission the post waits on a reauthorization, and
				// OnFBReauthorizationSuccess retries it.
				if(FacebookPlugin.Instance.IsPublishingAllowed())
				{
					// A null or empty target posts to the player's own stored FBID.
					if(targetWallFBID == null || targetWallFBID.Equals(String.Empty))
					{
						FacebookPlugin.Instance.PostOnWall(SFSAPICoreInternal.Instance.GetDataInternal().FBID, postTitle, postLink, postContents);
					}
					else
					{
						FacebookPlugin.Instance.PostOnWall(targetWallFBID, postTitle, postLink, postContents);
					}
				}
				else
				{
					SFSAPIFacebookInternal.AskForPostingPermissions();
				}
			}
		}
		
		// Same sequence as POST_TO_WALL; the two take different paths once the post succeeds.
		if(action == FacebookAction.INVITE_FRIEND)
		{
			if(!SFSAPIData.IsFacebookSynchronized())
			{
				SFSAPIExtensionResponses.onRequestResponse += OnFacebookOptionsSynchronized;
				
				string sendEmail = SFSAPIData.Email().Equals(String.Empty) ? facebookDataEmail : null;
				
				SFSAPIExtensionInternal.SynchronizeOptionsPrepare(null, sendEmail, null, fbid, null, true, true, false);
			}
			else 
			{
				if(FacebookPlugin.Instance.IsPublishingAllowed())
				{
					if(targetWallFBID == null || targetWallFBID.Equals(String.Empty))
					{
						FacebookPlugin.Instance.PostOnWall(SFSAPICoreInternal.Instance.GetDataInternal().FBID, postTitle, postLink, postContents);
					}
					else
					{
						FacebookPlugin.Instance.PostOnWall(targetWallFBID, postTitle, postLink, postContents);
					}
				}
				else
				{
					SFSAPIFacebookInternal.AskForPostingPermissions();
				}
			}
		}
		
		// When already synchronized the friend list is fetched straight away, and
		// OnFBFriendsObtained continues from there.
		if(action == FacebookAction.GET_FRIENDS)
		{
			if(!SFSAPIData.IsFacebookSynchronized())
			{
				SFSAPIExtensionResponses.onRequestResponse += OnFacebookOptionsSynchronized;
				string sendEmail = SFSAPIData.Email().Equals(String.Empty) ? facebookDataEmail : null;
				SFSAPIExtensionInternal.SynchronizeOptionsPrepare(null, sendEmail, null, fbid, null, true, true, false);
			}
			else
			{
				FacebookPlugin.Instance.GetFBFriends();
			}
		}

		// Lobby loading fetches friends without any synchronization step.
		if(action == FacebookAction.LOAD_LOBBY)
		{
			FacebookPlugin.Instance.GetFBFriends();
		}
	}

	public static void OnUserDataReceivedFailed(string errormsg)
	{
		SFSAPIFacebookInternal.OperationFailedResponse(errormsg);
	}

	/// <summary>
	/// Only a NO_ERROR reply counts as valid. A "d" object whose "f" byte is 1 makes it invalid and
	/// calls InvalidUserLogged; any other "f" value stores the pending Facebook data. A NO_ERROR
	/// reply lacking "d" or "f" stays valid but stores nothing. The post, invite or friends step
	/// then resumes or reports "Facebook synchronization failed".
	/// </summary>
	public static void OnFacebookOptionsSynchronized(RequestType type, SFSAPIExtensionResponses.ExtensionResponseErrorCode errorCode, SFSObject parameters)
	{
		// Other request types share this event; returning early keeps the handler attached until
		// the options reply arrives.
		if(type != RequestType.REQUEST_SYNCHRONIZE_OPTIONS)
			return;
		// Removed first so any options response, even an error, detaches the one-shot handler.
		SFSAPIExtensionResponses.onRequestResponse -= OnFacebookOptionsSynchronized;
		
		bool validresponse = errorCode == SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR;
		
		if(validresponse && parameters.ContainsKey("d"))
		{
			SFSObject responseParameters = (SFSObject)parameters.GetSFSObject("d");
			
			if(responseParameters.ContainsKey("f"))
			{
				byte responsedata = responseParameters.GetByte("f");
				
				if(responsedata == 1)
				{
					validresponse = false;
					
					if(SFSAPIFacebookInternal.InvalidUserLogged())
						return;
				}
				else
				{
					SFSAPICoreInternal.Instance.GetDataInternal().SetFacebookUserData(SFSAPIFacebookInternal.facebookDataFBID, facebookDataName, SFSAPIFacebookInternal.facebookDataEmail);
				}
			}
		}
		
		if(SFSAPIFacebookInternal.action == FacebookAction.POST_TO_WALL)
		{
			if(validresponse)
			{
				if(FacebookPlugin.Instance.IsPublishingAllowed())
				{
					if(targetWallFBID == null || targetWallFBID.Equals(String.Empty))
					{
						FacebookPlugin.Instance.PostOnWall(SFSAPICoreInternal.Instance.GetDataInternal().FBID, postTitle, postLink, postContents);
					}
					else
					{
						FacebookPlugin.Instance.PostOnWall(targetWallFBID, postTitle, postLink, postContents);
					}
				}
				else
				{
					SFSAPIFacebookInternal.AskForPostingPermissions();
				}
			}
			else
			{
				SFSAPIFacebookInternal.OperationFailedResponse("Facebook synchronization failed");
			}
		}
		
		if(SFSAPIFacebookInternal.action == FacebookAction.INVITE_FRIEND)
		{
			if(validresponse)
			{
				if(FacebookPlugin.Instance.IsPublishingAllowed())
				{
					if(targetWallFBID == null)
					{
						FacebookPlugin.Instance.PostOnWall(SFSAPICoreInternal.Instance.GetDataInternal().FBID, postTitle, postLink, postContents);
					}
					else
					{
						FacebookPlugin.Instance.PostOnWall(targetWallFBID, postTitle, postLink, postContents);
					}
				}
				else
				{
					SFSAPIFacebookInternal.AskForPostingPermissions();
				}
			}
			else
			{
				SFSAPIFacebookInternal.OperationFailedResponse("Facebook synchronization failed");
			}
		}
		
		if(SFSAPIFacebookInternal.action == FacebookAction.GET_FRIENDS)
		{
			if(validresponse)
			{
				FacebookPlugin.Instance.GetFBFriends();
			}
			else
			{
				SFSAPIFacebookInternal.OperationFailedResponse("Facebook synchronization failed");
			}
		}

	}

	/// <summary>
	/// POST_TO_WALL notifies the caller. An invite aimed at a friend marks that entry in
	/// FacebookFriendList as invited, or raises an invite-failed response when the friend is not
	/// listed, and then calls PrepareInviteFriend in both cases. action is reset whatever its value
	/// was.
	/// </summary>
	public static void OnFBPostSuccess(string message)
	{
		if(action == FacebookAction.POST_TO_WALL)
		{
			if(SFSAPISocialRequestsAndResponses.onFacebookPostDelegate != null)
			{
				SFSAPISocialRequestsAndResponses.onFacebookPostDelegate(true
				                                                        , SFSAPISocialRequestsAndResponses.SocialResponseErrorCode.NO_ERROR
				                                                        , String.Empty);
			}
		}
		
		if(action == FacebookAction.INVITE_FRIEND)
		{
			if(targetWallFBID != null && !targetWallFBID.Equals(String.Empty))
			{
				if(SFSAPIData.FacebookFriendList.ContainsKey(targetWallFBID))
					SFSAPIData.FacebookFriendList[targetWallFBID].SetInvitePosted();
				else
					SFSAPIExtensionResponses.onRequestResponse(RequestType.REQUEST_INVITE_FRIEND, SFSAPIExtensionResponses.ExtensionResponseErrorCode.FACEBOOK_INVITE_FAILED, null);
				
				SFSAPIExtensionInternal.PrepareInviteFriend(2, targetWallFBID);
			}
		}
		action = FacebookAction.NO_ACTION;
	}

	public static void OnFBPostFail(string message)
	{
		SFSAPIFacebookInternal.OperationFailedResponse(message);
	}

	/// <summary>
	/// Retries the pending post with the stored fields for POST_TO_WALL or INVITE_FRIEND, then
	/// clears loggedIn so that CheckValidSession may log in again.
	/// </summary>
	public static void OnFBReauthorizationSuccess()
	{
		if(action == FacebookAction.POST_TO_WALL)
		{
			if(targetWallFBID == null)
			{
				FacebookPlugin.Instance.PostOnWall(SFSAPICoreInternal.Instance.GetDataInternal().FBID, postTitle, postLink, postContents);
			}
			else
			{
				FacebookPlugin.Instance.PostOnWall(targetWallFBID, postTitle, postLink, postContents);
			}
		}
		
		if(action == FacebookAction.INVITE_FRIEND)
		{
			if(targetWallFBID == null)
			{
				FacebookPlugin.Instance.PostOnWall(SFSAPICoreInternal.Instance.GetDataInternal().FBID, postTitle, postLink, postContents);
			}
			else
			{
				FacebookPlugin.Instance.PostOnWall(targetWallFBID, postTitle, postLink, postContents);
			}
		}
		
		SFSAPIFacebookInternal.loggedIn = false;
		SFSAPIFacebookInternal.reauthorizationSuccess = true;
	}

	/// <summary>
	/// Logs out first, which also clears loggedIn, then reports failure for the post, invite and
	/// lobby actions; for LOAD_LOBBY that means a lobby request with a null list.
	/// </summary>
	public static void OnFBReauthorizationFailed(string message)
	{
		SFSAPIFacebookInternal.Logout();
		
		if(action == FacebookAction.POST_TO_WALL)
		{
			OperationFailedResponse(message);
		}
		
		if(action == FacebookAction.INVITE_FRIEND)
		{
			OperationFailedResponse(message);
		}
		
		if(action == FacebookAction.LOAD_LOBBY)
		{
			OperationFailedResponse(message);
		}
	}

	/// <summary>
	/// The name table is saved before branching, whatever the action. LOAD_LOBBY resets action and
	/// sends the lobby request. GET_FRIENDS keeps its action and adds OnLobbyFriedsObtained, which
	/// reports and resets once a REQUEST_SYNCHRONIZE_FRIEND_LIST reply arrives.
	/// </summary>
	public static void OnFBFriendsObtained(IList fbFriendsList)
	{
		SFSAPICoreInternal.Instance.GetDataInternal().ShouldRefreshFacebookFriendList = false;
		
		SFSAPIFacebookInternal.SaveFacebookNameTable(fbFriendsList);
		
		if(action == FacebookAction.LOAD_LOBBY)
		{
			action = FacebookAction.NO_ACTION;
			List<string> friendslist = SFSAPIExtensionInternal.PrepareFacebookFriends(fbFriendsList);
			SFSAPIExtensionInternal.PrepareLobbyDataRequest(friendslist);
		}
		
		if(action == FacebookAction.GET_FRIENDS)
		{
			List<string> friendslist = SFSAPIExtensionInternal.PrepareFacebookFriends(fbFriendsList);
			// Subscribed before the request is sent so the reply cannot be missed.
			SFSAPIExtensionResponses.onRequestResponse += SFSAPIFacebookInternal.OnLobbyFriedsObtained;
			SFSAPIExtensionInternal.PrepareLobbyDataRequest(friendslist);
		}

	}

	/// <summary>
	/// LOAD_LOBBY falls back to a lobby request with a null list and keeps its action; GET_FRIENDS
	/// reports FACEBOOK_ERROR_OBTAINING_FRIENDS_FROM_FB and resets.
	/// </summary>
	public static void OnFBFriendsNotObtained(string error)
	{
		if(action == FacebookAction.LOAD_LOBBY)
		{
			SFSAPIExtensionInternal.PrepareLobbyDataRequest(null);
		}
		
		if(action == FacebookAction.GET_FRIENDS)
		{
			if(SFSAPISocialRequestsAndResponses.onFacebookFriendsLoadedDelegate != null)
			{
				SFSAPISocialRequestsAndResponses.onFacebookFriendsLoadedDelegate(false
				                                                                 ,SFSAPISocialRequestsAndResponses.SocialResponseErrorCode.FACEBOOK_ERROR_OBTAINING_FRIENDS_FROM_FB
				                                                                 ,error);
			}
			action = FacebookAction.NO_ACTION;
		}
	}
	
	/// <summary>
	/// Ignores every reply except REQUEST_SYNCHRONIZE_FRIEND_LIST. That reply is reported as
	/// success or as FACEBOOK_ERROR_OBTAINING_FRIENDS_FROM_SERVER, with an empty message, before
	/// the handler unsubscribes itself and resets action.
	/// </summary>
	public static void OnLobbyFriedsObtained(RequestType type, SFSAPIExtensionResponses.ExtensionResponseErrorCode errorCode, SFSObject parameters)
	{
		bool validResponse = true;
		
		SFSAPISocialRequestsAndResponses.SocialResponseErrorCode responseError = SFSAPISocialRequestsAndResponses.SocialResponseErrorCode.NO_ERROR; 
		
		if(type == RequestType.REQUEST_SYNCHRONIZE_FRIEND_LIST)
		{
			if(errorCode != SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR)
			{
				validResponse = false;
				responseError = SFSAPISocialRequestsAndResponses.SocialResponseErrorCode.FACEBOOK_ERROR_OBTAINING_FRIENDS_FROM_SERVER;
			}
			
			if(SFSAPISocialRequestsAndResponses.onFacebookFriendsLoadedDelegate != null)
			{
				SFSAPISocialRequestsAndResponses.onFacebookFriendsLoadedDelegate(validResponse
				                                                                 , responseError
				                                                                 , String.Empty);
			}
			
			SFSAPIExtensionResponses.onRequestResponse -= SFSAPIFacebookInternal.OnLobbyFriedsObtained;
			action = FacebookAction.NO_ACTION;
		}
	}

	/// <summary>
	/// The player's own FBID sets PlayerAvatar. Any other ID is written through the indexer into
	/// FacebookFriendsFBIDsToTexture, so a repeated load replaces the earlier texture. Listeners
	/// are notified in both cases.
	/// </summary>
	public static void OnAvatarLoaded(string fbid, Texture2D avatar)
	{
		if(!fbid.Equals(SFSAPICoreInternal.Instance.GetDataInternal().FBID))
		{
			SFSAPICoreInternal.Instance.GetDataInternal().FacebookFriendsFBIDsToTexture[fbid] = avatar;
		}
		else
		{
			SFSAPICoreInternal.Instance.GetDataInternal().PlayerAvatar = avatar;
		}
		
		if(SFSAPISocialRequestsAndResponses.onFacebookAvatarLoadedDelegate != null)
		{
			SFSAPISocialRequestsAndResponses.onFacebookAvatarLoadedDelegate(fbid, avatar);
		}
	}
	
	/// <summary>
	/// Maps the current action to its failure notice. Login and invite go through onRequestResponse
	/// with an empty SFSObject, while post and friends pass errormessage to their social delegates.
	/// LOGIN_BY_FACEBOOK keeps its action, and POST_TO_WALL and GET_FRIENDS reset it only when a
	/// delegate is attached.
	/// </summary>
	public static void OperationFailedResponse(string errormessage)
	{
		SFSObject parameters = new SFSObject();
		
		if(SFSAPIFacebookInternal.action == FacebookAction.LOGIN_BY_FACEBOOK)
		{
			if(SFSAPIExtensionResponses.onRequestResponse != null)
			{
				SFSAPIExtensionResponses.onRequestResponse(RequestType.REQUEST_LOGIN
				                                           , SFSAPIExtensionResponses.ExtensionResponseErrorCode.FACEBOOK_LOGIN_FAILED
				                                           , parameters);
			}
		}
		
		if(SFSAPIFacebookInternal.action == FacebookAction.POST_TO_WALL)
		{
			if(SFSAPISocialRequestsAndResponses.onFacebookPostDelegate != null)
			{
				SFSAPISocialRequestsAndResponses.onFacebookPostDelegate(false
				                                                        , SFSAPISocialRequestsAndResponses.SocialResponseErrorCode.FACEBOOK_ERROR_POST_TO_WALL
				                                                        , errormessage);
				action = FacebookAction.NO_ACTION;
			}
		}
		
		// Lobby loading has no failure delegate; it still requests lobby data, with a null friend
		// list.
		if(SFSAPIFacebookInternal.action == FacebookAction.LOAD_LOBBY)
		{
			SFSAPIExtensionInternal.SetAutomatchedFacebookFriends();
			
			SFSAPIExtensionInternal.PrepareLobbyDataRequest(null);
			action = FacebookAction.NO_ACTION;
		}
		
		if(SFSAPIFacebookInternal.action == FacebookAction.INVITE_FRIEND)
		{
			if(SFSAPIExtensionResponses.onRequestResponse != null)
			{
				SFSAPIExtensionResponses.onRequestResponse(RequestType.REQUEST_INVITE_FRIEND
				                                           , SFSAPIExtensionResponses.ExtensionResponseErrorCode.FACEBOOK_INVITE_FAILED
				                                           , parameters);
			}
			action = FacebookAction.NO_ACTION;
		}
		
		if(SFSAPIFacebookInternal.action == FacebookAction.GET_FRIENDS)
		{
			if(SFSAPISocialRequestsAndResponses.onFacebookFriendsLoadedDelegate != null)
			{
				SFSAPISocialRequestsAndResponses.onFacebookFriendsLoadedDelegate(false
				                                                                 ,SFSAPISocialRequestsAndResponses.SocialResponseErrorCode.FACEBOOK_ERROR_OBTAINING_FRIENDS_FROM_FB
				                                                                 ,errormessage);
				action = FacebookAction.NO_ACTION;
			}
		}
	}
	
	/// <summary>
	/// Reports an account mismatch for the current action and returns true to tell the caller to
	/// stop. For LOGIN_BY_FACEBOOK or NO_ACTION it reports nothing and returns false, though
	/// IsInvalidUserLogged is still set. Unlike OperationFailedResponse it leaves action unchanged.
	/// </summary>
	private static bool InvalidUserLogged()
	{
		SFSObject parameters = new SFSObject();
		
		IsInvalidUserLogged = true;
		
		if(SFSAPIFacebookInternal.action == FacebookAction.LOAD_LOBBY)
		{
			SFSAPIExtensionInternal.PrepareLobbyDataRequest(null);
			return true;
		}
		
		if(SFSAPIFacebookInternal.action == FacebookAction.GET_FRIENDS)
		{
			if(SFSAPISocialRequestsAndResponses.onFacebookFriendsLoadedDelegate != null)
			{
				SFSAPISocialRequestsAndResponses.onFacebookFriendsLoadedDelegate(false
				                                                                 , SFSAPISocialRequestsAndResponses.SocialResponseErrorCode.FACEBOOK_INVALID_LOGIN
				                                                                 , "Invalid Facebook Account");
			}
			return true;
		}
		
		if(SFSAPIFacebookInternal.action == FacebookAction.INVITE_FRIEND)
		{
			if(SFSAPIExtensionResponses.onRequestResponse != null)
			{
				SFSAPIExtensionResponses.onRequestResponse(RequestType.REQUEST_INVITE_FRIEND, SFSAPIExtensionResponses.ExtensionResponseErrorCode.FACEBOOK_INVALID_LOGIN, null);
			}
			return true;
		}
		
		if(SFSAPIFacebookInternal.action == FacebookAction.POST_TO_WALL)
		{
			if(SFSAPISocialRequestsAndResponses.onFacebookPostDelegate != null)
			{
				SFSAPISocialRequestsAndResponses.onFacebookPostDelegate(false
				                                                        , SFSAPISocialRequestsAndResponses.SocialResponseErrorCode.FACEBOOK_INVALID_LOGIN
				                                                        , "Invalid Facebook Account");
			}
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Null or empty input yields a fixed fallback nick; any other input goes through
	/// ProcessRawName with true and is then lowercased.
	/// </summary>
	public static string CreateNick(string raw)
	{
		if(raw == null)
			return "bf111";
		else if (raw.Equals(String.Empty))
			return "bf111";
		
		string processed = SFSAPIDataInternal.ProcessRawName(raw, true);
		
		return processed.ToLower();
	} 
	
	/// <summary>
	/// Each list element must be an IDictionary, and its id and name must be strings, or the casts
	/// throw. Entries lacking either key are skipped, and the first entry per ID wins. The map is
	/// stored both in PlayerPrefs and in the core data.
	/// </summary>
	public static void SaveFacebookNameTable(IList fbFriendsList)
	{
		Dictionary<string, string> fbidtoname = new Dictionary<string, string>();
		
		foreach(IDictionary friend in fbFriendsList)
		{
			if(friend.Contains("id")
			   && friend.Contains("name")
			   && !fbidtoname.ContainsKey((string)friend["id"]))
			{
				fbidtoname.Add((string)friend["id"],

				               SFSAPIDataInternal.ProcessRawName((string)friend["name"], false)
				               );
			}
		}
		
		string serializedFBToName = String.Empty;
		foreach(string friendfbid in fbidtoname.Keys)
		{
			string friendfbname = fbidtoname[friendfbid];
			
			// Only the saved string gets "A": the in-memory map keeps the empty name, while a
			// later load reads "A".
			if(friendfbname.Equals(String.Empty))
				friendfbname = "A";
			
			// Each friend adds "id:name,"; for example, IDs 11 and 12 named Ann and Bo give
			// "11:Ann,12:Bo,".
			serializedFBToName = serializedFBToName + friendfbid + ":" + friendfbname + ",";
		}
		
		PlayerPrefs.SetString(SFSAPIData.UUID + "_" + SFSAPIFacebookInternal.keyFBIDToNameSerialized, serializedFBToName);
		
		SFSAPICoreInternal.Instance.GetDataInternal().FacebookFBIDToName = fbidtoname;
	}
	
	/// <summary>
	/// When nothing is stored it returns without touching the core data, so any map already there
	/// stays in place.
	/// </summary>
	public static void LoadFacebookNameTable()
	{
		Dictionary<string, string> fbidtoname = new Dictionary<string, string>();
		
		string serializedFBToName = PlayerPrefs.GetString(SFSAPIData.UUID + "_" + SFSAPIFacebookInternal.keyFBIDToNameSerialized, String.Empty);
		
		if(serializedFBToName.Equals(String.Empty)) return;
		
		// The trailing comma yields a final empty element, which the pair[0] test skips before
		// pair[1] is read. Names are not escaped: a name holding ',' leaves a piece without ':'.
		string[] serializedPairs = serializedFBToName.Split(',');
		foreach(string serializedPair in serializedPairs)
		{
			string[] pair = serializedPair.Split(':');
			// Empty IDs or names are skipped and the first occurrence of an ID wins, the same rule
			// SaveFacebookNameTable uses.
			if (pair[0] != null && !pair[0].Equals(String.Empty)
			    && pair[1] != null && !pair[1].Equals(String.Empty)
			    && !fbidtoname.ContainsKey(pair[0]))
			{
				fbidtoname.Add(pair[0], pair[1]);
			}
		}
		
		SFSAPICoreInternal.Instance.GetDataInternal().FacebookFBIDToName = fbidtoname;
	}
}
