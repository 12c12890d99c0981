/*
 * Abstract base for the state of one game against another player, kept in the friend record's
 * GameState object. Subclasses define where battle, round and turn are stored. When no GameState
 * exists, the constructor creates an empty one and sets battle 1, round 0 and no turn. A static
 * map shared by all instances records by UUID which enemies have started a game, and CanStartGame
 * combines that with the turn.
 */
using Sfs2X.Entities.Data;
using System.Collections.Generic;

public abstract class PlayerGame
{
	protected SFSAPIFriend data;
    /// <summary>
    /// Entries are added by NotifyEnemyStartedGame and removed by NotifyEnemyFinishFirstGame; an
    /// absent UUID reads as not started.
    /// </summary>
    private static Dictionary<string, bool> enemiesThatStartedGame = new Dictionary<string, bool>();
    
    public abstract int BattleNumber
    {
        get;
        set;
    }

    public abstract int RoundNumber
    {
        get;
        set;
    }

    public abstract GameTurn Turn
    {
        get;
        set;
    }
    
	public PlayerGame(SFSAPIFriend data, Player player)
	{
		this.data = data;
		Player = player;

		// CreateGameState calls the abstract setters from the base constructor, so subclass
		// setters run before the subclass constructor body has run.
		if(data.GameState == null)
			CreateGameState();
	}

	public Player Player
    {
        get;
        private set;
    }

    public bool CanStartGame()
    {
        // Precedence is || then &&: the local player can start on their own turn (the opponent's
        // of this game's player), or when no turn is set and the enemy has not started.
        return this.Turn == GameTurn.MyTurn || this.Turn == GameTurn.NotSpecified && this.DoesEnemyStartedGame == false;
    }

    public bool DoesEnemyStartedGame
    {
        get
        {
            return enemiesThatStartedGame.ContainsKey(data.UUID) && enemiesThatStartedGame[data.UUID];
        }
    }

    public static void NotifyEnemyStartedGame(string uuid)
    {
        enemiesThatStartedGame.SetValue(uuid, true);
    }

    public static void NotifyEnemyFinishFirstGame(string uuid)
    {
        if (enemiesThatStartedGame.ContainsKey(uuid))
            enemiesThatStartedGame.Remove(uuid);
    }

    public void NotifyEnemyStartedGame()
    {
        NotifyEnemyStartedGame(this.data.UUID);
    }

    public string LastChatMessage
    {
        get
        {
            if (OfflineMode.IsOffline)
                return "Pierwsza linia\n druga linia\n trzecia linia\n czwarta linia";

            // A missing "c" key reads as empty, and the setter stores null as empty too.
            return data.GameState.ContainsKey("c") ? data.GameState.GetUtfString("c") : string.Empty;
        }

        set
        {
            data.GameState.PutUtfString("c", value != null ? value : string.Empty);
        }
    }

	protected virtual void CreateGameState()
	{
		SFSObject newGameData = new SFSObject();
		data.GameState = newGameData;
		
		//Setting battle number
		BattleNumber = 1;
		RoundNumber = 0;
		Turn = GameTurn.NotSpecified;
	}
}
