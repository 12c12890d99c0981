using Sfs2X.Entities.Data;

/// <summary>
/// Reads the fields of a login reply (the login data the server sends with a successful login).
/// </summary>
public class SFSApiResponseParser
{
	/// <summary>
	/// The version status byte the server sends: how this client's version compares with the
	/// version it expects.
	/// </summary>
	public enum VersionCompare
	{
		ClientVersionOlder = 0,
		ClientVersionEqual = 1,
		ClientVersionNewer = 2,
	}

	public static bool IsClientVersionStatusSent(SFSObject parameters)
	{
		return parameters.ContainsKey(SFSAPIExtensionResponses.VERSION_STATUS);
	}

	public static VersionCompare GetClientVersionStatus(SFSObject parameters)
	{
		return (VersionCompare)parameters.GetByte(SFSAPIExtensionResponses.VERSION_STATUS);
	}

	/// <summary>
	/// The message the server gives with a version mismatch, or null.
	/// </summary>
	public static string GetClientWrongVersionText(SFSObject parameters)
	{
		return parameters.ContainsKey(SFSAPIExtensionResponses.ERROR_CODE_STRING) ? parameters.GetUtfString(SFSAPIExtensionResponses.ERROR_CODE_STRING) : null;
	}

	/// <summary>
	/// The password the server generated for a new account, or null.
	/// </summary>
	public static string GetPassword(SFSObject parameters)
	{
		return parameters.ContainsKey(SFSAPIExtensionResponses.PASSWORD) ? parameters.GetUtfString(SFSAPIExtensionResponses.PASSWORD) : null;
	}
}
