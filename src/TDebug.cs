using UnityEngine;

/// <summary>
/// The game's own log entry point; errors go to the engine log.
/// </summary>
public static class TDebug
{
	public static void LogError(string message)
	{
		Debug.LogError(message);
	}
}
