/*
 * Builds the Lucky Card 16 scene in code: the managers with their glows, 16 card spots and 8 group
 * spots on one table, eight chips, a two-part roulette, and result and info panels with five date
 * pickers. The local functions are declared at the end but called throughout. Spot also appends
 * each new button to the spots list, so m_BetableButtons holds the 16 cards followed by the 8
 * groups, 24 in all. Group spots find their cards by a character in each card's name, which ties
 * them to the naming in the card loop.
 */
using System.Collections.Generic;
using Lucky16Cards;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        static readonly float[] s_Lucky16Chips = { 5, 10, 20, 50, 100, 500, 1000, 5000 };

        /// <summary>Lucky Card 16: two wheels (rank outside, suit inside), 16 card spots and 8 group spots.</summary>
        static void Lucky16Cards()
        {
            Add<ApiHandler>("ApiHandler").isExeBuild = true;
            var ui = Add<UIManager>("UIManager");
            ui.mainMenuScence = "MainMenu";
            ui.isExeTimer = true;
            ui.BetOkGlow = Add<Image>("BetOkGlow", ui.transform).gameObject;
            ui.CancelGlow = Add<Image>("CancelGlow", ui.transform).gameObject;
            ui.PrevGlow = Add<Image>("PrevGlow", ui.transform).gameObject;
            ui.TakeGlow = Add<Image>("TakeGlow", ui.transform).gameObject;

            var bets = Add<BetManager>("BetManager");
            var table = Child(ui, "Table").transform;
            var spots = new List<Button>();
            var cards = new List<BetAmount>();
            foreach (char rank in "AJQK")
                foreach (char suit in "SHDC")
                    cards.Add(Spot("Card" + rank + suit));
            // Group spots stake the four cards of a rank or of a suit.
            foreach (var (prefix, letters, index) in new[] { ("Rank", "AJQK", 4), ("Suit", "SHDC", 5) })
                foreach (char letter in letters)
                {
                    // Groups are named RankA, RankJ, RankQ, RankK, then SuitS, SuitH, SuitD,
                    // SuitC.
                    var group = Spot(prefix + letter);
                    group.isSpecialBet = true;
                    // index picks which name character is compared; in "CardJH" the rank is at 4
                    // and the suit at 5. So RankJ gets CardJS, CardJH, CardJD and CardJC, and
                    // SuitH gets CardAH, CardJH, CardQH and CardKH.
                    group.specialBetTargets = cards.FindAll(c => c.name[index] == letter).ToArray();
                }
            ui.m_BetableButtons = spots.ToArray();
            // Keys 1-9 and 0 bet on the first ten cards.
            bets.allBetButtons = cards.GetRange(0, 10);

            var chips = Child(ui, "Chips").transform;
            ui.m_CoinsButtons = new Button[s_Lucky16Chips.Length];
            for (int i = 0; i < s_Lucky16Chips.Length; i++)
            {
                float value = s_Lucky16Chips[i];
                var chip = WiredButton("Chip" + value, chips, () => bets.SetCurrentBet(value));
                // Each chip's glow is its child named Glow, and none is activated here.
                var glow = Child(chip, "Glow");
                chip.onClick.AddPersistentListener(() => bets.SetBetGlow(glow));
                ui.m_CoinsButtons[i] = chip;
                // The first chip's glow (value 5) is the default.
                if (i == 0) bets.DefaultLastSelectedGlow = glow;
            }

            var roulette = Add<Roulette>("Roulette");
            // Out and In are separate child objects, each with a Rigidbody2D.
            roulette.Out = Add<Rigidbody2D>("Out", roulette.transform).gameObject;
            roulette.In = Add<Rigidbody2D>("In", roulette.transform).gameObject;
            // Sprite slots are filled with empty arrays: 6 booster sprites here, 16 center ball
            // sprites and 5 history booster sprites below.
            roulette.m_BossterSprites = new Sprite[6];
            Add<FunTargetAnim>("FunTargetAnim").CenterBallSprites = new Sprite[16];
            Add<GameHistoryHandler>("GameHistoryHandler").boosterSprites = new List<Sprite>(new Sprite[5]);
            Add<PlayerData>("PlayerData");
            Add<SoundManager>("SoundManager");

            // The result panel and the info panel sit under the objects UIManager opens and closes.
            ui.m_ResultObject = Child(ui, "ResultObject");
            var results = Add<ResultPanel>("ResultPanel", ui.m_ResultObject.transform);
            // Picker makes a named DatePicker and adds a persistent listener; this one sends dates
            // to the single-date setter.
            Picker("ResultDate", results.transform, d => DateSelected.Instance.SetSingleDate(d));

            ui.m_InfoGameObject = Child(ui, "InfoObject");
            var info = Add<InfoPanel>("InfoPanel", ui.m_InfoGameObject.transform);
            // The InfoPanel sits under m_InfoGameObject and is also given directly to UIManager.
            ui.infoPanel = info;
            SetField(info, "m_GameHistory", TabButton("HistoryTab", info.transform));
            SetField(info, "m_ResultDetails", TabButton("ReportTab", info.transform));
            var history = Child(info, "GameHistory");
            var report = Child(info, "ResultDetails");
            SetField(info, "GameHistory", history);
            SetField(info, "ResultDetails", report);
            SetField(info, "reportDetailsContentParent", Child(report.transform, "ReportContent").transform);
            var rows = Child(history.transform, "HistoryRows").transform;
            SetField(info, "gameHistoryContentParent", rows);
            // Adds ten GameHistoryData rows, Ticket1..Ticket10, under HistoryRows, each with its
            // own selectButton.
            for (int i = 1; i <= 10; i++)
            {
                var row = Add<GameHistoryData>("Ticket" + i, rows);
                row.selectButton = TabButton("selectButton", row.transform);
            }
            // The report row template sits under an inactive holder, as a prefab outside the canvas.
            var templates = Child(info, "Templates");
            templates.SetActive(false);
            SetField(info, "reportDetailsItemPrefab", Add<ReportDetailsData>("ReportRow", templates.transform).gameObject);
            // The four pickers send the from and to dates for history and report to four separate
            // DateSelected setters.
            Picker("HistoryFrom", history.transform, d => DateSelected.Instance.SetHistoryFromDate(d));
            Picker("HistoryTo", history.transform, d => DateSelected.Instance.SetHistoryToDate(d));
            Picker("ReportFrom", report.transform, d => DateSelected.Instance.SetReportFromDate(d));
            Picker("ReportTo", report.transform, d => DateSelected.Instance.SetReportToDate(d));

            // Local functions can be called before their declaration. Spot uses table and spots,
            // both of which are assigned before the first call.
            BetAmount Spot(string name)
            {
                var spot = Add<BetAmount>(name, table);
                spot.gameObject.AddComponent<Image>();
                spots.Add(spot.gameObject.AddComponent<Button>());
                return spot;
            }

            Button TabButton(string name, Transform parent)
            {
                var button = Add<Button>(name, parent);
                button.gameObject.AddComponent<Image>();
                return button;
            }

            void Picker(string name, Transform parent, UnityEngine.Events.UnityAction<System.DateTime> call) =>
                Add<DatePicker>(name, parent).onDatePicked.AddPersistentListener(call);

            // Looks up only non-public instance fields. A public or misspelled name makes GetField
            // return null, and SetValue then throws.
            void SetField(object owner, string field, object value) =>
                owner.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(owner, value);
        }
    }
}
