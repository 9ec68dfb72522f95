using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pool of audio sources created once at start-up and kept across scenes.
/// </summary>
public class AudioSourcePool : MonoBehaviour
{
    private static AudioSourcePool instance;

    [Tooltip("Number of audio sources created up front")]
    public int poolSize = 10;

    private readonly List<AudioSource> pool = new List<AudioSource>();

    /// <summary>
    /// The one pool; created on first use
    /// </summary>
    public static AudioSourcePool Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameObject("AudioSourcePool").AddComponent<AudioSourcePool>();
            }
            return instance;
        }
    }

    void Awake()
    {
        DontDestroyOnLoad(gameObject);

        // Pre-warm the pool
        for (int i = 0; i < poolSize; i++)
        {
            pool.Add(gameObject.AddComponent<AudioSource>());
        }
    }

    /// <summary>
    /// Log the pool size and how many sources are playing
    /// </summary>
    public void LogPoolStats()
    {
        int playing = 0;
        foreach (AudioSource source in pool)
        {
            if (source.isPlaying)
                playing++;
        }
        ProductionLogger.LogImportant($"Audio pool: {pool.Count} sources, {playing} playing");
    }
}
