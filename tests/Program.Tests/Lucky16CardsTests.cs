/*
 * Plays Lucky Card 16 in the running player, starting from the main menu: entering the game,
 * placing and removing stakes with chips, clicks, keys and holds, the bet limits, confirming and
 * restoring bets, the round end and its draw, taking wins, the info panel, day results, the target
 * spin and leaving. Enter logs in or returns to the lobby, moves the round clock to the wanted
 * seconds, takes any win left from an earlier test through the server, and opens the game. Tests
 * then drive the UI through Run and compare the on-screen texts with the store's balance or with
 * server answers read through Get. Dispose sends the player back to the lobby after each test.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using Lucky16Cards;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    /// <summary>Lucky Card 16 from the lobby: the jobs of a game, then its own rules.</summary>
    [Collection("Player")]
    public class Lucky16CardsTests : IDisposable
    {
        readonly PlayerFixture m_Game;
        /// <summary>
        /// One static client serves every direct server call these tests make.
        /// </summary>
        static readonly HttpClient s_Http = new HttpClient();

        public Lucky16CardsTests(PlayerFixture game)
        {
            m_Game = game;
        }

        public void Dispose()
        {
            // xUnit disposes each test's instance after the test, so the next Enter begins from
            // the lobby; other scenes are left as they are.
            if (PlayerFixture.Scene == "Lucky16Cards") m_Game.Load("MainMenu");
        }

        /// <summary>
        /// Reads the server-side balance of player1, against which the on-screen coins are
        /// compared.
        /// </summary>
        double Balance => m_Game.Store.UserByName("player1").balance;
        static string Text(string path) => PlayerFixture.Text(path);
        /// <summary>
        /// Yields null when the image has no sprite.
        /// </summary>
        static string Sprite(string path) => PlayerFixture.Find(path).GetComponent<Image>().sprite?.name;
        /// <summary>
        /// Selectable covers buttons, toggles and the other UI controls, so one check serves every
        /// spot and button.
        /// </summary>
        static bool Interactable(string path) => PlayerFixture.Find(path).GetComponent<Selectable>().interactable;

        /// <summary>Shifts the round clocks into a later round with SECONDS left; rounds never go back between tests.</summary>
        static void SetLeft(int seconds) => PlayerFixture.ShiftRound(60, seconds);

        /// <summary>From the lobby, with about SECONDS left in the round; betting is open when more than 10 are.</summary>
        void Enter(int seconds, bool takeWins = true)
        {
            // Logs in only when no user id is saved; otherwise it just goes back to the lobby.
            if (!PlayerPrefs.HasKey("UserId")) m_Game.LogIn();
            else if (PlayerFixture.Scene != "MainMenu") m_Game.Load("MainMenu");
            // The two extra seconds cover the time spent opening the game; Enter(40) shifts to 42
            // seconds left, and the first test accepts a timer of 33 to 43.
            SetLeft(seconds + 2);
            // A win an earlier test left untaken would keep betting closed.
            if (takeWins) s_Http.PostAsync(PlayerFixture.Address + "/api/app/take", new StringContent("{\"id\":\"1001\",\"gameId\":\"wbzegyzA\"}", System.Text.Encoding.UTF8, "application/json")).Wait();
            m_Game.Run("click Lucky16Cards");
            m_Game.Run("click Lucky16Cards");
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Scene == "Lucky16Cards"), "the game did not open");
            // The game has loaded once the timer shows a value and the coins equal the server
            // balance in two decimals.
            Assert.True(m_Game.WaitFor(() => Text("m_TimerText") != "" && Text("m_Coins") == Balance.ToString("F2")));
            m_Game.Wait(0.5f);
        }

        void BetOnAllCards()
        {
            // With the default chip of 5, each rank group stakes its four cards: 4 × 4 × 5 = 80,
            // the stake the round-end tests expect to leave the balance.
            foreach (var group in new[] { "RankA", "RankJ", "RankQ", "RankK" }) m_Game.Run("click " + group);
            m_Game.Run("key Return");
        }

        /// <summary>
        /// The route must already carry a query string, because the game id is appended with
        /// "&amp;", as in "/lastresults?adminId=adm-0001". The call blocks on Result.
        /// </summary>
        static JsonNode Get(string route) =>
            JsonNode.Parse(s_Http.GetStringAsync(PlayerFixture.Address + "/api/app" + route + "&gameId=wbzegyzA").Result);

        [Fact]
        public void Enter_ShowsBalanceHistoryAndCountdownAndOpensBetting()
        {
            Enter(40);

            Assert.InRange(int.Parse(Text("m_TimerText")), 33, 43);
            // A fill above 0.2 shows the timer ring reflects the time left rather than a drained
            // ring.
            Assert.True(PlayerFixture.Find("timerFillImage").GetComponent<Image>().fillAmount > 0.2f);
            var strip = PlayerFixture.Find("m_HistoryBaseParent").transform;
            // The history strip is built asynchronously and must reach ten entries.
            Assert.True(m_Game.WaitFor(() => strip.childCount == 10));
            var last = Get("/lastresults?adminId=adm-0001")["data"].AsArray().Last();
            Assert.Equal("historyPrefab_Special(Clone)", strip.GetChild(0).name);
            // The first strip entry is the special prefab, showing the rank of the latest draw,
            // which is the first character of its drawno.
            Assert.Equal(GameHistoryHandler.Instance.GetRankSprite(((string)last["drawno"])[0]).name, Sprite("historyPrefab_Special(Clone)/m_CardRankImage"));
            Assert.True(Interactable("CardKS") && Interactable("RankQ") && Interactable("Chip100") && Interactable("m_BetButton"));
        }

        [Fact]
        public void ChipsClicksKeysAndHold_PlaceStakesOffTheCoins()
        {
            Enter(40);
            double start = Balance;

            m_Game.Run("click Chip10");
            m_Game.Run("click CardKS");
            m_Game.Run("click CardKS");
            // Alpha2 stakes the selected chip of 10 on CardAH, which shows a key can place a bet.
            m_Game.Run("key Alpha2");
            // Holding the spot for a second keeps adding chips, so its stake ends above the 20
            // that two clicks would give.
            m_Game.Run("hold CardQD 1");
            m_Game.Wait(0.3f);

            Assert.Equal("20", Text("CardKS/totalBetPlaced"));
            Assert.Equal("10", Text("CardAH/totalBetPlaced"));
            float held = float.Parse(Text("CardQD/totalBetPlaced"));
            Assert.True(held > 20, "the hold did not repeat");
            // Totals add up: KS 20 and AH 10 make 30, plus the held stake; with a held stake of 50
            // the total reads "80" and the coins drop by 80.
            Assert.Equal((30 + held).ToString(), Text("m_TotalBetPlaced"));
            Assert.Equal((start - 30 - held).ToString("F2"), Text("m_Coins"));
        }

        [Fact]
        public void Limits_CapPerSpotAndScoreInsufficient()
        {
            double before = Balance;
            // The balance is set in the store before Enter so the game loads 16000.
            m_Game.Store.UserByName("player1").balance = 16000;
            Enter(40);

            m_Game.Run("click Chip5000");
            m_Game.Run("click CardKS");
            // The second 5000 on KS would exceed the 5000 cap per spot, so it is refused.
            m_Game.Run("click CardKS");
            Assert.Equal("Maximum Bet Limit is 5000.", Text("m_BottomMessageBox"));
            Assert.Equal("5000", Text("CardKS/totalBetPlaced"));
            m_Game.Run("click Chip10");
            // A group click is refused as a whole when one of its cards is at the cap: KS is full,
            // so KH gets no chip either.
            m_Game.Run("click RankK");
            Assert.Equal("Maximum Bet Limit is 5000.", Text("m_BottomMessageBox"));
            Assert.Null(PlayerFixture.Find("CardKH/chipBackground"));

            m_Game.Run("click Chip5000");
            m_Game.Run("click CardAS");
            m_Game.Run("click CardAH");
            m_Game.Run("click CardAD");
            // 16000 − 5000 (KS) − 5000 (AS) − 5000 (AH) leaves 1000, too little for another 5000
            // on AD.
            Assert.Equal("Score Insufficient.", Text("m_BottomMessageBox"));
            Assert.Null(PlayerFixture.Find("CardAD/chipBackground"));
            Assert.Equal("1000.00", Text("m_Coins"));
            // Clearing refunds the stakes, and the balance in the store is put back for later
            // tests.
            m_Game.Run("click m_ClearButton");
            m_Game.Store.UserByName("player1").balance = before;
        }

        [Fact]
        public void Remove_RightClickCancelAndClearRefund()
        {
            Enter(40);
            string start = Text("m_Coins");

            m_Game.Run("click Chip50");
            m_Game.Run("click CardJS");
            // The heart suit spot stakes 50 on each of its four cards, so the total is 250 before
            // the right-click takes JS's 50 away.
            m_Game.Run("click SuitH");
            m_Game.Run("rightclick CardJS");
            Assert.Null(PlayerFixture.Find("CardJS/chipBackground"));
            Assert.Equal("200", Text("m_TotalBetPlaced"));

            m_Game.Run("click CardQC");
            // Cancelling removes the QC stake just placed, while the heart stakes from the suit
            // spot remain.
            m_Game.Run("click CancelSpecificBet");
            Assert.Null(PlayerFixture.Find("CardQC/chipBackground"));
            Assert.Equal("50", Text("CardKH/totalBetPlaced"));

            m_Game.Run("rightclick CardKH");
            Assert.Null(PlayerFixture.Find("CardKH/chipBackground"));
            Assert.Equal("150", Text("m_TotalBetPlaced"));
            m_Game.Run("click m_ClearButton");
            // Clearing refunds every remaining stake, so the coins return to their value at entry.
            Assert.Equal("0", Text("m_TotalBetPlaced"));
            Assert.Equal(start, Text("m_Coins"));
        }

        [Fact]
        public void RightClickOnAGroupSpot_ClearsAndRefundsItsCards()
        {
            Enter(40);
            string start = Text("m_Coins");

            m_Game.Run("click Chip10");
            m_Game.Run("click RankQ");
            m_Game.Run("click CardKS");
            // Right-clicking a group spot removes the stakes of all four of its cards, leaving
            // only KS: total 10 and coins 10 below the start.
            m_Game.Run("rightclick RankQ");

            Assert.Null(PlayerFixture.Find("CardQS/chipBackground"));
            Assert.Null(PlayerFixture.Find("CardQH/chipBackground"));
            Assert.Equal("10", Text("CardKS/totalBetPlaced"));
            Assert.Equal("10", Text("m_TotalBetPlaced"));
            Assert.Equal((double.Parse(start) - 10).ToString("F2"), Text("m_Coins"));
            m_Game.Run("click m_ClearButton");
            Assert.Equal(start, Text("m_Coins"));
        }

        [Fact]
        public void DoubleAndConfirm_SendTheCardsOfGroupSpotsAndReentryRestoresThem()
        {
            Enter(40);
            double start = Balance;

            m_Game.Run("click RankQ");
            m_Game.Run("click CardKS");
            // With the default chip, RankQ stakes 5 on four cards and KS gets 5, 25 in all;
            // doubling makes each card 10 and the total 50.
            m_Game.Run("click m_DoubleButton");
            Assert.Equal("10", Text("CardQH/totalBetPlaced"));
            Assert.Equal("50", Text("m_TotalBetPlaced"));
            m_Game.Run("click m_BetButton");

            Assert.Equal("Your Bet Has Been Accepted.", Text("m_BottomMessageBox"));
            Assert.True(m_Game.WaitFor(() => Balance == start - 50));
            var sent = Get("/getBetData?userId=1001")["data"].AsArray();
            // A group spot is sent as its separate cards, so the server holds five bets of 10
            // each.
            Assert.Equal(new[] { "KS", "QC", "QD", "QH", "QS" }, sent.Select(b => (string)b["_id"]).OrderBy(s => s));
            Assert.All(sent, b => Assert.Equal(10, (int)b["sumDrawQty"]));

            m_Game.Run("key Escape");
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Scene == "MainMenu"));
            m_Game.Wait(1f);
            m_Game.Run("click Lucky16Cards");
            m_Game.Run("click Lucky16Cards");
            // Reopening the game restores the confirmed stakes from the server, and because they
            // are already confirmed, the bet button and the spots stay disabled.
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Scene == "Lucky16Cards" && Text("CardQS/totalBetPlaced") == "10"));
            Assert.Equal("50", Text("m_TotalBetPlaced"));
            Assert.False(Interactable("m_BetButton") || Interactable("CardKS"));
        }

        [Fact]
        public void RoundEnd_WheelsStopOnTheDrawAndTakeAddsTheWinThenRebet()
        {
            // With 14 seconds left betting is still open, and the round ends within the 25-second
            // wait below.
            Enter(14);
            double start = Balance;
            BetOnAllCards();
            Assert.True(m_Game.WaitFor(() => Balance == start - 80));

            Assert.True(m_Game.WaitFor(() => PlayerFixture.Find("Roulette/m_CardName") != null, 25), "the wheels did not stop");
            var draw = Get("/lastresults?adminId=adm-0001")["data"].AsArray().Last();
            string drawno = (string)draw["drawno"];
            int booster = (int)draw["booster"];
            // The drawno's first character is the rank and the rest the suit; "QH" must show the
            // m_Queen and m_Heart sprites.
            Assert.Equal(new[] { "A", "J", "Q", "K" }.Zip(new[] { "m_Ace", "m_Jack", "m_Queen", "m_King" }).First(p => p.First == drawno.Substring(0, 1)).Second, Sprite("Roulette/m_CardName"));
            Assert.Equal(new[] { "S", "H", "D", "C" }.Zip(new[] { "m_Spade", "m_Heart", "m_Diamond", "m_Club" }).First(p => p.First == drawno.Substring(1)).Second, Sprite("Roulette/m_CardType"));
            // With every card staked, the win reads 80 times the booster, so a booster of 2 shows
            // "160".
            Assert.Equal((80 * booster).ToString(), Text("m_TotalWinAmount"));
            Assert.Equal("Congratulations!!! You Win.", Text("m_BottomMessageBox"));
            // The booster image appears only when the booster is above 1.
            Assert.Equal(booster > 1, PlayerFixture.Find("Roulette/m_BoosterImage") != null);
            Assert.True(m_Game.WaitFor(() => Sprite("historyPrefab_Special(Clone)/m_CardSuitImage") == GameHistoryHandler.Instance.GetSuitSprite(drawno[1]).name));

            // Space takes the win; the server balance rises by the win, and the coins count up to
            // it while the shown win returns to 0.
            m_Game.Run("key Space");
            Assert.True(m_Game.WaitFor(() => Balance == start - 80 + 80 * booster));
            Assert.True(m_Game.WaitFor(() => Text("m_Coins") == Balance.ToString("F2")));
            Assert.Equal("0", Text("m_TotalWinAmount"));

            m_Game.Run("click m_RebetButton");
            // Rebet repeats the last round's stakes, 5 on each card and 80 in all.
            Assert.Equal("5", Text("CardJD/totalBetPlaced"));
            Assert.Equal("80", Text("m_TotalBetPlaced"));
        }

        [Fact]
        public void Take_ARebetDuringTheCountUpLeavesTheCoinsLessTheRebet()
        {
            Enter(14);
            BetOnAllCards();
            Assert.True(m_Game.WaitFor(() => Interactable("m_TakeButton"), 25), "no win to take");

            m_Game.Run("key Space");
            // The count-up to the taken balance is running.
            Assert.True(m_Game.WaitFor(() => PlayerData.Instance.GetTotalCoins() == (float)Balance && Text("m_Coins") != Balance.ToString("F2")));
            m_Game.Run("click m_RebetButton");
            Assert.Equal("80", Text("m_TotalBetPlaced"));
            m_Game.Wait(1.5f);

            // The count-up must end at the taken balance less the 80 rebet, not at the taken
            // balance itself.
            Assert.Equal((Balance - 80).ToString("F2"), Text("m_Coins"));
            m_Game.Run("click m_ClearButton");
        }

        [Fact]
        public void UnclaimedWin_ReentryLightsTakeTheTimerFreezesAndClaimAllPaysIt()
        {
            Enter(14);
            double start = Balance;
            BetOnAllCards();
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Find("Roulette/m_CardName") != null, 25));
            // The win is left untaken so that reentering the game can show it.
            int win = int.Parse(Text("m_TotalWinAmount"));

            m_Game.Load("MainMenu");
            // Four seconds leaves betting closed, and takeWins is false so Enter does not take the
            // win through the server.
            Enter(4, false);
            Assert.True(Interactable("m_TakeButton"));
            Assert.Equal(win.ToString(), Text("m_TotalWinAmount"));
            // With a win still untaken, the timer freezes and shows 0 until the player takes it.
            Assert.True(m_Game.WaitFor(() => ApiHandler.Instance.isTimerFrozen, 10), "the timer did not freeze");
            Assert.Equal("Please Take the Winning Points.", Text("m_BottomMessageBox"));
            m_Game.Wait(1.5f);
            Assert.Equal("0", Text("m_TimerText"));

            m_Game.Run("click m_InfoButton");
            // Claim-all in the info panel pays the win on the server without Space.
            m_Game.Run("click AllClaimButton");
            Assert.True(m_Game.WaitFor(() => Balance == start - 80 + win));
            Assert.True(m_Game.WaitFor(() => Text("m_Coins") == Balance.ToString("F2")));
            m_Game.Run("click m_InfoCloseButton");

            m_Game.Run("key Space");
            // After the claim, Space lets the timer run again, and the balance must not receive
            // the win a second time.
            Assert.True(m_Game.WaitFor(() => Text("m_TimerText") != "0", 4));
            Assert.Equal(start - 80 + win, Balance);
        }

        [Fact]
        public void InfoPanel_HistoryDetailsCancelAndReport()
        {
            Enter(40);
            double start = Balance;
            m_Game.Run("click CardAC");
            m_Game.Run("key Return");
            Assert.True(m_Game.WaitFor(() => Balance == start - 5));

            m_Game.Run("click m_InfoButton");
            // The confirmed bet of 5 on CardAC appears as the first ticket, pending, with 5
            // played.
            Assert.True(m_Game.WaitFor(() => Text("Ticket1/statusText") == "Pending"));
            Assert.Equal("5", Text("Ticket1/playedText"));
            m_Game.Run("click Ticket1/selectButton");
            m_Game.Run("click m_DetailsButton");
            Assert.True(m_Game.WaitFor(() => Text("ApiHandler/m_ticketIdText") == Text("Ticket1/ticketIdText")));
            Assert.NotNull(PlayerFixture.Find("ApiHandler/m_PopUp"));

            m_Game.Run("click CancelTicketButton");
            Assert.True(m_Game.WaitFor(() => Text("cancelTicketText") == "Ticket cancelled successfully"));
            // Cancelling the ticket marks it Cancelled and refunds its 5, bringing the coins and
            // the server balance back to the start.
            Assert.True(m_Game.WaitFor(() => Text("Ticket1/statusText") == "Cancelled" && Text("m_Coins") == start.ToString("F2")));
            Assert.Equal(start, Balance);

            m_Game.Run("click ReportTab");
            Assert.True(m_Game.WaitFor(() => Text("ReportRow(Clone)/nameText") == "player1"));
            // Opening the report tab hides the history rows.
            Assert.Null(PlayerFixture.Find("HistoryRows"));
            string yesterday = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd");
            m_Game.Run("type ReportFrom " + yesterday);
            m_Game.Run("type ReportTo " + yesterday);
            m_Game.Run("click FetchWithSelectedDateReport");
            // Fetching yesterday's report shows no play points, and yesterday's history drops
            // Ticket1, so both fetches follow the picked dates.
            Assert.True(m_Game.WaitFor(() => Text("ReportRow(Clone)/playPointsText") == "0"));

            m_Game.Run("click HistoryTab");
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Find("Ticket1") != null));
            m_Game.Run("type HistoryFrom " + yesterday);
            m_Game.Run("type HistoryTo " + yesterday);
            m_Game.Run("click FetchWithSelectedDateHistory");
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Find("Ticket1") == null));
        }

        [Fact]
        public void DayResults_TodayAndAPickedDate()
        {
            Enter(40);
            m_Game.Run("click m_ResultPanel");
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Find("resultPrefab(Clone)/resultText") != null));
            var last = Get("/lastresults?adminId=adm-0001")["data"].AsArray().Last();
            // Today's first result begins with the latest drawno followed by " - ", and its time
            // begins with today's date in dd/MM/yyyy.
            Assert.StartsWith((string)last["drawno"] + " - ", Text("resultPrefab(Clone)/resultText"));
            Assert.StartsWith(DateTime.Now.ToString("dd/MM/yyyy"), Text("resultPrefab(Clone)/timeText"));

            m_Game.Run("type ResultDate " + DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd"));
            m_Game.Run("click ResultViewButton");
            // The null-conditional covers the moment the list is rebuilding and the text object is
            // missing.
            Assert.True(m_Game.WaitFor(() => Text("resultPrefab(Clone)/timeText")?.StartsWith(DateTime.Now.AddDays(-1).ToString("dd/MM/yyyy")) == true));
            // The list for the picked day must hold exactly 30 ResultItem entries.
            Assert.Equal(30, PlayerFixture.Find("resultParent").GetComponentsInChildren<ResultItem>().Length);
        }

        /// <summary>The Spine target spin of this folder, which no scene holds, added to the game's scene.</summary>
        SpineFunTargetControlle NewTargetSpin(string target)
        {
            var spin = new GameObject("TargetSpin").AddComponent<SpineFunTargetControlle>();
            spin.spineAnimation = new GameObject("TargetSpine").AddComponent<SkeletonGraphic>();
            // Lets the new objects run a frame before the target is set.
            m_Game.Wait(0.1f);
            spin.targetAnimation = target;
            return spin;
        }

        [Fact]
        public void TargetSpin_TheNullSlotEndsTheRoundAsALoss()
        {
            Enter(40);
            var spin = NewTargetSpin("-1");

            spin.PlayTargetAnimation();
            // Betting is closed while the spin plays.
            Assert.False(Interactable("CardKS"));

            // The null slot must still end the spin and reopen betting, which signals a loss with
            // "Game Over".
            Assert.True(m_Game.WaitFor(() => UIManager.Instance.isWinAnimCompleted, 6), "the spin never ended");
            Assert.Equal("", spin.targetAnimation);
            Assert.True(Interactable("CardKS") && Interactable("m_BetButton"));
            Assert.Equal("Game Over", Text("m_BottomMessageBox"));
        }

        [Fact]
        public void TargetSpin_AFrameHitchPastTheEndStillEndsTheSpin()
        {
            Enter(40);
            var spin = NewTargetSpin("5");

            spin.PlayTargetAnimation();
            var track = spin.spineAnimation.AnimationState.GetCurrent(0);
            // Waits until the track is at 95% of its duration so the hitch below can carry it past
            // the end.
            Assert.True(m_Game.WaitFor(() => track.TrackTime >= 0.95f * track.Animation.Duration, 6));
            // A frame hitch: the next frame carries the track from 95% past its end.
            System.Threading.Thread.Sleep(250);
            m_Game.Wait(0.3f);

            // The track must finish and the spin must end, clearing its target and reopening
            // betting, even though no frame fell near the end.
            Assert.True(track.IsComplete);
            Assert.True(UIManager.Instance.isWinAnimCompleted, "the spin never ended");
            Assert.Equal("", spin.targetAnimation);
            Assert.True(Interactable("CardKS"));
        }

        [Fact]
        public void Leave_EscapePauseAndAServerDownReturnToTheLobby()
        {
            Enter(40);
            // Escape leaves the game for the lobby.
            m_Game.Run("key Escape");
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Scene == "MainMenu"));

            Enter(40);
            // Pausing and then resuming the player also returns it to the lobby.
            m_Game.Run("pause");
            m_Game.Run("resume");
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Scene == "MainMenu"));

            Enter(25);
            // Losing the server while in the game returns to the lobby; the wait afterwards gives
            // later tests a server again.
            m_Game.LoseServerInGame(45);
            m_Game.WaitFor(() => NetworkConnectivity.Instance.IsInternetAvailable(), 16);
        }
    }
}
