using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Sfs2X.Entities.Data;
using UnityEngine;
using Xunit;

/// <summary>
/// More battle jobs as the program joins them: the game camera's transitions and following, a
/// grenade's flight and burst breaking a stone, a mine's fuse, the fires burning out round by round
/// and the bonus flags of the profile. The battle's camera, sky, shells and scenery are prefabs, so
/// they are made here as the prefabs hold them (the parts the code finds by name), on the loaded map
/// of GameScene.MakeBattlefield.
/// </summary>
public class Battle2Tests : GameScene
{
	[Fact]
	public void CameraTurnsMovesAndZoomsToItsTargetTogetherThenCallsBack()
	{
		Map map = MakeBattleScene();
		GameCamera camera = GameCamera.Instance;
		camera.SetCameraImmediately(Complex.Zero, 0f, Balance.CurrentBalance.MinCameraSize);
		int finished = 0;

		camera.SetCamera(new Complex(2f, 1f), 1f, Balance.CurrentBalance.MaxCameraSize, () => finished++);
		Frames(3);
		Assert.Equal(0, finished);
		Assert.InRange(camera.Scale, Balance.CurrentBalance.MinCameraSize + 0.1f, Balance.CurrentBalance.MaxCameraSize - 0.1f);
		Frames(60);

		Assert.Equal(1, finished);
		Assert.Equal(2f, camera.Position.Real, 3);
		Assert.Equal(1f, camera.Position.Imaginary, 3);
		Assert.Equal(1f, camera.Rotation, 3);
		Assert.Equal(Balance.CurrentBalance.MaxCameraSize, camera.Scale);
		Assert.Equal(new Vector3(2f, 1f, -10f) + map.Planet.transform.position, camera.transform.position);
		// The sky turns with the camera.
		Assert.Equal(57.3f, map.Environment.Sun.transform.localEulerAngles.z, 1);
	}

	[Fact]
	public void FollowedObjectIsChasedOnlyOutsideTheMiddleOfTheViewAndZoomStopsAtItsLimit()
	{
		MakeBattleScene();
		GameCamera camera = GameCamera.Instance;
		camera.SetCameraImmediately(Complex.Zero, 0f, 10f);
		GameObject shell = new GameObject("Shell");
		shell.transform.position = new Vector3(0.5f, 0.5f, 0f);

		camera.Follow(shell, 30f, 10f, 20f, 8f, -1f);
		Frames(3);

		Assert.Equal(0f, camera.Position.Absolute);
		Assert.Equal(8f, camera.Scale);

		// Out of the middle of the view it is chased, faster each step, until it is back in the middle
		// (a fifth of the view's height of 16 from the centre).
		shell.transform.position = new Vector3(0f, 20f, 0f);
		Frames(2);
		Assert.InRange(camera.Position.Imaginary, 0.5f, 10f);
		Frames(40);
		Assert.InRange(camera.Position.Imaginary, 16.8f, 17.5f);
		Assert.Equal(0f, camera.Position.Real, 3);

		camera.StopFollowing();
		shell.transform.position = new Vector3(0f, 40f, 0f);
		Frames(3);
	}

	[Fact]
	public void GrenadeFliesBurstsBesideAStoneAndBreaksIt()
	{
		Map map = MakeBattleScene();
		Balance.CurrentBalance.BulletOrbitTime = 0.5f;
		GameObject stonePrefab = Prefab("Prefabs/WorldObjects/Stone1");
		stonePrefab.AddComponent<SphereCollider>();
		stonePrefab.AddComponent<Stone>();
		tk2dSpriteCollectionData art = Child(stonePrefab, "Art").AddComponent<tk2dSpriteCollectionData>();
		art.spriteDefinitions = new[] { new tk2dSpriteDefinition { name = "stone1_1" }, new tk2dSpriteDefinition { name = "stone1_2" } };
		Child(stonePrefab, "Sprite").AddComponent<tk2dSprite>().collection = art;
		Stone stone = (Stone)CreateObject(map, new StoneData { Life = 1, Position = Mathf.PI / 2f });
		GameObject grenadePrefab = Prefab("Prefabs/Bullets/GrenadeRegularShotBullet");
		grenadePrefab.AddComponent<Rigidbody>();
		grenadePrefab.AddComponent<SphereCollider>();
		grenadePrefab.AddComponent<GrenadeRegularShotBullet>();
		Child(grenadePrefab, "Sprite").AddComponent<tk2dSprite>();
		List<string> events = new List<string>();

		// Dropped just above the stone; it misses everything and bursts when its time is up.
		Bullet grenade = GrenadeRegularShotBullet.Create(new Vector3(0f, 9f, 0f), Vector3.zero);
		grenade.OnExplosion += b => events.Add("explosion " + Time.time.ToString("0.0"));
		grenade.OnFinish += b => events.Add("finish");
		Frames(10);
		Assert.InRange(grenade.transform.position.y, 7f, 8.9f);
		Assert.Empty(events);
		Frames(10);

		Assert.Equal(new[] { "finish", "explosion 0.5" }, events);
		Assert.True(grenade == null);
		Assert.NotNull(GameCamera.Instance.GetComponent<iTween>());
		// The stone shakes, then loses its last life: broken sprite, no collider.
		Assert.Equal(1f, stone.Life);
		Frames(20);
		Assert.Equal(0f, stone.Life);
		Assert.False(stone.collider.enabled);
		Assert.Equal("stone1_2", stone.transform.FindChild("Sprite").GetComponent<tk2dSprite>().GetCurrentSpriteDef().name);
	}

