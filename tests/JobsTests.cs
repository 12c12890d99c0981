using System;
using System.Collections.Generic;
using System.Reflection;
using Sfs2X;
using Sfs2X.Entities.Data;
using ServerStandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// The menu and social jobs as the program joins them, from the scene or the menu event that
/// starts them through the SmartFox client to the server stand-in and back: start-up and auto
/// login, the timeout dialog after a lost connection, the nick check, the password reset, the
/// server clock, the lobby poke and the ads.
/// </summary>
public class JobsTests : IDisposable
{
	private static readonly FieldInfo PlayerData = typeof(CurrentPlayer).GetField("data", BindingFlags.NonPublic | BindingFlags.Static);

	private readonly List<KeyValuePair<RequestType, SFSObject>> replies = new List<KeyValuePair<RequestType, SFSObject>>();
	private readonly List<SFSAPIExtensionResponses.ExtensionResponseErrorCode> codes = new List<SFSAPIExtensionResponses.ExtensionResponseErrorCode>();

	// The static state as it was before the test, put back afterwards.
	private readonly SFSAPIExtensionResponses.RequestResponseDelegate savedResponses;
	private readonly SFSAPIConnectionResponses.ConnectStartDelegate savedConnectStart = SFSAPIConnectionResponses.ConnectStart;
	private readonly SFSAPIConnectionResponses.ConnectionLostDelegate savedConnectionLost = SFSAPIConnectionResponses.ConnectionLost;
	private readonly SFSAPIData.FriendListDelegate savedFriendListChanged = SFSAPIData.delegateFriendListChanged;
	private readonly bool savedOffline = OfflineMode.IsOffline;
	private readonly object savedPlayerData = PlayerData.GetValue(null);
	private readonly string savedServerList = SFSAPIServerConfig.URL_LIST_OF_SERVERS;

	private readonly DialogWindow dialog;

	public JobsTests()
	{
		Engine.Reset();
		GameServer.Reset();
		SmartFox.ServerAddress = "127.0.0.1";
		// The handlers LoginManager and OfflineMode attach once for the whole run.
		SFSAPIExtensionResponses.RequestResponseDelegate offline = (SFSAPIExtensionResponses.RequestResponseDelegate)Delegate.CreateDelegate(
			typeof(SFSAPIExtensionResponses.RequestResponseDelegate), typeof(OfflineMode).GetMethod("OnRequestResponse", BindingFlags.NonPublic | BindingFlags.Static));
		SFSAPIExtensionResponses.onRequestResponse -= offline;
		SFSAPIExtensionResponses.onRequestResponse += offline;
		SFSAPIExtensionResponses.onRequestResponse -= LoginManager.Instance.OnRequestResponse;
		SFSAPIExtensionResponses.onRequestResponse += LoginManager.Instance.OnRequestResponse;
		savedResponses = SFSAPIExtensionResponses.onRequestResponse;
		SFSAPIServerConfig.URL_LIST_OF_SERVERS = "file:///nonexistent/servers.properties";

		// As the scenes hold them: the client, the queue, the menus, scenes, overlays and timers.
		GameObject server = new GameObject("SFSAPI");
		server.AddComponent<SFSAPICoreInternal>();
		server.AddComponent<SFSAPIRequestQueue>();
		GameObject managers = new GameObject("TequilaManagers");
		Camera camera = managers.AddComponent<Camera>();
		camera.orthographic = true;
		managers.AddComponent<MainMenuManager>();
		managers.AddComponent<TankMenuTransition>();
		new GameObject("SceneManager").AddComponent<SceneManager>();
		new GameObject("Loading").AddComponent<TankLoading>();
		new GameObject("Scheduler").AddComponent<Scheduler>();
		new GameObject("ServerTimer").AddComponent<ServerTimer>();
		dialog = MakeDialog();
		MainMenuManager.Instance.dialogs = new DialogWindow[] { dialog };

		SFSAPIExtensionResponses.onRequestResponse += Record;
	}

