// Stand-in for the game's server (its SmartFox zone "tanks" and extension), which is not rebuilt.
// It runs in-process and lets the game's own client code work: it answers the login, the logout and
// each extension command the game sends, in the form the client parses, from the request's values
// and from what this run has seen (users, friendships, games). It applies no game rules and keeps
// nothing beyond the run. A host or a test sets what else it holds: the client version it holds as
// current (ClientVersion) and the balance tables it holds (GameplayBalances, EconomicBalances). The
// mails it would send are kept in Mails. Clients reach it through the SmartFox client stand-in
// (stubs/Sfs2X), which connects here for 127.0.0.1 or localhost and Port.
using System;
using System.Collections.Generic;
using Sfs2X;
using Sfs2X.Entities.Data;

namespace ServerStandIn
{
	public static class GameServer
	{
		/// <summary>
		/// The game's server port (SFSAPIAdditionalConfig.SERVER_PORT).
		/// </summary>
		public const int Port = 9933;

		/// <summary>
		/// The game's zone (SFSAPIAdditionalConfig.ZONE_NAME).
		/// </summary>
		public const string Zone = "tanks";

		internal static readonly List<UserRecord> Users = new List<UserRecord>();
		internal static readonly Dictionary<string, GameRecord> Games = new Dictionary<string, GameRecord>();
		internal static readonly List<Session> Sessions = new List<Session>();
		internal static Random Random = new Random();

		/// <summary>
		/// The client version this server holds as current: a login whose "v" is older is answered
		/// "older", one newer "newer". By default (and after Reset) the version the game sends.
		/// </summary>
		public static string ClientVersion = PingAND.Instance.GetVersionName();

		/// <summary>
		/// The mails the server would have sent, in order (a password reset's address and new
		/// password).
		/// </summary>
		public static readonly List<Mail> Mails = new List<Mail>();

		/// <summary>
		/// The gameplay and economic balance tables the server holds, by version; each holds the
		/// values BalanceData and EconomicBalanceData read, as text under their names. None at
		/// start: the game's built-in balance stays current.
		/// </summary>
		public static readonly Dictionary<int, SFSObject> GameplayBalances = new Dictionary<int, SFSObject>();
		public static readonly Dictionary<int, SFSObject> EconomicBalances = new Dictionary<int, SFSObject>();

		/// <summary>
		/// Forgets every user, friendship and game of the run, closes every connection (without
		/// events) and puts the settings back, as a freshly started server. For tests.
		/// </summary>
		public static void Reset()
		{
			foreach (Session session in Sessions.ToArray())
			{
				session.Close();
			}
			Sessions.Clear();
			Users.Clear();
			Games.Clear();
			Random = new Random();
			ClientVersion = PingAND.Instance.GetVersionName();
			Mails.Clear();
			GameplayBalances.Clear();
			EconomicBalances.Clear();
		}

		internal static Session Accept(SmartFox client)
		{
			Session session = new Session(client);
			Sessions.Add(session);
			return session;
		}

		/// <summary>
		/// Milliseconds since 1970-01-01 UTC by this machine's clock, as the game reads server time.
		/// </summary>
		internal static long Now()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		}

		/// <summary>
		/// A balance table as the client reads it under "eb" or "gb": its version, as text, and its
		/// data.
		/// </summary>
		internal static SFSObject BalanceTable(int version, SFSObject table)
		{
			SFSObject balance = new SFSObject();
			balance.PutUtfString(Keys.BALANCE_VERSION, version.ToString());
			balance.PutSFSObject(Keys.BALANCE_DATA, table);
			return balance;
		}

		#region Users
		internal static UserRecord FindByUuid(string uuid)
		{
			return Users.Find(u => u.Uuid == uuid);
		}

		internal static UserRecord FindByNick(string nick)
		{
			return string.IsNullOrEmpty(nick) ? null : Users.Find(u => string.Equals(u.Nick, nick, StringComparison.OrdinalIgnoreCase));
		}

		internal static UserRecord FindByEmail(string email)
		{
			return string.IsNullOrEmpty(email) ? null : Users.Find(u => string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase));
		}

		internal static UserRecord FindByFbid(string fbid)
		{
			return string.IsNullOrEmpty(fbid) ? null : Users.Find(u => u.Fbid == fbid);
		}

		/// <summary>
		/// The open connection the user is logged in on, or null when the user is offline.
		/// </summary>
		internal static Session SessionOf(UserRecord user)
		{
			return Sessions.Find(s => s.IsOpen && s.User == user);
		}

		internal static UserRecord Register(string uuid, string nick, string email, string password, string fbid)
		{
			UserRecord user = new UserRecord();
			user.Uuid = string.IsNullOrEmpty(uuid) ? Guid.NewGuid().ToString() : uuid;
			user.Nick = FreeNick(nick);
			user.Email = string.IsNullOrEmpty(email) ? null : email;
			user.Password = password ?? string.Empty;
			user.Fbid = string.IsNullOrEmpty(fbid) ? null : fbid;
			Users.Add(user);
			return user;
		}

		/// <summary>
		/// The wanted nick if no user has it, else the nick with the lowest free number appended;
		/// "Player" when none is wanted.
		/// </summary>
		internal static string FreeNick(string wanted)
		{
			string stem = string.IsNullOrEmpty(wanted) ? "Player" : wanted;
			if (!string.IsNullOrEmpty(wanted) && FindByNick(wanted) == null)
			{
				return wanted;
			}
			for (int i = 1; ; i++)
			{
				if (FindByNick(stem + i) == null)
				{
					return stem + i;
				}
			}
		}

		internal static string NewPassword()
		{
			const string letters = "abcdefghjkmnpqrstuvwxyz23456789";
			char[] password = new char[6];
			for (int i = 0; i < password.Length; i++)
			{
				password[i] = letters[Random.Next(letters.Length)];
			}
			return new string(password);
		}
		#endregion

		#region Friends and games
		internal static bool AreFriends(UserRecord a, UserRecord b)
		{
			return a.Friends.Contains(b.Uuid);
		}

		/// <summary>
		/// Returns false when they already were friends.
		/// </summary>
		internal static bool MakeFriends(UserRecord a, UserRecord b)
		{
			if (a == b || AreFriends(a, b))
			{
				return false;
			}
			a.Friends.Add(b.Uuid);
			b.Friends.Add(a.Uuid);
			return true;
		}

		internal static void Unfriend(UserRecord a, UserRecord b)
		{
			a.Friends.Remove(b.Uuid);
			b.Friends.Remove(a.Uuid);
			Games.Remove(GameKey(a, b));
		}

		/// <summary>
		/// The one game two friends share, made on first use.
		/// </summary>
		internal static GameRecord GameOf(UserRecord a, UserRecord b)
		{
			string key = GameKey(a, b);
			GameRecord game;
			if (!Games.TryGetValue(key, out game))
			{
				game = new GameRecord();
				Games[key] = game;
			}
			return game;
		}

		internal static GameRecord FindGame(UserRecord a, UserRecord b)
		{
			GameRecord game;
			Games.TryGetValue(GameKey(a, b), out game);
			return game;
		}

		private static string GameKey(UserRecord a, UserRecord b)
		{
			return string.CompareOrdinal(a.Uuid, b.Uuid) < 0 ? a.Uuid + "|" + b.Uuid : b.Uuid + "|" + a.Uuid;
		}
		#endregion
	}
}
