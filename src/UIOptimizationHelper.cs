using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

/// <summary>
/// Turns UI raycasts off where nothing is clicked, so only buttons and bet cells take pointer events.
/// </summary>
public static class UIOptimizationHelper
{
    /// <summary>
    /// Turn raycasts off on plain images: those on no Selectable (Button) and no EventTrigger
    /// </summary>
    public static void OptimizeUIRaycasts()
    {
        int count = 0;
        foreach (Image image in Object.FindObjectsOfType<Image>())
        {
            if (image.GetComponent<Selectable>() == null && image.GetComponent<EventTrigger>() == null)
            {
                image.raycastTarget = false;
                count++;
            }
        }
        ProductionLogger.LogImportant($"Raycasts turned off on {count} images");
    }

    /// <summary>
    /// Turn raycasts off on every text
    /// </summary>
    public static void OptimizeTextRaycasts()
    {
        int count = 0;
        foreach (TMP_Text text in Object.FindObjectsOfType<TMP_Text>())
        {
            text.raycastTarget = false;
            count++;
        }
        foreach (Text text in Object.FindObjectsOfType<Text>())
        {
            text.raycastTarget = false;
            count++;
        }
        ProductionLogger.LogImportant($"Raycasts turned off on {count} texts");
    }
}
