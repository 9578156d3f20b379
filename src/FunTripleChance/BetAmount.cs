/*
 * Runs one bet spot on the table, which the player clicks or holds to stake chips of the currently
 * selected denomination. Pointer down starts a coroutine that waits 0.15 s and then places a bet
 * every 0.2 s while the press lasts. Pointer up stops the coroutine and records the frame, so the
 * button click raised by that same release adds no extra bet. Every bet passes a coin check and a
 * 5000 cap, then registers with BetManager, deducts coins, raises the local stake and refreshes
 * the label. Hovering previews the total the next bet would give, and a right-click refunds the
 * whole stake.
 */
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace FunTripleChance
{
    public class BetAmount : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
    {
        /// <summary>
        /// Stake currently on this spot; the code that changes it keeps it in step with this spot's
        /// entry in BetManager.playerBets, and it is shown on totalBetPlaced when above zero.
        /// </summary>
        public float betAmount;
        public Button BetButton;
        public TextMeshProUGUI totalBetPlaced;
        /// <summary>
        /// True from pointer down until pointer up; the hold coroutine keeps looping only while it
        /// stays set.
        /// </summary>
        private bool isHolding = false;
        private Coroutine holdCoroutine;
        public GameObject BetHighLight;
        public RectTransform BetNumber;
        private Vector2 originalAnchoredPos;
        private float moveDistance = 10f; // 👈 Adjust how much it moves
        private float moveDuration = 0.1f; // Speed of movement
        private Tween currentTween;

        /// <summary>
        /// Set by a click and cleared on pointer exit, so a spot that was just clicked shows no
        /// hover preview until the cursor leaves and comes back.
        /// </summary>
        private bool isClicked = false;
        /// <summary>
        /// Records whether the hold loop placed at least one bet during the current press.
        /// </summary>
        private bool isHoldTriggered = false;
        /// <summary>
        /// Frame on which a press that placed hold bets ended; OnBetButtonClicked compares it with
        /// Time.frameCount.
        /// </summary>
        private int holdReleaseFrame = -1;
        private void Awake()
        {
            BetHighLight.SetActive(false);
            BetButton.onClick.AddListener(() =>
            {
                OnBetButtonClicked();
            }); // Attach button click
            // Rest position of the number label, captured once so that the raise and reset tweens
            // always move relative to it.
            originalAnchoredPos = BetNumber.anchoredPosition;
        }
        void OnEnable()
        {
                        // In exe builds the label is widened to 55 units and keeps its height.
                        if (ApiHandler.Instance.isExeBuild)
            {
                RectTransform rt = totalBetPlaced.GetComponent<RectTransform>();
                rt.sizeDelta = new Vector2(55f, rt.sizeDelta.y);
            }
            BetHighLight.SetActive(false);
            // Restores the highlight on re-enable for a spot that still carries a stake.
            if (betAmount>0)
            {
                BetHighLight.SetActive(true);
            }
            else{
                BetHighLight.SetActive(false);
            }

        }
        /// <summary>
        /// Clears the rebet state, win glow, centre animation and roulette value before placing a
        /// bet; isAll only suppresses the bet sound inside AddBet.
        /// </summary>
        public void OnBetButtonClicked(bool isAll = false)
        {
            isClicked = true;
            UIManager.Instance.DeActiveReBet();
            UIManager.Instance.StopBetWinGlow();
            UIManager.Instance.spineTripleFunController.DisableCenterAnim();
            UIManager.Instance.ClearRoulleteValue();
                  if (BetManager.Instance.GetTotalBetAmount() >= 0)
                    {
                        UIManager.Instance.GlowBetOk(true);
                    }

                // The click that ends a hold which already placed bets adds no further bet.
                if (holdReleaseFrame != Time.frameCount)
                {
                    AddBet(isAll);
                }
        
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // A press on a disabled button starts no hold.
            if (BetButton.interactable)
            {
                isHolding = true;
                isHoldTriggered = false;
                holdCoroutine = StartCoroutine(HoldBetCoroutine());
            }
        }
        public void OnPointerUp(PointerEventData eventData)
        {
            isHolding = false;
            // Stopping the coroutine here also ends a hold during its first 0.15 s delay, so a
            // quick tap places no hold bet and is left to the click handler.
            if (holdCoroutine != null)
            {
                StopCoroutine(holdCoroutine);
            }  
            if (isHoldTriggered)
            {
                // The button's click for this same release arrives on this frame, so storing the
                // frame makes OnBetButtonClicked skip its extra bet.
                holdReleaseFrame = Time.frameCount;
            }
        }

        private IEnumerator HoldBetCoroutine()
        {
            yield return new WaitForSeconds(0.15f); // Short delay before starting repeated bets
            while (isHolding)
            {
                // If the button becomes non-interactable mid-hold, the loop ends for the rest of
                // this press.
                if (!BetButton.interactable)
                {
                    yield break;
                }
                isHoldTriggered = true;
                AddBet(); // Keep placing bets until mouse is released or failed flag occurs

                yield return new WaitForSeconds(0.2f); // Adjust speed of repeated bets
            }
        }

        //NORMAL CLICK BET

        void AddBet(bool isAll = false)
        {
            // Each bet uses BetManager.currentBetAmount; a balance below it rejects the bet before
            // anything changes.
            if (PlayerData.Instance.GetTotalCoins() < BetManager.Instance.currentBetAmount)
            {
                Debug.Log("Not enough coins!");
                UIManager.Instance.ShowNotEnoughCoins();
                return; // Stop emission if not enough coins
            }

                  
            // Caps one spot at 5000: with 4990 already on it and a 20 denomination, 5010 exceeds
            // the cap and nothing is placed, while reaching exactly 5000 is allowed.
            if (betAmount + BetManager.Instance.currentBetAmount > 5000f)
            {
                Debug.Log("Bet limit exceeded! Maximum per bet: 5000.");
                
                UIManager.Instance.ShowMaxBetReached();

                

                return; // Stop emission if bet limit is exceeded
            }
            

            // A zero denomination places nothing and plays no sound.
            if (BetManager.Instance.currentBetAmount > 0)
            {
                if (!isAll)
                {
                    SoundManager.Instance.PlayBetSound();
                }
                // The list entry, coin deduction, local stake and label are updated in turn, then
                // this spot is marked last selected so CancelSpecificBet targets it.
                BetManager.Instance.AddBets(this, BetManager.Instance.currentBetAmount);
                PlayerData.Instance.SubtractCoins(BetManager.Instance.currentBetAmount); // Deduct from player
                betAmount += BetManager.Instance.currentBetAmount; // Add to local bet amount
                SetCurrentBetAmountOnChips(); // Update UI
                BetManager.Instance.SetLastSelectedBet(this);
            }
               

        }
        /// <summary>
        /// A zero stake lowers the number, blanks the text and hides the highlight; any other value
        /// raises the number and shows it. Either way the overall total display is refreshed.
        /// </summary>
        public void SetCurrentBetAmountOnChips()
        {
            if (betAmount == 0)
            {
                ResetBetNumberPosition();
                totalBetPlaced.text = "";
                BetHighLight.SetActive(false);
            }
            else
            {
                MoveBetNumber();
                totalBetPlaced.text = betAmount.ToString();
                BetHighLight.SetActive(true);
            }
            UIManager.Instance.SetTotalBetPlacedValue();
        }
        /// <summary>
        /// The parameter shadows the field, hence this.betAmount; a negative amount raises the
        /// stake instead, which BetManager.DoubleBet relies on.
        /// </summary>
        public void BackBetAmount(float betAmount, bool addCoins)
        {
            this.betAmount -= betAmount;
            if (addCoins)
            {
                PlayerData.Instance.AddCoins(betAmount);
            }
            SetCurrentBetAmountOnChips();
        }
        public void MoveBetNumber()
        {
            // Kill previous animation if still in progress
            if (currentTween != null && currentTween.IsActive())
                currentTween.Kill();
            // The target is 10 units above the stored rest position rather than the current one,
            // so repeated calls do not stack upward.
            Vector2 targetPos = originalAnchoredPos + new Vector2(0, moveDistance);

            currentTween = BetNumber.DOAnchorPos(targetPos, moveDuration)
                .SetEase(Ease.OutQuad);
        }

        public void ResetBetNumberPosition()
        {
            // Kill previous animation if still in progress
            if (currentTween != null && currentTween.IsActive())
                currentTween.Kill();

            // Returns the label to its rest position, cancelling any raise that is still running.
            currentTween = BetNumber.DOAnchorPos(originalAnchoredPos, moveDuration)
                .SetEase(Ease.InOutQuad);
        }
        public void SetSerialNumber(int index)
        {
            TextMeshProUGUI betNumberText = BetNumber.GetComponent<TextMeshProUGUI>();

            string formattedIndex;

            // For example, 7 gives "07", 100 gives "000" and 123 gives "023".
            if (index <= 99)
            {
                // Pad with leading zero: 00, 01, 02 ... 99
                formattedIndex = index.ToString("D2");
            }
            else
            {
                // Three digits counting from 000 for indexes from 100
                formattedIndex = (index - 100).ToString("D3");
            }

            if (betNumberText != null)
            {
                betNumberText.text = formattedIndex;
            }

            // The "Bet_" prefix is four characters long; BetManager.CheckPlayerPlacedBets strips
            // it with Substring(4) to get the draw number it sends.
            gameObject.name = "Bet_" + formattedIndex;
        }
        public void OnPointerEnter(PointerEventData eventData)
        {
            if (!BetButton.interactable)
            {
                return;
            }
            if (PlayerData.Instance.GetTotalCoins() < BetManager.Instance.currentBetAmount)
            {
                Debug.Log("Not enough coins22");
                return; // Stop emission if not enough coins
            }
            // Preview only: with 30 staked and a 10 denomination, the label shows 40 while
            // hovering, and the stake stays 30 until a bet is placed.
            if (BetButton.interactable && !isClicked)
            {
                float currentBetAmt = BetManager.Instance.currentBetAmount;
                if (currentBetAmt > 0)
                {
                    float totalBetAmount = betAmount + currentBetAmt;
                    totalBetPlaced.text = totalBetAmount.ToString();
                }
                else
                {
                    totalBetPlaced.text = betAmount.ToString();
                }

                BetHighLight.SetActive(true);
                MoveBetNumber();
            }
        }


        public void OnPointerExit(PointerEventData eventData)
        {
            // isClicked is cleared first, so only isHolding decides below whether the preview is
            // rolled back; during a running hold the label is left as it is.
            isClicked = false;
            if (!BetButton.interactable)
            {
                return;
            }
                    
                if(!isHolding && !isClicked)
                {
                    // Restores the label to the real stake; spots with a stake keep their
                    // highlight and raised number.
                    totalBetPlaced.text = betAmount > 0 ? betAmount.ToString() : "";
                    if (betAmount <= 0)
                    {
                        BetHighLight.SetActive(false);
                        ResetBetNumberPosition();
                    }
                }
        }
        public void OnPointerClick(PointerEventData eventData)
        {
            // Only a right-click clears; left clicks reach BetButton.onClick.
            if (eventData.button == PointerEventData.InputButton.Right)
            {
                ClearBetAmount();
            }
        }

        private void ClearBetAmount()
        {
            // Does nothing on an empty spot or while the button is disabled.
            if (betAmount > 0 && BetButton.interactable)
            {
                PlayerData.Instance.AddCoins(betAmount); // Return all bets to player

                // Remove only this bet from the player's bet list
                BetManager.Instance.playerBets.RemoveAll(b => b.bet == this);
                // Zeroed after the refund and removal so the label update below hides this spot.
                betAmount = 0f;
                SetCurrentBetAmountOnChips();

                // The bet-OK glow is switched off once the remaining total across all spots is 1
                // or less.
                if (BetManager.Instance.GetTotalBetAmount() <= 1)
                {
                    UIManager.Instance.GlowBetOk(false);
                }

                SoundManager.Instance.PlayButtonClickSound();
                Debug.Log($"Cleared bet for {gameObject.name}. Total remaining bets: {BetManager.Instance.GetTotalBetAmount()}");
            }
        }
       
    }
}
