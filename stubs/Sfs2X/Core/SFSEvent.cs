// Stand-in for Sfs2X.Core.SFSEvent of the SmartFox 2X client: the names of the events the client
// raises (the game listens for these) and the event object itself.
// Params by event: CONNECTION "success" (bool), "error"/"errorMessage" (string, on failure);
// CONNECTION_LOST "reason"; LOGIN "zone", "data" (SFSObject from the server); LOGIN_ERROR
// "errorCode" (short), "errorMessage"; LOGOUT "zoneName"; EXTENSION_RESPONSE "cmd", "params"
// (SFSObject).
using System.Collections;

namespace Sfs2X.Core
{
	public class SFSEvent : BaseEvent
	{
		public const string CONNECTION = "connection";
		public const string CONNECTION_LOST = "connectionLost";
		public const string CONNECTION_RETRY = "connectionRetry";
		public const string CONNECTION_RESUME = "connectionResume";
		public const string LOGIN = "login";
		public const string LOGIN_ERROR = "loginError";
		public const string LOGOUT = "logout";
		public const string EXTENSION_RESPONSE = "extensionResponse";

		public SFSEvent(string type, Hashtable args) : base(type, args)
		{
		}
	}
}
