// Stands in for the iOS push notification plug-in (PushNotificationPluginIOS). It raises
// onPushXIDUpdated when the push service hands the device a new XID; there is no push service
// here, so it never does.
public class PushNotificationPluginIOS
{
    public delegate void XIDUpdatedDelegate(string xid);

    public static event XIDUpdatedDelegate onPushXIDUpdated;
}
