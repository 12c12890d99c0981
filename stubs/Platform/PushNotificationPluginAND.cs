// Stands in for the Android push notification plug-in (PushNotificationPluginAND, the game's
// IPushNotificationPlugin). There is no push service here: no device id and no XID. Local
// notifications are recorded by their action key (a new one replaces the old, a cancel removes
// it) and logged, never shown.
using System.Collections.Generic;
using UnityEngine;

public class PushNotificationPluginAND : IPushNotificationPlugin
{
    private static PushNotificationPluginAND instance;

    private readonly Dictionary<string, string> localNotifications = new Dictionary<string, string>();

    private int badgeCounter;

    public static PushNotificationPluginAND Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new PushNotificationPluginAND();
            }
            return instance;
        }
    }

    public void Init()
    {
    }

    public string GetXID()
    {
        return null;
    }

    public string GetDeviceID()
    {
        return null;
    }

    public void SetBadgeCounter(int number)
    {
        badgeCounter = number;
    }

    public void setLocalPushNowAction(string title, string message, string ticker, int seconds, string action)
    {
        localNotifications[action] = title + ": " + message;
        Debug.Log("Local notification recorded, not shown: " + action + " in " + seconds + " s");
    }

    public void cancelLocalNotification(string action)
    {
        localNotifications.Remove(action);
    }
}
