/*
 * A clickable spot on a roulette betting table that keeps its stake in betAmount, shows it on a
 * chip stack, takes or returns coins through PlayerData and records bets in BetManager. A click
 * adds one chip of BetManager's current amount, and holding the pointer keeps adding chips. A
 * right click returns the spot's own recorded stake. Neighbour spots put one chip on each number
 * in BetValues, and special neighbour spots put one on each spot in BetAmountTargets, raising
 * those spots' stakes and chips instead of their own.
 */
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ZeroRoulette
{
    public class BetAmount : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
    {
        /// <summary>
        /// Chips now on this spot, including chips that neighbour or special spots spread here.
        /// AddBet refuses any chip that would take it past 5000.
        /// </summary>
        public float betAmount;
        public Button BetButton;
        /// <summary>
        /// Images whose alpha is set to 0.45 for hover or press and back to 0, only while a chip
        /// value is selected.
        /// </summary>
        public List<Image> BetHighligts = new List<Image>();
        /// <summary>
        /// Numbers this spot covers. A single-number spot has exactly one, which
        /// FindSingleNumberButton relies on. A neighbour spot's entries are the numbers its chips
        /// go to.
        /// </summary>
        public List<float> BetValues = new List<float>();
        /// <summary>
        /// Spots a special neighbour bet puts chips on. A spot listed twice gets two chips per
        /// placement.
        /// </summary>
        public List<BetAmount> BetAmountTargets = new List<BetAmount>();

        /// <summary>
        /// Parent for the chip stack. If left empty, Start uses the first child.
        /// </summary>
        public Transform chipsParrent;

        /// <summary>
        /// The chip stack is created on the first chip and destroyed when the stake returns to
        /// zero. Other spots may create or update it when they spread chips here.
        /// </summary>
        internal ChipsGrand currentChips;

        [Header("Neighbour Bets:")]
        public bool IsNeighbourBet;

        [Header("Special Neighbour")]
        public bool useSpecialNeighbour;

        /// <summary>
        /// Set on pointer down and cleared on pointer up. The hold loop stops once it is false.
        /// </summary>
        private bool isHolding = false;
        private Coroutine holdCoroutine;

        void Start()
        {
            // Replaces any Button assigned in the inspector with the one on this object. Without a
            // Button, no click listener is added.
            BetButton = GetComponent<Button>();

            if (BetButton == null)
            {
                Debug.LogError("No Button component found on " + gameObject.name, this);
                return;
            }

            if (chipsParrent == null)
            {
                if (transform.childCount > 0)
                {
                    chipsParrent = transform.GetChild(0);
                }
                else
                {
                    Debug.LogError("No child found for chipsParrent on " + gameObject.name, this);
                }
            }
            // A click places a single chip. The hold coroutine only starts adding after 0.25 s, so
            // a short press places just this one.
            BetButton.onClick.AddListener(OnBetButtonClicked);
        }

        private void OnBetButtonClicked()
        {
            if (ApiHandler.Instance.isExeBuild)
                UIManager.Instance.m_DemoGameMessage.text = "";

            UIManager.Instance.ResetAllWinGlows();

            if (BetManager.Instance.GetTotalBetAmount() >= 0)
            {
                UIManager.Instance.GlowBetOk(true);
            }

            // The highlight flash only shows when a chip value is selected.
            if (BetManager.Instance.currentBetAmount > 0f)
            {
                StartCoroutine(TemporaryHighlight());
            }

            if (ApiHandler.Instance.isExeBuild)
            {
                UIManager.Instance.StartCancelGlow();
            }

            UIManager.Instance.DeActiveReBet();
            // The UI resets above happen even when AddBet then refuses the bet for coins or the
            // limit.
            AddBet();
        }
        private IEnumerator TemporaryHighlight()
        {
            SetHighlightsAlpha(0.45f);
            yield return new WaitForSeconds(0.2f);
            SetHighlightsAlpha(0f);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (BetButton.interactable)
            {
                isHolding = true;
                // This shows the highlight immediately on press.
                SetHighlightsAlpha(0.45f); // ✅ Show highlight when pressed
                holdCoroutine = StartCoroutine(HoldBetCoroutine());
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            isHolding = false;
            SetHighlightsAlpha(0f); // ✅ Remove highlight when released

            if (holdCoroutine != null)
            {
                StopCoroutine(holdCoroutine);
            }
        }

        /// <summary>
        /// Repeats AddBet while held. For example, a 0.6 s hold adds chips at about 0.25, 0.40 and
        /// 0.55 s, and the Button's click on release adds one more.
        /// </summary>
        private IEnumerator HoldBetCoroutine()
        {
            // Slight delay before repeated bet placement
            yield return new WaitForSeconds(0.25f);

            while (isHolding)
            {
                // This stops repeating if betting is disabled mid-hold.
                if (!BetButton.interactable)
                    yield break;

                AddBet();
                yield return new WaitForSeconds(0.15f); // Adjust repeat speed here
            }
        }

        private void SetHighlightsAlpha(float alpha)
        {
            // With no chip value selected the alpha is left unchanged, so hover and press show
            // nothing.
            if (BetManager.Instance.currentBetAmount > 0)
            {
                foreach (Image img in BetHighligts)
                {
                    Color color = img.color;
                    color.a = alpha;
                    img.color = color;
                }
            }
        }


        private void AddBet()
        {
            // A neighbour spot with values pays one chip per number, otherwise one chip. For
            // example, 5 numbers at a chip of 10 give a totalBetCost of 50.
            int count = IsNeighbourBet && BetValues.Count > 0 ? BetValues.Count : 1;
            float totalBetCost = BetManager.Instance.currentBetAmount * count;
            // Neighbour and special spots hold no stake of their own, so the limit is checked on
            // the spots their chips go to; a target listed twice takes two chips.
            var targets = useSpecialNeighbour ? BetAmountTargets : IsNeighbourBet ? BetValues.Select(v => FindSingleNumberButton(Mathf.Approximately(v, 37f) ? "37" : ((int)v).ToString())).ToList() : new List<BetAmount>();

            // Coins are checked first, then the 5000 limit on this spot's stake plus one chip.
            // Each target's stake is also checked, plus one chip for each time it is listed. For
            // example, a target at 4990 listed twice with a chip of 10 reaches 5010 and is
            // refused.
            if (PlayerData.Instance.GetTotalCoins() < totalBetCost)
            {
                Debug.Log("Not enough coins!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }
            else if (betAmount + BetManager.Instance.currentBetAmount>5000 || targets.Any(target => target != null && target.betAmount + BetManager.Instance.currentBetAmount * targets.Count(t => t == target) > 5000))
            {
                Debug.Log("Bet limit exceeded! Maximum per bet: 5000.");
                UIManager.Instance.ShowMaxBetReached();
                return;
            }
            // Rebet is turned off once the bet has passed both checks.
            UIManager.Instance.m_RebetButton.interactable = false;
            // === Special Neighbour Bet handling ===
            if (useSpecialNeighbour)
            {
                // Each target gets one chip, so 4 targets at a chip of 5 cost 20.
                float chipPerTarget = BetManager.Instance.currentBetAmount;
                float totalSpecialBetCost = chipPerTarget * BetAmountTargets.Count;

                // The first check priced a special spot at one chip, because count is 1 unless
                // IsNeighbourBet is set, so the full cost is checked here.
                if (PlayerData.Instance.GetTotalCoins() < totalSpecialBetCost)
                {
                    Debug.Log("Not enough coins!");
                    UIManager.Instance.ShowNotEnoughCoins();
                    return;
                }

                // The whole cost is recorded against this spot, while the chips sit on the
                // targets. BackBetAmount later splits it back across them.
                BetManager.Instance.UpdateBetAmount(this, totalSpecialBetCost);
                // ✅ Play sound only if a valid bet is placed
                SoundManager.Instance.PlayBetSound();

                foreach (var target in BetAmountTargets)
                {
                    if (target == null) continue;

                    // The target's stake rises while this spot's own betAmount stays unchanged.
                    target.betAmount += chipPerTarget;

                    if (target.currentChips == null)
                    {
                        target.currentChips = Instantiate(UIManager.Instance.chipsPrefab, target.chipsParrent);
                    }

                    target.currentChips.chipsValueText.text = target.betAmount.ToString();

                    string debug = string.Join(", ", target.BetValues);
                }

                // Coins are taken after every target is updated, then the shown total is
                // refreshed.
                PlayerData.Instance.SubtractCoins(totalSpecialBetCost);
                UIManager.Instance.SetTotalBetPlacedValue();

                // The return skips the normal placement below.
                BetManager.Instance.SetLastSelectedBet(this);
                return;
            }

            // === Normal logic below ===
            if (BetManager.Instance.currentBetAmount > 0)
            {
                // With a chip value of zero, nothing is placed or charged.
                SoundManager.Instance.PlayBetSound();
                if (BetValues.Count > 0)
                {
                    // A neighbour spot records its full multi-number cost; a plain spot records
                    // one chip.
                    float cost = IsNeighbourBet ? totalBetCost : BetManager.Instance.currentBetAmount;
                    BetManager.Instance.UpdateBetAmount(this, cost);
                }

                PlayerData.Instance.SubtractCoins(totalBetCost);

                if (!IsNeighbourBet)
                {
                    // Only plain spots add to their own stake; neighbour chips go to their numbers
                    // just below.
                    betAmount += BetManager.Instance.currentBetAmount;
                }

                if (IsNeighbourBet)
                    DistributeChipsToNeighbourNumbers(BetManager.Instance.currentBetAmount);
                // For neighbour and special spots this only refreshes the total.
                SetCurrentBetAmountOnChips();
                BetManager.Instance.SetLastSelectedBet(this);
            }
        }

        /// <summary>
        /// A negative stake reads as 0.
        /// </summary>
        private float GetBetValue()
        {
            if (betAmount > 0)
                return betAmount;
            return 0;
        }

        /// <summary>
        /// Creates the chip stack on first use and writes betAmount as its label. The shown total
        /// is refreshed in both branches.
        /// </summary>
        public void SetCurrentBetAmountOnChips()
        {
            // Neighbour and special spots show their chips on their targets, not on themselves.
            if (IsNeighbourBet || useSpecialNeighbour)
            {
                UIManager.Instance.SetTotalBetPlacedValue();
                return;
            }

            if (currentChips == null)
            {
                currentChips = Instantiate(UIManager.Instance.chipsPrefab, chipsParrent);
            }

            currentChips.chipsValueText.text = betAmount.ToString();
            UIManager.Instance.SetTotalBetPlacedValue();
        }


        /// <summary>
        /// Adds chipPerNumber to each listed number's spot. Numbers with no matching spot are
        /// logged and skipped.
        /// </summary>
        private void DistributeChipsToNeighbourNumbers(float chipPerNumber)
        {
            if (BetValues == null || BetValues.Count == 0)
            {
                Debug.LogWarning($"⚠️ Neighbour bet {gameObject.name} has no BetValues.");
                return;
            }

            foreach (float number in BetValues)
            {
                // Values are floats, so 37 is compared approximately and the rest are truncated,
                // for example 17.9 becomes "17".
                string label = Mathf.Approximately(number, 37f) ? "37" : ((int)number).ToString();

                BetAmount target = FindSingleNumberButton(label);
                if (target == null)
                {
                    Debug.LogWarning($"❌ No number button found for value {label}");
                    continue;
                }

                target.betAmount += chipPerNumber;

                if (target.currentChips == null)
                {
                    target.currentChips = Instantiate(UIManager.Instance.chipsPrefab, target.chipsParrent);
                }

                target.currentChips.chipsValueText.text = target.betAmount.ToString();
            }
        }

        /// <summary>
        /// Re-places a neighbour bet's chips on its numbers without taking coins or touching
        /// BetManager here.
        /// </summary>
        public void ApplyPreviousNeighbourBet(float chipPerNumber)
        {
            if (!IsNeighbourBet)
            {
                Debug.LogWarning($"⚠️ ApplyPreviousNeighbourBet called on a non-neighbour button: {this.gameObject.name}");
                return;
            }

            DistributeChipsToNeighbourNumbers(chipPerNumber);
            UIManager.Instance.SetTotalBetPlacedValue();
        }


        /// <summary>
        /// Scans m_BetableButtons and returns the first single-number spot whose label matches, or
        /// null. Each call walks the whole list.
        /// </summary>
        private BetAmount FindSingleNumberButton(string label)
        {
            foreach (var button in UIManager.Instance.m_BetableButtons)
            {
                BetAmount betAmount = button.GetComponent<BetAmount>();
                if (betAmount == null) continue;
                if (betAmount.IsNeighbourBet) continue;
                // Spots that cover more than one number, such as splits, are not single-number
                // spots.
                if (betAmount.BetValues.Count != 1) continue;

                float val = betAmount.BetValues[0];
                string valStr = Mathf.Approximately(val, 37f) ? "37" : ((int)val).ToString();

                if (valStr == label)
                    return betAmount;
            }

            return null;
        }

        /// <summary>
        /// The stack is destroyed only when the amount is exactly zero. A float that lands near
        /// zero keeps a chip showing, and a stack that is already null throws here. Neighbour and
        /// special spots hold no stake of their own: it comes off the spots their chips went to.
        /// </summary>
        public void BackBetAmount(float betAmount, bool addCoins)
        {
            // The refund is paid once here, and the amount is split evenly over the targets with
            // addCoins false. For example, 50 over 5 targets takes 10 off each.
            if (IsNeighbourBet || useSpecialNeighbour)
            {
                if (addCoins)
                    PlayerData.Instance.AddCoins(betAmount);
                // Targets are rebuilt with the same lookup as AddBet so the shares reach the same
                // spots. Null targets still count in the divisor.
                var targets = useSpecialNeighbour ? BetAmountTargets : BetValues.Select(v => FindSingleNumberButton(Mathf.Approximately(v, 37f) ? "37" : ((int)v).ToString())).ToList();
                foreach (var target in targets)
                    target?.BackBetAmount(betAmount / targets.Count, false);
                UIManager.Instance.SetTotalBetPlacedValue();
                return;
            }
            this.betAmount -= betAmount;
            if (addCoins)
                PlayerData.Instance.AddCoins(betAmount);

            if (this.betAmount == 0)
            {
                Destroy(currentChips.gameObject);
            }
            else
            {
                // A nonzero stake keeps the stack and rewrites its label.
                SetCurrentBetAmountOnChips();
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (BetButton.interactable)
                SetHighlightsAlpha(0.45f);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            // The highlight stays while the pointer is held, even if it leaves the spot.
            if (!isHolding)
                SetHighlightsAlpha(0f);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // A right click clears this spot. Left clicks are handled by the Button's onClick
            // listener.
            if (eventData.button == PointerEventData.InputButton.Right)
            {
                ClearBetAmount();
                return; 
            }

            if (eventData.button == PointerEventData.InputButton.Left)
            {
                return; 
            }
        }


        private void ClearBetAmount()
        {
            // Neighbour spots cannot be cleared by right click.
            if (IsNeighbourBet)
                return;


            // This only acts when the spot holds chips and betting is still open.
            if (betAmount > 0)
            {
                // Refund coins
                if (BetButton.interactable)
                {
                    // Only this spot's own stake is refunded; chips that a neighbour or special
                    // spot spread here stay with it.
                    float stake = BetManager.Instance.playerBets.Where(b => b.bet == this).Sum(b => b.amount);
                    // Sums every BetManager entry for this spot, so entries of 10 and 25 refund
                    // 35.
                    PlayerData.Instance.AddCoins(stake);

                    // The entries are removed after summing, so the refund matches what was
                    // removed.
                    BetManager.Instance.playerBets.RemoveAll(b => b.bet == this);

                    // Reset betAmount and destroy the currentChips
                    betAmount -= stake;
                    // The stack is nulled so the next chip recreates it. Chips from neighbour
                    // spots keep a nonzero stake showing.
                    if (betAmount == 0 && currentChips != null)
                    {
                        Destroy(currentChips.gameObject);
                        currentChips = null;
                    }
                    else if (betAmount != 0)
                        SetCurrentBetAmountOnChips();

                    UIManager.Instance.SetTotalBetPlacedValue();

                    SoundManager.Instance.PlayButtonClickSound();

                    // Once no bets remain, the bet and cancel glows are turned off.
                    if (BetManager.Instance.GetTotalBetAmount()<=0)
                    {
                        UIManager.Instance.GlowBetOk(false);
                        UIManager.Instance.StopCancelGlow();
                    }
                    Debug.Log($"Cleared bet for {gameObject.name}. Total remaining bets: {BetManager.Instance.GetTotalBetAmount()}");
                }
            }
        }
    }
}
