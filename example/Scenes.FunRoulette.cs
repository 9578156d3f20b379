/*
 * Builds the Fun Roulette scene in code and derives every bet spot together with the numbers it
 * covers. FunRouletteSpots returns 158 entries in a fixed order: 0 and 00, the 36 straight
 * numbers, 72 edge spots, 36 row spots (three per column), six column and dozen bets, and six
 * outside bets. FunRoulette makes a button with a BetAmount and a transparent highlight for each
 * entry in that order. It then fills non-public fields through reflection and adds 8 chip buttons;
 * the first chip's glow starts on and is also the default.
 */
using System.Collections.Generic;
using System.Linq;
using FunRoulette;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>The Fun Roulette table's spots, each with the numbers it covers (00 is 37). Column c
        /// holds 3c-2 (bottom row), 3c-1 and 3c (top row).</summary>
        public static List<(string name, float[] values)> FunRouletteSpots()
        {
            // Stores 00 as 37 so every spot's numbers fit in one float array; 0 stays 0.
            var spots = new List<(string, float[])> { ("LBet_0", new[] { 0f }), ("LBet_00", new[] { 37f }) };
            // Run(from, count, step) returns count floats starting at from and increasing by step.
            // For example, Run(1, 12, 3) is 1, 4, ..., 34.
            float[] Run(int from, int count, int step = 1) => Enumerable.Range(0, count).Select(i => (float)(from + i * step)).ToArray();
            for (int n = 1; n <= 36; n++) spots.Add(("MBet_" + n, new float[] { n }));
            // Keys 1-72 name the MLBet_Row spots in six bands of 12: top-row splits (1-12), upper
            // corners (13-24), middle-row splits (25-36), lower corners (37-48), bottom-row splits
            // (49-60) and lines (61-72). The first key of each band borders 0 and 00 and is set by
            // hand here.
            var zeroEdge = new Dictionary<int, float[]>
            {
                [1] = new[] { 37f, 3 }, [13] = new[] { 37f, 2, 3 }, [25] = new[] { 0f, 37, 2 }, [37] = new[] { 0f, 1, 2 },
                [49] = new[] { 0f, 1 }, [61] = new[] { 0f, 37, 1, 2, 3 },
            };
            // For k = 1..11 this fills the other 11 keys of each band, between column k and column
            // k+1, where c = 3k is column k's top number. For k = 1: key 2 is {3, 6}, key 14 is
            // {2, 3, 5, 6} and key 62 is 1..6.
            for (int k = 1; k <= 11; k++)
            {
                int c = 3 * k;
                zeroEdge[1 + k] = new float[] { c, c + 3 };                        // top-row split
                zeroEdge[13 + k] = new float[] { c - 1, c, c + 2, c + 3 };         // upper corner
                zeroEdge[25 + k] = new float[] { c - 1, c + 2 };                    // middle-row split
                zeroEdge[37 + k] = new float[] { c - 2, c - 1, c + 1, c + 2 };     // lower corner
                zeroEdge[49 + k] = new float[] { c - 2, c + 1 };                    // bottom-row split
                zeroEdge[61 + k] = Run(c - 2, 6);                                   // line
            }
            // Every key from 1 to 72 is filled by this point; a missing key would throw
            // KeyNotFoundException here.
            for (int row = 1; row <= 72; row++) spots.Add(("MLBet_Row_" + row, zeroEdge[row]));
            // For each column c: H1 covers the upper two numbers, H2 the lower two, and BLBet all
            // three. For c = 2 these are {5, 6}, {4, 5} and {4, 5, 6}.
            for (int c = 1; c <= 12; c++)
            {
                spots.Add(("H1Bet_Row_" + c, new float[] { 3 * c - 1, 3 * c }));
                spots.Add(("H2Bet_Row_" + c, new float[] { 3 * c - 2, 3 * c - 1 }));
                spots.Add(("BLBet_Row_" + c, Run(3 * c - 2, 3)));
            }
            for (int i = 1; i <= 3; i++)
            {
                // Bet_2to1(i) takes every third number from i, which is one row across all 12
                // columns. Bet_{i}to12 takes 12 consecutive numbers from 12i-11, so i = 3 gives
                // 25..36.
                spots.Add(($"Bet_2to1({i})", Run(i, 12, 3)));
                spots.Add(($"Bet_{i}to12", Run(12 * i - 11, 12)));
            }
            // Lists 18 red numbers; Bet_Black is 1..36 minus these, so the two bets split the 36
            // numbers into two groups of 18.
            var red = new[] { 1, 3, 5, 7, 9, 12, 14, 16, 18, 19, 21, 23, 25, 27, 30, 32, 34, 36 };
            spots.Add(("Bet_1to18", Run(1, 18)));
            spots.Add(("Bet_19to36", Run(19, 18)));
            spots.Add(("Bet_Even", Run(2, 18, 2)));
            spots.Add(("Bet_Odd", Run(1, 18, 2)));
            spots.Add(("Bet_AllRed", red.Select(n => (float)n).ToArray()));
            spots.Add(("Bet_Black", Run(1, 36).Where(n => !red.Contains((int)n)).ToArray()));
            return spots;
        }

        static readonly float[] s_FunRouletteChips = { 1, 5, 10, 50, 100, 500, 1000, 5000 };

        static void FunRoulette()
        {
            var api = Add<ApiHandler>("ApiHandler");
            api.isExeBuild = true;
            var ui = Add<UIManager>("UIManager");
            ui.mainMenuScence = "MainMenu";
            // Each name must match a public field of UIManager. If it does not, GetField returns
            // null and SetValue throws.
            foreach (var glow in new[] { "BetOkGlow", "PrevGlow", "TakeGlow", "CancelGlow" })
                typeof(UIManager).GetField(glow).SetValue(ui, Add<Image>(glow, ui.transform).gameObject);
            ui.DiamondSprites = new Sprite[2];
            var bets = Add<BetManager>("BetManager");
            var anims = Add<RouletteAnimations>("RouletteAnimations");
            anims.ScaleTable = Add<Image>("ScaleTable", anims.transform).gameObject.AddComponent<Button>();
            ui.Table = Child(ui, "Table");
            // Table on RouletteAnimations is non-public, so reflection points it at the same
            // object as ui.Table.
            typeof(RouletteAnimations).GetField("Table", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(anims, ui.Table);
            Add<SpineRoulleteController>("SpineRoulleteController");
            Add<PlayerData>("PlayerData");
            Add<SoundManager>("SoundManager");
            Add<GameHistoryHandler>("GameHistoryHandler");

            var spots = FunRouletteSpots();
            ui.m_BetableButtons = new Button[spots.Count];
            for (int i = 0; i < spots.Count; i++)
            {
                var spot = Add<Image>(spots[i].name, ui.Table.transform).gameObject;
                var amount = spot.AddComponent<BetAmount>();
                amount.BetValues = spots[i].values.ToList();
                // Appends the new Highlight image to BetHighligts, then makes the list's first
                // entry fully transparent.
                amount.BetHighligts.Add(Add<Image>("Highlight", spot.transform));
                amount.BetHighligts[0].color = Color.clear;
                amount.BetButton = ui.m_BetableButtons[i] = spot.AddComponent<Button>();
            }
            // The private m_TableGlowButtons gets only the 36 MBet_ and 2 LBet_ buttons, 38 in
            // all, in list order. MLBet_ names do not match either prefix.
            typeof(UIManager).GetField("m_TableGlowButtons", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .SetValue(ui, ui.m_BetableButtons.Where(b => b.name.StartsWith("MBet_") || b.name.StartsWith("LBet_")).ToArray());

            var chips = Child(ui, "Chips");
            ui.m_CoinsButtons = new Button[s_FunRouletteChips.Length];
            for (int i = 0; i < s_FunRouletteChips.Length; i++)
            {
                float value = s_FunRouletteChips[i];
                // Glow names follow the chip index while chip names use the value; for example,
                // index 2 is Chip_10 with Glow_3.
                var glow = new GameObject("Glow_" + (i + 1));
                var chip = WiredButton("Chip_" + value, chips.transform, () => bets.SetCurrentBet(value));
                chip.onClick.AddPersistentListener(() => bets.SetBetGlow(glow));
                glow.transform.SetParent(chip.transform, false);
                // Only the first chip's glow starts on. The line after the loop reads that same
                // glow as the chip's first child.
                glow.SetActive(i == 0);
                ui.m_CoinsButtons[i] = chip;
            }
            bets.DefaultLastSelectedGlow = ui.m_CoinsButtons[0].transform.GetChild(0).gameObject;

            ui.m_ResultObject = Child(ui, "m_ResultObject");
            var results = Add<ResultPanel>("ResultPanel", ui.m_ResultObject.transform);
            var picker = Add<DatePicker>("DatePicker", results.transform);
            // Forwards each picked date to DateSelected's single-date setter.
            picker.onDatePicked.AddPersistentListener(d => DateSelected.Instance.SetSingleDate(d));
        }
    }
}
