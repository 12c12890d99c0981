/*
 * Wraps the Twitter plugin for login and status posts, keeping the requested operation in a
 * private static action so the login callback knows whether to post the stored statusUpdate or
 * report a login. A post made without a session first logs in, and OnTwitterLoginSuccess then
 * sends the text. Post outcomes arrive through OnTwitterPostSucceeded, OnTwitterPostFailed and the
 * two request event callbacks, which turn plugin payloads or messages into onTwitterPostDelegate
 * calls with a SocialResponseErrorCode.
 */
using System;
using System.Collections;


/// <summary>
/// All state is static, so a second PostStatusUpdate made before the login completes replaces the
/// pending text.
/// </summary>
public class SFSAPITwitterInternal
{
	/// <summary>
	/// Twitter possible actions
	/// </summary>
	private enum TwitterAction
	{
		NO_ACTION = 0,
		LOGIN,
		POST
	}

	public static string LOGIN_FAILED = "Login failed";

	public static string POST_FAILED = "Post failed";

	public static string POST_SUCCESS = "Post success";

	/// <summary>
	/// Stays at POST or LOGIN after a successful login; only a failed login resets it.
	/// </summary>
	private static TwitterAction action;
	/// <summary>
	/// Held until the login callback posts it. Login and post failures clear it, but success does
	/// not.
	/// </summary>
	public static string statusUpdate = String.Empty;

	/// <summary>
	/// Posts at once when the plugin reports a session; otherwise it starts a login, and
	/// OnTwitterLoginSuccess posts the stored text.
	/// </summary>
	public static void PostStatusUpdate(string updateMessage)
	{
		SFSAPITwitterInternal.statusUpdate = updateMessage;
		
		action = TwitterAction.POST;
		
		if(!TwitterPlugin.Instance.IsLoggedIn())
		{
			TwitterPlugin.Instance.Login();
		}
		else
		{
			TwitterPlugin.Instance.PostStatusUpdate(SFSAPITwitterInternal.statusUpdate);
		}
	}
	
	public static void Login()
	{
		SFSAPITwitterInternal.action = TwitterAction.LOGIN;
		TwitterPlugin.Instance.Login();
	}

	/// <summary>
	/// POST sends the pending text and LOGIN notifies the login delegate; neither of these branches
	/// resets action.
	/// </summary>
	public static void OnTwitterLoginSuccess (string message)
	{
		switch(SFSAPITwitterInternal.action)
		{
		case TwitterAction.POST:
			TwitterPlugin.Instance.PostStatusUpdate(SFSAPITwitterInternal.statusUpdate);
			break;
		case TwitterAction.LOGIN:
			if(SFSAPISocialRequestsAndResponses.onTwitterLoginDelegate != null)
			{
				SFSAPISocialRequestsAndResponses.onTwitterLoginDelegate(true
				                                                        , SFSAPISocialRequestsAndResponses.SocialResponseErrorCode.NO_ERROR);
			}
			break;
		default:
			SFSAPITwitterInternal.action = TwitterAction.NO_ACTION;
			break;
		}
	}

	/// <summary>
	/// Clears the pending text, reports TWITTER_INVALID_LOGIN to the delegate that matches the
	/// action, then resets action in every case.
	/// </summary>
	public static void OnTwitterLoginFailed (string message)
	{
		SFSAPITwitterInternal.statusUpdate = String.Empty;
		
		switch(SFSAPITwitterInternal.action)
		{
		case TwitterAction.POST:
			if(SFSAPISocialRequestsAndResponses.onTwitterPostDelegate != null)
			{
				SFSAPISocialRequestsAndResponses.onTwitterPostDelegate(false
				                                                       , SFSAPISocialRequestsAndResponses.SocialResponseErrorCode.TWITTER_INVALID_LOGIN);
			}
			break;
		case TwitterAction.LOGIN:
			if(SFSAPISocialRequestsAndResponses.onTwitterLoginDelegate != null)
			{
				SFSAPISocialRequestsAndResponses.onTwitterLoginDelegate(false
				                                                        , SFSAPISocialRequestsAndResponses.SocialResponseErrorCode.TWITTER_INVALID_LOGIN);
			}
			break;
		default:
			SFSAPITwitterInternal.action = TwitterAction.NO_ACTION;
			break;
		}

		SFSAPITwitterInternal.action = TwitterAction.NO_ACTION;
	}

