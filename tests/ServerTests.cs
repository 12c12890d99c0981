using System;
using Sfs2X;
using Sfs2X.Entities.Data;
using ServerStandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// The server layer as the game uses it: a request from SFSAPIExtensionRequests goes through the
/// request queue and the SmartFox client to the server stand-in, and its reply comes back through
/// SFSAPIExtensionResponses.onRequestResponse and into SFSAPIData.
/// </summary>
public class ServerTests : GameScene
{
	public ServerTests()
	{
		MakeClient();

		// Only this test listens (handlers other tests left behind, such as LoginManager's, would
		// need their own scene objects).
		SFSAPIExtensionResponses.onRequestResponse = Record;
		// Cleared so connect events reach just the handlers that the timeout and offline tests
		// attach.
		SFSAPIConnectionResponses.ConnectStart = null;
		SFSAPIConnectionResponses.ConnectResponse = null;
		SFSAPIConnectionResponses.ConnectionLost = null;
		// Cleared so a handler left by another test does not receive the invite test's friend
		// changes.
		SFSAPIData.delegateFriendListChanged = null;
	}

	[Fact]
	public void LoginRegistersAndTheAccountLogsInAgainByNickAndPassword()
	{
		// Login without a nick registers a new account; the reply carries the version status and
		// the generated password.
		SFSAPIExtensionRequests.Login("en");
		Reply registered = Await(RequestType.REQUEST_LOGIN);

		Assert.Equal(SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR, registered.Code);
		Assert.Equal(SFSApiResponseParser.VersionCompare.ClientVersionEqual, SFSApiResponseParser.GetClientVersionStatus(registered.Parameters));
		string uuid = SFSAPIData.UUID;
		string nick = SFSAPIData.Nick();
		string password = SFSApiResponseParser.GetPassword(registered.Parameters);
		Assert.NotEqual(string.Empty, uuid);
		Assert.NotEqual(string.Empty, nick);
		Assert.NotNull(password);
		// With a stored login CanAutoLogin is true; after Logout it is false.
		Assert.True(SFSAPIExtensionRequests.CanAutoLogin());

		SFSAPIExtensionRequests.Logout();
		Await(RequestType.REQUEST_LOGOUT);
		Assert.False(SFSAPIExtensionRequests.CanAutoLogin());

		// The real password with an x added is refused with LOGIN_BAD_PASSWORD; the real password
		// then logs into the same account, so the uuid matches.
		SFSAPIExtensionRequests.LoginByNick(nick, password + "x", false, "en", null);
		Assert.Equal(SFSAPIExtensionResponses.ExtensionResponseErrorCode.LOGIN_BAD_PASSWORD, Await(RequestType.REQUEST_LOGIN).Code);

		SFSAPIExtensionRequests.LoginByNick(nick, password, false, "en", null);
		Assert.Equal(SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR, Await(RequestType.REQUEST_LOGIN).Code);
		Assert.Equal(uuid, SFSAPIData.UUID);
	}

	[Fact]
	public void PasswordResetMailsANewPasswordThatReplacesTheOldOne()
	{
		string[] me = RegisterAndLogout();

		SFSAPIExtensionRequests.LoginByNick(me[1], string.Empty, false, "en", "me@mail.example");
		Assert.Equal(SFSAPIExtensionResponses.ExtensionResponseErrorCode.LOGIN_PASSWORD_RESET_SENT, Await(RequestType.REQUEST_LOGIN).Code);
		Mail mail = Assert.Single(GameServer.Mails);
		Assert.Equal("me@mail.example", mail.To);

		// After the reset the old password is refused and the mailed one logs into the same
		// account.
		SFSAPIExtensionRequests.LoginByNick(me[1], me[2], false, "en", null);
		Assert.Equal(SFSAPIExtensionResponses.ExtensionResponseErrorCode.LOGIN_BAD_PASSWORD, Await(RequestType.REQUEST_LOGIN).Code);
		SFSAPIExtensionRequests.LoginByNick(me[1], mail.Password, false, "en", null);
		Assert.Equal(SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR, Await(RequestType.REQUEST_LOGIN).Code);
		Assert.Equal(me[0], SFSAPIData.UUID);
	}

