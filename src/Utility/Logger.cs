using UnityEngine;

/// <summary>
/// The app's log, written to the engine's log.
/// </summary>
public static class Logger
{
    public static void Log(string message)
    {
        Debug.Log(message);
    }

    public static void Warn(string message)
    {
        Debug.LogWarning(message);
    }

    public static void Err(string message)
    {
        Debug.LogError(message);
    }
}
