/*
 * Drives the Login and Login-Exe scenes through PlayerFixture console commands ("click", "type")
 * and checks the visible texts, the scene reached and the stored user data afterwards. The cases
 * cover typing and masking on the on-screen keyboards, the remembered password being refilled,
 * theme switching, changing an expired password, and a remote button state read from a JSON file
 * named by an environment variable. All tests share one PlayerFixture through the xUnit "Player"
 * collection, so they run one at a time and must leave the store, the player prefs and the
 * environment as they found them.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    [Collection("Player")]
    public class AndroidLoginTests
    {
        readonly PlayerFixture m_Game;

        public AndroidLoginTests(PlayerFixture game)
        {
            m_Game = game;
        }

        /// <summary>
        /// Starts every keyboard test from empty fields. The username keyboard is showing first, so
        /// its clear key is pressed, then the test switches to the password keyboard, clears it and
        /// switches back. Later Press calls therefore start on the username keyboard.
        /// </summary>
        void OpenAndroidLogin()
        {
            m_Game.ToLogin();
            m_Game.Load("Login");
            m_Game.Run("click UsernameKeyboard/clearKey");
            m_Game.Run("click m_passwordKeyboard");
            m_Game.Run("click PasswordKeyboard/clearKey");
            m_Game.Run("click m_userNameKeyboard");
        }

        void Press(string keyboard, string text)
        {
            // Each character is clicked as a key named after itself, so "player1" clicks
            // UsernameKeyboard/p, then /l, and so on. Only one wait of 0.2 s follows the whole
            // string.
            foreach (char c in text) Player.Execute("click " + keyboard + "/" + c);
            m_Game.Wait(0.2f);
        }

        [Fact]
        public void Keyboard_TypesMasksAndLogsInWithTheRealPassword()
        {
            OpenAndroidLogin();
            Press("UsernameKeyboard", "player1");
            // Only one keyboard exists at a time: the password keyboard is absent while the
            // username one is open, and the reverse after the switch.
            Assert.Null(PlayerFixture.Find("PasswordKeyboard"));
            m_Game.Run("click m_passwordKeyboard");
            Assert.Null(PlayerFixture.Find("UsernameKeyboard"));
            Press("PasswordKeyboard", "pass1234");

            Assert.Equal("player1", PlayerFixture.Text("usernameInput"));
            // The password field shows one asterisk per character (8 for "pass1234"), while
            // combinedPasswordInput holds the real text that the login uses.
            Assert.Equal("********", PlayerFixture.Text("passwordInput"));
            Assert.Equal("player1", PlayerFixture.Text("finalUsernamePreview"));
            Assert.Equal("pass1234", PlayerFixture.Find("combinedPasswordInput").GetComponent<TMPro.TMP_InputField>().text);

            m_Game.Run("click loginButton");
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Scene == "MainMenu"));
        }

        [Fact]
        public void RememberMe_FillsThePasswordKeyboard()
        {
            OpenAndroidLogin();
            Press("UsernameKeyboard", "player2");
            m_Game.Run("click m_passwordKeyboard");
            Press("PasswordKeyboard", "pass5678");
            m_Game.Run("click loginButton");
            Assert.True(m_Game.WaitFor(() => PlayerFixture.Scene == "MainMenu"));

            m_Game.ToLogin();
            m_Game.Load("Login");
            // After a login and a return to the login scene, the keyboard holds the remembered
            // password but the field still shows it masked.
            var keyboard = Player.Find("PasswordKeyboard", true).GetComponent<KeyboardManager>();
            Assert.Equal("pass5678", keyboard.GetActualText());
            Assert.Equal("********", PlayerFixture.Text("passwordInput"));
        }

        [Fact]
        public void Theme_ReappliesTheKeysAndMovesTheMarker()
        {
            OpenAndroidLogin();
            m_Game.Run("click Theme2");

            Assert.Equal("themeKeySprites2", PlayerFixture.Find("UsernameKeyboard/q").GetComponent<Image>().sprite.name);
            Assert.NotNull(PlayerFixture.Find("Theme2/Selected"));
            Assert.Null(PlayerFixture.Find("Theme0/Selected"));
        }

        [Fact]
        public void ChangePassword_OnTheExpiredLoginChecksAndChangesThePassword()
        {
            m_Game.ToLogin();
            // These prefs are set before the scene loads, so the scene reads them at start and
            // shows the expired state.
            PlayerPrefs.SetString("UserId", "1002");
            PlayerPrefs.SetInt("DeviceMismatchFlag", 1);
            m_Game.Load("Login-Exe");
            Assert.Equal("EXPIRED", PlayerFixture.Text("messageText"));
            try
            {
                m_Game.Run("click m_ChangePasswordButton");
                Assert.Equal("All fields are required.", PlayerFixture.Text("m_MessageBox"));

                m_Game.Run("type m_OldPassword wrong");
                m_Game.Run("type m_NewPassword fresh999");
                m_Game.Run("type m_ConfirmPassword fresh999");
                m_Game.Run("click m_ChangePasswordButton");
                Assert.True(m_Game.WaitFor(() => PlayerFixture.Text("m_MessageBox") == "Failed: Old password is incorrect"));

                m_Game.Run("type m_OldPassword pass5678");
                m_Game.Run("click m_ChangePasswordButton");
                Assert.True(m_Game.WaitFor(() => PlayerFixture.Text("m_MessageBox") == "Password updated successfully."));
                m_Game.Run("type exeUsernameInput player2");
                m_Game.Run("type exePasswordInput pass5678");
                m_Game.Run("click loginButton");
                Assert.True(m_Game.WaitFor(() => PlayerFixture.Text("messageText") == "Invalid username or password"));
            }
            finally
            {
                // Puts back the stored password and the flag even when an assert fails, so other
                // tests can still log in as player2 with pass5678.
                m_Game.Store.UserByName("player2").password = "pass5678";
                PlayerPrefs.SetInt("DeviceMismatchFlag", 0);
            }
        }

        [Fact]
        public void RemoteButtonState_ZeroDisablesTheTargetButtons()
        {
            // A new file for each run: Guid "N" gives 32 hex digits with no hyphens.
            string file = Path.Combine(Path.GetTempPath(), "firebase-" + Guid.NewGuid().ToString("N") + ".json");
            File.WriteAllText(file, "{\"remoteButtonState\": 0}");
            Environment.SetEnvironmentVariable("FIREBASE_DATABASE", file);
            try
            {
                m_Game.ToLogin();
                m_Game.Load("Login-Exe");
                Assert.True(m_Game.WaitFor(() => !PlayerFixture.Find("loginButton").GetComponent<Button>().interactable, 3));

                // Rewriting the file while the scene runs must re-enable the button within 3 s, so
                // the value is read again during play and not only at load.
                File.WriteAllText(file, "{\"remoteButtonState\": 1}");
                Assert.True(m_Game.WaitFor(() => PlayerFixture.Find("loginButton").GetComponent<Button>().interactable, 3));
            }
            finally
            {
                // Clearing the variable and reloading the scene stops later tests from reading the
                // temporary file.
                Environment.SetEnvironmentVariable("FIREBASE_DATABASE", null);
                m_Game.Load("Login-Exe");
            }
        }
    }
}
