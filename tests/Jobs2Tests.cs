/*
 * Drives social and menu flows end to end. A test presses a menu element or calls a manager, the
 * request goes through the SmartFox client, and the test waits with Await for the reply of that
 * request type. It then checks the scene, the menu, the dialog, the player state or the stored
 * profile. The constructor keeps the game's response handlers, builds the menu scene, keeps its
 * dialog for text checks and subscribes Record so replies collect in Replies. Tests that need a
 * second account make one with RegisterAndLogout and invite it by nick. Dispose puts back
 * LoginManager's login type and private tutorial flag before the base cleanup.
 */
using System;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// More menu and social jobs as the program joins them, through the SmartFox client to the server
/// stand-in and the platform stand-ins: the tutorial registration, the failed Facebook login, the
/// lobby's friend deletion and invitations, the shop's gold tank and the developer components.
/// </summary>
public class Jobs2Tests : GameScene
{
	/// <summary>
	/// Private instance field of LoginManager; its value is saved at construction and written back
	/// in Dispose.
	/// </summary>
	private static readonly FieldInfo TutorialAfterLogin = typeof(LoginManager).GetField("showTutorialAfterLogin", BindingFlags.NonPublic | BindingFlags.Instance);

	private readonly LoginManager.LoginType savedLoginType = LoginManager.Instance.loginType;
	private readonly object savedTutorialAfterLogin = TutorialAfterLogin.GetValue(LoginManager.Instance);

	private readonly DialogWindow dialog;

	public Jobs2Tests()
	{
		KeepGameHandlers();
		dialog = MakeMenuScene();
		SFSAPIExtensionResponses.onRequestResponse += Record;
	}

	public override void Dispose()
	{
		LoginManager.Instance.loginType = savedLoginType;
		TutorialAfterLogin.SetValue(LoginManager.Instance, savedTutorialAfterLogin);
		base.Dispose();
	}

