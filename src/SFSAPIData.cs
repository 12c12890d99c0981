using System;
using System.Collections.Generic;
using System.Collections;

using UnityEngine;
using Sfs2X.Entities.Data;

#if false
/// <summary>
/// Requests and replies are matched by this type, so a reply is handled only when its type equals
/// the type of the request in flight. Members are likely sent to the server by their position, so
/// reordering or inserting members can change what the server receives.
/// </summary>
public enum RequestType
{
    REQUEST_DEFAULT,
    
    REQUEST_CONNECT,
    
    REQUEST_LOGIN,
    REQUEST_RECOVER_PASSWORD,
    REQUEST_SYNCHRONIZE_OPTIONS,
    REQUEST_SYNCHRONIZE_FRIEND_LIST,
    REQUEST_INVITE_FRIEND,
    REQUEST_PREVIEW_RANDOM,
    REQUEST_UPDATE_ENERGY,   
    REQUEST_CHECK_ENERGY,
    REQUEST_ADD_ENERGY, 
    REQUEST_GET_TAKE_OVER_SLOTS,
    
    REQUEST_START_GAME,
    REQUEST_MAKE_MOVE,    
    REQUEST_GAME_END,
    REQUEST_START_UPDATE,   
    
    UNUSED_REQUEST_INVITE_LINK,
    UNUSED_REQUEST_DELETE_EMAIL,
    UNUSED_REQUEST_RECOVER_NAME,
    REQUEST_RESET_PASSWORD,
    UNUSED_REQUEST_ADD_FACEBOOK,
    
    REQUEST_DELETE_FRIEND,
    UNUSED_REQUEST_UPDATE_FRIEND,
    
    REQUEST_ADD_STORE_PURCHASE,
    REQUEST_UPDATE_POKER_USER,
    
    REQUEST_DELETE_ACCOUNT,
    REQUEST_GAME_UPDATE,
    REQUEST_LOGOUT,
    REQUEST_SET_ALERTS,
    REQUEST_SYNCHRONIZE_PLAYER_INFO,
    REQUEST_APPLE_LOGIN,
    REQUEST_UPDATE_PUSH_TOKEN,
    REQUEST_POKE,
    REQUEST_SYNCHRONIZE_BALANCE,
    REQUEST_COLLECT_BALANCE,
    REQUEST_BUY_ACHIEVEMENT,
    REQUEST_COLLECT_PRICE,
    REQUEST_SYNCHRONIZE_USER_ACHIEVEMENT_INFO,
    UNUSED_REQUEST_SYNCHRONIZE_FACEBOOK_FRIEND_LIST,
    REQUEST_CLAIM_REWARD,
    REQUEST_CLAIM_REWARD_LIMIT_GAMESTATS,
    REQUEST_BOUGHT_SHIELD,
    UNUSED_REQUEST_GET_WHEEL_WIN,
    REQUEST_USE_SHIELD,
    REQUEST_GET_SHIELD_DURATION_LEFT,
    
    REQUEST_UPGRADE_TANK,
    
    REQUEST_SEND_GRAPH_DOT,
    REQUEST_ADD_INSTALLED_GAME,
    
    REQUEST_GET_LIKED_PAGES,
    UNUSED_REQUEST_BUY_PERMISSION_HIGH_SCORE,
    
    REQUEST_GET_FACEBOOK_TICKET,
    
    REQUEST_SEND_1TARGETING_IMPRESSION,
    
    REQUEST_SEND_1TARGETING_INSTALL,
    
    REQUEST_CHECK_USER_EXIST,
    
    REQUEST_SYNCHRONIZE_APP_VERSION_ID,
    
    REQUEST_SYNCHRONIZE_POPUP_MESSAGES,
    
    REQUEST_SENT_HW_AD_POINT,
    
    REQUEST_RECEIVE_HW_AD_POINT,
    
    REQUEST_NEW_VIDEO,
    
    REQUEST_SYNCHRONIZE_VERSION,
    
