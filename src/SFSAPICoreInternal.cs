/*
 * Keeps one long-lived SmartFox client for the app and turns its callbacks into IncomingRequest
 * items on SFSAPIRequestQueue. On start it downloads a server list to choose the host, loads saved
 * account data and wires the social and push plugin callbacks to their handler classes.
 * InitConnection builds a fresh client and subscribes the handlers, and FixedUpdate then pumps the
 * client's events, runs the server-address timeout and polls network reachability every five
 * seconds. A dropped link resets the connection flags and clears the queues through
 * SetShouldReconnect. Returning from pause rechecks reachability and reloads the friend list if
 * the login was lost.
 */
using UnityEngine;
using System.Collections;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Requests;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using System.Collections.Generic;
using System;
using System.IO;

public class SFSAPICoreInternal : MonoBehaviour 
{
	/// <summary>
	/// Account data loaded once in Initialize and shared with other classes through
	/// GetDataInternal.
	/// </summary>
	private SFSAPIDataInternal apiDataInternal;
    public SmartFox smartFox;

    /// <summary>
    /// Set only by SetConnected, cleared by SetShouldReconnect; IsConnected needs both this and a
    /// live socket.
    /// </summary>
    private bool connected = false;
    /// <summary>
    /// True from InitConnection until _OnConnection or ConnectionLost reports a result.
    /// </summary>
    private bool isConnecting = false;
    private bool loggedIn = false;
	/// <summary>
	/// Becomes true on the first successful login and false on Logout; the resume check uses it to
	/// tell a lost session from a fresh start.
	/// </summary>
	private	bool isAfterFirstLogin = false;
	private	bool allowReconnect = false;

	/// <summary>
	/// Raised when the link drops and lowered on Logout.
	/// </summary>
	private bool shouldTryRecoverFromTimeout = false;

	/// <summary>
	/// Set when the server-list download ends or when UpdateGetServerAddress gives up waiting for
	/// it.
	/// </summary>
	private bool retrieveIpConnectionFinished = false;
	/// <summary>
	/// Time.time when the server-list download began, the base for its timeout.
	/// </summary>
	private float requestStartTime = 0;

	private bool isServerAddressSet = false;
    public bool internetConnection = true;
    /// <summary>
    /// Countdown in seconds to the next reachability check; reset to 5 after each check.
    /// </summary>
    private float timeToCheckInternetConnection = 5f;

	private static SFSAPICoreInternal instance = null;

	//********************************************************
	#region Singleton
	//********************************************************
	void Awake()
	{
		// The first instance becomes the singleton, survives scene loads and runs Initialize once;
		// any later copy destroys its whole GameObject.
		if(instance == null)
		{
			instance =  this;
			DontDestroyOnLoad(this);
			Initialize();
		}
		else
		{
			Destroy(gameObject);		
		}
	}
	
	public static SFSAPICoreInternal Instance
	{
		get 
		{ 
			return instance; 
		}

	}
	#endregion


	//********************************************************
	#region Init
	//********************************************************
	private void Initialize()
	{
		// The server-list download starts first so it can run while the rest of setup and the
		// first frames proceed.
		GetServerAddress();
		apiDataInternal = SFSAPIDataInternal.LoadData();
		AddSocialEventListeners();
		AddPushEventListeners();
        InstalledGames.SetInstalledGame( "battlefriends_in_tanks" );
	}

	void FixedUpdate()
	{
		if(smartFox != null)
		{
			// Dispatches the client's queued events, so the _On handlers below run inside
			// FixedUpdate on the main thread.
			smartFox.ProcessEvents();
		}
		
		UpdateReconnect();
        CheckInternetConnection();
		UpdateGetServerAddress();
	}
	#endregion


	//********************************************************
	#region Properties
	//********************************************************
	public SmartFox SmartFox
	{
		get {return smartFox; }
	}
	
	public bool IsConnecting
	{
		get { return isConnecting; }
	}
	
