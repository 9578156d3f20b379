/*
 * Builds the Triple Fun scene in code: an API handler with a booster label, the managers, eight
 * chips, three bet tables under FunTripleChanceAnim, a triples controller with ten tabs and 21
 * arrow bets, the glows and a result panel. TripleFunSpot makes each bet spot along with a
 * BetNumber label taken from its name. Two button lists depend on order. m_BetableButtons holds
 * the 100 middle spots followed by 10 × 100 triple spots, 1100 in all. m_AllGlowBetableButtons
 * puts the 10 singles in front of those, 1110 in all.
 */
using System.Collections.Generic;
using System.Reflection;
using FunTripleChance;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        static readonly int[] s_TripleFunChips = { 1, 5, 10, 50, 100, 500, 1000, 5000 };

        static Button ImageButton(string name, Transform parent)
        {
            var button = Add<Button>(name, parent);
            // Puts an Image on the same object as the button.
            button.gameObject.AddComponent<Image>();
            return button;
        }

        static GameObject ImageObject(string name, Transform parent) => Add<Image>(name, parent).gameObject;

        /// <summary>A bet spot: its own Button, glow Image and BetAmount, with the number label it shows.</summary>
        static Button TripleFunSpot(string name, Transform parent)
        {
            var button = ImageButton(name, parent);
            var amount = button.gameObject.AddComponent<BetAmount>();
            amount.BetButton = button;
            var number = Add<TextMeshProUGUI>("BetNumber", button.transform);
            // The label is the name without "Bet_": "Bet_7" shows "7", and the unnamed middle and
            // triple spots get an empty label.
            number.text = name.Replace("Bet_", "");
            // This cast holds because a TextMeshProUGUI sits on a RectTransform.
            amount.BetNumber = (RectTransform)number.transform;
            return button;
        }

        /// <summary>
        /// Triple Fun: singles (Bet_0..Bet_9) on the left table, doubles in the middle, triples on the right in
        /// 10 tabs with the row, column and whole-tab arrows. UIManager names the doubles and triples.
        /// </summary>
        static void FunTripleChance()
        {
            var api = Add<ApiHandler>("ApiHandler");
            api.isExeBuild = true;
            api.m_BoosterObject = Child(api, "Booster");
            api.m_BoosterText = Add<TextMeshProUGUI>("BoosterText", api.m_BoosterObject.transform);
            var ui = Add<UIManager>("UIManager");
            ui.mainMenuScence = "MainMenu";
            Add<PlayerData>("PlayerData");
            Add<SoundManager>("SoundManager");
            Add<GameHistoryHandler>("GameHistoryHandler");
            var bets = Add<BetManager>("BetManager");

            var chips = Child(ui, "Chips").transform;
            ui.m_CoinsButtons = new Button[s_TripleFunChips.Length];
            for (int i = 0; i < s_TripleFunChips.Length; i++)
            {
                int value = s_TripleFunChips[i];
                // glow starts as null and is assigned after WiredButton. The lambda captures the
                // variable rather than its value, so a click sees the Glow_ child made two lines
                // later.
                GameObject glow = null;
                ui.m_CoinsButtons[i] = WiredButton("Chip_" + value, chips, () => { bets.SetCurrentBet(value); bets.SetBetGlow(glow); });
                glow = Child(ui.m_CoinsButtons[i], "Glow_" + (i + 1));
                // Only chip 0 (value 1) starts lit.
                glow.SetActive(i == 0);
            }
            // Reads the first chip's first child, which is expected to be the Glow_1 made in the
            // loop.
            bets.DefaultLastSelectedGlow = chips.GetChild(0).GetChild(0).gameObject;

            var anim = Add<FunTripleChanceAnim>("FunTripleChanceAnim");
            anim.LeftBetTable = (RectTransform)Child(anim, "LeftBetTable").transform;
            anim.MiddleBetTable = (RectTransform)Child(anim, "MiddleBetTable").transform;
            anim.RightBetTable = (RectTransform)Child(anim, "RightBetTable").transform;
            anim.LeftTableButton = ImageButton("LeftTableButton", anim.transform);
            anim.MiddleTableButton = ImageButton("MiddleTableButton", anim.transform);
            anim.RightTableButton = ImageButton("RightTableButton", anim.transform);
            anim.CenterBallSprites = new Sprite[3];
            Add<TableUIOrderManager>("TableUIOrderManager").leftTable = anim.LeftBetTable.gameObject;

            var glows = new List<Button>();
            // Adds the ten singles Bet_0..Bet_9 only to the glow list.
            for (int d = 0; d < 10; d++) glows.Add(TripleFunSpot("Bet_" + d, anim.LeftBetTable));
            var betable = new List<Button>();
            // The 100 unnamed middle spots open betable, so the triple spots start at index 100.
            for (int n = 0; n < 100; n++) betable.Add(TripleFunSpot("", anim.MiddleBetTable));

            var triples = Add<TriplesTableController>("TriplesTableController");
            var right = anim.RightBetTable;
            triples.betButton = new Button[10];
            triples.betTable = new GameObject[10];
            triples.betHighLights = new GameObject[10];
            var tabs = Child(right, "Tabs").transform;
            for (int t = 0; t < 10; t++)
            {
                triples.betButton[t] = ImageButton("Tab_" + t, tabs);
                triples.betTable[t] = Child(right, "Table_" + t);
                // Tab t's 100 spots land at betable indexes 100 + 100t through 199 + 100t; for
                // example, tab 3 covers 400-499.
                for (int n = 0; n < 100; n++) betable.Add(TripleFunSpot("", triples.betTable[t].transform));
            }
            var arrows = new List<ArrowBets>();
            for (int i = 0; i < 21; i++)
            {
                // Indexes 0-9 make Row_0..Row_9 with IsRangeDynamic, 10-19 make Column_0..Column_9
                // with IsBottomDynamic and skipByUnitDigit, and 20 makes AllTable with IsAllBet. i
                // % 10 sets both dynamic indexes, so i = 13 sets 3 in each, with only the bottom
                // flag on.
                var arrow = Add<ArrowBets>(i < 10 ? "Row_" + i : i < 20 ? "Column_" + (i - 10) : "AllTable", right);
                arrow.updateButton = arrow.gameObject.AddComponent<Button>();
                arrow.gameObject.AddComponent<Image>();
                arrow.isRightTable = arrow.isAllSound = true;
                arrow.IsRangeDynamic = i < 10;
                arrow.rangeDynamicIndex = i % 10;
                arrow.IsBottomDynamic = arrow.skipByUnitDigit = i >= 10 && i < 20;
                arrow.bottomDynamicIndex = i % 10;
                arrow.IsAllBet = i == 20;
                arrows.Add(arrow);
            }
            triples.arrowBetsArray = arrows.ToArray();
            // UIManager and the triples controller share the same tab button array.
            ui.m_TableControllerButtons = triples.betButton;
            // [SerializeField] private, as the Inspector sets it.
            typeof(UIManager).GetField("m_BetableButtons", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(ui, betable.ToArray());
            // Puts the singles in front, so m_AllGlowBetableButtons is the 10 singles followed by
            // the 1100 spots from betable.
            glows.AddRange(betable);
            ui.m_AllGlowBetableButtons = glows.ToArray();

            ui.BetOkGlow = ImageObject("BetOkGlow", ui.transform);
            ui.PrevGlow = ImageObject("PrevGlow", ui.transform);
            ui.TakeGlow = ImageObject("TakeGlow", ui.transform);
            ui.TitleStart = ImageObject("TitleStart", ui.transform);
            ui.CenterRedStar = ImageObject("CenterRedStar", ui.transform);

            var spine = Add<SpineTripleFunController>("SpineTripleFunController");
            // Creates three-slot sprite arrays with empty entries.
            spine.m_MiddleSprite = new Sprite[3];
            spine.m_MiddleCircleGlowSprite = new Sprite[3];
            Add<StarAnim>("StarAnim").stars = new GameObject[3];
            Add<ShineStar>("ShineStar").stars = new GameObject[3];

            var result = Add<ResultPanel>("ResultPanel");
            // The result object is the ResultPanel's own object.
            ui.m_ResultObject = result.gameObject;
            var picker = Add<DatePicker>("DatePicker", result.transform);
            picker.onDatePicked.AddPersistentListener(d => DateSelected.Instance.SetSingleDate(d));
        }
    }
}
