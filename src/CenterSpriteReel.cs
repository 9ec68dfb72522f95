using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Drives the centre reel: cycles sprites at a steady cadence and turns the rotation image so it
/// stops at the angle of the drawn index.
/// </summary>
public class CenterSpriteReel : MonoBehaviour
{
    [Header("Sprites Array - Set from UI Inspector")]
    public List<Sprite> sprites = new List<Sprite>();
    [Header("Reel Image")]
    public Image centerImage; // Reference to the center Image component
    
    [Header("Z-Axis Rotation Image")]
    public Image rotationImage; // Image whose RectTransform will rotate on Z-axis
    
    [Header("Default Animation Settings")]
    [Tooltip("Default number of repeats for RestartSpin()")]
    public int defaultRepeats = 3;
    [Tooltip("Default duration in seconds for RestartSpin()")]
    public float defaultDuration = 2f;

    [Header("Reel rotation timing")]
    [Tooltip("Total seconds for one continuous spin at constant angular speed until the exact stop (fixed to 7s).")]
    [SerializeField] private float reelSpinTotalDuration = 7f;
    [Tooltip("Minimum full 360° turns to travel along the spin direction (extra turns added beyond the shortest path to the target).")]
    [SerializeField] private float reelMinFullRotations = 5f;
    
    private Image imageComponent;
    private RectTransform rotationRectTransform;
    private float currentZRotation = 0f;
    private bool isAnimating = false;
    private Coroutine rotationCoroutine;
    private int targetStopIndex = -1; // Target index where animation should stop

    /// <summary>
    /// Returns true if spin animation is currently playing.
    /// </summary>
    public bool IsAnimating => isAnimating;
    
    void Awake()
    {
        // Auto-assign center Image component if not set
        if (centerImage != null)
        {
            imageComponent = centerImage;
        }
        else
        {
            // Fallback: Try to get from same GameObject
            imageComponent = GetComponent<Image>();
        }
        
        if (imageComponent == null)
        {
            Debug.LogError("CenterSpriteReel: Image component not found!");
        }
        
        // Initialize rotation image RectTransform
        if (rotationImage != null)
        {
            rotationRectTransform = rotationImage.GetComponent<RectTransform>();
            if (rotationRectTransform == null)
            {
                Debug.LogError("CenterSpriteReel: RotationImage does not have a RectTransform component!");
            }
        }
        else
        {
            Debug.LogWarning("CenterSpriteReel: RotationImage not assigned. Z-axis rotation will not work.");
        }
    }

    /// <summary>
    /// Get Z-axis rotation value for a given number (sprite index).
    /// The number is first mapped to (10 - n) % 10, then
    /// Formula: Z = (−5 − 35×n − 5×floor((n+2)/4)) mod 360
    /// </summary>
    /// <param name="n">Number index (0-9 corresponds to sprite index)</param>
    /// <returns>Normalized theta degrees in range [0, 360)</returns>
    private float GetZRotationValue(int n)
    {
        // Mirrors the index first, 3 becomes 7 and 0 stays 0, before the angle formula. Example
        // n=7 after mapping: -5 - 245 - 5*floor(9/4)=10 gives -260, normalised to 100.
        n = (10 - n) % 10;

        // Formula: Z = (−5 − 35×n − 5×floor((n+2)/4)) mod 360
        float theta = (-5f - 35f * n - 5f * Mathf.Floor((n + 2f) / 4f)) % 360f;
        
        // Normalize to positive range [0, 360)
        if (theta < 0)
            theta += 360f;
        
        return theta;
    }
    /// <summary>
    /// Unwrapped-angle delta from current to target along the chosen spin direction (decreasing Z vs increasing Z).
    /// </summary>
    private static float GetSpinAlignDelta(float currentNorm0To360, float targetNorm0To360, bool spinDecreasesZ)
    {
        float delta;
        if (spinDecreasesZ)
        {
            float distCW;
            if (currentNorm0To360 >= targetNorm0To360)
                distCW = currentNorm0To360 - targetNorm0To360;
            else
                distCW = currentNorm0To360 + (360f - targetNorm0To360);
            // Result is never positive: decreasing-Z spin. Example current 30, target 100: 30 +
            // 260 = 290, delta -290.
            delta = -distCW;
        }
        else
        {
            if (currentNorm0To360 <= targetNorm0To360)
                delta = targetNorm0To360 - currentNorm0To360;
            else
                delta = 360f - currentNorm0To360 + targetNorm0To360;
        }

        return delta;
    }

