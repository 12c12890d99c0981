/*
 * Registers a listener for server replies and draws a debug button. On each GUI pass, OnGUI
 * rebuilds a query-style tracking string, and pressing the button makes the enemy tank take a
 * bullet hit.
 */
using System.Collections.Generic;

using UnityEngine;

using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Util;

///////////////////////////////////////////////////////////////////////////////
//This class is used as a reference of how the api can be implemented and for //
//Testing the api.                                                           //
/////////////////////////////////////////////////////////////////////////////// 
	
public class SFSAPITestFacebook : MonoBehaviour
{
	private Dictionary<string, Texture2D> fbids2Texture;
	private long currentTimePOSIX;
	
	void Start()
	{
		// Attaching here makes onRequestResponse non-null, which the start-game and make-move
		// reply path needs because it calls the delegate without checking.
		SFSAPIExtensionResponses.onRequestResponse += RequestResponse;
	}	
	
	private void RequestResponse(RequestType type, SFSAPIExtensionResponses.ExtensionResponseErrorCode errorCode, SFSObject parameters)
	{
		// Only NO_ERROR counts as success, so a TIMEOUT reply with its empty parameters never
		// reaches the GetSFSObject call.
		bool success = ( errorCode == SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR);
		
		if(type == RequestType.REQUEST_GAME_UPDATE && success)
		{
			SFSObject currentState = (SFSObject)parameters.GetSFSObject("g");
		}
	}
		
	void OnGUI()
	{		
		string trackingInformation = string.Empty;
		// A null or empty email is replaced by a placeholder address, so the email field is never
		// blank.
		trackingInformation+= "nickname=" + SFSAPIData.Nick() +
							"&fbname=" + SFSAPIData.Name() + 
							"&email=" + (string.IsNullOrEmpty(SFSAPIData.Email()) ? "no.email.available@mail.example" : SFSAPIData.Email()+"") +
							"&product=[BUNDLE_ID]" +
							"&version=[BUNDLE_VERSION]"; 
				
		trackingInformation+= "&device" + SystemInfo.deviceModel;
		trackingInformation+= "&device=[DEVICE]";
		
		trackingInformation+= "&os=" + SystemInfo.operatingSystem;
		
        if(GUI.Button( new Rect(20, 100 , 150 , 70), "hit tank"))
        {
            // A Map instance with an EnemyTank must exist when the button is pressed.
            Map.Instance.EnemyTank.OnBulletHitAndExplosion(DisintegratorShotBullet.Create(Vector3.one, Vector3.one));
        }
	}
}
