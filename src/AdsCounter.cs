/*
 * Keeps app launch and final-screen counts in player preferences, read back with a default of 0,
 * plus an in-memory flag telling whether ads were shown in the lobby.
 */
using UnityEngine;

public static class AdsCounter
{
    public static bool IsApplicationRunFirstTime
    {
        get
        {
            // Counts of 0 (never stored) and 1 both report a first run; only 2 or more return
            // false.
            if (AdsCounter.ApplicationStartCounter > 1)
            {
                return false;
            }
            return true;
        }
    }

    public static int ApplicationStartCounter
    {
        get
        {
            return PlayerPrefs.GetInt("ApplicationStartCounter", 0);
        }
        set
        {
            UserPlayerPrefs.SetInt("ApplicationStartCounter", value);
        }
    }

    public static int FinalScreenCounter
    {
        get
        {
            return PlayerPrefs.GetInt("FinalScreenCounter", 0);
        }
        set
        {
            PlayerPrefs.SetInt("FinalScreenCounter", value);
        }
    }

    public static bool WasAdsShownIsLobby { get; set; }
}
