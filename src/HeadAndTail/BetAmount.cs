/*
 * Handles one betting spot: it turns mouse presses, keyboard presses and holds into chip bets, and
 * keeps the spot's own total in step with BetManager and the player's coins. A press starts
 * HoldDetectionCoroutine. A release before 0.25 s stops it and places one bet through
 * HandleSingleClick, while a longer hold places a bet every 0.05 s until release or until the
 * button stops being interactable. The isHolding, isHoldTriggered and holdCoroutine fields are
 * shared between the press handlers, the release handlers and the coroutine, so each press expects
 * a matching release. Right-click clears and refunds the spot, and BetManager calls BackBetAmount
 * to roll amounts back.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;


namespace HeadAndTail
{
    public class BetAmount : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        /// <summary>
        /// Chips staked on this spot this round. AddBet raises it and keeps it at or under 5000;
        /// BackBetAmount and ClearThisBet lower it.
        /// </summary>
        public float betAmount;
        public Button BetButton;
        public Image BetButtonGlow;
        public TextMeshProUGUI totalBetPlaced;

        /// <summary>
        /// True between press and release; the hold coroutine polls it to decide whether to keep
        /// betting.
        /// </summary>
        private bool isHolding;
        /// <summary>
        /// Set when a hold starts repeated betting, and cleared on release in the exe build.
        /// </summary>
        private bool isHoldUsed;
        /// <summary>
        /// Set once a hold passes the threshold; the release reads it to skip the single-click bet,
        /// so one press never gives both a single bet and a hold.
        /// </summary>
        private bool isHoldTriggered;
        /// <summary>
        /// Handle to the running hold coroutine, kept so that a release or ForceStopHoldBet can
        /// stop it.
        /// </summary>
        private Coroutine holdCoroutine;

        void Start()
        {

        }


        #region check bet button is head or tail
        /// <summary>
        /// Case-insensitive test on the object name, so a spot named HeadSpot returns true.
        /// </summary>
        bool IsHead()
        {
            return gameObject.name.ToLower().Contains("head");
        }
        bool IsTail()
        {
            return gameObject.name.ToLower().Contains("tail");
        }


        /// <summary>
        /// Clears the rebet and win glows, shows the cancel glow in the exe build, lights the
        /// bet-ok glow, then places one bet. The &gt;= 0 test passes for any non-negative total,
        /// including an empty board.
        /// </summary>
        private void OnBetButtonClicked()
        {
            UIManager.Instance.DeActiveReBet();
            UIManager.Instance.StopBetWinGlow();
            if (ApiHandler.Instance.isExeBuild)
            {
                UIManager.Instance.StartCancelGlow();
            }
            if (BetManager.Instance.GetTotalBetAmount() >= 0)
            {
                UIManager.Instance.GlowBetOk(true);
            }
            AddBet();
        }

        /// <summary>
        /// Does the same UI preparation as OnBetButtonClicked but places no bet.
        /// HoldDetectionCoroutine runs it at press time so the glows change at once, while the bet
        /// itself waits for the release or the hold.
        /// </summary>
        private void OnBetButtonClickedExe()
        {
            UIManager.Instance.DeActiveReBet();
            UIManager.Instance.StopBetWinGlow();
            if (!ApiHandler.Instance.isExeBuild)
            {
                UIManager.Instance.StopPinAnimation();
            }

            if (ApiHandler.Instance.isExeBuild)
            {
                UIManager.Instance.StartCancelGlow();
            }

            if (BetManager.Instance.GetTotalBetAmount() >= 0)
            {
                UIManager.Instance.GlowBetOk(true);
            }


        }

        #endregion



        // Add these variables for hold detection
        private float holdThreshold = 0.25f; // Time to consider as hold (250ms)
        /// <summary>
        /// At 0.05 s a hold tries about 20 bets per second, and each one still passes through
        /// AddBet's coin and 5000 checks.
        /// </summary>
        private float holdRepeatRate = 0.05f; // Time between repeated bets during hold
        /// <summary>
        /// The right button clears a staked spot and returns without starting a hold. Any other
        /// button starts hold detection, but only if the spot is open.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            // Handle right-click to clear bet (existing functionality)
            if (eventData.button == PointerEventData.InputButton.Right)
            {
                if (betAmount > 0 && BetButton.interactable)
                {
                    ClearThisBet();
                }
                return;
            }

            if (!BetButton.interactable)
                return;

            // Start hold detection
            isHolding = true;
            isHoldTriggered = false;
            holdCoroutine = StartCoroutine(HoldDetectionCoroutine());
        }


        

        public void OnPointerUp(PointerEventData eventData)
        {
            // A right-button release is ignored so it cannot end a left-button hold that is in
            // progress.
            if (eventData.button == PointerEventData.InputButton.Right)
                return;

            isHolding = false;

            if (ApiHandler.Instance.isExeBuild)
            {
                isHoldUsed = false;
                // A short press on an open spot sounds in HandleSingleClick instead.
                if (isHoldTriggered || !BetButton.interactable) SoundManager.Instance.PlayBetSound();
            }
            // Stopping the coroutine here before the threshold cancels the pending hold, which
            // leaves the single-click branch below to place the bet.
            if (holdCoroutine != null)
            {
                StopCoroutine(holdCoroutine);
                holdCoroutine = null;
            }

            if (!isHoldTriggered)
            {
                HandleSingleClick();
            }
        }

        /// <summary>
        /// Keyboard counterpart of OnPointerDown, called by BetManager.Update on key down.
        /// </summary>
        public void OnKeyboardPointerDown()
        {
            if (!BetButton.interactable)
                return;

            // Start hold detection (same as mouse)
            isHolding = true;
            isHoldTriggered = false;
            holdCoroutine = StartCoroutine(HoldDetectionCoroutine());
        }

        /// <summary>
        /// Keyboard counterpart of OnPointerUp, in the same order: clear the flag, stop the
        /// coroutine, then place a single bet if no hold took over.
        /// </summary>
        public void OnKeyboardPointerUp()
        {
            isHolding = false;

            if (ApiHandler.Instance.isExeBuild)
            {
                isHoldUsed = false;
                // A short press on an open spot sounds in HandleSingleClick instead.
                if (isHoldTriggered || !BetButton.interactable) SoundManager.Instance.PlayBetSound();
            }
            // Stop hold coroutine
            if (holdCoroutine != null)
            {
                StopCoroutine(holdCoroutine);
                holdCoroutine = null;
            }

            // Handle single click if hold wasn't triggered
            if (!isHoldTriggered)
            {
                HandleSingleClick();
            }
        }

        
        
        // Handle single bet logic
        private void HandleSingleClick()
        {
            // Places one bet after a short press. In the exe build the bet sound is played here,
            // because AddBet plays it only outside the exe build.
            if (!BetButton.interactable)
                return;

            UIManager.Instance.DeActiveReBet();
            UIManager.Instance.StopBetWinGlow();

            if (ApiHandler.Instance.isExeBuild)
            {
                UIManager.Instance.StartCancelGlow();
                SoundManager.Instance.PlayBetSound();
            }

            if (BetManager.Instance.GetTotalBetAmount() >= 0)
            {
                UIManager.Instance.GlowBetOk(true);
            }

            AddBet();
        }


        /// <summary>
        /// Runs on each press. It does the UI preparation at once, then waits holdThreshold; if the
        /// press is still down and the spot is open, it switches to repeated AddBet calls. Example:
        /// holding for 0.5 s gives one bet at 0.25 s and more about every 0.05 s after that.
        /// </summary>
        IEnumerator HoldDetectionCoroutine()
        {
            // Initial bet
            OnBetButtonClickedExe();

            // Wait for hold threshold
            yield return new WaitForSeconds(holdThreshold);

            // If still holding after threshold, start continuous betting
            if (isHolding && BetButton.interactable)
            {
                isHoldTriggered = true;
                isHoldUsed = true;
                if (ApiHandler.Instance.isExeBuild)
                {
                    SoundManager.Instance.PlayBetSound();
                }
                // Fast continuous betting while holding
                while (isHolding && BetButton.interactable)
                {
                    AddBet();
                    yield return new WaitForSeconds(holdRepeatRate);

                    // Checked again after the wait, so a spot locked during the pause ends the
                    // hold and clears isHolding.
                    if (!BetButton.interactable)
                    {
                        isHolding = false;
                        break;
                    }
                }
            }

            // Cleared when the coroutine ends on its own, so a later release does not try to stop
            // a finished coroutine.
            holdCoroutine = null;
        }


        /// <summary>
        /// Waits 0.08 s, then adds a bet every 0.1 s while the press is held and the spot is open.
        /// </summary>
        IEnumerator HoldBetCoroutine()
        {
            yield return new WaitForSeconds(0.08f); // wait before starting continuous bet (optional)

            while (isHolding && BetButton.interactable)
            {
                if (!BetButton.interactable) // Check interactability BEFORE adding bet
                {
                    yield break; // Stop everything if button is disabled
                }

                AddBet();
                yield return new WaitForSeconds(0.1f); // speed of holding bet
            }

        }

        /// <summary>
        /// Checks run in this order: the spot is open, there are enough coins for one chip, the
        /// spot total stays at or under 5000, and the chip value is above zero. Example: at 4990 a
        /// 10 chip reaches exactly 5000 and is accepted, while a 20 chip would make 5010 and is
        /// refused.
        /// </summary>
        private void AddBet()
        {
            if (!BetButton.interactable)
            {
                // Do nothing if interactability was disabled mid-process
                return;
            }

            // Ensure player has enough coins
            if (PlayerData.Instance.GetTotalCoins() < BetManager.Instance.currentBetAmount)
            {
                Debug.Log("Not enough coins!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            // Ensure bet does not exceed max limit
            if (betAmount + BetManager.Instance.currentBetAmount > 5000)
            {
                Debug.Log("Bet limit exceeded! Maximum per bet: 5000.");
                UIManager.Instance.ShowMaxBetReached();
                return;
            }

            // Place a bet only if a valid bet amount is selected
            if (BetManager.Instance.currentBetAmount > 0)
            {
                if(!ApiHandler.Instance.isExeBuild)
                {
                    SoundManager.Instance.PlayBetSound(); // Play the sound only when a bet is placed
                }
                
                // A fresh bet disables rebet. Then the manager entry, the coin balance and
                // betAmount each move by the same chip value, which keeps the three in step.
                UIManager.Instance.m_RebetButton.interactable = false;
                BetManager.Instance.AddBets(this, BetManager.Instance.currentBetAmount);
                PlayerData.Instance.SubtractCoins(BetManager.Instance.currentBetAmount);
                betAmount += BetManager.Instance.currentBetAmount;

                SetCurrentBetAmountOnChips();

                // **Track last selected bet for cancellation**
                BetManager.Instance.SetLastSelectedBet(this);
                BetButtonGlow.gameObject.SetActive(true);

            }
        }

        /// <summary>
        /// Shows the spot total, or a blank label at zero, then asks UIManager to refresh the
        /// overall total.
        /// </summary>
        public void SetCurrentBetAmountOnChips()
        {
            if (betAmount == 0) totalBetPlaced.text = "";
            else totalBetPlaced.text = betAmount.ToString();

            UIManager.Instance.SetTotalBetPlacedValue();
        }

        /// <summary>
        /// Lowers the spot total by the given amount, stops it at zero, and refunds that same
        /// amount when addCoins is set; BetManager's list is left alone. Example: with a total of
        /// 30, BackBetAmount(50, true) leaves 0 and passes 50 to AddCoins. A negative amount raises
        /// the total, which DoubleBet relies on.
        /// </summary>
        public void BackBetAmount(float betAmount, bool addCoins)
        {
            this.betAmount -= betAmount;

            if (this.betAmount <= 0)
            {
                this.betAmount = 0;
            }

            if (addCoins)
            {
                PlayerData.Instance.AddCoins(betAmount);
            }

            SetCurrentBetAmountOnChips();
        }

        /// <summary>
        /// Places a single keyboard bet with no hold detection and no rebet reset.
        /// </summary>
        public void OnKeyboardBet()
        {
            if (!BetButton.interactable)
                return;

            UIManager.Instance.StopBetWinGlow();

            if (BetManager.Instance.GetTotalBetAmount() >= 0)
            {
                UIManager.Instance.GlowBetOk(true);
            }

            AddBet();
        }
        /// <summary>
        /// Refunds the whole spot total, sets it to zero and drops its manager entry. Once the
        /// board total falls below 1, it restores the prompt message and turns off the bet-ok glow.
        /// </summary>
        public void ClearThisBet()
        {
            if (betAmount > 0)
            {
                BetButtonGlow.gameObject.SetActive(false);
                SoundManager.Instance.PlayBetSound();
                PlayerData.Instance.AddCoins(betAmount); // Refund the bet
                betAmount = 0;
                SetCurrentBetAmountOnChips(); // **Clear the visual display**

                BetManager.Instance.RemoveSpecificBet(this); // Only remove from bet manager, do NOT refund

                UIManager.Instance.SetTotalBetPlacedValue();
                // Read after the removal above, so this spot is no longer counted in the total.
                if (BetManager.Instance.GetTotalBetAmount() < 1&&ApiHandler.Instance.isExeBuild)
                {
                    UIManager.Instance.StopCancelGlow();
                }

                if (BetManager.Instance.GetTotalBetAmount() < 1)
                {
                    if(ApiHandler.Instance.isExeBuild)
                    {
                        UIManager.Instance.m_BottomMessageBox.text = "YOUR MINIMUM BET IS=5";
                    }
                    else
                    {
                        UIManager.Instance.m_BottomMessageBox.text = "Please Bet to Start Game . Minimum Bet=1";
                    }
                    
                    UIManager.Instance.GlowBetOk(false);

                }





            }
        }

        /// <summary>
        /// Ends any hold in progress from outside, without waiting for the release.
        /// </summary>
        public void ForceStopHoldBet()
        {
            isHolding = false;
            isHoldTriggered = true; // The release that follows then places no single-click bet

            if (holdCoroutine != null)
            {
                StopCoroutine(holdCoroutine);
                holdCoroutine = null;
            }



        }



    }

}