	public bool IsConnected
	{
		get 
		{
			// Reports true only when the socket is up and SetConnected has also been called after
			// it.
			if(smartFox != null && smartFox.IsConnected)
			{
				return connected;
			}
			
			return false;
		}
	}

	public bool IsLoggingIn
	{
		get 
		{
			return true;
		}
	}
	
	public bool LoggedIn
	{
		get { return loggedIn; }
		set { loggedIn = value; }
	}

	public void SetConnected()
    {
        // Has no effect before InitConnection has created a client.
        if (smartFox != null)
        {
            connected = true;
        }
    }

	//If false than no reconect to server will be established
	public bool AllowReconnect
	{
		get{ return allowReconnect; }
		set{ allowReconnect = value; }
	}

	public bool IsAfterFirstLogin
	{
		get{ return isAfterFirstLogin; }
		set{ isAfterFirstLogin = value; }
	}

	public bool RetrieveIpConnectionFinished
	{
		get{ return retrieveIpConnectionFinished; }
	}
	#endregion
	

	//********************************************************
	#region Connection
	//********************************************************
    public void InitConnection()
	{
        // In the web player and the editor the socket policy is fetched from the configured server
        // and port with a 500 ms timeout before a client is made; a failure is only logged.
        if (UnityEngine.Application.isWebPlayer || UnityEngine.Application.isEditor)
        {
            if (!Security.PrefetchSocketPolicy(SFSAPIServerConfig.serverName, SFSAPIAdditionalConfig.SERVER_PORT, 500))
            {
                TDebug.LogError("SFSAPICore Security Exception. Policy file load failed!");
            }
        }

        // Listeners come off the old client so its late events cannot reach the handlers, which
        // now serve the new client.
        if (smartFox != null)
        {
            RemoveSmartfoxEventListeners();
        }

		isConnecting = true;
		LoggedIn = false;

		smartFox = null;
		// Only builds the client and subscribes the handlers; the connect call itself is made
		// elsewhere.
		smartFox = new SmartFox(SFSAPIAdditionalConfig.SMARTFOX_DEBUG);
		AddSmartfoxEventListeners();
	}

	private void AddSmartfoxEventListeners()
	{
		// Connection and extension events are routed to this class's handlers; the log listener
		// receives DEBUG-level messages.
		smartFox.AddEventListener(SFSEvent.CONNECTION,			new EventListenerDelegate(_OnConnection));
		smartFox.AddEventListener(SFSEvent.CONNECTION_LOST,		new EventListenerDelegate(_OnConnectionLost));
		smartFox.AddEventListener(SFSEvent.EXTENSION_RESPONSE,	new EventListenerDelegate(_OnExtensionResponse));
		smartFox.AddEventListener(SFSEvent.CONNECTION_RETRY,	new EventListenerDelegate(_OnConnectionRetry));
		smartFox.AddEventListener(SFSEvent.CONNECTION_RESUME,	new EventListenerDelegate(_OnConnectionResume));
		
		smartFox.AddLogListener(Sfs2X.Logging.LogLevel.DEBUG, _OnDebugMessage);
		smartFox.AddEventListener( SFSEvent.LOGIN, _OnLogin );
		smartFox.AddEventListener( SFSEvent.LOGIN_ERROR, _OnLoginError );
		smartFox.AddEventListener( SFSEvent.LOGOUT, _OnLogout );
	}

	private void RemoveSmartfoxEventListeners()
	{
		if(smartFox != null)
		{
			smartFox.RemoveAllEventListeners();
		}
	}

