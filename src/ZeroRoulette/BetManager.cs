/*
 * Keeps the table of pending stakes as one shared list, with one BetData per spot, and turns it
 * into a bet request, a rebet copy and on-screen chip and glow state. Stakes enter playerBets
 * through UpdateBetAmount, which adds to an entry, or SetBetAmountExact, which overwrites it.
 * CheckPlayerPlacedBets copies the table into playerPlacedBets, expands each entry into per-number
 * draws for ApiHandler.CreateBet, then calls StoreRebet to copy the placed list into
 * playerRebetsBets. Rebet replays that copy onto the table and deducts coins. The clear, double
 * and cancel methods refund or discard stakes and then refresh the total display, and the hover
 * method shows a payout hint chosen by object name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZeroRoulette
{
    /// <summary>
    /// Acts as a scene singleton through Instance, and other scripts reach the bet table through
    /// that property.
    /// </summary>
    public class BetManager : MonoBehaviour
    {
        /// <summary>
        /// Stakes for the round being built. UpdateBetAmount and SetBetAmountExact look an entry up
        /// by BetAmount reference before adding one, so a spot staked only through them has a
        /// single entry.
        /// </summary>
        public List<BetData> playerBets = new List<BetData>();

        /// <summary>
        /// Chip value picked by the player. Awake sets it to 1 and SetCurrentBet changes it; no
        /// other method here reads it.
        /// </summary>
        public float currentBetAmount;

        /// <summary>
        /// Snapshot of playerBets made by AddPlayerPrevBet or CheckPlayerPlacedBets. Each entry has
        /// its own betValues list, and StoreRebet reads from this list.
        /// </summary>
        public List<BetData> playerPlacedBets = new List<BetData>();

        /// <summary>
        /// Source list that Rebet replays. It holds copies, so replaying merges amounts into
        /// playerBets without changing these entries, and the same rebet can run again.
        /// </summary>
        public List<BetData> playerRebetsBets = new List<BetData>();
        /// <summary>
        /// Set by the first BetManager to wake, and left unchanged when a later one destroys
        /// itself.
        /// </summary>
        public static BetManager Instance { get; private set; }

        /// <summary>
        /// Glow treated as selected before any SetBetGlow call, so the first call can turn it off.
        /// </summary>
        public GameObject DefaultLastSelectedGlow;
        /// <summary>
        /// Glow object last turned on by SetBetGlow, and the next call deactivates it.
        /// </summary>
        private GameObject lastSelectedGlow;
        /// <summary>
        /// Spot that CancelSpecificBet acts on. It is set by SetLastSelectedBet and cleared after a
        /// cancel.
        /// </summary>
        private BetAmount lastSelectedBet;


        /// <summary>
        /// A second instance destroys its GameObject and returns before the defaults below are set,
        /// so only the surviving instance gets them.
        /// </summary>
        private void Awake()
        {
            if (Instance == null)
                Instance = this;
            else
            {
                Destroy(gameObject);
                return;
            }

            // Starting chip value until SetCurrentBet is called.
            currentBetAmount = 1;

            // Seeds the selection so the default glow is switched off when the player first picks
            // another one.
            lastSelectedGlow = DefaultLastSelectedGlow;
        }

        /// <summary>
        /// Stores the chosen chip value. The click sound plays only when ApiHandler reports this is
        /// not an exe build.
        /// </summary>
        public void SetCurrentBet(float value)
        {
            if (!ApiHandler.Instance.isExeBuild)
            {
                SoundManager.Instance.PlayButtonClickSound();
            }

            currentBetAmount = value;
        }

        /// <summary>
        /// Adds to a spot's stake instead of overwriting it. For example, a spot holding 5 with 2
        /// added becomes 7. A new entry copies the spot's BetValues into its own list, so later
        /// changes to the spot's list leave the entry as it was.
        /// </summary>
        public void UpdateBetAmount(BetAmount bet, float betAmount)
        {
            BetData data = playerBets.Find(b => b.bet == bet);

            if (data != null)
            {
                data.amount += betAmount;
            }
            else
            {
                BetData newData = new BetData
                {
                    bet = bet,
                    amount = betAmount,
                    betValues = new List<float>(bet.BetValues)
                };
                playerBets.Add(newData);
            }
        }

        /// <summary>
        /// Swaps the highlight: when Glow_1 is lit and Glow_2 is passed, Glow_1 is turned off and
        /// Glow_2 on. Passing the lit glow again keeps it on, because the reset is skipped for the
        /// same object.
        /// </summary>
        public void SetBetGlow(GameObject glow)
        {
            if (lastSelectedGlow != null && lastSelectedGlow != glow)
            {
                ResetButton(lastSelectedGlow);
            }
            ApplyGlow(glow);
            lastSelectedGlow = glow;
        }

        /// <summary>
        /// Deactivates the object only when its name is Glow_1 through Glow_8. Any other name is
        /// left untouched.
        /// </summary>
        private void ResetButton(GameObject glow)
        {
            switch (glow.name)
            {
                case "Glow_1":
                    glow.SetActive(false);
                    break;
                case "Glow_2":
                    glow.SetActive(false);
                    break;
                case "Glow_3":
                    glow.SetActive(false);
                    break;
                case "Glow_4":
                    glow.SetActive(false);
                    break;
                case "Glow_5":
                    glow.SetActive(false);
                    break;
                case "Glow_6":
                    glow.SetActive(false);
                    break;
                case "Glow_7":
                    glow.SetActive(false);
                    break;
                case "Glow_8":
                    glow.SetActive(false);
                    break;
            }
        }

        /// <summary>
        /// Activates the object only when its name is Glow_1 through Glow_8. Other names stay as
        /// they are.
        /// </summary>
        private void ApplyGlow(GameObject glow)
        {
            switch (glow.name)
            {
                case "Glow_1":
                    glow.SetActive(true);
                    break;
                case "Glow_2":
                    glow.SetActive(true);
                    break;
                case "Glow_3":
                    glow.SetActive(true);
                    break;
                case "Glow_4":
                    glow.SetActive(true);
                    break;
                case "Glow_5":
                    glow.SetActive(true);
                    break;
                case "Glow_6":
                    glow.SetActive(true);
                    break;
                case "Glow_7":
                    glow.SetActive(true);
                    break;
                case "Glow_8":
                    glow.SetActive(true);
                    break;
            }
        }

        /// <summary>
        /// Calls BackBetAmount with each entry's full amount and true, then empties the table and
        /// refreshes the total. An empty table only refreshes the display.
        /// </summary>
        public void ClearAllBetAndReturnCoins()
        {
            for (int i = 0; i < playerBets.Count; i++)
            {
                BetData data = playerBets[i];
                float amount = data.amount;
                data.bet.BackBetAmount(amount, true);
            }
            playerBets.Clear();
            UIManager.Instance.SetTotalBetPlacedValue();
        }

        /// <summary>
        /// Calls BackBetAmount with false for each entry, except entries whose spot's GameObject
        /// name starts with "Ne_". Those are skipped, and their presence triggers a chip wipe
        /// across every betable button. For example, a table holding one "Ne_" entry and one plain
        /// spot calls BackBetAmount once, for the plain spot, and then wipes every button's chips.
        /// </summary>
        public void ClearPlayerBetsAndNoReturnCoins()
        {
            bool hasNeBet = false;

            for (int i = 0; i < playerBets.Count; i++)
            {
                BetData data = playerBets[i];
                if (data.bet != null && data.bet.gameObject.name.StartsWith("Ne_"))
                {
                    hasNeBet = true;
                    continue;
                }
                data.bet.BackBetAmount(data.amount, false);
            }

            // Runs once after the loop, however many "Ne_" entries were found.
            if (hasNeBet)
                ClearAllChipsFromBetableButtons();

            // Empties the table whichever branch ran, so the skipped "Ne_" entries are dropped as
            // well.
            playerBets.Clear();
            UIManager.Instance.SetTotalBetPlacedValue();
        }

        /// <summary>
        /// Removes the chip visuals and zeroes the stake on every button in UIManager's betable
        /// list. Buttons with no BetAmount component or no chipsParrent are skipped.
        /// </summary>
        private void ClearAllChipsFromBetableButtons()
        {
            foreach (var button in UIManager.Instance.m_BetableButtons)
            {
                var betAmount = button.GetComponent<BetAmount>();

                if (betAmount == null)
                    continue;

                if (betAmount.chipsParrent == null)
                    continue;

                // Walks the children from the last index down to 0 and destroys each one.
                for (int i = betAmount.chipsParrent.childCount - 1; i >= 0; i--)
                {
                    Destroy(betAmount.chipsParrent.GetChild(i).gameObject);
                }

                // With currentChips null, code such as Rebet's special-neighbour branch creates a
                // new chip the next time this spot is staked.
                betAmount.currentChips = null;

                betAmount.betAmount = 0f;
            }
        }
        /// <summary>
        /// Replays the stored rebet list on top of whatever is already on the table. The coin check
        /// covers the whole list before any change, so either every stored bet is placed or none
        /// is.
        /// </summary>
        public void Rebet()
        {
            // The button is disabled before either early return, so an empty or unaffordable rebet
            // also leaves it disabled.
            UIManager.Instance.m_RebetButton.interactable = false;

            if (playerRebetsBets.Count == 0)
            {
                Debug.LogWarning("No previous bets found for rebetting!");
                return;
            }

            // Check if the player has enough coins
            float totalBetAmount = 0f;
            // Required coins equal the sum of the stored amounts. For example, stored stakes of 10
            // and 5 need 15, and with 14 coins nothing is placed.
            foreach (var betData in playerRebetsBets)
            {
                totalBetAmount += betData.amount;
            }

            if (PlayerData.Instance.GetTotalCoins() < totalBetAmount)
            {
                Debug.Log("Not enough coins to rebet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return; // Player doesn't have enough coins
            }

            StringBuilder rebetLogBuilder = new StringBuilder();

            foreach (var previousBetData in playerRebetsBets)
            {
                // Merged into the spot's entry when it already has one, so each spot keeps a
                // single BetData; playerRebetsBets stays unchanged and can be replayed again.
                UpdateBetAmount(previousBetData.bet, previousBetData.amount);
                // Coins are taken per entry, right after that entry's amount is merged into the
                // table.
                PlayerData.Instance.SubtractCoins(previousBetData.amount);

                // Build rebet log info
                int betValueCount = previousBetData.betValues?.Count ?? 0;
                // Splits the amount only for the log line. For example, 12 over three values logs
                // 4 for each value; with no values the whole amount is logged once.
                float perValueAmount = betValueCount > 0 ? previousBetData.amount / betValueCount : previousBetData.amount;

                if (betValueCount > 0)
                {
                    foreach (var val in previousBetData.betValues)
                    {
                        // The value 37 is shown as "00"; any other value is cut to an int.
                        string displayVal = Mathf.Approximately(val, 37f) ? "00" : ((int)val).ToString();

                        if (rebetLogBuilder.Length > 0)
                            rebetLogBuilder.Append(",");

                        rebetLogBuilder.Append($"{displayVal}x{perValueAmount}");
                    }
                }

                // Update bet amount on the active bet
                if (previousBetData.bet.useSpecialNeighbour)
                {
                    // Special-neighbour spots spread their amount over their target spots. For
                    // example, 20 over 4 targets adds 5 to each target's betAmount. A chip is
                    // created under a target's chipsParrent when it has none, and its label shows
                    // the target's running total.
                    int totalTargets = previousBetData.bet.BetAmountTargets.Count;

                    if (totalTargets > 0)
                    {
                        float amountPerTarget = previousBetData.amount / totalTargets;

                        foreach (var target in previousBetData.bet.BetAmountTargets)
                        {
                            if (target == null) continue;

                            target.betAmount += amountPerTarget;

                            if (target.currentChips == null)
                            {
                                target.currentChips = Instantiate(UIManager.Instance.chipsPrefab, target.chipsParrent);
                            }

                            target.currentChips.chipsValueText.text = target.betAmount.ToString();
                        }
                    }
                }
                else if (previousBetData.bet.IsNeighbourBet)
                {
                    // Neighbour spots hand ApplyPreviousNeighbourBet a per-number share. For
                    // example, 10 over 5 numbers passes 2; with no numbers the whole amount is
                    // passed.
                    int targetNums = previousBetData.bet.BetValues.Count;
                    float perNumAmount = targetNums > 0 ? previousBetData.amount / targetNums : previousBetData.amount;

                    previousBetData.bet.ApplyPreviousNeighbourBet(perNumAmount);
                }
                else
                {
                    // A plain spot takes the whole amount and then redraws its chips from the new
                    // total.
                    previousBetData.bet.betAmount += previousBetData.amount;
                    previousBetData.bet.SetCurrentBetAmountOnChips();
                }
            }
            // Refreshes the total after all entries are placed, not once per entry.
            UIManager.Instance.SetTotalBetPlacedValue(); // Update UI with total bet
            Debug.Log($"Rebet placed on: {rebetLogBuilder}");
            Debug.Log("Rebet successful!");
        }

        /// <summary>
        /// Replaces the rebet list with copies of playerPlacedBets. When playerPlacedBets is empty,
        /// the rebet list ends up empty and Rebet only logs a warning. It must run before
        /// playerPlacedBets is cleared.
        /// </summary>
        public void StoreRebet()
        {
            playerRebetsBets.Clear();

            foreach (var previousBetData in playerPlacedBets)
            {
                BetData newBetData = new BetData
                {
                    bet = previousBetData.bet,
                    amount = previousBetData.amount,
                    betValues = new List<float>(previousBetData.betValues)
                };
                playerRebetsBets.Add(newBetData);
            }
        }

        /// <summary>
        /// Places every pending stake once more, as the other games' DoubleBet does: taking a
        /// negative amount back adds it to the spot and takes it off the coins.
        /// </summary>
        public void DoubleBet()
        {
            // Loops over a copy of the list, so any change UpdateBetAmount makes to playerBets
            // cannot disturb the loop.
            foreach (var betData in playerBets.ToList())
            {
                // Captured before UpdateBetAmount adds to the entry, so each stake is doubled
                // once. For example, 5 becomes 10, not 20.
                float amount = betData.amount;
                betData.bet.BackBetAmount(-amount, true);
                UpdateBetAmount(betData.bet, amount);
            }
            UIManager.Instance.SetTotalBetPlacedValue();
        }

        /// <summary>
        /// Sums the amounts of the pending stakes and returns 0 for an empty table.
        /// </summary>
        public float GetTotalBetAmount()
        {
            float totalBet = 0;
            foreach (var betData in playerBets)
            {
                totalBet += betData.amount;
            }
            return totalBet;
        }

        /// <summary>
        /// Formats the float total with its default ToString.
        /// </summary>
        public string TotalBetToString()
        {
            return GetTotalBetAmount().ToString();
        }

        /// <summary>
        /// Rebuilds playerPlacedBets as independent copies of the current table and leaves
        /// playerBets untouched.
        /// </summary>
        public void AddPlayerPrevBet()
        {
            playerPlacedBets.Clear();
            foreach (var betData in playerBets)
            {
                BetData newBetData = new BetData
                {
                    bet = betData.bet,
                    amount = betData.amount,
                    betValues = new List<float>(betData.betValues)
                };
                playerPlacedBets.Add(newBetData);
            }
        }

        /// <summary>
        /// Submits the table. Each entry is copied into playerPlacedBets and expanded into one
        /// SimpleDraw per number, and the draws go to ApiHandler.CreateBet together with the summed
        /// total. Afterwards the placed copy feeds StoreRebet and is cleared. Spots fall into three
        /// kinds: special-neighbour spots (expanded through their targets), neighbour spots (each
        /// number labelled by itself) and all other spots (each number labelled with the joined
        /// group).
        /// </summary>
        public void CheckPlayerPlacedBets()
        {
            playerPlacedBets.Clear();

            List<string> betStrings = new List<string>();
            List<ApiHandler.SimpleDraw> draws = new List<ApiHandler.SimpleDraw>();
            float totalBetAmount = 0f;

            foreach (var betData in playerBets)
            {
                BetData newBetData = new BetData
                {
                    bet = betData.bet,
                    amount = betData.amount,
                    betValues = new List<float>(betData.betValues)
                };
                playerPlacedBets.Add(newBetData);

                int valueCount = betData.betValues.Count;

                // For example, 20 on a special spot with 2 targets of 2 numbers each gives 10 per
                // target and 5 per number. Each draw is labelled with its target's numbers joined
                // by "-".
                if (betData.bet.useSpecialNeighbour)
                {
                    Debug.Log("=== Special Neighbour Bet: " + betData.bet.gameObject.name + " ===");

                    int totalTargets = betData.bet.BetAmountTargets.Count;
                    // With no targets the share is 0 and no draws are made, though the full amount
                    // still counts toward the total.
                    float amountPerTarget = totalTargets > 0 ? betData.amount / totalTargets : 0;

                    foreach (BetAmount target in betData.bet.BetAmountTargets)
                    {
                        if (target == null) continue;

                        List<string> targetValues = new List<string>();
                        foreach (float val in target.BetValues)
                        {
                            targetValues.Add(Mathf.Approximately(val, 37f) ? "00" : ((int)val).ToString());
                        }

                        string labelStr = string.Join("-", targetValues);
                        float totalOnTarget = amountPerTarget;
                        // A target with no numbers gets 0 per number and adds no draws.
                        float perNumberAmount = target.BetValues.Count > 0 ? totalOnTarget / target.BetValues.Count : 0;

                        // Log per-target breakdown
                        Debug.Log("Target: " + target.gameObject.name +
                            " | Values: [" + labelStr + "]" +
                            $" | Total On Target: {totalOnTarget} | " +
                            $"Per Value Amount: {perNumberAmount}");

                        foreach (float val in target.BetValues)
                        {
                            string valStr = Mathf.Approximately(val, 37f) ? "00" : ((int)val).ToString();
                            betStrings.Add($"{valStr}x{perNumberAmount}");

                            ApiHandler.SimpleDraw draw = new ApiHandler.SimpleDraw
                            {
                                drawno = valStr,
                                drawqty = perNumberAmount,
                                drawtotal = perNumberAmount,
                                label = labelStr
                            };
                            draws.Add(draw);

                            // Final API-level log
                            Debug.Log("Special Neighbour Draw => drawno: " + draw.drawno + $", qty: {draw.drawqty}, label: " + draw.label);
                        }
                    }

                    // The full stake counts once here, and continue skips the common split below,
                    // so this entry is not expanded a second time.
                    totalBetAmount += betData.amount;
                    continue; // Skip common logic for special neighbour
                }

                // Even split across the entry's own numbers, or 0 when it has none.
                float perValueAmount = valueCount > 0 ? betData.amount / valueCount : 0;
                totalBetAmount += betData.amount;

                // Normalize 37 → "00" for display
                List<string> displayVals = new List<string>();
                foreach (float val in betData.betValues)
                {
                    if (Mathf.Approximately(val, 37f))
                        displayVals.Add("00");
                    else
                        displayVals.Add(((int)val).ToString());
                }

                string joinedValues = string.Join("-", displayVals);

                // Neighbour spots give each number its own bet string and use the number alone as
                // its label. For example, 10 over numbers 3 and 26 gives "3x5" and "26x5".
                if (betData.bet.IsNeighbourBet)
                {
                    foreach (float val in betData.betValues)
                    {
                        string valStr = (Mathf.Approximately(val, 37f)) ? "00" : ((int)val).ToString();
                        betStrings.Add($"{valStr}x{perValueAmount}");

                        var draw = new ApiHandler.SimpleDraw
                        {
                            drawno = valStr,
                            drawqty = perValueAmount,
                            drawtotal = perValueAmount,
                            label = valStr
                        };
                        draws.Add(draw);
                    }
                }
                else
                {
                    // Other spots give one string for the whole group. For example, 10 on a split
                    // of 5 and 8 gives "5-8x5", and both draws carry the label "5-8" with quantity
                    // 5.
                    betStrings.Add($"{joinedValues}x{perValueAmount}");
                    foreach (float val in betData.betValues)
                    {
                        string valStr = (Mathf.Approximately(val, 37f)) ? "00" : ((int)val).ToString();
                        var draw = new ApiHandler.SimpleDraw
                        {
                            drawno = valStr,
                            drawqty = perValueAmount,
                            drawtotal = perValueAmount,
                            label = joinedValues
                        };
                        draws.Add(draw);
                    }
                }
            }

            // Create comma-separated string
            string formattedBets = string.Join(",", betStrings);

            Debug.Log("Formatted Bets: " + formattedBets);
            // The total is sent as a string built from the full amounts, alongside the per-number
            // draws.
            ApiHandler.Instance.CreateBet(totalBetAmount.ToString(), draws);

            // Runs while playerPlacedBets still holds this round's copies, because StoreRebet
            // reads from it.
            StoreRebet();

            // Cleared after the rebet copy is taken, so later snapshots start empty.
            playerPlacedBets.Clear();
        }

        /// <summary>
        /// Restores a stake: it overwrites the table entry, sets the spot's betAmount to match and
        /// redraws its chips. It then rebuilds both the placed snapshot and the rebet list from the
        /// entire table, not from this spot alone. A null spot logs a warning and changes nothing.
        /// </summary>
        public void SetPreviousBetData(BetAmount chip, float amount)
        {
            if (chip == null)
            {
                Debug.LogWarning("\u26A0\uFE0F SetPreviousBetData: BetAmount is null.");
                return;
            }

            // Set amount in BetManager first
            SetBetAmountExact(chip, amount);

            // Then sync to BetAmount so visuals update properly
            chip.betAmount = amount;
            // Redraws the chip from the betAmount just assigned, so the visuals match the table
            // entry.
            chip.SetCurrentBetAmountOnChips();

            // Snapshot first, because StoreRebet copies from playerPlacedBets.
            AddPlayerPrevBet();
            StoreRebet();
        }

        /// <summary>
        /// Unlike UpdateBetAmount, this replaces the amount. For example, a spot holding 5 set to 3
        /// ends at 3. A missing entry is created with a copy of the spot's BetValues.
        /// </summary>
        public void SetBetAmountExact(BetAmount bet, float betAmount)
        {
            var betData = playerBets.Find(b => b.bet == bet);
            if (betData != null)
            {
                betData.amount = betAmount;
            }
            else
            {
                var newBetData = new BetData
                {
                    bet = bet,
                    amount = betAmount,
                    betValues = new List<float>(bet.BetValues)
                };
                playerBets.Add(newBetData);
            }
        }
        /// <summary>
        /// Only stores the reference. Nothing is refunded or shown until CancelSpecificBet runs.
        /// </summary>
        public void SetLastSelectedBet(BetAmount bet)
        {
            lastSelectedBet = bet;
        }

        /// <summary>
        /// Refunds the last selected spot's recorded amount (a neighbour or special spot holds no
        /// betAmount of its own), passing true, zeroes it, and removes every entry for that spot.
        /// It does nothing when no spot is selected.
        /// </summary>
        public void CancelSpecificBet ()
        {
            if (lastSelectedBet != null)
            {
                // Return bet amount
                lastSelectedBet.BackBetAmount(playerBets.Find(b => b.bet == lastSelectedBet)?.amount ?? lastSelectedBet.betAmount, true);
                // Zeroing after the refund and then redrawing leaves the spot with an empty chip
                // display.
                lastSelectedBet.betAmount = 0f;
                lastSelectedBet.SetCurrentBetAmountOnChips();

                // Remove it from playerBets
                playerBets.RemoveAll(b => b.bet == lastSelectedBet);

                // Clear the selected bet
                lastSelectedBet = null;

                // Update bet display
                UIManager.Instance.SetTotalBetPlacedValue();
            }
        }

        /// <summary>
        /// Only prints the value it receives and changes no state.
        /// </summary>
        public void CheckWin(float winValue)
        {
            print("Checkiing Win Value: "+ winValue);
        }


        /// <summary>
        /// The bool returned by TryParseHtmlString is not checked, so the result is whatever the
        /// parse wrote into color.
        /// </summary>
        private Color HexToColor(string hex)
        {
            Color color;
            ColorUtility.TryParseHtmlString(hex, out color);
            return color;
        }

        /// <summary>
        /// Chooses a payout message and colour by the hovered object's name. Names listed under one
        /// case share its text, and names not listed fall to the default.
        /// </summary>
        public void HoverMessageBox(GameObject gameObject)
        {
            var _textMsg = UIManager.Instance.m_BottomMessageBox;

            switch (gameObject.name)
            {
                case "MBet_1":
                case "MBet_2":
                case "MBet_3":
                case "MBet_4":
                case "MBet_5":
                case "MBet_6":
                case "MBet_7":
                case "MBet_8":
                case "MBet_9":
                case "MBet_10":
                case "MBet_11":
                case "MBet_12":
                case "MBet_13":
                case "MBet_14":
                case "MBet_15":
                case "MBet_16":
                case "MBet_17":
                case "MBet_18":
                case "MBet_19":
                case "MBet_20":
                case "MBet_21":
                case "MBet_22":
                case "MBet_23":
                case "MBet_24":
                case "MBet_25":
                case "MBet_26":
                case "MBet_27":
                case "MBet_28":
                case "MBet_29":
                case "MBet_30":
                case "MBet_31":
                case "MBet_32":
                case "MBet_33":
                case "MBet_34":
                case "MBet_35":
                case "MBet_36":
                    // Shared by the 36 objects MBet_1 through MBet_36.
                    _textMsg.text = $"This is Straight Bet Win Points = Bet x 35";
                    _textMsg.color = HexToColor("#E53935");
                    break;
                case "Bet_2to1(1)":
                case "Bet_2to1(2)":
                case "Bet_2to1(3)":
                    _textMsg.text = $"This is Column Bet Win Points = Bet x 3";
                    _textMsg.color = HexToColor("#E53935");
                    break;
                case "MLBet_Row_14":
                case "MLBet_Row_15":
                case "MLBet_Row_16":
                case "MLBet_Row_17":
                case "MLBet_Row_18":
                case "MLBet_Row_19":
                case "MLBet_Row_20":
                case "MLBet_Row_21":
                case "MLBet_Row_22":
                case "MLBet_Row_23":
                case "MLBet_Row_24":
                case "MLBet_Row_38":
                case "MLBet_Row_39":
                case "MLBet_Row_40":
                case "MLBet_Row_41":
                case "MLBet_Row_42":
                case "MLBet_Row_43":
                case "MLBet_Row_44":
                case "MLBet_Row_45":
                case "MLBet_Row_46":
                case "MLBet_Row_47":
                case "MLBet_Row_48":
                    // These MLBet_Row names show the square message. Names not listed under any
                    // case, such as those handled singly below, fall through to other cases or the
                    // default.
                    _textMsg.text = $"This is Square Bet Win Points = Bet x 9";
                    _textMsg.color = HexToColor("#0103e1");
                    break;
                case "MLBet_Row_2":
                case "MLBet_Row_3":
                case "MLBet_Row_4":
                case "MLBet_Row_5":
                case "MLBet_Row_6":
                case "MLBet_Row_7":
                case "MLBet_Row_8":
                case "MLBet_Row_9":
                case "MLBet_Row_10":
                case "MLBet_Row_11":
                case "MLBet_Row_12":
                case "MLBet_Row_26":
                case "MLBet_Row_27":
                case "MLBet_Row_28":
                case "MLBet_Row_29":
                case "MLBet_Row_30":
                case "MLBet_Row_31":
                case "MLBet_Row_32":
                case "MLBet_Row_33":
                case "MLBet_Row_34":
                case "MLBet_Row_35":
                case "MLBet_Row_36":
                case "MLBet_Row_50":
                case "MLBet_Row_51":
                case "MLBet_Row_52":
                case "MLBet_Row_53":
                case "MLBet_Row_54":
                case "MLBet_Row_55":
                case "MLBet_Row_56":
                case "MLBet_Row_57":
                case "MLBet_Row_58":
                case "MLBet_Row_59":
                case "MLBet_Row_60":
                    _textMsg.text = $"This is Split Bet Win Points = Bet x 18";
                    _textMsg.color = HexToColor("#2979FF");
                    break;

                case "MLBet_Row_62":
                case "MLBet_Row_63":
                case "MLBet_Row_64":
                case "MLBet_Row_65":
                case "MLBet_Row_66":
                case "MLBet_Row_67":
                case "MLBet_Row_68":
                case "MLBet_Row_69":
                case "MLBet_Row_70":
                case "MLBet_Row_71":
                case "MLBet_Row_72":
                    _textMsg.text = $"This is Line Bet Win points = Bet x 6";
                    _textMsg.color = HexToColor("#2979FF");
                    break;
                // Row 61 is the only name mapped to the five-number message.
                case "MLBet_Row_61":
                    _textMsg.text = $"This is Five Number Bet Win Points = Bet x 7";
                    _textMsg.color = HexToColor("#E53935");
                    break;
                case "MLBet_Row_1":
                    _textMsg.text = $"This is Split Bet Win Points bet x 18";
                    _textMsg.color = HexToColor("#2979FF");
                    break;
                // Rows 13, 25 and 37 each have a separate case with the same text and colour.
                case "MLBet_Row_13":
                    _textMsg.text = $"This is Straight Bet Win Points = Bet x 12";
                    _textMsg.color = HexToColor("#E53935");
                    break;
                case "MLBet_Row_25":
                    _textMsg.text = $"This is Straight Bet Win Points = Bet x 12";
                    _textMsg.color = HexToColor("#E53935");
                    break;
                case "MLBet_Row_37":
                    _textMsg.text = $"This is Straight Bet Win Points = Bet x 12";
                    _textMsg.color = HexToColor("#E53935");
                    break;
                case "MLBet_Row_49":
                    _textMsg.text = $"This is Split Bet Win Points = Bet x 18";
                    _textMsg.color = HexToColor("#2979FF");
                    break;
                case "Bet_1to12":
                case "Bet_2to12":
                case "Bet_3to12":
                    _textMsg.text = $"This is Dozen Bet Win Points = Bet x 3";
                    _textMsg.color = HexToColor("#E53935");
                    break;
                case "Bet_1to18":
                    _textMsg.text = $"This is 1 to 18 Bet Win Points = Bet x 2";
                    _textMsg.color = HexToColor("#E53935");
                    break;
                case "Bet_Even":
                    _textMsg.text = $"This is Even Bet Win Points = Bet x 2";
                    _textMsg.color = HexToColor("#E53935");
                    break;
                case "Bet_AllRed":
                    _textMsg.text = $"This is Red Bet Win Points = Bet x 2";
                    _textMsg.color = HexToColor("#E53935");
                    break;
                case "Bet_Black":
                    _textMsg.text = $"This is Black Bet Win Points = Bet x 2";
                    _textMsg.color = HexToColor("#2979FF");
                    break;
                case "Bet_Odd":
                    _textMsg.text = $"This is Odd Bet Win Points = Bet x 2";
                    _textMsg.color = HexToColor("#2979FF");
                    break;
                case "Bet_19to36":
                    _textMsg.text = $"This is 19 to 36 Bet Win Points = Bet x 2";
                    _textMsg.color = HexToColor("#2979FF");
                    break;
                // The H1 labels carry no statements and fall into the H2 block, so both rows show
                // the split message.
                case "H1Bet_Row_1":
                case "H1Bet_Row_2":
                case "H1Bet_Row_3":
                case "H1Bet_Row_4":
                case "H1Bet_Row_5":
                case "H1Bet_Row_6":
                case "H1Bet_Row_7":
                case "H1Bet_Row_8":
                case "H1Bet_Row_9":
                case "H1Bet_Row_10":
                case "H1Bet_Row_11":
                case "H1Bet_Row_12":

                case "H2Bet_Row_1":
                case "H2Bet_Row_2":
                case "H2Bet_Row_3":
                case "H2Bet_Row_4":
                case "H2Bet_Row_5":
                case "H2Bet_Row_6":
                case "H2Bet_Row_7":
                case "H2Bet_Row_8":
                case "H2Bet_Row_9":
                case "H2Bet_Row_10":
                case "H2Bet_Row_11":
                case "H2Bet_Row_12":
                    _textMsg.text = $"This is Split Bet Win Points = Bet x 18";
                    _textMsg.color = HexToColor("#2979FF");
                    break;
                case "BLBet_Row_1":
                case "BLBet_Row_2":
                case "BLBet_Row_3":
                case "BLBet_Row_4":
                case "BLBet_Row_5":
                case "BLBet_Row_6":
                case "BLBet_Row_7":
                case "BLBet_Row_8":
                case "BLBet_Row_9":
                case "BLBet_Row_10":
                case "BLBet_Row_11":
                case "BLBet_Row_12":
                    _textMsg.text = $"This is Street Bet Win Points = Bet x 12";
                    _textMsg.color = HexToColor("#E53935");
                    break;
                default:
                    // Empties the text but leaves the colour set by the previous hover.
                    _textMsg.text = "";
                    break;
            }
        }
    }

    /// <summary>
    /// Marked Serializable, so Unity can serialize these entries and show the lists of them in the
    /// inspector.
    /// </summary>
    [Serializable]
    public class BetData
    {
        /// <summary>
        /// Spot the stake belongs to. Entries are matched by this reference.
        /// </summary>
        public BetAmount bet;
        /// <summary>
        /// Total stake on the spot. It is split per number or per target only when bets are sent or
        /// replayed.
        /// </summary>
        public float amount;
        /// <summary>
        /// Numbers copied from the spot when the entry was made. They are used for draws, labels
        /// and the rebet log.
        /// </summary>
        public List<float> betValues = new List<float>();
    }
}
