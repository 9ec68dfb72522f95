using UnityEngine;

/// <summary>
/// Start-up settings for frame rate, screen sleep, vSync and memory.
/// </summary>
public static class PerformanceOptimizer
{
    /// <summary>
    /// Run at 60 frames per second and keep the screen awake during play
    /// </summary>
    public static void OptimizeForMobile()
    {
        Application.targetFrameRate = 60;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        ProductionLogger.LogImportant($"Target frame rate {Application.targetFrameRate}, screen never sleeps");
    }

    /// <summary>
    /// Turn vSync off so the target frame rate applies
    /// </summary>
    public static void OptimizeGraphics()
    {
        QualitySettings.vSyncCount = 0;
        ProductionLogger.LogImportant($"vSync count {QualitySettings.vSyncCount}");
    }

    /// <summary>
    /// Free unused assets and collect garbage
    /// </summary>
    public static void OptimizeMemory()
    {
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
        ProductionLogger.LogImportant("Unused assets unloaded, garbage collected");
    }
}
