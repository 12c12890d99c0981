using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The battle's world objects as the program joins them: a seed shot planting a tree that grows out
/// of the planet, trees and towers losing life to bursts, a nuke dissolving obstacles, bridges broken
/// by a hit (but not under a tank) and splashing once broken, the balloons that give the tank that
/// shoots them life or money, and the refinery of the scenery. The objects are prefabs, so they are
/// made here as the prefabs hold them (the parts the code finds by name) on the battle scene of
/// GameScene.MakeBattleScene. The engine stand-in has no collision detection: where the game waits
/// for a contact, the test reports it to the shell as the engine would.
/// </summary>
public class WorldObjectsTests : GameScene
{
	[Fact]
	public void SeedComingToRestRollsToTheNearestFreePlaceWhereATreeGrowsOutOfThePlanet()
	{
		Map map = MakeBattleScene();
		ObstaclePrefab("Tree1", typeof(Tree), "tree1_1", "tree1_2", "tree1_3", "tree1_4");
		GameObject seedPrefab = Prefab("Prefabs/Bullets/SeedShotBullet");
		seedPrefab.AddComponent<Rigidbody>();
		seedPrefab.AddComponent<SphereCollider>();
		seedPrefab.AddComponent<SeedShotBullet>();
		Part(seedPrefab, "Sprite");
		List<string> events = new List<string>();

		// It lands 0.2 from the player's tank, too near for a tree (0.31).
		SeedShotBullet seed = SeedShotBullet.Create(OnSurface(0.7f, 0.15f), Vector3.zero);
		seed.OnFinish += b => events.Add("finish");
		Stop(seed, map.Planet.Radius);
		Frames(30);
		Assert.Empty(map.GetAllWorldObjects().OfType<Tree>());
		Frames(25);

		Tree tree = Assert.Single(map.GetAllWorldObjects().OfType<Tree>());
		Assert.Equal(0.81f, tree.Position, 2);
		Assert.Equal(3f, tree.Life);
		Assert.Equal("tree1_1", SpriteName(tree));
		Assert.InRange(Distance(map, tree), 4.5f, 8.5f);
		Assert.Empty(events);
		Frames(70);

		Assert.Equal(map.Planet.Radius, Distance(map, tree), 2);
		Assert.Equal(new[] { "finish" }, events);
		Assert.True(seed == null);
	}

