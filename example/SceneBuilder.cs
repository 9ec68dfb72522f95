using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds the round screen as the scene would: its objects under an inactive root (the initializer, which
/// outlives the scene, under a root of its own), with the fields set as the inspector would set them, then
/// activates the roots so Awake runs, and runs the first frame so Start runs.
/// Objects get short names that a player can type (Chip5, BetOk, Take, Red, Dozen2, BetBtn_2_1, ...).
/// </summary>
public class SceneBuilder
{
    public const string SceneName = "FunTarget";

    public readonly GameObject root;
    public readonly RouletteUnifiedBetManager betManager;
    public readonly FunTargetUIManager uiManager;
    public readonly CenterSpriteReel reel;

    public SceneBuilder()
    {
        // A load completes on the next frame: the previous scene's objects are gone before this one is built
        SceneManager.LoadScene(SceneName);
        Host.Step();

        // The initializer keeps its object across scenes, which the engine allows for root objects only
        GameObject initializer = new GameObject("GameInitializer");
        initializer.SetActive(false);
        initializer.AddComponent<GameInitializer>();
        root = new GameObject("FunTargetScene");
        root.SetActive(false);
        Child("EventSystem", root).AddComponent<EventSystem>();

        GameObject table = Child("Table", root);
        betManager = table.AddComponent<RouletteUnifiedBetManager>();
        betManager.gridContainer = Child("Grid", table).transform;
        GameObject prefabs = Child("Prefabs", root);
        prefabs.SetActive(false); // a prefab is an asset, not a live part of the scene
        betManager.betButtonPrefab = ButtonObject("BetButton", prefabs, true);
        betManager.chipSprite = new Sprite("Chip");
        betManager.button0 = MakeButton("Zero", table, true);
        betManager.button00 = MakeButton("DoubleZero", table, true);
        betManager.button0And00 = MakeButton("ZeroDoubleZero", table, true);
        betManager.dozenButtons = Buttons(table, true, "Dozen1", "Dozen2", "Dozen3");
        betManager.evenOddButtons = Buttons(table, true, "Even", "Odd");
        betManager.lowHighButtons = Buttons(table, true, "Low", "High");
        betManager.redBlackButtons = Buttons(table, true, "Red", "Black");
        betManager.columnButtons = Buttons(table, true, "Column1", "Column2", "Column3");
        betManager.allButtons = new Button[38];
        GameObject numbers = Child("Numbers", table);
        for (int i = 0; i < 38; i++)
        {
            betManager.allButtons[i] = MakeButton("Number" + (i == 37 ? "00" : i.ToString()), numbers, false);
            betManager.allButtons[i].GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f); // hidden until lit
        }

        GameObject screen = Child("Screen", root);
        uiManager = screen.AddComponent<FunTargetUIManager>();
        uiManager.totalBetsText = MakeText("TotalBets", screen);
        uiManager.yourBetsText = MakeText("YourBets", screen);
        uiManager.scoreText = MakeText("Score", screen);
        uiManager.timerText = MakeText("Timer", screen);
        uiManager.winnerText = MakeText("Winner", screen);
        uiManager.lastWinningNumbersText = new TMP_Text[10];
        for (int i = 0; i < 10; i++)
            uiManager.lastWinningNumbersText[i] = MakeText("LastWin" + i, screen);
        uiManager.instructionMessageText = MakeText("Message", screen);
        uiManager.previousBetsPanel = Child("PreviousBetsPanel", screen);
        uiManager.previousBetsListParent = Child("PreviousBetsList", uiManager.previousBetsPanel).transform;
        uiManager.reapplyBetsButton = MakeButton("PreviousSessions", screen, false);
        uiManager.reapplyBetsButton.gameObject.SetActive(false); // offered when a round has previous bets
        uiManager.bettingControlsParent = Child("BettingControls", screen);
        uiManager.chipButtons = Buttons(uiManager.bettingControlsParent, false,
            "Chip1", "Chip5", "Chip10", "Chip50", "Chip100", "Chip500", "Chip1000", "Chip5000");
        uiManager.betOkButton = MakeButton("BetOk", screen, false);
        uiManager.cancelBetButton = MakeButton("Cancel", uiManager.bettingControlsParent, false);
        uiManager.takeButton = MakeButton("Take", screen, false);
        uiManager.cancelSpecificBetButton = MakeButton("Undo", screen, false);
        uiManager.goToDashboardButton = MakeButton("Dashboard", screen, false);
        uiManager.reapplyButtonGlowSprite = new Sprite("PreviousSessionsGlow");
        uiManager.takeButtonGlowSprite = new Sprite("TakeGlow");
        uiManager.betOkButtonGlowSprite = new Sprite("BetOkGlow");

        Child("Main", root).AddComponent<FunTargetMainScript>();

        GameObject reelObject = Child("Reel", root);
        reel = reelObject.AddComponent<CenterSpriteReel>();
        reel.centerImage = Child("ReelCenter", reelObject).AddComponent<Image>();
        reel.rotationImage = Child("ReelRotation", reelObject).AddComponent<Image>();
        for (int i = 0; i < 17; i++)
            reel.sprites.Add(new Sprite("Reel" + i));

        root.SetActive(true);
        initializer.SetActive(true);
        Host.Step();
    }

    private static GameObject Child(string name, GameObject parent)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        return child;
    }

    private static TMP_Text MakeText(string name, GameObject parent)
    {
        return Child(name, parent).AddComponent<TextMeshProUGUI>();
    }

    /// <summary>An Image with a blank placeholder sprite and a Button; a text child where it shows an amount.</summary>
    private static GameObject ButtonObject(string name, GameObject parent, bool withText)
    {
        GameObject buttonObject = Child(name, parent);
        buttonObject.AddComponent<Image>().sprite = new Sprite(name);
        buttonObject.AddComponent<Button>();
        if (withText)
            MakeText("Text", buttonObject);
        return buttonObject;
    }

    private static Button MakeButton(string name, GameObject parent, bool withText)
    {
        return ButtonObject(name, parent, withText).GetComponent<Button>();
    }

    private static Button[] Buttons(GameObject parent, bool withText, params string[] names)
    {
        Button[] buttons = new Button[names.Length];
        for (int i = 0; i < names.Length; i++)
            buttons[i] = MakeButton(names[i], parent, withText);
        return buttons;
    }
}
