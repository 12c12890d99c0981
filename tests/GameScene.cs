using System;
using System.Collections.Generic;
using System.Reflection;
using Sfs2X;
using Sfs2X.Entities.Data;
using ServerStandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// What the test classes share. Before a test the game's static state (the server's delegates,
/// offline flags, the player's profile, the server list) is saved, the engine and the server
/// stand-in are reset and the client points at this machine; after it all is put back and reset.
/// The static helpers make the parts of the scenes as their prefabs hold them (menus, the common
/// dialog, the loaded battle map) and drive them (frames, presses, logins through the game's own
/// request class).
/// </summary>
public abstract class GameScene : IDisposable
{
	protected static readonly FieldInfo PlayerData = typeof(CurrentPlayer).GetField("data", BindingFlags.NonPublic | BindingFlags.Static);

	/// <summary>
	/// The server's replies, in order, once a test listens with Record.
	/// </summary>
	protected readonly List<Reply> Replies = new List<Reply>();

	// The static state as it was before the test, put back afterwards.
	private SFSAPIExtensionResponses.RequestResponseDelegate savedResponses = SFSAPIExtensionResponses.onRequestResponse;
	private readonly SFSAPIConnectionResponses.ConnectStartDelegate savedConnectStart = SFSAPIConnectionResponses.ConnectStart;
	private readonly SFSAPIConnectionResponses.ConnectResponseDelegate savedConnectResponse = SFSAPIConnectionResponses.ConnectResponse;
	private readonly SFSAPIConnectionResponses.ConnectionLostDelegate savedConnectionLost = SFSAPIConnectionResponses.ConnectionLost;
	private readonly SFSAPIData.FriendListDelegate savedFriendListChanged = SFSAPIData.delegateFriendListChanged;
	private readonly SFSAPISocialRequestsAndResponses.FacebookResultDelegate savedFacebookPost = SFSAPISocialRequestsAndResponses.onFacebookPostDelegate;
	private readonly SFSAPISocialRequestsAndResponses.TwitterResultDelegate savedTwitterLogin = SFSAPISocialRequestsAndResponses.onTwitterLoginDelegate;
	private readonly SFSAPISocialRequestsAndResponses.TwitterResultDelegate savedTwitterPost = SFSAPISocialRequestsAndResponses.onTwitterPostDelegate;
	private readonly bool savedOffline = OfflineMode.IsOffline;
	private readonly bool savedOnlyGame = OfflineMode.OnlyGame;
	private readonly object savedPlayerData = PlayerData.GetValue(null);
	private readonly string savedServerList = SFSAPIServerConfig.URL_LIST_OF_SERVERS;

	protected GameScene()
	{
		Engine.Reset();
		GameServer.Reset();
		SmartFox.ServerAddress = "127.0.0.1";
		// The server list is not fetched: the address stays the one above.
		SFSAPIServerConfig.URL_LIST_OF_SERVERS = "file:///nonexistent/servers.properties";
	}

	public virtual void Dispose()
	{
		GameManager.QuitGame();
		SFSAPIExtensionResponses.onRequestResponse = savedResponses;
		SFSAPIConnectionResponses.ConnectStart = savedConnectStart;
		SFSAPIConnectionResponses.ConnectResponse = savedConnectResponse;
		SFSAPIConnectionResponses.ConnectionLost = savedConnectionLost;
		SFSAPIData.delegateFriendListChanged = savedFriendListChanged;
		SFSAPISocialRequestsAndResponses.onFacebookPostDelegate = savedFacebookPost;
		SFSAPISocialRequestsAndResponses.onTwitterLoginDelegate = savedTwitterLogin;
		SFSAPISocialRequestsAndResponses.onTwitterPostDelegate = savedTwitterPost;
		SetOffline(savedOffline);
		typeof(OfflineMode).GetProperty("OnlyGame").SetValue(null, savedOnlyGame);
		PlayerData.SetValue(null, savedPlayerData);
		SFSAPIServerConfig.URL_LIST_OF_SERVERS = savedServerList;
		if (SFSAPIRequestQueue.Instance != null)
		{
			SFSAPIRequestQueue.Instance.ClearDataToSynchronize();
		}
		TutorialMode.DeactivateTutorial();
		Lobby.NotifyLogout();
		Mine.ResetCounters();
		Balance.CurrentBalance.LoadDefaultBalance();
		Input.SimulatedKeysUp.Clear();
		Engine.Reset();
		GameServer.Reset();
		SmartFox.ServerAddress = null;
	}

