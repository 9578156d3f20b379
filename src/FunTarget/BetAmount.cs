/*
 * Turns presses on one betting spot into chip bets. A short left press or key tap places one bet
 * of the manager's current chip value on release. Holding past a threshold places repeated bets
 * until release, and a right click refunds everything on the spot. Each placed bet is recorded in
 * BetManager, deducted from PlayerData and added to betAmount, so the three stay in step;
 * BackBetAmount and ClearThisBet undo them. Pointer and keyboard input share the same hold flags
 * and coroutine handle, so each press must be followed by its matching release.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace FunTarget
{
    public class BetAmount : MonoBehaviour , IPointerDownHandler, IPointerUpHandler
    {
        /// <summary>
        /// Amount staked on this spot in the current round. AddBet, Rebet, SetPreviousBetData and
        /// DoubleBet raise it alongside the spot's BetManager entry, and BackBetAmount lowers it.
        /// </summary>
        public float betAmount;
        public Button BetButton;
        public TextMeshProUGUI totalBetPlaced;

        private bool isHolding;
        private bool isHoldUsed;

        private float holdThreshold = 0.25f;
        private float holdRepeatRate = 0.05f;
        /// <summary>
        /// Set once auto-repeat starts, so the release does not add another single bet on top of
        /// the repeated ones.
        /// </summary>
        private bool isHoldTriggered;
        private Coroutine holdCoroutine;

        private void Start()
        {
        }
        private void OnBetButtonClicked()
        {
            UIManager.Instance.DeActiveReBet();
            UIManager.Instance.StopBetWinGlow();

            if(ApiHandler.Instance.isExeBuild) 
            {
                UIManager.Instance.StartCancelGlow();
            }

            if(BetManager.Instance.GetTotalBetAmount() >= 0)
            {
                UIManager.Instance.GlowBetOk(true);
            }
            AddBet();
        }

        /// <summary>
        /// Runs at the start of every hold-detection press and only updates rebet, glow and pin
        /// state. It places no bet: the bet comes from HandleSingleClick on release or from the
        /// hold loop.
        /// </summary>
        private void OnBetButtonClickedExe()
        {
            UIManager.Instance.DeActiveReBet();
            UIManager.Instance.StopBetWinGlow();
            
            if(!ApiHandler.Instance.isExeBuild) 
            {
                UIManager.Instance.StopPinAnimation();
            }

            if(ApiHandler.Instance.isExeBuild) 
            {
                UIManager.Instance.StartCancelGlow();
            }
            
            
            if(BetManager.Instance.GetTotalBetAmount() >= 0)
            {
                UIManager.Instance.GlowBetOk(true);
            }
        }

        // Detect mouse down
        public void OnPointerDown(PointerEventData eventData)
        {
            // A right click never starts a hold. It refunds this spot's whole stake if there is
            // one, and OnPointerUp ignores the matching right release.
            if (eventData.button == PointerEventData.InputButton.Right)
            {
                if (betAmount > 0f && BetButton.interactable)
                {
                    ClearThisBet();
                }
                return;
            }

            if (!BetButton.interactable) return;

            isHolding = true;
            isHoldTriggered = false;
            // The flag is reset before starting so the release judges only this press, not an
            // earlier hold.
            holdCoroutine = StartCoroutine(HoldDetectionCoroutine());
        }

        // Detect mouse up
        public void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Right)
            {
                return;
            }

            isHolding = false;

            if(ApiHandler.Instance.isExeBuild) 
            {
                isHoldUsed = false;
                // A short press sounds in HandleSingleClick; here only the end of a hold does.
                if (isHoldTriggered && BetButton.interactable) SoundManager.Instance.PlayBetSound();
            }

            // Stopping the coroutine ends the repeat loop at once. A press shorter than
            // holdThreshold is cut off during its wait, before isHoldTriggered is set, so the
            // check below places one bet. Example: a release after 0.1 s gives one bet, while a
            // 0.4 s hold gives bets from 0.25 s onward and none on release.
            if (holdCoroutine != null)
            {
                StopCoroutine(holdCoroutine);
                holdCoroutine = null;
            }

            // Only treat as a single click if we didn't auto-repeat
            if (!isHoldTriggered)
            {
                HandleSingleClick();
            }
        }

        public void OnKeyboardPointerDown()
        {
            if (!BetButton.interactable) return;

            isHolding = true;
            isHoldTriggered = false;
            holdCoroutine = StartCoroutine(HoldDetectionCoroutine());
        }

        public void OnKeyboardPointerUp()
        {
            isHolding = false;

            if(ApiHandler.Instance.isExeBuild) 
            {
                isHoldUsed = false;
                // A short press sounds in HandleSingleClick; here only the end of a hold does.
                if (isHoldTriggered && BetButton.interactable) SoundManager.Instance.PlayBetSound();
            }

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

        // Called by Pointer logic or keyboard
        private void HandleSingleClick()
        {
            if (!BetButton.interactable) return;
            UIManager.Instance.DeActiveReBet();
            UIManager.Instance.StopBetWinGlow();
            
            if(ApiHandler.Instance.isExeBuild) 
            {
                UIManager.Instance.StartCancelGlow();
                SoundManager.Instance.PlayBetSound();
            }

            if (BetManager.Instance.GetTotalBetAmount() >= 0 )
            {
                UIManager.Instance.GlowBetOk(true);
            }
            AddBet();
        }

        /// <summary>
        /// Starts with the UI-only press step, then waits holdThreshold. If the press ended or the
        /// spot was disabled during the wait, it stops without betting and leaves the single click
        /// to the release handler. Otherwise it bets once per holdRepeatRate, and each AddBet still
        /// applies its own checks.
        /// </summary>
        IEnumerator HoldDetectionCoroutine()
        {
            OnBetButtonClickedExe();
            yield return new WaitForSeconds(holdThreshold);

            if (!isHolding || !BetButton.interactable)
                yield break;

            isHoldTriggered = true;
            isHoldUsed = true;

            if(ApiHandler.Instance.isExeBuild) 
            {
                SoundManager.Instance.PlayBetSound();
            }
            
            while (isHolding && BetButton.interactable)
            {
                AddBet();
                yield return new WaitForSeconds(holdRepeatRate);

                if (!BetButton.interactable)
                {
                    isHolding = false;
                    break;
                }
            }

            holdCoroutine = null;
        }

        IEnumerator HoldBetCoroutine()
        {
            yield return new WaitForSeconds(0.08f); 

            while (isHolding && BetButton.interactable)
            {
                if(!BetButton.interactable)
                {
                    yield break;
                }
                else
                {
                    AddBet();
                    yield return new WaitForSeconds(0.1f); // Adjust this for the rapid bet rate
                }
            }
        }

        /// <summary>
        /// Places one chip of BetManager.currentBetAmount on this spot, but only if the player can
        /// pay for it and the spot stays within 5000.
        /// </summary>
        void AddBet()
        {
            if (!BetButton.interactable) return;
            
            // Check if player has enough coins
            if (PlayerData.Instance.GetTotalCoins() < BetManager.Instance.currentBetAmount)
            {
                Debug.Log("Not enough coins!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            // Example: with 4990 on the spot, a chip of 10 reaches exactly 5000 and is accepted,
            // while a chip of 50 would make 5040 and is refused.
            if(betAmount + BetManager.Instance.currentBetAmount > 5000) 
            {
                Debug.Log($"Bet limit exceeded! Maximum per bet: 5000.");
                UIManager.Instance.ShowMaxBetReached();
                return;
            }

            // If all checks pass, place the bet
            if (BetManager.Instance.currentBetAmount > 0)
            {
                if(!ApiHandler.Instance.isExeBuild) 
                {
                    //Play Bet Sound
                    SoundManager.Instance.PlayBetSound();
                    
                }
                // Manager entry, coin deduction and local stake change together so
                // GetTotalBetAmount and betAmount agree. The spot is then remembered for
                // CancelSpecificBet.
                BetManager.Instance.AddBets(this, BetManager.Instance.currentBetAmount);
                PlayerData.Instance.SubtractCoins(BetManager.Instance.currentBetAmount);
                betAmount += BetManager.Instance.currentBetAmount;

                SetCurrentBetAmountOnChips(); // Ensure the text updates
                BetManager.Instance.SetLastSelectedBet(this);
            }
        }


        public void SetCurrentBetAmountOnChips()
        {
            if(betAmount == 0)
            {
                BetButton.gameObject.GetComponent<Image>().sprite = BetManager.Instance.redBetSprite;
                totalBetPlaced.text = "";
            }
            else
            {
                BetButton.gameObject.GetComponent<Image>().sprite = BetManager.Instance.greenBetSprite;
                totalBetPlaced.text = betAmount.ToString();
            }
            UIManager.Instance.SetTotalBetPlacedValue();
        }

        /// <summary>
        /// The parameter shadows the field. It is subtracted from this spot's stake and, if
        /// addCoins is set, passed to AddCoins; a negative value raises the stake, as DoubleBet
        /// uses. The BetManager entry is not touched, so callers adjust playerBets themselves.
        /// </summary>
        public void BackBetAmount(float betAmount, bool addCoins)
        {
            this.betAmount -= betAmount;

            if(addCoins)
                PlayerData.Instance.AddCoins(betAmount);

            SetCurrentBetAmountOnChips();
        }

        public void OnKeyboardBet()
        {
            if (!BetButton.interactable) return;
            UIManager.Instance.StopBetWinGlow();

            if(BetManager.Instance.GetTotalBetAmount() >= 0)
            {
                UIManager.Instance.GlowBetOk(true);
            }
            AddBet();
        }

        /// <summary>
        /// Refunds the whole stake, zeroes it and drops the manager entry. The checks after the
        /// removal look only at the remaining spots.
        /// </summary>
        public void ClearThisBet()
        {
            if(betAmount > 0f)
            {
                SoundManager.Instance.PlayBetSound();

                // Refund the bet amount to the player
                PlayerData.Instance.AddCoins(betAmount);

                // Reset the bet amount and update UI
                betAmount = 0f;
                SetCurrentBetAmountOnChips();

                // Remove this specific bet from the manager
                BetManager.Instance.RemoveSpecificBet(this);

                // Update total bet display
                UIManager.Instance.SetTotalBetPlacedValue();

                if(BetManager.Instance.GetTotalBetAmount() < 1)
                {
                    if(ApiHandler.Instance.isExeBuild) 
                    {
                        UIManager.Instance.StopCancelGlow();
                    }
                }

                // Example: if the other spots still hold 1 in total, the cancel glow stays on, but
                // the minimum-bet message shows and the OK glow is turned off.
                if(BetManager.Instance.GetTotalBetAmount() <= 1)
                {
                    if(ApiHandler.Instance.isExeBuild) 
                    {
                        UIManager.Instance.m_BottomMessageBox.text =  "YOUR MINIMUM BET IS=5"; 
                    }
                    else 
                    {
                        UIManager.Instance.m_BottomMessageBox.text =  "Please Bet to Start Game . Minimum Bet=1"; 
                    }
                    
                    UIManager.Instance.GlowBetOk(false);
                }

            }
        }

        /// <summary>
        /// Ends any hold in progress without placing a bet or playing a sound. Because
        /// isHoldTriggered is reset, a later release still runs the single-click path.
        /// </summary>
        public void ForceStopHoldBet()
        {
            isHolding = false;
            isHoldTriggered = false;

            if (holdCoroutine != null)
            {
                StopCoroutine(holdCoroutine);
                holdCoroutine = null;
            }
        }


    }
}