	[Fact]
	public void TutorialButtonRegistersANewPlayerAndOpensTheTutorialWorld()
	{
		new GameObject("WorldScene").AddComponent<Scene>();
		GameObject welcome = MakeMenu("WelcomeMenu");
		WelcomeMenuEvent menu = welcome.AddComponent<WelcomeMenuEvent>();
		// The options screen of the menu scene shows the new password later.
		MakeChild(MakeMenu("Options"), "Background").transform.parent.gameObject.AddComponent<OptionsMenuEvent>();
		// One frame lets the new menus and the options component start before the button is
		// pressed.
		Engine.Frame();

		menu.OnMenuEvent(MakeChild(welcome, "ShowTutorialButton").AddComponent<ProcedurallyAnimatedButton>(), Click());
		Await(RequestType.REQUEST_LOGIN);
		// After the login reply, thirty frames give the scene change time to finish before the
		// scene name is checked.
		Frames(30);

		Assert.Equal("WorldScene", SceneManager.Instance.CurrentSceneName);
		Assert.True(TutorialMode.IsTutorial);
		Assert.True(CurrentPlayer.IsInitialized);
		Assert.True(CurrentPlayer.VirtualGoods.IsTankBought(TankType.Tank1));
		// The new profile was stored on the server.
		Assert.NotNull(SFSAPIData.PlayerInfo);
		OptionsMenuEvent options = UnityEngine.Object.FindObjectOfType(typeof(OptionsMenuEvent)) as OptionsMenuEvent;
		// The generated password is held in OptionsMenuEvent's private playerPassword, read from
		// the options object made during setup.
		Assert.False(string.IsNullOrEmpty((string)typeof(OptionsMenuEvent).GetField("playerPassword", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(options)));
	}

	[Fact]
	public void DeleteButtonRemovesTheFriendOnTheServerAndFromTheList()
	{
		// The returned array is used this way: index 0 is the friend list key, index 1 the nick
		// and index 2 the password.
		string[] other = RegisterAndLogout();
		Register();
		SFSAPIExtensionRequests.InviteByNick(other[1]);
		Await(RequestType.REQUEST_INVITE_FRIEND);
		Lobby lobby = MakeLobby();
		LobbyElement element = MakeChild(lobby.gameObject, "LobbyElement0").AddComponent<LobbyElement>();
		// The element's private data is set directly, so the delete press acts on that friend.
		typeof(LobbyElement).GetField("data", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(element, new TankPlayer(SFSAPIData.FriendList[other[0]]));

		lobby.OnMenuEvent(MakeChild(element.gameObject, "DeleteButton0").AddComponent<ProcedurallyAnimatedButton>(), Click());
		Assert.Equal(LanguageManager.Instance.Text[152], dialog.Text.text);
		// Button 1 confirms the question shown as text 152; only after that is the delete request
		// sent.
		Press(dialog, DialogWindow.DIALOG_BUTTON_1);

		Reply deleted = Await(RequestType.REQUEST_DELETE_FRIEND);
		Assert.Equal(SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR, deleted.Code);
		// On success the reply's status byte "s" is 0, alongside the NO_ERROR code.
		Assert.Equal(0, deleted.Parameters.GetByte("s"));
		Assert.False(SFSAPIData.FriendList.ContainsKey(other[0]));
	}

	[Fact]
	public void SocialInvitationsFailWithoutALoginAndSmsTellsTheServer()
	{
		Register();
		Lobby lobby = MakeLobby();

		// Twitter: asked first; nobody is logged in, so the overlay goes and nothing is invited.
		lobby.OnMenuEvent(MakeChild(lobby.gameObject, "TwiterInvitationButton").AddComponent<ProcedurallyAnimatedButton>(), Click());
		// Only the first ten characters of text 154 are compared, so the rest of the shown text
		// may differ.
		Assert.StartsWith(LanguageManager.Instance.Text[154].Substring(0, 10), dialog.Text.text);
		Press(dialog, DialogWindow.DIALOG_BUTTON_1);
		Assert.False(Loading.Instance.IsEnabled);
		Assert.False(dialog.IsShown);
		Assert.DoesNotContain(Replies, r => r.Type == RequestType.REQUEST_INVITE_FRIEND);

		// Facebook: the friends can't be loaded; the next press finds no one to invite.
		MenuElement facebook = MakeChild(lobby.gameObject, "FacebookInvitationButton").AddComponent<ProcedurallyAnimatedButton>();
		lobby.OnMenuEvent(facebook, Click());
		Frames(3);
		// Three frames are enough for the failed friends load to set the static flag and hide the
		// loading overlay.
		Assert.True(Lobby.wasFacebookFriendsSynchronized);
		Assert.False(Loading.Instance.IsEnabled);
		// With the flag already set, the second press shows text 166.
		lobby.OnMenuEvent(facebook, Click());
		Assert.Equal(LanguageManager.Instance.Text[166], dialog.Text.text);

		// SMS: the device can't send it, the server still counts the invitation.
		lobby.OnMenuEvent(MakeChild(lobby.gameObject, "SmsInvitationButton").AddComponent<ProcedurallyAnimatedButton>(), Click());
		Reply invited = Await(RequestType.REQUEST_INVITE_FRIEND);
		Assert.Equal(SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR, invited.Code);
		Assert.Equal(0, invited.Parameters.GetByte("s"));
		Assert.Contains("SmsSender: no SMS can be sent here", Engine.Log);
	}

	[Fact]
	public void TankBoughtWithGoldIsPaidMarkedAndSentToTheServer()
	{
		Register();
		CurrentPlayer.Initialize(null);
		Await(RequestType.REQUEST_SYNCHRONIZE_PLAYER_INFO);
		Frames(2);
		// With cash set to price + 5, the purchase leaves exactly 5: a price of 100 gives 105
		// before and 5 after. Experience is set to the rank 5 threshold alongside it.
		int price = Balance.CurrentEconomicBalance.Tank8ToUnlock;
		CurrentPlayer.Cash = price + 5;
		CurrentPlayer.Experience = Balance.CurrentEconomicBalance.ExperienceRank5;
		GameObject menu = MakeMenu("Shop");
		ShopMenu shop = menu.AddComponent<ShopMenu>();
		// The tank swipe shows Tank8.
		typeof(ShopMenu).GetField("currentTank", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(shop, TankType.Tank8);

		// Pressing TankChooser while Tank8 is shown buys it; the cash, the bought bit and the
		// synchronized profile are checked afterwards.
		shop.OnMenuEvent(MakeChild(menu, "TankChooser").AddComponent<ProcedurallyAnimatedButton>(), Click());

		Assert.Equal(5, CurrentPlayer.Cash);
		Assert.Equal(SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR, Await(RequestType.REQUEST_SYNCHRONIZE_PLAYER_INFO).Code);
		Assert.True(new TankVirtualGoods(SFSAPIData.PlayerInfo).IsTankBought(TankType.Tank8));
		// The stored profile's "c" matches the 5 left locally, so the sync carried the new cash.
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
		// The login type is set first, as the menu button does, so the failed login is handled as
		// a Facebook one.
		LoginManager.Instance.LoginByFacebook(false);

		Assert.Equal(SFSAPIExtensionResponses.ExtensionResponseErrorCode.FACEBOOK_LOGIN_FAILED, Await(RequestType.REQUEST_LOGIN).Code);
		// Sixty frames let the menu change run before the top menu is checked.
		Frames(60);
		Assert.Equal("LoginMenu", MainMenuManager.Instance.TopMenuName);
	}

	[Fact]
	public void ClientServerTestMakesItsSamplePlayerOnSpace()
	{
		new GameObject("Test").AddComponent<ClientServerTest>();
		// The component sees the simulated key-up on the next frame.
		Input.SimulatedKeysUp.Add(KeyCode.Space);
		Engine.Frame();

		Player player = Player.GetPlayerForUUID("1500");
		Assert.Equal("MyGreatNick", player.Name);
		Assert.Equal(Player.CurrentVersion, player.Version);
	}

}
