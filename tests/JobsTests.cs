/*
 * Covers login, connection, lobby and start-up flows, from the object that starts them to the
 * reply and the screen that follows. Most tests build only the scenes, menus and managers a flow
 * touches. They trigger it through a menu event, a manager call or a private method reached by
 * reflection, then wait with Await for the reply of one request type. After that they assert on
 * scene names, the top menu, the shared dialog's text and the stored player data. Accounts come
 * from Register or RegisterAndLogout, and two-player flows invite the other account by nick. The
 * helpers at the end build the login scene and a lobby with its row prefab and bookmarks, and read
 * the rows back as text.
 */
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
/// password reset, the server clock, the lobby poke, the lobby's turn bookmarks after a move, the
/// offer wall's tap points at login, the ads and the developer profile editor (through the GUI input).
/// </summary>
public class JobsTests : GameScene
{
	/// <summary>
	/// The menu scene's dialog; tests compare its text with LanguageManager entries and press its
	/// buttons.
	/// </summary>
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
		// The scene the manager starts from; the frame below runs the start-up components.
		scenes.InitialScene = "LoginScene";
		MakeMenuBackground();
		new GameObject("AssetQualityManager").AddComponent<AssetQualityManager>();
		new GameObject("LoginScene").AddComponent<LoginScene>();
		new GameObject("MenuScene").AddComponent<MenuScene>();
		new GameObject("OfflineMode").AddComponent<OfflineMode>();
		new GameObject("AutoLogin").AddComponent<AutoLogin>();
		// One frame lets the start-up components run: offline mode stays off, the login manager
		// picks auto login and the login request is sent.
		Engine.Frame();