	private void AddSocialEventListeners()
	{
		//Facebook
		FacebookPlugin.OnFBLogin						= SFSAPIFacebookInternal.OnFacebookLogin;
		FacebookPlugin.OnUserDataReceivedSuccess		= SFSAPIFacebookInternal.OnUserDataReceivedSuccess;
		FacebookPlugin.OnUserDataReceivedFailed			= SFSAPIFacebookInternal.OnUserDataReceivedFailed;
		FacebookPlugin.OnFBReauthorizationSuccess		= SFSAPIFacebookInternal.OnFBReauthorizationSuccess;
		FacebookPlugin.OnFBReauthorizationFailed		= SFSAPIFacebookInternal.OnFBReauthorizationFailed;
		FacebookPlugin.OnFBPostWithUrlSuccess			= SFSAPIFacebookInternal.OnFBPostSuccess;
		FacebookPlugin.OnFBPostFail						= SFSAPIFacebookInternal.OnFBPostFail;
		FacebookPlugin.OnGetFBFriendsListSuccess		+= SFSAPIFacebookInternal.OnFBFriendsObtained;
		FacebookPlugin.OnGetFBFriendsListFail			+= SFSAPIFacebookInternal.OnFBFriendsNotObtained;
		FBAvatarDownloader.OnAvatarLoaded				+= SFSAPIFacebookInternal.OnAvatarLoaded;


		//Twitter
		TwitterPlugin.OnLoginSuccess 					= SFSAPITwitterInternal.OnTwitterLoginSuccess;
		TwitterPlugin.OnLoginFail						= SFSAPITwitterInternal.OnTwitterLoginFailed;
		TwitterPlugin.OnPostSucceeded					= SFSAPITwitterInternal.OnTwitterPostSucceeded;
		TwitterPlugin.OnPostFailed						= SFSAPITwitterInternal.OnTwitterPostFailed;
		TwitterPlugin.RequestDidFinishEvent				= SFSAPITwitterInternal.RequestDidFinishEvent;
		TwitterPlugin.RequestDidFailEvent				= SFSAPITwitterInternal.RequestDidFailEvent;
	}

	private void RemoveSocialEventListeners()
	{
		//Facebook
		FacebookPlugin.OnFBLogin						= null;
		FacebookPlugin.OnUserDataReceivedSuccess		= null;
		FacebookPlugin.OnUserDataReceivedFailed			= null;
		FacebookPlugin.OnFBReauthorizationSuccess		= null;
		FacebookPlugin.OnFBReauthorizationFailed		= null;
		FacebookPlugin.OnFBPostSuccess					= null;
		FacebookPlugin.OnFBPostFail						= null;
		FacebookPlugin.OnGetFBFriendsListSuccess		= null;
		FacebookPlugin.OnGetFBFriendsListFail			= null;
		FacebookPlugin.OnGetFBFriendsListSuccess		= null;
		FacebookPlugin.OnGetFBFriendsListFail			= null;
		FBAvatarDownloader.OnAvatarLoaded				= null;

		//Twitter
		TwitterPlugin.OnLoginSuccess 					= null;
		TwitterPlugin.OnLoginFail						= null;
		TwitterPlugin.OnPostSucceeded					= null;
		TwitterPlugin.OnPostFailed						= null;
	}
	
	private void AddPushEventListeners()
	{
		// Paired with RemovePushEventListeners, which takes off the same handler with -=.
		PushNotificationPluginIOS.onPushXIDUpdated += SFSAPIExtensionInternal.OnPushXIDUpdated;;
	}
	
	private void RemovePushEventListeners()
	{
		PushNotificationPluginIOS.onPushXIDUpdated -= SFSAPIExtensionInternal.OnPushXIDUpdated;;
	}
    #endregion

	public SFSAPIDataInternal GetDataInternal()
	{
		return apiDataInternal;
	}

    public void Logout()
    {
        // Saved login data and both request queues are cleared before any logout message goes out,
        // so nothing queued under the old account is processed afterwards.
        GetDataInternal().ClearLoginData();

        SFSAPIRequestQueue.Instance.ClearQueues();
        SFSAPIRequestQueue.Instance.ClearDataToSynchronize();
        SFSAPIFacebookInternal.Logout();

        shouldTryRecoverFromTimeout = false;
        IsAfterFirstLogin = false;

        // With a live, logged-in session the server is asked to log out and _OnLogout reports it;
        // otherwise the state is reset here and the same NO_ERROR logout response is raised at
        // once.
        if (smartFox != null && smartFox.IsConnected && LoggedIn)
        {
            smartFox.Send(new LogoutRequest());
        } 
        else
        {
            LoggedIn = false;
            SFSAPIExtensionResponses.onRequestResponse(RequestType.REQUEST_LOGOUT, SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR, null);
        }
    }

