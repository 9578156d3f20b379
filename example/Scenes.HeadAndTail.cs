/*
 * Builds the Head And Tail scene in code from the HeadAndTail types, aliased as HT. Two spots,
 * "head" then "tail", are added at matching indexes in UIManager's and BetManager's lists. Eight
 * chips each get a glow child and a value label. The local SetField writes fields by reflection
 * whether they are public or private. The info panel's results tab holds the ResultPanel and a
 * date picker.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using HT = HeadAndTail;

namespace Example
{
    public static partial class Scenes
    {
        static readonly float[] s_HeadAndTailChips = { 5, 10, 20, 50, 100, 500, 1000, 5000 };

        /// <summary>Head And Tail: the coin, the two spots "head" and "tail" (keys 1 and 2), 8 chips, the history
        /// strip and the info panel whose results tab holds the day results and the date picker.</summary>
        static void HeadAndTail()
        {
            // An Inspector value of a serialized field, private ones too.
            static void SetField(Component target, string field, object value) =>
                target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public
                    | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);

            Add<HT.ApiHandler>("ApiHandler").isExeBuild = true;
            var ui = Add<HT.UIManager>("UIManager");
            ui.mainMenuScence = "MainMenu";
            foreach (var glow in new[] { "BetOkGlow", "PrevGlow", "TakeGlow", "CancelGlow" })
                SetField(ui, glow, Add<Image>(glow, ui.transform).gameObject);
            // usePresetResult is set through SetField, which also reaches a private field.
            SetField(Add<HT.HeadAndTailAnim>("HeadAndTailAnim"), "usePresetResult", true);
            // PlayerData outlives the scene (DontDestroyOnLoad) with its coin label; the label's own name keeps it
            // apart from the labels the other games' PlayerData leave behind.
            var player = Add<HT.PlayerData>("PlayerData");
            player.m_Coins = Add<TextMeshProUGUI>("HeadAndTailCoins", player.transform);
            Add<HT.SoundManager>("SoundManager");
            Add<HT.GameHistoryHandler>("GameHistoryHandler");

            var table = Add<Transform>("Table");
            var bets = Add<HT.BetManager>("BetManager");
            bets.allBetButtons = new System.Collections.Generic.List<HT.BetAmount>();
            ui.m_BetableButtons = new Button[2];
            // Index 0 is head and index 1 is tail in both m_BetableButtons and allBetButtons.
            string[] spots = { "head", "tail" };
            for (int i = 0; i < spots.Length; i++)
            {
                var spot = Add<HT.BetAmount>(spots[i], table);
                spot.gameObject.AddComponent<Image>();
                spot.BetButton = ui.m_BetableButtons[i] = spot.gameObject.AddComponent<Button>();
                bets.allBetButtons.Add(spot);
            }

            var chips = Add<Transform>("Chips");
            ui.m_CoinsButtons = new Button[s_HeadAndTailChips.Length];
            for (int i = 0; i < s_HeadAndTailChips.Length; i++)
            {
                float value = s_HeadAndTailChips[i];
                // glow starts as null; the lambda reads it at click time, after Child has assigned
                // it below.
                GameObject glow = null;
                var chip = WiredButton("Chip" + value, chips, () => bets.SetCurrentBet(value));
                chip.onClick.AddPersistentListener(() => bets.SetBetGlow(glow));
                glow = Child(chip, "Glow_" + (i + 1));
                // The 10 chip, second in the list, is the one lit at start and the BetManager
                // default, not the first chip.
                glow.SetActive(value == 10);
                if (value == 10) bets.DefaultLastSelectedGlow = glow;
                // Shows the chip value as text on the ChipsGrand label; for example, 500 shows
                // "500".
                var label = chip.gameObject.AddComponent<HT.ChipsGrand>().chipsValueText = Add<TextMeshProUGUI>("Value", chip.transform);
                label.text = value.ToString();
                ui.m_CoinsButtons[i] = chip;
            }

            var info = Add<HT.InfoPanel>("InfoPanel");
            // Here the info panel itself is the result object.
            ui.m_ResultObject = info.gameObject;
            foreach (var tab in new[] { "m_GameHistory", "m_ResultDetails" })
                SetField(info, tab, Add<Image>(tab, info.transform).gameObject.AddComponent<Button>());
            SetField(info, "GameHistory", Child(info, "GameHistory"));
            var details = Child(info, "ResultDetails");
            SetField(info, "ResultDetails", details);
            // The ResultPanel and the picker both sit under the ResultDetails child, which is also
            // set as InfoPanel's ResultDetails field.
            Add<HT.ResultPanel>("ResultPanel", details.transform);
            var picker = Add<DatePicker>("DatePicker", details.transform);
            picker.onDatePicked.AddPersistentListener(d => DateSelected.Instance.SetSingleDate(d));
        }
    }
}