	[Fact]
	public void GameplayBalanceTheClientLacksIsLoadedThroughTheSync()
	{
		// The login hands the client version 8; version 9 comes later.
		GameServer.GameplayBalances[8] = new SFSObject();
		// Register runs after version 8 is added and before version 9 is, so 9 is a version this
		// client has not received.
		Register();
		SFSObject table = new SFSObject();
		table.PutUtfString("Gravity", "4.5");
		GameServer.GameplayBalances[9] = table;
		SetOffline(false);
		bool finished = false, cachedFinished = false;
		// As in a new run: the balance attaches its reply handler on its first sync.
		typeof(BalanceData).GetField("first", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, true);

		// Version 9 is not cached, so loading it sends a balance sync request, and this callback
		// waits until the reply arrives.
		Balance.LoadGameplayBalance(9, () => finished = true);
		// The cached version loaded while the sync waits finishes its own caller, not the sync's.
		Balance.LoadGameplayBalance(8, () => cachedFinished = true);
		Assert.True(cachedFinished);
		Assert.False(finished);
		// When the sync reply arrives, the waiting callback runs and Balance holds version 9 with
		// Gravity 4.5.
		Await(RequestType.REQUEST_SYNCHRONIZE_BALANCE);

		Assert.True(finished);
		Assert.Equal(9, Balance.CurrentBalance.Version);
		Assert.Equal(4.5f, Balance.CurrentBalance.Gravity);
		// The built-in balance again for the other tests.
		Balance.LoadGameplayBalance(0);
	}

	[Fact]
	public void InviteByNickAddsTheUserToTheFriendList()
	{
		string[] other = RegisterAndLogout();
		Register();
		SFSAPIFriend added = null;
		SFSAPIData.delegateFriendListChanged += (friend, removed, alert) => added = friend;

		SFSAPIExtensionRequests.InviteByNick(other[1]);
		Reply invited = Await(RequestType.REQUEST_INVITE_FRIEND);

		Assert.Equal(SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR, invited.Code);
		// Status 0 marks a successful invite; the delegate receives the same friend object that is
		// now stored under the other player's uuid.
		Assert.Equal(0, invited.Parameters.GetByte(SFSAPIExtensionResponses.FRIEND_INVITE_STATUS));
		Assert.Same(SFSAPIData.FriendList[other[0]], added);
		Assert.Equal(other[1], added.Nick);

		// A nick nobody has: status 2 (Lobby's "no such player"), and the list stays as it was.
		SFSAPIExtensionRequests.InviteByNick("nobody-has-this-nick");
		Assert.Equal(2, Await(RequestType.REQUEST_INVITE_FRIEND).Parameters.GetByte(SFSAPIExtensionResponses.FRIEND_INVITE_STATUS));
		Assert.Single(SFSAPIData.FriendList);
	}

	[Fact]
	public void StartGameAndMakeMoveKeepTheMoveForTheFriend()
	{
		string[] other = RegisterAndLogout();
		Register();
		Befriend(other[1]);

		SFSAPIExtensionRequests.StartGame(other[0]);
		// Lobby and FinalScreen go on to the battle when "m" is 1.
		Assert.Equal(1, Await(RequestType.REQUEST_START_GAME).Parameters.GetByte("m"));

		SFSObject gameState = GameState(3);
		SFSObject playerInfo = new SFSObject();
		playerInfo.PutInt("c", 250);
		// Sends a game state of version 3 with player info c = 250; after the reply, the friend
		// entry holds that same game state object and SFSAPIData.PlayerInfo holds that same player
		// info object.
		SFSAPIExtensionRequests.MakeMove(other[0], gameState, playerInfo);

		Assert.Equal(SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR, Await(RequestType.REQUEST_MAKE_MOVE).Code);
		Assert.Same(gameState, SFSAPIData.FriendList[other[0]].GameState);
		Assert.Same(playerInfo, SFSAPIData.PlayerInfo);
	}

