/*
 * Builds the FunAB game scene in code: an API handler, the managers, a card shuffler filled with
 * named placeholder sprites, an inactive template holder, a table of 24 bet spots, a row of 8 chip
 * buttons, and a result panel with a date picker. Spots and chips are joined to one BetsToTarget,
 * UIManager and BetManager through persistent click listeners. The spot loop must run before
 * indexes 22 and 23 are read, and the chip loop must run before the defaults read the first chip
 * and its first child.
 */
using System.Collections.Generic;
using System.Linq;
using FunAB;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>The 24 spots as BetManager.GetBetIdentifiersFromName names them, in
        /// UIManager.FilterWinGlow's order (its glowObjects index).</summary>
        internal static readonly string[] s_FunABSpots =
        {
            "AceTarget", "TwoTarget", "ThreeTarget", "FourTarget", "FiveTarget", "SixTarget", "SevenTarget",
            "EightTarget", "NineTarget", "TenTarget", "JackTarget", "QueenTarget", "KingTarget",
            "HeartTarget", "DiamondTarget", "SpadeTarget", "ClubTarget", "DiamondHeartTarget", "SpadeClubTarget",
            "A-6Target", "7Target", "8-KTarget", "AndarTarget", "BaharTarget",
        };

        /// <summary>
        /// Chip values in button order. Index 0 (10) is the chip whose glow starts on and which
        /// becomes the default selection.
        /// </summary>
        static readonly float[] s_FunABChips = { 10, 25, 50, 100, 500, 1000, 5000, 10000 };

        /// <summary>
        /// A sprite with no texture, only a name, used to fill the sprite lists below.
        /// </summary>
        static Sprite NamedSprite(string name) => new Sprite { name = name };

        static void FunAB()
        {
            var api = Add<ApiHandler>("ApiHandler");
            api.isExeBuild = true;
            var ui = Add<UIManager>("UIManager");
            ui.mainMenuScence = "MainMenu";
            ui.BetOkGlow = Add<Image>("BetOkGlow", ui.transform).gameObject;
            ui.PrevGlow = Add<Image>("PrevGlow", ui.transform).gameObject;
            ui.TakeGlow = Add<Image>("TakeGlow", ui.transform).gameObject;
            var bets = Add<BetManager>("BetManager");
            Add<PlayerData>("PlayerData");
            Add<SoundManager>("SoundManager");
            Add<GameHistoryHandler>("GameHistoryHandler");
            Add<BetHover>("BetHover");

            var shuffle = Add<CardShuffle>("CardShuffle");
            // Makes 52 faces in letter-major order: ranks 1 to 13 for each of the four letters, so
            // index 0 is "f_1", index 13 is "c_1" and index 51 is "l_13".
            shuffle.CardValue = "fckl".SelectMany(c => Enumerable.Range(1, 13).Select(n => NamedSprite(c + "_" + n))).ToList();
            shuffle.RandomCards = Enumerable.Range(1, 4).Select(i => NamedSprite("Shuffle" + i)).ToList();
            shuffle.characterAnima1 = new List<Sprite> { NamedSprite("AndarDealer") };
            shuffle.characterAnima2 = new List<Sprite> { NamedSprite("BaharDealer") };

            // Held by the scene inactive, as templates: Instantiate clones them active.
            var templates = Child(ui, "Templates");
            templates.SetActive(false);
            ui.chipsPrefab = Add<Image>("Chip", templates.transform).gameObject.AddComponent<ChipsGrand>();

            var target = Add<BetsToTarget>("BetsToTarget");
            var table = Child(ui, "Table");
            ui.m_BetableButtons = new Button[s_FunABSpots.Length];
            ui.glowObjects = new GameObject[s_FunABSpots.Length];
            ui.allBetAmounts = new List<BetAmount>();
            // Builds each spot's BetAmount, Button and inactive WinGlow child at the same index i
            // in m_BetableButtons, glowObjects and allBetAmounts, so all three follow s_FunABSpots
            // order.
            for (int i = 0; i < s_FunABSpots.Length; i++)
            {
                var spot = Add<Image>(s_FunABSpots[i], table.transform).gameObject;
                var amount = spot.AddComponent<BetAmount>();
                var button = amount.BetButton = ui.m_BetableButtons[i] = spot.AddComponent<Button>();
                // The button variable is declared inside the loop, so each lambda captures its own
                // spot's button.
                button.onClick.AddPersistentListener(() => target.OnBetTargetSelected(button));
                // Only the last two spots set these flags; every other spot has both false.
                amount.isAndar = spot.name == "AndarTarget";
                amount.isBahar = spot.name == "BaharTarget";
                ui.allBetAmounts.Add(amount);
                ui.glowObjects[i] = Add<Image>("WinGlow", spot.transform).gameObject;
                ui.glowObjects[i].SetActive(false);
            }
            // Indexes 22 and 23 are "AndarTarget" and "BaharTarget" in s_FunABSpots, so reordering
            // that array means changing these indexes too.
            ui.m_AndarButton = ui.m_BetableButtons[22];
            ui.m_BaharButton = ui.m_BetableButtons[23];

            var chips = Child(ui, "Chips");
            ui.m_CoinsButtons = new Button[s_FunABChips.Length];
            target.betPrefabs = new List<GameObject>();
            for (int i = 0; i < s_FunABChips.Length; i++)
            {
                // Copies the value into a loop-body local so each chip's listener keeps its own
                // value; for example, the fourth chip passes 100.
                float value = s_FunABChips[i];
                var glow = new GameObject("BetGlow" + value);
                var chip = WiredButton("Bet" + value, chips.transform, () => bets.SetCurrentBet(value));
                // These three listeners are added after the one given to WiredButton. They move
                // the glow, scale the chip and then report the chip button to BetsToTarget.
                chip.onClick.AddPersistentListener(() => bets.SetBetGlow(glow));
                chip.onClick.AddPersistentListener(() => bets.ScaleSelectedBet(chip.gameObject));
                chip.onClick.AddPersistentListener(() => target.OnBetTargetSelected(chip));
                glow.transform.SetParent(chip.transform, false);
                // Only the first chip starts with its glow shown, which matches the defaults set
                // after the loop.
                glow.SetActive(i == 0);
                ui.m_CoinsButtons[i] = chip;
                // Adds a separate same-named image under the inactive holder for each chip, in
                // chip order, rather than the chip buttons themselves.
                target.betPrefabs.Add(Add<Image>(chip.name, templates.transform).gameObject);
            }
            bets.DefaultLastSelected = target.DefaultTarget = ui.m_CoinsButtons[0].gameObject;
            // Reads the first chip's first child, which is expected to be the BetGlow object
            // parented to it in the loop.
            bets.DefaultLastSelectedGlow = ui.m_CoinsButtons[0].transform.GetChild(0).gameObject;

            ui.m_ResultObject = Child(ui, "m_ResultObject");
            var results = Add<ResultPanel>("ResultPanel", ui.m_ResultObject.transform);
            var picker = Add<DatePicker>("DatePicker", results.transform);
            // Forwards each picked date to DateSelected's single-date setter.
            picker.onDatePicked.AddPersistentListener(d => DateSelected.Instance.SetSingleDate(d));
        }
    }
}