    private static float NormalizeAngle0To360(float degrees)
    {
        float n = degrees % 360f;
        if (n < 0f)
            n += 360f;
        return n;
    }

    /// <summary>
    /// Unwrapped Euler angle at end of rotation: equivalent mod 360° to <paramref name="targetNorm0To360"/>,
    /// moving along the spin direction by at least <paramref name="minTravelDegrees"/> total sweep.
    /// </summary>
    private static float ComputeRotationEndAlongSpin(float theta0, float targetNorm0To360, float minTravelDegrees)
    {
        const bool spinDecreasesZ = true;
        float delta = GetSpinAlignDelta(NormalizeAngle0To360(theta0), targetNorm0To360, spinDecreasesZ);
        float absDelta = Mathf.Abs(delta);
        int extraFullTurns = 0;
        // Adds whole turns until the sweep reaches minTravelDegrees. Example delta -290 with 1800
        // minimum: ceil(1510/360)=5 extra turns, total -2090.
        if (minTravelDegrees > 0.0001f && absDelta < minTravelDegrees - 0.0001f)
            extraFullTurns = Mathf.Max(0, Mathf.CeilToInt((minTravelDegrees - absDelta) / 360f));
        // End angle is left unwrapped so Lerp sweeps all turns; it equals the target mod 360.
        return theta0 + delta - 360f * extraFullTurns;
    }

    /// <summary>
    /// Start sprite animation with a stop at a specific index
    /// The reel spins at constant speed for the configured duration, then stops at the target position
    /// </summary>
    /// <param name="targetIndex">Index of the sprite to stop at (0-9)</param>
    /// <param name="targetImage">Target image name (joker, star, diamond, heart) for the final sprite</param>
    public void StopAtIndex(int targetIndex, string targetImage)
    {
        if (sprites == null || sprites.Count == 0)
        {
            Debug.LogError("CenterSpriteReel: Sprites list is empty! Cannot stop at index.");
            return;
        }

        // Out-of-range indices are clamped, so a bad index still stops on the first or last
        // position.
        targetStopIndex = Mathf.Clamp(targetIndex, 0, sprites.Count - 1);

        int repeats = 3;
        // Clamp to 7..7 always gives 7 seconds whatever is set in the Inspector, to stay in step
        // with the spin sound length.
        float duration = Mathf.Clamp(reelSpinTotalDuration, 7f, 7f);

        // Stops any running spin and rotation so two coroutines never write the rotation at once.
        StopAllCoroutines();
        isAnimating = true;
        StartCoroutine(PlayRoutineWithStop(sprites.ToArray(), repeats, duration, targetStopIndex, targetImage));
    }

    /// <summary>
    /// Fixed total spin length (7s) to stay in sync with MatkaAudioController spin SFX.
    /// </summary>
    public float GetConfiguredSpinDuration()
    {
        return Mathf.Clamp(reelSpinTotalDuration, 7f, 7f);
    }
    
    private System.Collections.IEnumerator RotationCoroutine(float totalDuration, float minFullRotations,
        float targetZRotation)
    {
        float startTime = Time.time;
        // Starts from the last end angle, which stays unwrapped, so rotation keeps accumulating
        // across spins.
        float theta0 = currentZRotation;
        // Least sweep in degrees: the minimum full turns along spin direction.
        float minTravelDegrees = Mathf.Max(0f, minFullRotations) * 360f;
        // Fixed clockwise spin: always rotate toward decreasing Z (e.g., 360 -> 0), never toward 720.
        float rotationEnd = ComputeRotationEndAlongSpin(theta0, targetZRotation, minTravelDegrees);

        while (Time.time - startTime < totalDuration)
        {
            float elapsed = Time.time - startTime;
            float t = Mathf.Clamp01(elapsed / totalDuration);
            currentZRotation = Mathf.Lerp(theta0, rotationEnd, t);

            // Apply rotation to RotationImage RectTransform
            if (rotationRectTransform != null)
            {
                rotationRectTransform.localRotation = Quaternion.Euler(0f, 0f, currentZRotation);
            }

            yield return null;
        }

        

        // Set final rotation precisely (equivalent mod 360° to target, far along the spin)
        currentZRotation = rotationEnd;
        if (rotationRectTransform != null)
        {
            rotationRectTransform.localRotation = Quaternion.Euler(0f, 0f, currentZRotation);
        }
    }