    /// <summary>
    /// Server confirmation of a LogoutRequest; raises the same response as the offline branch of
    /// Logout.
    /// </summary>
    public void _OnLogout(BaseEvent evt)
    {
        LoggedIn = false;

        SFSAPIExtensionResponses.onRequestResponse(RequestType.REQUEST_LOGOUT, SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR, null);
    }

	#region On Events
	private void _OnConnection (BaseEvent evt)
	{
        // The success flag and error text are copied into an SFSObject and queued as
        // REQUEST_CONNECT; the connected flag is not set here.
        bool success = (bool)evt.Params["success"];
        string error = (string)evt.Params["error"];

        isConnecting = false;

        SFSObject responseData = new SFSObject();
        responseData.PutBool("success", success);
        responseData.PutUtfString("error_message", error);

        SFSAPIRequestQueue.Instance.AddIncomingRequest(new IncomingRequest(RequestType.REQUEST_CONNECT, responseData));
	}

	private void _OnConnectionLost (BaseEvent evt)
    {
        ConnectionLost(evt);
	}

    /// <summary>
    /// Public so callers can report a timeout by passing null, which uses the fixed reason text
    /// instead of the event's reason field.
    /// </summary>
    public void ConnectionLost(BaseEvent evt)
    {
		isConnecting = false;

        string reason = "Connection request timed out";
        if (evt != null)
        {
            reason = (string)evt.Params["reason"];
        }

        SetShouldReconnect(reason);
    }

	public void _OnLogin (BaseEvent evt) 
	{
        // The flags are set before the response is queued, so queue handlers already see a
        // logged-in session that may reconnect.
        loggedIn = true;
		IsAfterFirstLogin = true;
		allowReconnect = true;

		
		Hashtable parameters = new Hashtable();

		SFSObject dataObj = (SFSObject)evt.Params["data"];

        GetDataInternal().UUID = dataObj.GetUtfString("u");//FIX: set it before sending response becouse of synchronizing

        
        // Status values arrive as bytes and are widened to int.
        int loginStatus =  (int)dataObj.GetByte(SFSAPIExtensionResponses.LOGIN_STATUS);
		int versionStatus =  (int)dataObj.GetByte(SFSAPIExtensionResponses.VERSION_STATUS);

		parameters[SFSAPIExtensionResponses.LOGIN_STATUS] = loginStatus;
		parameters[SFSAPIExtensionResponses.VERSION_STATUS] = versionStatus;

		
		if(dataObj.ContainsKey(SFSAPIExtensionResponses.NICK_STATUS))
		{
			int nickStatus = (int)dataObj.GetByte(SFSAPIExtensionResponses.NICK_STATUS);
			parameters[SFSAPIExtensionResponses.NICK_STATUS] = nickStatus;
		}
		
		if(dataObj.ContainsKey(SFSAPIExtensionResponses.NICK))
		{
			string nick = dataObj.GetUtfString(SFSAPIExtensionResponses.NICK);

			GetDataInternal().Nick = nick;
            // The server nick is used as the display name only when no name is stored yet.
            if(GetDataInternal().Name.Equals(String.Empty))
            {
			    GetDataInternal().Name = nick;
            }

			parameters[SFSAPIExtensionResponses.NICK] = nick;
		}

		if(dataObj.ContainsKey(SFSAPIExtensionResponses.EMAIL))
		{
			string email =  dataObj.GetUtfString(SFSAPIExtensionResponses.EMAIL);

			GetDataInternal().Email = email;

			parameters["e"] = email;
		}

		if(dataObj.ContainsKey(SFSAPIExtensionResponses.PASSWORD))
		{
            string password = dataObj.GetUtfString(SFSAPIExtensionResponses.PASSWORD);
            parameters[SFSAPIExtensionResponses.PASSWORD] = password;
		}

		if(dataObj.ContainsKey(SFSAPIExtensionInternal.FBID_LIST))
		{
            string fbids = dataObj.GetUtfString(SFSAPIExtensionInternal.FBID_LIST);

            GetDataInternal().FBID = fbids;
            parameters["fbid"] = fbids;
		}
        
		// Facebook details gathered before login are stored on the account and then cleared in
		// every case, so they apply to this login only.
		if(SFSAPIFacebookInternal.facebookDataFBID != null && !SFSAPIFacebookInternal.facebookDataFBID.Equals(String.Empty))
		{
            Instance.GetDataInternal().SetFacebookUserData(SFSAPIFacebookInternal.facebookDataFBID, 
			                                SFSAPIFacebookInternal.facebookDataName, 
			                                SFSAPIFacebookInternal.facebookDataEmail);
		}
		SFSAPIFacebookInternal.facebookDataFBID = null;
		SFSAPIFacebookInternal.facebookDataEmail = null;
		SFSAPIFacebookInternal.facebookDataName = null;

        // The raw server payload is what gets queued as the login response.
        SFSAPIRequestQueue.Instance.AddIncomingRequest(new IncomingRequest(RequestType.REQUEST_LOGIN, dataObj));
	}
	
