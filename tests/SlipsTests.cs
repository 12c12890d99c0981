using System;
using System.Linq;
using System.Reflection;
using Sfs2X.Entities.Data;
using UnityEngine;
using Xunit;

/// <summary>
/// Plain slips of the first commit, each checked through the job it broke: decoding a turn
/// change, forgetting a friend, loading the default balance, the stone cap of a new map, the
/// Facebook row animation and cancelling a weapon charge.
/// </summary>
public class SlipsTests : IDisposable
{
    public SlipsTests()
    {
        Engine.Reset();
    }

    public void Dispose()
    {
        SetOffline(true);
        typeof(CurrentPlayer).GetProperty("WeaponsTimer").SetValue(null, null);
        Balance.CurrentBalance.LoadDefaultBalance();
        Engine.Reset();
    }

    [Fact]
    public void ChangePlayerMovesReadTheirFlagAfterTheirOwnTypeByte()
    {
        byte[] toEnemy = new ChangePlayer { ChangeToPlayer = false }.ToBytes();
        byte[] toPlayer = new ChangePlayer { ChangeToPlayer = true }.ToBytes();
        byte[] stream = toEnemy.Concat(toPlayer).ToArray();

        ChangePlayer first = new ChangePlayer();
        int used = first.InitWithBytes(stream, 0);
        ChangePlayer second = new ChangePlayer();
        second.InitWithBytes(stream, used);

        Assert.False(first.ChangeToPlayer);
        Assert.True(second.ChangeToPlayer);
    }

    [Fact]
    public void ClearLastChangeTimeForgetsTheFriendsTime()
    {
        UserPlayerPrefs.SetUserDateTime("LastChange" + "friend-1", new DateTime(2014, 5, 6));
        UserPlayerPrefs.SetUserDateTime("LastChange" + "friend-2", new DateTime(2014, 5, 7));

        Player.ClearLastChangeTime("friend-1");

        Assert.False(UserPlayerPrefs.HasUserKey("LastChange" + "friend-1"));
        Assert.True(UserPlayerPrefs.HasUserKey("LastChange" + "friend-2"));
    }

    [Fact]
    public void BalanceVersionZeroLoadsTheDefaultsAndFinishes()
    {
        SetOffline(false);
        BalanceData balance = Balance.CurrentBalance;
        balance.Version = 5;
        balance.Gravity = 99f;
        bool finished = false;

        // A game saved with no balance version, as ChangePlayerSimulator loads it for the enemy.
        Balance.LoadGameplayBalance(0, () => finished = true);

        Assert.True(finished);
        Assert.Equal(0, balance.Version);
        Assert.Equal(2.75f, balance.Gravity);
    }

    [Fact]
    public void NewMapHasNoMoreThanThreeStonesBeforeItsLastPoint()
    {
        Balance.CurrentBalance.InitObstacleWeight = 40;
        MethodInfo randomObstacles = typeof(MapCreator).GetMethod("RandomObstacles", BindingFlags.NonPublic | BindingFlags.Instance);

        for (int seed = 1; seed <= 30; seed++)
        {
            MapCreator creator = new GameObject("Map").AddComponent<MapCreator>();
            MapData data = new MapData();
            UnityEngine.Random.seed = seed;
            randomObstacles.Invoke(creator, new object[] { data });

            // After three stones, weight 1 is only taken when one point is all that is left, so
            // each half of the planet gets at most four.
            StoneData[] stones = data.objects.OfType<StoneData>().ToArray();
            int right = stones.Count(o => CircleHelper.GetDistance(o.Position, 0f) < 0.5f * Mathf.PI);
            Assert.InRange(right, 0, 4);
            Assert.InRange(stones.Length - right, 0, 4);
        }
    }

    [Fact]
    public void FacebookButtonFactoryBuildsTheRowAnimation()
    {
        FacebookButtonAnimationFactory factory = new FacebookButtonAnimationFactory
        {
            Target = Color.white,
            Time = 0.2f,
            UseParent = true,
            Press = true
        };

        Assert.IsType<FacebookButtonAnimation>(factory.Create());
    }

    [Fact]
    public void CancelledChargeLeavesTheWeaponBlockedInTheProfile()
    {
        new GameObject("ServerTimer").AddComponent<ServerTimer>();
        SFSObject profile = new SFSObject();
        WeaponTimer timer = new WeaponTimer(profile);
        // The player's own timer, as CurrentPlayer.Initialize makes it.
        typeof(CurrentPlayer).GetProperty("WeaponsTimer").SetValue(null, timer);
        timer.Block(MoveType.SniperShot, ServerTimer.Instance.Now.AddHours(1), 3600f);

        timer.ChargeWeapon(MoveType.SniperShot);
        timer.CancelLastCharge();

        Assert.False(timer.CanWeaponBeUsed(MoveType.SniperShot));
        // The profile sent to the server says the same.
        SetOffline(false);
        Assert.False(new WeaponTimer(profile).CanWeaponBeUsed(MoveType.SniperShot));
    }

    private static void SetOffline(bool offline)
    {
        typeof(OfflineMode).GetProperty("IsOffline").SetValue(null, offline);
    }
}