	#region Server

	protected class Reply
	{
		public RequestType Type;
		public SFSAPIExtensionResponses.ExtensionResponseErrorCode Code;
		public SFSObject Parameters;
	}

	/// <summary>
	/// The handlers LoginManager and OfflineMode (and OptionsSynchronizer) attach once for the
	/// whole run, attached once; they stay after the test.
	/// </summary>
	protected void KeepGameHandlers(bool options = false)
	{
		SFSAPIExtensionResponses.RequestResponseDelegate offline = (SFSAPIExtensionResponses.RequestResponseDelegate)Delegate.CreateDelegate(
			typeof(SFSAPIExtensionResponses.RequestResponseDelegate), typeof(OfflineMode).GetMethod("OnRequestResponse", BindingFlags.NonPublic | BindingFlags.Static));
		SFSAPIExtensionResponses.onRequestResponse -= offline;
		SFSAPIExtensionResponses.onRequestResponse += offline;
		SFSAPIExtensionResponses.onRequestResponse -= LoginManager.Instance.OnRequestResponse;
		SFSAPIExtensionResponses.onRequestResponse += LoginManager.Instance.OnRequestResponse;
		if (options)
		{
			SFSAPIExtensionResponses.RequestResponseDelegate synchronizer = (SFSAPIExtensionResponses.RequestResponseDelegate)Delegate.CreateDelegate(
				typeof(SFSAPIExtensionResponses.RequestResponseDelegate), OptionsSynchronizer.Instance, "OnRequestResponse");
			SFSAPIExtensionResponses.onRequestResponse -= synchronizer;
			SFSAPIExtensionResponses.onRequestResponse += synchronizer;
		}
		savedResponses = SFSAPIExtensionResponses.onRequestResponse;
	}

	protected void Record(RequestType type, SFSAPIExtensionResponses.ExtensionResponseErrorCode code, SFSObject parameters)
	{
		Replies.Add(new Reply { Type = type, Code = code, Parameters = parameters });
	}

	/// <summary>
	/// Runs frames until the first reply of this type since the last one taken.
	/// </summary>
	protected Reply Await(RequestType type, int maxFrames = 300)
	{
		for (int frame = 0; frame < maxFrames; frame++)
		{
			Reply reply = Replies.Find(r => r.Type == type);
			if (reply != null)
			{
				Replies.Clear();
				return reply;
			}
			Engine.Frame();
		}
		throw new Xunit.Sdk.XunitException("No reply to " + type + " in " + maxFrames + " frames; log: " + string.Join(" | ", Engine.Log));
	}

	/// <summary>
	/// A new account, logged in: { uuid, nick, password }.
	/// </summary>
	protected string[] Register()
	{
		SFSAPIExtensionRequests.Login("en");
		Reply login = Await(RequestType.REQUEST_LOGIN);
		return new[] { SFSAPIData.UUID, SFSAPIData.Nick(), SFSApiResponseParser.GetPassword(login.Parameters) };
	}

	protected void Logout()
	{
		SFSAPIExtensionRequests.Logout();
		Await(RequestType.REQUEST_LOGOUT);
	}

	protected string[] RegisterAndLogout()
	{
		string[] account = Register();
		Logout();
		return account;
	}

	/// <summary>
	/// As the scenes hold them: the SmartFox client and its request queue.
	/// </summary>
	protected static void MakeClient()
	{
		GameObject server = new GameObject("SFSAPI");
		server.AddComponent<SFSAPICoreInternal>();
		server.AddComponent<SFSAPIRequestQueue>();
	}

