using UnityEngine;

/// <summary>
/// Static access to stored player settings, each read from and written to preferences under its own
/// key constant.
/// </summary>
public class GameSettings
{
	public const string KEY_PUSH_ENABLED = "SettingsPush";
	public const string KEY_RANDOM_ENABLED = "SettingsRandom";
	public const string KEY_SOUND_FX_ENABLED = "SettingsFX";
	public const string KEY_AMBIENT_SOUND_ENABLED = "SettingsAmbient";
	public const string KEY_LANGUAGE = "SettingsLanguage";
	public const string KEY_HD = "SettingsHD";
	
	public const int NumberOfLanguages = 9;

    /// <summary>
    /// Has no default for a missing key, unlike the settings below; the result is whatever
    /// GetUserBool returns then.
    /// </summary>
    public static bool CanBeRandom
    {
        get
        {
            return UserPlayerPrefs.GetUserBool(KEY_RANDOM_ENABLED);
        }
		
		set
		{
			UserPlayerPrefs.SetUserBool(KEY_RANDOM_ENABLED, value);
		}
	}

	public static bool PushEnabled
	{
		get
		{
			// When nothing is stored yet, push, sound effects and ambient sound count as enabled.
			if (!UserPlayerPrefs.HasUserKey(KEY_PUSH_ENABLED))
			{
				return true;
			}
			
			return UserPlayerPrefs.GetUserBool(KEY_PUSH_ENABLED);
		}
		
		set
		{
			UserPlayerPrefs.SetUserBool(KEY_PUSH_ENABLED, value);
		}
	}

	public static bool SoundFXEnabled
	{
		get
		{
			if (!UserPlayerPrefs.HasUserKey(KEY_SOUND_FX_ENABLED))
			{
				return true;
			}
			return UserPlayerPrefs.GetUserBool(KEY_SOUND_FX_ENABLED);
		}
		set
		{
			 UserPlayerPrefs.SetUserBool(KEY_SOUND_FX_ENABLED, value);
		}
	}

	public static bool AmbientSoundEnabled
	{
		get
		{
			if (!UserPlayerPrefs.HasUserKey(KEY_AMBIENT_SOUND_ENABLED))
			{
				return true;
			}
			return UserPlayerPrefs.GetUserBool(KEY_AMBIENT_SOUND_ENABLED);
		}
		
		set
		{
			 UserPlayerPrefs.SetUserBool(KEY_AMBIENT_SOUND_ENABLED, value);
		}
	}

	public static int CurrentLanguage 
	{
		get
		{
			// Uses plain PlayerPrefs rather than the per-user store. Unity's GetInt returns 0 when
			// the key is missing, so language 0 is the default.
			return PlayerPrefs.GetInt(KEY_LANGUAGE);
		}
		set
		{
			PlayerPrefs.SetInt(KEY_LANGUAGE, value);
		}
	}

	public static bool ShowHD
	{
		get
		{
			Debug.Log("Show HD, width = " + Screen.width + ", constains key = " + UserPlayerPrefs.HasKey(KEY_HD));
			// Uses HasKey and GetBool, not the per-user variants used by the other settings.
			if (UserPlayerPrefs.HasKey(KEY_HD))
			{
				return UserPlayerPrefs.GetBool(KEY_HD);
			}
			else
			{
				// With no stored choice, HD turns on for screens at least 1536 pixels wide; a
				// width of 1536 gives true, 1535 gives false.
				return Screen.width >= 1536;
			}
		}
		set
		{
			UserPlayerPrefs.SetBool(KEY_HD, value);
			// Saved right away, so the choice persists even if the app closes before Unity's own
			// save.
			PlayerPrefs.Save();
		}
	}
}