	public void Dispose()
	{
		SFSAPIExtensionResponses.onRequestResponse = savedResponses;
		SFSAPIConnectionResponses.ConnectStart = savedConnectStart;
		SFSAPIConnectionResponses.ConnectionLost = savedConnectionLost;
		SFSAPIData.delegateFriendListChanged = savedFriendListChanged;
		typeof(OfflineMode).GetProperty("IsOffline").SetValue(null, savedOffline);
		typeof(OfflineMode).GetProperty("OnlyGame").SetValue(null, false);
		PlayerData.SetValue(null, savedPlayerData);
		SFSAPIServerConfig.URL_LIST_OF_SERVERS = savedServerList;
		SFSAPIRequestQueue.Instance.ClearDataToSynchronize();
		TutorialMode.DeactivateTutorial();
		Lobby.NotifyLogout();
		Engine.Reset();
		GameServer.Reset();
		SmartFox.ServerAddress = null;
	}

	[Fact]
	public void StartFromTheLoginSceneLogsInAutomaticallyAndOpensTheMenuScene()
	{
		// The device's saved account from an earlier run.
		SFSAPICoreInternal.Instance.GetDataInternal().UUID = "device-account";

		SceneManager scenes = SceneManager.Instance;
		scenes.InitialScene = "LoginScene";
		MakeMenuBackground();
		new GameObject("AssetQualityManager").AddComponent<AssetQualityManager>();
		new GameObject("LoginScene").AddComponent<LoginScene>();
		new GameObject("MenuScene").AddComponent<MenuScene>();
		new GameObject("OfflineMode").AddComponent<OfflineMode>();
		new GameObject("AutoLogin").AddComponent<AutoLogin>();
		Engine.Frame();

		Assert.False(OfflineMode.IsOffline);
		Assert.Equal(LoginManager.LoginType.LOGIN_AUTO, LoginManager.Instance.loginType);
		Assert.Equal(SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR, Await(RequestType.REQUEST_LOGIN).Value);
		Assert.Equal("device-account", SFSAPIData.UUID);
		// The menu scene is entered (its Lobby and FacebookMenu come from prefabs).
		Assert.Equal("MenuScene", scenes.CurrentSceneName);
	}

	[Fact]
	public void TimeoutWhileTheConnectionIsLostShowsItsDialogWhenTheConnectionStartsAgain()
	{
		new GameObject("ConnectionLostInformation").AddComponent<ConnectionLostInformation>();
		Scene loginScene = new GameObject("LoginScene").AddComponent<Scene>();
		loginScene.InitMenu = "WelcomeMenu";
		MakeMenu("WelcomeMenu");
		MakeMenu("LoginMenu");
		Engine.Frame();
		SceneManager.Instance.LoadScene("LoginScene");
		MainMenuManager.Instance.SetActiveMenu("LoginMenu");

		SFSAPIConnectionResponses.ConnectionLost("lost");
		SFSAPIExtensionResponses.onRequestResponse(RequestType.REQUEST_LOGIN, SFSAPIExtensionResponses.ExtensionResponseErrorCode.TIMEOUT, new SFSObject());
		Assert.False(dialog.IsShown);

		SFSAPIConnectionResponses.ConnectStart(true);
		Assert.True(dialog.IsShown);
		Assert.Equal(LanguageManager.Instance.Text[292], dialog.Text.text);

		// No saved account: OK goes back to the login scene's first menu.
		Press(dialog, DialogWindow.DIALOG_OK);
		Assert.Equal("WelcomeMenu", MainMenuManager.Instance.TopMenuName);
	}

	[Fact]
	public void NickCheckOpensThePasswordMenuAndAWrongPasswordIsRefused()
	{
		string[] account = RegisterAndLogout();
		LoadLoginScene();

		LoginManager.Instance.loginType = LoginManager.LoginType.LOGIN_BY_NICK;
		LoginManager.Instance.Nick = account[1];
		LoginManager.Instance.CheckIfUserExistsByNick(account[1]);
		Await(RequestType.REQUEST_CHECK_USER_EXIST);
		Frames(60);
		Assert.Equal("EnterPasswordMenu", MainMenuManager.Instance.TopMenuName);
		Assert.False(dialog.IsShown);

		LoginManager.Instance.LoginByNick(account[1], account[2] + "x", false, null);
		Assert.Equal(SFSAPIExtensionResponses.ExtensionResponseErrorCode.LOGIN_BAD_PASSWORD, Await(RequestType.REQUEST_LOGIN).Value);
		Assert.True(dialog.IsShown);
		Assert.Equal(LanguageManager.Instance.Text[297], dialog.Text.text);
	}

