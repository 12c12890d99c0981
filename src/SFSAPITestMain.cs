using System;
using System.Collections;

using UnityEngine;

using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Util;
using Sfs2X.Logging;

///////////////////////////////////////////////////////////////////////////////
//This class is used as a reference of how the api can be implemented and for //
//Testing the api.                                                           //
///////////////////////////////////////////////////////////////////////////////  
public class SFSAPITestMain : MonoBehaviour
{
	/// <summary>
	/// These are keys and values for the passedTests table. Every test starts as FAILED until a
	/// callback marks it passed.
	/// </summary>
	public static string REGISTRATION = "REGISTRATION";
	public static string AUTOLOGIN = "AUTO LOGIN";
	public static string PASSED = "TEST PASSED";
	public static string FAILED = "TEST FAILED";
	
	private Hashtable passedTests;
	private bool testInfoPrinted;
	private static bool shouldDrawGui;
	
	void Start() //Called before the first frame update.
	{
		// Handlers are attached in Start and never removed, so destroying this object leaves stale
		// delegates registered.
		SFSAPIConnectionResponses.ConnectResponse += ConnectEnd;	//Add method ConnectEnd to our Connection Complete Response Delegate
		SFSAPIConnectionResponses.ConnectStart += ConnectStart;		//Add method ConnectStart to our Connect Start Delegate
		SFSAPIConnectionResponses.ConnectionLost += ConnectionLost;	//Add method ConnectionLost to our Connection Lost Delegate
                	
        SFSAPIExtensionResponses.onRequestResponse += RequestResponse;
			
		passedTests = new Hashtable();
		passedTests.Add(REGISTRATION, FAILED);
		passedTests.Add(AUTOLOGIN, FAILED);
		
		#region TwitterStuff
		SFSAPISocialRequestsAndResponses.onTwitterLoginDelegate = OnTwitterLogin;
		SFSAPISocialRequestsAndResponses.onTwitterPostDelegate = OnTwitterPost;
		#endregion
		
		// Registers this game as installed as soon as the test scene starts.
		InstalledGames.SetInstalledGame("battlefriends_in_tanks");
	}

	
	void FixedUpdate()
	{
	}
	
	private void ConnectStart(bool isReconnect)
	{
	}
	
	//Called from Connection Complete Response invocation
	private void ConnectEnd(bool success, string msg, bool timeout)
	{		
	}
	//Called from Connection Lost Response invocation
	private void ConnectionLost(string message)
	{
	}
	
    //Handles the response of a request
	private void RequestResponse(RequestType type, SFSAPIExtensionResponses.ExtensionResponseErrorCode errorCode, SFSObject parameters)
	{
		bool success = ( errorCode == SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR);
		
		// Registration is counted as passed on any successful login reply.
		if(type == RequestType.REQUEST_LOGIN && success)
		{
			passedTests[REGISTRATION] = PASSED;
		}
		
		if(type == RequestType.REQUEST_SYNCHRONIZE_FRIEND_LIST && success)
		{
			// The static flag is set once the friend list has loaded. Nothing in the shown code
			// reads it.
			shouldDrawGui = true;
		}
	}
	
	// Invoked when the system detects a change in whether there is an internet connection.
	private void InternetConnectionDelegate(bool hasConnection)
	  {
	  }
	private void TestRegisteration()
	{

	}
	
	private void TestAutoLogin()
	{
		// Only checks whether stored credentials permit auto-login. No server request is made.
		passedTests[AUTOLOGIN] = SFSAPIExtensionRequests.CanAutoLogin() ? PASSED : FAILED;
	}
	
	private void PrintSFSData()
	{
	}
	
	private void PrintTestInfo()
	{
		// The guard keeps the report to a single print.
		if(testInfoPrinted)
			return;
		
		testInfoPrinted = true;
	}
	
	void TestMainEnd()
	{
		PrintTestInfo();
	}
	
	//Twitter
	public void OnTwitterLogin(bool success, SFSAPISocialRequestsAndResponses.SocialResponseErrorCode errorCode)
	{
	    print("Twitter login " + success + " " + errorCode);
	}
	
	#region  TwitterStuff
	public void OnTwitterPost(bool success, SFSAPISocialRequestsAndResponses.SocialResponseErrorCode errorCode)
	{
	    print("Twitter post " + success + " " + errorCode);
	}
	void OnGUI()
	{
	    // Each button posts a fixed status text through the social API. The results arrive in
	    // OnTwitterPost.
	    if(GUI.Button(new Rect(100,50,200,200), "Twitter test post 1:"))
    	{
    		SFSAPISocialRequestsAndResponses.TwitterPostStatusUpdate("Twitter test post 1");
    	}
			
		if(GUI.Button(new Rect(100,250,200,200), "Twitter test post 2:"))
    	{
    		SFSAPISocialRequestsAndResponses.TwitterPostStatusUpdate("Twitter test post 2");
    	}		
				
		if(GUI.Button(new Rect(100,500,200,200), "Twitter test post 3:"))
    	{
    		SFSAPISocialRequestsAndResponses.TwitterPostStatusUpdate("Twitter test post 3");
    	}
			
		if(GUI.Button(new Rect(100,750,200,200), "Twitter test Login"))
    	{
    		SFSAPISocialRequestsAndResponses.TwitterLogin();
    	}
	}
	#endregion
}
