using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Sfs2X.Entities.Data;
using UnityEngine;
using Xunit;

/// <summary>
/// The end of a round and of a battle as ChangePlayerSimulator chains it: the summary, the level-up
/// panel, the final screen with the next opponents, the victory/defeat screen after a tank is
/// destroyed, and the hand-over of the turn with its turn text. The battle's menus and effects are
/// prefabs, so they are made here as the prefabs hold them (the parts the code finds by name, the
/// inspector fields set) on the loaded map of GameScene.MakeBattlefield.
/// </summary>
public class Battle4Tests : GameScene
{
	private Map map;

	[Fact]
	public void EndOfThePlayersTurnShowsTheSummaryThenTheFinalScreenWhoseLobbyButtonLeavesTheBattle()
	{
		Battle();
		Fire fire = new GameObject("Fire").AddComponent<Fire>();
		fire.SetLifeImmediately(2f);
		map.AddWorldObject(fire);
		bool? finished = null;

		new ChangePlayerSimulator().ProcessMove(new ChangePlayer { ChangeToPlayer = false }, ok => finished = ok);
		Frames(90);

		Assert.Equal("Summary", MainMenuManager.Instance.TopMenuName);
		Assert.Equal(1f, fire.Life);
		Assert.False(UserInput.Instance.IsEnabled);

		Press("Summary", "OkButton");
		Frames(120);
		Assert.Equal("FinalScreen", MainMenuManager.Instance.TopMenuName);
		Assert.False(MainMenuManager.Instance.Menus["Summary"].IsActive);

		new GameObject("MenuScene").AddComponent<Scene>();
		Press("FinalScreen", "LobbyButton");
		Assert.True(Loading.Instance.IsEnabled);
		Frames(5);
		Assert.False(MainMenuManager.Instance.Menus["FinalScreen"].IsActive);
		Assert.Equal("MenuScene", SceneManager.Instance.CurrentSceneName);
		Assert.False(Loading.Instance.IsEnabled);
		Assert.Null(finished);
		Assert.Empty(Engine.Log.Where(l => l.Contains("rror") || l.StartsWith("Exception")));
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void TankDestroyedInTheRoundShowsTheVictoryOrDefeatScreenAndThenTheSummary(bool victory)
	{
		Battle();
		Tank destroyed = victory ? map.EnemyTank : map.PlayerTank;
		destroyed.SetLifeImmediately(0f);

		new ChangePlayerSimulator().ProcessMove(new ChangePlayer { ChangeToPlayer = false }, null);
		TankDestroyed wreck = (TankDestroyed)UnityEngine.Object.FindObjectOfType(typeof(TankDestroyed));
		Assert.Equal(destroyed.Position, CircleHelper.ToBaseAngle(Complex.FromCartesian(wreck.transform.position).Argument), 3);
		Frames(30);
		Assert.False(MainMenuManager.Instance.Menus["EndOfBattle"].IsActive);
		Frames(240);

		Assert.Equal("EndOfBattle", MainMenuManager.Instance.TopMenuName);
		EndOfBattle screen = (EndOfBattle)MainMenuManager.Instance.Menus["EndOfBattle"].EventCallback;
		Transform bar = screen.transform.FindChild("ResultBar");
		Assert.Equal(LanguageManager.Instance.Text[victory ? 281 : 282].Replace("[NAME]", CurrentPlayer.Name), bar.FindChild("ResultText").GetComponent<tk2dTextMesh>().text);
		Assert.Equal(victory ? 0.28f : 0.84f, bar.GetComponent<tk2dSprite>().color.r, 2);
		VictoryDefeat banner = (VictoryDefeat)UnityEngine.Object.FindObjectOfType(typeof(VictoryDefeat));
		Assert.Equal(LanguageManager.Instance.Text[victory ? 245 : 246], banner.transform.FindChild("Transparent/Text").GetComponent<tk2dTextMesh>().text);

		// The round was the player's: after the result its summary follows.
		Press("EndOfBattle", "OkButton");
		Frames(150);
		Assert.False(screen.IsActive);
		Assert.Equal("Summary", MainMenuManager.Instance.TopMenuName);
		Assert.DoesNotContain(Engine.Log, line => line.StartsWith("Exception"));
	}

	[Fact]
	public void TurnHandedToThePlayerRefuelsItsTankAnnouncesTheTurnAndGivesBackTheInput()
	{
		Battle();
		map.CurrentTank = map.EnemyTank;
		map.PlayerTank.Fuel = 1f;
		map.PlayerTank.TankId = CurrentPlayer.ChoosenTank;
		map.EnemyTank.TankId = GameManager.CurrentEnemy.ChoosenTank;
		tk2dTextMesh text = GameGui.Instance.transform.FindChild("Text").GetComponent<tk2dTextMesh>();
		bool? finished = null;

		new ChangePlayerSimulator().ProcessMove(new ChangePlayer { ChangeToPlayer = true }, ok => finished = ok);
		Frames(40);

		Assert.Same(map.PlayerTank, map.CurrentTank);
		Assert.Equal(Balance.CurrentBalance.InitialTankFuel + map.PlayerTank.FuelModifier, map.PlayerTank.Fuel);
		Assert.True(text.renderer.enabled);
		Assert.Equal(LanguageManager.Instance.Text[LanguageManager.YourTurnText], text.text);
		Assert.Null(finished);
		Frames(100);

		Assert.False(text.renderer.enabled);
		Assert.True(finished);
		Assert.True(UserInput.Instance.IsEnabled);
		Assert.True(MainMenuManager.Instance.Menus["GameGui"].Elements["TopSlider"].ResponseForEvents);
	}

	[Fact]
	public void RoundThatPassesARankShowsTheNewRankAndItsRewardsBeforeTheSummary()
	{
		Battle();
		MakeLevelUp();
		SetOffline(false);
		// The turn came to the player (GameManager keeps the map to send with the round).
		Simulator simulator = new Simulator(new ServerDataProvider(), new UserDataProvider());
		GameManager.InitializeGameWithSimulator(simulator);
		simulator.OnMoveFinished(new ChangePlayer { ChangeToPlayer = true }, true);
		CurrentPlayer.Experience = Balance.CurrentEconomicBalance.ExperienceRank3 - Balance.CurrentEconomicBalance.ExperiencePerRound;

		new ChangePlayerSimulator().ProcessMove(new ChangePlayer { ChangeToPlayer = false }, null);
		Frames(90);

		Assert.Equal("LevelUp", MainMenuManager.Instance.TopMenuName);
		Transform frame = MainMenuManager.Instance.Menus["LevelUp"].transform.FindChild("Frame");
		Assert.Equal(LanguageManager.Instance.Text[288].Replace("[RANK]", LanguageManager.Instance.Text[33]), frame.FindChild("Rank").GetComponent<tk2dTextMesh>().text);
		Assert.Equal(LanguageManager.Instance.Text[289].Replace("[REWARD]", LanguageManager.Instance.Text[49]), frame.FindChild("Unlocked").GetComponent<tk2dTextMesh>().text);
		Assert.Equal(new[] { "2", "3", "4" }, new[] { 1, 2, 3 }.Select(i => frame.FindChild("Level" + i + "/Num").GetComponent<tk2dTextMesh>().text));
		// Rank 3 unlocks a tank, so it can be claimed in the shop.
		Assert.True(frame.FindChild("Claim").gameObject.active);
		Assert.False(MainMenuManager.Instance.Menus["Summary"].IsActive);

		Press("LevelUp", "OkButton");

		Assert.False(MainMenuManager.Instance.Menus["LevelUp"].IsActive);
		Assert.Equal("Summary", MainMenuManager.Instance.TopMenuName);
		tk2dTextMesh share = MainMenuManager.Instance.Menus["Summary"].transform.FindChild("ShareBackground/ShareText").GetComponent<tk2dTextMesh>();
		Assert.StartsWith(LanguageManager.Instance.Text[312].Substring(0, 10), share.text);
		Assert.Equal(GameTurn.EnemyTurn, GameManager.CurrentEnemy.Game.Turn);
		Assert.DoesNotContain(Engine.Log, line => line.StartsWith("Exception"));

		// A chat is typed; OK sends the move from the world scene, it times out and the summary
		// stays; OK again: the chat's gold goes to the player's cash (sent with the move) once.
		new GameObject("ScreenColorize").AddComponent<ScreenColorize>();
		new GameObject("WorldScene").AddComponent<Scene>();
		SceneManager.Instance.LoadScene("WorldScene");
		GameManager.DataToSynchronize.LastMoveServerTime = DateTime.Now;
		InputField chat = (InputField)MainMenuManager.Instance.Menus["Summary"].Elements["ChatText"];
		chat.ProcessEvent(new MenuEvent(MenuEventType.Press));
		TouchScreenKeyboard.Last.text = "gg";
		TouchScreenKeyboard.Last.done = true;
		Engine.Frame();
		int cash = CurrentPlayer.Cash + GameManager.DataToSynchronize.CashToSynchronize;
		Press("Summary", "OkButton");
		SFSAPIExtensionResponses.onRequestResponse(RequestType.REQUEST_MAKE_MOVE, SFSAPIExtensionResponses.ExtensionResponseErrorCode.TIMEOUT, new SFSObject());
		Assert.Equal("Summary", MainMenuManager.Instance.TopMenuName);
		Press("Summary", "OkButton");
		Assert.Equal(cash + Balance.CurrentEconomicBalance.GoldForChat, CurrentPlayer.Cash);
	}

	[Fact]
	public void FinalScreenOffersTheInvitedAFriendWaitingAndARandomPlayerAndStartsTheChosenBattle()
	{
		FinalScreen screen = OfferOpponents();

		Func<int, string, string> slot = (i, part) => screen.transform.FindChild("Enemy" + i + "/" + part).GetComponent<tk2dTextMesh>().text;
		Assert.Equal(new[] { "invited", "waiting", "random1" }, new[] { 1, 2, 3 }.Select(i => slot(i, "Name")));
		Assert.Equal(new[] { 194, 194, 195 }.Select(id => LanguageManager.Instance.Text[id]), new[] { 1, 2, 3 }.Select(i => slot(i, "Title")));

		new GameObject("WorldScene").AddComponent<Scene>();
		Press("FinalScreen", "Enemy2");
		// A start request that times out only hides the loading; the friend is not taken for one who started.
		SFSAPIExtensionResponses.onRequestResponse(RequestType.REQUEST_START_GAME, SFSAPIExtensionResponses.ExtensionResponseErrorCode.TIMEOUT, new SFSObject());
		Assert.False(GameManager.CurrentEnemy.Game.DoesEnemyStartedGame);
		Assert.False(Loading.Instance.IsEnabled);
		Press("FinalScreen", "Enemy2");
		// It is the player's turn with that friend, so the server is asked first and allows it.
		SFSObject allowed = new SFSObject();
		allowed.PutByte("m", 1);
		SFSAPIExtensionResponses.onRequestResponse(RequestType.REQUEST_START_GAME, SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR, allowed);
		Frames(3);

		Assert.Equal("waiting", GameManager.CurrentEnemy.Name);
		Assert.Equal("WorldScene", SceneManager.Instance.CurrentSceneName);
		Assert.False(Loading.Instance.IsEnabled);
		Assert.DoesNotContain(Engine.Log, line => line.StartsWith("Exception"));
	}

	[Fact]
	public void FirstHandOverToTheEnemySetsTheCameraAtOnceAnnouncesItsTurnAndLeavesTheInputOff()
	{
		Battle();
		GameCamera.Instance.SetCameraImmediately(new Complex(3f, 3f), 0f, Balance.CurrentBalance.MinCameraSize);
		map.EnemyTank.Fuel = 1f;
		// A battle loaded already lost is not ended again on its first hand-over.
		map.PlayerTank.SetLifeImmediately(0f);
		tk2dTextMesh text = GameGui.Instance.transform.FindChild("Text").GetComponent<tk2dTextMesh>();
		bool? finished = null;

		new ChangePlayerSimulator().ProcessMove(new ChangePlayer { ChangeToPlayer = false, IsInitialChange = true }, ok => finished = ok);
		Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(TankDestroyed)));