    private System.Collections.IEnumerator PlayRoutineWithStop(Sprite[] frames, int repeats, float totalDuration, int stopAtIndex, string targetImage)
    {
        if (frames == null || frames.Length == 0 || stopAtIndex < 0 || stopAtIndex >= frames.Length)
        {
            Debug.LogError("CenterSpriteReel: Invalid parameters for PlayRoutineWithStop");
            isAnimating = false;
            yield break;
        }

        // Get target Z rotation value for the stop index
        float targetZRotation = GetZRotationValue(stopAtIndex);

        // Calculate normal frame time for continuous spinning
        int totalFrames = frames.Length * repeats;
        // Example 10 sprites, 3 repeats, 7 s: 30 frames, about 0.233 s each.
        float frameTime = totalFrames > 0 ? totalDuration / totalFrames : totalDuration;

        // Ensure at least this many full 360° turns along the spin
        float minFullRotations = Mathf.Max(0f, reelMinFullRotations);

        float startTime = Time.time;
        float elapsedTime = 0f;

        // Start independent rotation coroutine for Z-axis rotation
        if (rotationRectTransform != null)
        {
            rotationCoroutine = StartCoroutine(RotationCoroutine(totalDuration, minFullRotations, targetZRotation));
        }

        // Sprite cycle: steady cadence until wall-clock reaches totalDuration (same as rotation)
        for (int r = 0; r < repeats; r++)
        {
            for (int i = 0; i < frames.Length; i++)
            {
                elapsedTime = Time.time - startTime;
                if (elapsedTime >= totalDuration)
                    break;

                // Set sprite for continuous spinning
                if (imageComponent != null && frames[i] != null)
                {
                    imageComponent.sprite = frames[i];
                }

                float remaining = totalDuration - elapsedTime;
                float waitTime = Mathf.Min(frameTime, remaining);
                if (waitTime > 0f)
                {
                    yield return new WaitForSeconds(waitTime);
                }
                else
                {
                    break;
                }
            }
            elapsedTime = Time.time - startTime;
            if (elapsedTime >= totalDuration)
                break;
        }

        // Wait for rotation to complete if it's still running
        while (Time.time - startTime < totalDuration)
        {
            yield return null;
        }

        // Final step: set image component to exact target sprite based on targetImage
        // Map targetImage string to index: joker=0, star=4, diamond=8, heart=16
        Dictionary<string, int> imageIndexMap = new Dictionary<string, int>
        {
            { "joker", 0 },
            { "star", 4 },
            { "diamond", 8 },
            { "heart", 16 }
        };

        // Unknown or empty names leave the last cycled sprite; index 16 needs at least 17 sprites
        // or it is skipped.
        if (imageComponent != null && !string.IsNullOrEmpty(targetImage) && imageIndexMap.ContainsKey(targetImage))
        {
            int targetSpriteIndex = imageIndexMap[targetImage];
            if (targetSpriteIndex >= 0 && targetSpriteIndex < frames.Length && frames[targetSpriteIndex] != null)
            {
                imageComponent.sprite = frames[targetSpriteIndex];
            }
        }

        // Set final rotation to target Z rotation
        if (rotationRectTransform != null)
        {
            rotationRectTransform.localRotation = Quaternion.Euler(0f, 0f, currentZRotation);
        }

        isAnimating = false;
        targetStopIndex = -1;
    }
}
