/// <summary>
/// Static SmartFox connection settings: port, zone name, debug and reconnect flags, and timeouts.
/// </summary>
public class SFSAPIAdditionalConfig
{
	public static int SERVER_PORT = 9933;

	public static bool SMARTFOX_DEBUG;

	public static bool RECONNECT_AFTER_TIMEOUT = true;

	public static string ZONE_NAME = "tanks";

	public static int AUTOMATCH_FACEBOOK_FRIENDS_DELAY_HOURS = 24;

	public static float SMARTFOX_ADDRESS_CONNECTION_TIMEOUT = 3f;
}
