using System;
using System.Collections.Generic;
using System.Reflection;
using Sfs2X;
using Sfs2X.Entities.Data;
using ServerStandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// The menu and social jobs not yet covered, as the program joins them: the lobby's e-mail
/// invitation, the weapons' local notifications, the summary's shares, the options, the menu
/// sliders, the final screen's ads and the developer components.
/// </summary>
public class Jobs3Tests : IDisposable
{
	private static readonly FieldInfo PlayerData = typeof(CurrentPlayer).GetField("data", BindingFlags.NonPublic | BindingFlags.Static);
	private static readonly MethodInfo OfflineResponse = typeof(OfflineMode).GetMethod("OnRequestResponse", BindingFlags.NonPublic | BindingFlags.Static);

	private readonly List<KeyValuePair<RequestType, SFSAPIExtensionResponses.ExtensionResponseErrorCode>> replies = new List<KeyValuePair<RequestType, SFSAPIExtensionResponses.ExtensionResponseErrorCode>>();
	private SFSObject lastReply;

	// The static state as it was before the test, put back afterwards.
	private readonly SFSAPIExtensionResponses.RequestResponseDelegate savedResponses;
	private readonly SFSAPIConnectionResponses.ConnectStartDelegate savedConnectStart = SFSAPIConnectionResponses.ConnectStart;
	private readonly SFSAPIConnectionResponses.ConnectionLostDelegate savedConnectionLost = SFSAPIConnectionResponses.ConnectionLost;
	private readonly SFSAPIConnectionResponses.ConnectResponseDelegate savedConnectResponse = SFSAPIConnectionResponses.ConnectResponse;
	private readonly SFSAPISocialRequestsAndResponses.TwitterResultDelegate savedTwitterLogin = SFSAPISocialRequestsAndResponses.onTwitterLoginDelegate;
	private readonly SFSAPISocialRequestsAndResponses.TwitterResultDelegate savedTwitterPost = SFSAPISocialRequestsAndResponses.onTwitterPostDelegate;
	private readonly SFSAPIData.FriendListDelegate savedFriendListChanged = SFSAPIData.delegateFriendListChanged;
	private readonly bool savedOffline = OfflineMode.IsOffline;
	private readonly object savedPlayerData = PlayerData.GetValue(null);
	private readonly string savedServerList = SFSAPIServerConfig.URL_LIST_OF_SERVERS;

	private readonly DialogWindow dialog;

