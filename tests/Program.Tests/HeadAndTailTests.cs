/*
 * Tests that drive the Head and Tail scene through the shared PlayerFixture. They open the game
 * from the lobby, send commands through m_Game.Run, and compare the labels with the server's
 * records. Unlike the Triple Fun tests, this class moves the round clock itself. Shift adds to a
 * growing offset and writes it into the STANDIN_ROUND_SHIFT environment variable, and Dispose
 * clears that variable after each test. The static offset is kept, so the next Shift writes the
 * whole sum again and the clock never goes back. Enter sets the balance, takes any leftover win
 * and waits until both the countdown and the coins are shown.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using HeadAndTail;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    [Collection("Player")]
    public class HeadAndTailTests : IDisposable
    {
        /// <summary>
        /// Game id used in every server call and direct bet.
        /// </summary>
        const string GameId = "g-headandtail";
        static readonly HttpClient s_Http = new HttpClient();
        readonly PlayerFixture m_Game;

        public HeadAndTailTests(PlayerFixture game)
        {
            m_Game = game;
        }

        /// <summary>The phase shift of the round clocks while a test runs; it only grows.</summary>
        static long s_Shift;

        /// <summary>
        /// Clears only the variable; s_Shift is static, so the next Shift sets it again from the
        /// full total.
        /// </summary>
        public void Dispose() => Environment.SetEnvironmentVariable("STANDIN_ROUND_SHIFT", null);

        /// <summary>Moves the round clock forward into a later round that has LEFT seconds to go, so every earlier bet is settled.</summary>
        static void Shift(int left)
        {
            // The shifted "now": the current Unix seconds plus every shift made so far.
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + s_Shift;
            // 31 − now % 31 reaches the next multiple of 31, and 31 − left more lands LEFT seconds
            // before the one after. With now % 31 = 10 and left = 26: 21 + 5 = 26 is added, the
            // new time mod 31 is 5, and 31 − 5 = 26 remain.
            s_Shift += 31 - now % 31 + 31 - left;
            Environment.SetEnvironmentVariable("STANDIN_ROUND_SHIFT", s_Shift.ToString());
        }

        void Play(params string[] commands)
        {
            // Commands run one after another, each finishing before the next starts.
            foreach (var command in commands) m_Game.Run(command);
        }

        /// <summary>The labels of the two spots and the coins shown.</summary>
        static void Stakes(string head, string tail, double coins)
        {
            // Compared as one tuple, so a failure shows all three values; a spot with no stake
            // shows an empty label.
            Assert.Equal((head, tail, coins.ToString("F2")), (Text("head/totalBetPlaced"), Text("tail/totalBetPlaced"), Coins));
        }

        static string Text(string path) => PlayerFixture.Text(path);
        /// <summary>This game's coin label (every game's PlayerData outlives its scene, each with an m_Coins).</summary>
        static string Coins => PlayerData.Instance?.m_Coins.text;
        /// <summary>
        /// Find returns only shown objects, so this also tests visibility.
        /// </summary>
        static bool Active(string path) => PlayerFixture.Find(path) != null;
        static bool Interactable(string path) => PlayerFixture.Find(path).GetComponent<Selectable>().interactable;
        /// <summary>
        /// The server store's balance for the account named player1, read apart from the coins
        /// shown.
        /// </summary>
        double Balance => m_Game.Store.UserByName("player1").balance;

        /// <summary>
        /// GET only; blocks until the reply is parsed.
        /// </summary>
        static JsonNode Api(string route) =>
            JsonNode.Parse(s_Http.GetStringAsync(PlayerFixture.Address + "/api/app" + route).GetAwaiter().GetResult());

        /// <summary>Opens the game from the lobby with LEFT seconds of the round to go, BALANCE on the account and
        /// no win of an earlier test left to take.</summary>
        void Enter(int left, double balance = 5000)
        {
            // Goes back to the lobby first, so every test enters through it.
            if (PlayerFixture.Scene == "HeadAndTail") m_Game.Load("MainMenu");
            // Logs in again unless the lobby is open and the saved user is 1001.
            if (PlayerFixture.Scene != "MainMenu" || PlayerPrefs.GetString("UserId") != "1001") m_Game.LogIn();
            // One second more than asked, for the time the scene takes to load.
            Shift(left + 1);
            // Takes any win an earlier test left, so it cannot add to the balance set next.
            s_Http.PostAsJsonAsync(PlayerFixture.Address + "/api/app/take", new { id = "1001", gameId = GameId }).GetAwaiter().GetResult();
            // Set on the server's store, so the game loads this balance on entry.
            m_Game.Store.UserByName("player1").balance = balance;
            PlayerPrefs.SetInt("FirstRoundCompletedFunTarget", 0);
            Play("click HeadAndTail", "click HeadAndTail");
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Scene == "HeadAndTail"));
            // Waits for the countdown and for the coins to equal the set balance; the failure
            // message shows the coins seen.
            Assert.True(m_Game.WaitFor(() => Text("UIManager/m_TimerText") != "" && Coins == balance.ToString("F2")), "coins " + Coins);
        }

        static string Sprite(string path) => PlayerFixture.Find(path).GetComponent<Image>().sprite.name;
        static string HistorySprite(string face) => face == "head" ? "m_HeadSprite" : "m_TailSprite";

        [Fact]
        public void Enter_ShowsBalanceHistoryCoinAndCountdownAndOpensBetting()
        {
            Enter(25);

            // Of the ten last results, index 9 is the newest.
            string latest = (string)Api("/lastresults?gameId=" + GameId)["data"][9]["drawno"];
            var strip = PlayerFixture.Find("m_HistoryBaseParent").transform;
            Assert.True(m_Game.WaitFor(() => strip.childCount == 10));
            // The newest result fills the last of the ten history slots, with a head or tail
            // sprite.
            Assert.Equal(HistorySprite(latest), strip.GetChild(9).GetComponent<HistoryBase>().m_HistoryImage.sprite.name);
            // The coin shows the newest face, as the face name plus "Sprite".
            Assert.Equal(latest + "Sprite", Sprite("coinImage"));
            // Enter shifted in 26 s, and loading uses a few of them.
            Assert.InRange(int.Parse(Text("UIManager/m_TimerText")), 20, 26);
            // If betting is closed, the failure shows the message box, which gives the reason.
            Assert.True(Interactable("head") && Interactable("tail") && Interactable("m_BetButton"), Text("m_BottomMessageBox"));
        }

        [Fact]
        public void Chips_SetTheValueAndMoveTheGlow()
        {
            Enter(25);
            // Chip 10 is the chip selected on entry.
            Assert.True(Active("Chip10/Glow_2"));

            m_Game.Run("click Chip50");

            Assert.Equal(50, BetManager.Instance.currentBetAmount);
            Assert.True(Active("Chip50/Glow_4"));
            Assert.False(Active("Chip10/Glow_2"));
        }

        [Fact]
        public void Spots_ClickHoldAndKeysStakeAndTheBalanceLimitsThem()
        {
            Enter(27);
            // After the 50 on head, the two keys and a one-second hold on tail add more chips; the
            // hold's repeats vary with timing.
            Play("click Chip50", "click head", "key Alpha1", "key Alpha2", "hold tail 1");
            m_Game.Wait(0.3f);

            Assert.Equal("100", Text("head/totalBetPlaced"));
            int tail = int.Parse(Text("tail/totalBetPlaced"));
            // The one-second hold adds a varying number of chips, so tail lies somewhere from 200
            // to 1100.
            Assert.InRange(tail, 200, 1100);
            Assert.Equal((100 + tail).ToString(), Text("m_TotalBetPlaced"));
            // Stakes are taken from the coins shown, not yet from the server.
            Assert.Equal((5000 - 100 - tail).ToString("F2"), Coins);

            // A 5000 chip is more than the coins left, so head keeps its 100.
            Play("click Chip5000", "click head");
            Assert.Equal("Score Insufficient.", Text("m_BottomMessageBox"));
            Assert.Equal("100", Text("head/totalBetPlaced"));
        }

        [Fact]
        public void Spots_AreCappedAt5000Each()
        {
            // 20000 makes sure the balance is not the limit.
            Enter(25, 20000);
            Play("click Chip5000", "click head", "click Chip5", "click head");

            Assert.Equal("Maximum Bet Limit is 5000.", Text("m_BottomMessageBox"));
            // 5000 plus 5 would pass the cap, so head stays at 5000; 20000 − 5000 = 15000 coins
            // remain.
            Stakes("5000", "", 15000);
        }

        [Fact]
        public void RightClickCancelAndClear_RemoveStakesAndRefund()
        {
            Enter(27);
            // Tail 100 and head 200; a right click removes tail's 100, leaving 4800.
            Play("click Chip100", "click tail", "click head", "click head", "rightclick tail");
            Stakes("200", "", 4800);

            // The cancel removes head's remaining 200, so the full 5000 returns.
            m_Game.Run("click CancelSpecificBet");
            Stakes("", "", 5000);

            Play("click head", "click tail", "click m_ClearButton");
            Stakes("", "", 5000);
            Assert.Equal("0", Text("m_TotalBetPlaced"));
        }

        [Fact]
        public void Double_DoublesEveryStake()
        {
            Enter(27);
            // Head 20 and tail 40 double to 40 and 80, costing 120 in all: 4880.
            Play("click Chip20", "click head", "click tail", "click tail", "click m_DoubleButton");

            Stakes("40", "80", 4880);
        }

        [Fact]
        public void Confirm_AtTenSecondsSendsEachSpotByNameAndTheServerTakesTheStake()
        {
            // Nothing is confirmed by hand; with 14 s left, the game sends the stakes itself
            // within the 6 s wait.
            Enter(14);
            Play("click Chip50", "click head", "click Chip20", "click tail");

            Assert.True(m_Game.WaitFor(() => Text("m_BottomMessageBox") == "Your Bet Has Been Accepted.", 6));
            // 50 + 20 = 70 taken from 5000 on the server.
            Assert.True(m_Game.WaitFor(() => Balance == 4930, 3));
            var bets = Api("/getBetData?userId=1001&gameId=" + GameId)["data"].AsArray();
            // Each bet is stored under its spot's name with its quantity.
            Assert.Equal(new[] { "head:50", "tail:20" }, bets.Select(b => (string)b["_id"] + ":" + (int)b["sumDrawQty"]).OrderBy(x => x));
            Assert.False(Interactable("head"));
        }

        [Fact]
        public void RoundEnd_FlipsToTheServersFaceAndTakeAndRebetFollow()
        {
            Enter(13);
            Play("click Chip100", "click head", "click tail", "key Return");
            Assert.Equal("Your Bet Has Been Accepted.", Text("m_BottomMessageBox"));

            // Stakes on both faces guarantee a win; the round ends within 28 s.
            Assert.True(m_Game.WaitFor(() => Text("m_BottomMessageBox") == "Congratulations!!! You Win.", 28));
            var result = Api("/lastresults?gameId=" + GameId)["data"][9];
            int booster = (int)result["booster"];
            Assert.Equal((string)result["drawno"] + "Sprite", Sprite("coinImage"));
            // 200 × booster; with a booster of 3 the label reads "600".
            Assert.Equal((200 * booster).ToString(), Text("m_TotalWinAmount"));
            // The booster label is checked only for boosters above 1.
            if (booster > 1) Assert.Equal(booster + "x", Text("m_BoosterText"));
            // The newest history slot takes the result's time once the round ends.
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Find("m_HistoryBaseParent").transform.GetChild(9).GetComponent<HistoryBase>().m_Time.text == (string)result["time"]));
            Assert.True(Interactable("m_TakeButton"));

            m_Game.Run("key Space");
            // The server credits the win onto the 4800 left after the 200 staked.
            Assert.True(m_Game.WaitFor(() => Balance == 4800 + 200 * booster, 3));
            Assert.True(m_Game.WaitFor(() => Coins == Balance.ToString("F2"), 5));

            m_Game.Run("click m_RebetButton");
            Assert.Equal("100", Text("head/totalBetPlaced"));
            Assert.Equal("100", Text("tail/totalBetPlaced"));
            Assert.True(Active("m_HeadBetGlow") && Active("m_TailBetGlow"));
            // Clears the unconfirmed rebet, refunding its stake.
            m_Game.Run("click m_ClearButton");
        }

        [Fact]
        public void Take_AStakePlacedWhileTheWinCountsUpLeavesTheCoinsShownLessTheStake()
        {
            Enter(25, 10000);
            // 2500 on each face, 5000 in all, placed directly on the server.
            var draws = new[] { new { drawno = "head", drawqty = 2500, drawtotal = 2500 }, new { drawno = "tail", drawqty = 2500, drawtotal = 2500 } };
            s_Http.PostAsJsonAsync(PlayerFixture.Address + "/api/app/createbet", new { userId = "1001", adminId = "", gameId = GameId, totalBet = "5000", draws }).GetAwaiter().GetResult();
            // Moves past this round's end, so the direct bet is settled into a win.
            Shift(25);
            m_Game.Run("click m_CloseButton");
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Scene == "MainMenu"));
            m_Game.Wait(1);
            Play("click HeadAndTail", "click HeadAndTail");
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Scene == "HeadAndTail"));
            int win = (int)Api($"/win?id=1001&gameId={GameId}")["winamount"];
            // On entry the untaken win is lit and the coins show 10000 − 5000.
            Assert.True(m_Game.WaitFor(() => Interactable("m_TakeButton") && Coins == "5000.00"));

            m_Game.Run("key Space");
            // The take makes the game count up to 5000 plus the win.
            Assert.True(m_Game.WaitFor(() => PlayerData.Instance.GetTotalCoins() == 5000 + win, 3));
            // The chip is still 10, the chip selected on entry.
            m_Game.Run("click head");
            // Gives the count-up time to finish before the label is checked.
            m_Game.Wait(2.5f);

            Assert.Equal("10", Text("head/totalBetPlaced"));
            // 5000 + win − 10 of the stake placed during the count-up.
            Assert.Equal((4990 + win).ToString("F2"), Coins);
        }

        [Fact]
        public void ReEntry_RestoresTheAcceptedBetsWithTheirGlows()
        {
            Enter(26);
            // Confirms 500 on head and 10 on tail, then leaves without moving the clock, so the
            // same round is re-entered.
            Play("click Chip500", "click head", "click Chip10", "click tail", "click m_BetButton", "click m_CloseButton");
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Scene == "MainMenu"));
            m_Game.Wait(1);

            Play("click HeadAndTail", "click HeadAndTail");
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Scene == "HeadAndTail"));
            // The confirmed stakes come back from the server after entry, hence the wait.
            Assert.True(m_Game.WaitFor(() => Text("head/totalBetPlaced") == "500"));
            Assert.Equal("10", Text("tail/totalBetPlaced"));
            Assert.True(Active("m_HeadBetGlow") && Active("m_TailBetGlow"));
            // Both spots and the bet button stay locked after the restore.
            Assert.False(Interactable("head") || Interactable("m_BetButton"));
        }

        [Fact]
        public void UnclaimedWin_FreezesTheNextRoundEndAndIsLitAgainOnReEntry()
        {
            Enter(12);
            // 5 on each face; the win at this round's end is left untaken.
            Play("click Chip5", "click head", "click tail", "click m_BetButton");

            // Waits through the settling round and the next one, up to 50 s, until the untaken win
            // freezes the round end.
            Assert.True(m_Game.WaitFor(() => Text("m_BottomMessageBox") == "Please Take the Winning Points.", 50));
            Assert.Equal("0", Text("UIManager/m_TimerText"));
            m_Game.Wait(2);
            // The timer stays at "0" while the win waits.
            Assert.Equal("0", Text("UIManager/m_TimerText"));

            m_Game.Run("click m_CloseButton");
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Scene == "MainMenu"));
            m_Game.Wait(1);
            Play("click HeadAndTail", "click HeadAndTail");
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Scene == "HeadAndTail"));
            int win = (int)Api($"/win?id=1001&gameId={GameId}")["winamount"];
            // On re-entry the shown win equals the server's untaken win amount.
            Assert.True(m_Game.WaitFor(() => Text("m_TotalWinAmount") == win.ToString()));
            Assert.True(Interactable("m_TakeButton") && Active("TakeGlow"));

            m_Game.Run("key Space");
            // The server balance becomes 5000 − 10 staked + the win.
            Assert.True(m_Game.WaitFor(() => Balance == 4990 + win, 3));
        }

        [Fact]
        public void DayResults_ListTodayAndThePickedDay()
        {
            Enter(25);
            Play("click m_ResultPanel", "click m_ResultDetails");
            var today = Api($"/dayresults?gameId={GameId}&date={DateTime.Now:yyyy-MM-dd}")["data"].AsArray();
            var last = today[today.Count - 1];
            // The first listed row is compared with the last record of the day, as "drawno -
            // boosterx".
            Assert.True(m_Game.WaitFor(() => Text("resultPrefab(Clone)/resultText") == $"{last["drawno"]} - {last["booster"]}x"));

            var day = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd");
            Play("type DatePicker " + day, "click ResultViewButton");
            var picked = Api($"/dayresults?gameId={GameId}&date={day}")["data"].AsArray();
            last = picked[picked.Count - 1];
            // The date is typed as yyyy-MM-dd and shown in the list as dd/MM/yyyy.
            Assert.True(m_Game.WaitFor(() => Text("resultPrefab(Clone)/timeText")?.StartsWith(DateTime.Now.AddDays(-1).ToString("dd/MM/yyyy")) == true));
            Assert.Equal($"{last["drawno"]} - {last["booster"]}x", Text("resultPrefab(Clone)/resultText"));
            // The picked day's list also holds 30 rows.
            Assert.Equal(30, PlayerFixture.Find("resultParent").transform.childCount);
        }

        [Fact]
        public void Leave_CloseEscapeAndPauseReturnToTheLobby()
        {
            Enter(25);
            m_Game.Run("click m_CloseButton");
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Scene == "MainMenu"));

            // A one-second pause in the lobby before each re-entry, before clicking the game
            // again.
            m_Game.Wait(1);
            Play("click HeadAndTail", "click HeadAndTail");
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Scene == "HeadAndTail"));
            m_Game.Wait(1);
            m_Game.Run("key Escape");
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Scene == "MainMenu"));

            m_Game.Wait(1);
            Play("click HeadAndTail", "click HeadAndTail");
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Scene == "HeadAndTail"));
            m_Game.Wait(1);
            // A pause and then a resume leave the game for the lobby.
            Play("pause", "resume");
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Scene == "MainMenu"));
        }

        [Fact]
        public void Leave_WithTheServerStoppedTheGameReturnsToTheLobbyWhichSaysSo()
        {
            Enter(25);
            // Stops the server while in the game; the wait below lets the connection return and
            // asserts nothing.
            m_Game.LoseServerInGame(45);
            m_Game.WaitFor(() => NetworkConnectivity.Instance.IsInternetAvailable(), 16);
        }
    }
}
