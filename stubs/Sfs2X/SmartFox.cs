// Stand-in for Sfs2X.SmartFox, the SmartFox 2X client. It opens no socket: Connect reaches the
// in-process server stand-in (stubs/Server, ServerStandIn.GameServer) only when the host names this
// machine (127.0.0.1 or localhost) and the port is the game's server port; any other address
// answers CONNECTION with success false, as a client with no network would. Replies and events are
// queued and handed to the listeners only by ProcessEvents (the game calls it from
// SFSAPICoreInternal.FixedUpdate), so a reply never arrives in the same frame as its request.
//
// Setting: SmartFox.ServerAddress (static, default null = connect to the host the game passes).
// The host program sets it to "127.0.0.1" before the game's objects wake, so the game's fixed
// server name (SFSAPIServerConfig.serverName) is never used.
using System;
using System.Collections;
using System.Collections.Generic;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Logging;
using Sfs2X.Requests;
using ServerStandIn;

namespace Sfs2X
{
	public class SmartFox
	{
		/// <summary>
		/// When set, Connect goes to this host instead of the one it is given (the port is kept).
		/// </summary>
		public static string ServerAddress;

		private const string LOG_EVENT = "log";

		private readonly bool debug;
		private readonly Dictionary<string, List<EventListenerDelegate>> listeners = new Dictionary<string, List<EventListenerDelegate>>();
		private readonly Dictionary<LogLevel, List<EventListenerDelegate>> logListeners = new Dictionary<LogLevel, List<EventListenerDelegate>>();
		private readonly List<BaseEvent> queue = new List<BaseEvent>();
		private Session session;

		/// <summary>
		/// With debug on, DEBUG log messages are produced too.
		/// </summary>
		public SmartFox(bool debug)
		{
			this.debug = debug;
		}

		public bool IsConnected
		{
			get { return session != null && session.IsOpen; }
		}

		#region Connection
		public void Connect(string host, int port)
		{
			if (IsConnected)
			{
				Log(LogLevel.WARN, "Already connected");
				return;
			}

			string target = ServerAddress ?? host;
			Log(LogLevel.DEBUG, "Connecting to " + target + ":" + port);

			Hashtable args = new Hashtable();
			if (IsThisMachine(target) && port == GameServer.Port)
			{
				session = GameServer.Accept(this);
				args["success"] = true;
			}
			else
			{
				string error = "Connection failed: " + target + ":" + port + " cannot be reached";
				args["success"] = false;
				args["error"] = error;
				args["errorMessage"] = error;
				Log(LogLevel.WARN, error);
			}
			Enqueue(new SFSEvent(SFSEvent.CONNECTION, args));
		}

		public void Disconnect()
		{
			if (session == null)
			{
				return;
			}
			session.Close();
			session = null;

			Hashtable args = new Hashtable();
			args["reason"] = "manual";
			Enqueue(new SFSEvent(SFSEvent.CONNECTION_LOST, args));
		}

		private static bool IsThisMachine(string host)
		{
			return host != null && (host == "127.0.0.1" || host.Equals("localhost", StringComparison.OrdinalIgnoreCase));
		}
		#endregion

		#region Requests
		/// <summary>
		/// The request's values reach the server as a copy, as over a network. Without a connection
		/// the request is dropped.
		/// </summary>
		public void Send(IRequest request)
		{
			if (!IsConnected)
			{
				Log(LogLevel.WARN, "Not connected: " + request.GetType().Name + " dropped");
				return;
			}

			LoginRequest login = request as LoginRequest;
			if (login != null)
			{
				Log(LogLevel.DEBUG, "Login as '" + login.UserName + "' to zone " + login.ZoneName);
				session.Login(login.UserName, login.Password, login.ZoneName, SFSObject.CopyOf(login.Parameters));
				return;
			}

			if (request is LogoutRequest)
			{
				Log(LogLevel.DEBUG, "Logout");
				session.Logout();
				return;
			}

			ExtensionRequest extension = request as ExtensionRequest;
			if (extension != null)
			{
				Log(LogLevel.DEBUG, "Extension request " + extension.Command);
				session.Extension(extension.Command, SFSObject.CopyOf(extension.Parameters));
				return;
			}

			throw new ArgumentException("Request not supported: " + request);
		}
		#endregion

		#region Events
		public void AddEventListener(string eventType, EventListenerDelegate listener)
		{
			AddListener(listeners, eventType, listener);
		}

		public void RemoveAllEventListeners()
		{
			listeners.Clear();
		}

		public void AddLogListener(LogLevel level, EventListenerDelegate listener)
		{
			AddListener(logListeners, level, listener);
		}

		private static void AddListener<TKey>(Dictionary<TKey, List<EventListenerDelegate>> byKey, TKey key, EventListenerDelegate listener)
		{
			List<EventListenerDelegate> list;
			if (!byKey.TryGetValue(key, out list))
			{
				list = new List<EventListenerDelegate>();
				byKey[key] = list;
			}
			list.Add(listener);
		}

		/// <summary>
		/// Hands every event queued so far to its listeners, in order. Events raised while doing so
		/// wait for the next call.
		/// </summary>
		public void ProcessEvents()
		{
			if (queue.Count == 0)
			{
				return;
			}
			BaseEvent[] events = queue.ToArray();
			queue.Clear();

			foreach (BaseEvent evt in events)
			{
				if (evt.Type == LOG_EVENT)
				{
					LogLevel level = (LogLevel)evt.Params["level"];
					foreach (KeyValuePair<LogLevel, List<EventListenerDelegate>> entry in logListeners)
					{
						if (level >= entry.Key)
						{
							Invoke(entry.Value, evt);
						}
					}
					continue;
				}

				List<EventListenerDelegate> list;
				if (listeners.TryGetValue(evt.Type, out list))
				{
					Invoke(list, evt);
				}
			}
		}

		private static void Invoke(List<EventListenerDelegate> list, BaseEvent evt)
		{
			foreach (EventListenerDelegate listener in list.ToArray())
			{
				listener(evt);
			}
		}

		/// <summary>
		/// Used by the server stand-in to deliver its replies to this client.
		/// </summary>
		internal void Enqueue(BaseEvent evt)
		{
			queue.Add(evt);
		}

		private void Log(LogLevel level, string message)
		{
			if (level == LogLevel.DEBUG && !debug)
			{
				return;
			}
			Hashtable args = new Hashtable();
			args["level"] = level;
			args["message"] = message;
			Enqueue(new BaseEvent(LOG_EVENT, args));
		}
		#endregion
	}
}
