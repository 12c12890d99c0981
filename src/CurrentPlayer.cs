/*
 * Static holder for the local player's profile, kept in one SFSObject taken from
 * SFSAPIData.PlayerInfo. Initialize must run before the data-backed properties are read, since
 * they dereference that object. It builds the statistics, goods, bonus and weapon-timer wrappers
 * over that same object, so writes through them land in the shared data. A brand-new profile gets
 * default keys and, when online, is sent to the server with Synchronize, after which Initialize
 * calls itself again. In offline mode several getters return fixed values instead of reading the
 * data.
 */
using System;
using System.Text;
using Sfs2X.Requests;
using Sfs2X.Entities.Data;

public static class CurrentPlayer
{
	private static SFSObject data;
	private static TankStatistics stats;
	private static TankVirtualGoods virtualGoods;
	private static TankBonus tankBonus;
	/// <summary>
	/// Stored by Synchronize and invoked by OnPlayerInfoSynchronized; a second Synchronize before
	/// the reply replaces it.
	/// </summary>
	private static SuccessDelegate<SFSAPIExtensionResponses.ExtensionResponseErrorCode> onSynchronizeFinished;
	public static string Name
	{
		get
		{
			return InputFieldValidation.Instance.hideNotAllowedCharacters(SFSAPIData.Name());
		}
	}

	public static string Fbid
	{
		get
		{
			return SFSAPIData.FBID();
		}
	}

	public static string UUID
	{
		get
		{
			return SFSAPIData.UUID;
		}
	}

	public static UnityEngine.Texture2D Avatar
	{
		get
		{
            return SFSAPIData.Avatar;
		}
	}

	public static int Cash
	{
		get
		{
            if (OfflineMode.IsOffline)
                return 10;

            // A missing cash key reads as 0 rather than throwing.
            return data.ContainsKey("c") ? data.GetInt("c") : 0;
		}

		set
		{
			data.PutInt("c", value);
		}
	}

	public static int Experience
	{
		get
		{
            if (OfflineMode.IsOffline)
                return 100;

			// Experience is the first four bytes of the byte array under "s", decoded with
			// BitConverter in the machine's byte order.
			byte[] statsBytes = data.GetByteArray("s").Bytes;
			return BitConverter.ToInt32(statsBytes, 0);
		}

		set
		{
			byte[] statsBytes = data.GetByteArray("s").Bytes;
			byte[] experienceBytes = BitConverter.GetBytes(value); 
			ArrayHelper.ReplaceElementsAtPosition(statsBytes, 0, experienceBytes);
		}
	}

	public static int LevelOld
	{
		get
		{
            if (OfflineMode.IsOffline)
                return 0;

            if (data.ContainsKey("lv"))
				return data.GetInt("lv");
			
			return 0;
		}

		set
		{
			// Write-once: after "lv" exists, later assignments are ignored, so the stored level
			// keeps its first value.
			if (!data.ContainsKey("lv"))
				data.PutInt("lv",value);
		}
	}

	public static TankStatistics Statistics
	{
		get
		{
			return stats;
		}
	}

	public static TankVirtualGoods VirtualGoods
	{
		get
		{
			return virtualGoods;
		}
	}

	public static TankBonus Bonus
	{
		get
		{
			return tankBonus;
		}
	}

	public static TankType ChoosenTank
	{
		get
		{
            if (OfflineMode.IsOffline)
                return TankType.Tank1;

            return (TankType)data.GetByte("t");
        }

		set
		{
			data.PutByte("t", ((byte)value));
		}
	}

	public static PlanetType ChoosenPlanet
	{
		get
		{
			return (PlanetType)data.GetByte("p");
		}

		set
		{
			data.PutByte("p", ((byte)value));
		}
	}

	public static Sfs2X.Entities.Data.SFSObject PlayerInfo
	{
		get
		{
			return data;
		}
	}

	public static bool IsInitialized
	{
		get;
		private set;
	}

	public static WeaponTimer WeaponsTimer
	{
		get;
		private set;
	}

    public static void Initialize(ActionDelegate onFinish)
	{
		data = SFSAPIData.PlayerInfo;
		bool isNewPlayerInfo = data == null;
		
		if(isNewPlayerInfo)
		{
			data = new SFSObject();
			// "v" stamps the layout version; profiles created here start at 1.
			data.PutInt("v", 1);
			stats = new TankStatistics(data);
			virtualGoods = new TankVirtualGoods(data);
			tankBonus = new TankBonus(data);
			
			ChoosenTank = TankType.Tank1;
			ChoosenPlanet = PlanetType.Planet1;
			Cash = 0;
			Statistics.Exp = 0;
			
			virtualGoods.MarkTankAsBought(TankType.Tank1);
			LevelOld = 0;
		}
		else
		{
			stats = new TankStatistics(data);
			virtualGoods = new TankVirtualGoods(data);
			tankBonus = new TankBonus(data);
			// Because LevelOld is write-once, this only stores the rank derived from experience
			// when "lv" was not yet present.
			LevelOld = GameHelper.GetRank(Experience);
		}
		
		WeaponsTimer = new WeaponTimer(data);
		WeaponsTimer.SetNotifications();

		if(isNewPlayerInfo && !OfflineMode.IsOffline)
		{
			// The success flag is not checked; whatever the reply, Initialize runs again and
			// re-reads SFSAPIData.PlayerInfo.
			Synchronize(delegate(bool successed, SFSAPIExtensionResponses.ExtensionResponseErrorCode obj)
			{
				Initialize(onFinish);
			});
		}
		else
		{
			IsInitialized = true;

			if(onFinish != null)
				onFinish();
		}
	}

	public static void Synchronize(SuccessDelegate<SFSAPIExtensionResponses.ExtensionResponseErrorCode> onFinish)
    {
		onSynchronizeFinished = onFinish;
		// Subscribes before sending so the reply cannot be missed; the handler unsubscribes
		// itself.
		SFSAPIExtensionResponses.onRequestResponse += OnPlayerInfoSynchronized;
		SFSAPIExtensionRequests.SynchronizePlayerInfo(data);
	}

	private static void OnPlayerInfoSynchronized(RequestType type, SFSAPIExtensionResponses.ExtensionResponseErrorCode errorCode, SFSObject parameters)
	{
		// The shared response event carries every request type; other types are ignored and leave
		// the subscription in place.
		if(type != RequestType.REQUEST_SYNCHRONIZE_PLAYER_INFO)
			return;

		SFSAPIExtensionResponses.onRequestResponse -= OnPlayerInfoSynchronized;

		if(onSynchronizeFinished != null)
			onSynchronizeFinished(errorCode == SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR, errorCode);
	}
}