	[Fact]
	public void MineTouchedByATankExplodesAfterItsFuseAndLeavesTheMap()
	{
		Map map = MakeBattleScene();
		GameObject prefab = Prefab("Prefabs/Effects/MineObstacle");
		prefab.AddComponent<SphereCollider>().isTrigger = true;
		prefab.AddComponent<Mine>();
		prefab.AddComponent<WorldObjectTrigger>();
		Child(prefab, "MineAnimation").AddComponent<tk2dAnimatedSprite>();
		Mine mine = (Mine)CreateObject(map, new MineData { Life = 1, Position = 0.7f });
		// The enemy drives onto it, close to the player.
		map.CurrentTank = map.EnemyTank;
		map.EnemyTank.MoveToPositionImmediately(0.8f);
		Collider body = Child(map.EnemyTank.gameObject, "Collider").AddComponent<SphereCollider>();

		mine.GetComponent<WorldObjectTrigger>().OnTriggerEnter(body);
		Frames(90);
		mine.GetComponent<WorldObjectTrigger>().OnTriggerEnter(body);
		Frames(85);
		Assert.Contains(mine, map.GetAllWorldObjects());
		Assert.False(Mine.isTankHittedAfterShot);
		Frames(10);

		Assert.DoesNotContain(mine, map.GetAllWorldObjects());
		Assert.True(mine == null);
		Assert.True(Mine.isTankHittedAfterShot);
		// Only the player's own mines are counted.
		Assert.Equal(0, Mine.activatedMines);
	}

	[Fact]
	public void FiresBurnOutOneLifeARoundAndLeaveTheMap()
	{
		Map map = MakeBattlefield();
		Fire dying = MakeFire(map, 1f);
		Fire burning = MakeFire(map, 2f);

		map.DecreaseFireLife();

		Assert.True(dying == null);
		Assert.Equal(new[] { burning }, map.GetAllWorldObjects().OfType<Fire>());
		Assert.Equal(1f, burning.Life);
	}

	[Fact]
	public void BonusFlagsAreKeptBitByBitInTheProfile()
	{
		SetOffline(true);
		new GameObject("SFSAPI").AddComponent<SFSAPICoreInternal>();
		new GameObject("ServerTimer").AddComponent<ServerTimer>();
		CurrentPlayer.Initialize(null);
		TankBonus bonus = CurrentPlayer.Bonus;

		bonus.MarkTBonusAsAwarded(TankBonus.Type.GetFKD);
		bonus.MarkTBonusAsAwarded(TankBonus.Type.RateGame);
		bonus.MarkTBonusAsAwarded(TankBonus.Type.Login);
		bonus.UnmarkTBonus(TankBonus.Type.Login);

		SFSObject profile = (SFSObject)PlayerData.GetValue(null);
		Assert.Equal(new byte[] { 0x12 }, profile.GetByteArray("n").Bytes);
		TankBonus read = new TankBonus(profile);
		Assert.True(read.WasBonusAwarded(TankBonus.Type.GetFKD));
		Assert.True(read.WasBonusAwarded(TankBonus.Type.RateGame));
		Assert.False(read.WasBonusAwarded(TankBonus.Type.Login));
		Assert.False(read.WasBonusAwarded(TankBonus.Type.ConnectToFacebook));
	}

	#region Helpers

	/// <summary>
	/// A map object made from its data as the map loads it.
	/// </summary>
	private static WorldObject CreateObject(Map map, WorldObjectData data)
	{
		typeof(Map).GetMethod("CreateObject", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(map, new object[] { data });
		return map.GetAllWorldObjects().Last();
	}

	private static Fire MakeFire(Map map, float life)
	{
		Fire fire = new GameObject("Fire").AddComponent<Fire>();
		fire.SetLifeImmediately(life);
		map.AddWorldObject(fire);
		return fire;
	}

	#endregion
}
