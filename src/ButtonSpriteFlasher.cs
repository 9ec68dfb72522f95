using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Flashes a button by swapping its Image sprite or colour every interval, on a coroutine of a host script.
/// One flash per button: a new one replaces the old, and stopping restores what the button had.
/// </summary>
public static class ButtonSpriteFlasher
{
    private class FlashState
    {
        public MonoBehaviour host;
        public Coroutine coroutine;
        public Image image;
        public Sprite originalSprite;
        public Color originalColor;
    }

    private static readonly Dictionary<Button, FlashState> flashes = new Dictionary<Button, FlashState>();

    /// <summary>
    /// Swap the button's sprite with the glow sprite; loops -1 runs until stopped
    /// </summary>
    public static void StartFlash(Button button, Sprite glowSprite, MonoBehaviour host, float interval, int loops)
    {
        StartFlashing(button, host, interval, loops, image => image.sprite = glowSprite);
    }

    /// <summary>
    /// Swap the button's colour with the flash colour; loops -1 runs until stopped
    /// </summary>
    public static void StartColorFlash(Button button, Color flashColor, MonoBehaviour host, float interval, int loops)
    {
        StartFlashing(button, host, interval, loops, image => image.color = flashColor);
    }

    /// <summary>
    /// Stop the button's flash and restore its sprite and colour
    /// </summary>
    public static void StopFlash(Button button)
    {
        if (button == null || !flashes.TryGetValue(button, out FlashState state))
            return;

        flashes.Remove(button);
        state.host.StopCoroutine(state.coroutine);
        Restore(state);
    }

    /// <summary>
    /// True while the button flashes; false for null, a stopped flash and after the loops end
    /// </summary>
    public static bool IsFlashing(Button button)
    {
        return button != null && flashes.ContainsKey(button);
    }

    private static void StartFlashing(Button button, MonoBehaviour host, float interval, int loops, Action<Image> showFlash)
    {
        if (button == null || host == null)
            return;

        StopFlash(button);
        Image image = button.GetComponent<Image>();
        if (image == null)
        {
            Debug.LogWarning($"ButtonSpriteFlasher: {button.name} has no Image to flash.");
            return;
        }

        FlashState state = new FlashState { host = host, image = image, originalSprite = image.sprite, originalColor = image.color };
        flashes[button] = state;
        state.coroutine = host.StartCoroutine(FlashRoutine(button, state, interval, loops, showFlash));
    }

    private static IEnumerator FlashRoutine(Button button, FlashState state, float interval, int loops, Action<Image> showFlash)
    {
        for (int i = 0; loops < 0 || i < loops; i++)
        {
            showFlash(state.image);
            yield return new WaitForSeconds(interval);
            Restore(state);
            yield return new WaitForSeconds(interval);
        }

        // Loops ended: the button is no longer flashing
        if (flashes.TryGetValue(button, out FlashState current) && current == state)
            flashes.Remove(button);
    }

    private static void Restore(FlashState state)
    {
        state.image.sprite = state.originalSprite;
        state.image.color = state.originalColor;
    }
}
