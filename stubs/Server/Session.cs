// Part of the stand-in for the game's server (see GameServer.cs): one client connection. It takes
// the client's login, logout and extension requests and queues the server's answers on that client
// (as SmartFox events, which the client hands out in ProcessEvents). Extension requests before a
// login go unanswered, as on the real server.
using System.Collections;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities.Data;

namespace ServerStandIn
{
	internal class Session
	{
		private readonly SmartFox client;

		public Session(SmartFox client)
		{
			this.client = client;
			IsOpen = true;
		}

		public bool IsOpen { get; private set; }

		/// <summary>
		/// The user logged in on this connection, or null.
		/// </summary>
		public UserRecord User { get; set; }

		public void Close()
		{
			IsOpen = false;
			User = null;
			GameServer.Sessions.Remove(this);
		}

		#region Requests
		public void Login(string userName, string password, string zone, SFSObject parameters)
		{
			LoginHandler.Handle(this, userName, password, zone, parameters);
		}

		public void Logout()
		{
			User = null;
			Hashtable args = new Hashtable();
			args["zoneName"] = GameServer.Zone;
			client.Enqueue(new SFSEvent(SFSEvent.LOGOUT, args));
		}

		public void Extension(string command, SFSObject parameters)
		{
			if (User != null)
			{
				ExtensionHandler.Handle(this, command, parameters);
			}
		}
		#endregion

		#region Answers
		/// <summary>
		/// Logs the user in on this connection; a connection the same user was logged in on before
		/// loses the login (the newer one wins).
		/// </summary>
		public void LoginSucceeded(UserRecord user, SFSObject data)
		{
			foreach (Session other in GameServer.Sessions)
			{
				if (other != this && other.User == user)
				{
					other.User = null;
				}
			}
			User = user;

			Hashtable args = new Hashtable();
			args["zone"] = GameServer.Zone;
			args["data"] = SFSObject.CopyOf(data);
			client.Enqueue(new SFSEvent(SFSEvent.LOGIN, args));
		}

		public void LoginFailed(short code, string message)
		{
			Hashtable args = new Hashtable();
			args["errorCode"] = code;
			args["errorMessage"] = message;
			client.Enqueue(new SFSEvent(SFSEvent.LOGIN_ERROR, args));
		}

		public void Reply(string command, SFSObject parameters)
		{
			Hashtable args = new Hashtable();
			args["cmd"] = command;
			args["params"] = SFSObject.CopyOf(parameters);
			client.Enqueue(new SFSEvent(SFSEvent.EXTENSION_RESPONSE, args));
		}

		/// <summary>
		/// Sends a command to the user if they are logged in somewhere now; returns whether it went.
		/// </summary>
		public static bool Push(UserRecord user, string command, SFSObject parameters)
		{
			Session session = GameServer.SessionOf(user);
			if (session == null)
			{
				return false;
			}
			session.Reply(command, parameters);
			return true;
		}
		#endregion
	}
}