		Assert.False(OfflineMode.IsOffline);
		Assert.Equal(LoginManager.LoginType.LOGIN_AUTO, LoginManager.Instance.loginType);
		Assert.Equal(SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR, Await(RequestType.REQUEST_LOGIN).Code);
		// The auto login keeps the device's saved UUID rather than making a new account.
		Assert.Equal("device-account", SFSAPIData.UUID);
		// The menu scene is entered (its Lobby and FacebookMenu come from prefabs).
		Assert.Equal("MenuScene", scenes.CurrentSceneName);
	}

	[Fact]
	public void ServerHoldingANewerClientVersionOpensTheVersionErrorMenu()
	{
		// With this version on the server, the login reply points the login scene at the version
		// error menu.
		GameServer.ClientVersion = "1.0.1";
		Scene loginScene = new GameObject("LoginScene").AddComponent<Scene>();
		Engine.Frame();

		SFSAPIExtensionRequests.Login("en");
		Await(RequestType.REQUEST_LOGIN);

		Assert.Equal("VersionErrorMenu", loginScene.InitMenu);
		// Only the scene's first menu changes; the current scene stays the login scene.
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

		// The connection is marked lost first, so the timeout delivered next is held back instead
		// of shown.
		SFSAPIConnectionResponses.ConnectionLost("lost");
		// The timeout is raised by calling the response delegate directly, as if the login request
		// had timed out.
		SFSAPIExtensionResponses.onRequestResponse(RequestType.REQUEST_LOGIN, SFSAPIExtensionResponses.ExtensionResponseErrorCode.TIMEOUT, new SFSObject());
		Assert.False(dialog.IsShown);

		// Starting the connection again releases the held timeout as the dialog with text 292.
		SFSAPIConnectionResponses.ConnectStart(true);
		Assert.True(dialog.IsShown);
		Assert.Equal(LanguageManager.Instance.Text[292], dialog.Text.text);

		// No saved account: OK goes back to the login scene's first menu.
		Press(dialog, DialogWindow.DIALOG_OK);
		// With no saved account, OK leads to the login scene's InitMenu instead of the LoginMenu
		// that was active.
		Assert.Equal("WelcomeMenu", MainMenuManager.Instance.TopMenuName);
	}

	[Fact]
	public void NickCheckOpensThePasswordMenuAndAWrongPasswordIsRefused()
	{
		string[] account = RegisterAndLogout();
		LoadLoginScene();

		LoginManager.Instance.loginType = LoginManager.LoginType.LOGIN_BY_NICK;
		LoginManager.Instance.Nick = account[1];
		// For an existing account, the nick check opens the password menu after the frames below,
		// without any dialog.
		LoginManager.Instance.CheckIfUserExistsByNick(account[1]);
		Await(RequestType.REQUEST_CHECK_USER_EXIST);
		Frames(60);
		Assert.Equal("EnterPasswordMenu", MainMenuManager.Instance.TopMenuName);
		Assert.False(dialog.IsShown);

		// Appending one character to the stored password makes it wrong; the refusal shows text
		// 297.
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
		// Marks the nick as having an e-mail; together with the empty password, this turns the
		// login into a reset request.
		LoginManager.Instance.IsEmailForCurrentNick = true;

		// EnterPasswordEvent's reset for a nick that has an e-mail.
		LoginManager.Instance.LoginByNick(account[1], string.Empty, false, string.Empty);

		// The server answers the empty-password login with the reset code, the dialog shows text
		// 16, and OK returns to the password menu.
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

		// The callback runs once the time request is answered, and finished records that it did.
		timer.SynchronizeTimeWithServer(() => finished = true);
		Await(RequestType.REQUEST_GET_SERVER_TIME);

		Assert.True(finished);
		// GameServer's private static Now is read as milliseconds since the Unix epoch and turned
		// into a DateTime to compare with the timer.
		DateTime server = new DateTime(1970, 1, 1).AddMilliseconds((long)typeof(GameServer).GetMethod("Now", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null));
		// Five seconds either way allows for the time between the reply and this read.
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
		// The game with that friend is put on the player's turn before the element is built.
		player.Game.Turn = GameTurn.MyTurn;

		// As the lobby holds them: the element of that friend with its play text.
		Lobby lobby = new GameObject("Lobby").AddComponent<Lobby>();
		LobbyElement element = new GameObject("LobbyElement0").AddComponent<LobbyElement>();
		element.PlayText = new GameObject("PlayText").AddComponent<tk2dTextMesh>();
		typeof(LobbyElement).GetField("data", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(element, player);
		// OnPokeClicked is private, so it is found and invoked through reflection with the element
		// as its argument.
		MethodInfo poke = typeof(Lobby).GetMethod("OnPokeClicked", BindingFlags.NonPublic | BindingFlags.Instance);

		poke.Invoke(lobby, new object[] { element });
		Assert.Equal(SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR, Await(RequestType.REQUEST_POKE).Code);
		// After a sent poke the friend can't be poked again, so the second call shows a dialog
		// instead of sending a request.
		Assert.False(player.CanBePoked);
		Assert.False(dialog.IsShown);

		poke.Invoke(lobby, new object[] { element });
		Assert.True(dialog.IsShown);
		// Text 150's [X] and [Y] are filled with 23 and 59 and everything from [Z] on is removed.
		// Only the start of the shown text is compared, so [Z]'s value is not checked.
		Assert.StartsWith(LanguageManager.Instance.Text[150].Replace("[X]", "23").Replace("[Y]", "59").Replace("[Z]s.", ""), dialog.Text.text);
		Frames(5);
		// No reply after five frames confirms that the second call sent nothing.
		Assert.Empty(Replies);
	}

	[Fact]
	public void RandomInvitationIsRefusedAtTheFriendLimit()
	{
		Register();
		Lobby lobby = new GameObject("Lobby").AddComponent<Lobby>();
		// Setting the limit to the current friend count puts the player exactly at the limit, so
		// OnRandom refuses.
		Balance.CurrentBalance.MaxFriendsToUseRandom = SFSAPIData.FriendList.Count;
		try
		{
			typeof(Lobby).GetMethod("OnRandom", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(lobby, null);
		}
		finally
		{
			// The finally block restores the default balance even if the invoked method throws, so
			// the lowered limit can't reach later tests.
			Balance.CurrentBalance.LoadDefaultBalance();
		}

		// The refusal shows text 164, and the check after the frames shows that no request was
		// sent.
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
		// The first OfflineMode counts as the first run; creating a second one clears that flag.
		Assert.True(AdsCounter.IsApplicationRunFirstTime);
		new GameObject("OfflineMode").AddComponent<OfflineMode>();
		Assert.False(AdsCounter.IsApplicationRunFirstTime);

		// On a run that is not the first, the start placement's ad reaches the plugin: the
		// not-initialized log is absent and the hide event reports one network.
		AdsManager.Instance.ShowAd(AdsManager.PlacementStart);

		Assert.DoesNotContain("Ads plugin not initialized!", string.Join("|", Engine.Log));
		Assert.Equal(new[] { AdsManager.Chartboost }, hidden);
	}

	[Fact]
	public void SharedObjectsAreMadeFromTheirPrefabsAndTheDialogsServeTheMenusUnderTheManagers()
	{
		// The scene's own dialog and loading screen give way to the shared ones.
		UnityEngine.Object.DestroyImmediate(dialog.gameObject);
		// The scene's loading screen is removed as well, so the Loading object found afterwards is
		// the one SharedGameObjects makes.
		UnityEngine.Object.DestroyImmediate(GameObject.Find("Loading"));
		new GameObject("AssetQualityManager").AddComponent<AssetQualityManager>();
		Camera backgroundCamera = new GameObject("BackgroundCamera").AddComponent<Camera>();
		// The background prefab is registered so that SharedGameObjects can put its instance under
		// the background camera made above.
		MakeMenuBackground(Prefab("Prefabs/Menus/LoginMenuBackground"));
		foreach (string path in new[] { "Loading", "Menus/OptionsMenu", "Menus/Shop", "Menu/MenuChangePlane", "Menus/Credits" })
		{
			Prefab("Prefabs/" + path);
		}
		// The order matters: the shared dialogs are compared with this array in the same order,
		// and ShowDialog uses the first one.
		string[] dialogs = { "DialogWindow", "DialogSurrendered", "TimeoutDialog" };
		foreach (string name in dialogs)
		{
			GameObject window = Prefab("Prefabs/Menus/" + name);
			// Each dialog prefab gets a renderer with a material and its own menu manager before
			// MakeDialog is applied to it.
			window.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
			window.AddComponent<TouchMenuManager>();
			MakeDialog(window);
		}
		Engine.Assets["Prefabs/PlayHeavenAndroidFree"] = Engine.CreatePrefab("PlayHeavenAndroidFree");
		Engine.Assets["Sounds/AmbientDay"] = new AudioClip("AmbientDay", 0f);

		GameObject managers = GameObject.Find("TequilaManagers");
		// Adding SharedGameObjects to the managers object and running one frame makes the shared
		// objects from the registered assets.
		managers.AddComponent<SharedGameObjects>();
		Engine.Frame();

		foreach (string name in new[] { "Loading", "OptionsMenu", "Shop", "MenuChangePlane", "Credits", "PlayHavenManager" })
		{
			Assert.NotNull(GameObject.Find(name));
		}
		Assert.Same(backgroundCamera.transform, GameObject.Find("LoginMenuBackground").transform.parent);
		Assert.Equal(dialogs, Array.ConvertAll(MainMenuManager.Instance.dialogs, d => d.name));
		Assert.All(MainMenuManager.Instance.dialogs, d => Assert.Same(managers.transform, d.transform.parent));
		// ShowDialog with only OK opens the first shared dialog as the top menu, showing the given
		// text.
		MainMenuManager.Instance.ShowDialog("Shared", null, DialogWindow.DIALOG_OK);
		Assert.Equal("DialogWindow", MainMenuManager.Instance.TopMenuName);
		Assert.Equal("Shared", MainMenuManager.Instance.dialogs[0].Text.text);
		Assert.Contains(SoundManager.Instance.gameObject.GetComponents<AudioSource>(), source => source.clip.name == "AmbientDay" && source.isPlaying);
		// The exception lines are joined into one string, so a failure prints every exception that
		// was logged.
		Assert.Equal("", string.Join("\n", Engine.Log.FindAll(l => l.StartsWith("Exception"))));
	}

	[Fact]
	public void AfterAMoveTheLobbyListsTheGameUnderYourTurnForTheFriendAndTheirTurnForThePlayer()
	{
		// The lambda leaves the map as it is; the returned arrays hold the friend's account first
		// and the player's second.
		string[][] accounts = SendTurnToNewFriend(map => { });
		string[] friend = accounts[0], me = accounts[1];
		Lobby lobby = MakeLobbyWithRows();
		lobby.Refresh(false);
		// The player who moved sees the game under their turn, with text 18.
		Assert.Equal(new[] { "their turn " + friend[1] + " " + LanguageManager.Instance.Text[18] }, LobbyRows(lobby));

		// The friend logs in and finds the game under your turn.
		Logout();
		// Logged in as the friend, the same lobby's refresh lists the game under your turn, with
		// text 19.
		LoginAndLoadFriends(friend);
		lobby.Refresh(false);
		Assert.Equal(new[] { "your turn " + me[1] + " " + LanguageManager.Instance.Text[19] }, LobbyRows(lobby));
	}

	[Fact]
	public void PlayerInfoEditorSynchronizesTheCashTypedIntoItsFieldWhenItsButtonIsPressed()
	{
		Register();
		CurrentPlayer.Initialize(null);
		Await(RequestType.REQUEST_SYNCHRONIZE_PLAYER_INFO);
		new GameObject("MenuScene").AddComponent<Scene>();
		SceneManager.Instance.LoadScene("MenuScene");
		PlayerInfoEditor editor = new GameObject("Editor").AddComponent<PlayerInfoEditor>();

		// Its first text field is the cash.
		GUI.SimulatedTexts[0] = "1234";
		// The simulated text fills the editor's first field, and the press hits its Synchronize
		// button in the same frame.
		GUI.SimulatedPresses.Add("Synchronize");
		Engine.Frame();

		// The editor stays disabled while its request is in flight and is enabled again by the
		// reply.
		Assert.False(editor.enabled);
		Assert.Equal(SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR, Await(RequestType.REQUEST_SYNCHRONIZE_PLAYER_INFO).Code);
		Assert.True(editor.enabled);
		SFSAPIExtensionRequests.LoadFriendList();
		// The friend list reply carries the profile under "pi", and its "c" now holds the typed
		// 1234.
		Assert.Equal(1234, Await(RequestType.REQUEST_SYNCHRONIZE_FRIEND_LIST).Parameters.GetSFSObject("pi").GetInt("c"));
	}

	[Fact]
	public void TapPointsEarnedOnTheOfferWallReachTheCashAtTheLobbysLoginSyncAndAreSpent()
	{
		SetOffline(false);
		Register();
		InitializeCurrentPlayer();
		int cash = CurrentPlayer.Cash;
		Lobby lobby = MakeLobbyWithRows();
		// As a completed offer would; none can be completed here.
		TapjoyPlugin.AwardTapPoints(25);

		// The login chain syncs the login bonus, then asks for the points and syncs them.
		lobby.LoadFriendsList();
		// Each wait runs up to 300 frames until its condition holds: first the 25 points reach
		// TapjoyCash, then they are synced and TapjoyCash drops to 0.
		Frames(300, () => Lobby.TapjoyCash == 25);
		Frames(300, () => Lobby.TapjoyCash == 0);

		Assert.Equal(cash + 25, CurrentPlayer.Cash);
		Assert.Equal(0, Lobby.TapjoyCash);
		// -1 can't be a points count, so the check below also proves that the callback ran.
		int left = -1;
		TapjoyPlugin.GetTapPoints(points => left = points);
		Assert.Equal(0, left);
		SFSAPIExtensionRequests.LoadFriendList();
		// After the sync, the server profile's "c" holds the earlier cash plus 25.
		Assert.Equal(cash + 25, Await(RequestType.REQUEST_SYNCHRONIZE_FRIEND_LIST).Parameters.GetSFSObject("pi").GetInt("c"));
	}

	#region Helpers

	/// <summary>
	/// The login scene on its login menu, with the password menu beside it.
	/// </summary>
	private static void LoadLoginScene()
	{
		// The scene's first menu is the login menu; the password menu is made beside it for the
		// nick flows.
		new GameObject("LoginScene").AddComponent<Scene>().InitMenu = "LoginMenu";
		MakeMenu("LoginMenu");
		MakeMenu("EnterPasswordMenu");
		// The frame starts the new objects before the scene is loaded.
		Engine.Frame();
		SceneManager.Instance.LoadScene("LoginScene");
	}

	/// <summary>
	/// The lobby with what its bookmarks lay their rows out in (grid, buttons window, add-more and
	/// one-element buttons), the scroll window, the sliders and the row prefab.
	/// </summary>
	private static Lobby MakeLobbyWithRows()
	{
		new GameObject("AssetQualityManager").AddComponent<AssetQualityManager>();
		Lobby lobby = MakeLobby();
		// The row prefab the bookmarks instantiate for each game; its parts are attached to the
		// element's fields below.
		GameObject row = Prefab("Prefabs/Menus/LobbyElement");
		LobbyElement element = row.AddComponent<LobbyElement>();
		element.Background = Part(row, "Background", typeof(tk2dSprite)).GetComponent<tk2dSprite>();
		element.Avatar = Part(row, "Avatar");
		tk2dTextMesh[] texts = Array.ConvertAll(new[] { "Name", "Battle", "Level", "Play", "Rank" }, name => Part(row, name, typeof(tk2dTextMesh)).GetComponent<tk2dTextMesh>());
		element.NameText = texts[0];
		element.BattleText = texts[1];
		element.LevelText = texts[2];
		element.PlayText = texts[3];
		element.RankName = texts[4];
		element.Button = Part(row, "Button", typeof(ProcedurallyAnimatedButton)).GetComponent<ProcedurallyAnimatedButton>();
		element.DeleteButton = Part(row, "Delete", typeof(ProcedurallyAnimatedButton)).GetComponent<ProcedurallyAnimatedButton>();
		foreach (LobbyBookmark bookmark in new[] { lobby.YourTurnBookmark, lobby.TheirTurnBookmark })
		{
			bookmark.Grid = Part(bookmark.gameObject, "Grid", typeof(GridTexture)).GetComponent<GridTexture>();
			// Five row heights and six UV values, one UV value more than there are rows.
			bookmark.Grid.RowHeights = new float[5];
			bookmark.Grid.UVy = new float[6];
			GameObject window = Child(bookmark.gameObject, "Window");
			// AddComponent on an inactive object delays the component's Awake until the object is
			// activated, so VerticalButtonsWindow first runs with its background, title rows and
			// text mesh already set.
			window.SetActive(false);
			bookmark.ButtonsWindow = window.AddComponent<VerticalButtonsWindow>();
			bookmark.ButtonsWindow.Background = bookmark.Grid;
			bookmark.ButtonsWindow.RowsForTitle = new[] { 1 };
			bookmark.ButtonsWindow.textMesh = bookmark.AddMoreText = Part(bookmark.gameObject, "Title", typeof(tk2dTextMesh)).GetComponent<tk2dTextMesh>();
			window.SetActive(true);
			bookmark.ScrollableElement = Part(bookmark.gameObject, "Scroll", typeof(ScrollableWindowElement)).GetComponent<ScrollableWindowElement>();
			// The add-more button carries both a button and a sprite.
			bookmark.AddMoreButton = Part(bookmark.gameObject, "AddMore", typeof(ProcedurallyAnimatedButton), typeof(tk2dSprite));
			bookmark.OneElementButton = Part(bookmark.gameObject, "OneElement", typeof(ProcedurallyAnimatedButton));
		}
		lobby.Window = Part(lobby.gameObject, "Window", typeof(ScrollableWindow)).GetComponent<ScrollableWindow>();
		foreach (string slider in new[] { "TopSlider", "BottomSlider" })
		{
			// Each slider is a button object with a Background child.
			Part(Part(lobby.gameObject, slider, typeof(ProcedurallyAnimatedButton)), "Background");
		}
		// Runs last, after every part exists, so Elements holds all of them.
		lobby.MenuManager.RetrieveElements();
		return lobby;
	}

	/// <summary>
	/// The lobby's rows as shown: bookmark, name and play text.
	/// </summary>
	private static List<string> LobbyRows(Lobby lobby)
	{
		List<string> rows = new List<string>();
		// Your-turn rows come first, then their-turn rows, each formatted as bookmark, name and
		// play text to match the expected strings.
		foreach (LobbyElement element in lobby.YourTurnBookmark.GetComponentsInChildren<LobbyElement>())
		{
			rows.Add("your turn " + element.Player.Name + " " + element.PlayText.text);
		}
		foreach (LobbyElement element in lobby.TheirTurnBookmark.GetComponentsInChildren<LobbyElement>())
		{
			rows.Add("their turn " + element.Player.Name + " " + element.PlayText.text);
		}
		return rows;
	}

	#endregion
}
