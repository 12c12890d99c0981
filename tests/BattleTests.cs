using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Sfs2X.Entities.Data;
using UnityEngine;
using Xunit;

/// <summary>
/// The battle's jobs as the program joins them: the player's turn recorded from the simulator's
/// events, saved by the summary and sent through the server to the friend, whose provider replays
/// it; the simulator playing the opponent's queued moves in turn; the offline bot's and the
/// tutorial's move queues built by the battle scene; a new map; the login bonus; the weapon timers.
/// The battle's menus, tanks, planet scenery and bullets are prefabs, so the field is made here as
/// the loaded map holds it: a planet, two tanks and the managers.
/// </summary>
public class BattleTests : GameScene
{
	public BattleTests()
	{
		// As the scenes hold them: the SmartFox client and its request queue.
		MakeClient();
		new GameObject("ServerTimer").AddComponent<ServerTimer>();
		new GameObject("Scheduler").AddComponent<Scheduler>();
		// Only the battle's own handlers listen (menus of earlier tests are gone).
		SFSAPIExtensionResponses.onRequestResponse = Record;
	}

	[Fact]
	public void PlayersTurnIsSavedSentThroughTheServerAndReplayedByTheFriend()
	{
		new GameObject("SceneManager").AddComponent<SceneManager>();
		string[][] accounts = SendTurnToNewFriend(map =>
		{
			// The player drives first.
			map.PlayerTank.MoveToPositionImmediately(0.8f);
			map.PlayerTank.SetFuelImmediately(20f);
			GameManager.DataToSynchronize.CashToSynchronize = 7;
		});
		string[] friend = accounts[0], me = accounts[1];

		Assert.False(GameManager.DataToSynchronize.HasDataToSynchronize);
		Assert.Equal(7, CurrentPlayer.Cash);
		Assert.False(CurrentPlayer.WeaponsTimer.CanWeaponBeUsed(MoveType.SniperShot));

		// The friend loads the lobby and starts the battle on the moves the server kept.
		Logout();
		LoginAndLoadFriends(friend);
		TankPlayer enemy = new TankPlayer(SFSAPIData.FriendList[me[0]]);
		ServerDataProvider replay = new ServerDataProvider();
		replay.InitMoves(enemy.Game.MoveRawData);
		replay.InitMap(enemy.Game.MapRawData);

		Assert.Equal(GameTurn.MyTurn, enemy.Game.Turn);
		List<Move> moves = Drain(replay);
		Assert.Equal(new[] { MoveType.ChangePlayer, MoveType.Drive, MoveType.SniperShot, MoveType.ChangePlayer }, moves.Select(m => m.MoveId));
		Assert.True(((ChangePlayer)moves[0]).IsInitialChange);
		Assert.False(((ChangePlayer)moves[0]).ChangeToPlayer);
		Drive drive = (Drive)moves[1];
		Assert.Equal(0.8f, drive.Position, 4);
		Assert.Equal(20f, drive.Fuel);
		Assert.Equal(33f, ((Shot)moves[2]).Angle);
		Assert.True(((ChangePlayer)moves[3]).ChangeToPlayer);
		Assert.Equal(2, replay.GetInitialMap().objects.OfType<TankData>().Count());
	}

	[Fact]
	public void TurnForAFriendWhoseGameIsNotStartedStaysPendingUntilTheServerTakesIt()
	{
		string[] friend = PlayAgainstNewFriend()[0];
		MakeBattlefield();
		Simulator simulator = new Simulator(new ServerDataProvider(), new UserDataProvider());
		GameManager.InitializeGameWithSimulator(simulator);
		simulator.OnMoveFinished(new ChangePlayer { ChangeToPlayer = true }, true);
		GameManager.DataToSynchronize.LastMoveServerTime = DateTime.Now;
		GameManager.SaveDataToSynchronize();
		// In the lobby the friend is as the server holds it: the game is not started there.
		new GameObject("SceneManager").AddComponent<SceneManager>();
		SFSAPIExtensionRequests.LoadFriendList();
		Await(RequestType.REQUEST_SYNCHRONIZE_FRIEND_LIST);
		Assert.Equal(GameTurn.NotSpecified, new TankPlayer(SFSAPIData.FriendList[friend[0]]).Game.Turn);
		bool? sent = null;

		GameManager.SynchronizeWithServer((success, code) => sent = success);
		// Until a reply ends it the turn stays pending: were the app closed now, the next login
		// would send it.
		Assert.True(GameManager.DataToSynchronize.HasDataToSynchronize);
		// The start times out (the queue is dropped and its listeners told): it is tried again.
		SFSAPIRequestQueue.Instance.ClearQueues();
		SFSAPIExtensionResponses.onRequestResponse(RequestType.REQUEST_START_GAME, SFSAPIExtensionResponses.ExtensionResponseErrorCode.TIMEOUT, new SFSObject());
		Assert.Null(sent);

		Assert.Equal(SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR, Await(RequestType.REQUEST_MAKE_MOVE).Code);
		Assert.True(sent);
		Assert.False(GameManager.DataToSynchronize.HasDataToSynchronize);
	}