    REQUEST_SAVE_IAP_RECEIPT,
    
    REQUEST_CLAIM_BALANCE_FROM_IAP_RECEIPT,

    REQUEST_ADD_TOKENS,

    CS_FOR_REQUEST_NOT_DISCARDABLE,
}
#endif
    
	
/// <summary>
/// A reply from the server waiting in the incoming list. Handle applies it to local data and then
/// notifies listeners through onRequestResponse.
/// </summary>
public class IncomingRequest	
{
	public RequestType type;
	public SFSObject parameters;
	
	public IncomingRequest(RequestType inRequestType, SFSObject inParameters)
	{   
	    this.type = inRequestType;
		this.parameters = inParameters;
	}
	
	/// <summary>
	/// Every branch except the make-move path checks onRequestResponse for null before invoking it.
	/// With no listener attached, the local data is still updated.
	/// </summary>
	public void Handle()
	{
	    switch(type)
	    {
			case RequestType.REQUEST_CONNECT:
				SFSAPIConnectionInternal.ConnectResponse(parameters);
				break;
				
			case RequestType.REQUEST_LOGIN:
				
				// A login reply without an errorCode key, or with a code not listed below, is
				// reported as NO_ERROR.
				SFSAPIExtensionResponses.ExtensionResponseErrorCode errorCode = SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR;
				// Balance and the locally stored friend tables are loaded before the error code is
				// checked, so this happens even when the login failed.
				SFSAPIBalanceInternal.ParseBalanceData(parameters, true);
				SFSAPICoreInternal.Instance.GetDataInternal().LoadDeletedFacebookFriends();
				SFSAPIFacebookInternal.LoadFacebookNameTable();
			
				if(parameters.ContainsKey("errorCode"))
				{	
				    int errorParameter = parameters.GetInt("errorCode");
				    
					if(errorParameter == 2) {
						errorCode = SFSAPIExtensionResponses.ExtensionResponseErrorCode.LOGIN_BAD_USERNAME;
					}
					if(errorParameter == 3) {						
						errorCode = SFSAPIExtensionResponses.ExtensionResponseErrorCode.LOGIN_BAD_PASSWORD;
					}
					if(errorParameter == 28){
						errorCode = SFSAPIExtensionResponses.ExtensionResponseErrorCode.LOGIN_PASSWORD_RESET_SENT;
					}
					if(errorParameter == 6){
						errorCode = SFSAPIExtensionResponses.ExtensionResponseErrorCode.LOGIN_USER_ALREADY_LOGGED;
					}
					
				}
				if(SFSAPIExtensionResponses.onRequestResponse != null)
				{
				   	SFSAPIExtensionResponses.onRequestResponse(type, errorCode, parameters);
				}
				
				if (parameters.ContainsKey(SFSAPIExtensionResponses.VERSION_STATUS))
				{
					// Any version status other than 1 drops every queued request and all pending
					// game-state data. Whatever was waiting behind the login is never sent.
					if (parameters.GetByte(SFSAPIExtensionResponses.VERSION_STATUS) != 1)
					{
						SFSAPIRequestQueue.Instance.ClearQueues();
						SFSAPIRequestQueue.Instance.ClearDataToSynchronize();
					}
				}
				break;
								
			case RequestType.REQUEST_CHECK_USER_EXIST:				
				// The meaning is inverted here. A missing errorCode means the nick or email does
				// not exist, and only error code 2 is reported as NO_ERROR, meaning it already
				// exists.
				SFSAPIExtensionResponses.ExtensionResponseErrorCode checkExistErrorCode = SFSAPIExtensionResponses.ExtensionResponseErrorCode.CHECK_NICK_EMAIL_NOT_EXIST;
				if(parameters.ContainsKey("errorCode"))
				{	
					int errorParameter = parameters.GetInt("errorCode");
					
					if(errorParameter == 2) {
						checkExistErrorCode = SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR;
					}
				}
						
				if(SFSAPIExtensionResponses.onRequestResponse != null)
				{
					SFSAPIExtensionResponses.onRequestResponse(type, checkExistErrorCode, parameters);
				}
				break;
				
			case RequestType.REQUEST_SYNCHRONIZE_OPTIONS:
			
			    if(parameters.ContainsKey("d"))
			    {
			        SFSObject resultOfSynchronization = (SFSObject)parameters.GetSFSObject("d");
			        
                    // A byte of 0 for a field means the server accepted it. Only then is the value
                    // that was staged before sending copied into the local data.
                    if(resultOfSynchronization.ContainsKey(SFSAPIExtensionResponses.NICK)&& 
	                    resultOfSynchronization.GetByte(SFSAPIExtensionResponses.NICK)==0)
	                    if(SFSAPIExtensionInternal.newSynchronizedNick != null)
	                        SFSAPICoreInternal.Instance.GetDataInternal().Nick = SFSAPIExtensionInternal.newSynchronizedNick;
	                
                    if(resultOfSynchronization.ContainsKey(SFSAPIExtensionResponses.EMAIL)&&
                       resultOfSynchronization.GetByte(SFSAPIExtensionResponses.EMAIL)==0)
                       if(SFSAPIExtensionInternal.newSynchronizedEmail != null)
	                        SFSAPICoreInternal.Instance.GetDataInternal().Email = SFSAPIExtensionInternal.newSynchronizedEmail;
	                
                    if(resultOfSynchronization.ContainsKey("pxid")&&
                       resultOfSynchronization.GetByte("pxid") == 0)
                       SFSAPICoreInternal.Instance.GetDataInternal().PushDataSynchronized = true;

			    }
			    if(SFSAPIExtensionResponses.onRequestResponse != null)
				   	SFSAPIExtensionResponses.onRequestResponse(type, SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR, parameters);			    
			    break;
			    
			case RequestType.REQUEST_RESET_PASSWORD:
                if(SFSAPIExtensionResponses.onRequestResponse != null)
				   	SFSAPIExtensionResponses.onRequestResponse(type, SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR, parameters);		    
			    break;
				
			case RequestType.REQUEST_SYNCHRONIZE_FRIEND_LIST:
				SFSAPIExtensionInternal.ParseLoadFriendsRequest(parameters);
				// The automatch step runs once per request, because the flag is cleared straight
				// after it.
				if(SFSAPIExtensionInternal.automatchingFacebookFriendsRequest)
				{
					SFSAPIExtensionInternal.SetAutomatchedFacebookFriends();
					SFSAPIExtensionInternal.automatchingFacebookFriendsRequest = false;
				}
				// Push data is synchronized only when reconnect was still allowed. CheckNeedsLogin
				// turns AllowReconnect off while it auto-logs in, and this line turns it back on.
				if(SFSAPICoreInternal.Instance.AllowReconnect)
					if(!SFSAPICoreInternal.Instance.GetDataInternal().PushDataSynchronized)
				{
					SFSAPIExtensionInternal.SynchronizePushData();		
					SFSAPIExtensionInternal.TryDelayedSynchronizePushData();
				}	
				SFSAPICoreInternal.Instance.AllowReconnect = true;			
				if(SFSAPIExtensionResponses.onRequestResponse != null)
				   	SFSAPIExtensionResponses.onRequestResponse(type, SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR, parameters);		    
				break;
									
			case RequestType.REQUEST_INVITE_FRIEND:
			{			    
			    byte inviteStatus = parameters.GetByte(SFSAPIExtensionResponses.FRIEND_INVITE_STATUS);
			    // Statuses 0, 4 and 7 add the friend to the invited list. Every other status is
			    // still passed to listeners as NO_ERROR.
			    if(inviteStatus == 0 || inviteStatus == 4 || inviteStatus == 7)
			        SFSAPICoreInternal.Instance.GetDataInternal().AddInvitedFriend(parameters);
			    
			    // Check if the provided facebook id to invite exists and if the result was a success
			    if(parameters.ContainsKey("i") && parameters.GetByte("i") == 0)
			    {
				    if(SFSAPIData.FacebookFriendList.ContainsKey(SFSAPIExtensionInternal.FBIDToInvite))
				    {
				    	SFSAPIData.FacebookFriendList[SFSAPIExtensionInternal.FBIDToInvite].SetIsInvited();
				    }
   			    }
				
			    if(SFSAPIExtensionResponses.onRequestResponse != null)
				   	SFSAPIExtensionResponses.onRequestResponse(type, SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR, parameters);		    
			    break;
			}
			
			case RequestType.REQUEST_PREVIEW_RANDOM:
			{
				// If the reply has no "p" key, the status defaults to 5. The status and the "pf"
				// array are read but not passed on beyond the raw parameters.
				byte status = 5;
				if(parameters.ContainsKey("p"))
				{
					status = parameters.GetByte("p");
				}
				
				if(parameters.ContainsKey("pf"))
				{
					SFSArray fbids = (SFSArray)parameters.GetSFSArray("pf");
				}

				if(SFSAPIExtensionResponses.onRequestResponse != null)
				   	SFSAPIExtensionResponses.onRequestResponse(type, SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR, parameters);		    
				break;
			}
			
			case RequestType.REQUEST_DELETE_FRIEND:
			{
			    byte deleteParm = parameters.GetByte("s");
			    if(deleteParm == 0 ||
			       deleteParm == 1)
		            SFSAPICoreInternal.Instance.GetDataInternal().RemoveDeletedFriend(parameters);

			    if(SFSAPIExtensionResponses.onRequestResponse != null)
				   	SFSAPIExtensionResponses.onRequestResponse(type, SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR, parameters);		    
			    break;
			}
			
			case RequestType.REQUEST_START_GAME:
			case RequestType.REQUEST_MAKE_MOVE:
			{
				// This branch calls onRequestResponse without a null check, so a listener must be
				// attached before a start-game or make-move reply arrives.
				if(SFSAPIExtensionInternal.makeMoveUUID == null )
				{
					SFSAPIExtensionResponses.onRequestResponse(type, SFSAPIExtensionResponses.ExtensionResponseErrorCode.MAKE_MOVE_INVALID_FRIEND, parameters);
					return;
				}	
					
			    if(SFSAPIExtensionInternal.makeMoveUUID != null && 
					!SFSAPIData.FriendList.ContainsKey(SFSAPIExtensionInternal.makeMoveUUID))
			    {
				    SFSAPIExtensionResponses.onRequestResponse(type, SFSAPIExtensionResponses.ExtensionResponseErrorCode.MAKE_MOVE_INVALID_FRIEND, parameters);
				    return;
			    }
			    // The staged game state is committed only if the friend is still in the list. If
			    // staged data exists but the friend is gone, listeners get no callback at all.
			    if(SFSAPIExtensionInternal.uuidToSynchronizeGameState != null)
			    {
				    if(SFSAPIData.FriendList.ContainsKey(SFSAPIExtensionInternal.uuidToSynchronizeGameState))
				    {
					    SFSAPIData.PlayerInfo = SFSAPIExtensionInternal.playerInfoToSynchronize;
					    SFSAPIData.FriendList[SFSAPIExtensionInternal.uuidToSynchronizeGameState].GameState  = SFSAPIExtensionInternal.gameStateToSynchronize;
					    SFSAPIExtensionInternal.gameStateToSynchronize = null;
					    SFSAPIExtensionInternal.playerInfoToSynchronize = null;
					    SFSAPIExtensionInternal.uuidToSynchronizeGameState = null;

			    		if(SFSAPIExtensionResponses.onRequestResponse != null)
				    	   	SFSAPIExtensionResponses.onRequestResponse(type, SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR, parameters);		    
			    	}
			    }
			    else
			    {
			    	if(SFSAPIExtensionResponses.onRequestResponse != null)
						SFSAPIExtensionResponses.onRequestResponse(type, SFSAPIExtensionResponses.ExtensionResponseErrorCode.MAKE_MOVE_INVALID_FRIEND, parameters);		    
			    }
		        break;
			}
		    			
			case RequestType.REQUEST_START_UPDATE:
			case RequestType.REQUEST_GAME_UPDATE:
			{
			    string friendUUID = parameters.GetUtfString("u");
			    
			    SFSObject gameState = null;
			    SFSObject playerInfo = null;
			    
			    if(parameters.ContainsKey("g"))
			        gameState = (SFSObject)parameters.GetSFSObject("g");
			        
			    if(parameters.ContainsKey("pi"))
			        playerInfo = (SFSObject)parameters.GetSFSObject("pi");
	            
			    // Updates for a friend who is not in the local list are dropped silently, and
			    // listeners are not told.
			    if(SFSAPICoreInternal.Instance.GetDataInternal().FriendList.ContainsKey(friendUUID))
	            {
					if(gameState!=null)
						SFSAPICoreInternal.Instance.GetDataInternal().FriendList[friendUUID].GameState = gameState;

					if(playerInfo != null)
						SFSAPICoreInternal.Instance.GetDataInternal().FriendList[friendUUID].PlayerInfo = playerInfo;

	            	if(SFSAPIExtensionResponses.onGameUpdateReceived != null)
			            SFSAPIExtensionResponses.onGameUpdateReceived( friendUUID, gameState , playerInfo);
	            }

	            break;		        
			}
			
			case RequestType.REQUEST_SYNCHRONIZE_PLAYER_INFO:
			    if(parameters.ContainsKey("m"))
			    {
			    	byte doneParm = parameters.GetByte("m");
			        // Only "m" equal to 2 commits the staged player info. Any other value, or no
			        // staged info, produces no callback. A missing "m" is reported as
			        // SYNC_PLAYER_INFO_FAILED.
			        if(doneParm == 2)
			            if(SFSAPIExtensionInternal.playerInfoToSynchronize!=null)
			            {
			                SFSAPICoreInternal.Instance.GetDataInternal().PlayerInfo = SFSAPIExtensionInternal.playerInfoToSynchronize;
			                // Cleared before the callback, so a sync that the callback starts keeps its info.
			                SFSAPIExtensionInternal.playerInfoToSynchronize = null;

				            if(SFSAPIExtensionResponses.onRequestResponse != null)
					           	SFSAPIExtensionResponses.onRequestResponse(type, SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR, parameters);		    
		                }
			    }
			    else
			    {
				    if(SFSAPIExtensionResponses.onRequestResponse != null)
					   	SFSAPIExtensionResponses.onRequestResponse(type, SFSAPIExtensionResponses.ExtensionResponseErrorCode.SYNC_PLAYER_INFO_FAILED, parameters);		    
			    }

			    break;
			    
			case RequestType.REQUEST_POKE:
			    if(SFSAPIExtensionResponses.onRequestResponse != null)
				   	SFSAPIExtensionResponses.onRequestResponse(type, SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR, parameters);		    
			    break;
	             
			case RequestType.REQUEST_SYNCHRONIZE_BALANCE:
			    SFSAPIBalanceInternal.ParseBalanceData(parameters, false);
			    if(SFSAPIExtensionResponses.onRequestResponse != null)
				   	SFSAPIExtensionResponses.onRequestResponse(type, SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR, parameters);		    
				
				break;
				
	        default:
			    if(SFSAPIExtensionResponses.onRequestResponse != null)
				   	SFSAPIExtensionResponses.onRequestResponse(type, SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR, parameters);		    
				break;
				
    	}
	}
}

