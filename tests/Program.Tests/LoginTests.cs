/*
 * Drives the running player through its login scene and checks what the user sees and what ends up
 * in PlayerPrefs: the splash timing, logging in by click or Enter, the validation messages,
 * remember-me, the session being cleared when the scene reopens, the ticker, the contact form, a
 * server outage, quitting, and the remote button listener. Most tests first return to the login
 * scene through the fixture, send text commands such as click, type and key through Run, and poll
 * conditions with WaitFor. All tests share one player and one store, so the outage and listener
 * tests restore the server and environment in finally blocks.
 */
using System.Diagnostics;
using SELSAVIO;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another and hands each of them the same
    /// collection fixture, so they all drive the same player.
    /// </summary>
    [Collection("Player")]
    public class LoginTests
    {
        readonly PlayerFixture m_Game;

        public LoginTests(PlayerFixture game)
        {
            m_Game = game;
        }

        [Fact]
        public void Splash_OpensTheLoginSceneAfterAboutFourSeconds()
        {
            // Starting from the login scene gives the splash a known starting point, and the
            // stopwatch starts just before the load so the elapsed time covers the splash's whole
            // stay.
            m_Game.ToLogin();
            var clock = Stopwatch.StartNew();
            m_Game.Load("Splash");
            // The wait limit of 8 is above the 6.5 upper bound, so a late switch to the login
            // scene fails on the range check rather than on the timeout.
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Scene == "Login-Exe", 8));
            Assert.InRange(clock.Elapsed.TotalSeconds, 3.5, 6.5);
        }

        [Fact]
        public void Login_OpensTheMainMenuWithNameAndBalanceAndSavesTheIds()
        {
            m_Game.LogIn();

            // The balance text fills in after the scene opens, so the test waits for it before
            // comparing the other fields.
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Text("UserBalance") != ""));
            Assert.Equal("player1", PlayerFixture.Text("UserName"));
            // The balance shows two decimals; a stored balance of 250 must read "250.00".
            Assert.Equal(m_Game.Store.UserByName("player1").balance.ToString("F2"), PlayerFixture.Text("UserBalance"));
            // A login must save both the user id and the admin id, and fill the map from game
            // names to game ids.
            Assert.Equal("1001", PlayerPrefs.GetString("UserId"));
            Assert.Equal(m_Game.Store.admin.id, PlayerPrefs.GetString("AdminId"));
            Assert.Equal("wbzegyzA", GameDataManager.GetGameId("Lucky Card 16"));
        }

        [Fact]
        public void Login_EnterKeyLogsInAndTheLocationComesFromTheIpLookup()
        {
            m_Game.ToLogin();
            m_Game.Wait(0.5f);
            m_Game.Run("type exeUsernameInput player2");
            m_Game.Run("type exePasswordInput pass5678");
            // Return submits the form without clicking the login button.
            m_Game.Run("key Return");

            Assert.True(m_Game.WaitFor(() => PlayerFixture.Scene == "MainMenu"));
            var user = m_Game.Store.UserByName("player2");
            // The user record uses lng while the looked-up location uses lon; both pairs must
            // agree to three decimal places.
            Assert.Equal(m_Game.Store.location.lat, user.lat, 3);
            Assert.Equal(m_Game.Store.location.lon, user.lng, 3);
        }

        [Fact]
        public void Login_RulesShowTheirMessages()
        {
            m_Game.ToLogin();
            m_Game.Run("click rememberMeToggle");
            m_Game.Run("type exeUsernameInput player1");
            m_Game.Run("type exePasswordInput wrong");
            m_Game.Run("click loginButton");
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Text("messageText") == "Invalid username or password"));

            // Type with no text leaves both fields empty, so the empty-ID rule fires and the scene
            // stays on Login-Exe.
            m_Game.Run("type exeUsernameInput");
            m_Game.Run("type exePasswordInput");
            m_Game.Run("click loginButton");
            Assert.Equal("Please Enter Login ID", PlayerFixture.Text("messageText"));
            Assert.Equal("Login-Exe", PlayerFixture.Scene);
        }

        [Fact]
        public void RememberMe_OnFillsTheNextLoginAndOffClearsIt()
        {
            m_Game.ToLogin();
            // A click flips the toggle, so it is clicked only when it is off, leaving remember-me
            // on.
            if (!Find<UnityEngine.UI.Toggle>("rememberMeToggle").isOn) m_Game.Run("click rememberMeToggle");
            m_Game.LogIn();

            m_Game.ToLogin();
            // Reopening the login scene refills both fields from the saved credentials.
            Assert.Equal("player1", Find<TMPro.TMP_InputField>("exeUsernameInput").text);
            Assert.Equal("pass1234", Find<TMPro.TMP_InputField>("exePasswordInput").text);

            // Turning remember-me off must stop the next opening from filling the username.
            m_Game.Run("click rememberMeToggle");
            m_Game.ToLogin();
            Assert.Equal("", Find<TMPro.TMP_InputField>("exeUsernameInput").text);
        }

        [Fact]
        public void OpeningTheLoginScene_EndsTheSessionButKeepsRememberMe()
        {
            m_Game.ToLogin();
            // Seeds the session ids as though a user were logged in, so the reload can be checked
            // for deleting them.
            PlayerPrefs.SetString("UserId", "1001");
            PlayerPrefs.SetString("AdminId", "adm-0001");
            m_Game.Load("Login-Exe");

            Assert.True(m_Game.WaitFor(() => !PlayerPrefs.HasKey("UserId")));
            Assert.False(PlayerPrefs.HasKey("AdminId"));
            Assert.True(PlayerPrefs.HasKey("RememberMe"));
        }

        [Fact]
        public void Ticker_ShowsTheServersMessage()
        {
            m_Game.ToLogin();
            var message = m_Game.Store.message;
            // The ticker joins the title and description with " : ", so a title "News" and a
            // description "Open" read "News : Open".
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Text("LoginMessageBox/messageText") == message.title + " : " + message.description));
        }

        [Fact]
        public void ContactUs_ChecksTheFormAndCloseClearsIt()
        {
            m_Game.ToLogin();
            m_Game.Run("click m_ContactUs");
            Assert.NotNull(PlayerFixture.Find("m_ContactUsPanel"));

            // Two letters is below the three-letter minimum.
            m_Game.Run("type m_FullName Al");
            m_Game.Run("click m_Submit");
            Assert.Equal("Name must contain only letters and minimum 3 characters", PlayerFixture.Text("m_ResponseBox"));

            m_Game.Run("type m_FullName Asha Rao");
            m_Game.Run("type m_MobileNo 98a7654321999");
            // The field drops the letter and keeps at most ten digits: "98a7654321999" becomes
            // "987654321999" and is cut to "9876543219".
            Assert.Equal("9876543219", Find<TMPro.TMP_InputField>("m_MobileNo").text);
            m_Game.Run("type m_Email asha@");
            m_Game.Run("click m_Submit");
            Assert.Equal("Please provide valid Email ID.", PlayerFixture.Text("m_ResponseBox"));

            m_Game.Run("type m_Email asha@example.com");
            m_Game.Run("click m_Submit");
            // With every field valid, the form reaches sending and reports that the mail was not
            // sent.
            Assert.Equal("Mail is not Sent please try again later.", PlayerFixture.Text("m_ResponseBox"));

            m_Game.Run("click m_ContactClose");
            Assert.Null(PlayerFixture.Find("m_ContactUsPanel"));
            // Closing deactivates the panel, so the field has to be found with inactive objects
            // included to check that it was cleared.
            Assert.Equal("", Find<TMPro.TMP_InputField>("m_FullName", true).text);
        }

        [Fact]
        public void Connectivity_WithTheServerDownTheLoginSaysSo()
        {
            m_Game.ToLogin();
            // Waiting for a live connection first means the monitor has a change to notice when
            // the server stops.
            Assert.True(m_Game.WaitFor(() => NetworkConnectivity.Instance.IsInternetAvailable(), 12));
            m_Game.StopServer();
            try
            {
                Assert.True(m_Game.WaitFor(() => !NetworkConnectivity.Instance.IsInternetAvailable(), 16));
                m_Game.Run("type exeUsernameInput player1");
                m_Game.Run("type exePasswordInput pass1234");
                m_Game.Run("click loginButton");
                Assert.Equal("Could Not Connect To Server", PlayerFixture.Text("messageText"));
            }
            finally
            {
                // The server is restarted even when an assertion fails, so later tests in the
                // shared player still reach it.
                m_Game.StartServer();
                m_Game.WaitFor(() => NetworkConnectivity.Instance.IsInternetAvailable(), 16);
            }
        }

        [Fact]
        public void Quit_EscapeEndsThePlayer()
        {
            m_Game.ToLogin();
            m_Game.Run("key Escape");
            m_Game.Wait(0.2f);
            Assert.False(Player.Running);
            // ToLogin is called after the quit so later tests in the collection start from the
            // login scene.
            m_Game.ToLogin();
        }

        /// <summary>
        /// Reads component T from the object at path; includeInactive lets it reach objects inside
        /// hidden panels.
        /// </summary>
        static T Find<T>(string path, bool includeInactive = false) => Player.Find(path, includeInactive).GetComponent<T>();

        [Fact]
        public void Login_WithRememberMeOffLeavesNoPasswordInThePrefs()
        {
            m_Game.ToLogin();
            if (Find<UnityEngine.UI.Toggle>("rememberMeToggle").isOn) m_Game.Run("click rememberMeToggle");
            m_Game.LogIn();

            Assert.False(PlayerPrefs.HasKey("Password"));
            // Searching the whole prefs file named by UNITY_PREFS also catches the password if it
            // were saved under another key.
            Assert.DoesNotContain("pass1234", System.IO.File.ReadAllText(System.Environment.GetEnvironmentVariable("UNITY_PREFS")));
        }

        [Fact]
        public void RemoteButtonState_TheLeftLoginSceneStopsListening()
        {
            string file = System.IO.Path.GetTempFileName();
            System.IO.File.WriteAllText(file, "{\"remoteButtonState\": 1}");
            // The game reads remoteButtonState from the file named by FIREBASE_DATABASE, so
            // rewriting the file changes the value it sees.
            System.Environment.SetEnvironmentVariable("FIREBASE_DATABASE", file);
            int heard = 0;
            // Counts log lines reporting a remoteButtonState change, since the listener is
            // observed only through its log.
            System.Action<string, string, LogType> count = (message, stack, type) => { if (message.Contains("remoteButtonState changed")) heard++; };
            Application.logMessageReceived += count;
            try
            {
                m_Game.LogIn();
                // Logging in reads the value once while the login scene is open.
                Assert.Equal(1, heard);

                System.IO.File.WriteAllText(file, "{\"remoteButtonState\": 0}");
                // A change made after the login scene has closed must not be logged within 2.5
                // seconds, which shows its listener stopped.
                m_Game.Wait(2.5f);
                Assert.Equal(1, heard);
            }
            finally
            {
                // Unhooking the handler and clearing the variable keep this test's setup from
                // reaching later tests.
                Application.logMessageReceived -= count;
                System.Environment.SetEnvironmentVariable("FIREBASE_DATABASE", null);
                System.IO.File.Delete(file);
            }
        }
    }
}
