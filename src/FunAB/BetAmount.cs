using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;
namespace FunAB
{
    /// <summary>
    /// One betting spot on the table: tracks the amount staked here, draws its chip stack and
    /// handles click, hold-to-repeat, right-click refund and hover highlight.
    /// </summary>
    public class BetAmount : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public float betAmount;
        public Button BetButton;
        public Transform chipsParrent;
        internal ChipsGrand currentChips;
        public GameObject highLight;
        private bool isHolding; 
        private Coroutine holdCoroutine;
        public bool isSpecialHighLight;
        public TextMeshProUGUI ChipBetAmount;
        public bool isAndar;
        public bool isBahar;
        /// <summary>
        /// Shared by all spots, so placing a bet on one spot can turn off the highlight left on
        /// another.
        /// </summary>
        static BetAmount lastHighlightedBet;
        private void Start()
        {
            if (highLight != null)
            {
                highLight.SetActive(false);
            }
            BetButton.onClick.AddListener(OnBetButtonClicked);
            ChipBetAmount.text = "";
        }
        private void OnBetButtonClicked()
        {
            // Only one spot flagged Andar or Bahar may hold a stake at a time; any other such spot
            // with a positive amount blocks this bet.
            if (isAndar || isBahar)
            {
                foreach (var bet in UIManager.Instance.allBetAmounts)
                {
                    if (bet != this && bet.betAmount > 0)
                    {
                        if (bet.isAndar || bet.isBahar)
                        {
                            Debug.Log("Cannot place another Andar/Bahar bet.");
                            return;
                        }
                    }
                }
            }

            // Disables the opposite side's button so the player can't switch sides until this spot
            // is cleared.
            if (isAndar)
                UIManager.Instance.m_BaharButton.interactable = false;
            else if (isBahar)
                UIManager.Instance.m_AndarButton.interactable = false;

            if (UIManager.Instance.cardShuffle.Andar.gameObject.activeSelf)
            {
                UIManager.Instance.cardShuffle.Andar.gameObject.SetActive(false);
                UIManager.Instance.cardShuffle.Bahar.gameObject.SetActive(false);
            }
            UIManager.Instance.DeActiveReBet();
            UIManager.Instance.StopBetWinGlow();
            // The total is never negative, so this condition always passes and the bet-ok glow
            // turns on with every click.
            if(BetManager.Instance.GetTotalBetAmount() >= 0)
            {
                UIManager.Instance.GlowBetOk(true);
            }

            AddBet();
        }

        // When the cursor enters the UI element's bounds
        public void OnPointerEnter(PointerEventData eventData)
        {
            if (BetButton.interactable) 
                highLight.SetActive(true);
        }

        // When the cursor exits the UI element's bounds
        public void OnPointerExit(PointerEventData eventData)
        {
            highLight.SetActive(false);
        }
        // Called when the mouse button is pressed on this object
        public void OnPointerDown(PointerEventData eventData)
        {
            if (BetButton.interactable)
            {
                isHolding = true;
                // The handle is kept so OnPointerUp can stop this coroutine; a quick tap adds
                // nothing here because the 0.2 s delay hasn't run out yet.
                holdCoroutine = StartCoroutine(HoldBetCoroutine());
            }
        }

        // Called when the mouse button is released
        public void OnPointerUp(PointerEventData eventData)
        {
            isHolding = false;
            if (holdCoroutine != null)
            {
                StopCoroutine(holdCoroutine);
            }
        }

        // Coroutine to continuously add bets while holding mouse button
        private IEnumerator HoldBetCoroutine()
        {
            // Delay before starting to add bets (to avoid instant betting on quick taps)
            yield return new WaitForSeconds(0.2f);

            // Continue betting every 0.25 seconds while the mouse is held down
            while (isHolding)
            {
                // Stops repeating as soon as betting is closed, even while the button is still
                // held.
                if (!BetButton.interactable)
                {
                    yield break;
                }
                OnBetButtonClicked();  // Call the method to add bets
                yield return new WaitForSeconds(0.25f);  // Adjust the bet interval here
            }
        }

