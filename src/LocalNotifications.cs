/*
 * Schedules and cancels local notifications through PushNotificationPluginAND, keyed by an action
 * string that Cancel also takes.
 */
using System;
using UnityEngine;
public class LocalNotifications{

    public static void ScheduleSeconds(string action, int seconds, string title, string message, string ticker)
    {
        Schedule(action, DateTime.Now.AddSeconds(seconds), title, message, ticker);
    }

    public static void Schedule(string action, DateTime time, string title, string message, string ticker)
    {
        // The time becomes whole seconds from now, cut toward zero: 90.7 s gives 90, and a past
        // time gives a negative count.
        int seconds = (int)((time.Subtract(DateTime.Now)).TotalSeconds);

        PushNotificationPluginAND.Instance.setLocalPushNowAction(title, message, ticker, seconds, action);
    }

    public static void Cancel(string action)
    {
        PushNotificationPluginAND.Instance.cancelLocalNotification(action);
    }
}
