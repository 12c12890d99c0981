using System;
using System.Collections.Generic;
using System.Reflection;
using Sfs2X;
using Sfs2X.Entities.Data;
using ServerStandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// More menu and social jobs as the program joins them, through the SmartFox client to the server
/// stand-in and the platform stand-ins: the tutorial registration, the failed Facebook login, the
/// lobby's friend deletion and invitations, the shop's gold tank and the developer components.
/// </summary>
public class Jobs2Tests : IDisposable
{
	private static readonly FieldInfo PlayerData = typeof(CurrentPlayer).GetField("data", BindingFlags.NonPublic | BindingFlags.Static);
	private static readonly MethodInfo OfflineResponse = typeof(OfflineMode).GetMethod("OnRequestResponse", BindingFlags.NonPublic | BindingFlags.Static);

	private readonly List<KeyValuePair<RequestType, SFSAPIExtensionResponses.ExtensionResponseErrorCode>> replies = new List<KeyValuePair<RequestType, SFSAPIExtensionResponses.ExtensionResponseErrorCode>>();
	private SFSObject lastReply;
	private string lastNick;

	// The static state as it was before the test, put back afterwards.
	private readonly SFSAPIExtensionResponses.RequestResponseDelegate savedResponses;
	private readonly SFSAPIConnectionResponses.ConnectStartDelegate savedConnectStart = SFSAPIConnectionResponses.ConnectStart;
	private readonly SFSAPIConnectionResponses.ConnectionLostDelegate savedConnectionLost = SFSAPIConnectionResponses.ConnectionLost;
	private readonly SFSAPIData.FriendListDelegate savedFriendListChanged = SFSAPIData.delegateFriendListChanged;
	private readonly bool savedOffline = OfflineMode.IsOffline;
	private readonly object savedPlayerData = PlayerData.GetValue(null);
	private readonly string savedServerList = SFSAPIServerConfig.URL_LIST_OF_SERVERS;
	private readonly LoginManager.LoginType savedLoginType = LoginManager.Instance.loginType;
	private static readonly FieldInfo TutorialAfterLogin = typeof(LoginManager).GetField("showTutorialAfterLogin", BindingFlags.NonPublic | BindingFlags.Instance);
	private readonly object savedTutorialAfterLogin = TutorialAfterLogin.GetValue(LoginManager.Instance);

	private readonly DialogWindow dialog;

	public Jobs2Tests()
	{
		Engine.Reset();
		GameServer.Reset();
		SmartFox.ServerAddress = "127.0.0.1";
		// The handlers LoginManager and OfflineMode attach once for the whole run.
		SFSAPIExtensionResponses.RequestResponseDelegate offline = (SFSAPIExtensionResponses.RequestResponseDelegate)Delegate.CreateDelegate(
			typeof(SFSAPIExtensionResponses.RequestResponseDelegate), OfflineResponse);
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
		managers.AddComponent<Camera>().orthographic = true;
		managers.AddComponent<MainMenuManager>();
		managers.AddComponent<TankMenuTransition>();
		new GameObject("SceneManager").AddComponent<SceneManager>();
		new GameObject("Loading").AddComponent<TankLoading>();
		new GameObject("Scheduler").AddComponent<Scheduler>();
		new GameObject("ServerTimer").AddComponent<ServerTimer>();
		dialog = MakeDialog();
		MainMenuManager.Instance.dialogs = new DialogWindow[] { dialog };

		SFSAPIExtensionResponses.onRequestResponse += (type, code, parameters) =>
		{
			replies.Add(new KeyValuePair<RequestType, SFSAPIExtensionResponses.ExtensionResponseErrorCode>(type, code));
			lastReply = parameters;
		};
	}

	public void Dispose()
	{
		SFSAPIExtensionResponses.onRequestResponse = savedResponses;
		SFSAPIConnectionResponses.ConnectStart = savedConnectStart;
		SFSAPIConnectionResponses.ConnectionLost = savedConnectionLost;
		SFSAPIData.delegateFriendListChanged = savedFriendListChanged;
		typeof(OfflineMode).GetProperty("IsOffline").SetValue(null, savedOffline);
		PlayerData.SetValue(null, savedPlayerData);
		SFSAPIServerConfig.URL_LIST_OF_SERVERS = savedServerList;
		LoginManager.Instance.loginType = savedLoginType;
		TutorialAfterLogin.SetValue(LoginManager.Instance, savedTutorialAfterLogin);
		SFSAPIRequestQueue.Instance.ClearDataToSynchronize();
		TutorialMode.DeactivateTutorial();
		Lobby.NotifyLogout();
		Lobby.wasFacebookFriendsSynchronized = false;
		Input.SimulatedKeysUp.Clear();
		Engine.Reset();
		GameServer.Reset();
		SmartFox.ServerAddress = null;
	}

