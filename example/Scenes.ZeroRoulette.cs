/*
 * Builds the Zero Roulette scene. It adds the game's managers, then one BetAmount spot for every
 * table bet listed by ZeroRouletteSpots, a racetrack of neighbour spots around s_Wheel, and the
 * racetrack specials, and it hands all spot buttons to UIManager. The table spots must be built
 * first, because byValues is keyed by each spot's joined numbers, and that is how the specials
 * find the spots their chips go to. Chip buttons set BetManager's current bet and glow. A result
 * panel with a date picker is added last.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ZeroRoulette;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>The wheel's order, for the neighbour spots Ne_n (n and two numbers on each side).</summary>
        static readonly int[] s_Wheel = { 0, 32, 15, 19, 4, 21, 2, 25, 17, 34, 6, 27, 13, 36, 11, 30, 8, 23, 10, 5, 24, 16, 33, 1, 20, 14, 31, 9, 22, 18, 29, 7, 28, 12, 35, 3, 26 };

        /// <summary>Racetrack specials and the spots (by the numbers they cover) their chips go to.</summary>
        static readonly (string name, int[][] targets)[] s_Specials =
        {
            ("Sp_Tier", new[] { new[] { 5, 8 }, new[] { 10, 11 }, new[] { 13, 16 }, new[] { 23, 24 }, new[] { 27, 30 }, new[] { 33, 36 } }),
            ("Sp_Orphelins", new[] { new[] { 1 }, new[] { 6, 9 }, new[] { 14, 17 }, new[] { 17, 20 }, new[] { 31, 34 } }),
            ("Sp_Voisins", new[] { new[] { 0, 2, 3 }, new[] { 0, 2, 3 }, new[] { 4, 7 }, new[] { 12, 15 }, new[] { 18, 21 }, new[] { 19, 22 }, new[] { 32, 35 }, new[] { 25, 26, 28, 29 }, new[] { 25, 26, 28, 29 } }),
            ("Sp_JeuZero", new[] { new[] { 12, 15 }, new[] { 0, 3 }, new[] { 26 }, new[] { 32, 35 } }),
        };

        /// <summary>
        /// Yields from, from+step and so on up to and including to. Range(1, 35, 2) gives the 18
        /// odd numbers, and the sequence is empty when from &gt; to.
        /// </summary>
        static IEnumerable<int> Range(int from, int to, int step = 1)
        {
            for (int n = from; n <= to; n += step) yield return n;
        }

        /// <summary>
        /// The table's spots named as BetManager.HoverMessageBox and UIManager.SetWinGlow expect. The
        /// grid has 12 columns c of 1..12: bottom 3c-2, middle 3c-1, top 3c. MLBet_Row_1..72 are six
        /// rows of 12 between and below them: top splits, top corners, middle splits, bottom corners,
        /// bottom splits, lines; each row's first spot joins the zero.
        /// </summary>
        static IEnumerable<(string name, IEnumerable<int> values)> ZeroRouletteSpots()
        {
            yield return ("LBet_0", new[] { 0 });
            for (int n = 1; n <= 36; n++) yield return ("MBet_" + n, new[] { n });
            int[][] zeroRow = { new[] { 0, 3 }, new[] { 0, 2, 3 }, new[] { 0, 2 }, new[] { 0, 1, 2 }, new[] { 0, 1 }, new[] { 0, 1, 2, 3 } };
            for (int k = 1; k <= 72; k++)
            {
                int row = (k - 1) / 12, i = (k - 1) % 12;
                yield return ("MLBet_Row_" + k, i == 0 ? zeroRow[row] : row switch
                {
                    0 => new[] { 3 * i, 3 * i + 3 },
                    1 => new[] { 3 * i - 1, 3 * i, 3 * i + 2, 3 * i + 3 },
                    2 => new[] { 3 * i - 1, 3 * i + 2 },
                    3 => new[] { 3 * i - 2, 3 * i - 1, 3 * i + 1, 3 * i + 2 },
                    4 => new[] { 3 * i - 2, 3 * i + 1 },
                    _ => Range(3 * i - 2, 3 * i + 3).ToArray(),
                });
            }
            // For each column c, H1 is the middle-top split, H2 the bottom-middle split and BL the
            // column's three numbers; c = 2 gives 5-6, 4-5 and 4-5-6.
            for (int c = 1; c <= 12; c++)
            {
                yield return ("H1Bet_Row_" + c, new[] { 3 * c - 1, 3 * c });
                yield return ("H2Bet_Row_" + c, new[] { 3 * c - 2, 3 * c - 1 });
                yield return ("BLBet_Row_" + c, new[] { 3 * c - 2, 3 * c - 1, 3 * c });
            }
            // Row r of the column bets: r = 1 covers 1, 4, ... 34 and r = 3 covers 3 ... 36. The
            // dozens below are 1-12, 13-24 and 25-36.
            for (int r = 1; r <= 3; r++) yield return ($"Bet_2to1({r})", Range(r, 36, 3));
            for (int d = 1; d <= 3; d++) yield return ($"Bet_{d}to12", Range(12 * d - 11, 12 * d));
            yield return ("Bet_1to18", Range(1, 18));
            yield return ("Bet_19to36", Range(19, 36));
            yield return ("Bet_Even", Range(2, 36, 2));
            yield return ("Bet_Odd", Range(1, 35, 2));
            var red = new[] { 1, 3, 5, 7, 9, 12, 14, 16, 18, 19, 21, 23, 25, 27, 30, 32, 34, 36 };
            yield return ("Bet_AllRed", red);
            // Black is 1 to 36 minus the red list, so zero is in neither colour.
            yield return ("Bet_Black", Range(1, 36).Except(red));
        }

        /// <summary>
        /// Makes one spot under parent with its own Button, Image and Chips child and stores the
        /// covered numbers as floats in BetValues. It appends the button to all, so all ends up in
        /// build order: table, then neighbours, then specials.
        /// </summary>
        static BetAmount Spot(string name, Transform parent, IEnumerable<int> values, List<Button> all)
        {
            var spot = Add<BetAmount>(name, parent);
            spot.BetButton = spot.gameObject.AddComponent<Button>();
            spot.gameObject.AddComponent<Image>();
            spot.chipsParrent = Child(spot, "Chips").transform;
            spot.BetValues = values.Select(v => (float)v).ToList();
            all.Add(spot.BetButton);
            return spot;
        }

        static void ZeroRoulette()
        {
            // The isExeBuild set here is what GameHistoryHandler and SoundManager read through
            // ApiHandler.Instance to choose black history text and the take-collect tick.
            var api = Add<ApiHandler>("ApiHandler");
            api.isExeBuild = true;
            var ui = Add<UIManager>("UIManager");
            ui.mainMenuScence = "MainMenu";
            // The five glow fields are set by name through reflection. Each must be a public field
            // of UIManager, or GetField returns null and SetValue throws.
            foreach (var glow in new[] { "TimerGlow", "BetOkGlow", "CancelGlow", "PrevGlow", "TakeGlow" })
                typeof(UIManager).GetField(glow).SetValue(ui, Add<Image>(glow, ui.transform).gameObject);
            var bets = Add<BetManager>("BetManager");
            Add<SpineRoulleteController>("SpineRoulleteController");
            Add<global::ZeroRoulette.PlayerData>("PlayerData");
            Add<global::ZeroRoulette.SoundManager>("SoundManager");
            Add<GameHistoryHandler>("GameHistoryHandler");

            var all = new List<Button>();
            var byValues = new Dictionary<string, BetAmount>();
            var glows = new List<Button>();
            var table = Add<Transform>("Table", ui.transform);
            ui.Table = table.gameObject;
            foreach (var (name, values) in ZeroRouletteSpots())
            {
                var spot = Spot(name, table, values, all);
                // Whole-number floats join as plain integers, so the key for 5 and 8 is 5-8, the
                // same text the ints of s_Specials produce. A later spot with the same numbers
                // would replace the earlier one here.
                byValues[string.Join("-", spot.BetValues)] = spot;
                // Only the straight-up spots, LBet_0 and MBet_1 to MBet_36, get a transparent
                // Highlight and join the table glow buttons.
                if (spot.BetValues.Count == 1)
                {
                    spot.BetHighligts.Add(Add<Image>("Highlight", spot.transform));
                    spot.BetHighligts[0].color = Color.clear;
                    glows.Add(spot.BetButton);
                }
            }

            ui.m_NeighbourBetObject = Add<Transform>("NeighbourBetPanel", ui.transform).gameObject;
            var racetrack = ui.m_NeighbourBetObject.transform;
            for (int i = 0; i < s_Wheel.Length; i++)
            {
                // Takes wheel positions i-2 to i+2, wrapping round the 37 pockets. For i = 0, the
                // indices 35, 36, 0, 1, 2 give 3, 26, 0, 32, 15, the numbers of Ne_0.
                var values = Range(i - 2, i + 2).Select(j => s_Wheel[(j + s_Wheel.Length) % s_Wheel.Length]);
                Spot("Ne_" + s_Wheel[i], racetrack, values, all).IsNeighbourBet = true;
            }
            foreach (var (name, targets) in s_Specials)
            {
                // A special covers no numbers itself. Each target list must match some table
                // spot's values number for number and in order, or the dictionary lookup throws
                // KeyNotFoundException. A list given twice, as in Sp_Voisins, puts that spot in
                // the targets twice.
                var special = Spot(name, racetrack, new int[0], all);
                special.useSpecialNeighbour = true;
                special.BetAmountTargets = targets.Select(t => byValues[string.Join("-", t)]).ToList();
            }
            ui.m_NeighbourBet = Add<Button>("NeighbourBet", ui.transform);
            ui.m_NeighbourBetClose = Add<Button>("NeighbourBetClose", racetrack);
            ui.m_BetableButtons = all.ToArray();
            // m_TableGlowButtons is not public, so it is set through reflection with the
            // non-public instance flags.
            typeof(UIManager).GetField("m_TableGlowButtons", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(ui, glows.ToArray());

            float[] chips = { 1, 5, 10, 50, 100, 500, 1000, 5000 };
            ui.m_CoinsButtons = new Button[chips.Length];
            for (int i = 0; i < chips.Length; i++)
            {
                // value and glow are new on each pass, so each chip's listeners keep their own
                // chip. Only the first glow starts active and serves as the default selection.
                float value = chips[i];
                var glow = Child(bets, "Glow_" + (i + 1));
                glow.SetActive(i == 0);
                ui.m_CoinsButtons[i] = WiredButton("Chip_" + value, bets.transform, () => bets.SetCurrentBet(value));
                ui.m_CoinsButtons[i].onClick.AddPersistentListener(() => bets.SetBetGlow(glow));
                if (i == 0) bets.DefaultLastSelectedGlow = glow;
            }

            // The day results: Fun Roulette's ResultPanel, which needs nothing of its game.
            ui.m_ResultObject = Add<Transform>("ResultObject", ui.transform).gameObject;
            ui.m_ResultPanel = Add<Button>("ResultPanelButton", ui.transform);
            ui.m_ResultClose = Add<Button>("ResultClose", ui.m_ResultObject.transform);
            Add<FunRoulette.ResultPanel>("ResultPanel", ui.m_ResultObject.transform);
            var picker = Add<DatePicker>("DatePicker", ui.m_ResultObject.transform);
            // The listener reads DateSelected.Instance only when a date is picked; that object is
            // added by the Splash scene.
            picker.onDatePicked.AddPersistentListener(d => DateSelected.Instance.SetSingleDate(d));
        }
    }
}
