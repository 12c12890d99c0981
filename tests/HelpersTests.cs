/*
 * Each test builds its own objects on a freshly reset engine and checks what the helper stores or
 * computes: text read back from saved preferences, bytes in a profile's statistics array, obstacle
 * weights spent on each half of a new map, and a world object's transform on the planet. Because
 * xUnit makes a new instance for every test and disposes it afterwards, the reset below runs
 * before and after each test, so scene objects and engine state never carry over.
 */
using System;
using System.Linq;
using System.Reflection;
using Sfs2X.Entities.Data;
using Stats;
using UnityEngine;
using Xunit;

/// <summary>
/// The game's code that rests on its helper classes: saved arrays, the statistics record, the
/// weighted obstacle choice of a new map, and placing an object on the planet.
/// </summary>
public class HelpersTests : IDisposable
{
    public HelpersTests()
    {
        Engine.Reset();
    }

    public void Dispose()
    {
        Engine.Reset();
    }

    [Fact]
    public void UserPlayerPrefsReadsArraysBackAsSaved()
    {
        DateTime lastMove = new DateTime(2014, 5, 6, 7, 8, 9, 123, DateTimeKind.Utc);
        UserPlayerPrefs.SetDateTime("LastMoveServerTime", lastMove);
        Assert.Equal(lastMove, UserPlayerPrefs.GetDateTime("LastMoveServerTime"));
        Assert.Equal(DateTimeKind.Utc, UserPlayerPrefs.GetDateTime("LastMoveServerTime").Kind);

        // A comma, a backslash, a colon and an empty entry check that the array encoding escapes
        // separator-like characters and keeps empty items, or the round trip would not match.
        string[] names = { "a,b", "back\\slash", "", "3:x" };
        UserPlayerPrefs.SetArray("names", names);
        Assert.Equal(names, UserPlayerPrefs.GetArray<string>("names"));

        // A large negative exponent and π check that floats come back exactly, with no digits lost
        // in the text form.
        float[] angles = { 0.1f, -3.25e7f, Mathf.PI };
        UserPlayerPrefs.SetArray("angles", angles);
        Assert.Equal(angles, UserPlayerPrefs.GetArray<float>("angles"));

        TankType[] tanks = { TankType.Tank5, TankType.Tank1 };
        // Enum values go through a caller-given converter, here the integer value as text, and
        // come back through its inverse.
        UserPlayerPrefs.SetArray("tanks", tanks, t => ((int)t).ToString());
        Assert.Equal(tanks, UserPlayerPrefs.GetArray<TankType>("tanks", s => (TankType)int.Parse(s)));

        // A key that was never saved gives an empty array rather than null.
        Assert.Empty(UserPlayerPrefs.GetArray<int>("never saved"));
    }

    [Fact]
    public void StatisticsKeepExpAndShotsInTheProfileByteArray()
    {
        SFSObject profile = new SFSObject();
        TankStatistics statistics = new TankStatistics(profile);
        // A tank record on a profile without statistics writes eight zero bytes at once: Exp in
        // bytes 0 to 3, SummaryShots in bytes 4 to 7.
        Assert.Equal(new byte[8], profile.GetByteArray(Statistics.HashKey).Bytes);

        statistics.Exp = 1500;
        statistics.SummaryShots = 42;
        byte[] bytes = profile.GetByteArray(Statistics.HashKey).Bytes;
        Assert.Equal(1500, BitConverter.ToInt32(bytes, 0));
        Assert.Equal(42, BitConverter.ToInt32(bytes, 4));

        // A profile that has statistics keeps them.
        TankStatistics loaded = new TankStatistics(profile);
        Assert.Equal(1500, loaded.Exp);
        Assert.Equal(42, loaded.SummaryShots);

        // The base record starts as an empty array that the first write grows.
        SFSObject otherProfile = new SFSObject();
        // Unlike the tank record, the base record starts empty, so writing Exp = 7 grows the array
        // to exactly the four bytes of 7.
        Statistics plain = new Statistics(otherProfile);
        Assert.Equal(0, plain.Exp);
        plain.Exp = 7;
        Assert.Equal(BitConverter.GetBytes(7), otherProfile.GetByteArray(Statistics.HashKey).Bytes);
    }

    [Fact]
    public void MapCreatorSpendsEachHalfsObstacleWeightExactly()
    {
        MapCreator creator = new GameObject("Map").AddComponent<MapCreator>();
        MapData data = new MapData();
        // The fixed seed makes Unity's random choices repeat, so the same obstacles appear on
        // every run.
        UnityEngine.Random.seed = 20140506;

        typeof(MapCreator).GetMethod("RandomObstacles", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(creator, new object[] { data });

        ObstacleData[] obstacles = data.objects.OfType<ObstacleData>().ToArray();
        Assert.NotEmpty(obstacles);
        // An obstacle's Life is its weight, from 1 to 4.
        float[] weights = obstacles.Select(o => o.Life).ToArray();
        Assert.All(weights, w => Assert.InRange(w, 1f, 4f));

        // The right half is [-90°, 90°], the left one [90°, 270°]; each gets half the budget.
        int budget = Balance.CurrentBalance.InitObstacleWeight / 2;
        // An obstacle lies in the right half when its angular distance from 0 is under π/2. One
        // exactly at π/2 falls into neither sum. The budget is an integer half, so a total of 11
        // would give 5 per side.
        float right = obstacles.Where(o => CircleHelper.GetDistance(o.Position, 0f) < 0.5f * Mathf.PI).Sum(o => o.Life);
        float left = obstacles.Where(o => CircleHelper.GetDistance(o.Position, 0f) > 0.5f * Mathf.PI).Sum(o => o.Life);
        Assert.Equal(budget, right);
        Assert.Equal(budget, left);
    }

    [Fact]
    public void WorldObjectStandsOnThePlanetAtItsAngle()
    {
        Map map = new GameObject("Map").AddComponent<Map>();
        GameObject planetObject = new GameObject("Planet");
        planetObject.transform.position = new Vector3(1f, 2f, 0f);
        new GameObject("PlanetSprite").transform.parent = planetObject.transform;
        planetObject.AddComponent<SphereCollider>().radius = 8.7f;
        typeof(Map).GetProperty("Planet").SetValue(map, planetObject.AddComponent<Planet>());

        Fire fire = new GameObject("Fire").AddComponent<Fire>();
        fire.transform.position = new Vector3(0f, 0f, -1f);
        // Below the planet's centre, given as a negative angle.
        fire.MoveToPositionImmediately(-0.5f * Mathf.PI, 0.5f);

        Assert.Equal(1.5f * Mathf.PI, fire.Position, 4);
        Vector3 position = fire.transform.position;
        Assert.Equal(1f, position.x, 3);
        Assert.Equal(2f - 9.2f, position.y, 3);
        Assert.Equal(-1f, position.z, 3);
        // It stands upright, pointing away from the centre.
        Assert.Equal(-1f, fire.transform.up.y, 3);
    }
}