	[Fact]
	public void TutorialButtonRegistersANewPlayerAndOpensTheTutorialWorld()
	{
		new GameObject("WorldScene").AddComponent<Scene>();
		GameObject welcome = MakeMenu("WelcomeMenu");
		WelcomeMenuEvent menu = welcome.AddComponent<WelcomeMenuEvent>();
		// The options screen of the menu scene shows the new password later.
		MakeChild(MakeMenu("Options"), "Background").transform.parent.gameObject.AddComponent<OptionsMenuEvent>();
		Engine.Frame();

		menu.OnMenuEvent(MakeChild(welcome, "ShowTutorialButton").AddComponent<ProcedurallyAnimatedButton>(), Click());
		Await(RequestType.REQUEST_LOGIN);
		Frames(30);

		Assert.Equal("WorldScene", SceneManager.Instance.CurrentSceneName);
		Assert.True(TutorialMode.IsTutorial);
		Assert.True(CurrentPlayer.IsInitialized);
		Assert.True(CurrentPlayer.VirtualGoods.IsTankBought(TankType.Tank1));
		// The new profile was stored on the server.
		Assert.NotNull(SFSAPIData.PlayerInfo);
		OptionsMenuEvent options = UnityEngine.Object.FindObjectOfType(typeof(OptionsMenuEvent)) as OptionsMenuEvent;
		Assert.False(string.IsNullOrEmpty((string)typeof(OptionsMenuEvent).GetField("playerPassword", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(options)));
	}

	[Fact]
	public void DeleteButtonRemovesTheFriendOnTheServerAndFromTheList()
	{
		string other = RegisterAndLogout();
		string otherNick = lastNick;
		Register();
		SFSAPIExtensionRequests.InviteByNick(otherNick);
		Await(RequestType.REQUEST_INVITE_FRIEND);
		Lobby lobby = MakeLobby();
		LobbyElement element = MakeChild(lobby.gameObject, "LobbyElement0").AddComponent<LobbyElement>();
		typeof(LobbyElement).GetField("data", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(element, new TankPlayer(SFSAPIData.FriendList[other]));

		lobby.OnMenuEvent(MakeChild(element.gameObject, "DeleteButton0").AddComponent<ProcedurallyAnimatedButton>(), Click());
		Assert.Equal(LanguageManager.Instance.Text[152], dialog.Text.text);
		Press(dialog, DialogWindow.DIALOG_BUTTON_1);

		Assert.Equal(SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR, Await(RequestType.REQUEST_DELETE_FRIEND));
		Assert.Equal(0, lastReply.GetByte("s"));
		Assert.False(SFSAPIData.FriendList.ContainsKey(other));
	}

	[Fact]
	public void SocialInvitationsFailWithoutALoginAndSmsTellsTheServer()
	{
		Register();
		Lobby lobby = MakeLobby();

		// Twitter: asked first; nobody is logged in, so the overlay goes and nothing is invited.
		lobby.OnMenuEvent(MakeChild(lobby.gameObject, "TwiterInvitationButton").AddComponent<ProcedurallyAnimatedButton>(), Click());
		Assert.StartsWith(LanguageManager.Instance.Text[154].Substring(0, 10), dialog.Text.text);
		Press(dialog, DialogWindow.DIALOG_BUTTON_1);
		Assert.False(Loading.Instance.IsEnabled);
		Assert.False(dialog.IsShown);
		Assert.DoesNotContain(replies, r => r.Key == RequestType.REQUEST_INVITE_FRIEND);

		// Facebook: the friends can't be loaded; the next press finds no one to invite.
		MenuElement facebook = MakeChild(lobby.gameObject, "FacebookInvitationButton").AddComponent<ProcedurallyAnimatedButton>();
		lobby.OnMenuEvent(facebook, Click());
		Frames(3);
		Assert.True(Lobby.wasFacebookFriendsSynchronized);
		Assert.False(Loading.Instance.IsEnabled);
		lobby.OnMenuEvent(facebook, Click());
		Assert.Equal(LanguageManager.Instance.Text[166], dialog.Text.text);

		// SMS: the device can't send it, the server still counts the invitation.
		lobby.OnMenuEvent(MakeChild(lobby.gameObject, "SmsInvitationButton").AddComponent<ProcedurallyAnimatedButton>(), Click());
		Assert.Equal(SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR, Await(RequestType.REQUEST_INVITE_FRIEND));
		Assert.Equal(0, lastReply.GetByte("s"));
		Assert.Contains("SmsSender: no SMS can be sent here", Engine.Log);
	}

	[Fact]
	public void TankBoughtWithGoldIsPaidMarkedAndSentToTheServer()
	{
		Register();
		CurrentPlayer.Initialize(null);
		Await(RequestType.REQUEST_SYNCHRONIZE_PLAYER_INFO);
		Frames(2);
		int price = Balance.CurrentEconomicBalance.Tank8ToUnlock;
		CurrentPlayer.Cash = price + 5;
		CurrentPlayer.Experience = Balance.CurrentEconomicBalance.ExperienceRank5;
		GameObject menu = MakeMenu("Shop");
		ShopMenu shop = menu.AddComponent<ShopMenu>();
		// The tank swipe shows Tank8.
		typeof(ShopMenu).GetField("currentTank", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(shop, TankType.Tank8);

		shop.OnMenuEvent(MakeChild(menu, "TankChooser").AddComponent<ProcedurallyAnimatedButton>(), Click());

		Assert.Equal(5, CurrentPlayer.Cash);
		Assert.Equal(SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR, Await(RequestType.REQUEST_SYNCHRONIZE_PLAYER_INFO));
		Assert.True(new TankVirtualGoods(SFSAPIData.PlayerInfo).IsTankBought(TankType.Tank8));
		Assert.Equal(5, SFSAPIData.PlayerInfo.GetInt("c"));
	}

	[Fact]
	public void FacebookLoginFailureReturnsToTheLoginMenu()
	{
		MakeMenu("LoginMenu");
		MakeMenu("EnterPasswordMenu");
		Engine.Frame();
		MainMenuManager.Instance.SetActiveMenu("EnterPasswordMenu");

		// As LoginViewMenuEvent's Facebook button does.
		LoginManager.Instance.loginType = LoginManager.LoginType.LOGIN_BY_FB;
		LoginManager.Instance.LoginByFacebook(false);

		Assert.Equal(SFSAPIExtensionResponses.ExtensionResponseErrorCode.FACEBOOK_LOGIN_FAILED, Await(RequestType.REQUEST_LOGIN));
		Frames(60);
		Assert.Equal("LoginMenu", MainMenuManager.Instance.TopMenuName);
			}

	[Fact]
	public void ClientServerTestMakesItsSamplePlayerOnSpace()
	{
		new GameObject("Test").AddComponent<ClientServerTest>();
		Input.SimulatedKeysUp.Add(KeyCode.Space);
		Engine.Frame();

		Player player = Player.GetPlayerForUUID("1500");
		Assert.Equal("MyGreatNick", player.Name);
		Assert.Equal(Player.CurrentVersion, player.Version);
	}

	#region Helpers

	private static MenuEvent Click()
	{
		MenuEvent click = new MenuEvent(MenuEventType.Special);
		click.SpecialValue = 2;
		return click;
	}

	/// <summary>
	/// Runs frames until the first reply of this type; gives its error code.
	/// </summary>
	private SFSAPIExtensionResponses.ExtensionResponseErrorCode Await(RequestType type)
	{
		for (int frame = 0; frame < 300; frame++)
		{
			int index = replies.FindIndex(r => r.Key == type);
			if (index >= 0)
			{
				SFSAPIExtensionResponses.ExtensionResponseErrorCode code = replies[index].Value;
				replies.Clear();
				return code;
			}
			Engine.Frame();
		}
		throw new Xunit.Sdk.XunitException("No reply to " + type + "; log: " + string.Join(" | ", Engine.Log));
	}

	private static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
		{
			Engine.Frame();
		}
	}

	/// <summary>
	/// A new account, logged in; gives its uuid.
	/// </summary>
	private string Register()
	{
		SFSAPIExtensionRequests.Login("en");
		Await(RequestType.REQUEST_LOGIN);
		return SFSAPIData.UUID;
	}

	private string RegisterAndLogout()
	{
		string uuid = Register();
		lastNick = SFSAPIData.Nick();
		SFSAPIExtensionRequests.Logout();
		Await(RequestType.REQUEST_LOGOUT);
		return uuid;
	}

	/// <summary>
	/// The lobby menu with its two turn bookmarks, no rows shown.
	/// </summary>
	private static Lobby MakeLobby()
	{
		GameObject menu = MakeMenu("Lobby");
		Lobby lobby = menu.AddComponent<Lobby>();
		lobby.YourTurnBookmark = MakeChild(menu, "YourTurn").AddComponent<LobbyBookmark>();
		lobby.TheirTurnBookmark = MakeChild(menu, "TheirTurn").AddComponent<LobbyBookmark>();
		foreach (string name in new[] { "Email", "Nick" })
		{
			ManagedInputField field = MakeChild(menu, "Advance" + name + "Invite").AddComponent<ManagedInputField>();
			field.Button = MakeChild(field.gameObject, name + "InviteButton").AddComponent<ProcedurallyAnimatedButton>();
			field.Inputs = new[] { new ManagedInputField.InputFieldInfo { Field = MakeChild(field.gameObject, name + "Input").AddComponent<InputField>() } };
		}
		menu.GetComponent<TouchMenuManager>().RetrieveElements();
		return lobby;
	}

	/// <summary>
	/// Presses the button once the dialog has grown in, and lets it close.
	/// </summary>
	private static void Press(DialogWindow window, int button)
	{
		Frames(60);
		window.OnMenuEvent(window.Buttons[button], Click());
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
		TankDialogWindow window2 = window.AddComponent<TankDialogWindow>();
		window2.Background = MakeChild(window, "Background");
		window2.Icon = MakeChild(window, "Icon");
		window2.Text = MakeChild(window, "Text").AddComponent<tk2dTextMesh>();
		window2.Buttons = buttons;
		return window2;
	}

	#endregion
}