	[Fact]
	public void GrenadeBurstsSetATreeOnFireAndTakeALifeFromItAndATowerUntilTheTreeFalls()
	{
		Map map = MakeBattleScene();
		GameObject fire = Prefab("Prefabs/Effects/Fire");
		fire.AddComponent<FireParticleBehaviour>();
		Part(fire, "Flames", typeof(EllipsoidParticleEmitter));
		ObstaclePrefab("Tree1", typeof(Tree), "tree1_1", "tree1_2", "tree1_3", "tree1_4");
		TowerPrefab();
		Tree tree = (Tree)CreateObject(map, new TreeData { Life = 3, Position = Mathf.PI / 2f });
		Tower tower = (Tower)CreateObject(map, new TowerData { Life = 4, Position = Mathf.PI / 2f + 0.3f });

		Burst(map, Mathf.PI / 2f + 0.15f);

		Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(FireParticleBehaviour)).Cast<FireParticleBehaviour>());
		Assert.Equal(2f, tree.Life);
		Assert.Equal("tree1_2", SpriteName(tree));
		Assert.Equal(3f, tower.Life);
		Assert.Equal("tower1_2", SpriteName(tower));
		Assert.False(tower.transform.FindChild("ElectricityAnimation").GetComponent<RandomAnimationPlay>().ShouldPlayAnimation);
		Assert.True(tree.transform.FindChild("Collider").collider.enabled);

		Burst(map, Mathf.PI / 2f + 0.15f);
		Burst(map, Mathf.PI / 2f + 0.15f);

		// Burnt down: the last frame, no colliders, nothing for a new tree to keep clear of.
		Assert.Equal(0f, tree.Life);
		Assert.Equal("tree1_4", SpriteName(tree));
		Assert.False(tree.transform.FindChild("Collider").collider.enabled);
		Assert.False(tree.transform.FindChild("Sprite").collider.enabled);
		Assert.True(map.CanTreeBePlacedOnPosition(Mathf.PI / 2f));
		Assert.Equal(1f, tower.Life);
		Assert.Equal("tower1_4", SpriteName(tower));
		Assert.True(tower.collider.enabled);
	}

	[Fact]
	public void NukeDissolvesTheWallTowerAndTreeInItsRangeAndTheyLeaveTheMapWithTheTreesFire()
	{
		Map map = MakeBattleScene();
		GameObject fire = Prefab("Prefabs/Effects/Fire");
		fire.AddComponent<FireParticleBehaviour>();
		ObstaclePrefab("Tree1", typeof(Tree), "tree1_1", "tree1_2", "tree1_3", "tree1_4");
		ObstaclePrefab("Wall1", typeof(Wall), "wall1_1", "wall1_2", "wall1_3");
		TowerPrefab();
		Tree tree = (Tree)CreateObject(map, new TreeData { Life = 3, Position = 1.6f });
		Obstacle[] obstacles = { tree, CreateObject(map, new WallData { Life = 2, Position = 1.3f }) as Obstacle, CreateObject(map, new TowerData { Life = 4, Position = 2f }) as Obstacle };
		Burst(map, 1.6f);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(FireParticleBehaviour)));
		GameObject nukePrefab = BulletPrefab("NukeShotBullet", typeof(NukeShotBullet));
		Prefab("Prefabs/Effects/NukeSmokeParticle");
		Engine.Assets["Low/Materials/DisintegrationMaterialObstacle"] = new Material((Shader)null);
		// Its blast reaches the three obstacles, not the tanks.
		Balance.CurrentBalance.NukeShotExplosionDistance = 0.6f;

		Hit(NukeShotBullet.Create(OnSurface(1.6f, 0.3f), Vector3.zero, 0f), map.Planet.collider);
		Frames(60);
		Assert.Equal(obstacles.Length + 2, map.GetAllWorldObjects().Length);
		Frames(40);

		Assert.Equal(new WorldObject[] { map.PlayerTank, map.EnemyTank }, map.GetAllWorldObjects());
		Assert.All(obstacles, obstacle => Assert.True(obstacle == null));
		Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(FireParticleBehaviour)));
	}

	[Fact]
	public void BridgeIsBrokenByAHitOnlyWithNoTankOnItAndThenSwallowsShellsWithASplash()
	{
		Map map = MakeBattleScene();
		GameObject prefab = Prefab("Prefabs/WorldObjects/Bridge");
		prefab.AddComponent<Bridge>();
		tk2dSpriteCollectionData art = Child(prefab, "Art").AddComponent<tk2dSpriteCollectionData>();
		art.spriteDefinitions = new[] { "bridge1_afront", "bridge2_afront", "bridge2_bfront", "bridge2_aback", "bridge2_bback" }.Select(frame => new tk2dSpriteDefinition { name = frame }).ToArray();
		Part(prefab, "BridgeSprite", typeof(tk2dSprite), typeof(SphereCollider)).GetComponent<tk2dSprite>().collection = art;
		Part(prefab, "BridgeShadow", typeof(tk2dSprite)).GetComponent<tk2dSprite>().collection = art;
		Part(prefab, "BridgeWaterAnimation", typeof(tk2dAnimatedSprite));
		Part(prefab, "WaterSplash", typeof(tk2dAnimatedSprite));
		Part(prefab, "WaterCollider", typeof(SphereCollider));
		Part(prefab, "BridgeSprite/BridgeSpriteHD");
		Part(prefab, "BridgeShadow/BridgeShadowHD");
		BulletPrefab("BaseShotBullet", typeof(BaseShotBullet));
		BulletPrefab("NukeShotBullet", typeof(NukeShotBullet));
		Prefab("Prefabs/Effects/NukeSmokeParticle");
		Engine.Assets["Low/Materials/DisintegrationMaterialObstacle"] = new Material((Shader)null);
		Balance.CurrentBalance.NukeShotExplosionDistance = 0.2f;
		Bridge bridge = (Bridge)CreateObject(map, new BridgeData { CanBeDestroyed = true, Life = 1, Position = 3.4f });
		Collider deck = bridge.transform.FindChild("BridgeSprite").collider;
		Assert.Equal("bridge2_afront", bridge.transform.FindChild("BridgeSprite").GetComponent<tk2dSprite>().GetCurrentSpriteDef().name);

		// The enemy stands on it, out of the blast: the hit leaves it whole.
		map.EnemyTank.MoveToPositionImmediately(3.65f);
		Shoot(map, deck);
		Assert.Equal(1f, bridge.Life);
		// Nor does a nuke bursting on it (its blast short of the enemy): no dissolve starts.
		Hit(NukeShotBullet.Create(OnSurface(3.4f, 0.3f), Vector3.zero, 0f), map.Planet.collider);
		Frames(100);
		Assert.Null(deck.GetComponent<Dissolve>());
		Assert.Equal(1f, bridge.Life);

		map.EnemyTank.MoveToPositionImmediately(3.7f);
		Shoot(map, deck);
		Assert.Equal(0f, bridge.Life);
		Assert.Equal("bridge2_bfront", bridge.transform.FindChild("BridgeSprite").GetComponent<tk2dSprite>().GetCurrentSpriteDef().name);
		Assert.Equal("bridge2_bback", bridge.transform.FindChild("BridgeShadow").GetComponent<tk2dSprite>().GetCurrentSpriteDef().name);
		Assert.True(bridge.transform.FindChild("BridgeWaterAnimation").renderer.enabled);

		// After the shot the water stops tanks and shells; a shell into it splashes and is gone a
		// second later.
		map.BridgeCollidersEnabled(false, false);
		Collider water = bridge.transform.FindChild("WaterCollider").collider;
		Assert.True(water.enabled);
		List<string> events = new List<string>();
		Bullet shell = BaseShotBullet.Create(OnSurface(3.4f, 1f), Vector3.zero);
		shell.OnExplosion += b => events.Add("explosion");
		shell.OnFinish += b => events.Add("finish");
		Hit(shell, water);
		Assert.Equal(new[] { "explosion" }, events);
		Assert.True(bridge.transform.FindChild("WaterSplash").renderer.enabled);
		Frames(35);
		Assert.Equal(new[] { "explosion", "finish" }, events);
		Assert.False(bridge.transform.FindChild("WaterSplash").renderer.enabled);
		Assert.Equal(0f, bridge.Life);
	}

	[Theory]
	[InlineData(IndependentObjectType.Life)]
	[InlineData(IndependentObjectType.Money)]
	public void BalloonShotPopsAndItsGoodFliesToTheShooterHealingItOrLeavingTheEnemyWithoutCoins(IndependentObjectType type)
	{
		Map map = MakeBattleScene();
		string name = type == IndependentObjectType.Life ? "IndepenentLife" : "IndepenentMoney";
		GameObject prefab = Prefab("Prefabs/IndependentObjects/" + name);
		IndependentObject balloon = (IndependentObject)prefab.AddComponent(type == IndependentObjectType.Life ? typeof(IndependentLife) : typeof(IndependentMoney));
		balloon.Baloon = Part(prefab, "Baloon", typeof(tk2dAnimatedSprite));
		tk2dSpriteCollectionData art = Child(prefab, "Art").AddComponent<tk2dSpriteCollectionData>();
		art.spriteDefinitions = new[] { new tk2dSpriteDefinition { name = "balloon" }, new tk2dSpriteDefinition { name = "gold_icon" }, new tk2dSpriteDefinition { name = "heal_icon" } };
		balloon.VirtualGood = Part(prefab, "VirtualGood", typeof(tk2dSprite));
		balloon.VirtualGood.GetComponent<tk2dSprite>().collection = art;
		Part(prefab, "Collider", typeof(SphereCollider));
		BulletPrefab("BaseShotBullet", typeof(BaseShotBullet));
		IndependentObjectData data = type == IndependentObjectType.Life ? new IndependentLifeData() : (IndependentObjectData)new IndependentMoneyData();
		data.Position = 1.2f;
		map.CreateIndependentObjects(new List<IndependentObjectData> { data });
		IndependentObject shot = Assert.Single(map.GetAllIndependentObjects());
		// Life goes to any shooter; the enemy's shot at coins earns the player nothing.
		map.CurrentTank = type == IndependentObjectType.Life ? map.PlayerTank : map.EnemyTank;
		map.CurrentTank.SetLifeImmediately(30f);
		Engine.Frame();

		// The shell passes through it (its colliders are triggers during the player's shot).
		Bullet shell = BaseShotBullet.Create(shot.transform.position + Vector3.up, Vector3.zero);
		shell.OnTriggerEnter(shot.transform.FindChild("Collider").collider);
		Frames(6);
		Assert.Equal(type == IndependentObjectType.Life ? "heal_icon" : "gold_icon", shot.VirtualGood.GetComponent<tk2dSprite>().GetCurrentSpriteDef().name);
		Frames(150);

		Assert.Empty(map.GetAllIndependentObjects());
		Assert.True(shot == null);
		Assert.Equal(type == IndependentObjectType.Life ? 80f : 30f, map.CurrentTank.Life);
		Assert.Equal(0, GameManager.DataToSynchronize.CashToSynchronize);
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

	private static GameObject BulletPrefab(string name, Type type)
	{
		GameObject prefab = Prefab("Prefabs/Bullets/" + name);
		prefab.AddComponent<Rigidbody>();
		prefab.AddComponent<SphereCollider>();
		prefab.AddComponent(type);
		Part(prefab, "Sprite");
		return prefab;
	}

	/// <summary>
	/// A regular grenade comes to rest on the ground here and bursts; the shakes are let end.
	/// </summary>
	private static void Burst(Map map, float position)
	{
		if (Resources.Load("Low/Prefabs/Bullets/GrenadeRegularShotBullet") == null)
		{
			BulletPrefab("GrenadeRegularShotBullet", typeof(GrenadeRegularShotBullet));
		}
		Stop(GrenadeRegularShotBullet.Create(OnSurface(position, 0.1f), Vector3.zero), map.Planet.Radius);
		Frames(40);
	}

	/// <summary>
	/// A shell strikes this collider, as the engine reports the contact.
	/// </summary>
	private static void Hit(Bullet bullet, Collider collider)
	{
		((List<Collider>)typeof(Bullet).GetField("inCollision", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(bullet)).Add(collider);
		bullet.OnCollisionEnter(new Collision());
	}

	private static void Shoot(Map map, Collider target)
	{
		Hit(BaseShotBullet.Create(target.transform.position + target.transform.up, Vector3.zero), target);
		Frames(5);
	}

	/// <summary>
	/// An obstacle's prefab as the code reads it: its collider and script, the sprite (with its
	/// collider, its HD child and the named frames), and the collider child.
	/// </summary>
	private static GameObject ObstaclePrefab(string name, Type type, params string[] frames)
	{
		GameObject prefab = Prefab("Prefabs/WorldObjects/" + name);
		prefab.AddComponent<SphereCollider>();
		prefab.AddComponent(type);
		tk2dSpriteCollectionData art = Child(prefab, "Art").AddComponent<tk2dSpriteCollectionData>();
		art.spriteDefinitions = frames.Select(frame => new tk2dSpriteDefinition { name = frame }).ToArray();
		Part(prefab, "Sprite", typeof(tk2dSprite), typeof(SphereCollider)).GetComponent<tk2dSprite>().collection = art;
		Part(prefab, "Sprite/SpriteHD");
		Part(prefab, "Collider", typeof(SphereCollider));
		return prefab;
	}

	private static void TowerPrefab()
	{
		GameObject prefab = ObstaclePrefab("Tower1", typeof(Tower), "tower1_1", "tower1_2", "tower1_3", "tower1_4", "tower1_5");
		Part(prefab, "ElectricityAnimation", typeof(tk2dAnimatedSprite), typeof(RandomAnimationPlay));
	}

	/// <summary>
	/// The shell comes to rest at this distance from the planet's centre, as BouncingBullet.CheckStop
	/// reports it once the engine's contacts have stopped it.
	/// </summary>
	private static void Stop(BouncingBullet bullet, float distance)
	{
		typeof(BouncingBullet).GetMethod("BounceStop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(bullet, new object[] { distance, true });
	}

	private static Vector3 OnSurface(float position, float height)
	{
		return Complex.FromPolar(Map.Instance.Planet.Radius + height, position).ToVector3();
	}

	private static float Distance(Map map, Component component)
	{
		Vector3 offset = component.transform.position - map.Planet.transform.position;
		return new Vector2(offset.x, offset.y).magnitude;
	}

	private static string SpriteName(Component component)
	{
		return component.transform.FindChild("Sprite").GetComponent<tk2dSprite>().GetCurrentSpriteDef().name;
	}

	#endregion
}
