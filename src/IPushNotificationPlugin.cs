/// <summary>
/// Push-notification contract: initialise, return the XID and device ID strings, and set the badge
/// counter.
/// </summary>
public interface IPushNotificationPlugin {
	void Init();

	string GetXID();

	string GetDeviceID();

    void SetBadgeCounter(int number);
}
