using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Rules the battle rests on: a shell's splash damage by distance along the planet's surface with
/// the shooter's power, and the fuel a tank burns by the distance it drives.
/// </summary>
public class BattleRulesTests : IDisposable
{
	/// <summary>
	/// Stands in the splash range like any world object and keeps the damage it is told of.
	/// </summary>
	private class Target : WorldObject
	{
		public readonly List<float> Damage = new List<float>();

		public override WorldObjectData ToData()
		{
			return null;
		}

		public override void OnBulletExplosion(Bullet bullet, float power, float height)
		{
			Damage.Add(power);
		}
	}

	public BattleRulesTests()
	{
		Engine.Reset();
	}

	public void Dispose()
	{
		Balance.CurrentBalance.LoadDefaultBalance();
		Engine.Reset();
	}

	[Fact]
	public void SplashDamageFallsWithDistanceToTheFloorAndAddsTheShootersPower()
	{
		BalanceData balance = Balance.CurrentBalance;
		balance.BaseShotPowerMax = 40f;
		balance.BaseShotPowerMin = 4f;
		balance.BaseShotExplosionDistance = 0.4f;
		Map map = BattleTests.MakeBattlefield();
		map.PlayerTank.PowerModifier = 2f;
		Target near = MakeTarget(map, 1.1f);
		Target edge = MakeTarget(map, 1.39f);
		Target far = MakeTarget(map, 1.5f);

		// The player's shell bursts on the surface at angle 1.
		GameObject shell = new GameObject("BaseShotBullet");
		shell.AddComponent<Rigidbody>();
		BaseShotBullet bullet = shell.AddComponent<BaseShotBullet>();
		bullet.FindOwnerTank();
		shell.transform.position = Complex.FromPolar(map.Planet.Radius, 1f).ToVector3();
		typeof(Bullet).GetMethod("SendExplosionEvent", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(bullet, null);

		// (0.4 - 0.1) / 0.4 * 42 = 31.5; near the edge the floor 4 + 2 holds; beyond, nothing.
		Assert.Equal(31.5f, Assert.Single(near.Damage), 2);
		Assert.Equal(6f, Assert.Single(edge.Damage), 2);
		Assert.Empty(far.Damage);
	}

	[Fact]
	public void DrivenTankBurnsFuelByDistanceButNotBelowItsMinimum()
	{
		Balance.CurrentBalance.FuelBurning = 2f;
		Map map = BattleTests.MakeBattlefield();
		Tank tank = map.PlayerTank;
		tank.Fuel = 5f;
		bool arrived = false;

		// As DriveSimulator replays a drive: 0.5 -> 1.5 counterclockwise, an arc of 1.
		tank.MoveToPosition(1.5f, RotateDirection.Counterclockwise, 1f, t => arrived = true);
		Frames(40);

		Assert.True(arrived);
		Assert.Equal(1.5f, tank.Position, 3);
		Assert.Equal(3f, tank.Fuel, 1);

		// The enemy's recorded fuel is its floor while its drive is replayed.
		tank.MinFuel = 2.5f;
		tank.MoveToPosition(0.5f, RotateDirection.Clockwise, 1f, null);
		Frames(40);

		Assert.Equal(0.5f, tank.Position, 3);
		Assert.Equal(2.5f, tank.Fuel);
	}

	[Fact]
	public void AnimatedMoveAndDriveGoTheWayTheirDirectionNamesFrameByFrame()
	{
		Map map = BattleTests.MakeBattlefield();
		Tank tank = map.PlayerTank;
		tank.Fuel = 50f;
		bool arrived = false;

		// Counterclockwise is a rising angle (CircleHelper): 0.5 -> 1.5 closes the arc every frame.
		tank.MoveToPosition(1.5f, RotateDirection.Counterclockwise, 1f, t => arrived = true);
		float left = 1f;
		for (int i = 0; i < 60 && !arrived; i++)
		{
			Engine.Frame();
			float now = CircleHelper.GetDistance(tank.Position, 1.5f, RotateDirection.Counterclockwise);
			Assert.True(now < left, "frame " + i + ": " + now + " left after " + left);
			left = now;
		}
		Assert.True(arrived);
		Assert.Equal(1.5f, tank.Position, 3);

		// A drive the same way (Tank.StartMoving adds this transform) raises the angle too.
		TransformManager.Instance.AddTransform(tank.gameObject, new TankDriveTransform(1f, RotateDirection.Counterclockwise));
		Frames(3);
		Assert.Equal(1.6f, tank.Position, 2);
	}

	private static Target MakeTarget(Map map, float position)
	{
		Target target = new GameObject("Target").AddComponent<Target>();
		target.MoveToPositionImmediately(position);
		map.AddWorldObject(target);
		return target;
	}

	private static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
		{
			Engine.Frame();
		}
	}
}
