/*
 * Builds the Fun Target scene in code: an API handler with a booster label, the managers, ten
 * board spots, eight chips, result and info panels, a socket binder and a hover highlighter. Two
 * named placeholder sprites, red and green, are shared by BetManager, every spot image and
 * HoverHighlight, so all of them refer to the same two objects. Non-public fields are filled
 * through the local Set helper. Three SocketUIBinder handler fields are passed to
 * Player.LeaveEmpty before any object is built.
 */
using System.Reflection;
using FunTarget;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        static readonly float[] s_FunTargetChips = { 1, 5, 10, 50, 100, 500, 1000, 5000 };

        /// <summary>
        /// Fun Target: numbers 0-9 on the board "Board/Bet1".."Board/Bet9" and "Board/Bet10" (the
        /// zero spot, as BetManager reads name % 10), chips "Chips/Bet1".."Chips/Bet5000".
        /// </summary>
        static void FunTarget()
        {
            // Looks up only non-public instance fields on the owner's runtime type. A public or
            // missing name makes GetField return null, and SetValue then throws a
            // NullReferenceException.
            void Set(object owner, string field, object value) =>
                owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(owner, value);
            GameObject WithImage(string name, Transform parent) => Add<Image>(name, parent).gameObject;

            // Only apiHandlerTarget is assigned below; these three fields are named to
            // Player.LeaveEmpty instead.
            Player.LeaveEmpty(typeof(SocketUIBinder), nameof(SocketUIBinder.apiHandlerRoulette));
            Player.LeaveEmpty(typeof(SocketUIBinder), nameof(SocketUIBinder.apiHandlerTripleChance));
            Player.LeaveEmpty(typeof(SocketUIBinder), nameof(SocketUIBinder.apiHandlerFunAB));

            var api = Add<ApiHandler>("ApiHandler");
            api.isExeBuild = true;
            api.m_BoosterObject = Child(api, "Booster");
            api.m_BoosterText = Add<TMPro.TextMeshProUGUI>("BoosterText", api.m_BoosterObject.transform);
            var ui = Add<UIManager>("UIManager");
            ui.mainMenuScence = "MainMenu";
            var bets = Add<BetManager>("BetManager");
            Add<PlayerData>("PlayerData");
            Add<SoundManager>("SoundManager");
            Add<GameHistoryHandler>("GameHistoryHandler");
            Add<SpineFunTargetControlle>("SpineFunTargetControlle");
            Add<FunTargetAnim>("FunTargetAnim").CenterBallSprites = new Sprite[10];
            Add<FunTargetWheel>("FunTargetWheel");
            Add<FunTargetTitleGlow>("FunTargetTitleGlow");
            foreach (var glow in new[] { "BetOkGlow", "PrevGlow", "TakeGlow", "CancelGlow" })
                typeof(UIManager).GetField(glow).SetValue(ui, WithImage(glow, ui.transform));

            // Creates two texture-less sprites that are told apart only by the names set next.
            Sprite red = Sprite.Create(null, default, default), green = Sprite.Create(null, default, default);
            red.name = "redBetSprite";
            green.name = "greenBetSprite";
            bets.redBetSprite = red;
            bets.greenBetSprite = green;
            var board = Child(ui, "Board");
            bets.allBetButtons = new System.Collections.Generic.List<BetAmount>();
            ui.m_BetableButtons = new Button[10];
            // Spot i is named Bet(i+1), so indexes 0-8 are Bet1..Bet9 and index 9 is Bet10. Each
            // spot starts with the red sprite.
            for (int i = 0; i < 10; i++)
            {
                var spot = Add<Button>("Bet" + (i + 1), board.transform);
                spot.gameObject.AddComponent<Image>().sprite = red;
                var amount = spot.gameObject.AddComponent<BetAmount>();
                amount.BetButton = spot;
                // Adds each spot at the same index in allBetButtons and m_BetableButtons, so both
                // lists keep board order.
                bets.allBetButtons.Add(amount);
                ui.m_BetableButtons[i] = spot;
            }
            var chips = Child(ui, "Chips");
            ui.m_CoinsButtons = new Button[s_FunTargetChips.Length];
            for (int i = 0; i < s_FunTargetChips.Length; i++)
            {
                float value = s_FunTargetChips[i];
                var chip = WiredButton("Bet" + value, chips.transform, () => bets.SetCurrentBet(value));
                // In this scene each chip's own object serves as its glow, and the first chip's
                // object becomes the default.
                chip.onClick.AddPersistentListener(() => bets.SetBetGlow(chip.gameObject));
                ui.m_CoinsButtons[i] = chip;
            }
            bets.DefaultLastSelectedGlow = ui.m_CoinsButtons[0].gameObject;

            var results = Add<ResultPanel>("ResultPanel");
            // The result object is the ResultPanel's own object, not a holder above it.
            ui.m_ResultObject = results.gameObject;
            var picker = Add<DatePicker>("DatePicker", results.transform);
            picker.onDatePicked.AddPersistentListener(d => DateSelected.Instance.SetSingleDate(d));
            var info = Add<InfoPanel>("InfoPanel");
            // The two tab buttons are non-public InfoPanel fields, so they are set through Set.
            Set(info, "m_GameHistory", WithImage("GameHistoryTab", info.transform).AddComponent<Button>());
            Set(info, "m_ResultDetails", WithImage("ResultDetailsTab", info.transform).AddComponent<Button>());

            var binder = Add<SocketUIBinder>("SocketUIBinder");
            // A single label serves as both the binder's timerText and UIManager's m_TimerText.
            binder.timerText = ui.m_TimerText = Add<TMPro.TextMeshProUGUI>("m_TimerText", ui.transform);
            binder.apiHandlerTarget = api;
            var hover = Add<HoverHighlight>("HoverHighlight");
            // HoverHighlight receives the same button array and sprite objects that UIManager and
            // BetManager hold.
            Set(hover, "m_BetableButtons", ui.m_BetableButtons);
            Set(hover, "redSprite", red);
            Set(hover, "greenSprite", green);
        }
    }
}
