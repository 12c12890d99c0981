/*
 * Specializes Remote for this game. Logs go under the "Tank" directory, and log file names are
 * prefixed with the player's nick when one is known. Each log header lists the platform and the
 * player's identifiers between two banner lines.
 */
using System;
using System.Text;
using UnityEngine;

public class TankRemote : Remote
{
    #region Constructors

    public TankRemote()
    {
    }

    #endregion

    #region Methods

    public override string GetGameDirectory()
    {
        return "Tank";
    }

    protected override string CreateLogFileName()
    {
        string fileName = base.CreateLogFileName();
        // With no nick, the base name is used unchanged; for example, nick "ace" and base name
        // "log.txt" give "acelog.txt".
        if( SFSAPIData.Nick() != null )
        {
            fileName = SFSAPIData.Nick() + fileName;
        }

        return fileName;
    }

    protected override string MakeHeader(string logString, string stackTrace, LogType type)
    {
        StringBuilder builder = new StringBuilder();

        builder.AppendLine("================================ HEADER ==========================");
        AppendSystemToHeader(builder);
        AppendPlayerInfoToHeader(builder);
        builder.AppendLine("================================ HEADER ==========================");

        return builder.ToString();
    }

    private void AppendSystemToHeader(StringBuilder builder)
    {
        string platform = String.Empty;

        platform = "Android";

        builder.AppendLine("System: " + platform);
    }

    private void AppendPlayerInfoToHeader(StringBuilder builder)
    {
        builder.AppendLine("UUID: " + StringOrNull(SFSAPIData.UUID));
        builder.AppendLine("Nick: " + StringOrNull(SFSAPIData.Nick()));
        builder.AppendLine("Name: " + StringOrNull(SFSAPIData.Name()));
        builder.AppendLine("Mail: " + StringOrNull(SFSAPIData.Email()));
        builder.AppendLine("FBID: " + StringOrNull(SFSAPIData.FBID()));
    }

    /// <summary>
    /// Missing fields print as "NULL", so every header has the same five lines after the system
    /// line.
    /// </summary>
    private string StringOrNull(string str)
    {
        return (str == null) ? "NULL" : str;
    }

    #endregion
}
