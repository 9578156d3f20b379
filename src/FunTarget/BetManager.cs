/*
 * Keeps the round's bets for all betting spots and the chip value being placed, and handles
 * actions that span spots: clearing, doubling, rebetting, cancelling the last spot and submitting
 * to ApiHandler. playerBets holds one entry per spot for the live round. CheckPlayerPlacedBets
 * snapshots it into playerPlacedBets, sends it, copies the snapshot into playerRebetsBets through
 * StoreRebet and empties the snapshot, so Rebet replays the last submitted set. Chip selectors are
 * highlighted by swapping sprites by GameObject name, and number keys reach spots through a map
 * built in Start and polled in Update.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace FunTarget
{
    public class BetManager : MonoBehaviour
    {
        public static BetManager Instance { get; private set; }

        [Header("Bet Sprites")]
        public Sprite m_One;
        public Sprite m_Five;
        public Sprite m_Ten;
        public Sprite m_Fifty;
        public Sprite m_Hundred;
        public Sprite m_FiveHundred;
        public Sprite m_Thousand;
        public Sprite m_FiveThousand;


        public Sprite m_DefaultOne;
        public Sprite m_DefaultFive;
        public Sprite m_DefaultTen;
        public Sprite m_DefaultFifty;
        public Sprite m_DefaultHundred;
        public Sprite m_DefaultFiveHundred;
        public Sprite m_DefaultThousand;
        public Sprite m_DefaultFiveThousand;

        public Sprite redBetSprite;
        public Sprite greenBetSprite;
        /// <summary>
        /// Value of one chip, placed by each BetAmount.AddBet. It starts at 1 in Awake and changes
        /// through SetCurrentBet.
        /// </summary>
        public float currentBetAmount;
        /// <summary>
        /// Live bets, at most one entry per spot because AddBets merges; each entry's amount tracks
        /// that spot's betAmount.
        /// </summary>
        public List<BetData> playerBets = new List<BetData>();
        public List<BetData> playerPlacedBets = new List<BetData>();
        public List<BetData> playerRebetsBets = new List<BetData>();
        /// <summary>
        /// Selector currently glowing. It starts as DefaultLastSelectedGlow so the first SetBetGlow
        /// resets that default.
        /// </summary>
        GameObject lastSelectedButton;
        public GameObject DefaultLastSelectedGlow;

        BetAmount lastSelectedBet;

        [Header("Keyboard Bet Mapping")]
        public List<BetAmount> allBetButtons;
        private Dictionary<KeyCode, BetAmount> keyToBetMap = new Dictionary<KeyCode, BetAmount>();

        private void Awake()
        {
            if (Instance == null) Instance = this;
            else { Destroy(gameObject); return; }

            currentBetAmount = 1;

            // LastSelectedButton assignment
            lastSelectedButton = DefaultLastSelectedGlow;
        }

        public void SetCurrentBet(float value)
        {
            if(!ApiHandler.Instance.isExeBuild)
            {
                SoundManager.Instance.PlayButtonClickSound();
            }
            currentBetAmount = value;
        }

        /// <summary>
        /// Merges into the spot's existing entry so repeated bets add up instead of growing the
        /// list. Example: two chips of 5 on a spot leave one entry of 10.
        /// </summary>
        public void AddBets(BetAmount bet, float betAmount) 
        {

            BetData existingBet = playerBets.Find(b => b.bet == bet);
            if(existingBet != null)
            {
                existingBet.amount += betAmount;
            }
            else
            {
                var newBet = new BetData { bet = bet, amount = betAmount };
                playerBets.Add(newBet);
            }
        }

        public void SetBetGlow(GameObject button)
        {
            // Reset the glow on the previously highlighted button
            if (lastSelectedButton != null && lastSelectedButton != button)
            {
                ResetButton(lastSelectedButton);
            }

            // Apply glow effect to the new button
            ApplyGlow(button);

            // Update last selected button
            lastSelectedButton = button;
        }

        /// <summary>
        /// The sprite is chosen from the GameObject name. A name outside the eight cases keeps its
        /// sprite but still has its scale reset; ApplyGlow works the same way with 1.1 scale and
        /// highlighted sprites.
        /// </summary>
        void ResetButton(GameObject button)
        {
            Image image = button.GetComponent<Image>();


            button.transform.localScale = Vector3.one; // Reset scale

            // Change sprite based on name
            switch (button.name)
            {
                case "Bet1": image.sprite = m_DefaultOne; break;
                case "Bet5": image.sprite = m_DefaultFive; break;
                case "Bet10": image.sprite = m_DefaultTen; break;
                case "Bet50": image.sprite = m_DefaultFifty; break;
                case "Bet100": image.sprite = m_DefaultHundred; break;
                case "Bet500": image.sprite = m_DefaultFiveHundred; break;
                case "Bet1000": image.sprite = m_DefaultThousand; break;
                case "Bet5000": image.sprite = m_DefaultFiveThousand; break;

            }
        }

        void ApplyGlow(GameObject button)
        {
            Image image = button.GetComponent<Image>();

            
            button.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f); // Increase scale

            // Change sprite based on name
            switch (button.name)
            {
                case "Bet1": image.sprite = m_One; break;
                case "Bet5": image.sprite = m_Five; break;
                case "Bet10": image.sprite = m_Ten; break;
                case "Bet50": image.sprite = m_Fifty; break;
                case "Bet100": image.sprite = m_Hundred; break;
                case "Bet500": image.sprite = m_FiveHundred; break;
                case "Bet1000": image.sprite = m_Thousand; break;
                case "Bet5000": image.sprite = m_FiveThousand; break;
            }
        }

        /// <summary>
        /// Each spot's stake is lowered and refunded by its entry through BackBetAmount. The list
        /// is emptied only after the loop.
        /// </summary>
        public void ClearAllBetAndReturnCoins()
        {
            for(int i = 0; i < playerBets.Count; i++)
            {
                var bet = playerBets[i]; 
                bet.bet.BackBetAmount(bet.amount, true);
                bet.bet.gameObject.GetComponent<Image>().sprite = redBetSprite;
            }
            playerBets.Clear();
            UIManager.Instance.SetTotalBetPlacedValue();
        }

        public void ClearPlayerBetsAndNoReturnCoins()
        {
            for(int i = 0; i < playerBets.Count; i++)
            {
                var bet = playerBets[i]; 
                bet.bet.BackBetAmount(bet.amount, false);
            }
            playerBets.Clear();
            UIManager.Instance.SetTotalBetPlacedValue();
        }

        /// <summary>
        /// The rebet button is disabled first, so it stays disabled even when there is nothing to
        /// replay or the player cannot pay.
        /// </summary>
        public void Rebet()
        {
            UIManager.Instance.m_RebetButton.interactable = false;
            if (playerRebetsBets.Count == 0)
            {
                Debug.LogWarning("No previous bets found for rebetting!");
                return;
            }

            // The total is checked against the coins before any spot changes, so a rebet is all or
            // nothing. Example: saved bets of 10 and 20 need 30 coins, and with 25 none are
            // placed.
            float totalRebetAmount = 0f;

            // Calculate total rebet amount
            foreach (var bet in playerRebetsBets)
            {
                totalRebetAmount += bet.amount;
            }

            // Check if player has enough coins before rebetting
            if (PlayerData.Instance.GetTotalCoins() < totalRebetAmount)
            {
                Debug.Log("Not enough coins to rebet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return; // Stop the rebet process if insufficient funds
            }

            // Restore the previous bet values safely
            foreach (var bet in playerRebetsBets)
            {
                // Merged into the spot's entry, if it has one, so each spot keeps a single entry
                AddBets(bet.bet, bet.amount);

                // Coins and the spot's stake are updated here directly rather than through
                // BetAmount.AddBet. SetCurrentBetAmountOnChips then refreshes the spot and the
                // total display.
                PlayerData.Instance.SubtractCoins(bet.amount);
                bet.bet.betAmount += bet.amount;
                bet.bet.SetCurrentBetAmountOnChips();
            }

            Debug.Log("Rebet successful!");
        }

        public void StoreRebet()
        {
            playerRebetsBets.Clear();
            foreach (var bet in playerPlacedBets)
            {
                var newBet = new BetData { bet = bet.bet, amount = bet.amount };
                playerRebetsBets.Add(newBet);
            }
        }

        public void DoubleBet()
        {
            if (playerBets.Count == 0) return;

            // Create a copy of playerBets to avoid modifying the list while iterating
            var betsCopy = new List<BetData>();
            foreach (var bet in playerBets)
            {
                var newBet = new BetData { bet = bet.bet, amount = bet.amount };
                betsCopy.Add(newBet);
            }

            // Iterate through the copy and double the bets
            foreach (var bet in betsCopy)
            {
                // The negated amount makes BackBetAmount add it to the spot's stake and pass its
                // negative to AddCoins; AddBets then adds the same amount to the entry. Example: a
                // spot with 20 ends with 40 in both.
                bet.bet.BackBetAmount(-bet.amount, true);
                AddBets(bet.bet, bet.amount);
            }
            UIManager.Instance.SetTotalBetPlacedValue();
        }

        /// <summary>
        /// Sum of all live entries, 0 when there are none. Bet and clear paths use it to decide
        /// glows and messages.
        /// </summary>
        public float GetTotalBetAmount()
        {
            float totalBetAmount = 0f;
            foreach (var bet in playerBets)
            {
                totalBetAmount += bet.amount;
            }
            return totalBetAmount;
        }

        public string TotalBetToString()
        {
            return GetTotalBetAmount().ToString();
        }

        public void AddPlayerPrevBet()
        {
            playerPlacedBets.Clear();
            foreach (var bet in playerBets)
            {
                BetData data = new BetData();
                data.bet = bet.bet;
                data.amount = bet.amount;
                playerPlacedBets.Add(data);
            }
        }

        /// <summary>
        /// Builds the draw list from the live bets and submits it with the total, then keeps a copy
        /// for Rebet. StoreRebet must run before the snapshot is cleared, since it copies
        /// playerPlacedBets.
        /// </summary>
        public void CheckPlayerPlacedBets()
        {
            playerPlacedBets.Clear();
            List<string> betStrings = new List<string>(); 
            List<ApiHandler.SimpleDraw> drawList = new List<ApiHandler.SimpleDraw>();

            foreach (var bet in playerBets)
            {
                // The draw number is the digits after the spot name's first three characters,
                // taken modulo 10. So "Bet7" gives 7 and "Bet10" gives 0, and a suffix that is not
                // an integer makes int.Parse throw. Quantity and total are the amount cast to int,
                // dropping any fraction.
                BetData data = new BetData();


                // Extract the number part from "Bet1", "Bet5", etc.
                int extractedValue = int.Parse(bet.bet.name.Substring(3)) % 10; // Remove "Bet" prefix
                data.bet = bet.bet;
                data.amount = bet.amount;

                playerPlacedBets.Add(data);

                // Add to list with the new format
                betStrings.Add($"{extractedValue}X{bet.amount}");

                drawList.Add(new ApiHandler.SimpleDraw { drawno = extractedValue, drawqty = (int)bet.amount, drawtotal = (int)bet.amount });
            }

            // Join all bet strings with commas
            string formattedBets = string.Join(",", betStrings);

            Debug.Log("Formatted Bets: " + formattedBets);
            ApiHandler.Instance.CreateBet(TotalBetToString(), drawList);

            StoreRebet();
            playerPlacedBets.Clear();
        }

        /// <summary>
        /// Restores a spot's stake and entry without deducting coins. A null spot is logged and
        /// ignored.
        /// </summary>
        public void SetPreviousBetData(BetAmount chip, float amount)
        {
            if (chip == null)
            {
                Debug.LogWarning("⚠️ SetPreviousBetData: BetAmount is null.");
                return;
            }

            AddBets(chip, amount); // Store old bet amounts
            chip.betAmount += amount;
            chip.SetCurrentBetAmountOnChips(); // Update UI
        }

        public void SetLastSelectedBet(BetAmount bet)
        {
            lastSelectedBet = bet;
        }

        /// <summary>
        /// BackBetAmount already brings the stake to zero and refunds it. The entry is then removed
        /// and the reference cleared, so a repeat call does nothing until another bet sets it.
        /// </summary>
        public void CancelSpecificBet()
        {
            if (lastSelectedBet != null)
            {
                Debug.LogError($"Cancelling last selected bet: {lastSelectedBet.name}");

                // Refund the bet amount to the player
                lastSelectedBet.BackBetAmount(lastSelectedBet.betAmount,true);

                // Reset bet amount
                lastSelectedBet.betAmount = 0f;

                // Update the chip UI
                lastSelectedBet.SetCurrentBetAmountOnChips();

                // Remove this bet from the player's stored bets
                playerBets.RemoveAll(b => b.bet == lastSelectedBet);

                // Clear reference to last selected bet
                lastSelectedBet = null;

                // Update total bet display
                UIManager.Instance.SetTotalBetPlacedValue();
            }
        }

        public void CheckWin(float winValue)
        {
            MonoBehaviour.print("Checkiing Win Value: " + winValue);
        }

        /// <summary>
        /// Every mapped key is checked each frame, but only while IsMappedButtonActive passes. When
        /// the check fails, both key-down and key-up for that spot are dropped.
        /// </summary>
        void Update()
        {
            foreach (var pair in keyToBetMap)
            {
                if (IsMappedButtonActive(pair.Value))
                {
                    if (Input.GetKeyDown(pair.Key))
                    {
                        pair.Value.OnKeyboardPointerDown();
                    }
                    if (Input.GetKeyUp(pair.Key))
                    {
                        pair.Value.OnKeyboardPointerUp();
                    }
                }
            }
        }

        /// <summary>
        /// A spot counts as active only if its GameObject matches one of UIManager's
        /// m_BetableButtons that is non-null, interactable and active in the hierarchy. A missing
        /// UIManager or list returns false.
        /// </summary>
        bool IsMappedButtonActive(MonoBehaviour mapped)
        {
            if (UIManager.Instance == null || UIManager.Instance.m_BetableButtons == null)
                return false;

            foreach (var btn in UIManager.Instance.m_BetableButtons)
            {
                if (btn != null && btn.interactable && btn.gameObject.activeInHierarchy && btn.gameObject == mapped.gameObject)
                    return true;
            }

            return false;
        }


        /// <summary>
        /// Maps spot i to number key i+1 on both the top row and the keypad, with index 9 taking 0.
        /// Example: allBetButtons[0] answers to Alpha1 and Keypad1.
        /// </summary>
        void Start()
        {
            keyToBetMap = new Dictionary<KeyCode, BetAmount>();
            for (int i = 0; i < allBetButtons.Count; i++)
            {
                KeyCode topRowKey = (i == 9) ? KeyCode.Alpha0 : KeyCode.Alpha1 + i;
                KeyCode numPadKey = (i == 9) ? KeyCode.Keypad0 : KeyCode.Keypad1 + i;

                keyToBetMap[topRowKey] = allBetButtons[i];
                keyToBetMap[numPadKey] = allBetButtons[i];
            }
        }

        /// <summary>
        /// Drops the entry without touching the spot's stake or coins; ClearThisBet changes those
        /// itself before calling here.
        /// </summary>
        public void RemoveSpecificBet(BetAmount bet)
        {
            playerBets.RemoveAll(b => b.bet == bet);
        }

        /// <summary>
        /// Refunds the entry's amount rather than the spot's betAmount, then zeroes the stake,
        /// removes the entry and refreshes the total. A spot with no entry is left unchanged.
        /// </summary>
        public void RemoveAndRefundSpecificBet(BetAmount bet)
        {
            BetData existingBet = playerBets.Find(b => b.bet == bet);

            if (existingBet != null)
            {
                // Refund the bet amount to the player
                bet.BackBetAmount(existingBet.amount, true);

                // Set bet amount to 0 and reset the chip
                bet.betAmount = 0f;
                bet.SetCurrentBetAmountOnChips();

                playerBets.RemoveAll(b => b.bet == bet);

                // Update total bet display
                UIManager.Instance.SetTotalBetPlacedValue();
            }
        }
    }

    /// <summary>
    /// Pairs a spot with an amount; used for live bets, the submitted snapshot and the rebet copy.
    /// </summary>
    [System.Serializable]
    public class BetData
    {
        public BetAmount bet;
        public float amount;
    }
}
