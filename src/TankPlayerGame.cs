/*
 * Exposes a two-player tank match's shared game state, stored in data.GameState under short keys,
 * as typed properties. Moves and map are kept as raw byte arrays, while battle and round numbers
 * are packed at byte offsets 0 and 4 of the statistic array. Turn and the last angle and power
 * values are stored from a fixed viewpoint chosen by comparing the two players' UUIDs, so both
 * clients read one record and each sees it from its own side. Offline, battle and round numbers
 * read as 5 and writes to them are ignored.
 */
using System;
using Sfs2X.Entities.Data;
using Sfs2X.Util;

public class TankPlayerGame : PlayerGame
{
    public TankPlayerGame(SFSAPIFriend data, TankPlayer player)
        : base(data, player)
    {
    }

    private const string StatisticKey = "s";
    private const string TurnKey = "t";
    private const string MovesKey = "n";
    private const string MapKey = "m";
    private const string VersionKey = "v";

    private const int BattleNumberBytesPosition = 0;
    /// <summary>
    /// Each number is a 4-byte int, so the round number follows the battle number at byte 4.
    /// </summary>
    private const int RoundNumberBytesPosition = BattleNumberBytesPosition + 4;

    public byte[] MoveRawData
    {
        get
        {
            // Returns null, not an empty array, when no moves have been stored yet.
            if (!data.GameState.ContainsKey(MovesKey))
            {
                return null;
            }
            return data.GameState.GetByteArray(MovesKey).Bytes;
        }
        set { data.GameState.PutByteArray(MovesKey, new ByteArray(value)); }
    }

    public byte[] MapRawData
    {
        get
        {
            if (!data.GameState.ContainsKey(MapKey))
            {
                return null;
            }
            return data.GameState.GetByteArray(MapKey).Bytes;
        }
        set { data.GameState.PutByteArray(MapKey, new ByteArray(value)); }
    }

    public new TankPlayer Player
    {
        get { return base.Player as TankPlayer; }
    }
   
    public int CurrentBalance
    {
        // Kept as one byte, so only 0 to 255 round-trip; a missing key reads as 0.
        get { return data.GameState.ContainsKey("cb") ? data.GameState.GetByte("cb") : 0; }
        set { data.GameState.PutByte("cb", (byte)value); }
    }

    public int Seed
    {
        // Without a stored seed, each read returns a value from the current clock, so repeated
        // reads can differ until a seed is written.
        get { return data.GameState.ContainsKey("sd") ? data.GameState.GetInt("sd") : (int)DateTime.Now.ToBinary(); }
        set { data.GameState.PutInt("sd", value); }
    }

    public int Version
    {
        // A missing version reads as 0.
        get { return data.GameState.ContainsKey(VersionKey) ? data.GameState.GetInt(VersionKey) : 0; }
        set { data.GameState.PutInt(VersionKey, value); }
    }

    public override int BattleNumber
    {
        get { return OfflineMode.IsOffline ? 5 : data.GameState.GetByteArrayPart<int>(StatisticKey, BattleNumberBytesPosition); }
        set 
        { 
            if(!OfflineMode.IsOffline)
            {
                data.GameState.SetByteArrayPart<int>(StatisticKey, BattleNumberBytesPosition, value);
            }
        }
    }

    public override int RoundNumber
    {
        get { return OfflineMode.IsOffline ? 5 : data.GameState.GetByteArrayPart<int>(StatisticKey, RoundNumberBytesPosition); }
        set 
        { 
            if(!OfflineMode.IsOffline)
            {
                data.GameState.SetByteArrayPart<int>(StatisticKey, RoundNumberBytesPosition, value);
            }
        }
    }

    public override GameTurn Turn
    {
        get
        {
            // Encoding: 0 means no turn set; 1 and 2 name a player by UUID order, not "me" or
            // "enemy".
            byte dbValue = data.GameState.GetByte(TurnKey);

            if(dbValue == 0)
            {
                return GameTurn.NotSpecified;
            }

            int comparsion = GameHelper.ComparePlayerAndEnemyUUID(this.Player);

            // Example: with a positive comparison a stored 1 is this player's turn; with a
            // negative one a stored 2 is. Every other combination, including comparison 0, reads
            // as the enemy's turn.
            if ((comparsion > 0 && dbValue == 1) || (comparsion < 0 && dbValue == 2))
            {
                return GameTurn.MyTurn;
            }
            else
            {
                return GameTurn.EnemyTurn;
            }
        }
        set
        {
            if(value == GameTurn.NotSpecified)
            {
                data.GameState.PutByte(TurnKey, 0);
                return;
            }

            int comparsion = GameHelper.ComparePlayerAndEnemyUUID(this.Player);

            // Mirror of the getter: MyTurn with a positive comparison and EnemyTurn with a
            // negative one both store 1, so the byte names the UUID-ordered player rather than the
            // viewer.
            if ((comparsion > 0 && value == GameTurn.MyTurn) || (comparsion < 0 && value == GameTurn.EnemyTurn))
            {
                data.GameState.PutByte(TurnKey, 1);
            }
            else
            {
                data.GameState.PutByte(TurnKey, 2);
            }
        }
    }

    public float LastPlayerAngle
    {
        get
        {
            // Slots a1 and p1 belong to the player with a positive comparison, a2 and p2 to the
            // other, so each client reads and writes its own last shot values; comparison 0 uses
            // slot 2.
            int comparsion = GameHelper.ComparePlayerAndEnemyUUID(this.Player);
            if(comparsion > 0)
            {
                return data.GameState.GetFloat("a1");
            }
            else
            {
                return data.GameState.GetFloat("a2");
            }
        }
        set
        {
            int comparsion = GameHelper.ComparePlayerAndEnemyUUID(this.Player);
            if (comparsion > 0)
            {
                data.GameState.PutFloat("a1", value);
            }
            else
            {
                data.GameState.PutFloat("a2", value);
            }
        }
    }

    public float LastPlayerPower
    {
        get
        {
            int comparsion = GameHelper.ComparePlayerAndEnemyUUID(this.Player);
            if (comparsion > 0)
            {
                return data.GameState.GetFloat("p1");
            }
            else
            {
                return data.GameState.GetFloat("p2");
            }
        }
        set
        {
            int comparsion = GameHelper.ComparePlayerAndEnemyUUID(this.Player);
            if (comparsion > 0)
            {
                data.GameState.PutFloat("p1", value);
            }
            else
            {
                data.GameState.PutFloat("p2", value);
            }
        }
    }

    protected override void CreateGameState()
    {
        // Base state is created first; then only this player's angle and power slots start at
        // zero.
        base.CreateGameState();

        LastPlayerAngle = 0;
        LastPlayerPower = 0f;
    }
}