	/// <summary>
	/// Online: two new accounts, the second logged in, inviting the first by nick and playing
	/// against it. Gives { friend, me }.
	/// </summary>
	protected string[][] PlayAgainstNewFriend()
	{
		SetOffline(false);
		string[] friend = RegisterAndLogout();
		string[] me = Register();
		SFSAPIExtensionRequests.InviteByNick(friend[1]);
		Await(RequestType.REQUEST_INVITE_FRIEND);
		InitializeCurrentPlayer();
		GameManager.InitializeGameWithEnemy(new TankPlayer(SFSAPIData.FriendList[friend[0]]));
		return new[] { friend, me };
	}

	/// <summary>
	/// Online: two new accounts, the second logged in, inviting the first by nick and starting
	/// their game on the server; in the battle scene the turn comes to the player, who makes the
	/// given moves and a sniper shot, and the summary saves the turn and sends it. Gives { friend, me }.
	/// </summary>
	protected string[][] SendTurnToNewFriend(Action<Map> moves)
	{
		string[][] accounts = PlayAgainstNewFriend();
		string[] friend = accounts[0], me = accounts[1];
		SFSAPIExtensionRequests.StartGame(friend[0]);
		Await(RequestType.REQUEST_START_GAME);
		// The battle scene is the current one while the summary synchronizes.
		new GameObject("WorldScene").AddComponent<Scene>();
		SceneManager.Instance.LoadScene("WorldScene");

		Map map = MakeBattlefield();
		Simulator simulator = new Simulator(new ServerDataProvider(), new UserDataProvider());
		GameManager.InitializeGameWithSimulator(simulator);
		// The turn comes to the player, who moves and shoots (ShotSimulator notes the weapon).
		simulator.OnMoveFinished(new ChangePlayer { ChangeToPlayer = true }, true);
		moves(map);
		Shot shot = new Shot { MoveId = MoveType.SniperShot, Angle = 33f, Power = 12f };
		simulator.OnMoveStarted(shot);
		GameManager.DataToSynchronize.LastMove = shot.MoveId;
		GameManager.DataToSynchronize.LastMoveServerTime = DateTime.Now;

		// The summary saves the turn and sends it with OK.
		GameManager.SaveDataToSynchronize();
		bool? sent = null;
		GameManager.SynchronizeWithServer((success, code) => sent = success);
		Frames(200, () => sent != null);
		Assert.True(sent);
		return new[] { friend, me };
	}

	/// <summary>
	/// Logs the account in by nick and loads its lobby.
	/// </summary>
	protected void LoginAndLoadFriends(string[] account)
	{
		SFSAPIExtensionRequests.LoginByNick(account[1], account[2], false, "en", null);
		Await(RequestType.REQUEST_LOGIN);
		SFSAPIExtensionRequests.LoadFriendList();
		Await(RequestType.REQUEST_SYNCHRONIZE_FRIEND_LIST);
	}

	protected static void InitializeCurrentPlayer()
	{
		bool ready = false;
		CurrentPlayer.Initialize(() => ready = true);
		Frames(200, () => ready);
		Assert.True(ready);
	}

	protected static void SetOffline(bool offline)
	{
		typeof(OfflineMode).GetProperty("IsOffline").SetValue(null, offline);
	}

	#endregion

	#region Menus

	/// <summary>
	/// The menu camera and manager, the scene manager and the loading overlay; gives the camera.
	/// </summary>
	protected static Camera MakeMenuManagers()
	{
		GameObject managers = new GameObject("TequilaManagers");
		Camera camera = managers.AddComponent<Camera>();
		camera.orthographic = true;
		managers.AddComponent<MainMenuManager>();
		managers.AddComponent<TankMenuTransition>();
		new GameObject("SceneManager").AddComponent<SceneManager>();
		new GameObject("Loading").AddComponent<TankLoading>();
		return camera;
	}

	/// <summary>
	/// As the menu scenes hold them: the client, the queue, the menus, scenes, overlays and timers,
	/// with the common dialog, which it gives.
	/// </summary>
	protected static DialogWindow MakeMenuScene()
	{
		MakeClient();
		MakeMenuManagers();
		new GameObject("Scheduler").AddComponent<Scheduler>();
		new GameObject("ServerTimer").AddComponent<ServerTimer>();
		DialogWindow dialog = MakeDialog();
		MainMenuManager.Instance.dialogs = new DialogWindow[] { dialog };
		return dialog;
	}

