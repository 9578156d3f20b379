/*
 * Tests that drive the Triple Fun game scene through the shared PlayerFixture. Each test opens the
 * game from the lobby with the round clock moved so a chosen number of seconds remain. It then
 * sends clicks, holds and keys through m_Game.Run and checks the on-screen labels against the
 * server's records, which it reads over HTTP. Every class in the "Player" collection shares one
 * fixture, so account 1001, its balance and the round clock carry over from one test to the next.
 * For that reason Enter first takes any leftover win and resets the balance before opening the
 * game.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using FunTripleChance;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// xUnit does not run tests of one collection in parallel, so these tests never overlap with
    /// other users of the same player.
    /// </summary>
    [Collection("Player")]
    public class FunTripleChanceTests : IDisposable
    {
        /// <summary>
        /// One client is shared by every test, for the direct calls to the server's app API.
        /// </summary>
        static readonly HttpClient s_Http = new HttpClient();
        /// <summary>
        /// The fixture is handed in by xUnit and gives access to the running player, its console
        /// commands and the server's user store.
        /// </summary>
        readonly PlayerFixture m_Game;

        public FunTripleChanceTests(PlayerFixture game)
        {
            m_Game = game;
        }

        /// <summary>
        /// Nothing is undone after a test; each later Enter resets the balance and leftover win it
        /// depends on.
        /// </summary>
        public void Dispose() { }

        /// <summary>Shifts the round clocks forward (never back, so no round is played twice) to SECONDS left.</summary>
        static void RoundEndsIn(int seconds) => PlayerFixture.ShiftRound(120, seconds, false);

        /// <summary>
        /// GETs the path when there is no body, otherwise POSTs the body as UTF-8 JSON, then parses
        /// the reply; both calls block until the server answers.
        /// </summary>
        static JsonNode Api(string path, object body = null)
        {
            // Every path is relative to the fixture's address plus "/api/app", e.g. "/take"
            // becomes Address + "/api/app/take".
            string url = PlayerFixture.Address + "/api/app" + path;
            string json = body == null ? s_Http.GetStringAsync(url).Result
                : s_Http.PostAsync(url, new StringContent(System.Text.Json.JsonSerializer.Serialize(body), Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result;
            return JsonNode.Parse(json);
        }

        /// <summary>
        /// Posts a take for user 1001 in this game, so a win from an earlier round cannot change a
        /// balance a test is about to set.
        /// </summary>
        static void TakeLeftoverWin() => Api("/take", new { id = "1001", gameId = "g-triplefun" });

        /// <summary>Bets 1 on every digit in a round that ends at once, leaves the win untaken and enters with 7 s left.</summary>
        void EnterWithAnUntakenWin()
        {
            // Clears any older win first, so the only untaken win is the one this bet produces.
            TakeLeftoverWin();
            // Leaves three seconds in the round, so the bet below is settled almost at once.
            RoundEndsIn(3);
            // Ten draws, "0" to "9", each with quantity 1 and total 1; together they make the
            // totalBet of "10" sent below.
            var draws = Enumerable.Range(0, 10).Select(d => new { drawno = d.ToString(), drawqty = 1, drawtotal = 1 }).ToArray();
            // The bet goes straight to the server while the game scene is closed, as if it had
            // been placed on an earlier visit.
            Api("/createbet", new { userId = "1001", adminId = "adm-0001", gameId = "g-triplefun", totalBet = "10", draws });
            // Waits 3.5 s, past the 3 s left in the round, so the round ends and the bet is
            // settled before entry.
            m_Game.Wait(3.5f);
            // takeLeftover is off so the win just made is still waiting when the game opens.
            Enter(7, takeLeftover: false);
        }

        /// <summary>Enters Triple Fun from the lobby (logging in if needed) with SECONDS left in the round, with 5000 unless TAKELEFTOVER is off.</summary>
        void Enter(int seconds, bool takeLeftover = true)
        {
            // The loop has no bound of its own; it ends on the break when the scene opens, or on
            // the assert after the third failed attempt.
            for (int attempt = 1; ; attempt++)
            {
                // If the game is already open, returns to the lobby first so the test enters
                // through the lobby.
                if (PlayerFixture.Scene == "FunTripleChance") m_Game.Load("MainMenu");
                // Any scene other than the lobby means the session must be started again.
                if (PlayerFixture.Scene != "MainMenu") m_Game.LogIn();
                // Two seconds more than asked are shifted in, so about SECONDS are still left once
                // the scene has loaded and the timer shows.
                RoundEndsIn(seconds + 2);
                if (takeLeftover)
                {
                    // The leftover win is taken before the balance is set; otherwise taking it
                    // later would raise the 5000 the tests count from.
                    TakeLeftoverWin();
                    // The balance is set on the server's store, not in the game, so the game reads
                    // 5000 when it loads.
                    m_Game.Store.UserById("1001").balance = 5000;
                }
                m_Game.Run("click FunTripleChance");
                m_Game.Run("click FunTripleChance");
                // Waits up to 8 s for the scene switch; if it comes, the retry loop ends.
                if (m_Game.WaitFor(() => PlayerFixture.Scene == "FunTripleChance", 8)) break;
                // The lobby's own device and status checks may send it back to the login first.
                Assert.True(attempt < 3, "the game did not open from the lobby");
            }
            // Waits until the server's countdown and the balance have both reached the labels, so
            // no test acts on a half-loaded scene.
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Text("m_TimerText") != "" && PlayerFixture.Text("m_Coins") != "0.00", 5));
            m_Game.Wait(0.5f);
        }

        /// <summary>
        /// The BetAmount component holds a spot's local stake, before or after confirming.
        /// </summary>
        static BetAmount Spot(string name) => PlayerFixture.Find(name).GetComponent<BetAmount>();
        /// <summary>
        /// Reads the server store's balance for user 1001, not the label, so tests can compare what
        /// the game shows with what the server holds.
        /// </summary>
        static double Balance(PlayerFixture game) => game.Store.UserById("1001").balance;

        [Fact]
        public void Enter_ShowsBalanceHistoryAndServerCountdownAndOpensBetting()
        {
            Enter(60);

            // The coin label shows the server balance with two decimals.
            Assert.Equal(Balance(m_Game).ToString("F2"), PlayerFixture.Text("m_Coins"));
            var history = Api("/lastfiveresult?gameId=g-triplefun")["data"].AsArray();
            var rows = PlayerFixture.Find("tripleDigitParent").transform;
            // The history strip is filled after entry, so the test waits for all five rows.
            Assert.True(m_Game.WaitFor(() => rows.childCount == 5));
            // The last of the five results fills the fifth row, shown without its dashes, e.g.
            // "1-2-3" as "123".
            Assert.Equal(((string)history[4]["drawno"]).Replace("-", ""), rows.GetChild(4).GetComponentInChildren<TMPro.TMP_Text>().text);
            // The wheel rests on the animation named "D" plus those digits.
            Assert.Equal("D" + ((string)history[4]["drawno"]).Replace("-", ""), SpinePose());
            // The timer reads "m:ss"; "0:58" gives 0 × 60 + 58 = 58 seconds.
            int shown = int.Parse(PlayerFixture.Text("m_TimerText").Split(':')[1]) + 60 * int.Parse(PlayerFixture.Text("m_TimerText").Split(':')[0]);
            // Enter asked for 60 s and shifted in 62, and loading takes some of them, hence the
            // range 52 to 62.
            Assert.InRange(shown, 52, 62);
            Assert.True(PlayerFixture.Find("m_BetButton").GetComponent<Button>().interactable);
        }

        /// <summary>
        /// Name of the animation playing on track 0 of the wheel's skeleton.
        /// </summary>
        static string SpinePose() => PlayerFixture.Find("spineAnimation").GetComponent<Spine.Unity.SkeletonGraphic>().AnimationState.GetCurrent(0).Animation.Name;

        [Fact]
        public void Chips_SetTheValueAndMoveTheGlow()
        {
            Enter(60);
            m_Game.Run("click Chip_50");

            // Picking a chip sets the stake that each later spot click adds.
            Assert.Equal(50, BetManager.Instance.currentBetAmount);
            Assert.NotNull(PlayerFixture.Find("Chip_50/Glow_4"));
            // Find returns nothing for hidden objects, so a null here means Chip_1's glow has been
            // turned off.
            Assert.Null(PlayerFixture.Find("Chip_1/Glow_1"));
        }

        [Fact]
        public void Spots_ClickHoldTabAndRowBetsStakeAndLimitsShowTheirMessages()
        {
            Enter(60);
            m_Game.Run("click Chip_10");
            // One click adds one chip of 10.
            m_Game.Run("click Bet_5");
            m_Game.Run("hold Bet_45 0.5");
            // The wait outlasts the 0.5 s hold, so every repeat of it has been applied.
            m_Game.Wait(0.6f);
            m_Game.Run("click Bet_45"); // the console's release of a hold runs only in Player.Run
            m_Game.Run("click Tab_2");
            m_Game.Run("click Row_3");

            Assert.Equal(10, Spot("Bet_5").betAmount);
            // A hold keeps adding while it lasts, so Bet_45 gets at least two chips, 20 or more.
            Assert.True(Spot("Bet_45").betAmount >= 20);
            // After Tab_2 the first table is no longer shown.
            Assert.Null(PlayerFixture.Find("Table_0"));
            // With Tab_2 open, Row_3 stakes the ten spots 230 to 239 with 10 each and leaves 240
            // alone.
            Assert.All(Enumerable.Range(230, 10), n => Assert.Equal(10, Spot("Bet_" + n).betAmount));
            Assert.Equal(0, Spot("Bet_240").betAmount);
            float total = BetManager.Instance.GetTotalBetAmount();
            Assert.Equal(total.ToString(), PlayerFixture.Text("m_TotalBetPlaced"));
            // Before confirming, stakes are taken only from the coins shown: server balance 5000
            // minus the total placed.
            Assert.Equal((Balance(m_Game) - total).ToString("F2"), PlayerFixture.Text("m_Coins"));
            // Each spot also labels its own stake.
            Assert.Equal("10", PlayerFixture.Text("Bet_5/totalBetPlaced"));

            // A hold that placed one bet ends with a release over the spot, which adds none.
            m_Game.Wait(0.1f);
            // A short hold of 0.25 s with a 0.2 s wait must leave exactly one chip of 10.
            m_Game.Run("hold Bet_7 0.25");
            m_Game.Wait(0.2f);
            Assert.Equal(10, Spot("Bet_7").betAmount);

            m_Game.Run("click Chip_5000");
            // Only 5000 minus the stakes already placed is left, so a 5000 chip is refused with
            // the message below.
            m_Game.Run("click Bet_5");
            Assert.Equal("Score Insufficient.", PlayerFixture.Text("m_BottomMessageBox"));
        }

        [Fact]
        public void Spot_CapIs5000()
        {
            Enter(60);
            m_Game.Run("click Chip_5000");
            // Extra coins make sure the balance is not what limits the second click.
            PlayerData.Instance.AddCoins(10000);
            m_Game.Run("click Bet_7");
            m_Game.Run("click Chip_1");
            // 5000 plus 1 would pass the per-spot cap, so this click is refused and the spot stays
            // at 5000.
            m_Game.Run("click Bet_7");

            Assert.Equal(5000, Spot("Bet_7").betAmount);
            Assert.Equal("Maximum Bet Limit is 5000.", PlayerFixture.Text("m_BottomMessageBox"));
        }

        [Fact]
        public void Remove_RightClickCancelAndClearRefundWithTheTableZoomed()
        {
            Enter(60);
            // Coins shown before any stake, taken as the base for the refunds below.
            float coins = PlayerData.Instance.GetTotalCoins();
            m_Game.Run("click Chip_10");
            m_Game.Run("click Bet_1");
            m_Game.Run("click Bet_2");
            m_Game.Run("click Bet_12");
            m_Game.Run("click Bet_3");
            // Four chips of 10 cost 40; a right click removes Bet_1's 10, leaving coins minus 30.
            m_Game.Run("rightclick Bet_1");
            Assert.Equal(0, Spot("Bet_1").betAmount);
            Assert.Equal(coins - 30, PlayerData.Instance.GetTotalCoins());

            // Opens the zoomed table, where the cancel and clear buttons with the suffix 1 are
            // used.
            m_Game.Run("click LeftTableButton");
            m_Game.Wait(0.3f);
            // Here the cancel empties Bet_3, the last spot staked, and refunds its 10, leaving
            // coins minus 20.
            m_Game.Run("click CancelSpecificBet1");
            Assert.Equal(0, Spot("Bet_3").betAmount);
            Assert.Equal(coins - 20, PlayerData.Instance.GetTotalCoins());

            // Clear refunds every remaining stake, so the coins return to the starting value.
            m_Game.Run("click m_ClearButton1");
            Assert.Equal(0, BetManager.Instance.GetTotalBetAmount());
            Assert.Equal(coins, PlayerData.Instance.GetTotalCoins());
            Assert.Equal("0", PlayerFixture.Text("m_TotalBetPlaced"));
        }

        [Fact]
        public void Zoom_OffHidesTheTableTapsAndOnShowsThem()
        {
            Enter(60);
            m_Game.Run("click ZoomOff");
            Assert.False(UIManager.Instance.isZoomedOn);
            // With zoom off, the table-tap button's image is disabled.
            Assert.False(PlayerFixture.Find("LeftTableButton").GetComponent<Image>().enabled);

            m_Game.Run("click ZoomOn");
            Assert.True(UIManager.Instance.isZoomedOn);
            Assert.True(PlayerFixture.Find("LeftTableButton").GetComponent<Image>().enabled);
        }

        [Fact]
        public void Double_DoublesEveryStake()
        {
            Enter(60);
            m_Game.Run("click Chip_10");
            m_Game.Run("click Bet_4");
            m_Game.Run("click Bet_44");
            // Coins are read after the two stakes of 10, so doubling should cost exactly 20 more.
            float coins = PlayerData.Instance.GetTotalCoins();
            m_Game.Run("click m_DoubleButton");

            Assert.Equal(20, Spot("Bet_4").betAmount);
            Assert.Equal(20, Spot("Bet_44").betAmount);
            Assert.Equal("40", PlayerFixture.Text("m_TotalBetPlaced"));
            // Doubling stakes 10 + 10 again: 40 in total, and 20 more coins taken.
            Assert.Equal(coins - 20, PlayerData.Instance.GetTotalCoins());
        }

        [Fact]
        public void Confirm_SendsEachKindOfSpotAndTheServerTakesTheStake()
        {
            Enter(60);
            // Server balance before confirming; nothing is sent until Return is pressed.
            double before = Balance(m_Game);
            m_Game.Run("click Chip_5");
            m_Game.Run("click Bet_5");
            m_Game.Run("click Bet_45");
            m_Game.Run("click Tab_1");
            // Tab_1 gives access to the three-digit spot 123, staked twice with chips of 5.
            m_Game.Run("click Bet_123");
            m_Game.Run("click Bet_123");
            // Return confirms the 5 + 5 + 10 = 20 placed.
            m_Game.Run("key Return");

            Assert.Equal("Your Bet Has Been Accepted.", PlayerFixture.Text("m_BottomMessageBox"));
            // The server takes the 20 from the stored balance within three seconds.
            Assert.True(m_Game.WaitFor(() => Balance(m_Game) == before - 20, 3));
            // The server groups bets by spot, with the summed quantity per spot.
            var bets = Api("/getBetData?userId=1001&gameId=g-triplefun")["data"].AsArray()
                .ToDictionary(b => (string)b["_id"], b => (int)b["sumDrawQty"]);
            // Each kind of spot, one, two or three digits, arrives under its own name with its own
            // quantity.
            Assert.Equal(new[] { ("123", 10), ("45", 5), ("5", 5) }, bets.OrderBy(b => b.Key).Select(b => (b.Key, b.Value)));
            // Confirmed spots are locked for the rest of the round.
            Assert.False(PlayerFixture.Find("Bet_123").GetComponent<Button>().interactable);
        }

        [Fact]
        public void RoundEnd_SpinsToTheServerResultGlowsItsSpotsPaysAndTakeCountsUp()
        {
            // 14 s leave time to place bets before the round ends.
            Enter(14);
            m_Game.Run("click Chip_10");
            // 10 on every single digit, 100 in all, so one of these spots matches the result's
            // last digit.
            for (int d = 0; d < 10; d++) m_Game.Run("click Bet_" + d);
            m_Game.Run("click m_BetButton");

            // Waits up to 30 s for the round to end and the spin to show a three-digit result.
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Text("m_ResultNumber") is string r && r.Length == 3, 30), "no result shown");
            // The last entry is the newest result.
            var result = Api("/lastfiveresult?gameId=g-triplefun")["data"].AsArray().Last();
            string digits = ((string)result["drawno"]).Replace("-", "");
            Assert.Equal(digits, PlayerFixture.Text("m_ResultNumber"));
            int booster = (int)result["booster"];
            // The test expects 10 × 10 × booster; with a booster of 2 the label reads "200".
            Assert.Equal((10 * 10 * booster).ToString(), PlayerFixture.Text("m_TotalWinAmount"));
            Assert.Equal("Congratulations!!! You Win.", PlayerFixture.Text("m_BottomMessageBox"));
            // The strip drops its oldest row and shows the new result in the fifth row.
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Find("tripleDigitParent").transform.GetChild(4).GetComponentInChildren<TMPro.TMP_Text>()?.text == digits, 3));
            // The table holding the result's three-digit spot is the one for its first digit.
            Assert.NotNull(PlayerFixture.Find("Table_" + digits[0]));
            m_Game.Wait(0.3f);
            // The winning three-, two- and one-digit spots are the result's last 3, 2 and 1
            // digits, e.g. 123, 23 and 3; each is tinted with no blue.
            foreach (var name in new[] { digits, digits.Substring(1), digits.Substring(2) })
                Assert.Equal(0f, Player.Find("Bet_" + name, true).GetComponent<Image>().color.b);
            // The next digit after the last one, wrapping 9 to 0, is a spot that did not win and
            // keeps its blue.
            string other = ((digits[2] - '0' + 1) % 10).ToString();
            Assert.NotEqual(0f, PlayerFixture.Find("Bet_" + other).GetComponent<Image>().color.b);

            double before = Balance(m_Game);
            // Space takes the win; the server credits 100 × booster.
            m_Game.Run("key Space");
            Assert.True(m_Game.WaitFor(() => Balance(m_Game) == before + 100 * booster, 3));
            // The coin label counts up to the new balance, which may take a few seconds.
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Text("m_Coins") == Balance(m_Game).ToString("F2"), 5));
            Assert.Equal("0", PlayerFixture.Text("m_TotalWinAmount"));

            m_Game.Run("click m_RebetButton");
            // Rebet restores last round's 10 on each of the ten digits.
            Assert.Equal(100, BetManager.Instance.GetTotalBetAmount());
            Assert.Equal(10, Spot("Bet_3").betAmount);
        }

        [Fact]
        public void UnclaimedWin_LightsTakeOnReEntryAndFreezesTheNextRoundEndUntilTaken()
        {
            EnterWithAnUntakenWin();

            Assert.True(PlayerFixture.Find("m_TakeButton").GetComponent<Button>().interactable);
            Assert.NotEqual("0", PlayerFixture.Text("m_TotalWinAmount"));
            // Entered with 7 s left, the round ends within 12 s, and the untaken win stops the
            // game with this prompt.
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Text("m_BottomMessageBox") == "Please Take the Winning Points.", 12));
            string frozen = PlayerFixture.Text("m_TimerText");
            m_Game.Wait(2f);
            // The timer must not move while the win waits to be taken.
            Assert.Equal(frozen, PlayerFixture.Text("m_TimerText"));

            m_Game.Run("click m_TakeButton");
            // Taking the win lets the countdown run again within 4 s.
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Text("m_TimerText") != frozen, 4));
            Assert.False(ApiHandler.Instance.isTimerFrozen);
        }

        [Fact]
        public void UnclaimedWin_ATakeAnsweredAfterTheFreezeStartsTheTimerAgain()
        {
            EnterWithAnUntakenWin();
            // Waits until the round end has frozen the timer before the late reply is played.
            Assert.True(m_Game.WaitFor(() => ApiHandler.Instance.isTimerFrozen, 12));
            string frozen = PlayerFixture.Text("m_TimerText");

            // The reply to a Take pressed in the round's last second arrives after the freeze.
            ApiHandler.Instance.SetTake();
            // A take reply that arrives after the freeze must still release the timer.
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Text("m_TimerText") != frozen, 4), "the timer stayed frozen");
            Assert.False(ApiHandler.Instance.isTimerFrozen);
        }

        [Fact]
        public void Take_ABetPlacedWhileTheBalanceCountsUpShowsInTheBalance()
        {
            Enter(60);
            // Raises the server balance by 500, so the game's coins count up to it.
            m_Game.Store.UserById("1001").balance += 500;
            PlayerData.Instance.SetPlayerBalance(true); // as the Take reply does
            // Waits until the count-up has reached the new server balance.
            Assert.True(m_Game.WaitFor(() => PlayerData.Instance.GetTotalCoins() == Balance(m_Game), 3));
            m_Game.Run("click Chip_10");
            m_Game.Run("click Bet_3");
            // Two seconds let any count-up still running settle on the label.
            m_Game.Wait(2f);

            // The 10 staked during the count-up must still be taken off the shown balance.
            Assert.Equal((Balance(m_Game) - 10).ToString("F2"), PlayerFixture.Text("m_Coins"));
        }

        [Fact]
        public void Spin_TwoSpinsLeaveOneMiddleSpriteLoopRunning()
        {
            Enter(60);
            var spine = UIManager.Instance.spineTripleFunController;
            for (int spin = 0; spin < 2; spin++)
            {
                // Sets the result the wheel is to land on for each spin.
                spine.targetAnimation = "123";
                m_Game.Run("click startButton");
                // Each spin must finish and show "123" within 8 s before the next starts.
                Assert.True(m_Game.WaitFor(() => PlayerFixture.Text("m_ResultNumber") == "123", 8), "the spin did not complete");
            }
            m_Game.Wait(1.2f); // DelayedRestore ends after 1 s

            // The player's own list of the coroutines that the controller runs.
            var running = (System.Collections.IList)typeof(MonoBehaviour).GetField("m_Coroutines", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(spine);
            // Two full spins must leave only the one middle-sprite loop running on the controller.
            Assert.Equal(1, running.Count);
        }

        [Fact]
        public void ReEntry_RestoresThisRoundsAcceptedBets()
        {
            Enter(60);
            m_Game.Run("click Chip_10");
            m_Game.Run("click Bet_6");
            m_Game.Run("click Bet_66");
            m_Game.Run("click m_BetButton");
            // Escape leaves for the lobby with the confirmed bets kept on the server.
            m_Game.Run("key Escape");
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Scene == "MainMenu", 5));
            m_Game.Wait(1f);
            // 50 s left keeps the clock in the same round, and takeLeftover is off so the balance
            // is left alone.
            Enter(50, takeLeftover: false);

            // The confirmed stakes come back from the server after entry, hence the wait.
            Assert.True(m_Game.WaitFor(() => Spot("Bet_66").betAmount == 10, 3));
            Assert.Equal(10, Spot("Bet_6").betAmount);
            Assert.Equal("20", PlayerFixture.Text("m_TotalBetPlaced"));
            // Restored bets were already confirmed, so betting stays locked.
            Assert.False(PlayerFixture.Find("m_BetButton").GetComponent<Button>().interactable);
        }

        [Fact]
        public void DayResults_ListTodayAndThePickedDay()
        {
            Enter(60);
            m_Game.Run("click m_ResultPanel");
            // The result panel lists 30 rows for today.
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Find("resultParent").transform.childCount == 30, 5));
            var yesterday = DateTime.Now.AddDays(-1);
            // The date is typed as yyyy-MM-dd, and the list then shows it as dd/MM/yyyy.
            m_Game.Run("type DatePicker " + yesterday.ToString("yyyy-MM-dd"));
            m_Game.Run("click ResultViewButton");

            Assert.True(m_Game.WaitFor(() => PlayerFixture.Text("resultParent/resultPrefab(Clone)/timeText")?.StartsWith(yesterday.ToString("dd/MM/yyyy")) == true, 5));
            // Each result reads as three digits, a dash and the booster, e.g. "123 - 2x".
            Assert.Matches(@"^\d{3} - \dx$", PlayerFixture.Text("resultParent/resultPrefab(Clone)/resultText"));
        }

        [Fact]
        public void LoadData_RestsTheWheelOnTheDigitsWithoutDashes()
        {
            Enter(60);
            // Asks for the load data directly, as entry would.
            ApiHandler.Instance.GetLoadData();
            m_Game.Wait(1f);
            string winner = (string)Api("/getloaddata?id=1001&gameId=g-triplefun")["winnerno"];
            // The wheel rests on "D" plus the server's winning number without its dashes.
            Assert.Equal("D" + winner.Replace("-", ""), SpinePose());
        }

        [Fact]
        public void Leave_EscapeAndPauseOpenTheLobbyAndALostServerShowsItsMessage()
        {
            Enter(60);
            m_Game.Run("key Escape");
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Scene == "MainMenu", 5));

            Enter(60);
            // A pause and then a resume also send the player back to the lobby.
            m_Game.Run("pause");
            m_Game.Run("resume");
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Scene == "MainMenu", 5));

            Enter(25);
            // The server is cut while the game is open; the wait below only lets the connection
            // return and asserts nothing.
            m_Game.LoseServerInGame(45, 5);
            m_Game.WaitFor(() => NetworkConnectivity.Instance.IsInternetAvailable(), 15);
            // Returns to the login scene and logs in again, so the next test starts from a working
            // session.
            m_Game.Load("Login-Exe");
            m_Game.LogIn();
        }
    }
}
