/// <summary>
/// Static server host and the location of the server-list file.
/// </summary>
public class SFSAPIServerConfig
{
	public static string serverName = "203.0.113.10";

	public static string URL_LIST_OF_SERVERS = "http://downloads.example/Installation/general/TanksVersionControl.properties";
}
