using UnityEngine;

/// <summary>
/// The game's logger, writing through the engine's Debug log.
/// </summary>
public static class UDebug
{
	public static void Log(string message)
	{
		Debug.Log(message);
	}

	public static void LogWarning(string message)
	{
		Debug.LogWarning(message);
	}

	public static void LogError(string message)
	{
		Debug.LogError(message);
	}
}
