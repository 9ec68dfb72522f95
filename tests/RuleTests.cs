/*
 * Each fact builds its own scene through the Play helpers and drives it as a player would, with
 * taps, pointer and key presses and simulated time. It then checks the screen text and the bet
 * manager's state. Scene() points the game API at a free loopback port where nothing listens, so
 * server calls fail unless a TestServer is started. All facts share one engine world, so they run
 * one after another.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;
using static Play;

/// <summary>The rules the jobs rest on, related cases grouped.</summary>
public class RuleTests
{
    [Fact]
    public void GridCellsHoldTheirBetTypeAndNumbers()
    {
        var bets = Scene().betManager;
        // In these cases a single number sits where the row is even and the column odd. The other
        // cells lie between numbers, so they cover splits, corners or streets, and row 5 holds the
        // streets, lines and the five-number bet.
        var expected = new (int row, int col, string type, string numbers)[]
        {
            (0, 0, "split", "00,3"), (0, 1, "number", "3"), (0, 22, "split", "33,36"), (0, 23, "number", "36"),
            (1, 0, "street", "00,3,2"), (1, 1, "split", "3,2"), (1, 2, "corner", "2,3,5,6"), (1, 23, "split", "35,36"),
            (2, 0, "street", "00,0,2"), (2, 2, "split", "2,5"), (2, 23, "number", "35"),
            (3, 0, "street", "0,1,2"), (3, 22, "corner", "31,32,34,35"),
            (4, 0, "split", "0,1"), (4, 1, "number", "1"), (4, 22, "split", "31,34"),
            (5, 0, "five", "00,0,1,2,3"), (5, 1, "street", "1,2,3"), (5, 2, "line", "1,2,3,4,5,6"), (5, 23, "street", "34,35,36"),
        };
        foreach (var cell in expected)
        {
            var data = bets.GetCellData(cell.row, cell.col);
            Assert.Equal((cell.type, cell.numbers), (data.betType, data.numbers));
        }
    }

    [Fact]
    public void TheWholeTableMayReachTheBalanceButNotPassIt()
    {
        var scene = Scene(balance: 100f);
        // Cell (0,1) already holds 95 of the 100 balance. A 10 chip on 3 would make 105 and is
        // refused, leaving the amount blank. A 5 chip brings the table to exactly 100 and is
        // accepted.
        scene.betManager.AddChipToCell(0, 1, 95f);
        Tap("Chip10");
        Tap("BetBtn_0_3");
        Assert.Equal("", Amount("BetBtn_0_3"));
        Tap("Chip5");
        Tap("BetBtn_0_3");
        Assert.Equal("5", Amount("BetBtn_0_3"));
        // Another 5 on Red would pass the balance, so it is refused and the total stays at 100.
        Tap("Red");
        Assert.Equal("", Amount("Red"));
        Assert.Equal("Insufficient balance", Message(scene));
        Assert.Equal(100f, scene.betManager.GetTotalBetAmount());
    }

    [Fact]
    public void OutsideBetsLightTheNumbersTheyCover()
    {
        var scene = Scene();
        // Taps a button and reads which numbers are lit, then lets 0.6 s pass and checks the
        // highlight has cleared before the next button is tried.
        string Covered(string button)
        {
            Tap(button);
            string lit = Lit(scene);
            Host.Run(0.6); // the highlight ends
            Assert.Equal("", Lit(scene));
            return lit;
        }
        Assert.Equal("13,14,15,16,17,18,19,20,21,22,23,24", Covered("Dozen2"));
        Assert.Equal("1,4,7,10,13,16,19,22,25,28,31,34", Covered("Column1"));
        Assert.Equal("1,3,5,7,9,12,14,16,18,19,21,23,25,27,30,32,34,36", Covered("Red"));
        Assert.Equal("2,4,6,8,10,12,14,16,18,20,22,24,26,28,30,32,34,36", Covered("Even"));
        Assert.Equal("19,20,21,22,23,24,25,26,27,28,29,30,31,32,33,34,35,36", Covered("High"));
        Assert.Equal("3,00", Covered("BetBtn_0_0")); // a grid split with 00
    }

    [Fact]
    public void ClosedBettingPlacesNothing()
    {
        var scene = Scene();
        FunTargetUIManager ui = scene.uiManager;
        var previous = new[] { JobTests.Bet<PreviousBetData>("color", "red", 5) };
        ui.OnNewSessionStarted(previous, false);
        ui.UpdateTimer(40);
        // The pointer is held on a cell while the timer drops to 10. This checks that closing also
        // stops a bet that is being held, not only fresh taps.
        Host.PointerDown(Find("BetBtn_2_1"));
        Host.Run(0.2);
        ui.UpdateTimer(10); // closes during the hold
        Host.Run(0.4);
        Assert.Equal("Betting is closed. No new bets allowed in the last 10 seconds.", Message(scene));
        Host.PointerUp(Find("BetBtn_2_1"));
        Tap("Red");
        ui.ShowInstructionMessage("");
        Tap("Zero");
        Assert.Equal("", Message(scene)); // a tap while closed is silent
        Tap("PreviousSessions");
        Assert.Equal("Cannot apply bets: betting is closed.", Message(scene));
        // Reapplying is refused both from the button and when called directly on the bet manager.
        scene.betManager.ApplyPreviousBets(previous);
        Assert.Equal("Cannot apply bets: betting is closed", Message(scene));
        Assert.Equal(0, scene.betManager.GetClickHistoryCount());
    }

    [Fact]
    public void BetOkPreviousSessionsAndTakeFollowTheRoundsRules()
    {
        var scene = Scene();
        FunTargetUIManager ui = scene.uiManager;
        ui.UpdateTimer(40);
        Tap("Chip1");
        // With the 1 chip, the fifth tap brings the cell to 5, the amount at which Bet OK starts
        // to flash.
        Tap("BetBtn_2_1", 4);
        Assert.False(ButtonSpriteFlasher.IsFlashing(ui.betOkButton)); // under 5
        Tap("BetBtn_2_1");
        Assert.True(ButtonSpriteFlasher.IsFlashing(ui.betOkButton));
        Tap("BetOk");
        Tap("BetBtn_2_1");
        Assert.False(ButtonSpriteFlasher.IsFlashing(ui.betOkButton)); // sent this round

        // A new session hides Bet OK until a bet is placed. Enter is tried while it is hidden.
        ui.OnNewSessionStarted(new[] { JobTests.Bet<PreviousBetData>("even", "even", 5) }, false);
        Assert.False(Shown(ui.betOkButton));
        ui.ShowInstructionMessage("");
        Host.Press(Keyboard.current.enterKey);
        Host.Step();
        Assert.Equal("", Message(scene)); // Enter does nothing while Bet OK is hidden
        Tap("BetBtn_2_1");
        Assert.False(Shown(ui.reapplyBetsButton) || ButtonSpriteFlasher.IsFlashing(ui.reapplyBetsButton));
        Assert.True(Shown(ui.betOkButton));

        ui.OnNewSessionStarted(new PreviousBetData[0], false);
        // The reapply button is forced visible so that tapping it with an empty previous list
        // reaches the empty-list message.
        ui.reapplyBetsButton.gameObject.SetActive(true);
        Tap("PreviousSessions");
        Assert.Equal("No previous bets to apply.", Message(scene));
    }

    [Fact]
    public void ReelSweepsAtLeastFiveTurnsAndKeepsItsRotationAcrossSpins()
    {
        CenterSpriteReel reel = Scene().reel;
        float Z() => reel.rotationImage.transform.localRotation.eulerAngles.z;
        // Sums each frame's change of angle. The step formula maps a raw difference into -180 to
        // 180, so crossing 0 counts as a small move: 2 to 358 gives (356 + 540) % 360 - 180 = -4.
        float Spin(int index, string image)
        {
            float sweep = 0f, last = Z();
            reel.StopAtIndex(index, image);
            while (reel.IsAnimating)
            {
                Host.Step();
                float step = (Z() - last + 540f) % 360f - 180f;
                Assert.InRange(step, -10f, 0f); // steady, decreasing, no jump at a spin's start
                sweep += step;
                last = Z();
            }
            return sweep;
        }
        // Each sweep is five full turns (-1800) plus the move to the target angle. 0 to 355 adds
        // -5, 355 to 320 adds -35 and 320 to 100 adds -220, giving -1805, -1835 and -2020.
        Assert.Equal(-1805f, Spin(0, "heart"), 0); // 0 -> 355: 5 degrees and 5 turns
        Assert.Equal(355f, Z(), 1);
        Assert.Equal("Reel16", reel.centerImage.sprite.name);
        Assert.Equal(-1835f, Spin(9, "diamond"), 0); // 355 -> 320
        Assert.Equal(320f, Z(), 1);
        Assert.Equal("Reel8", reel.centerImage.sprite.name);
        Assert.Equal(-2020f, Spin(3, "joker"), 0); // 320 -> 100
        Assert.Equal("Reel0", reel.centerImage.sprite.name);
    }

    [Fact]
    public void MendedUndoAndTakeRules()
    {
        var scene = Scene();
        FunTargetUIManager ui = scene.uiManager;
        Tap("BetBtn_3_2");
        Tap("Undo");
        Assert.Equal("", Amount("BetBtn_3_2"));
        Assert.Equal(0f, Find("BetBtn_3_2").GetComponent<UnityEngine.UI.Image>().color.a);
        Assert.Empty(scene.betManager.GetPendingBets());

        ui.UpdateTimer(30);
        // With the timer at 30, a session started with true closes betting until Take is tapped.
        ui.OnNewSessionStarted(null, true);
        Assert.False(scene.betManager.canPlaceBets);
        Tap("Take");
        Assert.True(scene.betManager.canPlaceBets); // taken above the cut-off: betting reopens
        ui.OnNewSessionStarted(null, true);
        // Here the timer falls to 8, inside the last 10 seconds, so Take leaves betting closed.
        ui.UpdateTimer(11);
        ui.UpdateTimer(8);
        Tap("Take");
        Assert.False(scene.betManager.canPlaceBets);

        // A table with no grid prefab or container still submits its outside bets
        var table = new GameObject("GridlessTable");
        // The object is inactive while the component is added, so redBlackButtons can be set
        // before Unity's start-up calls run on activation. Only the outside buttons are shared
        // with the scene's manager.
        table.SetActive(false);
        var gridless = table.AddComponent<RouletteUnifiedBetManager>();
        gridless.redBlackButtons = scene.betManager.redBlackButtons;
        table.SetActive(true);
        Host.Step();
        gridless.SetPlayerBalance(100f);
        gridless.SelectChip(5f);
        Tap("Red");
        // The shared Red button reaches this table as one 5 color bet, and its grid lookups return
        // null.
        Assert.Equal(new[] { ("color", "red", 5f) }, gridless.GetAllBetsForAPI().Select(b => (b.bet_type, b.bet_value, b.amount)));
        Assert.Empty(gridless.GetPendingBets());
        Assert.Null(gridless.GetCellData(0, 0) ?? (object)gridless.GetCellBetInfo(0, 0));
    }

    [Fact]
    public void ServerRefusalsAndFailuresReachTheScreen()
    {
        SceneBuilder scene;
        using (var server = new TestServer("--balance 20"))
        {
            scene = new SceneBuilder();
            Host.Run(0.1);
            scene.betManager.SetPlayerBalance(1000f); // the screen's balance is stale
            Tap("Chip5");
            Tap("Red", 5);
            Tap("BetOk");
            Host.Run(0.1);
            Assert.Equal("Insufficient balance", Message(scene));
        }
        // Once the server process is killed, Take's request cannot connect, and the shown balance
        // stays at 1000.00.
        Tap("Take");
        Host.Run(0.1);
        Assert.StartsWith("Cannot connect to destination host", Message(scene));
        Assert.Equal("1000.00", scene.uiManager.scoreText.text);
    }
}
