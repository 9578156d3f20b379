/*
 * Checks single scripts outside the scene flow, either by calling static helpers or by adding
 * components to new GameObjects. Callbacks that arrive later are awaited with Player.RunUntil,
 * which runs frames of the shared player.
 */
using SELSAVIO;
using TMPro;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    [Collection("Player")]
    public class ScriptRulesTests
    {
        [Fact]
        public void GameDataManager_KeysIgnoreSpacesAndDashes()
        {
            // Stored under a name with spaces and a dash, the entry is found again by the forms
            // without spaces, with a space only, and with a dash only. A name never saved gives
            // "Not Found".
            GameDataManager.SaveGameData("Rainbow - Rush", 9, "g-42");

            Assert.Equal("g-42", GameDataManager.GetGameId("RainbowRush"));
            Assert.Equal(9, GameDataManager.GetGameIndex("Rainbow Rush"));
            Assert.Equal("Rainbow - Rush", GameDataManager.GetGameName("Rainbow-Rush"));
            Assert.Equal("Not Found", GameDataManager.GetGameId("Grand Chance"));
        }

        [Fact]
        public void WheelData_ClearForgetsTheStoredResult()
        {
            // Every field is set away from its default first, so that Clear visibly resets each
            // one.
            WheelData.WinNumber = 7;
            WheelData.WinNumberTriple = new[] { 1, 2, 3 };
            WheelData.IsTriple = true;
            WheelData.IsSet = true;

            WheelData.Clear();

            Assert.Equal(0, WheelData.WinNumber);
            Assert.Null(WheelData.WinNumberTriple);
            Assert.False(WheelData.IsTriple);
            Assert.False(WheelData.IsSet);
        }

        static KeyboardManager NewKeyboard(bool isPassword)
        {
            // A bare keyboard with only a label and the password flag set, enough for TypeKey,
            // Backspace and the text getters.
            var keyboard = new GameObject("keyboard").AddComponent<KeyboardManager>();
            keyboard.targetText = new GameObject("label").AddComponent<TextMeshProUGUI>();
            keyboard.isPassword = isPassword;
            return keyboard;
        }

        [Fact]
        public void KeyboardManager_PasswordShowsMaskAndKeepsRealText()
        {
            var keyboard = NewKeyboard(true);

            // Three keys and one Backspace leave "ab". The label shows one asterisk per real
            // character.
            keyboard.TypeKey("a");
            keyboard.TypeKey("b");
            keyboard.TypeKey("1");
            keyboard.Backspace();

            Assert.Equal("**", keyboard.targetText.text);
            Assert.Equal("ab", keyboard.GetActualText());
        }

        [Fact]
        public void KeyboardManager_TakesALabelClearedFromOutside()
        {
            var keyboard = NewKeyboard(false);
            keyboard.SetActualText("user1");
            Assert.Equal("user1", keyboard.targetText.text);

            // The label is emptied directly, not through the keyboard. The real text must follow
            // it to empty.
            keyboard.targetText.text = "";

            Assert.Equal("", keyboard.GetActualText());
        }

        [Fact]
        public void WithdrawManager_HistoryCallsBackWhenTheRequestFails()
        {
            var withdraw = new GameObject("withdraw").AddComponent<WithdrawManager>();
            // Nothing should answer on port 1, so the request fails. The callback must still run,
            // with an empty array.
            withdraw.m_BaseUrl = "http://127.0.0.1:1";
            Newtonsoft.Json.Linq.JArray history = null;

            withdraw.GetWithdrawHistory(h => history = h);

            Assert.True(Player.RunUntil(() => history != null, 5), "the history callback was never called");
            Assert.Empty(history);
        }

        [Fact]
        public void IPLocationService_AnEarlyCallerHearsBackWhenTheLookupFails()
        {
            string server = System.Environment.GetEnvironmentVariable("STANDIN_SERVER");
            // The lookup is pointed at port 9 so that it fails. The address is put back in finally
            // so that later tests reach the real server.
            System.Environment.SetEnvironmentVariable("STANDIN_SERVER", "http://127.0.0.1:9");
            try
            {
                var service = new GameObject("location").AddComponent<IPLocationService>();
                Vector2? heard = null;
                service.GetLatitudeLongitude((lat, lon) => heard = new Vector2(lat, lon));

                Assert.True(Player.RunUntil(() => heard != null, 5));
                // A failed lookup still calls back, with latitude and longitude both 0.
                Assert.Equal(Vector2.zero, heard);
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("STANDIN_SERVER", server);
            }
        }
    }
}