	/// <summary>
	/// The payload is classified even though it arrives through the success callback. A Hashtable
	/// with "error" is always a failure. An "errors" item is a duplicate by message or by code 187,
	/// and a failure for the 140-character message; any other "errors" item reports nothing. Other
	/// Hashtables, strings and objects count as success, except strings carrying the duplicate or
	/// 140-character messages.
	/// </summary>
	public static void OnTwitterPostSucceeded (object obj)
	{
		if (obj is Hashtable) 
		{
			Hashtable hashtable = obj as Hashtable;
			
			if (hashtable.ContainsKey ("error")) 
			{
				// An "error" entry with any other message is reported as a failed post.
				if (hashtable ["error"].Equals ("Status is a duplicate.") && SFSAPISocialRequestsAndResponses.onTwitterPostDelegate != null) 
				{
					SFSAPISocialRequestsAndResponses.onTwitterPostDelegate (false, SFSAPISocialRequestsAndResponses.SocialResponseErrorCode.TWITTER_STATUS_IS_A_DUPLICATE);
				}

				else if (SFSAPISocialRequestsAndResponses.onTwitterPostDelegate != null)
				{
					SFSAPISocialRequestsAndResponses.onTwitterPostDelegate (false, SFSAPISocialRequestsAndResponses.SocialResponseErrorCode.TWITTER_POST_FAILED);
				}
			}
			else if (hashtable.ContainsKey ("errors") && hashtable ["errors"]  is IList && ((IList)hashtable ["errors"])[0] is IDictionary) 
			{
				IDictionary errorsItem = (IDictionary)((IList)hashtable ["errors"])[0];

				if(errorsItem.Contains("message"))
				{
					string errorMessage = (string)errorsItem["message"];

					// A code that is missing or not a double becomes -1, so it never equals 187.
					double errorCode = (errorsItem["code"] is double) ? (double)errorsItem["code"] : -1;

					if(errorMessage.Equals("Status is a duplicate") || errorCode == 187)
					{
						if(SFSAPISocialRequestsAndResponses.onTwitterPostDelegate != null)
						{
							SFSAPISocialRequestsAndResponses.onTwitterPostDelegate (false, SFSAPISocialRequestsAndResponses.SocialResponseErrorCode.TWITTER_STATUS_IS_A_DUPLICATE);
						}
					}

					if(errorMessage.Equals("Status is over 140 characters.") && SFSAPISocialRequestsAndResponses.onTwitterPostDelegate != null) 
					{
						SFSAPISocialRequestsAndResponses.onTwitterPostDelegate (false, SFSAPISocialRequestsAndResponses.SocialResponseErrorCode.TWITTER_POST_FAILED);
					}
				}
			}
			else
			{
				if (SFSAPISocialRequestsAndResponses.onTwitterPostDelegate != null) 
				{
					SFSAPISocialRequestsAndResponses.onTwitterPostDelegate (true, SFSAPISocialRequestsAndResponses.SocialResponseErrorCode.NO_ERROR);
				}
			}
		}
		else 
		{
			if (obj is string) 
			{
				if (obj.Equals ("Status is a duplicate.") && SFSAPISocialRequestsAndResponses.onTwitterPostDelegate != null) 
				{
					SFSAPISocialRequestsAndResponses.onTwitterPostDelegate (false, SFSAPISocialRequestsAndResponses.SocialResponseErrorCode.TWITTER_STATUS_IS_A_DUPLICATE);
				} 
				else if (obj.Equals ("Status is over 140 characters.") && SFSAPISocialRequestsAndResponses.onTwitterPostDelegate != null) 
				{
					SFSAPISocialRequestsAndResponses.onTwitterPostDelegate (false, SFSAPISocialRequestsAndResponses.SocialResponseErrorCode.TWITTER_POST_FAILED);
				}
				else
				{
					if (SFSAPISocialRequestsAndResponses.onTwitterPostDelegate != null) 
					{
						SFSAPISocialRequestsAndResponses.onTwitterPostDelegate (true, SFSAPISocialRequestsAndResponses.SocialResponseErrorCode.NO_ERROR);
					}
				}
			}
			else if (SFSAPISocialRequestsAndResponses.onTwitterPostDelegate != null) 
			{
				SFSAPISocialRequestsAndResponses.onTwitterPostDelegate (true, SFSAPISocialRequestsAndResponses.SocialResponseErrorCode.NO_ERROR);
			}
		}
	}

	/// <summary>
	/// Matches with Contains, so longer plugin messages still match. Duplicates map to
	/// TWITTER_STATUS_IS_A_DUPLICATE, and everything else, null included, maps to
	/// TWITTER_POST_FAILED.
	/// </summary>
	public static void OnTwitterPostFailed (string message)
	{
		SFSAPITwitterInternal.statusUpdate = String.Empty;

		if(message != null && message.Contains("Status is a duplicate."))
		{
			if(SFSAPISocialRequestsAndResponses.onTwitterPostDelegate != null)
			{
				SFSAPISocialRequestsAndResponses.onTwitterPostDelegate(false
				                                                       , SFSAPISocialRequestsAndResponses.SocialResponseErrorCode.TWITTER_STATUS_IS_A_DUPLICATE);
			}
		}
		else if(message != null && message.Contains("Status is over 140 characters."))
		{
			if(SFSAPISocialRequestsAndResponses.onTwitterPostDelegate != null)
			{
				SFSAPISocialRequestsAndResponses.onTwitterPostDelegate(false
				                                                       , SFSAPISocialRequestsAndResponses.SocialResponseErrorCode.TWITTER_POST_FAILED);
			}
		}
		else
		{
			if(SFSAPISocialRequestsAndResponses.onTwitterPostDelegate != null)
			{
				SFSAPISocialRequestsAndResponses.onTwitterPostDelegate(false
				                                                       , SFSAPISocialRequestsAndResponses.SocialResponseErrorCode.TWITTER_POST_FAILED);
			}			
		}
	}

	/// <summary>
	/// Reports success for any payload without inspecting data.
	/// </summary>
	public static void RequestDidFinishEvent(object data)
	{
		if(SFSAPISocialRequestsAndResponses.onTwitterPostDelegate != null)
		{
			SFSAPISocialRequestsAndResponses.onTwitterPostDelegate(true
			                                                       , SFSAPISocialRequestsAndResponses.SocialResponseErrorCode.NO_ERROR);
		}
	}

	/// <summary>
	/// Reports TWITTER_POST_FAILED; the error text is not passed on.
	/// </summary>
	public static void RequestDidFailEvent(string error)
	{
		if(SFSAPISocialRequestsAndResponses.onTwitterPostDelegate != null)
		{
			SFSAPISocialRequestsAndResponses.onTwitterPostDelegate(false
			                                                       , SFSAPISocialRequestsAndResponses.SocialResponseErrorCode.TWITTER_POST_FAILED);
		}
	}
}
