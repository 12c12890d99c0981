/*
 * Caches economic and gameplay balance objects by version in static dictionaries and mirrors both
 * the data and the current version numbers into PlayerPrefs. ParseBalanceData takes a server
 * payload, records the versions, and stores and saves each data block. GetEconomicBalance and
 * GetGameplayBalance serve a version from memory, or fall back to the saved string when it is not
 * cached. The version loaders restore the current numbers from PlayerPrefs.
 */
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using UnityEngine;

public class SFSAPIBalanceInternal : MonoBehaviour
{
	private const string keyCurrentEconomicBalanceVersion = "economic_balance_version";

	private const string keyCurrentGameplayBalanceVersion = "gameplay_balance_version";

	private const string keyEconomicBalance = "economic_balance";

	private const string keyGameplayBalance = "gameplay_balance";

	/// <summary>
	/// Parsed balance data keyed by version number; only ParseBalanceData fills these dictionaries.
	/// </summary>
	public static Dictionary<int, SFSObject> economicBalanceByVersion = new Dictionary<int, SFSObject>();

	public static Dictionary<int, SFSObject> gameplayBalanceByVersion = new Dictionary<int, SFSObject>();

	/// <summary>
	/// Current versions, restored from PlayerPrefs and overwritten by server data; each stays 0
	/// when nothing has been stored.
	/// </summary>
	public static int currentEconomicBalanceVersion;

	public static int currentGameplayBalanceVersion;

	public static SFSObject GetEconomicBalance(int version)
	{
		// On a cache miss the saved copy is decoded and returned, possibly as null, without being
		// added to the dictionary.
		if (!SFSAPIBalanceInternal.economicBalanceByVersion.ContainsKey(version))
		{
			return SFSAPIBalanceInternal.LoadEconomicBalanceDataFromRMS(version);
		}
		return (!SFSAPIBalanceInternal.economicBalanceByVersion.ContainsKey(version)) ? null : SFSAPIBalanceInternal.economicBalanceByVersion[version];
	}

	public static SFSObject GetGameplayBalance(int version)
	{
		if (!SFSAPIBalanceInternal.gameplayBalanceByVersion.ContainsKey(version))
		{
			return SFSAPIBalanceInternal.LoadGameplayBalanceDataFromRMS(version);
		}
		return (!SFSAPIBalanceInternal.gameplayBalanceByVersion.ContainsKey(version)) ? null : SFSAPIBalanceInternal.gameplayBalanceByVersion[version];
	}

	public static void SaveCurrentEconomicBalanceVersionToRMS()
	{
		// Save writes to disk right away instead of waiting for the usual flush.
		PlayerPrefs.SetInt("economic_balance_version", SFSAPIBalanceInternal.currentEconomicBalanceVersion);
		PlayerPrefs.Save();
	}

	public static void SaveCurrentGameplayBalanceVersionToRMS()
	{
		PlayerPrefs.SetInt("gameplay_balance_version", SFSAPIBalanceInternal.currentGameplayBalanceVersion);
		PlayerPrefs.Save();
	}

	public static void LoadCurrentEconomicBalanceVersionFromRMS()
	{
		// Without the key, the current version keeps its existing value.
		if (PlayerPrefs.HasKey("economic_balance_version"))
		{
			SFSAPIBalanceInternal.currentEconomicBalanceVersion = PlayerPrefs.GetInt("economic_balance_version", 0);
		}
	}

	public static void LoadCurrentGameplayBalanceVersionFromRMS()
	{
		if (PlayerPrefs.HasKey("gameplay_balance_version"))
		{
			SFSAPIBalanceInternal.currentGameplayBalanceVersion = PlayerPrefs.GetInt("gameplay_balance_version", 0);
		}
	}

