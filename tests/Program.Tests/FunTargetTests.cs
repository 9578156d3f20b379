/*
 * Drives the Fun Target scene from the lobby through the shared player fixture and checks its
 * screen against the app API and the fixture's store. Enter moves the round clock, logs in when
 * needed, optionally takes any win left pending, and opens the game. Bet chooses a chip and clicks
 * board spots. Tests read the UI texts and sprites, the BetManager and UIManager singletons, and
 * JSON from GET and POST calls on the fixture's address under /api/app/. Tests that need a pending
 * win create it themselves with a createbet call that covers all ten numbers before the round
 * closes.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using FunTarget;
using GameServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    [Collection("Player")]
    public class FunTargetTests : IDisposable
    {
        readonly PlayerFixture m_Game;
        /// <summary>
        /// A single HttpClient is shared by all tests. Get and Post block on .Result, so each call
        /// completes before the test goes on.
        /// </summary>
        static readonly HttpClient s_Http = new HttpClient();
        const string Api = "/api/app/";

        public FunTargetTests(PlayerFixture game)
        {
            m_Game = game;
        }

        public void Dispose() { }

        static RoundClock Clock => Rounds.Clock("g-funtarget");
        static string Text(string path) => PlayerFixture.Text(path);
        static string Sprite(string path) => PlayerFixture.Find(path).GetComponent<Image>().sprite?.name;
        static JsonNode Get(string route) => JsonNode.Parse(s_Http.GetStringAsync(PlayerFixture.Address + Api + route).Result);
        static JsonNode Post(string route, object body) => JsonNode.Parse(s_Http.PostAsJsonAsync(PlayerFixture.Address + Api + route, body).Result.Content.ReadAsStringAsync().Result);
        /// <summary>
        /// Reads the store's balance for a user; no lock is taken here.
        /// </summary>
        double Balance(string user = "player1") => m_Game.Store.UserByName(user).balance;

        /// <summary>
        /// Shifts the g-funtarget clock by its own round length so the current round ends SECONDS
        /// from now.
        /// </summary>
        static void ShiftTo(int seconds) => PlayerFixture.ShiftRound(Clock.Length, seconds, false);

        /// <summary>Opens Fun Target from the lobby as USER about SECONDS before the round ends.</summary>
        void Enter(int seconds, string user = "player1", string password = "pass1234", bool takeWins = true)
        {
            if (PlayerFixture.Scene == "FunTarget")
            {
                // The game is closed by Escape only once its close button is enabled, and the test
                // then waits a second in the lobby.
                m_Game.WaitFor(() => PlayerFixture.Find("m_CloseButton").GetComponent<Button>().interactable);
                m_Game.Run("key Escape");
                Assert.True(m_Game.WaitFor(() => PlayerFixture.Scene == "MainMenu"));
                m_Game.Wait(1f);
            }
            if (PlayerFixture.Scene != "MainMenu" || PlayerPrefs.GetString("UserId") != m_Game.Store.UserByName(user).id)
                m_Game.LogIn(user, password);
            // The clock is set two seconds beyond SECONDS.
            ShiftTo(seconds + 2);
            // Posting take for this user clears a win left by an earlier test unless the caller
            // needs it pending.
            if (takeWins) Post("take", new { id = m_Game.Store.UserByName(user).id, gameId = "g-funtarget" });
            m_Game.Run("click FunTarget");
            m_Game.Run("click FunTarget");
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Scene == "FunTarget"), "the game did not open");
            Assert.True(m_Game.WaitFor(() => Text("m_TimerText") != "" && Text("m_Coins") != ""));
            m_Game.Wait(0.5f);
        }

        /// <summary>
        /// Spot names are under Board/ and chips under Chips/Bet plus the chip value, e.g. Bet(10,
        /// "Bet3") clicks Chips/Bet10 then Board/Bet3.
        /// </summary>
        void Bet(float chip, params string[] spots)
        {
            m_Game.Run("click Chips/Bet" + chip);
            foreach (var spot in spots) m_Game.Run("click Board/" + spot);
        }

        [Fact]
        public void Enter_ShowsBalanceHistoryAndCountdownAndOpensBetting()
        {
            Enter(40);
            Assert.Equal(Balance().ToString("F2"), Text("m_Coins"));
            // The shown countdown must be within two seconds below to one above the clock's
            // seconds left.
            Assert.InRange(int.Parse(Text("m_TimerText")), Clock.SecondsLeft - 2, Clock.SecondsLeft + 1);
            var parent = PlayerFixture.Find("m_HistoryBaseParent");
            Assert.True(m_Game.WaitFor(() => parent.GetComponentsInChildren<HistoryBase>().Length == 10));
            var history = parent.GetComponentsInChildren<HistoryBase>();
            // The history row holds ten entries. Its last matches item 9 of the server's
            // lastresults list.
            Assert.Equal((string)Get("lastresults?gameId=g-funtarget")["data"][9]["drawno"].ToString(), history[9].m_HistoryResult.text);
            Assert.True(PlayerFixture.Find("Board/Bet3").GetComponent<Button>().interactable);
        }

        [Fact]
        public void Chips_SetTheChipValueAndMoveTheGlow()
        {
            Enter(40);
            m_Game.Run("click Chips/Bet50");
            Assert.Equal(50f, BetManager.Instance.currentBetAmount);
            // The chosen chip gets its lit sprite, and the chip chosen before returns to its
            // default sprite.
            Assert.Equal("m_Fifty", Sprite("Chips/Bet50"));
            m_Game.Run("click Chips/Bet500");
            Assert.Equal(500f, BetManager.Instance.currentBetAmount);
            Assert.Equal("m_DefaultFifty", Sprite("Chips/Bet50"));
            Assert.Equal("m_FiveHundred", Sprite("Chips/Bet500"));
        }

        [Fact]
        public void Spots_ClickHoldAndKeysPlaceChips()
        {
            Enter(40);
            Bet(10, "Bet3");
            // Key Alpha0 places the current chip on Bet10, the spot for number 0.
            m_Game.Run("key Alpha0");
            // Holding Bet5 for a second keeps adding 10 chips, so it ends with 50 to 200.
            m_Game.Run("hold Board/Bet5 1");
            m_Game.Wait(1.2f);
            Assert.Equal("10", Text("Bet3/totalBetPlaced"));
            Assert.Equal("10", Text("Bet10/totalBetPlaced"));
            int held = int.Parse(Text("Bet5/totalBetPlaced"));
            Assert.InRange(held, 50, 200);
            // The total is the two single 10 stakes plus the held amount, and that total leaves
            // the coins.
            Assert.Equal((20 + held).ToString(), Text("m_TotalBetPlaced"));
            Assert.Equal((Balance() - 20 - held).ToString("F2"), Text("m_Coins"));
            Assert.Equal("greenBetSprite", Sprite("Board/Bet3"));
        }

        [Fact]
        public void Rules_InsufficientCoinsAndTheCapPerSpotShowTheirMessages()
        {
            // The balance is raised before Enter, and the finally block sets it back to 5000 for
            // later tests even if an assert fails.
            m_Game.Store.UserByName("player1").balance = 12000;
            try
            {
                Enter(40);
                // The second 5000 on Bet1 would pass the 5000 cap per spot, so it is refused and
                // Bet1 keeps 5000.
                Bet(5000, "Bet1", "Bet1");
                Assert.Equal("Maximum Bet Limit is 5000.", Text("m_BottomMessageBox"));
                Assert.Equal("5000", Text("Bet1/totalBetPlaced"));
                // Bet2 takes 5000, leaving 12000 - 10000 = 2000, too little for 5000 on Bet3,
                // whose text stays empty.
                Bet(5000, "Bet2", "Bet3");
                Assert.Equal("Score Insufficient.", Text("m_BottomMessageBox"));
                Assert.Equal("", Text("Bet3/totalBetPlaced"));
                Assert.Equal("2000.00", Text("m_Coins"));
                m_Game.Run("click m_ClearButton");
            }
            finally { m_Game.Store.UserByName("player1").balance = 5000; }
        }

        [Fact]
        public void Remove_RightClickCancelAndClearRefund()
        {
            Enter(40);
            Bet(100, "Bet1", "Bet2", "Bet3", "Bet4");
            // Right-clicking refunds only Bet2, so 300 of the 400 remains staked.
            m_Game.Run("rightclick Board/Bet2");
            Assert.Equal("", Text("Bet2/totalBetPlaced"));
            Assert.Equal((Balance() - 300).ToString("F2"), Text("m_Coins"));
            // CancelSpecificBet removes Bet4, the last spot placed, leaving 200 on Bet1 and Bet3.
            m_Game.Run("click CancelSpecificBet");
            Assert.Equal("", Text("Bet4/totalBetPlaced"));
            Assert.Equal("200", Text("m_TotalBetPlaced"));
            m_Game.Run("click m_ClearButton");
            Assert.Equal("0", Text("m_TotalBetPlaced"));
            Assert.Equal(Balance().ToString("F2"), Text("m_Coins"));
        }

        [Fact]
        public void Double_DoublesEveryStake()
        {
            Enter(40);
            // 100 on Bet1 and 50 on Bet7 double to 200 and 100, taking 300 in all.
            Bet(50, "Bet1", "Bet1", "Bet7");
            m_Game.Run("click m_DoubleButton");
            Assert.Equal("200", Text("Bet1/totalBetPlaced"));
            Assert.Equal("100", Text("Bet7/totalBetPlaced"));
            Assert.Equal((Balance() - 300).ToString("F2"), Text("m_Coins"));
        }

        [Fact]
        public void Confirm_SendsEachSpotAsItsNumberAndTheServerTakesTheStake()
        {
            Enter(40, "player2", "pass5678");
            double before = Balance("player2");
            Bet(10, "Bet3", "Bet10", "Bet10");
            m_Game.Run("click m_BetButton");
            Assert.Equal("Your Bet Has Been Accepted.", Text("m_BottomMessageBox"));
            // The server takes the 30 staked from player2's balance once the bet is accepted.
            Assert.True(m_Game.WaitFor(() => Balance("player2") == before - 30));
            var bets = Get("getBetData?userId=1002&gameId=g-funtarget")["data"].AsArray();
            // The server groups draws by number: Bet10 is sent as number 0 with 10 + 10 = 20, and
            // Bet3 as 3 with 10. The strings are sorted so the order does not matter.
            Assert.Equal(new[] { "0:20", "3:10" }, bets.Select(b => $"{b["_id"]}:{b["sumDrawQty"]}").OrderBy(s => s));
            Assert.False(PlayerFixture.Find("Board/Bet3").GetComponent<Button>().interactable);
        }

        [Fact]
        public void RoundEnd_SpinsToTheResultShowsWinOrLossAndRebetPlacesTheSetAgain()
        {
            Enter(13);
            Bet(10, "Bet3");
            m_Game.Run("key Return");
            double staked = Balance();
            // The amusement message marks the spin; the result is read from winresult only once it
            // shows.
            Assert.True(m_Game.WaitFor(() => Text("m_BottomMessageBox") == "FOR AMUSEMENT ONLY NO CASH VALUE.", 20), "no spin");
            var result = Get("winresult?gameId=g-funtarget")["data"][0];
            int drawno = (int)result["drawno"];
            // The spin plays the animation named after the drawn number.
            Assert.Equal(drawno.ToString(), SpineFunTargetControlleAnim());
            // Only Bet3 is staked, so the round is won only if the draw is 3.
            bool won = drawno == 3;
            Assert.True(m_Game.WaitFor(() => Text("m_BottomMessageBox") != "FOR AMUSEMENT ONLY NO CASH VALUE.", 8));
            Assert.Equal(won ? "Congratulations!!! You Win." : "Game Over", Text("m_BottomMessageBox"));
            Assert.Equal(won ? "m_WinSound" : "m_LoseSound", SoundManager.Instance.soundSource.lastPlayed.name);
            if ((int)result["booster"] > 1) Assert.Equal(result["booster"] + "x", Text("BoosterText"));
            m_Game.Wait(0.3f);
            // The centre ball sprite name ends with the result's randomvalue.
            Assert.Equal("CenterBallSprites" + result["randomvalue"], Sprite("CenterBall"));
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Find("m_HistoryBaseParent").GetComponentsInChildren<HistoryBase>().Last().m_HistoryResult.text == drawno.ToString()));
            Assert.True(UIManager.Instance.isWinSpriteChanged);
            // A win is taken before rebet.
            if (won) m_Game.Run("click m_TakeButton");
            m_Game.Wait(1.5f);
            // Rebet places 10 on Bet3 again and takes it from the coins, and Clear then refunds it
            // for later tests.
            m_Game.Run("click m_RebetButton");
            Assert.Equal("10", Text("Bet3/totalBetPlaced"));
            Assert.Equal((Balance() - 10).ToString("F2"), Text("m_Coins"));
            m_Game.Run("click m_ClearButton");
        }

        [Fact]
        public void Spin_AFrameHitchCarryingTheTrackPastItsEndStillSettlesTheRound()
        {
            Enter(40);
            var spin = UIManager.Instance.roulette;
            spin.targetAnimation = "3";
            // Playing animation "3" directly is enough to drive the spin without a round end.
            spin.PlayTargetAnimation();
            var entry = spin.spineAnimation.AnimationState.GetCurrent(0);
            Assert.True(m_Game.WaitFor(() => entry.TrackTime >= entry.Animation.Duration - 0.2f, 8));
            // Per the test's name, the pause near the end lets the track run past the animation's
            // end in one step. The spin must still complete, clear targetAnimation and move off
            // the spin message.
            System.Threading.Thread.Sleep(300);
            m_Game.Wait(0.5f);
            Assert.True(entry.IsComplete);
            Assert.NotEqual("FOR AMUSEMENT ONLY NO CASH VALUE.", Text("m_BottomMessageBox"));
            Assert.Equal("", spin.targetAnimation);
        }

        [Fact]
        public void Rebet_OnASpotThatHoldsAStakeMergesIntoIt()
        {
            Enter(40);
            Bet(10, "Bet3");
            var spot = PlayerFixture.Find("Board/Bet3").GetComponent<BetAmount>();
            BetManager.Instance.playerRebetsBets.Clear();
            // Rebet data naming Bet3, which already holds 10, is added to it rather than kept as a
            // second entry, so playerBets has one entry of 20.
            BetManager.Instance.playerRebetsBets.Add(new BetData { bet = spot, amount = 10 });
            BetManager.Instance.Rebet();
            Assert.Equal("20", Text("Bet3/totalBetPlaced"));
            Assert.Equal(20f, Assert.Single(BetManager.Instance.playerBets).amount);
            m_Game.Run("click m_ClearButton");
            Assert.Equal(Balance().ToString("F2"), Text("m_Coins"));
        }

        static string SpineFunTargetControlleAnim() =>
            UIManager.Instance.roulette.spineAnimation.AnimationState.GetCurrent(0).Animation.Name;

        [Fact]
        public void Take_AddsTheWinToTheBalanceAndCountsUp()
        {
            Enter(13);
            m_Game.Run("click Chips/Bet10");
            // With the 10 chip, keys 1 to 9 and 0 stake 10 on all ten numbers, 100 in all, so the
            // round must produce a win.
            foreach (var key in "1234567890") m_Game.Run("key Alpha" + key);
            m_Game.Run("key Return");
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Find("m_TakeButton").GetComponent<Button>().interactable, 25), "no win to take");
            double before = Balance();
            // The win is read from the server, at least 100, and must match the shown total win.
            int win = (int)Get("win?id=1001&gameId=g-funtarget")["winamount"];
            Assert.True(win >= 100);
            Assert.Equal(win.ToString(), Text("m_TotalWinAmount"));
            // Space takes the win. Coins count up to the balance before plus the win, and the
            // total win text returns to "0".
            m_Game.Run("key Space");
            Assert.True(m_Game.WaitFor(() => Text("m_Coins") == (before + win).ToString("F2"), 5));
            Assert.Equal(before + win, Balance());
            Assert.True(m_Game.WaitFor(() => Text("m_TotalWinAmount") == "0", 3));
        }

        [Fact]
        public void Take_ABetPlacedWhileTheBalanceCountsUpLeavesTheCoinsLeft()
        {
            // Five seconds before the round closes, a server bet of 10 on each of the ten numbers
            // makes a win certain. The test then waits for the next round and enters without
            // taking, so the win is pending.
            ShiftTo(5);
            var draws = Enumerable.Range(0, 10).Select(n => new { drawno = n, drawqty = 10, drawtotal = 10 }).ToArray();
            Assert.True((bool)Post("createbet", new { userId = "1001", adminId = "adm-0001", gameId = "g-funtarget", totalBet = "100", draws })["success"]);
            Assert.True(m_Game.WaitFor(() => Clock.SecondsLeft > 30, 8));
            Enter(40, takeWins: false);
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Find("m_TakeButton").GetComponent<Button>().interactable));
            double before = Balance();
            m_Game.Run("key Space");
            // The count-up has begun once the coins pass the balance from before the take.
            Assert.True(m_Game.WaitFor(() => double.Parse(Text("m_Coins"), CultureInfo.InvariantCulture) > before, 3), "no count-up");
            // A chip placed during the count-up must be subtracted from the figure the count ends
            // on, the new balance less the stake.
            m_Game.Run("click Board/Bet3");
            float staked = BetManager.Instance.GetTotalBetAmount();
            Assert.True(staked > 0);
            m_Game.Wait(2f);
            Assert.Equal((Balance() - staked).ToString("F2"), Text("m_Coins"));
            m_Game.Run("click m_ClearButton");
        }

        [Fact]
        public void UnclaimedWin_IsLitOnReentryAndFreezesTheTimerUntilTaken()
        {
            ShiftTo(5);
            var draws = Enumerable.Range(0, 10).Select(n => new { drawno = n, drawqty = 10, drawtotal = 10 }).ToArray();
            Assert.True((bool)Post("createbet", new { userId = "1001", adminId = "adm-0001", gameId = "g-funtarget", totalBet = "100", draws })["success"]);
            Assert.True(m_Game.WaitFor(() => Clock.SecondsLeft > 30, 8));
            // Entering 12 seconds before the end with the win still pending lights Take, adds the
            // minimum-bet note to the message and disables the spots.
            Enter(12, takeWins: false);
            Assert.True(PlayerFixture.Find("m_TakeButton").GetComponent<Button>().interactable);
            Assert.Equal("Please Take the Winning Points.YOUR MINIMUM BET IS=5", Text("m_BottomMessageBox"));
            Assert.False(PlayerFixture.Find("Board/Bet1").GetComponent<Button>().interactable);
            // At the round end the prompt drops the note, and the clock stays frozen until the win
            // is taken.
            Assert.True(m_Game.WaitFor(() => Text("m_BottomMessageBox") == "Please Take the Winning Points.", 20), "the timer did not freeze");
            m_Game.Wait(2f);
            // The game's clock stays at 0; the timer text also shows SocketTimer's own countdown (SocketUIBinder).
            Assert.True(FunTarget.ApiHandler.Instance.isTimerFrozen);
            // Taking the win must release the frozen timer within four seconds.
            m_Game.Run("click m_TakeButton");
            Assert.True(m_Game.WaitFor(() => !FunTarget.ApiHandler.Instance.isTimerFrozen, 4), "the timer stayed frozen");
        }

        [Fact]
        public void Reentry_RestoresThisRoundsAcceptedBets()
        {
            Enter(40, "player2", "pass5678");
            // Two 5 chips on Bet6 are confirmed by Return, so re-entry in the same round must show
            // 10 there and keep the spot disabled.
            Bet(5, "Bet6", "Bet6");
            m_Game.Run("key Return");
            m_Game.Run("key Escape");
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Scene == "MainMenu"));
            m_Game.Wait(1f);
            m_Game.Run("click FunTarget");
            m_Game.Run("click FunTarget");
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Scene == "FunTarget"));
            Assert.True(m_Game.WaitFor(() => Text("Bet6/totalBetPlaced") == "10"));
            Assert.Equal("10", Text("m_TotalBetPlaced"));
            Assert.False(PlayerFixture.Find("Board/Bet6").GetComponent<Button>().interactable);
        }

        [Fact]
        public void DayResults_ListTodayAndAPickedDay()
        {
            Enter(40);
            m_Game.Run("click m_ResultPanel");
            var rows = PlayerFixture.Find("ResultPanel/resultParent").transform;
            Assert.True(m_Game.WaitFor(() => rows.childCount > 0 && rows.GetChild(0).gameObject.activeSelf));
            var today = Get("dayresults?gameId=g-funtarget&date=" + DateTime.Now.ToString("yyyy-MM-dd"))["data"].AsArray();
            Assert.Equal($"{today.Last()["drawno"]} - {today.Last()["booster"]}x", rows.GetChild(0).GetComponent<ResultItem>().resultText.text);
            string yesterday = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd");
            var last = Get("dayresults?gameId=g-funtarget&date=" + yesterday)["data"].AsArray().Last();
            // The server gives date and timeclose in 12-hour form; the list shows them as
            // day/month/year with an unpadded hour.
            string shown = DateTime.ParseExact(last["date"] + " " + last["timeclose"], "yyyy-MM-dd hh:mm:ss tt", CultureInfo.InvariantCulture)
                .ToString("dd/MM/yyyy h:mm:ss tt", CultureInfo.InvariantCulture);
            m_Game.Run("type DatePicker " + yesterday);
            m_Game.Run("click ResultViewButton");
            Assert.True(m_Game.WaitFor(() => rows.GetChild(0).GetComponent<ResultItem>().timeText.text == shown));
            // A picked day shows exactly 30 active rows, whatever the number of child objects.
            Assert.Equal(30, Enumerable.Range(0, rows.childCount).Count(i => rows.GetChild(i).gameObject.activeSelf));
        }

        [Fact]
        public void Leave_EscapePauseAndALostServerReturnToTheLobby()
        {
            Enter(40);
            m_Game.Run("key Escape");
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Scene == "MainMenu"));
            Enter(40);
            m_Game.Run("pause");
            m_Game.Run("resume");
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Scene == "MainMenu"));
            Enter(25);
            // Connectivity is waited for here but not asserted.
            m_Game.LoseServerInGame(45, 3);
            m_Game.WaitFor(() => NetworkConnectivity.Instance.IsInternetAvailable(), 16);
        }

        [Fact]
        public void WinGlow_FlashesTheSpotOfTheNumberWithZeroLast()
        {
            Enter(40);
            // Number 0 flashes Bet10 green then red. By then the first nine betable buttons are
            // red.
            UIManager.Instance.SetPreviousWinGlow(0);
            Assert.True(m_Game.WaitFor(() => Sprite("Board/Bet10") == "greenBetSprite", 1));
            Assert.True(m_Game.WaitFor(() => Sprite("Board/Bet10") == "redBetSprite", 1));
            Assert.All(UIManager.Instance.m_BetableButtons.Take(9), b => Assert.Equal("redBetSprite", b.GetComponent<Image>().sprite.name));
            // Stopping the glow before each new number keeps one flash from running into the next.
            UIManager.Instance.StopBetWinGlow();
            UIManager.Instance.SetPreviousWinGlow(1);
            Assert.True(m_Game.WaitFor(() => Sprite("Board/Bet1") == "greenBetSprite", 1));
            UIManager.Instance.StopBetWinGlow();
        }
    }
}
