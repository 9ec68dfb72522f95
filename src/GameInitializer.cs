using UnityEngine;

/// <summary>
/// Runs startup optimizations and keeps this object alive across scenes.
/// </summary>
public class GameInitializer : MonoBehaviour
{
    void Awake()
    {
        InitializeOptimizations();
        
        // Ensure this GameObject persists across scene changes
        DontDestroyOnLoad(gameObject);
    }
    
    /// <summary>
    /// Initialize all optimization systems
    /// </summary>
    private void InitializeOptimizations()
    {
        ProductionLogger.LogImportant("=== GAME OPTIMIZATION STARTUP ===");
        
        // Initialize production logging system first
        ProductionLogger.LogSystemInfo();
        
        // Initialize performance optimizations
        PerformanceOptimizer.OptimizeForMobile();
        PerformanceOptimizer.OptimizeGraphics();
        PerformanceOptimizer.OptimizeMemory();
        
        // Initialize UI and graphics optimizations
        UIOptimizationHelper.OptimizeUIRaycasts();
        UIOptimizationHelper.OptimizeTextRaycasts();
        
        // Pre-warm audio pool
        AudioSourcePool.Instance.LogPoolStats();
        
        ProductionLogger.LogImportant("=== OPTIMIZATION COMPLETE ===");
    }
}
