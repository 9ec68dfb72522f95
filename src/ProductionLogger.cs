using UnityEngine;

/// <summary>
/// Logging for release builds: important messages, warnings and the device's figures.
/// </summary>
public static class ProductionLogger
{
    public static void LogImportant(string message)
    {
        Debug.Log(message);
    }

    public static void LogWarning(string message)
    {
        Debug.LogWarning(message);
    }

    /// <summary>
    /// Log the operating system, system memory and screen in one line
    /// </summary>
    public static void LogSystemInfo()
    {
        Debug.Log($"System: {SystemInfo.operatingSystem}, memory {SystemInfo.systemMemorySize} MB, screen {Screen.width}x{Screen.height} at {Screen.dpi} dpi");
    }
}
