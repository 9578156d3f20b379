/*
 * Drives the main menu end to end through the shared PlayerFixture. Each test logs in through the
 * console, clicks and types into scene objects found by name, and checks both the shown texts and
 * the balances kept in the server's Store. Actions by other users are sent as JSON straight to the
 * server's app routes. Anything that finishes later goes through WaitFor, which runs the player
 * until the condition holds or the timeout passes. All classes in the "Player" collection share
 * one player and one server, so balances are read just before acting and compared relative to
 * that, not to fixed totals.
 */
using System.Net.Http;
using System.Net.Http.Json;
using GameServer;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// Being in the same xUnit collection as the other test classes means they all get one
    /// PlayerFixture instance, and their tests never run in parallel with each other.
    /// </summary>
    [Collection("Player")]
    public class MainMenuTests
    {
        /// <summary>
        /// One client is reused by every Post call in every test, rather than opening a new one for
        /// each request.
        /// </summary>
        static readonly HttpClient s_Http = new HttpClient();
        readonly PlayerFixture m_Game;

        public MainMenuTests(PlayerFixture game)
        {
            m_Game = game;
        }

        /// <summary>
        /// Text yields null when the object is missing or has no TMP_Text, so comparisons against
        /// it fail instead of throwing.
        /// </summary>
        static string Text(string path) => PlayerFixture.Text(path);
        static T Find<T>(string path) => PlayerFixture.Find(path).GetComponent<T>();
        /// <summary>
        /// Reads the balance straight from the server's Store, not from the UI, so it shows what
        /// the server has booked.
        /// </summary>
        double Balance(string name) => m_Game.Store.UserByName(name).balance;
        /// <summary>
        /// Polls for up to 5 s for an exact match. Balances are compared as F2 strings, so 1234.5
        /// must appear as "1234.50".
        /// </summary>
        bool Shows(string path, string text) => m_Game.WaitFor(() => Text(path) == text, 5);

        /// <summary>What another device or user sends to the stand-in server.</summary>
        static void Post(string route, object body) =>
            s_Http.PostAsync(PlayerFixture.Address + "/api/app" + route, JsonContent.Create(body)).Result.EnsureSuccessStatusCode();

        /// <summary>
        /// The transfer form is only looked up after its button is clicked, so the receiver field
        /// is awaited before typing. The method returns right after the submit click. Callers check
        /// the outcome with Shows on PointsTransfer/messageText.
        /// </summary>
        void Transfer(string receiver, string amount, string pin)
        {
            m_Game.Run("click PointTransferButton");
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Find("receiverIdInput") != null));
            m_Game.Run("type receiverIdInput " + receiver);
            m_Game.Run("type pinInput " + pin);
            m_Game.Run("type amountInput " + amount);
            m_Game.Run("click TransferPointsButton");
        }

        [Fact]
        public void Header_ShowsNameAndBalance_RefreshReloadsAndTellsOfAGameThatLostTheServer()
        {
            // The header must show the logged-in name, the server balance in F2 form, and "OK" in
            // the connection box.
            m_Game.LogIn();
            Assert.Equal("player1", Text("UserName"));
            Assert.True(Shows("UserBalance", Balance("player1").ToString("F2")));
            Assert.Equal("OK", Text("m_bottomMessageBoxTnternet"));

            // The refresh reloads the menu. A new MainMenuManager instance, different from the one
            // kept here, is how the reload is detected.
            var before = Object.FindObjectOfType<MainMenuManager>();
            // Setting this flag before the refresh is what makes the reloaded menu report a lost
            // connection.
            PlayerPrefs.SetInt("NoInternet", 1);
            m_Game.Run("click m_RefreshButton");
            Assert.True(m_Game.WaitFor(() => Object.FindObjectOfType<MainMenuManager>() is var now && now != null && now != before));
            // Gives the new menu a few frames to write its bottom message before it is read.
            m_Game.Wait(0.2f);
            Assert.Equal("Could Not Connect To Server", Text("m_bottomMessageBoxTnternet"));
            // The reload resets the flag to 0, so it acts once and later refreshes behave
            // normally.
            Assert.Equal(0, PlayerPrefs.GetInt("NoInternet"));
        }

        [Fact]
        public void Receivables_RowsSelectAndAcceptRejectOrCancel()
        {
            // Two transfers to GK1001, of 10 and 20, and one from id 1001 to GK1002 of 30. After
            // login, player1 should see two receivables and one sent transfer.
            Post("/transfer", new { receiverId = "GK1001", id = "1002", amount = "10", pin = "5678", password = "pass5678" });
            Post("/transfer", new { receiverId = "GK1001", id = "1002", amount = "20", pin = "5678", password = "pass5678" });
            Post("/transfer", new { receiverId = "GK1002", id = "1001", amount = "30", pin = "1234", password = "pass1234" });
            // Read after the posts, so the sender's balance is already reduced by 30 here.
            double sender = Balance("player2");
            m_Game.LogIn();
            // Rows arrive after login. The sent-transfer row is awaited before the lists are
            // counted.
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Find("TransferableRow(Clone)") != null));
            Assert.Equal(2, PlayerFixture.Find("receivablesParent").transform.childCount);
            Assert.Equal("player2", Text("ReceivableRow(Clone)/usernameText"));
            Assert.Equal("10", Text("ReceivableRow(Clone)/amountText"));
            Assert.Equal("P", Text("ReceivableRow(Clone)/statusText"));
            Assert.Equal("30", Text("TransferableRow(Clone)/amountText"));

            // Clicking a row selects it and turns on its Highlight. Reject then sends the 10 back,
            // so player2 ends at sender + 10.
            m_Game.Run("click ReceivableRow(Clone)");
            Assert.True(Find<Image>("ReceivableRow(Clone)/Highlight").enabled);
            m_Game.Run("click rejectPointsButton");
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Find("receivablesParent").transform.childCount == 1));
            Assert.Equal(sender + 10, Balance("player2"));

            double before = Balance("player1");
            // The list is reloaded and given a second before select-all, so the toggle acts on the
            // fresh rows.
            m_Game.Run("click PointsManager/refreshButton");
            m_Game.Wait(1f);
            m_Game.Run("click selectAllReceivablesToggle");
            m_Game.Run("click receivePointsButton");
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Find("ReceivableRow(Clone)") == null));
            // Only the 20 remains to accept, so the header must show before + 20.
            Assert.True(Shows("UserBalance", (before + 20).ToString("F2")));

            m_Game.Run("click selectAllTransferablesToggle");
            m_Game.Run("click rejectTransferButton");
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Find("TransferableRow(Clone)") == null));
            // Cancelling the 30 player1 sent refunds it, so the total rises to before + 50.
            Assert.True(Shows("UserBalance", (before + 50).ToString("F2")));
        }

        [Fact]
        public void Transfer_SendsPinAndPassword_TheReceiverAcceptsIt()
        {
            m_Game.LogIn();
            // Transfer takes the points at once: the sender's header shows sender - 150 while the
            // transfer awaits acceptance, and the amount and receiver fields are cleared.
            double sender = Balance("player1"), receiver = Balance("player2");
            Transfer("1002", "150", "1234");
            Assert.True(Shows("PointsTransfer/messageText", "150 points sent to player2, waiting for acceptance"));
            Assert.True(Shows("UserBalance", (sender - 150).ToString("F2")));
            Assert.Equal("", Find<TMP_InputField>("amountInput").text);
            Assert.Equal("", Find<TMP_InputField>("receiverIdInput").text);

            // Logging in as the receiver must show the pending 150 from player1. Accepting it adds
            // exactly 150 to the receiver's balance.
            m_Game.LogIn("player2", "pass5678");
            Assert.True(m_Game.WaitFor(() => Text("ReceivableRow(Clone)/amountText") == "150"));
            Assert.Equal("player1", Text("ReceivableRow(Clone)/usernameText"));
            m_Game.Run("click ReceivableRow(Clone)");
            m_Game.Run("click receivePointsButton");
            Assert.True(Shows("UserBalance", (receiver + 150).ToString("F2")));
        }

        [Fact]
        public void Transfer_TheServerRefusesAWrongPinAnUnknownReceiverAndTooMuch()
        {
            m_Game.LogIn();
            double balance = Balance("player1");
            // 9999 is not this user's PIN, and 4242 names no receiver. (int)balance + 1 always
            // exceeds the balance, for example 4999.75 gives 5000.
            Transfer("1002", "5", "9999");
            Assert.True(Shows("PointsTransfer/messageText", "Invalid PIN"));
            Transfer("4242", "5", "1234");
            Assert.True(Shows("PointsTransfer/messageText", "Receiver not found"));
            Transfer("1002", ((int)balance + 1).ToString(), "1234");
            Assert.True(Shows("PointsTransfer/messageText", "Insufficient balance"));
            // An empty amount is refused before anything is sent. After all four refusals the
            // server balance must be unchanged.
            Transfer("1002", "", "1234");
            Assert.True(Shows("PointsTransfer/messageText", "Please fill all fields."));
            Assert.Equal(balance, Balance("player1"));
        }

        [Fact]
        public void Deposit_ShowsTheQrAndSendsTheForm()
        {
            m_Game.LogIn();
            m_Game.Run("click m_BuyCoins");
            // The payee text is the admin's username followed by "@upi", and the QR texture is
            // filled in later, so both are awaited.
            Assert.True(Shows("upiIdText", m_Game.Store.admin.username + "@upi"));
            Assert.True(m_Game.WaitFor(() => Find<RawImage>("qrImage").texture != null));
            m_Game.Run("click downloadQrButton");
            // Outside Android the download only shows this notice.
            Assert.Equal("QR download is only supported on Android.", Text("DepositManager/messageText"));

            m_Game.Run("type m_DepositAmountInput 500");
            m_Game.Run("type m_DepositUTRInput UTR778899");
            m_Game.Run("type m_DepositMobileInput 9876543210");
            m_Game.Run("click submitDepositButton");
            // After a successful submit the UTR field is emptied, and this is checked only once
            // the confirmation has shown.
            Assert.True(Shows("DepositManager/messageText", "Deposit request submitted. Waiting for admin approval."));
            Assert.Equal("", Find<TMP_InputField>("m_DepositUTRInput").text);
        }

        [Fact]
        public void Deposit_FormChecksAmountUtrAndMobile()
        {
            m_Game.LogIn();
            m_Game.Run("click m_BuyCoins");
            // The checks run in order and stop at the first failure. "100.50" fails the amount
            // check because it is not whole. 100 then fails on the empty UTR, and the five-digit
            // "98765" fails the ten-digit mobile check.
            m_Game.Run("type m_DepositAmountInput 100.50");
            m_Game.Run("click submitDepositButton");
            Assert.Equal("Please enter a valid deposit amount.", Text("DepositManager/messageText"));
            m_Game.Run("type m_DepositAmountInput 100");
            m_Game.Run("click submitDepositButton");
            Assert.Equal("Please enter a valid UTR number.", Text("DepositManager/messageText"));
            m_Game.Run("type m_DepositUTRInput UTR1");
            m_Game.Run("type m_DepositMobileInput 98765");
            m_Game.Run("click submitDepositButton");
            Assert.Equal("Please enter a valid 10 digit mobile number.", Text("DepositManager/messageText"));
        }

        [Fact]
        public void DepositHistory_ListsTheDepositsWhenOpened()
        {
            // The deposit is created on the server before login, so the history must list it the
            // first time it is opened, as pending with today's date.
            Post("/deposit", new { userId = "1001", adminId = "adm-0001", amount = 250, utrno = "UTR-H1", mobile = "9876543210" });
            m_Game.LogIn();
            m_Game.Run("click m_BuyCoinHistory");
            Assert.True(m_Game.WaitFor(() => Text("m_DepositHistoryItemPrefab(Clone)/m_UtrText") == "UTR-H1"));
            Assert.Equal("250", Text("m_DepositHistoryItemPrefab(Clone)/m_AmountText"));
            Assert.Equal("pending", Text("m_DepositHistoryItemPrefab(Clone)/m_StatusText"));
            Assert.Contains(System.DateTime.Now.ToString("dd MMM yyyy"), Text("m_DepositHistoryItemPrefab(Clone)/m_DateText"));
        }

        [Fact]
        public void Withdraw_NeedsUpiOrContact_ThenItsHistoryListsIt()
        {
            m_Game.LogIn();
            double balance = Balance("player1");
            m_Game.Run("click m_WithDrawCoins");
            // The submit is refused while both UPI and contact are empty. Once a UPI ID is given,
            // the server balance drops by exactly 40 at once.
            m_Game.Run("type m_PointsInput 40");
            m_Game.Run("click submitWithdrawButton");
            Assert.Equal("Please provide either a UPI ID or contact number.", Text("WithdrawManager/messageText"));
            m_Game.Run("type m_UpiIdInput asha@upi");
            m_Game.Run("click submitWithdrawButton");
            Assert.True(Shows("WithdrawManager/messageText", "Withdraw request submitted."));
            Assert.Equal(balance - 40, Balance("player1"));

            m_Game.Run("click m_WithDrawClose");
            m_Game.Run("click m_WithDrawCoinsHistory");
            // The history row shows the UPI ID in its UTR field, with the amount and the pending
            // status.
            Assert.True(m_Game.WaitFor(() => Text("m_WithdrawHistoryItemPrefab(Clone)/m_UtrText") == "asha@upi"));
            Assert.Equal("40", Text("m_WithdrawHistoryItemPrefab(Clone)/m_AmountText"));
            Assert.Equal("pending", Text("m_WithdrawHistoryItemPrefab(Clone)/m_StatusText"));
        }

        [Fact]
        public void Panels_OpenAndClose()
        {
            m_Game.LogIn();
            // Each tuple is an open button, a close button and the panel they control. Each panel
            // must be missing before opening, present after, and missing again after closing.
            foreach (var (open, close, panel) in new[]
            {
                ("SettingsButton", "CloseSettingsButton", "SettingsPanel"), ("m_BuyCoins", "m_BuyCoinsClose", "m_BuyCoinsPanel"),
                ("m_WithDrawCoins", "m_WithDrawClose", "m_WithDrawPanel"), ("m_BuyCoinHistory", "m_BuyCoinHistoryClose", "m_BuyCoinHistoryPanel"),
                ("m_WithDrawCoinsHistory", "m_WithDrawCoinsHistoryClose", "m_WithDrawCoinsHistoryPanel"),
            })
            {
                Assert.Null(PlayerFixture.Find(panel));
                m_Game.Run("click " + open);
                Assert.NotNull(PlayerFixture.Find(panel));
                m_Game.Run("click " + close);
                Assert.Null(PlayerFixture.Find(panel));
            }
        }

        [Fact]
        public void Logout_AfterItsCooldownEndsTheSession()
        {
            m_Game.LogIn();
            var before = Object.FindObjectOfType<MainMenuManager>();
            m_Game.Run("click m_RefreshButton");
            // Right after the refreshed menu appears, logout is disabled. It must become usable
            // within 2 s.
            Assert.True(m_Game.WaitFor(() => Object.FindObjectOfType<MainMenuManager>() != before && !Find<Button>("LogoutButton").interactable));
            Assert.True(m_Game.WaitFor(() => Find<Button>("LogoutButton").interactable, 2));
            m_Game.Run("click LogoutButton");
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Scene == "Login-Exe"));
            // Logging out must both open the login scene and remove the stored UserId.
            Assert.False(PlayerPrefs.HasKey("UserId"));
        }

        [Fact]
        public void OneDevice_TheSocketSendsTheFirstDeviceBackWithExpired()
        {
            m_Game.LogIn();
            // With DeviceCheck destroyed, only the socket can react when the same account logs in
            // from another device. It must send this device to login with "EXPIRED".
            Object.Destroy(DeviceCheck.Instance.gameObject);
            Post("/login", new { username = "player1", password = "pass1234", deviceId = "other-device" });
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Scene == "Login-Exe", 5));
            Assert.True(Shows("messageText", "EXPIRED"));
        }

        [Fact]
        public void OneDevice_DeviceCheckAloneSendsTheFirstDeviceBack()
        {
            m_Game.LogIn();
            // Pausing first leaves the return to the login scene to whatever still runs once
            // paused. Only the scene change is checked here, not the message.
            m_Game.Run("pause");
            Post("/login", new { username = "player1", password = "pass1234", deviceId = "other-device" });
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Scene == "Login-Exe", 5));
        }

        [Fact]
        public void Resume_ShowsTheLoaderUntilTheSocketReconnects()
        {
            m_Game.LogIn();
            m_Game.Run("pause");
            // Right after resume, the socket loader must be shown. It must be gone within 5 s.
            m_Game.Run("resume");
            Assert.NotNull(PlayerFixture.Find("SocketUILoaderBinder/m_Loader"));
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Find("SocketUILoaderBinder/m_Loader") == null, 5));
        }

        [Fact]
        public void GameList_SecondClickLoadsTheGameAndTheTimerCountsForIt()
        {
            // A game whose issue has not landed has no round clock yet; the timer socket needs one.
            if (Rounds.Clock("g-funroulette") == null) Rounds.Add("g-funroulette", 60);
            // The first click only selects the tile: it shows Hover and the message stays "OK".
            // The second click starts loading and stores the game's display name in SelectedGame.
            m_Game.LogIn();
            m_Game.Run("click FunRoulette");
            Assert.Equal("OK", Text("GamesLoadManager/m_MessageText"));
            Assert.NotNull(PlayerFixture.Find("FunRoulette/Hover"));
            m_Game.Run("click FunRoulette");
            Assert.Equal("Please Wait Game is Loading", Text("GamesLoadManager/m_MessageText"));
            Assert.Equal("Fun Roulette", PlayerPrefs.GetString("SelectedGame"));
            Assert.True(m_Game.WaitFor(() => WheelData.IsSet));
            // The timer must show a whole number in 1..60, which matches the 60 s round the clock
            // was given.
            Assert.True(m_Game.WaitFor(() => int.TryParse(SocketTimer.Instance.timerText.text, out int s) && s > 0 && s <= 60));
            // The scene switch is checked only when the player knows a FunRoulette scene.
            if (Player.SceneIndex("FunRoulette") >= 0) Assert.True(m_Game.WaitFor(() => PlayerFixture.Scene == "FunRoulette"));
        }

        [Fact]
        public void GameList_ArrowsChooseAndEnterLoads()
        {
            m_Game.LogIn();
            // Down, then right twice, must land on ZeroRoulette, with FunTarget not highlighted.
            // Return then loads the game that is highlighted.
            m_Game.Run("key DownArrow");
            m_Game.Run("key RightArrow");
            m_Game.Run("key RightArrow");
            Assert.NotNull(PlayerFixture.Find("ZeroRoulette/Hover"));
            Assert.Null(PlayerFixture.Find("FunTarget/Hover"));
            m_Game.Run("key Return");
            Assert.True(m_Game.WaitFor(() => PlayerPrefs.GetString("SelectedGame") == "Zero Roulette"));
        }

        [Fact]
        public void Receivables_AfterARowIsAcceptedRejectedOrCancelledTheOthersStillSelect()
        {
            // Three receivables (11, 12, 13) and two sent transfers (31, 32). The lists are
            // counted instead of assumed, since rows left by earlier tests may also appear.
            foreach (var amount in new[] { "11", "12", "13" })
                Post("/transfer", new { receiverId = "GK1001", id = "1002", amount, pin = "5678", password = "pass5678" });
            foreach (var amount in new[] { "31", "32" })
                Post("/transfer", new { receiverId = "GK1002", id = "1001", amount, pin = "1234", password = "pass1234" });
            m_Game.LogIn();
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Find("TransferableRow(Clone)") != null));
            int rows = PlayerFixture.Find("receivablesParent").transform.childCount;
            int sent = PlayerFixture.Find("transferablesParent").transform.childCount;
            double before = Balance("player1");

            // Removing single rows first, by reject and then accept, checks that select-all still
            // finds the rows that remain afterwards.
            m_Game.Run("click ReceivableRow(Clone)");
            m_Game.Run("click rejectPointsButton");
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Find("receivablesParent").transform.childCount == rows - 1));
            m_Game.Run("click ReceivableRow(Clone)");
            m_Game.Run("click receivePointsButton");
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Find("receivablesParent").transform.childCount == rows - 2));
            m_Game.Run("click selectAllReceivablesToggle");
            m_Game.Run("click receivePointsButton");
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Find("ReceivableRow(Clone)") == null, 3), "select-all selected nothing");
            Assert.True(Balance("player1") > before);

            m_Game.Run("click TransferableRow(Clone)");
            m_Game.Run("click rejectTransferButton");
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Find("transferablesParent").transform.childCount == sent - 1));
            m_Game.Run("click selectAllTransferablesToggle");
            m_Game.Run("click rejectTransferButton");
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Find("TransferableRow(Clone)") == null, 3), "select-all selected nothing");
        }

        [Fact]
        public void Logout_WithTheServerDownStillOpensTheLogin()
        {
            m_Game.LogIn();
            // Logout is awaited as usable before the server stops, so the click is not lost to the
            // cooldown.
            Assert.True(m_Game.WaitFor(() => Find<Button>("LogoutButton").interactable, 2));
            m_Game.StopServer();
            try
            {
                m_Game.Run("click LogoutButton");
                Assert.True(m_Game.WaitFor(() => PlayerFixture.Scene == "Login-Exe", 5));
            }
            finally
            {
                // The server is restarted even if the test fails, and connectivity is awaited for
                // up to 12 s so later tests start online.
                m_Game.StartServer();
                m_Game.WaitFor(() => NetworkConnectivity.Instance.IsInternetAvailable(), 12);
            }
        }
    }
}