/// <summary>
/// A request waiting to be sent. Its timeout counts down in seconds from the moment it becomes the
/// request in flight.
/// </summary>
public class OutgoingRequest
{
	public static float REQUEST_DEFAULT_TIMEOUT = 15.0f;

	public RequestType type;
	public float timeout;
	public SFSObject parameters;

	public OutgoingRequest (RequestType inRequestType, SFSObject inParameters)
	{
		this.type = inRequestType;
		this.parameters = inParameters;
		// Every request type currently gets the same 15 second timeout.
		this.timeout = GetTimeoutForRequestType();
	}
	
	public void Send() 
	{
	    switch(this.type)
	    {
			case RequestType.REQUEST_CONNECT:
				SFSAPIConnectionInternal.ConnectSend(parameters);
				break;
				
			case RequestType.REQUEST_LOGIN:
				SFSAPIExtensionInternal.LoginSend(parameters);
				break;
				
			case RequestType.REQUEST_CHECK_USER_EXIST:
				SFSAPIExtensionInternal.CheckUserExistSend(parameters);
				break;

	        default:
                SFSAPICoreInternal.Instance.SendExtensionRequest(this.type, parameters);
                break;
        }
	}
	
	private float GetTimeoutForRequestType()
	{
		return REQUEST_DEFAULT_TIMEOUT;
	}
	
