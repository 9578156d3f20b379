/*
 * Drives the Fun Roulette scene end to end through the shared player fixture and checks what it
 * shows against the game table the fixture serves. Each test calls Enter first. Enter moves the
 * round clocks so the round ends a chosen number of seconds later, resets player1's balance and
 * leftover win, and opens the game from the lobby. The test then acts through console commands
 * such as click, hold, key and rightclick. It reads back spot stakes, UI texts and the table's own
 * records of bets, results, wins and balance. The store is read and written under a lock on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FunRoulette;
using GameServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    /// <summary>Fun Roulette's jobs from the lobby, through the console and the stand-in server.</summary>
    [Collection("Player")]
    public class FunRouletteTests : IDisposable
    {
        /// <summary>
        /// Fixture given by xUnit to every class in the "Player" collection, so the running game,
        /// login and store carry over from test to test; Enter exists to undo what earlier tests
        /// leave behind.
        /// </summary>
        readonly PlayerFixture m_Game;

        public FunRouletteTests(PlayerFixture game)
        {
            m_Game = game;
        }

        public void Dispose() { }

        static GameTable Table => GameTable.All["g-funroulette"];
        User Player1 => m_Game.Store.UserByName("player1");
        /// <summary>
        /// Finds a table spot by its object name and returns its BetAmount, whose betAmount is the
        /// total stake on that spot.
        /// </summary>
        static BetAmount Spot(string name) => PlayerFixture.Find(name).GetComponent<BetAmount>();
        static string Text(string path) => PlayerFixture.Text(path);
        static bool Interactable(string path) => PlayerFixture.Find(path).GetComponent<Button>().interactable;

        /// <summary>Moves the round clocks on to a new round (never back, so no round is met twice) that ends in SECONDSLEFT.</summary>
        static void RoundEndsIn(int secondsLeft) => PlayerFixture.ShiftRound(60, secondsLeft);

        /// <summary>From the lobby chooses Fun Roulette SECONDSLEFT before a round ends; FRESH: as player1
        /// with BALANCE and no win left from another test.</summary>
        void Enter(int secondsLeft, double balance = 5000, bool fresh = true)
        {
            // A fresh entry first returns to the lobby so the game scene reloads from scratch.
            if (fresh && PlayerFixture.Scene == "FunRoulette") m_Game.Load("MainMenu");
            // Logs in again unless the lobby is already showing, the stored UserId is "1001" and
            // player1 has a device id.
            if (fresh && (PlayerFixture.Scene != "MainMenu" || PlayerPrefs.GetString("UserId") != "1001" || Player1.deviceId == null)) m_Game.LogIn();
            RoundEndsIn(secondsLeft);
            if (fresh)
            {
                // Taking any win still pending for "1001" before the game opens keeps an unclaimed
                // win from an earlier test off this one.
                Table.Take("1001");
                // The store is locked here as in every store access in this class, so the balance
                // written here is what the game reads on entering.
                lock (m_Game.Store) Player1.balance = balance;
            }
            m_Game.Run("click FunRoulette");
            m_Game.Run("click FunRoulette");
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Scene == "FunRoulette"), "the game did not open");
            // Entry is complete only once the timer shows and the coin text equals the store
            // balance in F2 form, e.g. 5000 shows as "5000.00".
            Assert.True(m_Game.WaitFor(() => Text("m_TimerText") != "" && Text("m_Coins") == Player1.balance.ToString("F2")));
        }

        /// <summary>The spots of the table that hold the draw N (00 is 37), by their number of numbers.</summary>
        static string SpotWith(float n, int size) =>
            Example.Scenes.FunRouletteSpots().FirstOrDefault(s => s.values.Length == size && s.values.Contains(n)).name;

        [Fact]
        public void Enter_ShowsBalanceHistoryAndCountdown_AndBettingOpens()
        {
            Enter(40);

            // The table's last five draw numbers must match the history row's children in the same
            // order.
            var history = Table.History(5).Select(r => r.drawno).ToList();
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Find("m_HistoryBaseParent").transform.Cast<Transform>()
                .Select(t => t.GetComponent<HistoryBase>().m_HistoryResult.text).SequenceEqual(history)));
            // Entered 40 seconds before the end, the shown countdown may read between 34 and 41 to
            // allow for the time the lobby and scene load take.
            Assert.InRange(int.Parse(Text("m_TimerText")), 34, 41);
            Assert.True(Interactable("MBet_17") && Interactable("Chip_100") && Interactable("m_BetButton"));
        }

        [Fact]
        public void Chips_SpotsTakeThem_WithPayoutHintHoldAndLimits()
        {
            // An 11000 balance leaves room for two 5000 stakes plus the straight bet, and not for
            // a third 5000.
            Enter(45, balance: 11000);
            m_Game.Run("click Chip_10");
            m_Game.Run("click MBet_5");
            Assert.Equal(10, Spot("MBet_5").betAmount);
            Assert.Equal("10", Text("m_TotalBetPlaced"));
            Assert.Equal("10990.00", Text("m_Coins"));

            // While the pointer rests on a spot, the exe build shows its payout and refusals.
            m_Game.Run("click Chip_10");
            // Holding the pointer on MBet_5 for one second with the 10 chip keeps adding chips.
            // The payout hint shows at 0.2 s, and by 1.3 s the spot holds between 50 and 100.
            Player.Execute("hold MBet_5 1");
            m_Game.Wait(0.2f);
            Assert.Equal("This is Straight Bet Win Points = Bet x 36", Text("m_BottomMessageBox"));
            m_Game.Wait(1.1f);
            Assert.InRange(Spot("MBet_5").betAmount, 50, 100);

            m_Game.Run("click Chip_5000");
            // The second 5000 on Bet_AllRed would make 10000 on one spot, so it is refused with
            // the cap message and the spot keeps 5000.
            m_Game.Run("click Bet_AllRed");
            m_Game.Run("click Bet_AllRed");
            Assert.Equal("Maximum Bet Limit is 5000.", Text("m_BottomMessageBox"));
            // Bet_Black takes 5000, which leaves less than 5000. Bet_Odd is then refused for lack
            // of score, and its stake stays 0.
            m_Game.Run("click Bet_Black");
            m_Game.Run("click Bet_Odd");
            Assert.Equal("Score Insufficient.", Text("m_BottomMessageBox"));
            Assert.Equal(0, Spot("Bet_Odd").betAmount);
            // Coins are 11000 less the two accepted 5000 stakes less whatever the hold put on
            // MBet_5.
            Assert.Equal((11000 - 10000 - Spot("MBet_5").betAmount).ToString("F2"), Text("m_Coins"));
        }

        [Fact]
        public void RightClickCancelAndClear_RemoveChipsAndRefund()
        {
            Enter(45);
            m_Game.Run("click Chip_50");
            // Three 50 chips take 150 from 5000, leaving 4850.
            foreach (var spot in new[] { "MBet_1", "MLBet_Row_2", "Bet_Even" }) m_Game.Run("click " + spot);
            Assert.Equal("4850.00", Text("m_Coins"));

            // Right-clicking a spot refunds only that spot: 4850 + 50 = 4900, and the total falls
            // from 150 to 100.
            m_Game.Run("rightclick MBet_1");
            Assert.Equal(0, Spot("MBet_1").betAmount);
            Assert.Equal(("4900.00", "100"), (Text("m_Coins"), Text("m_TotalBetPlaced")));
            // CancelSpecificBet removes the spot placed last, here Bet_Even, and refunds it: 4950
            // with 50 left on the table.
            m_Game.Run("click UIManager/CancelSpecificBet");
            Assert.Equal(0, Spot("Bet_Even").betAmount);
            Assert.Equal(("4950.00", "50"), (Text("m_Coins"), Text("m_TotalBetPlaced")));
            // Clear refunds every remaining stake, bringing coins back to 5000 and the total to 0.
            m_Game.Run("click m_ClearButton");
            Assert.Equal(0, Spot("MLBet_Row_2").betAmount);
            Assert.Equal(("5000.00", "0"), (Text("m_Coins"), Text("m_TotalBetPlaced")));
        }

        [Fact]
        public void Double_DoublesEveryStake()
        {
            Enter(45);
            m_Game.Run("click Chip_10");
            m_Game.Run("click MBet_7");
            m_Game.Run("click Chip_5");
            m_Game.Run("click H1Bet_Row_3");
            // Doubling adds the same stake again to every spot: 10 becomes 20 and 5 becomes 10, a
            // total of 30 taken from 5000 to leave 4970.
            m_Game.Run("click m_DoubleButton");

            Assert.Equal((20f, 10f), (Spot("MBet_7").betAmount, Spot("H1Bet_Row_3").betAmount));
            Assert.Equal(("30", "4970.00"), (Text("m_TotalBetPlaced"), Text("m_Coins")));
        }

        [Fact]
        public void Confirm_SendsOneDrawPerNumberWithTheSpotsLabel()
        {
            Enter(45);
            m_Game.Run("click Chip_10");
            // Four 10 stakes: a straight, the MLBet_Row_3 split on 6 and 9, the 1-to-12 dozen and
            // 00, so 40 leaves the balance.
            foreach (var spot in new[] { "MBet_5", "MLBet_Row_3", "Bet_1to12", "LBet_00" }) m_Game.Run("click " + spot);
            // Return confirms the bet. Once accepted the spots stop taking chips.
            m_Game.Run("key Return");
            Assert.Equal("Your Bet Has Been Accepted.", Text("m_BottomMessageBox"));
            Assert.False(Interactable("MBet_5"));

            // The server must record exactly one bet for this user in the current round.
            Assert.True(m_Game.WaitFor(() => Table.Bets("1001", Table.Clock.Round).Count == 1));
            var draws = Table.Bets("1001", Table.Clock.Round)[0].draws
                .Select(d => ((string)d["drawno"], (string)d["label"], Math.Round((double)d["drawqty"], 3))).ToList();
            // The straight on 5 sends one draw of the full 10.
            Assert.Equal(("5", "5", 10.0), draws[0]);
            // The split sends 6 and 9 at 10 / 2 = 5 each, both labelled with the spot's numbers
            // joined by hyphens.
            Assert.Equal(new[] { ("6", "6-9", 5.0), ("9", "6-9", 5.0) }, draws.GetRange(1, 2));
            // The dozen sends twelve draws of 10 / 12 ≈ 0.833, at indices 3 to 14.
            Assert.Equal(Enumerable.Range(1, 12).Select(n => (n.ToString(), "1-2-3-4-5-6-7-8-9-10-11-12", 0.833)), draws.GetRange(3, 12));
            // 00 keeps its own text as draw number and label and comes last, at index 15, after 1
            // + 2 + 12 earlier draws.
            Assert.Equal(("00", "00", 10.0), draws[15]);
            // The server balance drops by the 40 staked: 5000 - 40 = 4960.
            lock (m_Game.Store) Assert.Equal(4960, Player1.balance, 3);
        }

        [Fact]
        public void RoundEnd_SettlesStraightSplitAndOutside_ThenTakeAndRebet()
        {
            Enter(17);
            // The test reads the round's result ahead of time from the table so it can place chips
            // on spots that must win.
            var result = Table.ResultOf(Table.Clock.Round);
            // Draw "00" is stored as 37 in the spots' value lists, and other draws as their
            // number.
            float n = result.drawno == "00" ? 37 : int.Parse(result.drawno);
            // When the draw lies on no 18-number spot, as for 0 or 00, the outside chip goes to
            // Bet_AllRed and loses.
            string straight = SpotWith(n, 1), split = SpotWith(n, 2), outside = SpotWith(n, 18) ?? "Bet_AllRed";
            m_Game.Run("click Chip_10");
            foreach (var spot in new[] { straight, split, outside }) m_Game.Run("click " + spot);
            // A 10 chip pays 36 times on a straight (360), 18 times on a split (180) and 2 times
            // on an 18-number spot (20), all times the booster. With booster 2 and a red 7 this
            // gives (360 + 180 + 20) × 2 = 1120.
            int win = (360 + 180 + (SpotWith(n, 18) != null ? 20 : 0)) * result.booster;

            // No confirm is pressed, so the bet must be accepted on its own within the 17-second
            // round, at the 10-second mark.
            Assert.True(m_Game.WaitFor(() => Text("m_BottomMessageBox") == "Your Bet Has Been Accepted.", 10), "no auto bet at 10 s");
            Assert.True(m_Game.WaitFor(() => Text("m_BottomMessageBox") == "Congratulations!!! You Win.", 25));
            Assert.Equal(win.ToString(), Text("m_TotalWinAmount"));
            Assert.Equal(win, Table.Win("1001"));
            if (result.booster > 1) Assert.Equal(result.booster + "x", Text("m_BoosterText"));
            Assert.True(m_Game.WaitFor(() => Spot(straight).BetHighligts[0].color.a > 0.1f, 1), "the winning number does not glow");
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Find("m_HistoryBaseParent").transform.Cast<Transform>().Last()
                .GetComponent<HistoryBase>().m_HistoryResult.text == result.drawno, 3));

            // Space takes the win. Coins then count up to 5000 - 30 + win, and the server balance
            // must agree.
            m_Game.Run("key Space");
            Assert.True(m_Game.WaitFor(() => Text("m_Coins") == (5000 - 30 + win).ToString("F2"), 8));
            lock (m_Game.Store) Assert.Equal(5000 - 30 + win, Player1.balance, 3);
            m_Game.Wait(0.5f);

            Assert.True(m_Game.WaitFor(() => Interactable("m_RebetButton"), 2));
            m_Game.Run("click m_RebetButton");
            // Rebet places the last round's set again, 10 on each of the three spots.
            Assert.Equal((10f, 10f, 10f), (Spot(straight).betAmount, Spot(split).betAmount, Spot(outside).betAmount));
            // The rebet takes another 30, so coins read 5000 + win - 60.
            Assert.Equal((5000 + win - 60).ToString("F2"), Text("m_Coins"));
        }

        [Fact]
        public void UnclaimedWin_IsLitOnReentry_AndFreezesTheTimerUntilTaken()
        {
            Enter(14);
            var result = Table.ResultOf(Table.Clock.Round);
            m_Game.Run("click Chip_100");
            // 100 on the straight of the known result wins 36 × 100 = 3600 times the booster.
            m_Game.Run("click " + SpotWith(result.drawno == "00" ? 37 : int.Parse(result.drawno), 1));
            m_Game.Run("key Return");
            Assert.True(m_Game.WaitFor(() => Text("m_BottomMessageBox") == "Congratulations!!! You Win.", 25));
            m_Game.Wait(1f);

            // Leaving without Take keeps the win pending on the server.
            m_Game.Run("key Escape");
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Scene == "MainMenu"));
            m_Game.Wait(1f);
            // Re-entering with fresh false skips the reload, balance reset and Take, so the
            // pending win is still there.
            Enter(6, fresh: false);
            Assert.True(m_Game.WaitFor(() => Interactable("m_TakeButton")));
            Assert.Equal((3600 * result.booster).ToString(), Text("m_TotalWinAmount"));

            // At the round end the game asks for Take instead of going on. The timer stays at "0"
            // for at least two seconds, and only the Take (Space) lets it run again.
            Assert.True(m_Game.WaitFor(() => Text("m_BottomMessageBox") == "Please Take the Winning Points.", 10));
            m_Game.Wait(2f);
            Assert.Equal("0", Text("m_TimerText"));
            m_Game.Run("key Space");
            Assert.True(m_Game.WaitFor(() => Text("m_TimerText") != "0", 3), "the timer stays frozen after Take");
            // After the take, coins count up to the store's balance within 8 seconds.
            Assert.True(m_Game.WaitFor(() => Text("m_Coins") == Player1.balance.ToString("F2"), 8));
            m_Game.Wait(0.5f);
        }

        [Fact]
        public void Reentry_RestoresThisRoundsAcceptedBets()
        {
            Enter(45);
            m_Game.Run("click Chip_10");
            m_Game.Run("click MBet_5");
            m_Game.Run("click MLBet_Row_3");
            // The bet button confirms the two stakes, so the server holds them for this round
            // before the game is closed.
            m_Game.Run("click m_BetButton");
            m_Game.Wait(0.5f);
            m_Game.Run("click m_CloseButton");
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Scene == "MainMenu"));

            m_Game.Run("click FunRoulette");
            m_Game.Run("click FunRoulette");
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Scene == "FunRoulette"));
            // On re-entering in the same round, the accepted stakes come back on their spots and
            // the bet button stays disabled.
            Assert.True(m_Game.WaitFor(() => Spot("MBet_5").betAmount == 10 && Spot("MLBet_Row_3").betAmount == 10));
            Assert.Equal("20", Text("m_TotalBetPlaced"));
            Assert.False(Interactable("m_BetButton"));
        }

        [Fact]
        public void DayResults_ListTodayThenThePickedDay()
        {
            Enter(45);
            m_Game.Run("click m_ResultPanel");
            var rows = PlayerFixture.Find("resultParent").transform;
            var last = Table.Day(DateTime.Today).Last();
            // Today's list shows newest first: row 0 is the table's last result for today, as
            // "drawno - boosterx".
            Assert.True(m_Game.WaitFor(() => rows.childCount > 0 && rows.GetChild(0).GetComponent<ResultItem>().resultText.text == $"{last.drawno} - {last.booster}x"));

            var yesterday = DateTime.Today.AddDays(-1);
            m_Game.Run("type DatePicker " + yesterday.ToString("yyyy-MM-dd"));
            m_Game.Run("click ResultViewButton");
            var day = Table.Day(yesterday);
            // For a picked day the list holds 30 rows, newest first. Row 0 is the day's last
            // result, and row 29 is the result 30th from the end.
            Assert.True(m_Game.WaitFor(() => rows.GetChild(0).GetComponent<ResultItem>().resultText.text == $"{day.Last().drawno} - {day.Last().booster}x"
                && rows.GetChild(29).GetComponent<ResultItem>().resultText.text == $"{day[day.Count - 30].drawno} - {day[day.Count - 30].booster}x"));
        }

        [Fact]
        public void Leave_ByEscapeByPause_AndByLostServer()
        {
            Enter(45);
            m_Game.Run("key Escape");
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Scene == "MainMenu"));

            Enter(45, fresh: false);
            // Pausing and resuming the app leaves the game for the lobby.
            m_Game.Run("pause");
            m_Game.Run("resume");
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Scene == "MainMenu"));

            Enter(25, fresh: false);
            // After the server is lost during a game, connectivity must be reported again within
            // 15 seconds.
            m_Game.LoseServerInGame(45);
            Assert.True(m_Game.WaitFor(() => NetworkConnectivity.Instance.IsInternetAvailable(), 15));
        }

        [Fact]
        public void ScaleTable_TogglesWheelAndTableAgainAndAgain_AndZoomOffRestoresThem()
        {
            Enter(45);
            var table = PlayerFixture.Find("UIManager/Table").transform;
            var wheel = PlayerFixture.Find("RouletteAnimations/RoulletetargetObject").transform;
            Vector3 tableScale = table.localScale, wheelScale = wheel.localScale;
            // Each press waits 1.1 s for the scale animation. When scaled, the table sits at 1.07
            // on every axis and the wheel at 1.3 times its starting scale; otherwise both are back
            // at their starting scale.
            void Press(string button, bool scaled)
            {
                m_Game.Run("click " + button);
                m_Game.Wait(1.1f);
                Assert.True(Vector3.Distance(scaled ? Vector3.one * 1.07f : tableScale, table.localScale) < 0.001f, button + ": table " + table.localScale);
                Assert.True(Vector3.Distance(scaled ? wheelScale * 1.3f : wheelScale, wheel.localScale) < 0.001f, button + ": wheel " + wheel.localScale);
            }

            Press("ScaleTable", true);
            // The zoom button turns zoom off and returns both scales to their start even while the
            // table is scaled.
            Press("ZoomButton", false);
            Assert.Equal("Wheel Zoom: OFF", Text("ZoomButtonText"));
            // Pressing zoom again leaves both unscaled, and ScaleTable then toggles on, off and on
            // again.
            Press("ZoomButton", false);
            Press("ScaleTable", true);
            Press("ScaleTable", false);
            Press("ScaleTable", true);
        }

        [Fact]
        public void BalanceCountUp_EndsOnTheCoinsLeftAfterAChipPlacedMeanwhile()
        {
            Enter(45);
            lock (m_Game.Store) Player1.balance = 8000;
            // Counting up starts from the shown 5000 toward the new 8000. The 10 chip placed
            // mid-count must still be subtracted from the final figure, 8000 - 10 = 7990.
            PlayerData.Instance.SetPlayerBalance(true);     // as the reply to Take does
            Assert.True(m_Game.WaitFor(() => Text("m_Coins") != "5000.00" && Text("m_Coins") != "8000.00", 2), "no count-up");
            m_Game.Run("click Chip_10");
            m_Game.Run("click MBet_1");
            m_Game.Wait(2.5f);
            Assert.Equal("7990.00", Text("m_Coins"));
        }

        [Fact]
        public void WinGlow_LightsTheStraightOfTheDrawIncludingTheZeros()
        {
            Enter(45);
            // Each draw lights its own straight spot, 00 and 0 included. A click on a spot turns
            // the glow off again.
            foreach (var (draw, spot) in new[] { ("00", "LBet_00"), ("0", "LBet_0"), ("23", "MBet_23") })
            {
                UIManager.Instance.SetWinGlow(draw);
                Assert.True(m_Game.WaitFor(() => Spot(spot).BetHighligts[0].color.a > 0.1f, 1), spot + " does not glow");
                m_Game.Run("click MBet_1");
                Assert.Equal(0, Spot(spot).BetHighligts[0].color.a);
            }
            // A split spot never lights for a straight glow.
            Assert.Equal(0, Spot("MLBet_Row_1").BetHighligts[0].color.a);
        }
    }
}
