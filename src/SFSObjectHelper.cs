using System;
using Sfs2X.Entities.Data;
using Sfs2X.Util;

/// <summary>
/// Turns an SFSObject into text for PlayerPrefs and back: the SmartFox binary form, base64
/// encoded (so a valid stored value always has a length divisible by 4).
/// </summary>
public static class SFSObjectHelper
{
	/// <summary>
	/// A null object is stored as the empty string.
	/// </summary>
	public static string ToString(SFSObject obj)
	{
		if (obj == null)
		{
			return string.Empty;
		}
		return Convert.ToBase64String(obj.ToBinary().Bytes);
	}

	/// <summary>
	/// Null or empty text gives null.
	/// </summary>
	public static SFSObject FromString(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return null;
		}
		return (SFSObject)SFSObject.NewFromBinaryData(new ByteArray(Convert.FromBase64String(text)));
	}
}
