/// <summary>
/// Static connection events raised by SFSAPIConnectionInternal and SFSAPICoreInternal.
/// </summary>
public class SFSAPIConnectionResponses
{
	public delegate void ConnectStartDelegate(bool isReconnect);

	public delegate void ConnectResponseDelegate(bool success, string message, bool timedOut);

	public delegate void ConnectionLostDelegate(string reason);

	public delegate void InternetConnectionDelegate(bool hasConnection);

	/// <summary>
	/// Each of these static fields starts null and keeps every handler added with +=, until it is
	/// removed with -= or the field is assigned anew.
	/// </summary>
	public static ConnectStartDelegate ConnectStart;

	public static ConnectResponseDelegate ConnectResponse;

	public static ConnectionLostDelegate ConnectionLost;

	public static InternetConnectionDelegate internetConnectionDelegate;
}