	public static SFSObject LoadEconomicBalanceDataFromRMS(int version)
	{
		// The key joins the prefix and the version, for example economic_balance_7.
		string key = "economic_balance_" + version;
		SFSObject result = null;
		if (PlayerPrefs.HasKey(key))
		{
			string data = PlayerPrefs.GetString(key, string.Empty);
			// A string whose length is not a multiple of four is skipped, and null is returned.
			if (data.Length % 4 == 0)
			{
				result = SFSObjectHelper.FromString(data);
			}
		}
		return result;
	}

	public static SFSObject LoadGameplayBalanceDataFromRMS(int version)
	{
		string key = "gameplay_balance_" + version;
		SFSObject result = null;
		if (PlayerPrefs.HasKey(key))
		{
			string data = PlayerPrefs.GetString(key, string.Empty);
			if (data.Length % 4 == 0)
			{
				result = SFSObjectHelper.FromString(data);
			}
		}
		return result;
	}

	public static void SaveEconomicBalanceDataToRMS(int version)
	{
		string key = "economic_balance_" + version;
		// Only a version already in the dictionary is written, and PlayerPrefs.Save is not called
		// here.
		if (SFSAPIBalanceInternal.economicBalanceByVersion.ContainsKey(version))
		{
			SFSObject value = SFSAPIBalanceInternal.economicBalanceByVersion[version];
			PlayerPrefs.SetString(key, SFSObjectHelper.ToString(value));
		}
	}

	public static void SaveGameplayBalanceDataToRMS(int version)
	{
		string key = "gameplay_balance_" + version;
		if (SFSAPIBalanceInternal.gameplayBalanceByVersion.ContainsKey(version))
		{
			SFSObject value = SFSAPIBalanceInternal.gameplayBalanceByVersion[version];
			PlayerPrefs.SetString(key, SFSObjectHelper.ToString(value));
		}
	}

	public static void ParseBalanceData(SFSObject parameters, bool fromLogin)
	{
		// The eb and gb entries each hold a version string and a data object; a block missing
		// either one is ignored.
		if (parameters.ContainsKey("eb"))
		{
			SFSObject economicBalance = (SFSObject)parameters.GetSFSObject("eb");
			if (economicBalance.ContainsKey("version") && economicBalance.ContainsKey("data"))
			{
				string economicVersion = economicBalance.GetUtfString("version");
				// int.Parse throws on a version string that is not numeric.
				SFSAPIBalanceInternal.currentEconomicBalanceVersion = int.Parse(economicVersion);
				SFSAPIBalanceInternal.SaveCurrentEconomicBalanceVersionToRMS();
				SFSObject economicData = (SFSObject)economicBalance.GetSFSObject("data");
				// Storing and saving both use SFSAPIBalance.CurrentEconomicBalanceVersion as the
				// key.
				SFSAPIBalanceInternal.economicBalanceByVersion[SFSAPIBalance.CurrentEconomicBalanceVersion] = economicData;
				SFSAPIBalanceInternal.SaveEconomicBalanceDataToRMS(SFSAPIBalance.CurrentEconomicBalanceVersion);
			}
		}
		if (parameters.ContainsKey("gb"))
		{
			SFSObject gameplayBalance = (SFSObject)parameters.GetSFSObject("gb");
			if (gameplayBalance.ContainsKey("version") && gameplayBalance.ContainsKey("data"))
			{
				string gameplayVersion = gameplayBalance.GetUtfString("version");
				int key = int.Parse(gameplayVersion);
				// Only a login payload changes the current gameplay version; other payloads just
				// cache and save that version's data.
				if (fromLogin)
				{
					SFSAPIBalanceInternal.currentGameplayBalanceVersion = int.Parse(gameplayVersion);
					SFSAPIBalanceInternal.SaveCurrentGameplayBalanceVersionToRMS();
				}
				SFSObject gameplayData = (SFSObject)gameplayBalance.GetSFSObject("data");
				SFSAPIBalanceInternal.gameplayBalanceByVersion[key] = gameplayData;
				SFSAPIBalanceInternal.SaveGameplayBalanceDataToRMS(key);
			}
		}
	}
}
