// Stands in for the push notification manager plug-in (PushNotificationManager), the front over
// the platform's push plug-in. There is no push service here: no device id, no XID and no push
// configuration.
public class PushNotificationManager
{
    private static PushNotificationManager instance;

    private readonly IPushNotificationPlugin plugin = PushNotificationPluginAND.Instance;

    public static PushNotificationManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new PushNotificationManager();
            }
            return instance;
        }
    }

    public string GetPushConfiguration()
    {
        return null;
    }

    public string GetDeviceID()
    {
        return plugin.GetDeviceID();
    }

    public string GetXID()
    {
        return plugin.GetXID();
    }
}
