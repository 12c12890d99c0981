/*
 * Abstract base for another player's data, wrapping one SFSAPIFriend record and the PlayerInfo and
 * GameState objects it carries. The constructor creates an empty PlayerInfo stamped with
 * CurrentVersion when none exists. It then calls the virtual factory methods, so the goods,
 * statistics, bonus and game wrappers all read and write that same object; subclasses supply
 * CreateGame and may replace the others. Each constructed player is put into a static UUID map
 * that GetPlayerForUUID reads. Last-change times live in per-user prefs keyed by "LastChange" plus
 * the UUID.
 */
using System;
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using Stats;
using UnityEngine;

/// <summary>
/// Klasa stworzona do trzymania informacji o postaciach przeciwników.
/// </summary>
public abstract class Player
{
    /// <summary>
    /// Written into "v" of newly created PlayerInfo objects, and used by Version when no "v" key
    /// exists.
    /// </summary>
    public const int CurrentVersion = 2;
    private SuccessDelegate<SFSAPIExtensionResponses.ExtensionResponseErrorCode> synchronizationListener;
	protected SFSAPIFriend data;
	protected int version;
    /// <summary>
    /// Static and shared by all players; no member here removes entries.
    /// </summary>
    static Dictionary<string, Player> uuidToPlayer = new Dictionary<string, Player>();

	public Player(SFSAPIFriend data)
	{
		this.data = data;

		// This must come before the factory calls, since each of them reads data.PlayerInfo.
		if (data.PlayerInfo == null)
			CreateNewPlayerInfo();

		VirtualGoods = CreateVirtualGoods();
		Statistics = CreateStatistics();
		Bonus = CreateBonus();
		Game = CreateGame();

        uuidToPlayer.SetValue(data.UUID, this);
	}

    public static Player GetPlayerForUUID(string uuid)
    {
        // An unknown UUID returns null instead of throwing.
        if (!uuidToPlayer.ContainsKey(uuid))
            return null;

        return uuidToPlayer[uuid];
    }

	/// <summary>
	/// Name to nick gracza.
	/// </summary>
	public virtual string Name
	{
		get
		{
			return data.Name;
		}
	}

	/// <summary>
	/// To ID gracza w FB.
	/// </summary>
	public virtual string Fbid
	{
		get
		{
			return data.FBID;
		}
	}

	/// <summary>
	/// To UUID czyli id gracza w grze.
	/// </summary>
	public virtual string UUID
	{
		get
		{
			return data.UUID;
		}
	}

	/// <summary>
	/// To avatar gracza, któr oprocz imienia widać w menu.
	/// </summary>
	public virtual UnityEngine.Texture2D Avatar
	{
		get
		{
			return data.Avatar;
		}
	}

	/// <summary>
	/// Tutaj przechowywany jest czas ostatniej zmiany na użytkowniku.
	/// </summary>
	public virtual DateTime LastChangeTime
	{
		get
		{

            // The first read stores the current time, so a player never seen before reads as
            // changed now.
            if(!UserPlayerPrefs.HasUserKey("LastChange" + data.UUID))
            {
                LastChangeTime = DateTime.Now;
            }

            return UserPlayerPrefs.GetUserDateTime("LastChange" + data.UUID);
            

		}
		set
		{
            UserPlayerPrefs.SetUserDateTime("LastChange" + data.UUID, value);
		}
	}

    public static void ClearLastChangeTime(string uuid)
    {
        if(UserPlayerPrefs.HasUserKey("LastChange" + uuid))
        { 
            UserPlayerPrefs.DeleteUserKey("LastChange" + uuid);
        }
    }
	
	public virtual bool CanBePoked
	{
		get
		{
			return data.CanBePoked();
		}
	}
	
	public virtual void ClearPokeSent()
	{
		data.ClearPokeSent();
	}
	
	public virtual void SetPokeSent()
	{
		data.SetPokeSent();
	}
	
	public virtual TimeSpan TimeToPoke
	{
		get
		{
			return data.TimeToNextPokeFormatted();
		}
	}
	
	
	public virtual int Experience
	{
		get
		{
			// Experience is the first four bytes of the "s" byte array, the same key and offset
			// that Stats.Statistics.Exp uses.
			byte[] statisticsBytes = data.PlayerInfo.GetByteArray("s").Bytes;
			return BitConverter.ToInt32(statisticsBytes, 0);
		}
		
		set
		{
			byte[] statisticsBytes = data.PlayerInfo.GetByteArray("s").Bytes;
			byte[] valueBytes = BitConverter.GetBytes(value); 
			ArrayHelper.ReplaceElementsAtPosition(statisticsBytes, 0, valueBytes);
		}
	}

	public int Cash
	{
		get
		{
			return data.PlayerInfo.GetInt("c");
		}
		set
		{
			data.PlayerInfo.PutInt("c", value);
		}
	}
	
	public Sfs2X.Entities.Data.SFSObject GameState
	{
		get
		{
			return data.GameState;
		}
	}
	
	public Sfs2X.Entities.Data.SFSObject PlayerInfo
	{
		get
		{
			return data.PlayerInfo;
		}
	}

	public int Version
	{
		get
		{
			// A missing "v" is written as CurrentVersion during the read, so reading this property
			// can change PlayerInfo.
			if(!data.PlayerInfo.ContainsKey("v"))
				data.PlayerInfo.PutInt("v", CurrentVersion);

			return data.PlayerInfo.GetInt("v");
		}

		set
		{
			data.PlayerInfo.PutInt("v", value);
		}
	}

	public virtual PlayerGame Game
	{
		get;
		private set;
	}

	public virtual ToggleServerValues VirtualGoods
	{
		get;
		private set;
	}

	public virtual Stats.Statistics Statistics
	{
		get;
		private set;
	}

	public virtual ToggleServerValues Bonus
	{
		get;
		private set;
	}

	/// <summary>
	/// Tworzy nową tablicę, która będzie reprezentowała informacje o graczu.
	/// </summary>
	protected virtual void CreateNewPlayerInfo()
	{
		SFSObject newPlayerInfo = new SFSObject();
		newPlayerInfo.PutInt("v", CurrentVersion);
		data.PlayerInfo = newPlayerInfo;
	}

	protected virtual ToggleServerValues CreateVirtualGoods()
	{
		// "b" holds the goods bits and "n" the bonus bits, each as its own byte array in
		// PlayerInfo.
		return new ToggleServerValues(data.PlayerInfo, "b");
	}

	protected virtual Statistics CreateStatistics()
	{
		return new Statistics(data.PlayerInfo);
	}

	protected virtual ToggleServerValues CreateBonus()
	{
		return new ToggleServerValues(data.PlayerInfo, "n");
	}
	
	protected abstract PlayerGame CreateGame();
}
