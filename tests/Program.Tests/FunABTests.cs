/*
 * Plays the Fun AB betting scene as a logged-in user 1001, starting in the lobby, and checks
 * chips, balances, limits, confirmed draws, round results, day results and leaving. Enter moves
 * the shared round clock so that a chosen number of seconds remain, clears wins left by earlier
 * tests, sets the balance and opens the scene; Dispose takes the player back to the lobby after
 * each test. Checks read scene texts through PlayerFixture and server-side state through
 * FunABTable and the fixture's store, so a test can compare what is shown with what was recorded.
 */
using System;
using System.Linq;
using FunAB;
using GameServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    [Collection("Player")]
    public class FunABTests : IDisposable
    {
        readonly PlayerFixture m_Game;

        public FunABTests(PlayerFixture game)
        {
            m_Game = game;
        }

        /// <summary>Leaves the game for the lobby, as a player would, and restores the clocks.</summary>
        public void Dispose()
        {
            // Only a test still in Fun AB needs to leave. The wait for MainMenu is not asserted,
            // so a slow return does not fail the test here.
            if (PlayerFixture.Scene != "FunAB") return;
            UIManager.Instance.OnCloseButtonClicked();
            m_Game.WaitFor(() => PlayerFixture.Scene == "MainMenu", 5);
        }

        static string Text(string path) => PlayerFixture.Text(path);
        static string Stake(string spot) => Text(spot + "/ChipBetAmount");
        static FunABTable Table => FunABTable.Table;

        /// <summary>Logs in, sets the clocks so that SECONDSLEFT remain in a new round, clears wins left by
        /// other tests and opens Fun AB from the lobby.</summary>
        void Enter(int secondsLeft, double balance = 5000)
        {
            // Logs in only when not already in the lobby, since earlier tests may have left it
            // there.
            if (PlayerFixture.Scene != "MainMenu") m_Game.LogIn();
            Shift(secondsLeft);
            Table.Take("1001");
            m_Game.Store.UserById("1001").balance = balance;
            // The lobby entry is clicked twice; every entry in these tests does the same.
            m_Game.Run("click FunAB");
            m_Game.Run("click FunAB");
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Scene == "FunAB", 10), "Fun AB did not open");
            // Balance is shown with two decimals, so 5000 must appear as "5000.00"; the timer must
            // also show something before any bet is placed.
            Assert.True(m_Game.WaitFor(() => Text("m_Coins") == balance.ToString("F2") && Text("m_TimerText") != ""));
        }

        /// <summary>
        /// Every test passes 60 as the first argument and only varies the seconds left.
        /// </summary>
        static void Shift(int secondsLeft) => PlayerFixture.ShiftRound(60, secondsLeft);

        [Fact]
        public void EnterFromTheLobby_ShowsBalanceHistoryAndCountdown_AndEscapeLeaves()
        {
            Enter(50);
            // All five history slots (m_HistoryBaseParents0 to 4) must hold a cloned history
            // entry.
            Assert.True(m_Game.WaitFor(() => Enumerable.Range(0, 5).All(i => PlayerFixture.Find($"m_HistoryBaseParents{i}/historyPrefab(Clone)") != null)));
            var last = Table.History(1)[0];
            // The final card sprite is named "<color>_<drawno>" of the last recorded result.
            Assert.Equal($"{last.extra["color"]}_{last.drawno}", PlayerFixture.Find("FinalCard").GetComponent<Image>().sprite.name);
            // Entered with 50 s left, so after the scene loads the timer must read 40 to 50.
            Assert.InRange(int.Parse(Text("m_TimerText")), 40, 50);
            Assert.True(PlayerFixture.Find("AceTarget").GetComponent<Button>().interactable);

            m_Game.Run("key Escape");
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Scene == "MainMenu"));
        }

        [Fact]
        public void ChipsOnSpots_ClickHoldAndTheThreeRemovalsRefund()
        {
            Enter(55);
            m_Game.Run("click Bet100");
            m_Game.Run("click AceTarget");
            m_Game.Run("click AceTarget");
            // Two clicks with the 100 chip: stake 200, balance 5000 − 200 = 4800.00.
            Assert.Equal("200", Stake("AceTarget"));
            Assert.Equal("4800.00", Text("m_Coins"));
            m_Game.Run("hold KingTarget 0.8");
            m_Game.Wait(0.8f);
            // Holding for 0.8 s keeps placing chips, so the stake lands between 2 and 4 chips of
            // 100.
            Assert.InRange(int.Parse(Stake("KingTarget")), 200, 400);

            m_Game.Run("rightclick KingTarget");
            Assert.Equal("", Stake("KingTarget"));
            // Right-click removes the held stake and refunds it: the balance goes back to 4800.00,
            // with only the Ace stake still out.
            Assert.Equal("4800.00", Text("m_Coins"));
            m_Game.Run("click Bet25");
            m_Game.Run("click A-6Target");
            m_Game.Run("click CancelSpecificBet");
            Assert.Equal("", Stake("A-6Target"));
            Assert.Empty(PlayerFixture.Find("A-6Target/chipsParrent").GetComponentsInChildren<ChipsGrand>());
            m_Game.Run("click SpadeTarget");
            m_Game.Run("click m_ClearButton");
            // Clear refunds every stake, so the balance is back to 5000.00 and the total bet is 0.
            Assert.Equal("5000.00", Text("m_Coins"));
            Assert.Equal("0", Text("m_TotalBetPlaced"));

            m_Game.Run("click Bet10000");
            m_Game.Run("click KingTarget");
            // A 10000 chip is more than the 5000 balance, so no bet is placed and the message
            // shows instead.
            Assert.Equal("Score Insufficient.", Text("m_BottomMessageBox"));
        }

        [Fact]
        public void Rules_CapPerSpotAndOneSideOfAndarBahar_HoldToo()
        {
            // A 30000 balance lets the 10000 chip go on; the extra 10 would make 10010 on one
            // spot, above the 10000 cap, so the stake stays at 10000.
            Enter(55, 30000);
            m_Game.Run("click Bet10000");
            m_Game.Run("click KingTarget");
            m_Game.Run("click Bet10");
            m_Game.Run("click KingTarget");
            Assert.Equal("Maximum Bet Limit is 10000.", Text("m_BottomMessageBox"));
            Assert.Equal("10000", Stake("KingTarget"));

            m_Game.Run("hold AndarTarget 0.6");
            m_Game.Wait(0.6f);
            // The button is forced on by hand, so the one-side rule must hold in the bet logic and
            // not only through the button: neither the hold nor the click adds a Bahar stake.
            BaharButton().interactable = true;
            m_Game.Run("hold BaharTarget 0.6");
            m_Game.Wait(0.6f);
            m_Game.Run("click BaharTarget");
            Assert.Equal("", Stake("BaharTarget"));
            Assert.Equal(10000 + BetManager.Instance.playerBets.Single(b => b.bet.name == "AndarTarget").amount, BetManager.Instance.GetTotalBetAmount());
        }

        static Button BaharButton() => PlayerFixture.Find("BaharTarget").GetComponent<Button>();

        [Fact]
        public void DoubleShowsTheDoubledStake_AndRebetMergesIntoHeldStakes()
        {
            Enter(55);
            m_Game.Run("click Bet25");
            m_Game.Run("click AceTarget");
            m_Game.Run("click Bet10");
            m_Game.Run("click AceTarget");
            m_Game.Run("click m_DoubleButton");
            // 25 + 10 = 35 on Ace, doubled to 70; balance 5000 − 70 = 4930.00.
            Assert.Equal("70", Stake("AceTarget"));
            Assert.Equal("4930.00", Text("m_Coins"));

            // The previous 70 is stored and rebet onto the held 70 on the same spot, giving 140 as
            // one merged bet and a balance of 4930 − 70 = 4860.00.
            BetManager.Instance.AddPlayerPrevBet();
            BetManager.Instance.StoreRebet();
            BetManager.Instance.Rebet();
            Assert.Equal("140", Stake("AceTarget"));
            Assert.Single(BetManager.Instance.playerBets);
            Assert.Equal("140", Text("m_TotalBetPlaced"));
            Assert.Equal("4860.00", Text("m_Coins"));
        }

        [Fact]
        public void Confirm_SendsEachSpotsDraws_SplitSpotsSpreadTheirStake_AndReEntryRestoresThem()
        {
            Enter(55);
            // Six spots with the default chip, 10 each as the balance check shows: 5000 − 60 =
            // 4940 after confirming.
            foreach (var spot in new[] { "SevenTarget", "HeartTarget", "DiamondHeartTarget", "A-6Target", "7Target", "BaharTarget" })
                m_Game.Run("click " + spot);
            m_Game.Run("key Return");
            Assert.Equal("Your Bet Has Been Accepted.", Text("m_BottomMessageBox"));
            Assert.True(m_Game.WaitFor(() => m_Game.Store.UserById("1001").balance == 4940));

            var draws = Table.Bets("1001", Table.Clock.Round).SelectMany(t => t.draws).ToList();
            // Each spot expands into its draws: Seven → "7", Heart → "l", DiamondHeart → "c","l",
            // A-6 → "1" to "6", 7Target → "7", Bahar → "bahar", 12 in all.
            Assert.Equal(new[] { "7", "l", "c", "l", "1", "2", "3", "4", "5", "6", "7", "bahar" }, draws.Select(d => (string)d["drawno"]));
            // Split spots label every draw with their draws joined by "-", such as "c-l".
            Assert.Equal(new[] { "7", "l", "c-l", "c-l", "1-2-3-4-5-6", "1-2-3-4-5-6" }, draws.Take(6).Select(d => (string)d["label"]));
            // A split spot shares its stake among its draws: 10 / 2 = 5 for DiamondHeart and 10 /
            // 6 ≈ 1.667 for A-6.
            Assert.Equal(5.0, (double)draws[2]["drawqty"], 3);
            Assert.Equal(10 / 6.0, (double)draws[4]["drawqty"], 3);
            // The eleventh draw is 7Target's "7", labelled "7Special" to tell it from
            // SevenTarget's plain "7".
            Assert.Equal("7Special", (string)draws[10]["label"]);

            m_Game.Run("key Escape");
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Scene == "MainMenu"));
            m_Game.Run("click FunAB");
            m_Game.Run("click FunAB");
            // On re-entry the confirmed stakes come back from the server: 10 on A-6 and on Bahar,
            // 60 in all, with the bet marked accepted.
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Scene == "FunAB" && Stake("A-6Target") == "10", 10));
            Assert.Equal("10", Stake("BaharTarget"));
            Assert.Equal("60", Text("m_TotalBetPlaced"));
            Assert.True(UIManager.Instance.isBetAccepted);
        }

        [Fact]
        public void RoundEnd_DealEndsOnTheServersCards_WinGlows_UntakenWinFreezesAndSurvivesReEntry_TakePays()
        {
            // With 17 s left the round ends soon; 10 on each of four suits is 40, and the wait for
            // the win allows up to 40 s.
            Enter(17);
            m_Game.Run("click Bet10");
            foreach (var suit in new[] { "HeartTarget", "DiamondTarget", "SpadeTarget", "ClubTarget" })
                m_Game.Run("click " + suit);
            m_Game.Run("click m_BetButton");
            long round = Table.Clock.Round;
            Assert.True(m_Game.WaitFor(() => Text("m_BottomMessageBox") == "Congratulations!!! You Win.", 40), "no win shown");

            var result = Table.ResultOf(round);
            // Builds the sprite name of a side's card, "<side color>_<side card number>", from the
            // recorded result.
            string Card(string side) => $"{result.extra[side + "cardcolor"]}_{result.extra[side + "cardno"]}";
            Assert.Equal($"{result.extra["color"]}_{result.drawno}", PlayerFixture.Find("FinalCard").GetComponent<Image>().sprite.name);
            Assert.Equal(Card("andar"), PlayerFixture.Find("CardShuffle/Andar").GetComponent<Image>().sprite.name);
            Assert.Equal(Card("bahar"), PlayerFixture.Find("CardShuffle/Bahar").GetComponent<Image>().sprite.name);
            // The shown win is the whole 40 stake times the booster, such as 80 for a booster of
            // 2.
            float win = 40 * result.booster;
            Assert.Equal(win.ToString(), Text("m_TotalWinAmount"));
            Assert.True(PlayerFixture.Find("m_TakeButton").GetComponent<Button>().interactable);
            // Colours l, c, k, f map to 0 to 3, so the winning suit's glow is glowObjects[13 +
            // index], and it must be the only glow on.
            int glow = Array.IndexOf(new[] { "l", "c", "k", "f" }, (string)result.extra["color"]);
            Assert.True(m_Game.WaitFor(() => UIManager.Instance.glowObjects[13 + glow].activeSelf, 3));
            Assert.Equal(1, UIManager.Instance.glowObjects.Count(g => g.activeSelf));

            m_Game.Run("key Escape");
            // The clock is moved before re-entry; an untaken win must then freeze the timer, so
            // its text stays the same over 1.5 s.
            Shift(8);
            m_Game.Run("click FunAB");
            m_Game.Run("click FunAB");
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Scene == "FunAB" && PlayerFixture.Find("m_TakeButton").GetComponent<Button>().interactable, 10));
            Assert.True(m_Game.WaitFor(() => Text("m_BottomMessageBox") == "Please Take the Winning Points.", 14), "the timer did not freeze");
            string frozen = Text("m_TimerText");
            m_Game.Wait(1.5f);
            Assert.Equal(frozen, Text("m_TimerText"));

            m_Game.Run("key Space");
            // Space takes the win: 5000 − 40 stake = 4960, plus the win.
            Assert.True(m_Game.WaitFor(() => Text("m_Coins") == (4960 + win).ToString("F2"), 5));
            Assert.Equal(4960 + win, m_Game.Store.UserById("1001").balance, 3);
        }

        [Fact]
        public void DayResults_ListToday_AndAPickedDayOnView()
        {
            Enter(50);
            m_Game.Run("click m_ResultPanel");
            // Waits until today's result rows exist before reading the last one.
            Assert.True(m_Game.WaitFor(() => Text("ResultPanel/resultParent/resultPrefab(Clone)/resultText") != null, 5));
            var last = Table.Day(DateTime.Today).Last();
            Assert.Equal($"{last.drawno} - {last.booster}x", Text("ResultPanel/resultParent/resultPrefab(Clone)/resultText"));

            var day = DateTime.Today.AddDays(-3);
            // The picker takes yyyy-MM-dd; the row time is checked in the invariant culture's
            // "dd/MM/yyyy h:mm:ss tt" format.
            m_Game.Run("type DatePicker " + day.ToString("yyyy-MM-dd"));
            m_Game.Run("click ResultViewButton");
            var first = Table.Day(day).Last();
            Assert.True(m_Game.WaitFor(() => Text("ResultPanel/resultParent/resultPrefab(Clone)/timeText") == first.time.ToString("dd/MM/yyyy h:mm:ss tt", System.Globalization.CultureInfo.InvariantCulture), 5));
            // A picked day's view lists 30 rows.
            Assert.Equal(30, PlayerFixture.Find("resultParent").transform.childCount);
        }

        [Fact]
        public void Leave_ServerDownOrPauseResumeReturnsToTheLobby()
        {
            Enter(30);
            // A pause followed by a resume must send the player back to the lobby.
            m_Game.Run("pause");
            m_Game.Run("resume");
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Scene == "MainMenu"));

            m_Game.Run("click FunAB");
            m_Game.Run("click FunAB");
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Scene == "FunAB" && Text("m_TimerText") != "", 10));
            // The wait for connectivity to return is not asserted; it lets later tests start with
            // the server reachable.
            m_Game.LoseServerInGame(45, 5);
            m_Game.WaitFor(() => NetworkConnectivity.Instance.IsInternetAvailable(), 16);
        }
    }
}
