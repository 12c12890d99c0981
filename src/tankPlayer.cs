/*
 * Tank-game player built on the shared Player base: it supplies tank-specific statistics, virtual
 * goods and game objects through the Create overrides and re-exposes them under narrower types.
 * Chosen tank and planet are single bytes in the player record, and WeaponsCharge loads weapon
 * cooldowns from that same record at construction. CreateRandom builds placeholder players with
 * numbered UUIDs and nicknames from a fixed list.
 */
using System;
using Stats;
using Sfs2X.Entities.Data;

public class TankPlayer : Player
{
    public TankPlayer(SFSAPIFriend data)
        : base(data)
    {
        WeaponsCharge = new WeaponTimer(data.PlayerInfo);
    }

    /// <summary>
    /// Shared counter that gives each random player a distinct suffix; it is never reset.
    /// </summary>
    private static int randomCount = 0;

    public new TankStatistics Statistics
    {
        // Returns null if the base object is not a TankStatistics, because of the as cast.
        get { return base.Statistics as TankStatistics; }
    }

    public new TankVirtualGoods VirtualGoods
    {
        get { return base.VirtualGoods as TankVirtualGoods; }
    }

    public new TankBonus Bonus
    {
        get { return base.Bonus as TankBonus; }
    }

    public new TankPlayerGame Game
    {
        get { return base.Game as TankPlayerGame; }
    }

    public TankType ChoosenTank
    {
        // Stored as one byte, so only enum values 0 to 255 round-trip.
        get { return (TankType)data.PlayerInfo.GetByte("t"); }
        set { data.PlayerInfo.PutByte("t", (byte)value); }
    }

    public PlanetType ChoosenPlanet
    {
        get { return (PlanetType)data.PlayerInfo.GetByte("p"); }
        set { data.PlayerInfo.PutByte("p", (byte)value); }
    }

    public WeaponTimer WeaponsCharge
    {
        get;
        private set;
    }

    public static new TankPlayer GetPlayerForUUID(string uuid)
    {
        return Player.GetPlayerForUUID(uuid) as TankPlayer;
    }

    protected override void CreateNewPlayerInfo()
    {
        base.CreateNewPlayerInfo();

        // Base fields are created first; new records then start with the first tank and planet
        // selected.
        ChoosenTank = TankType.Tank1;
        ChoosenPlanet = PlanetType.Planet1;
    }

    protected override ToggleServerValues CreateVirtualGoods()
    {
        return new TankVirtualGoods(data.PlayerInfo);
    }

    protected override Statistics CreateStatistics()
    {
        return new TankStatistics(data.PlayerInfo);
    }

    protected override PlayerGame CreateGame()
    {
        return new TankPlayerGame(data, this);
    }

    public static TankPlayer CreateRandom()
    {
        // Arguments are evaluated left to right, so RandomUuid increments the counter before
        // RandomFbid reads it: the first call yields "RandomUUID1" and "FbIdLobby1".
        SFSAPIFriend data = new SFSAPIFriend(RandomUuid(), RandomNick(), RandomFbid());
        TankPlayer player = new TankPlayer(data);
        return player;
    }

    private static string RandomUuid()
    {
        randomCount++;
        return "RandomUUID" + randomCount;
    }

    private static string RandomFbid()
    {
        return "FbIdLobby" + randomCount;
    }

    private static string RandomNick()
    {
        string[] names = new string[]{
            "Zofia Marecka",
            "Jan Wierzbicki",
            "Ewa Sosnowska",
            "Adam Kruk",
            "Tomasz Lis",
            "Paweł Grab",
            "Jakub Brzoza",
            "Adrian Brzoza",
            "Krzysztof Jodła",
            "Łukasz Modrzew",
            "Filip Cis",
            "Oskar Buk",
            "Wiktor Olcha",
            "Szymon Klon",
            "Julia Wiązowska",
            "Igor Jesion",
            "Artur Topola",
            "Łukasz Grusza",
        };

        // Integer Range excludes the upper bound, so every index is valid.
        int index = UnityEngine.Random.Range(0, names.Length);
        string name = names[index];
        return name;
    }
}
