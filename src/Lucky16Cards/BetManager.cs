/*
 * A singleton that owns the round's bets. Each BetAmount spot reports chips through AddBets, which
 * keeps one BetData per spot in playerBets. The clear, cancel, double and rebet methods walk that
 * list and change the spots through BackBetAmount or betAmount. CheckPlayerPlacedBets sends the
 * non-special entries to ApiHandler.CreateBet and snapshots them into playerRebetsBets for Rebet.
 * It also holds the chip size, scales the selected chip button, and maps number keys to spots,
 * feeding key down and up to them every frame.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Lucky16Cards
{
    public class BetManager : MonoBehaviour
    {
        public static BetManager Instance { get; private set; }
        /// <summary>
        /// Chip size placed by each spot click. Awake sets it to 5, and SetCurrentBet changes it.
        /// </summary>
        public float currentBetAmount = 0;

        /// <summary>
        /// Holds at most one entry per spot, because AddBets merges entries, for Rebet too.
        /// </summary>
        public List<BetData> playerBets = new List<BetData>(); // List to store all player bets

        /// <summary>
        /// Filled from playerBets at submit or by AddPlayerPrevBet, and copied into
        /// playerRebetsBets by StoreRebet.
        /// </summary>
        public List<BetData> playerPlacedBets = new List<BetData>();

        /// <summary>
        /// Snapshot of the last submitted round, which Rebet replays.
        /// </summary>
        public List<BetData> playerRebetsBets = new List<BetData>();

        private GameObject lastSelectedButton;

        /// <summary>
        /// The spot that last received a chip; CancelSpecificBet empties it.
        /// </summary>
        private BetAmount lastSelectedBet;

        public GameObject DefaultLastSelectedGlow; // Default glow on card_02_000

        private Vector3 defaultScale; // Default scale of the first button

        [Header("Keyboard Bet Mapping")]
        public List<BetAmount> allBetButtons; // Assign in inspector in correct order

        /// <summary>
        /// Built in Start from allBetButtons and read every frame by Update.
        /// </summary>
        private Dictionary<KeyCode, BetAmount> keyToBetMap = new Dictionary<KeyCode, BetAmount>();

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                // A second instance destroys its GameObject and returns before touching the chip
                // size or glow state.
                Destroy(gameObject);
                return;
            }

            currentBetAmount = 5;

            // Store the default scale of the DefaultLastSelectedGlow
            if (DefaultLastSelectedGlow != null)
            {
                defaultScale = DefaultLastSelectedGlow.transform.localScale;
                // Counts the default glow as already selected, so the first SetBetGlow shrinks it
                // back to its stored scale.
                lastSelectedButton =
                    DefaultLastSelectedGlow; // Set the default glow as the initially selected button
            }
        }

        public void SetCurrentBet(float value)
        {
            if (!ApiHandler.Instance.isExeBuild)
            {
                SoundManager.Instance.PlayButtonClickSound();
            }

            currentBetAmount = value;
            print("Current Bet Value : " + currentBetAmount);
        }

        /// <summary>
        /// Merges by spot reference: an existing entry grows by the amount, otherwise a new one is
        /// appended. It only records the bet; coins and the spot's betAmount are left to the
        /// caller.
        /// </summary>
        public void AddBets(BetAmount bet, float betAmount)
        {
            BetData existingBet = playerBets.Find(b => b.bet == bet);
            if (existingBet != null)
            {
                existingBet.amount += betAmount;
            }
            else
            {
                BetData newBet = new BetData
                {
                    bet = bet,
                    amount = betAmount
                };
                playerBets.Add(newBet);
            }
        }

        /// <summary>
        /// Only one button is enlarged at a time. The previous button returns to its resting scale
        /// and the new one tweens to 1.1.
        /// </summary>
        public void SetBetGlow(GameObject button)
        {
            // Reset the previously selected button's scale
            if (lastSelectedButton != null && lastSelectedButton != button)
            {
                ResetButton(lastSelectedButton);
            }

            // Apply glow effect to the new selected button
            ApplyGlow(button);

            // Store the newly selected button
            lastSelectedButton = button;
        }

        private void ResetButton(GameObject button)
        {
            RectTransform buttonRect = button.GetComponent<RectTransform>();
            // Killing running tweens keeps a half-finished grow or shrink from fighting the new
            // tween.
            buttonRect.DOKill();

            // Only the default glow has a non-unit resting scale, the one stored in Awake.
            Vector3 targetScale = button == DefaultLastSelectedGlow ? defaultScale : Vector3.one;
            buttonRect.DOScale(targetScale, 0.2f).SetEase(Ease.OutBack);
        }

        private void ApplyGlow(GameObject button)
        {
            RectTransform buttonRect = button.GetComponent<RectTransform>();
            buttonRect.DOKill();

            buttonRect.DOScale(1.1f, 0.2f).SetEase(Ease.OutBack);
        }

        /// <summary>
        /// Each spot gets its entry amount back with a refund. The list is emptied after the loop,
        /// so indices stay valid while iterating.
        /// </summary>
        public void ClearAllBetAndReturnCoins()
        {
            for (var i = 0; i < playerBets.Count; i++)
            {
                var bet = playerBets[i];
                bet.bet.BackBetAmount(bet.amount, true);
                Image betImage = bet.bet.gameObject.GetComponent<Image>();
            }

            playerBets.Clear(); // Clear all bets
            UIManager.Instance.SetTotalBetPlacedValue();
        }

        /// <summary>
        /// Same walk without refunds, for bets whose coins are not to be returned.
        /// </summary>
        public void ClearPlayerBetsAndNoReturnCoins()
        {
            for (var i = 0; i < playerBets.Count; i++)
            {
                var bet = playerBets[i];
                bet.bet.BackBetAmount(bet.amount, false);
            }

            playerBets.Clear(); // Clear all bets
            UIManager.Instance.SetTotalBetPlacedValue();
        }

        public void Rebet()
        {
          
            // Disabled before the checks, so an empty or unaffordable rebet still turns the button
            // off.
            UIManager.Instance.m_RebetButton.interactable = false;

            if (playerRebetsBets.Count == 0)
            {
                Debug.LogWarning("No previous bets found for rebetting!");
                return;
            }

            // The whole cost is checked first, so the rebet goes on in full or not at all. Entries
            // of 10 and 25 need 35 coins.
            float totalBetCost = 0f;
            foreach (var bet in playerRebetsBets)
            {
                totalBetCost += bet.amount;
            }

            // Check if player has enough coins
            if (PlayerData.Instance.GetTotalCoins() < totalBetCost)
            {
                Debug.Log("Not enough coins to rebet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            foreach (var bet in playerRebetsBets)
            {
                // Merged into the spot's entry, so rebetting onto a spot that already holds chips
                // keeps one entry for it.
                AddBets(bet.bet, bet.amount);

                // Deduct coins and update chip UI
                PlayerData.Instance.SubtractCoins(bet.amount);
                // The spot's own amount and chip UI are raised directly here, alongside the merged
                // manager entry.
                bet.bet.betAmount += bet.amount;
                bet.bet.SetCurrentBetAmountOnChips(); // This updates both chipBackground and text properly
            }

            Debug.Log("Rebet successful!");
        }

        /// <summary>
        /// Cleared first, so the snapshot holds only the latest round. Fresh BetData copies keep
        /// later changes to playerPlacedBets from reaching it.
        /// </summary>
        public void StoreRebet()
        {
            playerRebetsBets.Clear();

            foreach (var bet in playerPlacedBets)
            {
                BetData newBet = new BetData
                {
                    bet = bet.bet,
                    amount = bet.amount,
                };
                playerRebetsBets.Add(newBet);
            }
        }

        /// <summary>
        /// Adds each spot's current amount to itself again: a spot at 20 ends at 40, and its entry
        /// at 40.
        /// </summary>
        public void DoubleBet()
        {
            if (playerBets.Count == 0)
            {
                return; // Prevents issues if all bets are cleared
            }

            // The copy fixes each amount before AddBets starts raising the live entries.
            List<BetData> tempBets = new List<BetData>();

            foreach (var bet in playerBets)
            {
                BetData newBet = new BetData
                {
                    bet = bet.bet,
                    amount = bet.amount,
                };
                tempBets.Add(newBet);
            }

            foreach (var bet in tempBets)
            {
                // The negated amount makes BackBetAmount raise the spot by the amount and pass a
                // negative value to AddCoins.
                bet.bet.BackBetAmount(-bet.amount, true);
                AddBets(bet.bet, bet.amount);
            }

            UIManager.Instance.SetTotalBetPlacedValue();
        }

        /// <summary>
        /// Entries on special spots are skipped, while an entry whose spot is null still counts.
        /// </summary>
        public float GetTotalBetAmount()
        {
            float totalBetAmount = 0;

            foreach (var bets in playerBets)
            {
                if (bets.bet == null || !bets.bet.isSpecialBet)
                {
                    totalBetAmount += bets.amount;
                }
               
            }

            return totalBetAmount;
        }

        public string TotalBetToString()
        {
            return GetTotalBetAmount().ToString();
        }

        /// <summary>
        /// Plain copy of playerBets, special entries included, unlike CheckPlayerPlacedBets.
        /// </summary>
        public void AddPlayerPrevBet()
        {
            playerPlacedBets.Clear();

            foreach (var bet in playerBets)
            {
                BetData newBet = new BetData();
                newBet.bet = bet.bet;
                newBet.amount = bet.amount;
                playerPlacedBets.Add(newBet);
            }
        }

        /// <summary>
        /// Submits the round. It builds one SimpleDraw per non-special entry and sends them with
        /// the total to ApiHandler.CreateBet. It then snapshots the same entries for Rebet and
        /// empties playerPlacedBets.
        /// </summary>
        public void CheckPlayerPlacedBets()
        {
            // Clear previous placed bets
            playerPlacedBets.Clear();

            // Formatted personal numbers and their quantities
            List<string> personalNumberQuantities = new List<string>();

            List<ApiHandler.SimpleDraw> lstSimpleDraw = new List<ApiHandler.SimpleDraw>();
            // Iterate over all player bets
            foreach (BetData bet in playerBets)
            {
                if (bet.bet != null && bet.bet.isSpecialBet) continue;

                // Add the BetData to playerPlacedBets
                BetData newBet = new BetData();
                newBet.bet = bet.bet;
                newBet.amount = bet.amount;
                playerPlacedBets.Add(newBet);

                // Create the formatted string: e.g. "29X10"
                string personalNumber = bet.bet.name.Substring(4); // Remove the name prefix

                // personalNumber is the spot's GameObject name without its first four characters;
                // a name shorter than four characters throws.
                personalNumberQuantities.Add($"{personalNumber}X{bet.amount}");

                // Quantity and total are the same truncated int, so an amount of 7.5 is sent as 7.
                lstSimpleDraw.Add(new ApiHandler.SimpleDraw()
                {
                    drawno = personalNumber, drawqty = (int)bet.amount, drawtotal = (int)bet.amount
                });
            }


            // Join the formatted bets with commas
            string formattedBets = string.Join(",", personalNumberQuantities);

            // Debug the result
            Debug.Log($"Formatted Bets: {formattedBets}");

            // Send the bets to the server
            ApiHandler.Instance.CreateBet(
                TotalBetToString(),
                lstSimpleDraw
            );

            // StoreRebet copies playerPlacedBets before it is cleared, so the rebet snapshot is
            // exactly the submitted entries.
            StoreRebet();
            playerPlacedBets.Clear();
        }

        /// <summary>
        /// Restores a bet on a spot without touching coins. A null spot is logged and ignored.
        /// </summary>
        public void SetPreviousBetData(BetAmount chip, float amount)
        {
            if (chip == null)
            {
                Debug.LogWarning("⚠️ SetPreviousBetData: BetAmount is null.");
                return;
            }

            AddBets(chip, amount);

            chip.betAmount += amount;
            chip.SetCurrentBetAmountOnChips();
        }

        public void SetLastSelectedBet(BetAmount bet)
        {
            lastSelectedBet = bet;
        }

        /// <summary>
        /// Refunds and empties the last spot that received a chip and drops its entries.
        /// lastSelectedBet is cleared, so a second call does nothing until another chip is placed.
        /// </summary>
        public void CancelSpecificBet()
        {
            if (lastSelectedBet != null)
            {
                Debug.LogError("Cancelling last selected bet: " + lastSelectedBet.name);
                lastSelectedBet.BackBetAmount(lastSelectedBet.betAmount, true);
                lastSelectedBet.betAmount = 0;
                lastSelectedBet.SetCurrentBetAmountOnChips();

                // Only remove bets linked to this BetAmount
                playerBets.RemoveAll(b => b.bet == lastSelectedBet);
                lastSelectedBet = null; // Clear reference

                UIManager.Instance.SetTotalBetPlacedValue();
            }
        }

        public void CheckWin(float winValue)
        {
            print("Checkiing Win Value: " + winValue);
        }

        private void Update()
        {
            // A spot is reached by both its top-row and keypad keys, but only while it is an
            // interactable, active entry of UIManager.m_BetableButtons.
            foreach (var entry in keyToBetMap)
            {
                var mapped = entry.Value;
                if (IsMappedButtonActive(mapped))
                {
                    if (Input.GetKeyDown(entry.Key))
                    {
                        mapped.OnKeyboardPointerDown();
                    }

                    if (Input.GetKeyUp(entry.Key))
                    {
                        mapped.OnKeyboardPointerUp();
                    }
                }
            }
        }

        /// <summary>
        /// Matches by GameObject, so the mapped spot must share its GameObject with one of those
        /// selectables.
        /// </summary>
        private bool IsMappedButtonActive(MonoBehaviour mapped)
        {
            if (UIManager.Instance == null || UIManager.Instance.m_BetableButtons == null)
            {
                return false;
            }

            foreach (var selectable in UIManager.Instance.m_BetableButtons)
            {
                if (selectable != null && selectable.interactable && selectable.gameObject.activeInHierarchy)
                {
                    if (selectable.gameObject == mapped.gameObject)
                    {
                        return true;
                    }
                }
            }

            return false;
        }


        private void Start()
        {
            keyToBetMap = new Dictionary<KeyCode, BetAmount>();
            for (int i = 0; i < allBetButtons.Count; i++)
            {
                // Indices 0 to 8 map to keys 1 to 9 and index 9 maps to 0, so the tenth spot sits
                // on the 0 key.
                KeyCode numKey = i == 9 ? KeyCode.Alpha0 : KeyCode.Alpha1 + i;
                KeyCode kpKey = i == 9 ? KeyCode.Keypad0 : KeyCode.Keypad1 + i;
                keyToBetMap[numKey] = allBetButtons[i];
                keyToBetMap[kpKey] = allBetButtons[i];
            }
        }

        /// <summary>
        /// Drops the spot's entries without touching coins or the spot's betAmount.
        /// </summary>
        public void RemoveSpecificBet(BetAmount bet)
        {
            playerBets.RemoveAll(b => b.bet == bet);
        }

        /// <summary>
        /// Refunds the manager entry's amount, not the spot's betAmount, then zeroes the spot and
        /// drops the entry. A spot with no entry is left alone.
        /// </summary>
        public void RemoveAndRefundSpecificBet(BetAmount bet)
        {
            BetData existingBet = playerBets.Find(b => b.bet == bet);
            if (existingBet != null)
            {
                bet.BackBetAmount(existingBet.amount, true); // Refund coins
                bet.betAmount = 0;
                bet.SetCurrentBetAmountOnChips(); // Update UI

                playerBets.RemoveAll(b => b.bet == bet); // Remove from list
                UIManager.Instance.SetTotalBetPlacedValue(); // Refresh total UI
            }
        }
    }
}