	[Fact]
	public void SimulatorPlaysTheOpponentsQueuedMovesOneAfterAnother()
	{
		SetOffline(true);
		Map map = MakeBattlefield();
		map.CurrentTank = map.EnemyTank;
		map.EnemyTank.Fuel = 1f;
		// The opponent bought fuel and then waited for its mines, as GameManager recorded it.
		byte[] buyFuel = new BuyFuel().ToBytes();
		byte[] wait = new WaitMove { Time = 2f }.ToBytes();
		byte[] raw = new byte[] { 2 }.Concat(BitConverter.GetBytes(0)).Concat(buyFuel)
			.Concat(BitConverter.GetBytes(0)).Concat(wait).ToArray();
		DataProvider opponent = new OfflineDataProvider();
		opponent.InitMoves(raw);
		Simulator simulator = new Simulator(opponent, new UserDataProvider());
		List<string> events = new List<string>();
		simulator.OnMoveStarted += move => events.Add("start " + move.MoveId + " " + Time.time.ToString("0.0"));
		simulator.OnMoveFinished += (move, ok) => events.Add("end " + move.MoveId + " " + Time.time.ToString("0.0"));

		simulator.StartSimulation();
		Frames(15);
		Assert.Equal(1f, map.EnemyTank.Fuel);
		Frames(105);

		Assert.Equal(Balance.CurrentBalance.InitialTankFuel + map.EnemyTank.FuelModifier, map.EnemyTank.Fuel);
		Assert.Equal(new[] { "start BuyFuel 0.0", "end BuyFuel 1.0", "start Wait 1.0", "end Wait 3.0" }, events);
	}

	[Fact]
	public void SimulatorFinishesTheOpponentsDriveWithNoRoomLeftToBurnItsFuel()
	{
		SetOffline(true);
		Map map = MakeBattleScene();
		ArmTank(map.PlayerTank);
		ArmTank(map.EnemyTank);
		MakeMenuManagers();
		MakeGameGuiMenu();
		map.CurrentTank = map.EnemyTank;
		// The opponent stands between the player's tank and a stone, 0.05 from each, and its drive
		// ends where it started with 1 fuel spent.
		map.PlayerTank.MoveToPositionImmediately(3.45f);
		Stone stone = new GameObject("Stone").AddComponent<Stone>();
		stone.gameObject.AddComponent<SphereCollider>();
		stone.MoveToPositionImmediately(3.55f);
		map.AddWorldObject(stone);
		byte[] drive = new Drive { Position = 3.5f, Fuel = map.EnemyTank.Fuel - 1f, Life = map.EnemyTank.TargetLife }.ToBytes();
		DataProvider opponent = new OfflineDataProvider();
		opponent.InitMoves(new byte[] { 1 }.Concat(BitConverter.GetBytes(0)).Concat(drive).ToArray());
		Simulator simulator = new Simulator(opponent, new UserDataProvider());
		bool finished = false;
		simulator.OnMoveFinished += (move, ok) => finished = true;

		simulator.StartSimulation();
		Frames(300, () => finished);

		Assert.True(finished);
		Assert.Equal(3.5f, map.EnemyTank.Position, 3);
	}

	[Fact]
	public void OfflineBotShootsOnceWithALifeBonusOnTheMap()
	{
		SetOffline(true);
		new GameObject("UserInput").AddComponent<UserInput>();
		WorldScene scene = new GameObject("WorldScene").AddComponent<WorldScene>();

		DataProvider bot = FirstProvider(scene);

		IndependentObjectData bonus = Assert.Single(bot.GetIndependentObjects());
		Assert.IsType<IndependentLifeData>(bonus);
		List<Move> moves = Drain(bot);
		Assert.Equal(new[] { MoveType.ChangePlayer, MoveType.BaseShot, MoveType.ChangePlayer }, moves.Select(m => m.MoveId));
		Assert.Equal(17.4f, ((Shot)moves[1]).Angle);
		Assert.Equal(56.2f, ((Shot)moves[1]).Power);
	}

	[Fact]
	public void TutorialQueuesItsStepsOnTheTutorialMap()
	{
		TutorialMode.ActivateTutorial();
		new GameObject("UserInput").AddComponent<UserInput>();
		WorldScene scene = new GameObject("WorldScene").AddComponent<WorldScene>();
		MapCreator creator = new GameObject("Map").AddComponent<MapCreator>();

		DataProvider tutorial = FirstProvider(scene);
		MapData map = creator.CreateTutorialMap();

		Assert.IsType<TutorialDataProvider>(tutorial);
		Assert.Equal(new[] { MoveType.TutorialBegin, MoveType.TutorialScale, MoveType.TutorialMove, MoveType.TutorialShop,
		                     MoveType.TutorialMove, MoveType.TutorialShot, MoveType.TutorialSpecialWeapons },
		             Drain(tutorial).Select(m => m.MoveId));
		TankData tank = Assert.Single(map.objects.OfType<TankData>());
		Assert.Equal(TankType.Tank1, tank.TankId);
		Assert.Single(map.objects.OfType<TreeData>());
		Assert.Single(map.objects.OfType<StoneData>());
		Assert.Single(map.objects.OfType<TowerData>());
	}