	protected static GameObject MakeMenu(string name)
	{
		GameObject menu = MakeChild(null, name);
		menu.AddComponent<TouchMenuManager>();
		return menu;
	}

	/// <summary>
	/// A child with a renderer of a unit quad, as the prefabs have it.
	/// </summary>
	protected static GameObject MakeChild(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
		if (parent != null)
		{
			child.transform.parent = parent.transform;
		}
		return child;
	}

	/// <summary>
	/// The common dialog window: text, icon, shade and the three buttons by id.
	/// </summary>
	protected static DialogWindow MakeDialog()
	{
		return MakeDialog(MakeMenu("DialogWindow"));
	}

	/// <summary>
	/// A dialog window's parts on a menu object (in the scene, or a prefab).
	/// </summary>
	protected static DialogWindow MakeDialog(GameObject window)
	{
		ProcedurallyAnimatedButton[] buttons = new ProcedurallyAnimatedButton[3];
		for (int i = 0; i < buttons.Length; i++)
		{
			buttons[i] = MakeChild(window, "Button" + i).AddComponent<ProcedurallyAnimatedButton>();
		}
		TankDialogWindow dialog = window.AddComponent<TankDialogWindow>();
		dialog.Background = MakeChild(window, "Background");
		dialog.Icon = MakeChild(window, "Icon");
		dialog.Text = MakeChild(window, "Text").AddComponent<tk2dTextMesh>();
		dialog.Buttons = buttons;
		return dialog;
	}

	protected static void MakeMenuBackground()
	{
		GameObject holder = new GameObject("MenuBackground");
		holder.SetActive(false);
		MakeMenuBackground(holder);
		holder.SetActive(true);
	}

	/// <summary>
	/// The menu backdrop's parts (gradient, tanks, clouds, title, rendered background) on an
	/// inactive object or a prefab.
	/// </summary>
	protected static void MakeMenuBackground(GameObject holder)
	{
		MenuBackground background = holder.AddComponent<MenuBackground>();
		background.Gradient = MakeChild(holder, "Gradient");
		background.Gradient.AddComponent<GradientPlane>();
		background.Tanks = MakeChild(holder, "Tanks");
		background.Clouds = MakeChild(holder, "Clouds");
		background.Title = MakeChild(holder, "Title");
		background.RenderedBackground = MakeChild(holder, "RenderedBackground");
	}

	/// <summary>
	/// The lobby menu with its two turn bookmarks and the e-mail and nick invitation fields.
	/// </summary>
	protected static Lobby MakeLobby()
	{
		GameObject menu = MakeMenu("Lobby");
		Lobby lobby = menu.AddComponent<Lobby>();
		lobby.YourTurnBookmark = MakeChild(menu, "YourTurn").AddComponent<LobbyBookmark>();
		lobby.TheirTurnBookmark = MakeChild(menu, "TheirTurn").AddComponent<LobbyBookmark>();
		foreach (string name in new[] { "Email", "Nick" })
		{
			ManagedInputField field = MakeChild(menu, "Advance" + name + "Invite").AddComponent<ManagedInputField>();
			field.Button = MakeChild(field.gameObject, name + "InviteButton").AddComponent<ProcedurallyAnimatedButton>();
			InputField input = MakeChild(field.gameObject, name + "Input").AddComponent<InputField>();
			input.gameObject.AddComponent<tk2dTextMesh>();
			field.Inputs = new[] { new ManagedInputField.InputFieldInfo { Field = input, ReplaceText = MakeChild(field.gameObject, "ReplaceText").AddComponent<tk2dTextMesh>() } };
		}
		menu.GetComponent<TouchMenuManager>().RetrieveElements();
		return lobby;
	}

