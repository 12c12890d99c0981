using System;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Keeps the game's log in a file: once created, it receives every message the engine logs. The
/// file is started with the first message, under the header MakeHeader gives for it, and each
/// message is appended with its type; errors and exceptions also get their stack trace.
/// Subclasses name the directory and the file and make the header.
/// </summary>
public class Remote
{
    #region Fields

    /// <summary>
    /// Full path of the log file; null until the first message starts it.
    /// </summary>
    private string logFilePath;

    #endregion

    #region Constructors

    public Remote()
    {
        Application.RegisterLogCallback(HandleLog);
    }

    #endregion

    #region Methods

    /// <summary>
    /// Directory of the log files, relative to the application's data directory.
    /// </summary>
    public virtual string GetGameDirectory()
    {
        return "Logs";
    }

    /// <summary>
    /// Name of a new log file, from the local time it is started at, for example
    /// "_log_20240131_235959.txt".
    /// </summary>
    protected virtual string CreateLogFileName()
    {
        return "_log_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".txt";
    }

    /// <summary>
    /// Text written at the top of a new log file; the message that starts the file is passed in.
    /// </summary>
    protected virtual string MakeHeader(string logString, string stackTrace, LogType type)
    {
        return String.Empty;
    }

    private void HandleLog(string logString, string stackTrace, LogType type)
    {
        if (logFilePath == null)
        {
            string directory = Path.Combine(Application.persistentDataPath, GetGameDirectory());
            Directory.CreateDirectory(directory);
            logFilePath = Path.Combine(directory, CreateLogFileName());
            File.WriteAllText(logFilePath, MakeHeader(logString, stackTrace, type));
        }

        StringBuilder entry = new StringBuilder();
        entry.AppendLine(DateTime.Now.ToString("HH:mm:ss") + " [" + type + "] " + logString);
        if ((type == LogType.Error || type == LogType.Exception) && !String.IsNullOrEmpty(stackTrace))
        {
            entry.AppendLine(stackTrace);
        }
        File.AppendAllText(logFilePath, entry.ToString());
    }

    #endregion
}
