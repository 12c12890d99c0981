using System;
using System.Collections.Generic;
using System.Reflection;
using Sfs2X.Entities.Data;
using ServerStandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// The menu and social jobs as the program joins them, from the scene or the menu event that
/// starts them through the SmartFox client to the server stand-in and back: start-up and auto
/// login, the version error menu, the timeout dialog after a lost connection, the nick check, the
/// password reset, the server clock, the lobby poke and the ads.
/// </summary>
public class JobsTests : GameScene
{
	private readonly DialogWindow dialog;

	public JobsTests()
	{
		KeepGameHandlers();
		dialog = MakeMenuScene();
		SFSAPIExtensionResponses.onRequestResponse += Record;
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
		Assert.Equal(SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR, Await(RequestType.REQUEST_LOGIN).Code);
		Assert.Equal("device-account", SFSAPIData.UUID);
		// The menu scene is entered (its Lobby and FacebookMenu come from prefabs).
		Assert.Equal("MenuScene", scenes.CurrentSceneName);
	}

	[Fact]
	public void ServerHoldingANewerClientVersionOpensTheVersionErrorMenu()
	{
		GameServer.ClientVersion = "1.0.1";
		Scene loginScene = new GameObject("LoginScene").AddComponent<Scene>();
		Engine.Frame();

		SFSAPIExtensionRequests.Login("en");
		Await(RequestType.REQUEST_LOGIN);

		Assert.Equal("VersionErrorMenu", loginScene.InitMenu);
		Assert.Equal("LoginScene", SceneManager.Instance.CurrentSceneName);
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
		Assert.Equal(SFSAPIExtensionResponses.ExtensionResponseErrorCode.LOGIN_BAD_PASSWORD, Await(RequestType.REQUEST_LOGIN).Code);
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

		Assert.Equal(SFSAPIExtensionResponses.ExtensionResponseErrorCode.LOGIN_PASSWORD_RESET_SENT, Await(RequestType.REQUEST_LOGIN).Code);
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
		Assert.Equal(SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR, Await(RequestType.REQUEST_POKE).Code);
		Assert.False(player.CanBePoked);
		Assert.False(dialog.IsShown);

		poke.Invoke(lobby, new object[] { element });
		Assert.True(dialog.IsShown);
		Assert.StartsWith(LanguageManager.Instance.Text[150].Replace("[X]", "23").Replace("[Y]", "59").Replace("[Z]s.", ""), dialog.Text.text);
		Frames(5);
		Assert.Empty(Replies);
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
		Assert.Empty(Replies);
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

	[Fact]
	public void SharedObjectsAreMadeFromTheirPrefabsAndTheDialogsServeTheMenusUnderTheManagers()
	{
		// The scene's own dialog and loading screen give way to the shared ones.
		UnityEngine.Object.DestroyImmediate(dialog.gameObject);
		UnityEngine.Object.DestroyImmediate(GameObject.Find("Loading"));
		new GameObject("AssetQualityManager").AddComponent<AssetQualityManager>();
		Camera backgroundCamera = new GameObject("BackgroundCamera").AddComponent<Camera>();
		MakeMenuBackground(Prefab("Prefabs/Menus/LoginMenuBackground"));
		foreach (string path in new[] { "Loading", "Menus/OptionsMenu", "Menus/Shop", "Menu/MenuChangePlane", "Menus/Credits" })
		{
			Prefab("Prefabs/" + path);
		}
		string[] dialogs = { "DialogWindow", "DialogSurrendered", "TimeoutDialog" };
		foreach (string name in dialogs)
		{
			GameObject window = Prefab("Prefabs/Menus/" + name);
			window.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
			window.AddComponent<TouchMenuManager>();
			MakeDialog(window);
		}
		Engine.Assets["Prefabs/PlayHeavenAndroidFree"] = Engine.CreatePrefab("PlayHeavenAndroidFree");
		Engine.Assets["Sounds/AmbientDay"] = new AudioClip("AmbientDay", 0f);

		GameObject managers = GameObject.Find("TequilaManagers");
		managers.AddComponent<SharedGameObjects>();
		Engine.Frame();

		foreach (string name in new[] { "Loading", "OptionsMenu", "Shop", "MenuChangePlane", "Credits", "PlayHavenManager" })
		{
			Assert.NotNull(GameObject.Find(name));
		}
		Assert.Same(backgroundCamera.transform, GameObject.Find("LoginMenuBackground").transform.parent);
		Assert.Equal(dialogs, Array.ConvertAll(MainMenuManager.Instance.dialogs, d => d.name));
		Assert.All(MainMenuManager.Instance.dialogs, d => Assert.Same(managers.transform, d.transform.parent));
		MainMenuManager.Instance.ShowDialog("Shared", null, DialogWindow.DIALOG_OK);
		Assert.Equal("DialogWindow", MainMenuManager.Instance.TopMenuName);
		Assert.Equal("Shared", MainMenuManager.Instance.dialogs[0].Text.text);
		Assert.Contains(SoundManager.Instance.gameObject.GetComponents<AudioSource>(), source => source.clip.name == "AmbientDay" && source.isPlaying);
		Assert.Equal("", string.Join("\n", Engine.Log.FindAll(l => l.StartsWith("Exception"))));
	}

	#region Helpers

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

	#endregion
}