	private void _OnLoginError (BaseEvent evt) 
	{
        // Codes 2, 3, 28 and 6 are each copied into an SFSObject with the message; any other code
        // queues nothing.
        short code =  (short)evt.Params["errorCode"];
        string message = string.Empty;

        if (evt.Params.ContainsKey("errorMessage"))
        {
            message = (string)evt.Params["errorMessage"];
        }
        

        SFSObject dataObj = new SFSObject();

        if (code == 2 || code == 3)
        {
            dataObj.PutInt("errorCode", code);
            dataObj.PutUtfString("errorMessage", message);
            // A pending existence check gets this error as its answer and the pending value is
            // cleared; without one the error is treated as a failed login.
            if (SFSAPIExtensionInternal.emailOrNickToCheck != null)
            {
                SFSAPIRequestQueue.Instance.AddIncomingRequest(new IncomingRequest(RequestType.REQUEST_CHECK_USER_EXIST, dataObj));
                SFSAPIExtensionInternal.emailOrNickToCheck = null;
            }
            else
            {
                SFSAPIRequestQueue.Instance.AddIncomingRequest(new IncomingRequest(RequestType.REQUEST_LOGIN, dataObj));
            }
        }
        else if (code == 28)
        {
            dataObj.PutInt("errorCode", code);
            dataObj.PutUtfString("errorMessage", message);


            if (SFSAPIExtensionInternal.emailOrNickToCheck != null)
            {
                SFSAPIRequestQueue.Instance.AddIncomingRequest(new IncomingRequest(RequestType.REQUEST_CHECK_USER_EXIST, dataObj));
                SFSAPIExtensionInternal.emailOrNickToCheck = null;
            }
            else
            {
                SFSAPIRequestQueue.Instance.AddIncomingRequest(new IncomingRequest(RequestType.REQUEST_LOGIN, dataObj));
            }
        }
        else if (code == 6) // Zone Full
        {
            dataObj.PutInt("errorCode", code);
            dataObj.PutUtfString("errorMessage", message);

            if (SFSAPIExtensionInternal.emailOrNickToCheck != null) 
            {
                SFSAPIRequestQueue.Instance.AddIncomingRequest(new IncomingRequest(RequestType.REQUEST_CHECK_USER_EXIST, dataObj));
                SFSAPIExtensionInternal.emailOrNickToCheck = null;
            }
            else
            {
                SFSAPIRequestQueue.Instance.AddIncomingRequest(new IncomingRequest(RequestType.REQUEST_LOGIN, dataObj));
            }
        }
	}
	#endregion

