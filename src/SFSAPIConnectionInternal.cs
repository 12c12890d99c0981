/*
 * Sends the server connect request in two stages. ConnectPrepare puts a REQUEST_CONNECT carrying
 * the reconnect flag on the request queue. ConnectSend later opens the SmartFox connection to the
 * configured host and port. ConnectResponse marks the core as connected on success and passes the
 * result, with the third argument false, to any listener.
 */
using Sfs2X.Entities.Data;
using UnityEngine;

public class SFSAPIConnectionInternal : MonoBehaviour
{
	public static void ConnectPrepare(bool isReconnect)
	{
		SFSObject sFSObject = new SFSObject();
		sFSObject.PutBool("is_reconnect", isReconnect);
		OutgoingRequest rq = new OutgoingRequest(RequestType.REQUEST_CONNECT, sFSObject);
		SFSAPIRequestQueue.Instance.AddToRequestQueue(rq);
	}

	public static void ConnectSend(SFSObject parameters)
	{
		bool isReconnect = parameters.GetBool("is_reconnect");
		// Both guards return silently when a connection is already in progress or open, so
		// ConnectStart fires only for a real attempt.
		if (SFSAPICoreInternal.Instance.SmartFox != null && SFSAPICoreInternal.Instance.IsConnecting)
		{
			return;
		}
		if (SFSAPICoreInternal.Instance.SmartFox != null && SFSAPICoreInternal.Instance.IsConnected)
		{
			return;
		}
		SFSAPICoreInternal.Instance.InitConnection();
		if (SFSAPIConnectionResponses.ConnectStart != null)
		{
			SFSAPIConnectionResponses.ConnectStart(isReconnect);
		}
		SFSAPICoreInternal.Instance.SmartFox.Connect(SFSAPIServerConfig.serverName, SFSAPIAdditionalConfig.SERVER_PORT);
	}

	public static void ConnectResponse(SFSObject parameters)
	{
		bool success = parameters.GetBool("success");
		string errorMessage = parameters.GetUtfString("error_message");
		if (success)
		{
			SFSAPICoreInternal.Instance.SetConnected();
		}
		if (SFSAPIConnectionResponses.ConnectResponse != null)
		{
			SFSAPIConnectionResponses.ConnectResponse(success, errorMessage, false);
		}
	}
}
