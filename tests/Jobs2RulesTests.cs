/*
 * Checks three rules without a menu scene: the old level a profile keeps across repeated
 * CurrentPlayer.Initialize calls, the bytes TankVirtualGoods writes into a profile object, and the
 * status ShopMenu's private CheckTankStatus returns for a tank, rank and old level. Each test
 * builds a profile SFSObject with Profile, puts it in SFSAPIData.PlayerInfo and initializes the
 * player from it. The constructor resets the engine, goes online and creates the singleton
 * components the player code uses. Dispose restores the offline flag and CurrentPlayer's private
 * static data, which Initialize replaces, and then resets again.
 */
using System;
using System.Reflection;
using Sfs2X.Entities.Data;
using Sfs2X.Util;
using UnityEngine;
using Xunit;

/// <summary>
/// Rules the profile and shop jobs rest on: the old rank a stored profile keeps, the purchase bits
/// of the virtual goods and the status the shop gives each tank.
/// </summary>
public class Jobs2RulesTests : IDisposable
{
	/// <summary>
	/// Private static field of CurrentPlayer; it is read before the tests run and written back in
	/// Dispose.
	/// </summary>
	private static readonly FieldInfo PlayerData = typeof(CurrentPlayer).GetField("data", BindingFlags.NonPublic | BindingFlags.Static);
	private readonly bool savedOffline = OfflineMode.IsOffline;
	/// <summary>
	/// Captured at construction, before any test calls Initialize, so that Dispose can put the
	/// earlier player back.
	/// </summary>
	private readonly object savedPlayerData = PlayerData.GetValue(null);

	public Jobs2RulesTests()
	{
		Engine.Reset();
		SetOffline(false);
		new GameObject("SFSAPI").AddComponent<SFSAPICoreInternal>();
		new GameObject("ServerTimer").AddComponent<ServerTimer>();
		new GameObject("SceneManager").AddComponent<SceneManager>();
	}

	public void Dispose()
	{
		SetOffline(savedOffline);
		PlayerData.SetValue(null, savedPlayerData);
		Engine.Reset();
	}

	[Fact]
	public void StoredProfileKeepsTheRankItFirstHadAsItsOldLevel()
	{
		// One point below the rank 5 threshold, so the player is rank 4 when the profile is first
		// read.
		int exp = Balance.CurrentEconomicBalance.ExperienceRank5 - 1;
		SFSAPIData.PlayerInfo = Profile(exp);

		CurrentPlayer.Initialize(null);
		Assert.Equal(4, CurrentPlayer.LevelOld);

		// More experience later does not move the old level.
		CurrentPlayer.Experience = Balance.CurrentEconomicBalance.ExperienceRank7;
		// The second Initialize sees rank 7 experience, yet LevelOld stays 4 while GetRank reports
		// 7.
		CurrentPlayer.Initialize(null);
		Assert.Equal(4, CurrentPlayer.LevelOld);
		Assert.Equal(7, GameHelper.GetRank(CurrentPlayer.Experience));
	}

	[Fact]
	public void VirtualGoodsKeepTanksPlanetsAndUsedWeaponsInTheirOwnBits()
	{
		SFSObject profile = new SFSObject();
		TankVirtualGoods goods = new TankVirtualGoods(profile);
		goods.MarkTankAsBought(TankType.Tank3);
		goods.MarkPlanetAsBought(PlanetType.Planet1);
		goods.MarkWeaponAsUsed(MoveType.SniperShot);

		byte[] bytes = profile.GetByteArray("b").Bytes;
		// The bits fill whole bytes, so VirtualGoodsCount bits are stored under "b" as
		// VirtualGoodsCount / 8 bytes.
		Assert.Equal(TankVirtualGoods.VirtualGoodsCount / 8, bytes.Length);
		Assert.Equal(1 << (int)TankType.Tank3, bytes[0]);
		// Bit 20 falls in byte 20 / 8 = 2 at position 20 % 8 = 4, so the upper half of that byte
		// must read 16. The 0xF0 mask leaves the lower four bits out of the check.
		Assert.Equal(1 << (20 % 8), bytes[20 / 8] & 0xF0);
		TankVirtualGoods read = new TankVirtualGoods(profile);
		Assert.True(read.IsTankBought(TankType.Tank3));
		Assert.False(read.IsTankBought(TankType.Tank1));
		Assert.True(read.IsPlanetBought(PlanetType.Planet1));
		Assert.True(read.WasWeaponUsed(MoveType.SniperShot));

		// Offline every weapon counts as used and nothing is written.
		SetOffline(true);
		// While offline, WasWeaponUsed answers true even for a weapon that was never marked. The
		// mark that follows leaves the stored bits unchanged, as the check after going online
		// shows.
		Assert.True(read.WasWeaponUsed(MoveType.GrenadeShot));
		read.MarkWeaponAsUsed(MoveType.GrenadeShot);
		SetOffline(false);
		Assert.False(read.WasWeaponUsed(MoveType.GrenadeShot));
	}

	[Theory]
	[InlineData(TankType.Tank1, 0, 0, ShopHelper.TankShopStatus.ACTIVE)]
	[InlineData(TankType.Tank8, 0, 0, ShopHelper.TankShopStatus.AVALIABLE)]
	[InlineData(TankType.Tank3, 2, 0, ShopHelper.TankShopStatus.NEEDRANK)]
	[InlineData(TankType.Tank3, 2, 2, ShopHelper.TankShopStatus.COSTGOLD)]
	[InlineData(TankType.Tank3, 3, 0, ShopHelper.TankShopStatus.COSTGOLD)]
	[InlineData(TankType.Tank15, 1, 0, ShopHelper.TankShopStatus.PREMIUM)]
	[InlineData(TankType.Tank2, 1, 0, ShopHelper.TankShopStatus.BFAS)]
	[InlineData(TankType.Tank7, 1, 0, ShopHelper.TankShopStatus.COSTSTORE)]
	public void ShopGivesEachTankItsStatus(TankType tank, int rank, int oldLevel, ShopHelper.TankShopStatus status)
	{
		// A player on Tank1 who bought Tank8; an old-system account keeps its old level, a new one 0.
		SFSObject profile = Profile(GameHelper.GetMinimalExpForRank(rank));
		// Written after Profile, so it sits in the same object beside "v" and the experience.
		profile.PutInt("lv", oldLevel);
		SFSAPIData.PlayerInfo = profile;
		CurrentPlayer.Initialize(null);
		CurrentPlayer.ChoosenTank = TankType.Tank1;
		CurrentPlayer.VirtualGoods.MarkTankAsBought(TankType.Tank8);

		ShopMenu shop = new GameObject("Shop").AddComponent<ShopMenu>();
		typeof(ShopMenu).GetField("currentTank", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(shop, tank);

		// CheckTankStatus is private, so it is invoked through reflection on the shop whose
		// currentTank was set above. The boxed enum it returns is compared with the expected
		// status.
		Assert.Equal(status, typeof(ShopMenu).GetMethod("CheckTankStatus", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(shop, null));
	}

	private static SFSObject Profile(int exp)
	{
		SFSObject profile = new SFSObject();
		profile.PutInt("v", 1);
		// The experience is written through TankStatistics into the given object itself.
		new TankStatistics(profile).Exp = exp;
		return profile;
	}

	private static void SetOffline(bool offline)
	{
		// IsOffline is written through reflection; the constructor and Dispose use this to set and
		// restore the mode.
		typeof(OfflineMode).GetProperty("IsOffline").SetValue(null, offline);
	}
}
