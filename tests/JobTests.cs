/*
 * Drives the round screen through the Play helpers and the stub engine's Host, the way a player or
 * the round's driver would. A test builds a scene, either with a fixed balance or against a
 * TestServer, then acts by tapping named objects, pressing keys or calling the UI and bet manager
 * directly. It checks the texts, amounts and flashes that result. Simulated time matters:
 * Host.Step or Host.Run must pass before frame-bound work shows. That work includes Start,
 * coroutines, answers to web requests and destruction, which happens at the end of a frame.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Play;

/// <summary>One short test for each job of the round screen, as a player or the round's driver sees it.</summary>
public class JobTests
{
    /// <summary>
    /// Checks the start-up log lines and the device settings that start-up applies. It also checks
    /// that only controls meant to be pressed keep raycastTarget on, so display texts and the reel
    /// image take no pointer events.
    /// </summary>
    [Fact]
    public void StartUpLogsEachStepAndSetsTheDeviceUp()
    {
        SceneBuilder scene = null;
        string text = Logged(() => scene = Scene());
        Assert.Contains("=== GAME OPTIMIZATION STARTUP ===", text);
        Assert.Contains($"screen {UnityEngine.Screen.width}x{UnityEngine.Screen.height}", text);
        Assert.Contains("Audio pool: 10 sources, 0 playing", text);
        Assert.Contains("=== OPTIMIZATION COMPLETE ===", text);
        Assert.Equal(60, Application.targetFrameRate);
        Assert.Equal(0, QualitySettings.vSyncCount);
        Assert.Equal(SleepTimeout.NeverSleep, UnityEngine.Screen.sleepTimeout);
        Assert.False(scene.uiManager.scoreText.raycastTarget);
        Assert.False(scene.reel.centerImage.raycastTarget);
        Assert.True(scene.uiManager.betOkButton.GetComponent<Image>().raycastTarget);
    }

    /// <summary>
    /// The three cases show that only the phone with a known dpi gets the 1.1 horizontal scale. The
    /// tablet and the phone whose dpi reads 0 both stay at 1.
    /// </summary>
    [Theory]
    [InlineData(1080, 2400, 400f, 1.1f)] // phone
    [InlineData(1536, 2048, 264f, 1f)]   // tablet
    [InlineData(1080, 2400, 0f, 1f)]     // dpi unknown
    public void TableIsBuiltAndScaledForTheDevice(int width, int height, float dpi, float scaleX)
    {
        (int w, int h, float d) = (UnityEngine.Screen.width, UnityEngine.Screen.height, UnityEngine.Screen.dpi);
        (UnityEngine.Screen.width, UnityEngine.Screen.height, UnityEngine.Screen.dpi) = (width, height, dpi);
        try
        {
            var scene = Scene();
            // One frame runs each script's Start and a first Update before the scale and the grid
            // are checked.
            Host.Step();
            Assert.Equal(scaleX, scene.betManager.transform.localScale.x, 3);
            Assert.Equal(144, scene.betManager.gridContainer.Cast<Transform>().Count());
            var cell = (RectTransform)Find("BetBtn_2_5").transform;
            Assert.Equal((260f, -84f, 50f, 40f), (cell.anchoredPosition.x, cell.anchoredPosition.y, cell.sizeDelta.x, cell.sizeDelta.y));
            // Grid cells and column areas are invisible: their Image alpha is 0, yet a tap on them
            // still lands.
            Assert.Equal(0f, cell.GetComponent<Image>().color.a);
            Assert.Equal(0f, Find("Column3").GetComponent<Image>().color.a);
            Tap("Column3");
            Assert.Equal("1", Amount("Column3"));
        }
        finally
        {
            (UnityEngine.Screen.width, UnityEngine.Screen.height, UnityEngine.Screen.dpi) = (w, h, d);
        }
    }

    [Fact]
    public void BalanceComesFromTheServer()
    {
        // The server is started with a balance of 1000. Run(0.1) gives six frames, enough for a
        // request to finish at one frame's end and reach its coroutine on the next.
        using var server = new TestServer("--balance 1000");
        var scene = new SceneBuilder();
        Host.Run(0.1);
        Assert.Equal("1000.00", scene.uiManager.scoreText.text);
    }

    [Fact]
    public void ChipButtonsSelectTheirDenomination()
    {
        var scene = Scene();
        // Each chip button is named "Chip" plus the amount, so 5000f gives "Chip5000".
        foreach (float chip in new[] { 1f, 5f, 10f, 50f, 100f, 500f, 1000f, 5000f })
        {
            Tap("Chip" + chip);
            Assert.Equal(chip, scene.betManager.selectedChipAmount);
        }
    }

    [Fact]
    public void TapsPlaceChipsWithinTheBalance()
    {
        // With a balance of 25, two 10 chips use 20. A third on Red would make 30, which is more
        // than 25, so it is refused and the total stays at 20.00.
        var scene = Scene(balance: 25f);
        Tap("Chip10");
        Tap("BetBtn_0_1"); // number 3
        Assert.Equal("10", Amount("BetBtn_0_1"));
        // The tapped cell stands for number 3, and Lit reports which numbers the bet lights.
        Assert.Equal("3", Lit(scene));
        Tap("Dozen1");
        Assert.Equal("10", Amount("Dozen1"));
        // yourBetsText counts placed chips (two here), while totalBetsText sums their amounts.
        Assert.Equal(("20.00", "2"), (scene.uiManager.totalBetsText.text, scene.uiManager.yourBetsText.text));
        Tap("Red");
        Assert.Equal("Insufficient balance", Message(scene));
        Assert.Equal("", Amount("Red"));
        Assert.Equal("20.00", scene.uiManager.totalBetsText.text);
    }

    [Fact]
    public void LongPressPlacesAChipEveryTenthOfASecondAfterHalfASecond()
    {
        var scene = Scene();
        Tap("Chip5");
        Host.PointerDown(Find("BetBtn_2_1"));
        // 0.45 s is 27 frames, still short of the half-second hold.
        Host.Run(0.45);
        Assert.Equal(0, scene.betManager.GetClickHistoryCount());
        Host.Run(0.3); // chips at 0.5, 0.6 and 0.7 s
        Assert.Equal(3, scene.betManager.GetClickHistoryCount());
        // The release completes a press on the same object, so Host sends a click too. The
        // assertion after it shows that this click adds no chip beyond the three from holding: 3 ×
        // 5 = 15.
        Host.PointerUp(Find("BetBtn_2_1")); // the click that follows the release places nothing more
        Host.Run(0.5);
        Assert.Equal("15", Amount("BetBtn_2_1"));
    }

    [Fact]
    public void UndoTakesTheLastChipAndCancelTakesAll()
    {
        var scene = Scene();
        Tap("Chip5");
        // Three 5 chips on the cell make 15, then Even adds one more, so the history holds four
        // chips before the undos.
        Tap("BetBtn_2_1", 3);
        Tap("Even");
        Tap("Undo");
        Assert.Equal("", Amount("Even"));
        Assert.Equal("15", Amount("BetBtn_2_1"));
        Tap("Undo");
        Assert.Equal("10", Amount("BetBtn_2_1"));
        // After two undos, two chips of 5 remain: a total of 10.00 in 2 chips.
        Assert.Equal(("10.00", "2"), (scene.uiManager.totalBetsText.text, scene.uiManager.yourBetsText.text));
        Tap("Cancel");
        Assert.Equal("", Amount("BetBtn_2_1"));
        Assert.Equal(("0.00", "0"), (scene.uiManager.totalBetsText.text, scene.uiManager.yourBetsText.text));
    }

    [Fact]
    public void BetOkSendsTheSummedBetsAndEnterChecksTheMinimum()
    {
        using var server = new TestServer("--balance 1000");
        var scene = new SceneBuilder();
        Host.Run(0.1);
        Tap("Chip1");
        // Three 1 chips make 3, below the 5 minimum, so Enter only shows the minimum-bet message.
        Tap("BetBtn_2_1", 3);
        Host.Press(Keyboard.current.enterKey);
        Host.Run(0.1);
        Assert.Equal("Minimum bet is $5.00", Message(scene));

        Tap("Chip10");
        // Two 10 chips on number 3 make 20, joining the earlier 3 on number 2, and two 1 chips on
        // Red make 2. Each bet is sent as one summed entry, all in a single POST.
        Tap("BetBtn_0_1", 2);
        Tap("Chip1");
        Tap("Red", 2);
        Tap("BetOk");
        Host.Run(0.1);
        string console = server.ConsoleShowing("POST /api/bets/place");
        Assert.Contains("{\"bet_type\":\"number\",\"bet_value\":\"3\",\"amount\":20}", console);
        Assert.Contains("{\"bet_type\":\"number\",\"bet_value\":\"2\",\"amount\":3}", console);
        Assert.Contains("{\"bet_type\":\"color\",\"bet_value\":\"red\",\"amount\":2}", console);
        Assert.Single(console.Split('\n'), l => l.StartsWith("POST /api/bets/place"));
        // The shown balance is still 1000.00 after placing 25 in bets.
        Assert.Equal("1000.00", scene.uiManager.scoreText.text);
    }

    [Fact]
    public void TakeClaimsTheWinningsAndStopsItsFlash()
    {
        // The server holds 40 in pending winnings on top of the 1000 balance.
        using var server = new TestServer("--balance 1000 --pending 40");
        var scene = new SceneBuilder();
        Host.Run(0.1);
        // A winning session makes the Take button flash. Space then takes 1000 + 40 = 1040 and
        // stops the flash.
        scene.uiManager.OnNewSessionStarted(null, true);
        Assert.True(ButtonSpriteFlasher.IsFlashing(scene.uiManager.takeButton));
        Host.Press(Keyboard.current.spaceKey);
        Host.Run(0.1);
        Assert.Equal("1040.00", scene.uiManager.scoreText.text);
        Assert.False(ButtonSpriteFlasher.IsFlashing(scene.uiManager.takeButton));
        // A second Take after claiming leaves the balance at 1040.00, so the winnings are not paid
        // twice.
        Tap("Take");
        Host.Run(0.1);
        Assert.Equal("1040.00", scene.uiManager.scoreText.text);
    }

    [Fact]
    public void DashboardLoadsItsSceneAndTheKeptObjectsStay()
    {
        Scene();
        // The initializer is taken before the scene load so the test can check afterwards that the
        // very same object was kept.
        GameInitializer initializer = Find("GameInitializer").GetComponent<GameInitializer>();
        Tap("Dashboard");
        Assert.Equal("Dashboard", SceneManager.GetActiveScene().name);
        // The table belonged to the old scene, so it is gone, while the kept objects are still
        // found.
        Assert.Null(Find("Table"));
        Assert.Contains(initializer, UnityEngine.Object.FindObjectsOfType<GameInitializer>());
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<ApiService>());
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<AudioSourcePool>());
    }

    [Fact]
    public void UpdateTimerShowsMinutesAndClosesBettingAtTenSeconds()
    {
        var scene = Scene();
        FunTargetUIManager ui = scene.uiManager;
        // 75 seconds is 1 minute and 15 seconds, shown as "1:15".
        ui.UpdateTimer(75);
        Assert.Equal("1:15", ui.timerText.text);
        Tap("Chip5");
        Tap("BetBtn_2_1");
        // A placed bet makes BetOk flash. At 10 seconds left, betting closes and the flash stops.
        Assert.True(ButtonSpriteFlasher.IsFlashing(ui.betOkButton));
        ui.UpdateTimer(10);
        Assert.Equal("0:10", ui.timerText.text);
        Assert.False(scene.betManager.canPlaceBets);
        Assert.False(ButtonSpriteFlasher.IsFlashing(ui.betOkButton));
    }

    [Fact]
    public void NewSessionReopensBettingAndOffersPreviousBetsOrTake()
    {
        var scene = Scene();
        FunTargetUIManager ui = scene.uiManager;
        // Five seconds left closes betting first, so the new session is seen reopening it.
        ui.UpdateTimer(5);
        ui.OnNewSessionStarted(new[] { new PreviousBetData { bet_type = "color", bet_value = "red", amount = 5 } }, false);
        Assert.True(scene.betManager.canPlaceBets);
        Assert.True(Shown(ui.reapplyBetsButton) && ButtonSpriteFlasher.IsFlashing(ui.reapplyBetsButton));
        Assert.False(Shown(ui.betOkButton));

        // A win with no previous bets shows the win message and the Take flash. Betting stays
        // closed until Take, and BetOk returns in place of the reapply button.
        ui.OnNewSessionStarted(null, true);
        Assert.Equal("Congratulations!!! You Win", Message(scene));
        Assert.True(ButtonSpriteFlasher.IsFlashing(ui.takeButton));
        Assert.False(scene.betManager.canPlaceBets);
        Assert.False(Shown(ui.reapplyBetsButton));
        Assert.True(Shown(ui.betOkButton));
    }

    [Fact]
    public void PreviousSessionsButtonAppliesThePreviousBets()
    {
        var scene = Scene();
        scene.uiManager.UpdateTimer(40);
        scene.uiManager.OnNewSessionStarted(new[]
        {
            new PreviousBetData { bet_type = "dozen", bet_value = "2", amount = 10 },
            new PreviousBetData { bet_type = "split", bet_value = "3,2", amount = 5 },
        }, false);
        Tap("PreviousSessions");
        Assert.Equal("Previous bets applied.", Message(scene));
        Assert.Equal(("10", "5"), (Amount("Dozen2"), Amount("BetBtn_1_1")));
        Assert.False(Shown(scene.uiManager.reapplyBetsButton));
        Assert.True(Shown(scene.uiManager.betOkButton));
    }

    [Fact]
    public void ScreenUpdatesShowWhatTheRoundSends()
    {
        var scene = Scene();
        FunTargetUIManager ui = scene.uiManager;
        // Amounts are shown with two decimals, so 1234.5 becomes "1234.50". After ResetWinnerText
        // the winner text is a bare "0".
        ui.UpdateScore(1234.5f);
        ui.UpdateWinner(72f);
        Assert.Equal(("1234.50", "72.00"), (ui.scoreText.text, ui.winnerText.text));
        ui.ResetWinnerText();
        Assert.Equal("0", ui.winnerText.text);
        ui.ShowPendingWinnings(36f);
        Assert.Equal(("36.00", "Congratulations!!! You Win."), (ui.winnerText.text, Message(scene)));
        // The session whose result is null is skipped rather than left blank, so "00" moves up to
        // the second slot.
        ui.UpdateRecentSessions(new[]
        {
            new RecentSessionData { result = new SessionResult { number = "17" } },
            new RecentSessionData { result = null },
            new RecentSessionData { result = new SessionResult { number = "00" } },
        });
        Assert.Equal(("17", "00"), (ui.lastWinningNumbersText[0].text, ui.lastWinningNumbersText[1].text));
        // The old item is a child that UpdatePreviousBets should clear. It is still listed until a
        // Step, because destruction waits for the end of the frame.
        new GameObject("OldItem").transform.SetParent(ui.previousBetsListParent);
        ui.UpdatePreviousBets(new[] { new PreviousBetData { bet_type = "even", bet_value = "even", amount = 5 } });
        Host.Step();
        Assert.True(ui.previousBetsPanel.activeSelf);
        Assert.Empty(ui.previousBetsListParent.Cast<Transform>());
        // A null list hides the panel again.
        ui.UpdatePreviousBets(null);
        Assert.False(ui.previousBetsPanel.activeSelf);
        ui.SetBettingControlsEnabled(false);
        Assert.False(ui.bettingControlsParent.activeSelf);
        Assert.False(ui.betOkButton.interactable);
        ui.ShowInstructionMessage("Place your bets");
        Assert.Equal("Place your bets", Message(scene));
    }

    [Fact]
    public void BetManagerAnswersTheRoundsQuestions()
    {
        var scene = Scene(balance: 100f);
        RouletteUnifiedBetManager bets = scene.betManager;
        bets.SelectChip(5f);
        // Two 5 chips on BetBtn_1_2 make a 10 corner over 2, 3, 5 and 6. High is a bet outside the
        // grid.
        Tap("BetBtn_1_2", 2); // corner
        Tap("High");
        Assert.Equal(new[] { ("corner", "2,3,5,6", 10f), ("high", "high", 5f) },
            bets.GetAllBetsForAPI().Select(b => (b.bet_type, b.bet_value, b.amount)));
        // Only the grid cell's bet counts as pending, so High is left out of GetPendingBets.
        PendingBetInfo pending = Assert.Single(bets.GetPendingBets());
        Assert.Equal((1, 2, "corner", 10f), (pending.row, pending.col, pending.numbers.Length > 0 ? pending.betType : "", pending.amount));
        Assert.Equal("2,3,5,6", bets.GetCellData(1, 2).numbers);
        // The grid's rows run from 0 to 5, so row 6 lies past it and gives null.
        Assert.Null(bets.GetCellData(6, 0));
        Assert.Equal(10f, bets.GetCellBetInfo(1, 2).totalAmount);
        // 4 is below the minimum of 5, and 101 is above the balance of 100. Exactly 100 passes.
        Assert.False(bets.ValidateBet(4f));
        Assert.Equal("Minimum bet is $5.00", Message(scene));
        Assert.False(bets.ValidateBet(101f));
        Assert.StartsWith("Insufficient balance. Required: $101.00", Message(scene));
        Assert.True(bets.ValidateBet(100f));
        bets.SetPlayerBalance(250f);
        Assert.Equal("250.00", scene.uiManager.scoreText.text);
        // Regenerating replaces the cells; the old ones leave at the frame's end. The cell totals
        // start again at 0, while the bet on High keeps its "5".
        bets.RegenerateGrid();
        Host.Step();
        Assert.Equal(0f, bets.GetCellBetInfo(1, 2).totalAmount);
        Assert.Equal(144, bets.gridContainer.Cast<Transform>().Count());
        Assert.Equal("5", Amount("High"));
    }

    [Fact]
    public void PreviousBetsApplyByKeyAndExactNumbersWithinTheBalance()
    {
        var scene = Scene(balance: 60f);
        var previous = new[]
        {
            Bet<PreviousBetData>("dozen", "3", 10), Bet<PreviousBetData>("column", "1", 10), Bet<PreviousBetData>("color", "black", 5),
            Bet<PreviousBetData>("odd", "odd", 5), Bet<PreviousBetData>("low", "low", 5), Bet<PreviousBetData>("number", "0", 5),
            Bet<PreviousBetData>("number", "00", 5), Bet<PreviousBetData>("split", "0,00", 5), Bet<PreviousBetData>("split", "3,2", 5),
            Bet<PreviousBetData>("split", "2,3", 5), Bet<PreviousBetData>("number", "17", 10),
        };
        scene.betManager.LoadPreviousBets(previous);
        Assert.Equal(previous, scene.betManager.previousBets);
        // The bets go in the order given against a balance of 60. The nine that match add up to
        // 10+10+5×7 = 55. "2,3" matches no cell and is skipped, and 17's 10 would raise the total
        // to 65, so it is refused.
        scene.betManager.ApplyPreviousBets(scene.betManager.previousBets.ToArray());
        Assert.Equal(new[] { "10", "10", "5", "5", "5", "5", "5", "5", "5" },
            new[] { "Dozen3", "Column1", "Black", "Odd", "Low", "Zero", "DoubleZero", "ZeroDoubleZero", "BetBtn_1_1" }.Select(Amount));
        Assert.Equal("", Amount("BetBtn_2_11")); // 17 would pass the balance of 60
        Assert.Equal(55f, scene.betManager.GetTotalBetAmount()); // "2,3" is no cell's text
    }

    [Fact]
    public void PendingSessionBetsAreRestoredWithoutBalanceChecks()
    {
        // A balance of 0 shows that restoring takes no balance check. The nine matching bets sum
        // to 20+30+15+5+1+2+3+4+6 = 86, and the 7 on "2,3" finds no cell.
        var scene = Scene(balance: 0f);
        scene.betManager.ApplyPendingSessionBets(new[]
        {
            Bet<PendingWinningBet>("split", "0,00", 20), Bet<PendingWinningBet>("color", "red", 30),
            Bet<PendingWinningBet>("street", "1,2,3", 15), Bet<PendingWinningBet>("number", "00", 5),
            Bet<PendingWinningBet>("number", "0", 1), Bet<PendingWinningBet>("dozen", "1", 2),
            Bet<PendingWinningBet>("column", "2", 3), Bet<PendingWinningBet>("even", "even", 4),
            Bet<PendingWinningBet>("high", "high", 6), Bet<PendingWinningBet>("split", "2,3", 7),
        });
        Assert.Equal(new[] { "20", "30", "15", "5", "1", "2", "3", "4", "6" },
            new[] { "ZeroDoubleZero", "Red", "BetBtn_5_1", "DoubleZero", "Zero", "Dozen1", "Column2", "Even", "High" }.Select(Amount));
        Assert.Equal(86f, scene.betManager.GetTotalBetAmount()); // "2,3" is no cell's text
    }

    [Fact]
    public void WinningNumberFlashesUntilANewBet()
    {
        var scene = Scene();
        // Index 37 of allButtons is the 00 button, as its name check confirms.
        Button doubleZero = scene.betManager.allButtons[37];
        scene.betManager.FlashWinningNumberButton("00");
        Assert.Equal("Number00", doubleZero.name);
        Assert.True(ButtonSpriteFlasher.IsFlashing(doubleZero));
        // While flashing, the button shows (alpha 1). Any new bet, here on number 36, stops the
        // flash and hides it again.
        Assert.Equal(1f, doubleZero.GetComponent<Image>().color.a);
        Tap("BetBtn_0_23"); // 36
        Assert.False(ButtonSpriteFlasher.IsFlashing(doubleZero));
        Assert.Equal(0f, doubleZero.GetComponent<Image>().color.a);
    }

    [Fact]
    public void ReelSpinsSevenSecondsAndStopsAtTheDrawnAngleAndImage()
    {
        var scene = Scene();
        CenterSpriteReel reel = scene.reel;
        // The spin lasts 7 s: at 6.9 s it still turns, and by 7.1 s it has stopped.
        Assert.Equal(7f, reel.GetConfiguredSpinDuration());
        reel.StopAtIndex(3, "star");
        Host.Run(6.9);
        Assert.True(reel.IsAnimating);
        Host.Run(0.2);
        Assert.False(reel.IsAnimating);
        // Index 3 stops the wheel at 100 degrees and shows the fourth sprite, "Reel4".
        Assert.Equal(100f, reel.rotationImage.transform.localRotation.eulerAngles.z, 2);
        Assert.Equal("Reel4", reel.centerImage.sprite.name);

        reel.sprites.Clear();
        // With no sprites, StopAtIndex logs an error and starts no spin.
        Assert.Contains("Sprites list is empty", Logged(() => reel.StopAtIndex(1, "joker")));
        Assert.False(reel.IsAnimating);
    }

    /// <summary>
    /// Builds a bet of any BetData type, so previous and pending bets share one compact form.
    /// </summary>
    internal static T Bet<T>(string type, string value, float amount) where T : BetData, new() =>
        new T { bet_type = type, bet_value = value, amount = amount };
}