	/// <summary>
	/// Returns true once the accumulated time reaches or passes the timeout. For example, with a
	/// fixed step of 0.02 s, the 15 s timeout expires on the 750th step.
	/// </summary>
	public bool UpdateTimeout(float dtime)
	{		
		this.timeout= this.timeout - dtime;

	
		if(this.timeout <= 0)
			return true;
		
		return false;
	}
}


/// <summary>
/// A single persistent instance that sends one request at a time. The outgoing queue stays locked
/// until a reply of the same type arrives or the timeout hits.
/// </summary>
public class SFSAPIRequestQueue : MonoBehaviour {
    public Queue outgoingRequests;
    public ArrayList incomingRequests;
    private static SFSAPIRequestQueue instance = null;
    private bool outgoingQueueLocked;
    private OutgoingRequest currentOutgoingRequest;
    
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this);
            Initialize();
        }
        else
        {
            // A duplicate component destroys its whole game object so only the first instance
            // survives scene loads.
            Destroy(this.gameObject);
        }
    }
    
    public static SFSAPIRequestQueue Instance
    {
        get { return instance; }
    }

    public void AddToRequestQueue(OutgoingRequest request)
    {
    	// A login or user-exist check needs a socket. The connection is prepared first if nothing
    	// is connected or connecting.
    	if(request.type == RequestType.REQUEST_LOGIN && SFSAPICoreInternal.Instance.LoggedIn == false
    		&& SFSAPICoreInternal.Instance.IsConnected == false && SFSAPICoreInternal.Instance.IsConnecting == false)
    		SFSAPIConnectionInternal.ConnectPrepare(false);

    	if(request.type == RequestType.REQUEST_CHECK_USER_EXIST
    		&& SFSAPICoreInternal.Instance.IsConnected == false && SFSAPICoreInternal.Instance.IsConnecting == false)
    		SFSAPIConnectionInternal.ConnectPrepare(false);

    	// Connect and login are not queued twice, whether the duplicate is waiting or already in
    	// flight.
    	if((request.type == RequestType.REQUEST_CONNECT && ContainsOutgoingMessage(RequestType.REQUEST_CONNECT)) ||
    		(request.type == RequestType.REQUEST_CONNECT && currentOutgoingRequest != null && currentOutgoingRequest.type == RequestType.REQUEST_CONNECT) || 
    		(request.type == RequestType.REQUEST_LOGIN && ContainsOutgoingMessage(RequestType.REQUEST_LOGIN)) ||
    		(request.type == RequestType.REQUEST_LOGIN && currentOutgoingRequest != null && currentOutgoingRequest.type == RequestType.REQUEST_LOGIN))
    		{
    			return;
    		}

		if((request.type == RequestType.REQUEST_LOGOUT && ContainsOutgoingMessage(RequestType.REQUEST_LOGOUT)) ||
    		(request.type == RequestType.REQUEST_LOGOUT && currentOutgoingRequest != null && currentOutgoingRequest.type == RequestType.REQUEST_LOGOUT) || 
     			(request.type == RequestType.REQUEST_SYNCHRONIZE_FRIEND_LIST && ContainsOutgoingMessage(RequestType.REQUEST_SYNCHRONIZE_FRIEND_LIST)) ||
    		(request.type == RequestType.REQUEST_SYNCHRONIZE_FRIEND_LIST && currentOutgoingRequest != null && currentOutgoingRequest.type == RequestType.REQUEST_SYNCHRONIZE_FRIEND_LIST))
    		{
    			return;
    		}
    		
		// This may queue an auto-login and a friend-list load ahead of the request. The request
		// then runs after them in the queue.
		CheckNeedsLogin(request); 
	
		if(request == null)
			return;
		outgoingRequests.Enqueue(request);
    }
    
    public void AddIncomingRequest(IncomingRequest request)
    {
    	// A connect reply that arrives while another connect is still waiting to be sent is
    	// discarded.
    	if(request.type == RequestType.REQUEST_CONNECT && ContainsOutgoingMessage(RequestType.REQUEST_CONNECT))
    		return;
    		
    	if(request == null)
    	    return;
        incomingRequests.Add(request);
    }
    
    private void CheckNeedsLogin(OutgoingRequest request)
    {
       	if(request.type == RequestType.REQUEST_LOGIN)
    		return;
    		
    	if(SFSAPICoreInternal.Instance.LoggedIn)
    		return;
    	
    	if(!SFSAPICoreInternal.Instance.AllowReconnect)
    		return;

    	if(SFSAPICoreInternal.Instance.IsConnecting == true)
    		return;

    	if(!SFSAPIExtensionRequests.CanAutoLogin())
    		return;
    		
    	if(SFSAPICoreInternal.Instance.LoggedIn && request.type == RequestType.REQUEST_LOGIN)
    		return;

	 	// AllowReconnect is turned off first so that the requests queued below cannot re-enter
	 	// this auto-login path. The friend-list reply turns it back on.
	 	SFSAPICoreInternal.Instance.AllowReconnect = false;
    	
    	SFSAPIConnectionInternal.ConnectPrepare(false);
    	SFSAPIExtensionRequests.AutoLogin(OptionsMenuEvent.getLanguageCode(LanguageManager.Instance.CurrentLanguage));
    	SFSAPIExtensionRequests.LoadFriendList();
    }
    
    private void Initialize()
    {
        outgoingRequests = new Queue(); 
        incomingRequests = new ArrayList();
    }
    
    void FixedUpdate()
    {
    	// Nothing is sent or handled until the server address lookup has finished.
    	if(SFSAPICoreInternal.Instance.RetrieveIpConnectionFinished == false)
    		return;

        UpdateOutgoingQueue();        
        UpdateIncomingQueue();      
        UpdateTimeout();
    }
    
    private void UpdateOutgoingQueue() 
    {
        if(outgoingQueueLocked)
            return; 
        
        DequeueMessage();
    }
    
    private void  DequeueMessage()
    {
		if(outgoingRequests == null) 
            return; 
        if(outgoingRequests != null && outgoingRequests.Count <= 0)
            return; 
        
        OutgoingRequest request = (OutgoingRequest)outgoingRequests.Dequeue(); 
        
        if(request != null)
        {
            request.Send();  
            currentOutgoingRequest = request;
            if(SFSAPIExtensionResponses.onRequestStarted != null)
            {
                SFSAPIExtensionResponses.onRequestStarted(request.type, request.parameters);
            }
          

			LockOutgoing();
        }
    }
    
    private void UpdateIncomingQueue()
    {
		if(incomingRequests.Count <= 0)
			return;

    	IncomingRequest requestToDelete = null;

		// While a request is in flight, only a reply of the same type is handled. Other replies
		// wait in the list until the queue unlocks. When nothing is in flight, replies are handled
		// first in, first out, one per step.
		if(outgoingQueueLocked == true && currentOutgoingRequest != null)
    	{
    		foreach(IncomingRequest request in incomingRequests)
    		{
    			if(request.type == currentOutgoingRequest.type)
    			{
    				request.Handle();
    				requestToDelete = request;
    				UnlockOutgoing();
    				ClearCurrent();
    				break;
    			}
    		}
    		if(requestToDelete != null)
    			incomingRequests.Remove(requestToDelete);
    	}
    	else if(incomingRequests.Count > 0)
        {
            IncomingRequest request = (IncomingRequest)incomingRequests[0];
            request.Handle();                        
            incomingRequests.RemoveAt(0);
        }
    }
    
    private void UpdateTimeout()
    {
        if(currentOutgoingRequest != null)
        {
        	// The countdown uses the fixed step, because this runs from FixedUpdate.
        	bool isTimeout = currentOutgoingRequest.UpdateTimeout(Time.fixedDeltaTime);
    		if(isTimeout)
			{
				HandleTimeout(currentOutgoingRequest);
			}
        }
    }
    
    private void UnlockOutgoing()
    {
        outgoingQueueLocked = false;
    }
    
    private void LockOutgoing()
    {
        outgoingQueueLocked = true;
    }
    
    private void ClearOutgoing()
    {
        outgoingRequests.Clear();
    }
    
    private void ClearIncoming()
    {
        incomingRequests.Clear();
    }
    
    private void ClearCurrent()
    {
        currentOutgoingRequest = null;
    }
    
    /// <summary>
    /// Any timeout wipes all queues and all staged data, then notifies listeners with TIMEOUT and
    /// empty parameters.
    /// </summary>
    private void HandleTimeout(OutgoingRequest timedOutRequest)
    {
		if(timedOutRequest.type == RequestType.REQUEST_CONNECT)
		{
			SFSAPICoreInternal.Instance.ConnectionLost(null);
		}
    	
    	ClearQueues();
    	Instance.ClearDataToSynchronize();
    	SFSAPICoreInternal.Instance.AllowReconnect = true;
    	
	    if(SFSAPIExtensionResponses.onRequestResponse != null)
		{		
			SFSObject emptyParams = new SFSObject();
			SFSAPIExtensionResponses.onRequestResponse(timedOutRequest.type, SFSAPIExtensionResponses.ExtensionResponseErrorCode.TIMEOUT, emptyParams);
		}
		
		if(SFSAPIAdditionalConfig.RECONNECT_AFTER_TIMEOUT)
		{
			SFSAPICoreInternal.Instance.SetShouldReconnect("Message " + timedOutRequest.type + " timed out");
		}

		if(timedOutRequest.type == RequestType.REQUEST_CONNECT && SFSAPIConnectionResponses.ConnectResponse != null)
		{
			SFSAPIConnectionResponses.ConnectResponse(false, "Connect timed out.", true);
		}
    }
        
    public void ClearQueues()
    {
        ClearIncoming();
        ClearOutgoing();
        ClearCurrent();
	    UnlockOutgoing();
    }
    
    public void ClearDataToSynchronize()
    {
    	SFSAPIExtensionInternal.makeMoveUUID = null;
		SFSAPIExtensionInternal.playerInfoToSynchronize = null;
		SFSAPIExtensionInternal.gameStateToSynchronize = null;
		SFSAPIExtensionInternal.uuidToSynchronizeGameState = null;
    }
    
    /// <summary>
    /// The search only covers requests still waiting. The request in flight is not included.
    /// </summary>
    public bool ContainsOutgoingMessage(RequestType type)
    {
    	bool found = false;
    	foreach(OutgoingRequest request in outgoingRequests)
    	{
    		if(request.type == type)
    		{
    			found = true;
    		}
    	}
    	return found;
    }
}