        private void AddBet()
        {
            // Checks the balance against one chip, not the total; each repeat checks again, so
            // holding stops once coins run out.
            if (PlayerData.Instance.GetTotalCoins() < BetManager.Instance.currentBetAmount)
            {
                Debug.Log("Not enough coins!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            // Per-spot cap: with 9,500 staked, a 500 chip is allowed (10,000) and a 1,000 chip is
            // refused.
            if (betAmount + BetManager.Instance.currentBetAmount > 10000)
            {
                Debug.Log("Bet limit exceeded! Maximum per bet: 10000.");
                UIManager.Instance.ShowMaxBetReached();
                return;
            }

            // A zero chip selection adds nothing and gives no feedback.
            if (BetManager.Instance.currentBetAmount > 0)
            {
                // Play the chip sound
                SoundManager.Instance.PlayBetSound();
                UIManager.Instance.m_ClearButton.gameObject.SetActive(true);
                UIManager.Instance.CancelSpecificBet.gameObject.SetActive(true);
                if (lastHighlightedBet != null && lastHighlightedBet != this)
                {
                    // Reset the previous bet's highlight
                    if (lastHighlightedBet.isSpecialHighLight || isSpecialHighLight)
                    {
                        if (lastHighlightedBet.highLight != null)
                        {
                            lastHighlightedBet.highLight.SetActive(false);
                        }
                    }
                }
                if (highLight != null)
                {
                    highLight.SetActive(true); // Highlight the current bet
                }

                lastHighlightedBet = this; // Update last highlighted bet
                // The manager's record, the balance and this spot's amount all change by the same
                // chip value, so a later refund can return exactly what was taken.
                BetManager.Instance.AddBets(this, BetManager.Instance.currentBetAmount);
                // Deduct the bet from player's balance
                PlayerData.Instance.SubtractCoins(BetManager.Instance.currentBetAmount); // Deduct the bet from player's balance
                betAmount += BetManager.Instance.currentBetAmount; // Accumulate the total bet for this bet amount
                // This runs after betAmount has already grown; it rebuilds the stack from the
                // chips already shown plus the current chip.
                SetCurrentBetAmountOnChips(); // Update the chips shown for this bet
                BetManager.Instance.SetLastSelectedBet(this); // Save the last bet
            }
        }

        /// <summary>
        /// With 25 shown and a 25 chip added, the stack becomes one 50 chip; with 25 shown and a 10
        /// added, it becomes 25 and 10 with no merge.
        /// </summary>
        public void SetCurrentBetAmountOnChips()
        {
            // First, calculate the total bet placed on this bet
            float totalBetAmount = CalculateTotalBetAmount();
            // The shown total is read from the chip labels, not from betAmount, so the label and
            // the stack have to stay in step.
            float newTotalBet = totalBetAmount + BetManager.Instance.currentBetAmount;  // Calculate the new total bet

            // Priority chips that will always check for merge first
            float[] priorityChips = new float[] { 25, 50, 100, 500, 1000, 5000, 10000 };

            // Check if newTotalBet matches any of the predefined chip values
            bool isMatchingChip = System.Array.Exists(priorityChips, value => value == newTotalBet);

            if (isMatchingChip)
            {
                // Clear existing chips and instantiate a new chip for the exact total bet amount
                foreach (Transform child in chipsParrent)
                {
                    // Destroy runs at the end of the frame, so the old children are still present
                    // for the rest of this call.
                    Destroy(child.gameObject);
                }

                ChipsGrand newChip = Instantiate(UIManager.Instance.chipsPrefab, chipsParrent);

                newChip.chipsValueText.text = newTotalBet.ToString(); // Set the bet value text
                newChip.GetComponent<Image>().sprite = BetManager.Instance.GetChipSprite(newTotalBet); // Assign the chip sprite
            }
            else
            {
                // Add the newly selected chip as-is without merging if it doesn't match the exact chip values
                ChipsGrand newChip = Instantiate(UIManager.Instance.chipsPrefab, chipsParrent);
                newChip.chipsValueText.text = BetManager.Instance.currentBetAmount.ToString(); // Set bet value for the new chip
                newChip.GetComponent<Image>().sprite = BetManager.Instance.GetChipSprite(BetManager.Instance.currentBetAmount); // Assign the chip sprite
            }

            ChipBetAmount.text = newTotalBet.ToString(); // Set the bet value text
            UIManager.Instance.SetTotalBetPlacedValue(); // Update total bet value in UI
        }

        // Function to calculate the total amount of chips placed for this bet
        private float CalculateTotalBetAmount()
        {
            float totalBetAmount = 0;

            foreach (Transform child in chipsParrent)
            {
                ChipsGrand chip = child.GetComponent<ChipsGrand>();
                if (chip != null)
                {
                    // Relies on every chip label holding a plain number that float.Parse can read
                    // with the current culture.
                    totalBetAmount += float.Parse(chip.chipsValueText.text); // Sum the chip values
                }
            }
            return totalBetAmount;
        }

        /// <summary>
        /// The parameter shadows the field; this.betAmount is the spot's stake and betAmount is the
        /// amount being taken back.
        /// </summary>
        public void BackBetAmount(float betAmount, bool addCoins)
        {
            this.betAmount -= betAmount; // Reduce the total bet amount by the specified amount

            if (addCoins)
            {
                PlayerData.Instance.AddCoins(betAmount); // Return the amount to the player's balance
            }

            // Exact float comparison; the stake reaches zero only when the refunds add up to
            // exactly the amount staked.
            if(this.betAmount == 0)
            {
                foreach (Transform child in chipsParrent)
                {
                    Destroy(child.gameObject);
                }
                ChipBetAmount.text = "";
                if (highLight != null)
                {
                    highLight.SetActive(false);
                }
                // Hidden only once no other spot still holds a stake
                if (!BetManager.Instance.playerBets.Exists(b => b.bet.betAmount > 0))
                {
                    UIManager.Instance.m_ClearButton.gameObject.SetActive(false);
                    UIManager.Instance.CancelSpecificBet.gameObject.SetActive(false);
                }
            }
            else 
                RebuildChipsFromAmount(this.betAmount); // Update chips based on the new bet amount
            
        }

        // Call this function when the total bet amount changes
        public void RebuildChipsFromAmount(float amount)
        {
            // First, clear any existing chips
            foreach (Transform child in chipsParrent)
            {
                Destroy(child.gameObject);
            }

            // Define the chip values you will use (these should match your chip prefab setup)
            float[] chipValues = new float[] { 10000,5000, 1000, 500, 100, 50, 25, 10 };

            float remainingAmount = amount;

            // Iterate through chip values to find a combination that matches the amount
            foreach (float chipValue in chipValues)
            {
                while (remainingAmount >= chipValue)
                {
                    ChipsGrand newChip = Instantiate(UIManager.Instance.chipsPrefab, chipsParrent);
                    newChip.chipsValueText.text = chipValue.ToString();
                    newChip.GetComponent<Image>().sprite = BetManager.Instance.GetChipSprite(chipValue); // Set sprite accordingly


                    remainingAmount -= chipValue;
                }
            }

            // Update the total bet placed value
            ChipBetAmount.text = amount.ToString();
            // Overwrites the stake directly and touches neither the balance nor the manager's bet
            // list.
            betAmount = amount;

        }

        // Right-click to clear bet amount
        public void OnPointerClick(PointerEventData eventData)
        {
           if (eventData.button == PointerEventData.InputButton.Right)
            {
                ClearBetAmount();
            }
        }

        // Clear the bet amount for this specific bet
        private void ClearBetAmount()
        {
            // Refunds only while betting is open and something is staked here.
            if (betAmount > 0 && BetButton.interactable)
            {
                // Return the total bet amount back to the player's balance
                PlayerData.Instance.AddCoins(betAmount);

                // Remove bets from the BetManager for this specific bet amount
                BetManager.Instance.playerBets.RemoveAll(b => b.bet == this);

                // Reset bet amount
                betAmount = 0;

                // Clear all bet chips and reset total bet placed
                foreach (Transform child in chipsParrent)
                {
                    Destroy(child.gameObject);
                }

                ChipBetAmount.text = ""; // Update the total bet placed display
                if (highLight != null)
                {
                    highLight.SetActive(false);
                }

                // Disable clear button if all bets are cleared
                if (BetManager.Instance.GetTotalBetAmount() <= 0)
                {
                    UIManager.Instance.GlowBetOk(false);
                    UIManager.Instance.m_ClearButton.gameObject.SetActive(false);
                    UIManager.Instance.CancelSpecificBet.gameObject.SetActive(false);
                }

                // Re-enable Andar/Bahar buttons
                if (isAndar)
                    UIManager.Instance.m_BaharButton.interactable = true;
                else if (isBahar)
                    UIManager.Instance.m_AndarButton.interactable = true;

                // Play sound for clearing bet
                SoundManager.Instance.PlayButtonClickSound();
                UIManager.Instance.SetTotalBetPlacedValue(); // Update UI
                Debug.Log($"Cleared bet for {gameObject.name}. Total remaining bets: {BetManager.Instance.GetTotalBetAmount()}");
            }
        }
    }
}
