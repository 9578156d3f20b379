/*
 * Turns one spot on the roulette table into a holder for a stake. A click, or holding the pointer
 * down, adds BetManager.currentBetAmount to betAmount, takes those coins from PlayerData and
 * records the stake in BetManager.playerBets. A right click refunds the stake and clears it. The
 * first stake creates a chip under chipsParrent that shows betAmount, and BetManager calls
 * BackBetAmount to shrink or refund it. Pointer enter, exit and press change the alpha of the
 * BetHighligts images, and isHolding keeps them lit while the pointer stays down. BetButton must
 * be assigned before Start, because Start wires the click handler to it.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace FunRoulette
{
    public class BetAmount : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
    {
        [Header("Bet Value")]
        public List<Image> BetHighligts = new List<Image>();
        /// <summary>
        /// These are the numbers this spot covers. They are copied into BetData.betValues when the
        /// spot first enters playerBets, and BetManager splits the stake evenly across them when it
        /// submits.
        /// </summary>
        public List<float> BetValues = new List<float>();
        /// <summary>
        /// This is the running total staked on this spot. AddBet, BackBetAmount, BetManager.Rebet,
        /// BetManager.SetPreviousBetData and ClearBetAmount all change it, and the chip text shows
        /// it.
        /// </summary>
        public float betAmount = 0f;
        public Button BetButton;
        public Transform chipsParrent;

        /// <summary>
        /// This stays null until the first stake creates the chip from UIManager.chipsPrefab.
        /// </summary>
        internal ChipsGrand currentChips;
        bool isHolding = false;
        Coroutine holdCoroutine;

        // Start is called once before the first execution of Update after the MonoBehaviour is created
        void Start()
        {
            BetButton.onClick.AddListener(OnBetButtonClicked);
        }

        /// <summary>
        /// This runs on every BetButton click. It resets the message and glow state first, then
        /// places one stake through AddBet. The rebet button is turned off on every click, whether
        /// or not AddBet then accepts the stake.
        /// </summary>
        private void OnBetButtonClicked()
        {
            if(ApiHandler.Instance.isExeBuild)
            {
                UIManager.Instance.m_DemoGameMessage.text = "";
            }
            UIManager.Instance.ResetAllWinGlows();
            if (BetManager.Instance.GetTotalBetAmount() >= 0)
            {
                UIManager.Instance.GlowBetOk(true);
            }
            if(BetManager.Instance.currentBetAmount > 0)
            {
                StartCoroutine(TemporaryHighlight());
            }

            if (ApiHandler.Instance.isExeBuild)
            {
                UIManager.Instance.StartCancelGlow();
            }
            UIManager.Instance.DeActiveReBet();

            AddBet();
           
        }

        /// <summary>
        /// The 0.2 s flash only shows while a chip value above 0 is selected, because
        /// SetHighlightsAlpha skips otherwise.
        /// </summary>
        IEnumerator TemporaryHighlight()
        {
            SetHighlightsAlpha(1f); // Show the highlight
            yield return new WaitForSeconds(0.2f); // Wait for 0.2s
            SetHighlightsAlpha(0f); // Hide the highlight
        }

        /// <summary>
        /// Repeat betting starts only while BetButton is interactable. The Button still fires
        /// onClick when the pointer is released over it, so a long hold ends with one more stake
        /// through OnBetButtonClicked after the repeated ones.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {

            if (BetButton.interactable)
            {
                isHolding = true;
                SetHighlightsAlpha(1f);
                holdCoroutine = StartCoroutine(HoldBetCoroutine());
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            isHolding = false;
            SetHighlightsAlpha(0f); // Hide highlight on release
            // StopCoroutine ends the loop at once. Clearing isHolding alone would end it only
            // after the current wait.
            if (holdCoroutine != null)
            {
                StopCoroutine(holdCoroutine);
            }
        }

        /// <summary>
        /// After a 0.25 s delay this places one stake every 0.15 s while isHolding stays true. For
        /// example, holding for 0.6 s places stakes at about 0.25, 0.40 and 0.55 s, and the click
        /// on release adds one more.
        /// </summary>
        private IEnumerator HoldBetCoroutine()
        {
            // **Wait for 0.25s before starting bet increment**
            yield return new WaitForSeconds(0.25f);

            while (isHolding)
            {
                if (!BetButton.interactable) yield break; // Stop if coins run out

                AddBet();
                yield return new WaitForSeconds(0.15f); // Hold speed: bet every 0.15 sec
            }
        }

        /// <summary>
        /// Only the alpha channel is changed, so each image keeps its colour. Nothing happens at
        /// all when the selected chip value is 0 or below.
        /// </summary>
        private void SetHighlightsAlpha(float alpha)
        {
            if (BetManager.Instance.currentBetAmount > 0)
            {
                foreach (var highlight in BetHighligts)
                {
                    Color color = highlight.color;
                    color.a = alpha;
                    highlight.color = color;
                }
            }
        }

        /// <summary>
        /// The checks run in this order: enough coins, then the per-spot cap of 5000, then a chip
        /// value above 0. For example, betAmount 4990 with a chip of 10 reaches exactly 5000 and is
        /// allowed. A chip of 20 would give 5010, so it is refused with the max-bet message and
        /// nothing changes.
        /// </summary>
        private void AddBet()
        {
            if (PlayerData.Instance.GetTotalCoins() < BetManager.Instance.currentBetAmount)
            {
                Debug.Log("Not enough coins!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }
            if (betAmount+ BetManager.Instance.currentBetAmount > 5000)
            {
                Debug.Log("Bet limit exceeded! Maximum per bet: 5000.");
                UIManager.Instance.ShowMaxBetReached();
                return; // Stop bet from increasing
            }
            if (BetManager.Instance.currentBetAmount > 0)
            {
                SoundManager.Instance.PlayBetSound();

                GetBetValue();
                // Only spots with at least one covered number get an entry in playerBets. The coin
                // deduction and betAmount update below run either way.
                if (BetValues.Count > 0)
                {
                    BetManager.Instance.UpdateBetAmount(this, BetManager.Instance.currentBetAmount);

                }
                PlayerData.Instance.SubtractCoins(BetManager.Instance.currentBetAmount);
                betAmount = betAmount + BetManager.Instance.currentBetAmount;
                SetCurrentBetAmountOnChips();
                // The spot is remembered so that BetManager.CancelSpecificBet refunds the spot
                // staked most recently.
                BetManager.Instance.SetLastSelectedBet(this);
            }

        }
        float GetBetValue()
        {
            if (betAmount > 0)
            {
                return betAmount;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// The chip is created under chipsParrent on first use only. Later calls just rewrite its
        /// text, then the total display is refreshed.
        /// </summary>
        public void SetCurrentBetAmountOnChips()
        {
            if (currentChips == null)
            {
                currentChips = Instantiate(UIManager.Instance.chipsPrefab, chipsParrent);
            }
           
            currentChips.chipsValueText.text = betAmount.ToString();
            UIManager.Instance.SetTotalBetPlacedValue(); 

        }

        /// <summary>
        /// The parameter hides the field, so this.betAmount is the spot total. A negative amount
        /// raises the total, which is how BetManager.DoubleBet adds stake. The chip is destroyed
        /// only when the total lands exactly on 0; otherwise its text is redrawn.
        /// </summary>
        public void BackBetAmount(float betAmount, bool addCoins)
        {
            this.betAmount -= betAmount;
            if (addCoins)
            {
                PlayerData.Instance.AddCoins(betAmount);
            }
          
            if (this.betAmount == 0)
            {
                Destroy(currentChips.gameObject);
            }
            else
            {
                SetCurrentBetAmountOnChips();
            }
           
        }
        public void OnPointerEnter(PointerEventData eventData)
        {
            if (BetButton.interactable)
            {
                SetHighlightsAlpha(1f);
                if(ApiHandler.Instance.isExeBuild)
                {
                    BetManager.Instance.HoverMessageBox(this.gameObject);
                }
               
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (!isHolding) // Only hide if not holding
            {
                SetHighlightsAlpha(0f);
            }
            if (ApiHandler.Instance.isExeBuild)
            {
                UIManager.Instance.m_BottomMessageBox.text = "";
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Right) // Right-click to clear bet
            {
                ClearBetAmount();
            }
            else if (eventData.button == PointerEventData.InputButton.Left) // Left-click is handled in OnBetButtonClicked
            {
                // Left-click functionality is already handled in OnBetButtonClicked()
            }
        }
        /// <summary>
        /// The whole stake is refunded only when something is staked and the button is
        /// interactable. The spot's BetData is removed so that GetTotalBetAmount matches the stakes
        /// left. Once no stake remains, the bet-ok and cancel glows stop.
        /// </summary>
        private void ClearBetAmount()
        {
            if (betAmount > 0 && BetButton.interactable)
            {
                // Refund the bet amount to the player
                PlayerData.Instance.AddCoins(betAmount);

                // Remove the bet from BetManager
                BetManager.Instance.playerBets.RemoveAll(b => b.bet == this);

                // Reset bet amount
                betAmount = 0;

                // Destroy the chips visual
                if (currentChips != null)
                {
                    Destroy(currentChips.gameObject);
                    currentChips = null;
                }
                UIManager.Instance.SetTotalBetPlacedValue();
                SoundManager.Instance.PlayButtonClickSound();

                // Hide glow effect if this was the last placed bet
                if (BetManager.Instance.GetTotalBetAmount() <= 0)
                {
                    UIManager.Instance.GlowBetOk(false);
                    UIManager.Instance.StopCancelGlow();

                }

                Debug.Log($"Cleared bet for {gameObject.name}. Total remaining bets: {BetManager.Instance.GetTotalBetAmount()}");
            }
        }
    }
}