	public Jobs3Tests()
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
		SFSAPIExtensionResponses.RequestResponseDelegate options = (SFSAPIExtensionResponses.RequestResponseDelegate)Delegate.CreateDelegate(
			typeof(SFSAPIExtensionResponses.RequestResponseDelegate), OptionsSynchronizer.Instance, "OnRequestResponse");
		SFSAPIExtensionResponses.onRequestResponse -= options;
		SFSAPIExtensionResponses.onRequestResponse += options;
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
		new GameObject("ScreenColorize").AddComponent<ScreenColorize>();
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
		SFSAPIConnectionResponses.ConnectResponse = savedConnectResponse;
		SFSAPISocialRequestsAndResponses.onTwitterLoginDelegate = savedTwitterLogin;
		SFSAPISocialRequestsAndResponses.onTwitterPostDelegate = savedTwitterPost;
		SFSAPIData.delegateFriendListChanged = savedFriendListChanged;
		SetOffline(savedOffline);
		PlayerData.SetValue(null, savedPlayerData);
		SFSAPIServerConfig.URL_LIST_OF_SERVERS = savedServerList;
		SFSAPIRequestQueue.Instance.ClearDataToSynchronize();
		TutorialMode.DeactivateTutorial();
		Lobby.NotifyLogout();
		Input.SimulatedKeysUp.Clear();
		Engine.Reset();
		GameServer.Reset();
		SmartFox.ServerAddress = null;
	}

	[Fact]
	public void EmailTypedInTheLobbyInvitesTheAccountOfThatAddress()
	{
		SFSAPIExtensionRequests.LoginByEmail("friend@mail.example", "secret1", true, "en", null);
		Await(RequestType.REQUEST_LOGIN);
		string friend = SFSAPIData.UUID;
		SFSAPIExtensionRequests.Logout();
		Await(RequestType.REQUEST_LOGOUT);
		Register();
		Lobby lobby = MakeLobby();
		Engine.Frame();
		ManagedInputField field = (ManagedInputField)lobby.Elements["AdvanceEmailInvite"];

		// The field opens on the keyboard; the player types the address and presses Done.
		lobby.OnMenuEvent(field.Button, Click());
		TouchScreenKeyboard.Last.text = "friend@mail.example";
		TouchScreenKeyboard.Last.done = true;

		Assert.Equal(SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR, Await(RequestType.REQUEST_INVITE_FRIEND));
		Assert.Equal(0, lastReply.GetByte("s"));
		Assert.True(SFSAPIData.FriendList.ContainsKey(friend));
		Assert.Equal(string.Empty, ((InputField)lobby.Elements["EmailInput"]).Text);
		Assert.False(field.IsVisible());
	}

	[Fact]
	public void WeaponsNotReadyAreAnnouncedByLocalNotificationsUnlessPushIsOff()
	{
		SetOffline(true);
		string sniper = "Local notification recorded, not shown: WeaponPush" + (int)MoveType.SniperShot + " in ";

		// Offline the sniper starts half charged: ready in 30 s.
		CurrentPlayer.Initialize(null);
		string line = Engine.Log.Find(l => l.StartsWith(sniper));
		Assert.InRange(int.Parse(line.Substring(sniper.Length).Split(' ')[0]), 28, 30);

		// Charged, it is not announced again; with push off nothing is.
		Engine.Log.Clear();
		CurrentPlayer.WeaponsTimer.ChargeWeapon(MoveType.SniperShot);
		Assert.DoesNotContain(Engine.Log, l => l.StartsWith(sniper));
		Assert.Contains(Engine.Log, l => l.Contains("WeaponPush" + (int)MoveType.MegaShot));
		Engine.Log.Clear();
		GameSettings.PushEnabled = false;
		CurrentPlayer.WeaponsTimer.SetNotifications();
		Assert.DoesNotContain(Engine.Log, l => l.StartsWith("Local notification"));
	}

	[Fact]
	public void DeveloperComponentsAnswerTheirKeysAndTheTwitterLogin()
	{
		// SFSAPITestMain: the game counts as installed and the Twitter login is reported.
		new GameObject("Test").AddComponent<SFSAPITestMain>();
		// SoundTest: Space switches the music.
		new GameObject("SoundTest").AddComponent<SoundTest>();
		bool music = SoundManager.Instance.MusicEnabled;
		Input.SimulatedKeysUp.Add(KeyCode.Space);
		Engine.Frame();
		Input.SimulatedKeysUp.Clear();

		Assert.True(InstalledGames.IsGameInstalled("battlefriends_in_tanks"));
		Assert.Equal(!music, SoundManager.Instance.MusicEnabled);
		SFSAPISocialRequestsAndResponses.TwitterLogin();
		Frames(2);
		Assert.Contains(Engine.Log, l => l.StartsWith("Twitter login False"));
	}

	[Fact]
	public void SoundAndMusicButtonsSwitchTheSoundManagerAndShowTheirState()
	{
		OptionsMenuEvent options = MakeOptions();
		ButtonUp(options, "SoundEffects");
		ButtonUp(options, "AmbientSound");

		Assert.False(SoundManager.Instance.SoundEnabled);
		Assert.False(GameSettings.SoundFXEnabled);
		Assert.False(SoundManager.Instance.MusicEnabled);
		Assert.False(GameSettings.AmbientSoundEnabled);
		Assert.Equal(LanguageManager.Instance.Text[75], State(options, "SoundEffects"));

		ButtonUp(options, "SoundEffects");
		Assert.True(SoundManager.Instance.SoundEnabled);
		Assert.Equal(LanguageManager.Instance.Text[74], State(options, "SoundEffects"));
	}

	[Fact]
	public void NewNickTypedInTheOptionsIsTakenByTheServer()
	{
		Register();
		OptionsMenuEvent options = MakeOptions();
		Engine.Frame();
		ManagedInputField field = (ManagedInputField)options.Elements["AdvanceNickChange"];

		options.OnMenuEvent(field.Button, Click());
		TouchScreenKeyboard.Last.text = "Fresh Nick";
		TouchScreenKeyboard.Last.done = true;

		Assert.Equal(SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR, Await(RequestType.REQUEST_SYNCHRONIZE_OPTIONS));
		Assert.Equal(0, lastReply.GetSFSObject(SFSAPIExtensionInternal.SYNCHRONIZE_OPTIONS_DATA).GetByte(SFSAPIExtensionInternal.NICK));
		Assert.Equal("FreshNick", SFSAPIData.Nick());
	}

	[Fact]
	public void ChangePlayerLogsOutAndOpensTheLoginMenu()
	{
		Register();
		new GameObject("TransformManager").AddComponent<TransformManager>();
		Scene loginScene = new GameObject("LoginScene").AddComponent<Scene>();
		loginScene.InitMenu = "WelcomeMenu";
		MakeMenu("LoginMenu");
		MakeMenu("WelcomeMenu");
		OptionsMenuEvent options = MakeOptions();
		Engine.Frame();

		ButtonUp(options, "ChangePlayer");
		Assert.Equal(LanguageManager.Instance.Text[116], dialog.Text.text);
		Frames(60);
		dialog.OnMenuEvent(dialog.Buttons[DialogWindow.DIALOG_BUTTON_1], Click());

		Assert.Equal(SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR, Await(RequestType.REQUEST_LOGOUT));
		Assert.Equal("LoginScene", SceneManager.Instance.CurrentSceneName);
		Assert.Equal("LoginMenu", MainMenuManager.Instance.TopMenuName);
		Assert.Equal("WelcomeMenu", loginScene.InitMenu);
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

	private static void SetOffline(bool offline)
	{
		typeof(OfflineMode).GetProperty("IsOffline").SetValue(null, offline);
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

	/// <summary>
	/// The lobby menu with its two turn bookmarks and the e-mail and nick invitation fields.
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
			InputField input = MakeChild(field.gameObject, name + "Input").AddComponent<InputField>();
			input.gameObject.AddComponent<tk2dTextMesh>();
			field.Inputs = new[] { new ManagedInputField.InputFieldInfo { Field = input, ReplaceText = MakeChild(field.gameObject, "ReplaceText").AddComponent<tk2dTextMesh>() } };
		}
		menu.GetComponent<TouchMenuManager>().RetrieveElements();
		return lobby;
	}

	/// <summary>
	/// The options menu: its window, the switch buttons (text, state, icon) and the three account
	/// fields, each with its button and inputs.
	/// </summary>
	private static OptionsMenuEvent MakeOptions()
	{
		GameObject menu = MakeMenu("OptionsMenu");
		MakeChild(menu, "Background");
		// The icons' sprite collection, on and off.
		tk2dSpriteCollectionData icons = new GameObject("Icons").AddComponent<tk2dSpriteCollectionData>();
		icons.spriteDefinitions = Array.ConvertAll(new[] { "ico_sound", "ico_sound_off", "ico_ambient", "ico_ambient_off" }, n => new tk2dSpriteDefinition { name = n });
		foreach (string name in new[] { "SoundEffects", "AmbientSound", "Notifications", "CanBeRandom", "ChangePlayer" })
		{
			GameObject button = MakeChild(menu, name);
			button.AddComponent<tk2dSprite>();
			button.AddComponent<ProcedurallyAnimatedButton>();
			MakeChild(button, "Text").AddComponent<tk2dTextMesh>();
			MakeChild(button, "State").AddComponent<tk2dTextMesh>();
			MakeChild(button, "Icon").AddComponent<tk2dSprite>().collection = icons;
		}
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
		OptionsMenuEvent options = menu.AddComponent<OptionsMenuEvent>();
		options.Window = MakeChild(menu, "Window").AddComponent<ScrollableWindow>();
		menu.GetComponent<TouchMenuManager>().RetrieveElements();
		return options;
	}

	private static void ButtonUp(MenuEventCallback menu, string button)
	{
		MenuEvent up = new MenuEvent(MenuEventType.Special);
		up.SpecialValue = (int)SpecialValue.ButtonUp;
		menu.OnMenuEvent(menu.Elements[button], up);
	}

	private static string State(MenuEventCallback menu, string button)
	{
		return menu.Elements[button].transform.FindChild("State").GetComponent<tk2dTextMesh>().text;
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
