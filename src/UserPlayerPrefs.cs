/*
 * Wraps Unity PlayerPrefs with typed getters and setters. The User variants prefix each key with
 * the current player's UUID, or Offline: when offline, so each identity on the device keeps its
 * own values. Bools are stored as ints; arrays, byte arrays and DateTime values are stored as
 * strings through StringEncoder. None of these setters call PlayerPrefs.Save.
 */
using System;
using System.Text;
using UnityEngine;

public static class UserPlayerPrefs
{
	public static bool HasKey(string key)
	{
		return PlayerPrefs.HasKey(key);
	}

	public static bool HasUserKey(string key)
	{
		// The prefix is resolved at call time, so the same name refers to a different stored value
		// after the UUID or the offline mode changes.
		return UserPlayerPrefs.HasKey(UserPlayerPrefs.GetUserKey(key));
	}

	public static void SetUserInt(string key, int value)
	{
		UserPlayerPrefs.SetInt(UserPlayerPrefs.GetUserKey(key), value);
	}

	public static void SetUserFloat(string key, float value)
	{
		UserPlayerPrefs.SetFloat(UserPlayerPrefs.GetUserKey(key), value);
	}

	public static void SetUserString(string key, string value)
	{
		UserPlayerPrefs.SetString(UserPlayerPrefs.GetUserKey(key), value);
	}

	public static void SetUserBool(string key, bool value)
	{
		UserPlayerPrefs.SetBool(UserPlayerPrefs.GetUserKey(key), value);
	}

	public static void SetUserArray<T>(string key, T[] array, ConvertDelegate<T, string> converter)
	{
		UserPlayerPrefs.SetArray<T>(UserPlayerPrefs.GetUserKey(key), array, converter);
	}

	public static void SetUserByteArray(string key, byte[] array)
	{
		UserPlayerPrefs.SetByteArray(UserPlayerPrefs.GetUserKey(key), array);
	}

	public static void SetUserArray<T>(string key, T[] array)
	{
		UserPlayerPrefs.SetArray<T>(UserPlayerPrefs.GetUserKey(key), array);
	}

	public static void SetUserDateTime(string key, DateTime time)
	{
		UserPlayerPrefs.SetDateTime(UserPlayerPrefs.GetUserKey(key), time);
	}

	public static int GetUserInt(string key)
	{
		return UserPlayerPrefs.GetInt(UserPlayerPrefs.GetUserKey(key));
	}

	public static float GetUserFloat(string key)
	{
		return UserPlayerPrefs.GetFloat(UserPlayerPrefs.GetUserKey(key));
	}

	public static string GetUserString(string key)
	{
		return UserPlayerPrefs.GetString(UserPlayerPrefs.GetUserKey(key));
	}

	public static bool GetUserBool(string key)
	{
		return UserPlayerPrefs.GetBool(UserPlayerPrefs.GetUserKey(key));
	}

	public static T[] GetUserArray<T>(string key, T[] array, ConvertDelegate<string, T> converter)
	{
		return UserPlayerPrefs.GetArray<T>(UserPlayerPrefs.GetUserKey(key), converter);
	}

	public static T[] GetUserArray<T>(string key)
	{
		return UserPlayerPrefs.GetArray<T>(UserPlayerPrefs.GetUserKey(key));
	}

	public static byte[] GetUserByteArray(string key)
	{
		return UserPlayerPrefs.GetByteArray(UserPlayerPrefs.GetUserKey(key));
	}

	public static DateTime GetUserDateTime(string key)
	{
		return UserPlayerPrefs.GetDateTime(UserPlayerPrefs.GetUserKey(key));
	}

	public static void DeleteUserKey(string key)
	{
		PlayerPrefs.DeleteKey(UserPlayerPrefs.GetUserKey(key));
	}

	public static void SetInt(string key, int value)
	{
		PlayerPrefs.SetInt(key, value);
	}

	public static void SetFloat(string key, float value)
	{
		PlayerPrefs.SetFloat(key, value);
	}

	public static void SetString(string key, string value)
	{
		PlayerPrefs.SetString(key, value);
	}

	public static void SetBool(string key, bool value)
	{
		// Stored as 1 or 0; GetBool treats only exactly 1 as true, and a missing key reads as 0,
		// which is false.
		PlayerPrefs.SetInt(key, (!value) ? 0 : 1);
	}

	public static void SetArray<T>(string key, T[] array, ConvertDelegate<T, string> converter)
	{
		UserPlayerPrefs.SetString(key, StringEncoder.EncodeArray<T>(array, converter));
	}

	public static void SetByteArray(string key, byte[] array)
	{
		UserPlayerPrefs.SetString(key, StringEncoder.EncodeByteArray(array));
	}

	public static void SetArray<T>(string key, T[] array)
	{
		UserPlayerPrefs.SetString(key, StringEncoder.EncodeArray<T>(array));
	}

	public static void SetDateTime(string key, DateTime time)
	{
		// ToBinary packs the ticks and the Kind into one long; its 8 bytes then go through the
		// byte-array encoding.
		byte[] array = BitConverter.GetBytes(time.ToBinary());
		UserPlayerPrefs.SetByteArray(key, array);
	}

	public static int GetInt(string key)
	{
		// Missing keys return the PlayerPrefs defaults: 0, 0f or an empty string.
		return PlayerPrefs.GetInt(key);
	}

	public static float GetFloat(string key)
	{
		return PlayerPrefs.GetFloat(key);
	}

	public static string GetString(string key)
	{
		return PlayerPrefs.GetString(key);
	}

	public static bool GetBool(string key)
	{
		return PlayerPrefs.GetInt(key) == 1;
	}

	public static T[] GetArray<T>(string key, ConvertDelegate<string, T> converter)
	{
		string data = UserPlayerPrefs.GetString(key);
		return StringEncoder.DecodeArray<T>(data, converter);
	}

	public static T[] GetArray<T>(string key)
	{
		string data = UserPlayerPrefs.GetString(key);
		return StringEncoder.DecodeArray<T>(data);
	}

	public static byte[] GetByteArray(string key)
	{
		string data = UserPlayerPrefs.GetString(key);
		return StringEncoder.DecodeByteArray(data);
	}

	public static DateTime GetDateTime(string key)
	{
		byte[] array = UserPlayerPrefs.GetByteArray(key);
		// Rebuilds the long from the first 8 decoded bytes, the reverse of SetDateTime.
		return DateTime.FromBinary(BitConverter.ToInt64(array, 0));
	}

	public static void DeleteKey(string key)
	{
		PlayerPrefs.DeleteKey(key);
	}

	private static string GetUUID()
	{
		// The prefix is joined straight onto the key with no separator added.
		return (!OfflineMode.IsOffline) ? SFSAPIData.UUID : "Offline:";
	}

	private static string GetUserKey(string key)
	{
		return UserPlayerPrefs.GetUUID() + key;
	}
}