	//********************************************************
	#region Helper
	//********************************************************
	public bool CanAutoLogin()
	{
		// Auto-login is possible once a UUID has been stored, for example by _OnLogin.
		return apiDataInternal.UUID.Equals(String.Empty) ? false : true;
	}

    public void SetShouldReconnect(string reason) 
    {
        // Pending requests are dropped and every connection flag is reset, so the next connect
        // starts from a blank state; listeners hear about it only if ConnectionLost has a
        // subscriber.
        SFSAPIRequestQueue.Instance.ClearQueues();
        connected = false;
        isConnecting = false;
        loggedIn = false;
		SFSAPIExtensionInternal.emailOrNickToCheck = null;
        shouldTryRecoverFromTimeout = true;

        if(SFSAPIConnectionResponses.ConnectionLost != null)
        {
            SFSAPIConnectionResponses.ConnectionLost(reason);
        }
    }

    public void UpdateReconnect()
    {
        if (isConnecting || IsConnected)
        {
            return;
        }
    }
	#endregion

	//********************************************************
	#region Requests
	//********************************************************
    public void SendExtensionRequest(RequestType type, SFSObject sfsobj)
    {
		// With no client or no live socket the request is dropped and no response is raised.
		if(smartFox != null && smartFox.IsConnected)
		{
			// The command name travels inside the caller's object and is taken out here, so it is
			// sent as the request command and not as payload; the caller's object is changed.
			string cmd = sfsobj.GetUtfString("command");
			sfsobj.RemoveElement("command");;
			
			smartFox.Send(new ExtensionRequest(cmd, sfsobj));
		}
    }
	#endregion

	//********************************************************
	#region OnResponses
	//********************************************************
	private void _OnExtensionResponse(BaseEvent e)
	{
		// Each known command is mapped to its RequestType and queued with the payload; commands
		// not listed here are ignored.
		string cmd = (string) e.Params["cmd"];
		
		ISFSObject data = (SFSObject) e.Params["params"];

		if (cmd.Equals("synch_options")) 
        {
            SFSAPIRequestQueue.Instance.AddIncomingRequest(new IncomingRequest(RequestType.REQUEST_SYNCHRONIZE_OPTIONS, (SFSObject)data));
        }
		
		if (cmd.Equals("reset_password")) 
        {
			SFSAPIRequestQueue.Instance.AddIncomingRequest(new IncomingRequest(RequestType.REQUEST_RESET_PASSWORD, (SFSObject)data));
		}

		if ( cmd.Equals(SFSAPIExtensionInternal.SYNCHRONIZE_FRIENDS_COMMAND) ) 
        {
			SFSAPIRequestQueue.Instance.AddIncomingRequest(new IncomingRequest(RequestType.REQUEST_SYNCHRONIZE_FRIEND_LIST, (SFSObject)data));
		}

		// An invite without an "a" field is ignored; action 4 is queued as REQUEST_PREVIEW_RANDOM
		// and every other action as REQUEST_INVITE_FRIEND.
		if (cmd.Equals("invite") && data.ContainsKey("a")) 
		{
			byte action = (byte) data.GetByte("a");

			if (action == 4)
            {
				 SFSAPIRequestQueue.Instance.AddIncomingRequest(new IncomingRequest(RequestType.REQUEST_PREVIEW_RANDOM, (SFSObject)data));
			} 
            else 
            {
				SFSAPIRequestQueue.Instance.AddIncomingRequest(new IncomingRequest(RequestType.REQUEST_INVITE_FRIEND, (SFSObject)data));
			}
		}
		
		if (cmd.Equals("del_friend")) 
        {
			SFSAPIRequestQueue.Instance.AddIncomingRequest(new IncomingRequest(RequestType.REQUEST_DELETE_FRIEND, (SFSObject)data));
		}

		if (cmd.Equals("start_update_handler")) 
        {
            SFSAPIRequestQueue.Instance.AddIncomingRequest(new IncomingRequest(RequestType.REQUEST_START_UPDATE, (SFSObject)data));
		}
		
		if (cmd.Equals("move_update_handler")) 
        {
			SFSAPIRequestQueue.Instance.AddIncomingRequest(new IncomingRequest(RequestType.REQUEST_GAME_UPDATE, (SFSObject)data));
		}

		if (cmd.Equals("get_server_time")) 
        {
			SFSAPIRequestQueue.Instance.AddIncomingRequest(new IncomingRequest(RequestType.REQUEST_GET_SERVER_TIME, (SFSObject)data));
		}

		if (cmd.Equals("start_handler")) 
        {
            SFSAPIRequestQueue.Instance.AddIncomingRequest(new IncomingRequest(RequestType.REQUEST_START_GAME, (SFSObject)data));
		}
		
		if (cmd.Equals("move_handler")) 
        {
            SFSAPIRequestQueue.Instance.AddIncomingRequest(new IncomingRequest(RequestType.REQUEST_MAKE_MOVE, (SFSObject)data));
		}

		if (cmd.Equals("player_info_synch_handler")) 
        {
			SFSAPIRequestQueue.Instance.AddIncomingRequest(new IncomingRequest(RequestType.REQUEST_SYNCHRONIZE_PLAYER_INFO, (SFSObject)data));
		}

		if (cmd.Equals("poke")) 
        {
			SFSAPIRequestQueue.Instance.AddIncomingRequest(new IncomingRequest(RequestType.REQUEST_POKE, (SFSObject)data));
		}

        if (cmd.Equals("balance_synch_handler"))
        {
            SFSAPIRequestQueue.Instance.AddIncomingRequest(new IncomingRequest(RequestType.REQUEST_SYNCHRONIZE_BALANCE, (SFSObject)data));
        }
	}
	#endregion

