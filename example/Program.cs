// Does the engine's part for the round screen: builds the scene, reads typed commands from standard input
// (click NAME, hold NAME SECONDS, key enter, key space, wait SECONDS) and prints the screen after each.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// Builds the scene, then reads standard input line by line until it ends. Each non-blank line is
// echoed and handed to RunCommand. A refused command prints a message and leaves the screen
// unprinted. An accepted one is followed by a fresh printout. Host advances engine time, so
// clicks, server answers and timers all show up only after Host.Run has let frames pass.
var scene = new SceneBuilder();
Host.Run(0.1); // the balance request answers within a few frames
PrintScreen(scene);

string line;
while ((line = Console.ReadLine()) != null)
{
    // Splitting with RemoveEmptyEntries lets extra spaces through ("click   Take" is two words),
    // and a blank line gives no words and is skipped without an echo.
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0)
        continue;
    Console.WriteLine("> " + line.Trim());
    if (!RunCommand(words))
    {
        Console.WriteLine($"Unknown command or name: {line.Trim()}");
        continue;
    }
    PrintScreen(scene);
}

static bool RunCommand(string[] words)
{
    double seconds = 0;
    // A name that finds no object leaves target null, so the click and hold cases fail their
    // guards and fall to default.
    GameObject target = words.Length > 1 ? GameObject.Find(words[1]) : null;
    switch (words[0])
    {
        // A case whose when-guard fails falls through to default, so a wrong word count or an
        // unknown name returns false rather than acting.
        case "click" when target != null && words.Length == 2:
            Host.Click(target);
            break;
        // Invariant culture makes "0.5" parse the same on every machine; "hold Take 1.5" keeps the
        // pointer down for 1.5 seconds of frames before releasing it.
        case "hold" when target != null && words.Length == 3 && double.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds):
            Host.PointerDown(target);
            Host.Run(seconds);
            Host.PointerUp(target);
            break;
        case "key" when words.Length == 2 && (words[1] == "enter" || words[1] == "space"):
            Host.Press(words[1] == "enter" ? Keyboard.current.enterKey : Keyboard.current.spaceKey);
            break;
        case "wait" when words.Length == 2 && double.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds):
            Host.Run(seconds);
            // Returns here to skip the extra 0.05 s run below, so "wait 2" advances exactly 2
            // seconds.
            return true;
        default:
            return false;
    }
    Host.Run(0.05); // a few frames, so a server answer reaches the screen
    return true;
}

static void PrintScreen(SceneBuilder scene)
{
    string sceneName = SceneManager.GetActiveScene().name;
    // Outside the round scene, for example after Dashboard loads another scene, only the scene
    // name is printed.
    if (sceneName == SceneBuilder.SceneName)
    {
        FunTargetUIManager ui = scene.uiManager;
        Console.WriteLine($"  balance {ui.scoreText.text} | timer {ui.timerText.text} | bets {ui.totalBetsText.text} ({ui.yourBetsText.text}) | winner {ui.winnerText.text}");
        Console.WriteLine($"  message: {ui.instructionMessageText.text}");
        Console.WriteLine($"  Bet OK {State(ui.betOkButton)} | Previous Sessions {State(ui.reapplyBetsButton)} | Take {State(ui.takeButton)}");
        var amounts = new List<string>();
        // Amounts come from the grid cells and the table's direct children. The number buttons sit
        // under Numbers and have no text, so they never appear here.
        foreach (Transform cell in scene.betManager.gridContainer)
            AddAmount(amounts, cell.gameObject);
        foreach (Transform child in scene.betManager.transform)
            AddAmount(amounts, child.gameObject);
        Console.WriteLine($"  amounts: {string.Join(" ", amounts)}");
        // A number counts as lit when its Image alpha is above zero, and SceneBuilder starts every
        // one at zero. Substring(6) strips "Number", so "Number17" prints 17 and "Number00" prints
        // 00.
        IEnumerable<string> lit = scene.betManager.allButtons.Where(b => b.GetComponent<Image>().color.a > 0f).Select(b => b.name.Substring(6));
        Console.WriteLine($"  lit numbers: {string.Join(" ", lit)}");
    }
    Console.WriteLine($"  scene: {sceneName}");
}

static string State(Button button)
{
    string shown = button.gameObject.activeInHierarchy ? "shown" : "hidden";
    // activeInHierarchy also reports a button as hidden when any parent is inactive.
    return ButtonSpriteFlasher.IsFlashing(button) ? shown + ", flashing" : shown;
}

static void AddAmount(List<string> amounts, GameObject buttonObject)
{
    TMP_Text text = buttonObject.GetComponentInChildren<TMP_Text>();
    if (text != null && text.text != "" && buttonObject.GetComponent<Button>() != null)
        amounts.Add($"{buttonObject.name}={text.text}");
}