	[Fact]
	public void PasswordResetIsSentByTheServerAndLeadsBackToThePasswordMenu()
	{
		string[] account = RegisterAndLogout();
		LoadLoginScene();
		LoginManager.Instance.loginType = LoginManager.LoginType.LOGIN_BY_NICK;
		LoginManager.Instance.Nick = account[1];
		LoginManager.Instance.IsEmailForCurrentNick = true;

		// EnterPasswordEvent's reset for a nick that has an e-mail.
		LoginManager.Instance.LoginByNick(account[1], string.Empty, false, string.Empty);

		Assert.Equal(SFSAPIExtensionResponses.ExtensionResponseErrorCode.LOGIN_PASSWORD_RESET_SENT, Await(RequestType.REQUEST_LOGIN).Value);
		Assert.Equal(LanguageManager.Instance.Text[16], dialog.Text.text);
		Press(dialog, DialogWindow.DIALOG_OK);
		Assert.Equal("EnterPasswordMenu", MainMenuManager.Instance.TopMenuName);
	}

	[Fact]
	public void OnlineClockTakesTheServersTime()
	{
		Register();
		ServerTimer timer = ServerTimer.Instance;
		// The clock runs two hours off until the server is asked.
		timer.SetCurrentServerTime(DateTime.Now.AddHours(2));
		bool finished = false;

		timer.SynchronizeTimeWithServer(() => finished = true);
		Await(RequestType.REQUEST_GET_SERVER_TIME);

		Assert.True(finished);
		DateTime server = new DateTime(1970, 1, 1).AddMilliseconds((long)typeof(GameServer).GetMethod("Now", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null));
		Assert.InRange((timer.Now - server).TotalSeconds, -5, 5);
	}