	//********************************************************
	#region Missed Response Event Listeners
	//********************************************************
	private void _OnConnectionRetry (BaseEvent evt) 
	{
	}

	private void _OnConnectionResume (BaseEvent evt) 
	{
	}

    private void _OnDebugMessage(BaseEvent evt)
    {
        string message = (string)evt.Params["message"];
    }
	#endregion
	
	//********************************************************
	#region Addresses
	//********************************************************
	public static string GetAppVersionName()
	{
		string versionNumber = "1.0.0";
		versionNumber = PingAND.Instance.GetVersionName();
		return versionNumber;
	}

	

	/// <summary>
	/// Downloads the server list from the configured URL; the coroutine below handles the result.
	/// </summary>
	public void GetServerAddress()
	{
		string URIServerNames = SFSAPIServerConfig.URL_LIST_OF_SERVERS;
		WWW www = new WWW(URIServerNames);
		StartCoroutine(RequestSmartfoxServerAddress(www));
	}
	
	private IEnumerator RequestSmartfoxServerAddress(WWW www)
	{
		// Recorded before waiting so UpdateGetServerAddress can time the download.
		requestStartTime = Time.time;

		yield return www;

		// On a download error the previously configured server name is kept.
		if (www.error == null)
		{			
			SFSAPIServerConfig.serverName = getSmartfoxAddress(www.text);
		}

		retrieveIpConnectionFinished = true;
	}

	/// <summary>
	/// Parses key=value lines: a "default" line is used only while nothing has matched yet, and a
	/// line keyed with the app's version always wins. For example "default=a" then "1.2=b" with
	/// version 1.2 gives b, and the same lines in reverse order also give b; with no match the
	/// current server name is returned.
	/// </summary>
	private string getSmartfoxAddress(string addressList) 
    {
		string smartfoxAddress = null;
		string versionNumber = "1.0.0";
        versionNumber = PingAND.Instance.GetVersionName();

		
		StringReader stringReader = new StringReader(addressList);
		while (true) 
        {
			string line = stringReader.ReadLine();
			
			if (line == null) 
            {
				break;
			}
			
			string[] lineParts = line.Split('=');

			if ((lineParts[0].Equals("default") && smartfoxAddress == null) || lineParts[0].Equals(versionNumber)) 
            {
				smartfoxAddress = lineParts[1];
			}
		}

		if (smartfoxAddress == null) 
        {
			smartfoxAddress = SFSAPIServerConfig.serverName;
		}
		
		return smartfoxAddress;
	}

