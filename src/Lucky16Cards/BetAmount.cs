/*
 * A betting spot button. A quick left press, or a number key sent from BetManager, places one chip
 * of BetManager.currentBetAmount. A press held past holdThreshold places chips every
 * holdRepeatRate until release or until the button stops being interactable. A right click refunds
 * and clears the spot. A special spot does not take chips itself; it passes one chip to each of
 * its specialBetTargets. Each placement or removal changes the spot's betAmount, its BetManager
 * entry and PlayerData coins together. SetCurrentBetAmountOnChips then redraws the chip and the
 * overall total.
 */
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Lucky16Cards
{
    public class BetAmount : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public float betAmount; // Current bet amount on the bet
        /// <summary>
        /// Fetched in Start. Every pointer, keyboard and bet path reads its interactable flag, so
        /// none of them may run before Start.
        /// </summary>
        private Button BetButton;

        public GameObject chipBackground;
        public TextMeshProUGUI totalBetPlaced;

        /// <summary>
        /// When false, the spot takes and returns bets without checking, subtracting or refunding
        /// PlayerData coins.
        /// </summary>
        [Header("Coin Settings")] public bool useCoins = true;

        [Header("Special Bet")] public bool isSpecialBet;

        /// <summary>
        /// Spots that each receive a chip when this special spot is bet on. Null entries are
        /// skipped, and this spot's own betAmount is not changed by that fan-out.
        /// </summary>
        public BetAmount[] specialBetTargets;

        // Hold detection variables
        private float holdThreshold = 0.25f; // Time to consider it a "hold" vs "quick shot"
        private float holdRepeatRate = 0.05f; // How often to repeat when holding

        /// <summary>
        /// Set on press and cleared on release. The hold coroutine polls it to decide between a
        /// click and a repeat.
        /// </summary>
        private bool isHolding;
        private bool isHoldUsed;
        /// <summary>
        /// Tells the release handler whether the hold loop already placed chips, so a long press is
        /// not also counted as a click.
        /// </summary>
        private bool isHoldTriggered;
        private Coroutine holdCoroutine;

        private void Start()
        {
            chipBackground.SetActive(false);
            BetButton = GetComponent<Button>();
        }

        /// <summary>
        /// Runs the click's UI steps and then AddBet. It lacks the interactable check and the bet
        /// sound that HandleSingleClick adds.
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
        /// Does the click's UI preparation without placing a chip. HoldDetectionCoroutine runs it
        /// the moment a press starts, before click or hold is known.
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

        public void OnPointerDown(PointerEventData eventData)
        {
            // Right click clears this spot, or a special spot's targets, and never starts hold
            // detection. OnPointerUp ignores right buttons to match.
            if (eventData.button == PointerEventData.InputButton.Right)
            {
                if ((betAmount > 0 || isSpecialBet) && BetButton.interactable)
                {
                    ClearThisBet();
                }

                return;
            }

            if (!BetButton.interactable)
            {
                return;
            }


            isHolding = true;
            // Reset on each press so an earlier hold cannot swallow this press's click.
            isHoldTriggered = false;
            holdCoroutine = StartCoroutine(HoldDetectionCoroutine());
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Right)
            {
                return; // Right-click handled in OnPointerDown
            }

            isHolding = false;

            if (ApiHandler.Instance.isExeBuild)
            {
                isHoldUsed = false;
                SoundManager.Instance.PlayBetSound();
            }

            // For a release inside the hold window, stopping here cancels the pending wait, so the
            // hold branch never runs.
            if (holdCoroutine != null)
            {
                StopCoroutine(holdCoroutine);
                holdCoroutine = null;
            }

            // If hold wasn't triggered, it's a quick click
            if (!isHoldTriggered)
            {
                // A release at 0.1 s stops the coroutine during its wait and places one chip here.
                // A release at 0.4 s leaves chips placed by the hold loop at about 0.25, 0.30 and
                // 0.35 s, and none here.
                HandleSingleClick();
            }
        }

        // Keyboard-driven pointer events
        public void OnKeyboardPointerDown()
        {
            // Mirrors OnPointerDown for a left press. BetManager.Update calls this pair when a
            // mapped number key goes down and up.
            if (!BetButton.interactable)
            {
                return;
            }

            isHolding = true;
            isHoldTriggered = false;
            holdCoroutine = StartCoroutine(HoldDetectionCoroutine());
        }

        public void OnKeyboardPointerUp()
        {
            isHolding = false;

            if (ApiHandler.Instance.isExeBuild)
            {
                isHoldUsed = false;
                SoundManager.Instance.PlayBetSound();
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

        /// <summary>
        /// Places one chip through AddBet after the press's UI steps. It checks interactable again
        /// because the button may have been disabled between press and release.
        /// </summary>
        private void HandleSingleClick()
        {
            if (!BetButton.interactable)
            {
                return;
            }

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
        /// Press timeline: the UI steps run at once. After holdThreshold, either nothing happens
        /// (released or disabled) or AddBet repeats every holdRepeatRate until release or the
        /// button turns non-interactable.
        /// </summary>
        private IEnumerator HoldDetectionCoroutine()
        {
          
            OnBetButtonClickedExe();

            // Wait to see if user is holding
            yield return new WaitForSeconds(holdThreshold);
            // If still holding after threshold, it's a hold action
            if (isHolding && BetButton.interactable)
            {
                isHoldTriggered = true;
                isHoldUsed = true;
                if (ApiHandler.Instance.isExeBuild)
                {
                    SoundManager.Instance.PlayBetSound();
                }

                while (isHolding && BetButton.interactable)
                {

                    AddBet();

                    // Wait before next repeat
                    yield return new WaitForSeconds(holdRepeatRate);

                    // Check if button became non-interactable
                    if (!BetButton.interactable)
                    {
                        isHolding = false;
                        break;
                    }
                }

                holdCoroutine = null;
            }
        }

        private IEnumerator HoldBetCoroutine()
        {
            // Small delay before starting continuous betting
            yield return new WaitForSeconds(0.08f);

            while (isHolding && BetButton.interactable)
            {
                if (!BetButton.interactable)
                {
                    yield break;
                }

                AddBet();
                yield return new WaitForSeconds(0.1f); // bet every 0.1 seconds
            }
        }


        /// <summary>
        /// Adds one chip of BetManager.currentBetAmount, either to this spot or, for a special
        /// spot, to each target. A failed check returns before any bet or coin changes.
        /// </summary>
        private void AddBet()
        {
            if (!BetButton.interactable)
            {
                return;
            }

         
            // Disabled before any validation, so even a rejected attempt leaves Rebet unavailable.
            UIManager.Instance.m_RebetButton.interactable = false;


            if (isSpecialBet && specialBetTargets.Length > 0)
            {

                // Every target is checked before any is placed, so no target gets the chip when
                // one of them fails the cap or the total is unaffordable.
                float totalBetCost = 0f;
                foreach (var target in specialBetTargets)
                {

                    if (target == null)
                    
                        continue;

                    // The cap is 5000 per spot. A target at 4995 with a chip of 10 reaches 5005
                    // and aborts the whole special bet.
                    if (target.betAmount + BetManager.Instance.currentBetAmount > 5000f)
                    {
                        UIManager.Instance.ShowMaxBetReached();
                        return; 
                    }

                    // Only coin-using targets count toward the cost, so four such targets with a
                    // chip of 10 need 40 coins.
                    if (target.useCoins)
                        totalBetCost += BetManager.Instance.currentBetAmount;
                }

                
                if (PlayerData.Instance.GetTotalCoins() < totalBetCost)
                {
                    Debug.Log("Not enough coins for special bet!");
                    UIManager.Instance.ShowNotEnoughCoins();
                    return; 
                }

                foreach (var target in specialBetTargets)
                {
                              
                  
                    if (target != null)
                    {
                        target.PlaceSpecialBet(BetManager.Instance.currentBetAmount);
                    }
                }

                // Returning here keeps the special spot itself from holding a bet through this
                // path.
                return; 
            }


            if (useCoins && PlayerData.Instance.GetTotalCoins() < BetManager.Instance.currentBetAmount)
            {
                Debug.Log("Not enough coins!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }


            // The comparison is strict: 4995 + 5 = 5000 is accepted, while 4995 + 10 = 5005 is
            // not.
            if (betAmount + BetManager.Instance.currentBetAmount > 5000f)
            {
                Debug.Log("Bet limit exceeded! Maximum per bet: 5000.");
                UIManager.Instance.ShowMaxBetReached();
                return;
            }

            // Add the bet only if valid
            if (BetManager.Instance.currentBetAmount > 0)
            {

                if (!ApiHandler.Instance.isExeBuild)
                {
                    SoundManager.Instance.PlayBetSound();
                }
               
                // The manager entry, coins, betAmount and chip UI change together, so this spot's
                // entry and its betAmount grow by the same chip.
                BetManager.Instance.AddBets(this, BetManager.Instance.currentBetAmount);

                if (useCoins)
                    PlayerData.Instance.SubtractCoins(BetManager.Instance.currentBetAmount);

                betAmount += BetManager.Instance.currentBetAmount;
                SetCurrentBetAmountOnChips();
                BetManager.Instance.SetLastSelectedBet(this);
                chipBackground.SetActive(true);
            }
        }

        /// <summary>
        /// Places a given amount on this spot during a special spot's fan-out. It runs the same
        /// coin and 5000 checks as AddBet, but plays no sound, leaves Rebet alone and does not
        /// check that the amount is positive.
        /// </summary>
        public void PlaceSpecialBet(float amount)
        {
            if (useCoins && PlayerData.Instance.GetTotalCoins() < amount)
            {
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            if (betAmount + amount > 5000f)
            {
                UIManager.Instance.ShowMaxBetReached();
                return;
            }

            BetManager.Instance.AddBets(this, amount);

            if (useCoins)
                PlayerData.Instance.SubtractCoins(amount);

            betAmount += amount;
            SetCurrentBetAmountOnChips();
            BetManager.Instance.SetLastSelectedBet(this);
            chipBackground.SetActive(true);
        }

        /// <summary>
        /// Zero hides the chip and blanks the text. Any other value shows the chip with
        /// float.ToString in the current culture, so 15 shows as "15" and 2.5 as "2.5".
        /// </summary>
        public void SetCurrentBetAmountOnChips()
        {
            if (betAmount == 0)
            {
                chipBackground.SetActive(false);
                totalBetPlaced.text = "";
            }
            else
            {
                chipBackground.SetActive(true);
                totalBetPlaced.text = betAmount.ToString();
            }

            // Refreshes the overall total even when only this spot changed.
            UIManager.Instance.SetTotalBetPlacedValue();
        }

        /// <summary>
        /// The parameter shadows the field. The spot drops by the given amount, and coins come back
        /// only when both addCoins and useCoins are true. A negative amount raises the spot
        /// instead, which is how BetManager.DoubleBet adds to it.
        /// </summary>
        public void BackBetAmount(float betAmount, bool addCoins)
        {
            this.betAmount -= betAmount;

            if (addCoins && useCoins)
                PlayerData.Instance.AddCoins(betAmount);

            SetCurrentBetAmountOnChips();
        }


        /// <summary>
        /// Single-chip keyboard path. Unlike HandleSingleClick, it leaves the rebet state, cancel
        /// glow and bet sound alone.
        /// </summary>
        public void OnKeyboardBet()
        {
            if (!BetButton.interactable)
            {
                return;
            }

                  
        
            UIManager.Instance.StopBetWinGlow();
            if (BetManager.Instance.GetTotalBetAmount() >= 0)
            {
                UIManager.Instance.GlowBetOk(true);
            }

            AddBet();
        }


        /// <summary>
        /// Refunds and removes this spot's bet and, for a special spot, its targets' bets. When
        /// nothing remains, it resets the bottom prompt.
        /// </summary>
        public void ClearThisBet()
        {
            // Only run if there's a bet to clear
            if (betAmount <= 0 && (!isSpecialBet || specialBetTargets.Length == 0))
            {
                return;
            }
       
            SoundManager.Instance.PlayBetSound();

            // If this is a special bet, clear those too
            if (isSpecialBet && specialBetTargets != null && specialBetTargets.Length > 0)
            {
                foreach (var target in specialBetTargets)
                {
                    // Targets are refunded straight from their betAmount rather than through
                    // BackBetAmount, then zeroed and dropped from BetManager.
                    if (target != null && target.betAmount > 0)
                    {
                        if (target.useCoins)
                        {
                            PlayerData.Instance.AddCoins(target.betAmount);
                        }

                        target.betAmount = 0;
                        target.SetCurrentBetAmountOnChips();

                        BetManager.Instance.RemoveSpecificBet(target);
                    }
                }
            }

            // Refund this bet
            if (betAmount > 0 && useCoins)
            {
                PlayerData.Instance.AddCoins(betAmount);
            }

            // Zeroed only after the refund above has read the amount. The manager entry is dropped
            // next, so spot and manager agree on zero.
            betAmount = 0;
            SetCurrentBetAmountOnChips();

            // Remove this bet from BetManager
            BetManager.Instance.RemoveSpecificBet(this);
            UIManager.Instance.SetTotalBetPlacedValue();


            // If no bets remaining, stop the cancel glow
            if (BetManager.Instance.GetTotalBetAmount() < 1 && ApiHandler.Instance.isExeBuild)
            {
                UIManager.Instance.StopCancelGlow();
            }
            // A total below 1 counts as no bet left. The prompt text depends on the build, and the
            // bet-OK glow is switched off.
            if (BetManager.Instance.GetTotalBetAmount() < 1)
            {
                if (ApiHandler.Instance.isExeBuild)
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


        /// <summary>
        /// Cancels a press in progress from outside. Because isHoldTriggered is reset, a later
        /// release still goes through HandleSingleClick, which places a chip only while the button
        /// is interactable.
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