	[Fact]
	public void LobbyLoadBringsTheFriendTheGameAndTheServerTime()
	{
		string[] other = RegisterAndLogout();
		string[] me = Register();
		Befriend(other[1]);
		SFSAPIExtensionRequests.StartGame(other[0]);
		Await(RequestType.REQUEST_START_GAME);
		SFSAPIExtensionRequests.MakeMove(other[0], GameState(5), new SFSObject());
		Await(RequestType.REQUEST_MAKE_MOVE);
		// Logging out frees the client for the other account, whose lobby should then list this
		// player with the version 5 game state.
		SFSAPIExtensionRequests.Logout();
		Await(RequestType.REQUEST_LOGOUT);

		// The other player logs in and loads his lobby.
		SFSAPIExtensionRequests.LoginByNick(other[1], other[2], false, "en", null);
		Await(RequestType.REQUEST_LOGIN);
		SFSAPIExtensionRequests.LoadFriendList();
		Reply lobby = Await(RequestType.REQUEST_SYNCHRONIZE_FRIEND_LIST);

		Assert.Equal(SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR, lobby.Code);
		// Besides the friend list, the lobby reply includes the server time.
		Assert.True(lobby.Parameters.ContainsKey(SFSAPIExtensionResponses.SERVER_TIME));
		SFSAPIFriend friend = Assert.Single(SFSAPIData.FriendList.Values);
		Assert.Equal(me[0], friend.UUID);
		Assert.Equal(me[1], friend.Name);
		Assert.Equal(5, friend.GameState.GetInt("v"));
		Assert.True(friend.CanBePoked());
	}

	[Fact]
	public void UnreachableServerEndsTheLoginInTimeoutAndTheNextLoginConnectsAgain()
	{
		// The .invalid domain never resolves, so the connection fails and the login is given the
		// longer wait passed to Await.
		SmartFox.ServerAddress = "server.invalid";
		bool? connected = null;
		string lostReason = null;
		SFSAPIConnectionResponses.ConnectResponse += (success, message, timedOut) => connected = success;
		SFSAPIConnectionResponses.ConnectionLost += reason => lostReason = reason;

		SFSAPIExtensionRequests.Login("en");
		Reply login = Await(RequestType.REQUEST_LOGIN, 1000);

		Assert.False(connected);
		Assert.Equal(SFSAPIExtensionResponses.ExtensionResponseErrorCode.TIMEOUT, login.Code);
		// The lost-connection reason names the request that timed out.
		Assert.Contains("REQUEST_LOGIN", lostReason);
		Assert.False(SFSAPICoreInternal.Instance.LoggedIn);
		Assert.False(SFSAPIExtensionRequests.CanAutoLogin());

		// The server is back: the queue was emptied, so the next login connects anew.
		SmartFox.ServerAddress = "127.0.0.1";
		// ConnectResponse reports success for this login, which sets connected to true.
		SFSAPIExtensionRequests.Login("en");
		Assert.Equal(SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR, Await(RequestType.REQUEST_LOGIN).Code);
		Assert.True(connected);
	}

	[Fact]
	public void OfflineGameSynchronizesTimeWithoutTheServer()
	{
		// A game started from WorldScene runs offline; the server cannot be reached either.
		SmartFox.ServerAddress = "server.invalid";
		bool connectStarted = false;
		SFSAPIConnectionResponses.ConnectStart += isReconnect => connectStarted = true;
		// With WorldScene as the initial scene, the OfflineMode object is offline after one frame,
		// as the assertion checks.
		SceneManager scenes = new GameObject("SceneManager").AddComponent<SceneManager>();
		scenes.InitialScene = "WorldScene";
		new GameObject("OfflineMode").AddComponent<OfflineMode>();
		new GameObject("Scheduler").AddComponent<Scheduler>();
		ServerTimer timer = new GameObject("ServerTimer").AddComponent<ServerTimer>();
		Engine.Frame();
		Assert.True(OfflineMode.IsOffline);

		bool finished = false;
		// Offline, the sync finishes within ten frames: the timer is synchronized, its time is
		// within five seconds of the device clock, no connection starts and no reply is recorded.
		timer.SynchronizeTimeWithServer(() => finished = true);
		Frames(10);

		Assert.True(finished);
		Assert.True(timer.IsSynchronized);
		Assert.InRange((timer.Now - DateTime.Now).TotalSeconds, -5, 5);
		Assert.False(connectStarted);
		Assert.Empty(Replies);
	}

	#region Helpers
	/// <summary>
	/// Waits for the invite reply, so the friend is in FriendList before the next request is sent.
	/// </summary>
	private void Befriend(string nick)
	{
		SFSAPIExtensionRequests.InviteByNick(nick);
		Await(RequestType.REQUEST_INVITE_FRIEND);
	}

	/// <summary>
	/// A game state holding just its version under v, which the lobby test reads back.
	/// </summary>
	private static SFSObject GameState(int version)
	{
		SFSObject gameState = new SFSObject();
		gameState.PutInt("v", version);
		return gameState;
	}
	#endregion
}