	/// <summary>
	/// The options menu's three account fields (nick, e-mail, password), each with its button, its
	/// closed icon and its inputs.
	/// </summary>
	protected static void MakeAccountFields(GameObject menu)
	{
		foreach (string[] names in new[] { new[] { "AdvanceNickChange", "NickInput" }, new[] { "AdvanceEmailChange", "EmailInput" }, new[] { "AdvancePassword", "PasswordInput", "RepeatPasswordInput" } })
		{
			ManagedInputField field = MakeChild(menu, names[0]).AddComponent<ManagedInputField>();
			field.Button = MakeChild(field.gameObject, names[0] + "Button").AddComponent<ProcedurallyAnimatedButton>();
			field.ClosedIcon = MakeChild(field.gameObject, "ClosedIcon");
			field.Inputs = new ManagedInputField.InputFieldInfo[names.Length - 1];
			for (int i = 1; i < names.Length; i++)
			{
				InputField input = MakeChild(field.gameObject, names[i]).AddComponent<InputField>();
				input.gameObject.AddComponent<tk2dTextMesh>();
				field.Inputs[i - 1] = new ManagedInputField.InputFieldInfo { Field = input, ReplaceText = MakeChild(field.gameObject, "ReplaceText").AddComponent<tk2dTextMesh>() };
			}
		}
	}

	protected static MenuEvent Click()
	{
		MenuEvent click = new MenuEvent(MenuEventType.Special);
		click.SpecialValue = 2;
		return click;
	}

	/// <summary>
	/// Presses the button once the dialog has grown in, and lets it close.
	/// </summary>
	protected static void Press(DialogWindow window, int button)
	{
		Frames(60);
		window.OnMenuEvent(window.Buttons[button], Click());
		Frames(45);
	}

	protected static void Frames(int count, Func<bool> until = null)
	{
		for (int i = 0; i < count && (until == null || !until()); i++)
		{
			Engine.Frame();
		}
	}

	#endregion

	#region Battle

	/// <summary>
	/// The loaded battle map: managers, a planet of radius 8.7 and both tanks, the player's current.
	/// </summary>
	public static Map MakeBattlefield()
	{
		if (TransformManager.Instance == null)
		{
			new GameObject("TransformManager").AddComponent<TransformManager>();
		}
		new GameObject("UserInput").AddComponent<UserInput>().IsEnabled = false;
		GameObject mapObject = new GameObject("Map");
		mapObject.AddComponent<MapCreator>();
		Map map = mapObject.AddComponent<Map>();
		GameObject planet = new GameObject("Planet");
		new GameObject("PlanetSprite").transform.parent = planet.transform;
		planet.AddComponent<SphereCollider>().radius = 8.7f;
		typeof(Map).GetProperty("Planet").SetValue(map, planet.AddComponent<Planet>());
		map.PlayerTank = MakeTank(map, 0.5f);
		map.EnemyTank = MakeTank(map, 3.5f);
		map.CurrentTank = map.PlayerTank;
		return map;
	}

	private static Tank MakeTank(Map map, float position)
	{
		Tank tank = new GameObject("Tank").AddComponent<Tank>();
		tank.MoveToPositionImmediately(position);
		tank.SetLifeImmediately(Balance.CurrentBalance.InitialTankLife);
		tank.Fuel = Balance.CurrentBalance.InitialTankFuel;
		map.AddWorldObject(tank);
		return tank;
	}