	[Fact]
	public void LobbyPokeIsSentOnceAndThenTellsTheTimeLeft()
	{
		string[] other = RegisterAndLogout();
		Register();
		SFSAPIExtensionRequests.InviteByNick(other[1]);
		Await(RequestType.REQUEST_INVITE_FRIEND);
		TankPlayer player = new TankPlayer(SFSAPIData.FriendList[other[0]]);
		player.Game.Turn = GameTurn.MyTurn;

		// As the lobby holds them: the element of that friend with its play text.
		Lobby lobby = new GameObject("Lobby").AddComponent<Lobby>();
		LobbyElement element = new GameObject("LobbyElement0").AddComponent<LobbyElement>();
		element.PlayText = new GameObject("PlayText").AddComponent<tk2dTextMesh>();
		typeof(LobbyElement).GetField("data", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(element, player);
		MethodInfo poke = typeof(Lobby).GetMethod("OnPokeClicked", BindingFlags.NonPublic | BindingFlags.Instance);

		poke.Invoke(lobby, new object[] { element });
		KeyValuePair<RequestType, SFSAPIExtensionResponses.ExtensionResponseErrorCode> reply = Await(RequestType.REQUEST_POKE);
		Assert.Equal(SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR, reply.Value);
		Assert.False(player.CanBePoked);
		Assert.False(dialog.IsShown);

		poke.Invoke(lobby, new object[] { element });
		Assert.True(dialog.IsShown);
		Assert.StartsWith(LanguageManager.Instance.Text[150].Replace("[X]", "23").Replace("[Y]", "59").Replace("[Z]s.", ""), dialog.Text.text);
		Frames(5);
		Assert.Empty(replies);
	}

	[Fact]
	public void RandomInvitationIsRefusedAtTheFriendLimit()
	{
		Register();
		Lobby lobby = new GameObject("Lobby").AddComponent<Lobby>();
		Balance.CurrentBalance.MaxFriendsToUseRandom = SFSAPIData.FriendList.Count;
		try
		{
			typeof(Lobby).GetMethod("OnRandom", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(lobby, null);
		}
		finally
		{
			Balance.CurrentBalance.LoadDefaultBalance();
		}

		Assert.Equal(LanguageManager.Instance.Text[164], dialog.Text.text);
		Frames(5);
		Assert.Empty(replies);
	}

	[Fact]
	public void FromTheSecondRunTheGameStartAdReachesTheAdsPlugin()
	{
		List<int> hidden = new List<int>();
		AdsManager.Instance.OnAdHide += network => hidden.Add(network);
		new GameObject("OfflineMode").AddComponent<OfflineMode>();
		Assert.True(AdsCounter.IsApplicationRunFirstTime);
		new GameObject("OfflineMode").AddComponent<OfflineMode>();
		Assert.False(AdsCounter.IsApplicationRunFirstTime);

		AdsManager.Instance.ShowAd(AdsManager.PlacementStart);

		Assert.DoesNotContain("Ads plugin not initialized!", string.Join("|", Engine.Log));
		Assert.Equal(new[] { AdsManager.Chartboost }, hidden);
	}

	#region Helpers

	private void Record(RequestType type, SFSAPIExtensionResponses.ExtensionResponseErrorCode code, SFSObject parameters)
	{
		replies.Add(new KeyValuePair<RequestType, SFSObject>(type, parameters));
		codes.Add(code);
	}

	/// <summary>
	/// Runs frames until the first reply of this type; gives its error code.
	/// </summary>
	private KeyValuePair<RequestType, SFSAPIExtensionResponses.ExtensionResponseErrorCode> Await(RequestType type)
	{
		for (int frame = 0; frame < 300; frame++)
		{
			int index = replies.FindIndex(r => r.Key == type);
			if (index >= 0)
			{
				SFSAPIExtensionResponses.ExtensionResponseErrorCode code = codes[index];
				lastReply = replies[index].Value;
				replies.Clear();
				codes.Clear();
				return new KeyValuePair<RequestType, SFSAPIExtensionResponses.ExtensionResponseErrorCode>(type, code);
			}
			Engine.Frame();
		}
		throw new Xunit.Sdk.XunitException("No reply to " + type + "; log: " + string.Join(" | ", Engine.Log));
	}

	private SFSObject lastReply;

	private static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
		{
			Engine.Frame();
		}
	}

	/// <summary>
	/// A new account: { uuid, nick, password }.
	/// </summary>
	private string[] Register()
	{
		SFSAPIExtensionRequests.Login("en");
		Await(RequestType.REQUEST_LOGIN);
		return new[] { SFSAPIData.UUID, SFSAPIData.Nick(), SFSApiResponseParser.GetPassword(lastReply) };
	}

	private string[] RegisterAndLogout()
	{
		string[] account = Register();
		SFSAPIExtensionRequests.Logout();
		Await(RequestType.REQUEST_LOGOUT);
		return account;
	}

	/// <summary>
	/// The login scene on its login menu, with the password menu beside it.
	/// </summary>
	private static void LoadLoginScene()
	{
		new GameObject("LoginScene").AddComponent<Scene>().InitMenu = "LoginMenu";
		MakeMenu("LoginMenu");
		MakeMenu("EnterPasswordMenu");
		Engine.Frame();
		SceneManager.Instance.LoadScene("LoginScene");
	}

	/// <summary>
	/// Presses the button once the dialog has grown in, and lets it close.
	/// </summary>
	private static void Press(DialogWindow window, int button)
	{
		Frames(60);
		MenuEvent click = new MenuEvent(MenuEventType.Special);
		click.SpecialValue = 2;
		window.OnMenuEvent(window.Buttons[button], click);
		Frames(45);
	}

	private static GameObject MakeMenu(string name)
	{
		GameObject menu = MakeChild(null, name);
		menu.AddComponent<TouchMenuManager>();
		return menu;
	}

	private static GameObject MakeChild(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.AddComponent<MeshRenderer>();
		if (parent != null)
		{
			child.transform.parent = parent.transform;
		}
		return child;
	}

	private static DialogWindow MakeDialog()
	{
		GameObject window = MakeMenu("DialogWindow");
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

	private static void MakeMenuBackground()
	{
		GameObject holder = new GameObject("MenuBackground");
		holder.SetActive(false);
		MenuBackground background = holder.AddComponent<MenuBackground>();
		background.Gradient = MakeChild(holder, "Gradient");
		background.Gradient.AddComponent<GradientPlane>();
		background.Tanks = MakeChild(holder, "Tanks");
		background.Clouds = MakeChild(holder, "Clouds");
		background.Title = MakeChild(holder, "Title");
		background.RenderedBackground = MakeChild(holder, "RenderedBackground");
		background.RenderedBackground.renderer.sharedMaterial = new Material((Shader)null);
		holder.SetActive(true);
	}

	#endregion
}
