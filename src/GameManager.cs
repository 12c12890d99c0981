/*
 * Records the moves of the local player's turn, packs them with a map snapshot into the enemy's
 * game record and sends that record to the server. The simulator's start and finish events feed
 * three parallel lists: the move objects, their bytes, and a per-move snapshot of independent
 * objects. A saved baseline of position, fuel and life decides whether a Drive move is inserted
 * before a shot or a fuel purchase. SaveDataToSynchronize turns the lists into bytes and marks
 * data as pending in per-user prefs. SynchronizeWithServer later reads that pending state and
 * sends a MakeMove or StartGame request, whose response handlers clear the flag or retry.
 */
using Sfs2X.Entities.Data;
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GameManager
{
    /// <summary>
    /// Parallel lists where index i of moves, moveData and independentData describes the same move:
    /// InsertMove appends to all three, CancelLastMove removes from all three and
    /// InitializeGameWithSimulator clears all three.
    /// </summary>
    private static List<Move> moves = new List<Move>();
    private static List<byte[]> moveData = new List<byte[]>();
    /// <summary>
    /// Per move, a 4-byte length prefix followed by the serialized independent objects for a shot,
    /// or only a 4-byte zero for any other move.
    /// </summary>
    private static List<byte[]> independentData = new List<byte[]>();
    /// <summary>
    /// Map snapshot taken by SaveMap when a change to the local player finishes;
    /// SaveDataToSynchronize serializes it.
    /// </summary>
    private static MapData mapData;

    /// <summary>
    /// Baseline tank state that HasTankMove compares against; it is reset after each recorded
    /// Drive, before a fuel purchase and when the player's turn begins.
    /// </summary>
    private static float tankPositionBeforeMove;
    private static float fuelBeforeMove;
    private static float lifeBeforeMove;

    /// <summary>
    /// Callback for the whole asynchronous chain, kept across retries and the
    /// StartGame-then-MakeMove hop; a later SynchronizeWithServer call with pending data replaces
    /// it.
    /// </summary>
    private static SuccessDelegate<SFSAPIExtensionResponses.ExtensionResponseErrorCode> onSynchronizationFinish;

    public static TankPlayer CurrentEnemy { get; private set; }
    public static Simulator Simulator { get; private set; }
    /// <summary>
    /// Includes earnings not yet synchronized, e.g. 100 on the player plus 25 pending reads as 125.
    /// </summary>
    public static int CurrentPlayerCash
    {
        get
        {
            return CurrentPlayer.Cash + GameManager.DataToSynchronize.CashToSynchronize;
        }
    }
    
    public static bool IsGamePaused { get; private set; }
    #region InitializeGame

    /// <summary>
    /// While the pending flag is false, the stored game state and UUID stay in prefs but
    /// SynchronizeWithServer ignores them.
    /// </summary>
    public static void InitializeGameWithEnemy(TankPlayer enemy)
    {
        GameManager.CurrentEnemy = enemy;
        
        GameManager.DataToSynchronize.HasDataToSynchronize = false;
        GameManager.DataToSynchronize.CashToSynchronize = 0;
        GameManager.DataToSynchronize.ExpToSynchronize = 0;
    }


    /// <summary>
    /// Subscribes to the simulator's move events; QuitGame removes the same two handlers.
    /// </summary>
    public static void InitializeGameWithSimulator(Simulator simulator)
    {
        GameManager.Simulator = simulator;

        moves.Clear();
        moveData.Clear();
        independentData.Clear();

        if (GameManager.Simulator != null)
        {
            GameManager.Simulator.OnMoveStarted += OnMoveStarted;
            GameManager.Simulator.OnMoveFinished += OnMoveFinished;
        }
    }
    #endregion
    #region QuitGame
    public static void QuitGame()
    {
        if (GameManager.Simulator != null)
        {
            GameManager.Simulator.OnMoveStarted -= OnMoveStarted;
            GameManager.Simulator.OnMoveFinished -= OnMoveFinished;
        }

        // With the flag cleared, a saved but unsent turn is not sent by a later
        // SynchronizeWithServer.
        ClearDataToSynchronize();
    }
    #endregion
    #region Data To Synchronize


    public static void SaveDataToSynchronize()
    {
        // Offline play records nothing to send.
        if (OfflineMode.IsOffline)
        {
            return;
        }

        // Relies on the snapshot that SaveMap stored when the turn began.
        byte[] mapBytes = mapData.ToBytes();
        byte[] moveDataBytes = CreateMoveRawDataIncludingIndependentObjects();
        // The byte cast keeps only the low eight bits of the move count, e.g. 3 moves give 0x03.
        byte[] moveLengthBytes = new byte[] { (byte)moves.Count };

        // Layout: one count byte, then for each move its independent-object block followed by its
        // move bytes.
        byte[] moveRowBytes = ArrayHelper.Merge(new[] { moveLengthBytes, moveDataBytes });

        CurrentEnemy.Game.MoveRawData = moveRowBytes;
        CurrentEnemy.Game.MapRawData = mapBytes;
        // DoInternalSynchronize reads Turn from the player found by the stored UUID to choose its
        // request.
        CurrentEnemy.Game.Turn = GameTurn.EnemyTurn;
		CurrentEnemy.Game.CurrentBalance = Balance.CurrentBalance.Version;
        CurrentEnemy.Game.Version = 1;
        CurrentEnemy.LastChangeTime = DateTime.Now;

        // The flag, game state and UUID persist in prefs, so SynchronizeWithServer can send them
        // later from another call site.
        DataToSynchronize.HasDataToSynchronize = true;
        DataToSynchronize.GameState = CurrentEnemy.GameState;
        DataToSynchronize.UUID = CurrentEnemy.UUID;

        PlayerPrefs.Save();
    }

    public static void ClearDataToSynchronize()
    {
        GameManager.DataToSynchronize.HasDataToSynchronize = false;
        GameManager.DataToSynchronize.ExpToSynchronize = 0;
        GameManager.DataToSynchronize.CashToSynchronize = 0;
    }

    /// <summary>
    /// Pending synchronization data in per-user prefs; every setter saves PlayerPrefs at once, so a
    /// written value stays until it is overwritten.
    /// </summary>
    public static class DataToSynchronize
    {
        public static bool HasDataToSynchronize
        {
            get
            {
                // A missing key reads as nothing pending.
                if (!UserPlayerPrefs.HasUserKey("HasDataToSynchronize"))
                {
                    return false;
                }

                return UserPlayerPrefs.GetUserBool("HasDataToSynchronize");
            }
            set
            {
                UserPlayerPrefs.SetUserBool("HasDataToSynchronize", value);
                PlayerPrefs.Save();
            }
        }

        public static string UUID
        {
            get
            {
                return UserPlayerPrefs.GetUserString("UuidToSynchronize");
            }

            set
            {
                UserPlayerPrefs.SetUserString("UuidToSynchronize", value);
                PlayerPrefs.Save();
            }
        }


        public static SFSObject GameState
        {
            get
            {
                // Stored as a string and rebuilt into an SFSObject on each read.
                string dataAsString = UserPlayerPrefs.GetUserString("GameStateToSynchronize");
                return SFSObjectHelper.FromString(dataAsString);
            }
            set
            {
                UserPlayerPrefs.SetUserString("GameStateToSynchronize", SFSObjectHelper.ToString(value));
                PlayerPrefs.Save();
            }
        }

        public static int CashToSynchronize
        {
            get
            {
                int val = UserPlayerPrefs.GetUserInt("CashToSynchronize");
                return val;
            }
            set
            {
                UserPlayerPrefs.SetUserInt("CashToSynchronize", value);
                PlayerPrefs.Save();
            }
        }

        public static int ExpToSynchronize
        {
            get
            {
                int val = UserPlayerPrefs.GetUserInt("ExpToSynchronize");
                return val;
            }
            set
            {
                UserPlayerPrefs.SetUserInt("ExpToSynchronize", value);
                PlayerPrefs.Save();
            }
        }


        public static MoveType LastMove
        {
            get
            {
                // Stored as the enum's integer value and cast back on read.
                return (MoveType)UserPlayerPrefs.GetUserInt("LastMoveToSynchronize");
            }
            set
            {
                UserPlayerPrefs.SetUserInt("LastMoveToSynchronize", (int)value);
                PlayerPrefs.Save();
            }
        }

        public static DateTime LastMoveServerTime
        {
            get
            {
                // Base time for the weapon block set in AdvancePlayerInfoBeforeSynchronization.
                return UserPlayerPrefs.GetUserDateTime("LastMoveServerTime");
            }
            set
            {
                UserPlayerPrefs.SetUserDateTime("LastMoveServerTime", value);
                PlayerPrefs.Save();
            }
        }
    }
    #endregion
    #region Synchronize With Server
    public static void SynchronizeWithServer(SuccessDelegate<SFSAPIExtensionResponses.ExtensionResponseErrorCode> onFinish)
    {
        // Nothing pending or offline reports success at once without any request.
        if (!GameManager.DataToSynchronize.HasDataToSynchronize || OfflineMode.IsOffline)
        {
            if (onFinish != null)
            {
                onFinish(true, SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR);
            }
            return;
        }

        // Kept in a static field because the result arrives later in a response handler.
        onSynchronizationFinish = onFinish;

        DoInternalSynchronize();
    }

    public static void SynchronizeLoginBonus(ActionDelegate onFinish)
    {
        if (!OfflineMode.IsOffline)
        {
            // Awards the bonus locally before the server confirms, then reverts on failure.
            if (!CurrentPlayer.Bonus.WasBonusAwarded(TankBonus.Type.Login))
            {
                // Example: cash 100 with GoldOnStart 50 becomes 150; a failed synchronize
                // subtracts 50 and unmarks the bonus.
                CurrentPlayer.Cash = CurrentPlayer.Cash + Balance.CurrentEconomicBalance.GoldOnStart;
                CurrentPlayer.Bonus.MarkTBonusAsAwarded(TankBonus.Type.Login);
                CurrentPlayer.Synchronize((bool successed, SFSAPIExtensionResponses.ExtensionResponseErrorCode obj) =>
                {
                    if (!successed)
                    {
                        CurrentPlayer.Cash = CurrentPlayer.Cash - Balance.CurrentEconomicBalance.GoldOnStart;
                        CurrentPlayer.Bonus.UnmarkTBonus(TankBonus.Type.Login);
                    }

                    // onFinish is called on every path, whether the award succeeded, failed or was
                    // already given.
                    if (onFinish != null)
                    {
                        onFinish();
                    }
                });
            }
            else if (onFinish != null)
            {
                onFinish();
            }
        }
        else if (onFinish != null)
        {
            onFinish();
        }
    }
    #endregion

    #region Handle simulator events
    /// <summary>
    /// Any pending drive is recorded first and the baseline reset, so the BuyFuel move follows the
    /// movement that preceded it.
    /// </summary>
    public static void NotifyBuyFuel()
    {
        InsertDriveModeIfNeeded();
        SaveTankPropertiesBeforeDrive();
        InsertMove(new BuyFuel());
    }
    /// <summary>
    /// On empty lists RemoveAt(-1) throws ArgumentOutOfRangeException, so at least one recorded
    /// move is required.
    /// </summary>
    public static void CancelLastMove()
    {
        moves.RemoveAt(moves.Count - 1);
        moveData.RemoveAt(moveData.Count - 1);
        independentData.RemoveAt(independentData.Count - 1);

        //Weapon stays loaded
        CurrentPlayer.WeaponsTimer.ChargeWeapon(DataToSynchronize.LastMove);

        // A shot is recorded right after its Drive, so cancelling the shot also removes that Drive
        // through the recursive call.
        if (moves.Count > 0 && (moves[moves.Count - 1].MoveId == MoveType.Drive))
        {
            CancelLastMove();
        }

        GameManager.Simulator.CancelChangePlayer();
    }

    public static void PauseGame()
    {
        // A time scale of zero freezes anything driven by scaled time until UnpauseGame restores
        // 1.
        Time.timeScale = 0.0f;
        IsGamePaused = true;

    }

    public static void UnpauseGame()
    {
        IsGamePaused = false;
        Time.timeScale = 1.0f;
    }

    private static void OnMoveStarted(Move move)
    {
        // Only shots fired by the local player's own tank are recorded; enemy moves and non-shot
        // moves pass through.
        if (Map.Instance.CurrentTank == Map.Instance.PlayerTank && move is Shot)
        {
            Tank tank = Map.Instance.CurrentTank;

            if (tank.DoesTankStandOnFire())
            {
                // A tank standing on fire has its life set at once to the balance's minimal value
                // before the shot is recorded.
                Map.Instance.CurrentTank.SetLifeImmediately(Balance.CurrentBalance.GrenadeFireMinimalTankLifeToLeft);
            }

            // Inserting the Drive first keeps the order drive-then-shot in the recorded list.
            InsertDriveModeIfNeeded();
            InsertMove(move);
        }
    }

    private static void OnMoveFinished(Move move, bool successed)
    {
        // A finished change to the local player starts a new turn: the map and tank baseline are
        // captured for later comparison.
        if (move.MoveId == MoveType.ChangePlayer && (move as ChangePlayer).ChangeToPlayer)
        {
            SaveMap();
            SaveTankPropertiesBeforeDrive();
        }
    }

    private static void SaveMap()
    {
        mapData = Map.Instance.MakeSnapshot();
    }

    private static void SaveTankPropertiesBeforeDrive()
    {
        tankPositionBeforeMove = Map.Instance.CurrentTank.Position;
        lifeBeforeMove = Map.Instance.CurrentTank.TargetLife;
        fuelBeforeMove = Map.Instance.CurrentTank.Fuel;
    }



    public static void InsertWaitMove(float time)
    {
        InsertMove(new WaitMove()
        {
            Time = time
        });
    }

    /// <summary>
    /// If the tank changed beyond tolerance, a Drive with its current fuel, position and target
    /// life is recorded and becomes the new baseline.
    /// </summary>
    public static void InsertDriveModeIfNeeded()
    {
        if (HasTankMove())
        {
            InsertMove(new Drive()
            {
                Fuel = Map.Instance.CurrentTank.Fuel,
                Position = Map.Instance.CurrentTank.Position,
                Life = Map.Instance.CurrentTank.TargetLife
            });
            SaveTankPropertiesBeforeDrive();
        }
        else
        {
            // Otherwise the tank is snapped back to the baseline, so a drift below tolerance is
            // undone rather than left unrecorded.
            Map.Instance.CurrentTank.MoveToPositionImmediately(tankPositionBeforeMove);
            Map.Instance.CurrentTank.SetFuelImmediately(fuelBeforeMove);
            Map.Instance.CurrentTank.SetLifeImmediately(lifeBeforeMove);
        }

    }

    private static bool HasTankMove()
    {
        bool isFire = UnityEngine.Object.FindObjectOfType(typeof(Fire)) as Fire != null;

        // && binds tighter than ||, so a life change counts only while a Fire object exists; e.g.
        // a position change from 5.000 to 5.001 is 0.001, under 0.002, and is not a move.
        return Mathf.Abs(tankPositionBeforeMove - Map.Instance.CurrentTank.Position) > 0.002f ||
                Mathf.Abs(lifeBeforeMove - Map.Instance.CurrentTank.Life) > 0.002f && isFire ||
                Mathf.Abs(fuelBeforeMove - Map.Instance.CurrentTank.Fuel) > 0.002f;
    }
    #endregion
    #region Helper methods
    private static void InsertMove(Move move)
    {
        moves.Add(move);
        // Independent objects are captured when the move is inserted, i.e. as they stand when the
        // shot starts.
        independentData.Add(GenerateIndependentBytes(move));
        byte[] rawMoveData = move.ToBytes();
        moveData.Add(rawMoveData);
    }

    private static byte[] GenerateIndependentBytes(Move move)
    {
        if (!GameHelper.IsShot(move.MoveId))
        {
            // BitConverter.GetBytes on an int gives four bytes, read as a zero-length block.
            return BitConverter.GetBytes(0);
        }

        IndependentObject[] objects = Map.Instance.GetAllIndependentObjects();
        byte[][] independentBytes = new byte[objects.Length][];

        int summIndependentBytesLength = 0;
        for (int i = 0; i < objects.Length; i++)
        {
            independentBytes[i] = objects[i].ToData().ToBytes();
            summIndependentBytesLength += independentBytes[i].Length;
        }

        byte[] currentmoveRawData = ArrayHelper.Merge(independentBytes);

        // Example: objects of 10 and 6 bytes give a prefix of 16 followed by those 16 bytes, 20
        // bytes in all.
        byte[] bytes = ArrayHelper.Merge(new byte[][]
            {
                BitConverter.GetBytes(summIndependentBytesLength),
                currentmoveRawData
            });

        return bytes;
    }

    private static byte[] CreateMoveRawDataIncludingIndependentObjects()
    {
        byte[][] allbytes = new byte[moveData.Count][];
        for (int i = 0; i < moveData.Count; i++)
        {
            // A null entry is written as a 4-byte zero length, like a non-shot move.
            if (independentData[i] != null)
            {
                allbytes[i] = ArrayHelper.Merge(new byte[][]
                {
                    independentData[i],
                    moveData[i]
                });
            }
            else
            {
                allbytes[i] = ArrayHelper.Merge(new byte[][]
                {
                    BitConverter.GetBytes(0),
                    moveData[i]
                });
            }
        }

        return ArrayHelper.Merge(allbytes);
    }

    private static void DoInternalSynchronize()
    {
        // Applies the pending cash and experience to the player before the counters are zeroed
        // below.
        AdvancePlayerInfoBeforeSynchronization();
        // Cash and experience now travel in the player's info. The flag stays set until a reply
        // ends the synchronization, so a move that never reaches the server is sent again.
        GameManager.DataToSynchronize.CashToSynchronize = 0;
        GameManager.DataToSynchronize.ExpToSynchronize = 0;

        SFSObject gameState = GameManager.DataToSynchronize.GameState;
        SFSObject playerInfo = CurrentPlayer.PlayerInfo;
        string uuid = GameManager.DataToSynchronize.UUID;

        // The enemy is found from the persisted UUID, not from CurrentEnemy.
        TankPlayer enemy = TankPlayer.GetPlayerForUUID(uuid);

        // On the enemy's turn outside the world scene, nothing is sent, nothing stays pending and
        // the call reports success.
        if (enemy.Game.Turn == GameTurn.EnemyTurn && SceneManager.Instance.CurrentSceneName != "WorldScene")
        {
            GameManager.DataToSynchronize.HasDataToSynchronize = false;

            if (onSynchronizationFinish != null)
            {
                onSynchronizationFinish(true, SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR);
            }
            return;
        }

        // After the check above, an enemy turn here is always in the world scene, so the else
        // branch runs only for a turn other than EnemyTurn or MyTurn outside the world scene.
        if (enemy.Game.Turn == GameTurn.MyTurn || SceneManager.Instance.CurrentSceneName == "WorldScene")
        {
            // The handler is subscribed before sending so the reply cannot arrive unobserved.
            SFSAPIExtensionResponses.onRequestResponse += OnMakeMoveResponse;
            SFSAPIExtensionRequests.MakeMove(uuid, gameState, playerInfo);
        }
        else
        {
            SFSAPIExtensionResponses.onRequestResponse += OnStartGameRequestResponse;
            SFSAPIExtensionRequests.StartGame(uuid);
        }
    }

    private static void AdvancePlayerInfoBeforeSynchronization()
    {
        // On a retry the counters are already zero, so cash and experience are not added twice.
        CurrentPlayer.Cash += GameManager.DataToSynchronize.CashToSynchronize;
        CurrentPlayer.Experience += GameManager.DataToSynchronize.ExpToSynchronize;

        CurrentPlayer.VirtualGoods.MarkWeaponAsUsed(GameManager.DataToSynchronize.LastMove);
        float time = GameHelper.GetWeaponLoadType(GameManager.DataToSynchronize.LastMove);
        // The weapon stays blocked until the server time of the last move plus its load time, e.g.
        // server time T and a load time of 30 give T plus 30 seconds.
        CurrentPlayer.WeaponsTimer.Block(GameManager.DataToSynchronize.LastMove,
                                         DataToSynchronize.LastMoveServerTime.AddSeconds(time), time);
    }

    private static void OnStartGameRequestResponse(RequestType type, SFSAPIExtensionResponses.ExtensionResponseErrorCode errorCode, SFSObject parameters)
    {
        if (type != RequestType.REQUEST_START_GAME)
        {
            return;
        }

        // Replies of other request types leave the handler subscribed; its own type removes it, so
        // each reply is handled once.
        SFSAPIExtensionResponses.onRequestResponse -= OnStartGameRequestResponse;

        // A start's replies arrive as NO_ERROR or MAKE_MOVE_INVALID_FRIEND. Any other code (a
        // timeout) retries the whole synchronization, as a move's error does; the move is still
        // pending.
        if (errorCode != SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR &&
            errorCode != SFSAPIExtensionResponses.ExtensionResponseErrorCode.MAKE_MOVE_INVALID_FRIEND)
        {
            SynchronizeWithServer(onSynchronizationFinish);
            return;
        }

        // A value of 1 continues with MakeMove; any other value ends the synchronization as
        // success with nothing pending.
        byte m = parameters.GetByte("m");

        if (m == 1)
        {
            SFSAPIExtensionResponses.onRequestResponse += OnMakeMoveResponse;
            SFSAPIExtensionRequests.MakeMove(GameManager.DataToSynchronize.UUID, GameManager.DataToSynchronize.GameState, CurrentPlayer.PlayerInfo);
        }
        else
        {
            GameManager.DataToSynchronize.HasDataToSynchronize = false;

            if (onSynchronizationFinish != null)
            {
                onSynchronizationFinish(true, SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR);
            }
        }
    }

    private static void OnMakeMoveResponse(RequestType type, SFSAPIExtensionResponses.ExtensionResponseErrorCode errorCode, SFSObject parameters)
    {
        if (type != RequestType.REQUEST_MAKE_MOVE)
        {
            return;
        }

        // Unsubscribed before any branch, so a retry subscribes afresh in DoInternalSynchronize.
        SFSAPIExtensionResponses.onRequestResponse -= OnMakeMoveResponse;

        if (errorCode == SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR)
        {
            DataToSynchronize.HasDataToSynchronize = false;

            if (onSynchronizationFinish != null)
            {
                onSynchronizationFinish(errorCode == SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR,
                    errorCode);
            }
        }
        else if (errorCode == SFSAPIExtensionResponses.ExtensionResponseErrorCode.MAKE_MOVE_INVALID_FRIEND)
        {
            // An invalid friend ends the pending move and is reported to the caller as success
            // with NO_ERROR.
            DataToSynchronize.HasDataToSynchronize = false;

            if (onSynchronizationFinish != null)
            {
                onSynchronizationFinish(true, SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR);
            }
        }
        else
        {
            // Any other error retries the whole synchronization; the move is still pending.
            DataToSynchronize.HasDataToSynchronize = true;
            SynchronizeWithServer(onSynchronizationFinish);
        }
    }
    #endregion
}