	/// <summary>
	/// The loaded map with the battle scene's scheduler, asset manager and game camera, and the sky
	/// the map makes from its prefabs (background, clouds, the sun's face).
	/// </summary>
	protected static Map MakeBattleScene()
	{
		Map map = MakeBattlefield();
		new GameObject("Scheduler").AddComponent<Scheduler>();
		new GameObject("AssetQualityManager").AddComponent<AssetQualityManager>();
		GameObject camera = new GameObject("GameCamera");
		camera.AddComponent<Camera>().orthographic = true;
		camera.AddComponent<GameCamera>();
		Prefab("Prefabs/Environment/Environment").AddComponent<Environment>();
		Prefab("Prefabs/Environment/Background");
		GameObject cloud = Prefab("Prefabs/Environment/Cloud");
		cloud.AddComponent<tk2dSprite>();
		cloud.AddComponent<Cloud>();
		GameObject sun = Prefab("Prefabs/Environment/Sun");
		sun.AddComponent<Sun>();
		foreach (string part in new[] { "Eyes", "Mouth", "Eyes/EyeLeft/EyeLeftAnimation", "Eyes/EyeRight/EyeRightAnimation" })
		{
			Child(sun, part).AddComponent<tk2dAnimatedSprite>();
		}
		foreach (string part in new[] { "Eyes/EyeLeft/EyeLeftAnimation", "Eyes/EyeRight/EyeRightAnimation" })
		{
			Child(sun, part).AddComponent<RandomAnimationPlay>();
		}
		foreach (string part in new[] { "Eyes/TearLeft", "Eyes/TearRight", "Mouth/Zzz1", "Mouth/Zzz2", "Mouth/Zzz3" })
		{
			Child(sun, part).AddComponent<tk2dSprite>();
		}
		typeof(Map).GetMethod("CreateEnvironment", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(map, null);
		Engine.Frame();
		return map;
	}

	/// <summary>
	/// A prefab where AssetQualityManager looks for it at low quality.
	/// </summary>
	protected static GameObject Prefab(string path)
	{
		GameObject prefab = Engine.CreatePrefab(path.Substring(path.LastIndexOf('/') + 1));
		Engine.Assets["Low/" + path] = prefab;
		return prefab;
	}

	/// <summary>
	/// The child at a path of names, made (bare, at its parent's place) where it is missing.
	/// </summary>
	protected static GameObject Child(GameObject parent, string path)
	{
		Transform current = parent.transform;
		foreach (string name in path.Split('/'))
		{
			Transform next = current.Find(name);
			if (next == null)
			{
				next = new GameObject(name).transform;
				next.parent = current;
				next.localPosition = Vector3.zero;
			}
			current = next;
		}
		return current.gameObject;
	}

	/// <summary>
	/// The child at a path of names (made where missing) with a renderer of a unit quad and the
	/// given components.
	/// </summary>
	protected static GameObject Part(GameObject parent, string path, params Type[] components)
	{
		GameObject part = Child(parent, path);
		if (part.GetComponent<Renderer>() == null && Array.IndexOf(components, typeof(LineRenderer)) < 0)
		{
			part.AddComponent<MeshRenderer>();
		}
		foreach (Type type in components)
		{
			part.AddComponent(type);
		}
		part.renderer.sharedMaterial = part.renderer.sharedMaterial ?? new Material((Shader)null);
		return part;
	}

	/// <summary>
	/// The prefabs the game screen loads: the top and bottom sliders with the player's name, money
	/// and rank, and the tank bars (life and fuel).
	/// </summary>
	protected static void MakeGameGuiPrefabs()
	{
		foreach (string name in new[] { "TopSlider", "BottomSlider" })
		{
			GameObject slider = Prefab("Prefabs/Menus/" + name);
			MenuChangeSlider element = slider.AddComponent<MenuChangeSlider>();
			element.Arrow = Part(slider, "Arrow");
			element.Background = Part(slider, "Background");
			foreach (string text in new[] { "Name", "Money", "RankNumber", "NextRankNumber", "RankName" })
			{
				Part(slider, "Background/" + text, typeof(tk2dTextMesh));
			}
			Part(slider, "Background/Avatar");
			Part(slider, "Background/RankBar");
		}
		GameObject bars = Prefab("Prefabs/Menus/TankBars");
		TankBars tankBars = bars.AddComponent<TankBars>();
		tankBars.LifeBar = Bar(bars, "LifeBar");
		tankBars.FuelBar = Bar(bars, "FuelBar");
	}

	private static GuiBar Bar(GameObject parent, string name)
	{
		GuiBar bar = Part(parent, name, typeof(GuiBar)).GetComponent<GuiBar>();
		bar.NameText = Part(parent, name + "/Name", typeof(tk2dTextMesh)).GetComponent<tk2dTextMesh>();
		bar.Bar = Part(parent, name + "/Bar");
		bar.Background = Part(parent, name + "/Background", typeof(tk2dSprite)).GetComponent<tk2dSprite>();
		return bar;
	}

	#endregion

	#region Game screen and touches

	/// <summary>
	/// The tank prefab's parts the tank finds by name: aim lines, head and barrel, emitters,
	/// colliders, body, tracks and wheels.
	/// </summary>
	protected static void ArmTank(Tank tank)
	{
		foreach (string line in new[] { "Line", "Line1", "Line2" })
		{
			Part(tank.gameObject, line, typeof(LineRenderer));
			Part(tank.gameObject, line + "/EndOfTheLine", typeof(tk2dSprite));
		}
		foreach (string emitter in new[] { "Smoke", "MudLeft", "MudRight" })
		{
			Part(tank.gameObject, emitter, typeof(EllipsoidParticleEmitter));
		}
		foreach (string part in new[] { "Head/Barrel/EndOfBarrel", "Collider/ColliderBarrel/ColliderBarrelMesh", "Body2", "Body3", "Wheel1", "Wheel2", "Wheel3" })
		{
			Part(tank.gameObject, part);
		}
		Part(tank.gameObject, "Collider/ColliderBody", typeof(SphereCollider));
		Part(tank.gameObject, "Collider/Trigger", typeof(SphereCollider), typeof(WorldObjectTrigger)).collider.isTrigger = true;
		Part(tank.gameObject, "Tracks/Plane", typeof(TrackAnimation));
		tank.transform.FindChild("Head").localPosition = new Vector3(0f, 0.5f, 0f);
		float life = tank.Life;
		tank.AfterCreate();
		tank.SetLifeImmediately(life);
	}

	/// <summary>
	/// The game screen with its sliders, tank bars, mode window, weapon panel, finger and refuel
	/// button; put in Menus as it registers, without its screen fitting.
	/// </summary>
	protected static void MakeGameGuiMenu()
	{
		MakeGameGuiPrefabs();
		GameObject gui = new GameObject("GameGui");
		gui.SetActive(false);
		gui.AddComponent<MeshRenderer>();
		TouchMenuManager menu = gui.AddComponent<TouchMenuManager>();
		menu.enabled = false;
		GameGuiWindows windows = gui.AddComponent<GameGuiWindows>();
		windows.ModeWindow = Part(gui, "ModeWindow").AddComponent<tk2dSprite>();
		windows.ModeText = Part(gui, "ModeWindow/Text").AddComponent<tk2dTextMesh>();
		GameGuiWeapons2 weapons = gui.AddComponent<GameGuiWeapons2>();
		weapons.WeaponChoose = Part(gui, "Weapons/WeaponChoose").AddComponent<SwipeChoose2>();
		weapons.WeaponChoose.ObjectList = new GameObject[0];
		weapons.WeaponChoose.RenderPlane = Part(gui, "Weapons/WeaponChoose/RenderPlane");
		weapons.WeaponComponent = Part(gui, "Weapons");
		gui.AddComponent<GameGuiText>();
		Part(gui, "Text/TextShadow").AddComponent<tk2dTextMesh>();
		Part(gui, "Text").AddComponent<tk2dTextMesh>();
		Part(gui, "MoreGamesButton").AddComponent<MenuElement>();
		Part(gui, "NameBouds").AddComponent<MenuElement>();
		Part(gui, "Finger/Press", typeof(tk2dSprite));
		Part(gui, "Finger").AddComponent<TutorialFinger>();
		GameGui game = gui.AddComponent<GameGui>();
		game.Refuel = Part(gui, "Refuel", typeof(Refuel)).GetComponent<Refuel>();
		gui.SetActive(true);
		MainMenuManager.Instance.Menus["GameGui"] = menu;
	}

	/// <summary>
	/// Finger 1 in the given phase at a screen point, for one frame.
	/// </summary>
	protected static void Touch(TouchPhase phase, float x, float y)
	{
		Input.SimulatedTouches.Clear();
		Touch touch = new Touch();
		touch.fingerId = 1;
		touch.position = new Vector2(x, y);
		touch.phase = phase;
		Input.SimulatedTouches.Add(touch);
		Engine.Frame();
	}

	protected static void Release()
	{
		Input.SimulatedTouches.Clear();
		Engine.Frame();
	}

	#endregion
}
