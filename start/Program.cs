// The short host that does the engine's part: it points the game's server address at this machine,
// builds the objects the game's scenes hold (plain GameObjects with the game's own components, named
// as the code finds them; no prefabs, no art) and runs the frame loop. The game does the rest.
//
// Usage: dotnet run --project start [-- [FRAMES] [--login NICK PASSWORD] [--fresh] [--no-server]]
//   FRAMES        frames to run at most (default 600, 1/30 s each)
//   --login       logs in by nick, registering an unknown nick as the "register as a new player"
//                 answer does (the login menus and dialogs are prefabs, absent here)
//   --fresh       forgets the stored prefs first (first run: language detection, no stored user)
//   --no-server   the server can't be reached (the connection fails; the game's own handling runs)
using System;
using System.Linq;
using Sfs2X;
using UnityEngine;

internal static class Program
{
	private static int Main(string[] args)
	{
		int maxFrames = 600;
		string nick = null, password = null;
		bool fresh = false, noServer = false;
		for (int i = 0; i < args.Length; i++)
		{
			switch (args[i])
			{
				case "--login" when i + 2 < args.Length: nick = args[++i]; password = args[++i]; break;
				case "--fresh": fresh = true; break;
				case "--no-server": noServer = true; break;
				default:
					if (!int.TryParse(args[i], out maxFrames) || maxFrames < 1)
					{
						Console.Error.WriteLine("usage: Start [FRAMES] [--login NICK PASSWORD] [--fresh] [--no-server]");
						return 2;
					}
					break;
			}
		}

		// The game's own server name is never used: the client stand-in connects here instead, and the
		// server list the game downloads at start is this machine's (start/servers.properties).
		SmartFox.ServerAddress = noServer ? "unreachable.invalid" : "127.0.0.1";
		SFSAPIServerConfig.URL_LIST_OF_SERVERS = new Uri(System.IO.Path.Combine(AppContext.BaseDirectory, "servers.properties")).AbsoluteUri;
		if (fresh)
		{
			PlayerPrefs.DeleteAll();
			PlayerPrefs.Save();
		}
		Console.WriteLine("Start: prefs in " + Application.persistentDataPath + ", server " + SmartFox.ServerAddress);

		string builtLevel = null;
		int frames = 0;
		bool loginSent = false;
		while (!Engine.Quit)
		{
			// Between frames, as the engine does, a newly loaded level gets its objects.
			if (Application.loadedLevelName != builtLevel)
			{
				builtLevel = Application.loadedLevelName;
				Levels.Build(builtLevel);
				continue;
			}
			if (frames >= maxFrames)
			{
				break;
			}
			// --login stands in for the login menus: once the login scene is up, log in by nick.
			// A stored user signs in by itself (AutoLogin); then the option is left unused.
			if (nick != null && !loginSent && SceneManager.Instance != null && SceneManager.Instance.CurrentSceneName == "LoginScene")
			{
				loginSent = true;
				if (LoginManager.Instance.CanAutoLogin())
				{
					Console.WriteLine("Start: a stored user logs in automatically; --login not used (add --fresh)");
				}
				else
				{
					Console.WriteLine("Start: login as " + nick);
					LoginManager.Instance.loginType = LoginManager.LoginType.LOGIN_BY_NICK;
					LoginManager.Instance.LoginByNick(nick, password, true, null);
				}
			}
			frames += Engine.Run(1);
		}

		SFSAPICoreInternal core = SFSAPICoreInternal.Instance;
		string scene = SceneManager.Instance != null ? SceneManager.Instance.CurrentSceneName : "(none)";
		string server = core == null || !core.IsConnected ? "not connected"
			: core.LoggedIn ? "connected, logged in as " + core.GetDataInternal().Nick : "connected, not logged in";
		int errors = Engine.Log.Count(l => l.StartsWith("Error") || l.StartsWith("Exception"));
		Console.WriteLine("Start: " + frames + " frames" + (Engine.Quit ? " (the game quit)" : "") + ", level '" + Application.loadedLevelName
			+ "', scene " + scene + ", " + server + ", offline mode " + (OfflineMode.IsOffline ? "on" : "off")
			+ "; the game logged " + Engine.Log.Count + " lines, " + errors + " errors/exceptions");
		return 0;
	}
}