		Assert.Same(map.EnemyTank, map.CurrentTank);
		Assert.Equal(Balance.CurrentBalance.InitialTankFuel + map.EnemyTank.FuelModifier, map.EnemyTank.Fuel);
		// The wide view over the planet is taken at once, then the camera closes in on the enemy.
		Engine.Frame();
		Assert.InRange(GameCamera.Instance.Position.Absolute, 0f, 1f);
		Frames(40);
		Assert.Equal(LanguageManager.Instance.Text[LanguageManager.PlayerCameText].Replace("[NAME]", "Hermenegilda"), text.text);
		Frames(100);

		Assert.True(finished);
		Assert.False(UserInput.Instance.IsEnabled);
		Assert.False(MainMenuManager.Instance.Menus["Summary"].IsActive);
	}

	[Fact]
	public void SummarySharesTheRankOverASpecialShotOverAKillOverAHitAndOnlyThePlayersOwnNews()
	{
		Battle();
		Transform summary = MainMenuManager.Instance.Menus["Summary"].transform;
		Func<string> shown = () =>
		{
			GameGui.Instance.Windows.ShowSummary(true);
			string text = summary.FindChild("Buttons").renderer.enabled ? summary.FindChild("ShareBackground/ShareText").GetComponent<tk2dTextMesh>().text : null;
			GameGui.Instance.Windows.ShowSummary(false);
			return text;
		};
		Func<int, string> news = id => LanguageManager.Instance.Text[id].Split('[')[0];

		// Nothing to share: the share panel stays hidden.
		Assert.Null(shown());
		Summary.ChangeShareState(ShareState.HIT);
		Assert.StartsWith(news(310), shown());
		Summary.ChangeShareState(ShareState.KILL);
		Assert.StartsWith(news(308), shown());
		// Another round: a special shot's news is kept over a hit and over its kill.
		typeof(Summary).GetField("shareState", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, ShareState.NONE);
		Summary.ChangeShareState(ShareState.SPECIAL);
		Summary.ChangeShareState(ShareState.HIT);
		Summary.ChangeShareState(ShareState.KILL);
		Assert.StartsWith(news(309), shown());
		map.CurrentTank = map.EnemyTank;
		Summary.ChangeShareState(ShareState.HIT);
		Assert.StartsWith(news(309), shown());
		Summary.ChangeShareState(ShareState.RANK);
		map.CurrentTank = map.PlayerTank;
		Summary.ChangeShareState(ShareState.KILL);
		Assert.StartsWith(news(312), shown());
	}

	[Fact]
	public void RandomPlayerChosenOnTheFinalScreenIsInvitedAndTheBattleStartsWhenTheServerAllowsTheMove()
	{
		OfferOpponents();
		new GameObject("WorldScene").AddComponent<Scene>();

		Press("FinalScreen", "Enemy3");
		Assert.Equal("last", GameManager.CurrentEnemy.Name);
		SFSObject invited = new SFSObject();
		invited.PutByte("s", 0);
		SFSObject friend = new SFSObject();
		friend.PutUtfString("u", "random1-uuid");
		invited.PutSFSObject("d", friend);
		SFSAPIExtensionResponses.onRequestResponse(RequestType.REQUEST_INVITE_FRIEND, SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR, invited);
		Frames(3);
		Assert.Equal("random1", GameManager.CurrentEnemy.Name);
		Assert.Null(SceneManager.Instance.CurrentSceneName);
		SFSObject allowed = new SFSObject();
		allowed.PutByte("m", 1);
		SFSAPIExtensionResponses.onRequestResponse(RequestType.REQUEST_START_GAME, SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR, allowed);
		Frames(3);

		Assert.Equal("WorldScene", SceneManager.Instance.CurrentSceneName);
		Assert.False(Loading.Instance.IsEnabled);
	}

	[Theory]
	[InlineData(2, 141)]
	[InlineData(10, 418)]
	public void LevelUpNamesTheRewardOfTheNewRankAndTheNextOneUpToTheLastRank(int rank, int reward)
	{
		Battle();
		MakeLevelUp();
		SetOffline(false);
		CurrentPlayer.Experience = GameHelper.GetMinimalExpForRank(rank) - Balance.CurrentEconomicBalance.ExperiencePerRound;

		GameGui.Instance.Windows.ShowLevelUp(true);

		Transform frame = MainMenuManager.Instance.Menus["LevelUp"].transform.FindChild("Frame");
		Assert.Equal(LanguageManager.Instance.Text[289].Replace("[REWARD]", LanguageManager.Instance.Text[reward]), frame.FindChild("Unlocked").GetComponent<tk2dTextMesh>().text);
		string next = rank < 10 ? LanguageManager.Instance.Text[290].Replace("[NEXTREWARD]", LanguageManager.Instance.Text[49]).LineBreaks(40) + "\n\n\n" : LanguageManager.Instance.Text[328];
		Assert.Equal(next, frame.FindChild("Next").GetComponent<tk2dTextMesh>().text);
		Assert.False(frame.FindChild("Claim").gameObject.active);
	}

	#region Helpers

	/// <summary>
	/// Online, after a round: one friend waits for the player, one plays, the last opponent is the
	/// current enemy, one player was invited and the server previews two random players; then the
	/// final screen is shown.
	/// </summary>
	private FinalScreen OfferOpponents()
	{
		Battle(() =>
		{
			CurrentPlayer.Bonus.MarkTBonusAsAwarded(TankBonus.Type.Login);
			SetOffline(false);
			Friend("waiting", GameTurn.MyTurn);
			Friend("playing", GameTurn.EnemyTurn);
			GameManager.InitializeGameWithEnemy(Friend("last", GameTurn.EnemyTurn));
		});
		FinalScreen screen = (FinalScreen)MainMenuManager.Instance.Menus["FinalScreen"].EventCallback;
		screen.AddInvitedEnemy(new TankPlayer(new SFSAPIFriend("invited-uuid", "invited", null)));
		// One friend is waiting, so two random players are asked for.
		SFSObject reply = new SFSObject();
		reply.PutByte("p", (byte)ServerStatus.ON);
		SFSArray players = new SFSArray();
		foreach (string nick in new[] { "random1", "random2" })
		{
			SFSObject player = new SFSObject();
			player.PutUtfString("u", nick + "-uuid");
			player.PutUtfString("n", nick);
			SFSObject item = new SFSObject();
			item.PutSFSObject("d", player);
			players.AddSFSObject(item);
		}
		reply.PutSFSArray("pf", players);
		SFSAPIExtensionResponses.onRequestResponse(RequestType.REQUEST_PREVIEW_RANDOM, SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR, reply);
		GameGui.Instance.Windows.ShowFinalScreen(true);
		return screen;
	}

	/// <summary>
	/// A friend in the friend list whose game is at the given turn.
	/// </summary>
	private static TankPlayer Friend(string nick, GameTurn turn)
	{
		SFSAPIFriend friend = new SFSAPIFriend(nick + "-uuid", nick, null);
		SFSAPIData.FriendList[friend.UUID] = friend;
		TankPlayer player = new TankPlayer(friend);
		player.Game.Turn = turn;
		return player;
	}

	/// <summary>
	/// The battle scene after the map loaded, offline: managers, game and menu cameras, the map of
	/// GameScene.MakeBattlefield with a sky, the game GUI and the end-of-round menus.
	/// </summary>
	private void Battle(Action beforeStart = null)
	{
		SetOffline(true);
		MakeClient();
		new GameObject("ServerTimer").AddComponent<ServerTimer>();
		CurrentPlayer.Initialize(null);
		GameManager.InitializeGameWithEnemy(TankPlayer.CreateRandom());
		new GameObject("Scheduler").AddComponent<Scheduler>();
		new GameObject("AssetQualityManager").AddComponent<AssetQualityManager>();
		MakeMenuManagers();

		map = MakeBattlefield();
		foreach (Tank tank in new[] { map.PlayerTank, map.EnemyTank })
		{
			Part(tank.gameObject, "Collider/ColliderBody").AddComponent<SphereCollider>();
			Part(tank.gameObject, "Smoke").AddComponent<EllipsoidParticleEmitter>();
			// Where AfterCreate (the whole tank prefab with its animations) finds the barrel's head.
			typeof(Tank).GetField("head", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(tank, Part(tank.gameObject, "Head").transform);
			Part(tank.gameObject, "Collider/Trigger").AddComponent<SphereCollider>().isTrigger = true;
			Part(tank.gameObject, "Collider/Trigger").AddComponent<WorldObjectTrigger>();
		}
		GameObject camera = new GameObject("GameCamera");
		camera.AddComponent<Camera>().orthographic = true;
		camera.AddComponent<GameCamera>();
		// The sky turns with the camera (Battle2Tests makes it whole); here it stands still.
		Environment sky = new GameObject("Environment").AddComponent<Environment>();
		sky.MoveSun = false;
		sky.MoveClouds = false;
		sky.Sun = new GameObject("Sun").AddComponent<Sun>();
		foreach (string part in new[] { "Eyes", "Mouth", "Eyes/EyeLeft/EyeLeftAnimation", "Eyes/EyeRight/EyeRightAnimation" })
		{
			Part(sky.Sun.gameObject, part).AddComponent<tk2dAnimatedSprite>();
		}
		Part(sky.Sun.gameObject, "Eyes/EyeLeft/EyeLeftAnimation").AddComponent<RandomAnimationPlay>();
		Part(sky.Sun.gameObject, "Eyes/EyeRight/EyeRightAnimation").AddComponent<RandomAnimationPlay>();
		foreach (string part in new[] { "Eyes/TearLeft", "Eyes/TearRight", "Mouth/Zzz1", "Mouth/Zzz2", "Mouth/Zzz3" })
		{
			Part(sky.Sun.gameObject, part).AddComponent<tk2dSprite>();
		}
		typeof(Environment).GetField("background", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(sky, new GameObject("Background"));
		typeof(Map).GetProperty("Environment").SetValue(map, sky);

		MakeGameGuiMenu();
		MakeSummary();
		MakeFinalScreen();
		MakeEndOfBattle();
		if (beforeStart != null)
		{
			beforeStart();
		}
		Engine.Frame();
		// The world scene opens on the game GUI (it moves the options menu to its layer).
		new GameObject("OptionsMenu");
		MainMenuManager.Instance.SetActiveMenu("GameGui");
	}

	/// <summary>
	/// The summary: the share panel with its Twitter and Facebook buttons, the chat window and OK.
	/// </summary>
	private static void MakeSummary()
	{
		GameObject menu = Menu("Summary");
		Part(menu, "ShareBackground");
		Part(menu, "ShareBackground/ShareText").AddComponent<tk2dTextMesh>();
		Part(menu, "ShareBackground/ChatWindow/ChatText").AddComponent<InputField>();
		Part(menu, "ShareBackground/ChatWindow/RewardGold").AddComponent<tk2dTextMesh>();
		Part(menu, "ShareBackground/ChatWindow/RewardIcon").AddComponent<tk2dSprite>();
		Part(menu, "Buttons");
		foreach (string name in new[] { "Twitter", "Facebook" })
		{
			Button(menu, name + "Button");
			Part(menu, name + "Button/RewardGold").AddComponent<tk2dTextMesh>();
			Part(menu, name + "Button/RewardIcon").AddComponent<tk2dSprite>();
			Part(menu, name + "Button/RewardBackground").AddComponent<tk2dSprite>();
			Part(menu, name + "Button/" + name + "Icon").AddComponent<tk2dSprite>();
		}
		Button(menu, "OkButton");
		menu.AddComponent<Summary>();
	}

	/// <summary>
	/// The final screen: the banner, three opponent slots and the lobby button.
	/// </summary>
	private static void MakeFinalScreen()
	{
		GameObject menu = Menu("FinalScreen");
		Part(menu, "BannerButton/Text1").AddComponent<tk2dTextMesh>();
		Part(menu, "BannerButton/Text2").AddComponent<tk2dTextMesh>();
		Part(menu, "BannerButton/BannerBackground").AddComponent<tk2dSprite>();
		Part(menu, "BannerButton/Icon").AddComponent<tk2dSprite>();
		for (int i = 1; i <= 3; i++)
		{
			GameObject slot = Button(menu, "Enemy" + i);
			Part(slot, "AvatarFrame").AddComponent<tk2dSprite>();
			Part(slot, "AvatarFrame/Avatar");
			foreach (string text in new[] { "Name", "Title", "Play" })
			{
				Part(slot, text).AddComponent<tk2dTextMesh>();
			}
		}
		Button(menu, "LobbyButton");
		menu.AddComponent<FinalScreen>();
	}

	/// <summary>
	/// The result screen with both players on its bar, and the wreck and banner prefabs the map
	/// shows before it.
	/// </summary>
	private static void MakeEndOfBattle()
	{
		GameObject menu = Menu("EndOfBattle");
		Part(menu, "ResultBar").AddComponent<tk2dSprite>();
		foreach (string text in new[] { "Player/Name", "Enemy/Name", "ResultText", "VS" })
		{
			Part(menu, "ResultBar/" + text).AddComponent<tk2dTextMesh>();
		}
		Part(menu, "ResultBar/Player/Avatar");
		Part(menu, "ResultBar/Enemy/Avatar");
		Button(menu, "OkButton");
		menu.AddComponent<EndOfBattle>();

		GameObject wreck = Prefab("Prefabs/WorldObjects/TankDestroyed");
		wreck.AddComponent<TankDestroyed>();
		Part(wreck, "DestructionAnimation").AddComponent<tk2dAnimatedSprite>();
		Part(wreck, "TankDestroyedAnimation");
		Part(wreck, "Spring");
		Part(wreck, "Gear");
		GameObject banner = Prefab("Prefabs/WorldObjects/VictoryDefeatTransparent");
		banner.AddComponent<VictoryDefeat>();
		Part(banner, "Ribbon").AddComponent<tk2dAnimatedSprite>();
		foreach (string part in new[] { "LeftWing", "RightWing", "Crown", "Skull", "Transparent", "LeftLine", "RightLine" })
		{
			Part(banner, part).AddComponent<tk2dSprite>();
		}
		Part(banner, "Transparent/Text").AddComponent<tk2dTextMesh>();
	}

	/// <summary>
	/// The level-up panel: the previous, new and next rank with their rewards, and the claim button.
	/// </summary>
	private static void MakeLevelUp()
	{
		GameObject menu = Menu("LevelUp");
		for (int i = 1; i <= 3; i++)
		{
			Part(menu, "Frame/Unlock" + i).AddComponent<tk2dSprite>();
			Part(menu, "Frame/Level" + i + "/Num").AddComponent<tk2dTextMesh>();
		}
		foreach (string text in new[] { "Next", "Rank", "Unlocked" })
		{
			Part(menu, "Frame/" + text).AddComponent<tk2dTextMesh>();
		}
		Part(menu, "Frame/Claim");
		Button(menu, "OkButton");
		menu.AddComponent<LevelUp>();
		Engine.Frame();
	}

	/// <summary>
	/// A drop-down menu of the battle: its window (background grid, title) sized by
	/// VerticalButtonsWindow.
	/// </summary>
	private static GameObject Menu(string name)
	{
		GameObject menu = MakeMenu(name);
		GameObject window = Part(menu, "ResizableMenuWindow");
		window.SetActive(false);
		GridTexture grid = Part(window, "Background").AddComponent<GridTexture>();
		grid.RowHeights = new[] { 0.2f, 0.2f, 0.2f, 0.2f, 0.2f };
		grid.UVy = new[] { 1f, 0.8f, 0.6f, 0.4f, 0.2f, 0f };
		VerticalButtonsWindow buttons = window.AddComponent<VerticalButtonsWindow>();
		buttons.Background = grid;
		buttons.textMesh = Part(window, "Title").AddComponent<tk2dTextMesh>();
		buttons.RowsForTitle = new[] { 1 };
		buttons.Buttons = new GameObject[0];
		window.SetActive(true);
		return menu;
	}

	private static GameObject Button(GameObject menu, string name)
	{
		GameObject button = Part(menu, name);
		button.AddComponent<tk2dSprite>();
		button.AddComponent<ProcedurallyAnimatedButton>();
		return button;
	}

	/// <summary>
	/// A click released on the element, as its menu hands it on.
	/// </summary>
	private static void Press(string menu, string element)
	{
		TouchMenuManager manager = MainMenuManager.Instance.Menus[menu];
		manager.EventCallback.OnMenuEvent(manager.Elements[element], Click());
	}

	#endregion
}