	[Fact]
	public void NewMapGivesEachSideItsChosenTankAndReachesTheFriendAsBytes()
	{
		// An offline game against a bot, as WorldScene.BeforeLoad starts it.
		SetOffline(true);
		TankPlayer bot = TankPlayer.CreateRandom();
		bot.ChoosenTank = TankType.Tank8;
		GameManager.InitializeGameWithEnemy(bot);
		CurrentPlayer.Initialize(null);
		CurrentPlayer.ChoosenTank = TankType.Tank3;
		MapCreator creator = new GameObject("Map").AddComponent<MapCreator>();

		MapData created = creator.CreateMap();
		MapData received = new MapData();
		received.InitWithBytes(created.ToBytes());

		// The same UUID rule as Map.RegisterTank: here tank 0 is the enemy's; offline the player
		// always drives Tank1.
		TankData[] tanks = received.objects.OfType<TankData>().OrderBy(t => t.TankNumber).ToArray();
		Assert.Equal(new[] { TankType.Tank8, TankType.Tank1 }, tanks.Select(t => t.TankId));
		Assert.Equal(Mathf.PI, CircleHelper.GetDistance(tanks[0].Position, tanks[1].Position), 3);
		Assert.All(tanks, t => Assert.Equal(Balance.CurrentBalance.InitialTankLife, t.Life));
		Assert.Equal(2, received.objects.OfType<BridgeData>().Count());
		Assert.Equal(created.objects.Select(o => o.GetType()), received.objects.Select(o => o.GetType()));
		Assert.Equal(created.objects.Select(o => o.Position), received.objects.Select(o => o.Position));
		Assert.Equal(1, GameManager.CurrentEnemy.Game.Version);
	}

	[Fact]
	public void LoginBonusIsCreditedOnceAndKeptByTheServer()
	{
		SetOffline(false);
		Register();
		InitializeCurrentPlayer();
		int cash = CurrentPlayer.Cash;
		bool finished = false;

		GameManager.SynchronizeLoginBonus(() => finished = true);
		Frames(200, () => finished);

		Assert.Equal(cash + Balance.CurrentEconomicBalance.GoldOnStart, CurrentPlayer.Cash);
		Assert.True(CurrentPlayer.Bonus.WasBonusAwarded(TankBonus.Type.Login));
		Assert.Same(PlayerData.GetValue(null), SFSAPIData.PlayerInfo);

		// A second login of the day is not paid again, and nothing is sent.
		Replies.Clear();
		finished = false;
		GameManager.SynchronizeLoginBonus(() => finished = true);
		Assert.True(finished);
		Assert.Equal(cash + Balance.CurrentEconomicBalance.GoldOnStart, CurrentPlayer.Cash);
		Frames(10);
		Assert.Empty(Replies);
	}

	[Fact]
	public void OfflineWeaponsStartPartlyChargedAndAChargeMakesOneReady()
	{
		SetOffline(true);
		CurrentPlayer.Initialize(null);
		WeaponTimer timer = CurrentPlayer.WeaponsTimer;

		// Sniper: 60 s at half charge; mega: 5000 s at 95 %.
		Assert.False(timer.CanWeaponBeUsed(MoveType.SniperShot));
		Assert.InRange(timer.GetWeaponChargePercent(MoveType.SniperShot), 0.49f, 0.51f);
		Assert.InRange(timer.GetWeaponChargePercent(MoveType.MegaShot), 0.94f, 0.96f);
		Assert.True(timer.CanWeaponBeUsed(MoveType.BaseShot));

		timer.ChargeWeapon(MoveType.MegaShot);

		Assert.True(timer.CanWeaponBeUsed(MoveType.MegaShot));
		Assert.Equal(1f, timer.GetWeaponChargePercent(MoveType.MegaShot));
		Assert.False(timer.CanWeaponBeUsed(MoveType.SniperShot));
	}

	#region Helpers

	private static DataProvider FirstProvider(WorldScene scene)
	{
		return (DataProvider)typeof(WorldScene).GetMethod("CreateFirstProvider", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(scene, null);
	}

	private static List<Move> Drain(DataProvider provider)
	{
		List<Move> moves = new List<Move>();
		for (Move move = provider.GetMove(); move != null; move = provider.GetMove())
		{
			moves.Add(move);
		}
		return moves;
	}

	#endregion
}