	private void UpdateGetServerAddress()
	{
		// Once the download finishes, or runs longer than SMARTFOX_ADDRESS_CONNECTION_TIMEOUT, the
		// address counts as settled; the download is not cancelled by the timeout.
		if (!isServerAddressSet) 
        {
				
			if (retrieveIpConnectionFinished) 
            {			
				isServerAddressSet = true;
			} 
            else if (Time.time - requestStartTime > SFSAPIAdditionalConfig.SMARTFOX_ADDRESS_CONNECTION_TIMEOUT) 
            {
				retrieveIpConnectionFinished = true;
			}			
		}
	}
	#endregion


	void OnApplicationQuit () 
	{
		// Closes a live socket when the app quits.
		if (smartFox != null && smartFox.IsConnected) 
        {
            smartFox.Disconnect();
		}
    }

	void OnApplicationPause(bool pause)
	{
		// Only a return from pause starts the check; going into pause does nothing.
		if (!pause)
		{
            StartCoroutine(CheckConnectionAfterReturningToApp());
		}
	}


	private IEnumerator CheckFacebookLoginAfterReturningToApp()
	{
		yield return new WaitForSeconds(0.3f);
		print("CheckFacebookLoginAfterReturningToApp");
	}

    private void CheckInternetConnection()
    {
        // Counts down by frame time and checks only when the countdown reaches zero, so the check
        // runs about every 5 seconds.
        timeToCheckInternetConnection -= Time.deltaTime;

        if (timeToCheckInternetConnection > 0)
        {
            return;
        }
        // The delegate is called only when reachability changes, so listeners get one event per
        // switch and not one every 5 seconds.
        if (InternetHelper.InternetReachability != iPhoneNetworkReachability.NotReachable)
        {
            if (!internetConnection)
            {
                internetConnection = true;
                if (SFSAPIConnectionResponses.internetConnectionDelegate != null)
                    SFSAPIConnectionResponses.internetConnectionDelegate(true);
            }
        }
        else
        {
            if (internetConnection)
            {
                internetConnection = false;
                if (SFSAPIConnectionResponses.internetConnectionDelegate != null)
                    SFSAPIConnectionResponses.internetConnectionDelegate(false);
            }
        }
        timeToCheckInternetConnection = 5f;
    }

    private IEnumerator CheckConnectionAfterReturningToApp()
    {
        // Waits 0.3 s after resume, then zeroes the countdown so the reachability check runs at
        // once.
        yield return new WaitForSeconds(0.3f);
        timeToCheckInternetConnection = 0;
        CheckInternetConnection();

        // Runs only when a login that once succeeded has since been lost and the network is
        // reachable; loading the friend list with reconnect allowed restores the session.
        if (!loggedIn && IsAfterFirstLogin && internetConnection)
        {
			SFSAPIExtensionResponses.onRequestResponse += OnSynchronizeFriendsResponse;
            Instance.AllowReconnect = true;
            SFSAPIExtensionRequests.LoadFriendList();
        }
	}

	private void OnSynchronizeFriendsResponse(RequestType type, SFSAPIExtensionResponses.ExtensionResponseErrorCode errorCode, SFSObject parameters)
	{
		// Unsubscribes and hides the loading screens only on a successful friend-list sync; other
		// responses leave the handler attached.
		if (type == RequestType.REQUEST_SYNCHRONIZE_FRIEND_LIST && errorCode == SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR)
		{
			SFSAPIExtensionResponses.onRequestResponse -= OnSynchronizeFriendsResponse;
			Loading.Instance.HideAll();
		}
	}
}
