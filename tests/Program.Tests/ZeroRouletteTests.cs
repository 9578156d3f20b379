/*
 * Plays the ZeroRoulette scene against the server. Enter moves the round clock, logs in, collects
 * any pending win through /take, sets the server balance, and opens the game from the lobby. Tests
 * then place chips by clicking named spots. They check chip labels, Coins (the game's own count),
 * m_TotalBetPlaced and the server balance. Dispose leaves the game and logs out so the next test
 * starts fresh.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZeroRoulette;

namespace Program.Tests
{
    [Collection("Player")]
    public class ZeroRouletteTests : IDisposable
    {
        readonly PlayerFixture m_Game;

        public ZeroRouletteTests(PlayerFixture game)
        {
            m_Game = game;
        }

        /// <summary>Restores the clocks' phase and logs out, so that no other test starts in a session.</summary>
        public void Dispose()
        {
            if (PlayerFixture.Scene == "ZeroRoulette") m_Game.Load("MainMenu");
            m_Game.ToLogin();
        }

        static string Text(string path) => PlayerFixture.Text(path);
        /// <summary>
        /// Coins is the game's local total and can differ from Balance, which is the server's value
        /// for user 1001.
        /// </summary>
        static float Coins => ZeroRoulette.PlayerData.Instance.GetTotalCoins();
        /// <summary>
        /// The value label of the chip on a spot, or null when the spot has no chip.
        /// </summary>
        static string Chip(string spot) => Text(spot + "/Chips/chipsPrefab(Clone)/chipsValueText");
        static bool Interactable(string path) => PlayerFixture.Find(path).GetComponent<Button>().interactable;
        double Balance => m_Game.Store.UserById("1001").balance;

        /// <summary>
        /// Logs in and enters the game from the lobby with SECONDSLEFT left in a round of its own: the
        /// clock's phase moves 10 rounds on each time, and a win left by an earlier test is taken.
        /// </summary>
        void Enter(int secondsLeft = 50, double balance = 5000)
        {
            // Three extra seconds cover login and loading. With now = 1000 and 53 s wanted,
            // ShiftRound adds ((60-53-1000)%60+60)%60 = 27 plus one round, 60. That puts now at
            // 1087, with 60 - 1087%60 = 53 s left.
            PlayerFixture.ShiftRound(60, secondsLeft + 3);
            m_Game.LogIn();
            // Collects any win an earlier test left, before the balance is set, so the payout
            // cannot change the start balance.
            new System.Net.Http.HttpClient().PostAsync(PlayerFixture.Address + "/api/app/take",
                new System.Net.Http.StringContent("{\"id\":\"1001\",\"gameId\":\"g-zeroroulette\"}", System.Text.Encoding.UTF8, "application/json")).Wait();
            m_Game.Store.UserById("1001").balance = balance;
            m_Game.Run("click ZeroRoulette");
            m_Game.Run("click ZeroRoulette");
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Scene == "ZeroRoulette"));
            // Betting is open once a number spot can be clicked, the coins show the set balance
            // and the timer has text.
            Assert.True(m_Game.WaitFor(() => Interactable("MBet_1") && Text("m_Coins") == balance.ToString("F2") && Text("m_TimerText") != ""), "betting did not open");
        }

        [Fact]
        public void Enter_ShowsBalanceHistoryAndCountdown()
        {
            Enter();
            int left = GameServer.Rounds.Clock("g-zeroroulette").SecondsLeft;
            // The shown countdown must be within 2 s below and 1 s above the server clock's
            // seconds left.
            Assert.InRange(int.Parse(Text("m_TimerText")), left - 2, left + 1);
            Assert.True(m_Game.WaitFor(() => GameHistoryHandler.Instance.m_HistoryBaseParent.childCount == 10));
            Assert.True(m_Game.WaitFor(() => ApiHandler.Instance.timerFillImage.fillAmount > 0.1f));
        }

        [Fact]
        public void Chips_PlaceRefundAndShowTheLimits()
        {
            Enter(balance: 20000);
            m_Game.Run("click Chip_10");
            m_Game.Run("click MBet_17");
            // Holding keeps placing 10s, so at least two chips, 20, land on the spot. Coins must
            // always equal 20000 minus the total bet.
            m_Game.Run("hold Bet_AllRed 0.5");
            m_Game.Wait(0.5f);
            Assert.Equal("10", Chip("MBet_17"));
            Assert.True(float.Parse(Chip("Bet_AllRed")) >= 20);
            Assert.Equal(20000 - float.Parse(Text("m_TotalBetPlaced")), Coins);

            // Right-clicking clears that spot and refunds it, leaving only the 10 on 17: 19990.
            m_Game.Run("rightclick Bet_AllRed");
            Assert.Null(PlayerFixture.Find("Bet_AllRed/Chips/chipsPrefab(Clone)"));
            Assert.Equal(19990, Coins);

            m_Game.Run("click Chip_5000");
            m_Game.Run("click MBet_1");
            // A second 5000 on one spot passes the per-spot limit. After 5000 each on 1, 2 and 3,
            // 4990 is left, which cannot cover a fourth 5000.
            m_Game.Run("click MBet_1");
            Assert.Equal("Maximum Bet Limit is 5000.", Text("m_BottomMessageBox"));
            m_Game.Run("click MBet_2");
            m_Game.Run("click MBet_3");
            m_Game.Run("click MBet_4");
            Assert.Equal("Score Insufficient.", Text("m_BottomMessageBox"));

            m_Game.Run("click m_ClearButton");
            Assert.Equal(20000, Coins);
            Assert.Equal("0", Text("m_TotalBetPlaced"));
        }

        [Fact]
        public void NeighbourAndSpecialSpots_SpreadTheirChipsAndRefundOnCancelAndClear()
        {
            Enter();
            m_Game.Run("click Chip_10");
            m_Game.Run("click NeighbourBet");
            m_Game.Run("click Ne_17");                  // 2, 25, 17, 34, 6
            m_Game.Run("click Sp_Tier");                // six splits
            Assert.Equal("10", Chip("MBet_25"));
            Assert.Equal("10", Chip("H2Bet_Row_4"));     // 10-11
            Assert.Null(PlayerFixture.Find("Sp_Tier/Chips/chipsPrefab(Clone)"));
            // Five neighbour numbers at 10 plus six splits at 10 cost 110, so 5000 - 110 = 4890.
            // The special spot itself holds no chip.
            Assert.Equal(4890, Coins);

            // Cancelling here removes the splits and refunds 60, giving 4950. The neighbour chips
            // stay.
            m_Game.Run("click CancelSpecificBet");
            Assert.Null(PlayerFixture.Find("H2Bet_Row_4/Chips/chipsPrefab(Clone)"));
            Assert.Equal("10", Chip("MBet_25"));
            Assert.Equal(4950, Coins);

            m_Game.Run("click Ne_17");
            Assert.Equal("20", Chip("MBet_25"));
            // Coins are 4900 before this cancel and 5000 after, so both neighbour placements are
            // refunded together.
            m_Game.Run("click CancelSpecificBet");
            Assert.Null(PlayerFixture.Find("MBet_25/Chips/chipsPrefab(Clone)"));
            Assert.Equal(5000, Coins);

            m_Game.Run("click Ne_17");
            m_Game.Run("click Sp_Tier");
            m_Game.Run("click m_DoubleButton");
            Assert.Equal("20", Chip("MBet_25"));
            Assert.Equal("20", Chip("H2Bet_Row_4"));
            // 110 placed and then doubled is 220, and every spot's chip doubles to 20.
            Assert.Equal("220", Text("m_TotalBetPlaced"));
            m_Game.Run("click MBet_25");
            m_Game.Run("rightclick MBet_25");           // refunds its own 10, the neighbour's 20 stays
            Assert.Equal("20", Chip("MBet_25"));
            // The extra 10 took coins to 4770. Removing it refunds 10, giving 4780.
            Assert.Equal(4780, Coins);
            m_Game.Run("click m_ClearButton");
            Assert.Null(PlayerFixture.Find("MBet_25/Chips/chipsPrefab(Clone)"));
            Assert.Null(PlayerFixture.Find("H2Bet_Row_4/Chips/chipsPrefab(Clone)"));
            Assert.Null(PlayerFixture.Find("Sp_Tier/Chips/chipsPrefab(Clone)"));
            Assert.Equal(5000, Coins);
        }

        [Fact]
        public void NeighbourAndSpecialSpots_KeepTheLimitOnTheSpotsTheirChipsGoTo()
        {
            Enter(balance: 60000);
            m_Game.Run("click Chip_5000");
            m_Game.Run("click NeighbourBet");
            m_Game.Run("click Ne_17");                  // 2, 25, 17, 34, 6
            m_Game.Run("click Ne_17");
            // The second Ne_17 would put 10000 on each of its five spots, so it is refused whole.
            // The same happens for the six splits.
            Assert.Equal("Maximum Bet Limit is 5000.", Text("m_BottomMessageBox"));
            m_Game.Run("click Sp_Tier");                // six splits
            m_Game.Run("click Sp_Tier");
            Assert.Equal("Maximum Bet Limit is 5000.", Text("m_BottomMessageBox"));
            Assert.Equal(("5000", "5000"), (Chip("MBet_25"), Chip("H2Bet_Row_4")));
            Assert.Equal("55000", Text("m_TotalBetPlaced"));
            // 25000 plus 30000 is placed, leaving 60000 - 55000 = 5000.
            Assert.Equal(5000, Coins);
        }

        [Fact]
        public void BalanceCountUp_EndsOnTheCoinsLeftAfterAChipPlacedMeanwhile()
        {
            Enter();
            m_Game.Store.UserById("1001").balance = 8000;
            ZeroRoulette.PlayerData.Instance.SetPlayerBalance(true);     // as the reply to Take does
            // Raising the server balance starts the count-up. The check waits until a value
            // between the old and the new balance shows.
            Assert.True(m_Game.WaitFor(() => Text("m_Coins") != "5000.00" && Text("m_Coins") != "8000.00", 2), "no count-up");
            m_Game.Run("click Chip_10");
            m_Game.Run("click MBet_1");
            m_Game.Wait(2.5f);
            // A 10 chip placed during the count-up must come off its end value: 8000 - 10 = 7990.
            Assert.Equal("7990.00", Text("m_Coins"));
        }

        [Fact]
        public void Confirm_SendsOneDrawPerNumberWithItsLabelAndReentryRestoresTheBets()
        {
            Enter();
            m_Game.Run("click Chip_10");
            m_Game.Run("click MLBet_Row_4");            // split 9-12
            m_Game.Run("click NeighbourBet");
            m_Game.Run("click Ne_0");                   // 3, 26, 0, 32, 15
            m_Game.Run("click Sp_JeuZero");             // 12-15, 0-3, 26, 32-35
            m_Game.Run("key Return");
            Assert.Equal("Your Bet has been Accepted", Text("m_BottomMessageBox"));
            // The split costs 10, the neighbours 50 and the special's four targets 40, so the
            // server balance is 5000 - 100 = 4900.
            Assert.True(m_Game.WaitFor(() => Balance == 4900));

            var bets = BetData();
            Assert.Equal("9:5 12:5", bets["9-12"]);           // a split: one draw per number, labelled with both
            Assert.Equal("0:10", bets["0"]);                  // a neighbour: straights, each labelled alone
            Assert.Equal("0:5 3:5", bets["0-3"]);             // a special: its targets' labels
            Assert.Equal("26:20", bets["26"]);                // the neighbour's 26 and the special's 26

            m_Game.Run("key Escape");
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Scene == "MainMenu"));
            m_Game.Wait(1);
            m_Game.Run("click ZeroRoulette");
            m_Game.Run("click ZeroRoulette");
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Scene == "ZeroRoulette"));
            // Re-entry restores the confirmed 100, with 26's two chips merged into 20. Betting
            // stays closed, since the round's bets are already sent.
            Assert.True(m_Game.WaitFor(() => Text("m_TotalBetPlaced") == "100"));
            Assert.Equal("10", Chip("MLBet_Row_4"));
            Assert.Equal("20", Chip("MBet_26"));
            Assert.False(Interactable("MBet_1"));
        }

        /// <summary>This round's bets as /getBetData answers them: label -> "drawno:qty ...".</summary>
        static System.Collections.Generic.Dictionary<string, string> BetData()
        {
            // Blocks on the reply and maps each label to its draws joined as "drawno:qty".
            string json = new System.Net.Http.HttpClient().GetStringAsync(PlayerFixture.Address + "/api/app/getBetData?userId=1001&gameId=g-zeroroulette").Result;
            return System.Text.Json.Nodes.JsonNode.Parse(json)["data"].AsObject().ToDictionary(p => p.Key,
                p => string.Join(" ", p.Value.AsArray().Select(d => $"{d["drawno"]}:{d["sumDrawQty"]}")));
        }

        [Fact]
        public void RoundEnd_PaysTheHitNumberGlowsItAndTakeCountsUp()
        {
            Enter(secondsLeft: 16);
            m_Game.Run("click Chip_1");
            // 37 spots at 1 each cover every number, so a win is certain. Player.Execute skips
            // Run's 0.2 s after each click, which would use about 7.4 s of the 16.
            foreach (var spot in new[] { "LBet_0" }.Concat(Enumerable.Range(1, 36).Select(n => "MBet_" + n))) Player.Execute("click " + spot);
            m_Game.Run("click m_BetButton");
            // 5000 - 37 = 4963 once the bets are confirmed.
            Assert.True(m_Game.WaitFor(() => Balance == 4963));

            Assert.True(m_Game.WaitFor(() => Text("m_BottomMessageBox") == "Congratulation!!! you Win.", 30));
            string number = ApiHandler.Instance.GetWinningNumberValue();
            // The stake on the hit number is 1, so the shown win is 35 times the booster.
            int win = 35 * ApiHandler.Instance.GetBoosterValue();
            Assert.Equal(win.ToString(), Text("m_TotalWinAmount"));
            // The new result must show as the last of the 10 history entries, at index 9.
            Assert.True(m_Game.WaitFor(() => GameHistoryHandler.Instance.m_HistoryBaseParent.GetChild(9).GetComponent<HistoryBase>().m_HistoryResult.text == number));
            var glow = PlayerFixture.Find((number == "0" ? "LBet_" : "MBet_") + number + "/Highlight").GetComponent<Image>();
            Assert.True(m_Game.WaitFor(() => glow.color.a > 0.5f, 2));

            m_Game.Run("key Space");
            // Space takes the win: both the coins and the server balance become 4963 + win. Rebet
            // then restores the 37 placed.
            Assert.True(m_Game.WaitFor(() => Text("m_Coins") == (4963 + win).ToString("F2")));
            Assert.Equal(4963 + win, Balance);
            m_Game.Run("click m_RebetButton");
            Assert.Equal("37", Text("m_TotalBetPlaced"));
        }

        [Fact]
        public void DayResults_ListTodayAndThePickedDate()
        {
            Enter();
            m_Game.Run("click ResultPanelButton");
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Find("resultText") != null));
            string yesterday = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd");
            // The picker takes yyyy-MM-dd. The listed times must start with yesterday as
            // dd/MM/yyyy, and each result reads "number - digit x".
            m_Game.Run("type DatePicker " + yesterday);
            m_Game.Run("click ResultViewButton");
            Assert.True(m_Game.WaitFor(() => Text("timeText")?.StartsWith(DateTime.Now.AddDays(-1).ToString("dd/MM/yyyy")) == true));
            Assert.Matches(@"^\d+ - \dx$", Text("resultText"));
        }

        [Fact]
        public void Leave_CloseEscapeAndPauseReturnToTheLobby()
        {
            Enter();
            m_Game.Run("click m_CloseButton");
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Scene == "MainMenu"));
            m_Game.Run("click ZeroRoulette");
            m_Game.Run("click ZeroRoulette");
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Scene == "ZeroRoulette"));
            m_Game.Wait(1);
            // Pausing and resuming inside the game also sends the player back to the lobby.
            m_Game.Run("pause");
            m_Game.Run("resume");
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Scene == "MainMenu"));
        }

        [Fact]
        public void Leave_WithTheServerStoppedTheGameReturnsToTheLobby()
        {
            // 25 s left keeps well over the 10 s probe interval. The lobby must come within 45 s,
            // then the no-connection message within 2 s.
            Enter(secondsLeft: 25);
            m_Game.LoseServerInGame(45, 2);
            Assert.True(m_Game.WaitFor(() => NetworkConnectivity.Instance.IsInternetAvailable(), 15));
            m_Game.LogIn();     // the restarted server has forgotten the device
        }
    }
}
