/*
 * Holds the shared betting state: the selected chip value, the live stakes per spot in playerBets,
 * and two copied lists used to submit a round and to replay it. BetAmount calls UpdateBetAmount as
 * its stake grows. CheckPlayerPlacedBets snapshots playerBets, sends one draw per covered number
 * to ApiHandler.CreateBet, then copies the snapshot into playerRebetsBets for Rebet. The clear,
 * double and cancel methods act on each spot through BackBetAmount, so spot totals, coins and
 * playerBets change together. The class also lights the chip-value glows and writes the hover help
 * text.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System;

namespace FunRoulette{

    /// <summary>
    /// Records one spot's stake: the spot, its staked total and its own copy of the spot's covered
    /// numbers. Every list copy below builds a new BetData with a new betValues list, so later
    /// changes to one list's entries do not reach the others.
    /// </summary>
    [System.Serializable]
    public class BetData
    {
        public BetAmount bet;
        public float amount;
        public List<float> betValues = new List<float>();
    }
    
    public class BetManager : MonoBehaviour
    {
        public static BetManager Instance { get; private set; }

        /// <summary>
        /// This is the value added to a spot per click. Awake sets it to 1, and SetCurrentBet
        /// changes it.
        /// </summary>
        public float currentBetAmount = 0f;
        public GameObject DefaultLastSelectedGlow;


        /// <summary>
        /// These are the live stakes for the current round. UpdateBetAmount and SetBetAmountExact
        /// both merge into a spot's existing entry instead of adding a second one.
        /// </summary>
        public List<BetData> playerBets = new List<BetData>();
        /// <summary>
        /// This holds a snapshot of playerBets taken for a submit or from previous-bet data.
        /// CheckPlayerPlacedBets empties it again once it has used it.
        /// </summary>
        public List<BetData> playerPlacedBets = new List<BetData>();
        /// <summary>
        /// This holds the last stored round that Rebet replays. Each StoreRebet call replaces it
        /// completely.
        /// </summary>
        public List<BetData> playerRebetsBets = new List<BetData>();

        /// <summary>
        /// This starts as DefaultLastSelectedGlow, so the first SetBetGlow with a different glow
        /// turns that default off.
        /// </summary>
        GameObject lastSelectedGlow;
        BetAmount lastSelectedBet;

        /// <summary>
        /// The first instance becomes Instance. Any later copy destroys its own GameObject and
        /// returns before the defaults below are set.
        /// </summary>
        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                Destroy(gameObject);
                return;
            }
            currentBetAmount = 1f;
            lastSelectedGlow = DefaultLastSelectedGlow;
        }

        /// <summary>
        /// The click sound plays only outside the exe build. The value is stored either way.
        /// </summary>
        public void SetCurrentBet(float value)
        {
            if(!ApiHandler.Instance.isExeBuild)
            {
                SoundManager.Instance.PlayButtonClickSound();
            }
            currentBetAmount = value;
        }

        /// <summary>
        /// Adds to the spot's existing entry, or creates one holding a copy of the spot's
        /// BetValues. For example, two clicks of 5 on the same spot give one entry of 10, not two
        /// entries of 5.
        /// </summary>
        public void UpdateBetAmount(BetAmount bet, float betAmount)
        {
            BetData data = playerBets.Find(b => b.bet == bet);
            if (data != null)
            {
                data.amount += betAmount;
                return;
            }

            BetData newData = new BetData
            {
                bet = bet,
                amount = betAmount,
                betValues = new List<float>(bet.BetValues)
            };
            playerBets.Add(newData);
        }
        /// <summary>
        /// The previous glow is turned off only when a different glow is chosen, so choosing the
        /// same chip value twice keeps it lit.
        /// </summary>
        public void SetBetGlow(GameObject glow)
        {
            if (lastSelectedGlow != null && lastSelectedGlow!= glow)
            {
                ResetButton(lastSelectedGlow); // Reset the last selected button to normal
            }

            // Apply glow to the newly selected button
            ApplyGlow(glow);
            lastSelectedGlow = glow; // Update last selected button
        }
        /// <summary>
        /// Only objects named Glow_1 to Glow_8 are turned off; any other name is left unchanged.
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
        /// Only objects named Glow_1 to Glow_8 are turned on; any other name is left unchanged.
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
        /// Each entry refunds its amount through its spot, which also lowers the spot total and
        /// removes or redraws its chip. BackBetAmount does not change playerBets, so the indexed
        /// loop stays valid, and the list is emptied only after the loop.
        /// </summary>
        public void ClearAllBetAndReturnCoins()
        {
            for (int i = 0; i < playerBets.Count; i++)
            {
                BetData data = playerBets[i];
                data.bet.BackBetAmount(data.amount, true);
            }
            playerBets.Clear();
            UIManager.Instance.SetTotalBetPlacedValue();
        }
        /// <summary>
        /// This follows the same steps as ClearAllBetAndReturnCoins, but passes false so no coins
        /// go back to the player.
        /// </summary>
        public void ClearPlayerBetsAndNoReturnCoins()
        {
            for (int i = 0; i < playerBets.Count; i++)
            {
                BetData data = playerBets[i];
                data.bet.BackBetAmount(data.amount, false);
            }
            playerBets.Clear();
            UIManager.Instance.SetTotalBetPlacedValue();
        }


        /// <summary>
        /// The rebet button is turned off first, even when the replay is then refused. The coin
        /// check is all or nothing. For example, stored stakes of 10 and 25 need 35 coins; with 30
        /// coins nothing is placed and the not-enough-coins message shows.
        /// </summary>
        public void Rebet()
        {
            UIManager.Instance.m_RebetButton.interactable = false;
            if (playerRebetsBets.Count == 0)
            {
                Debug.LogWarning("No previous bets found for rebetting!");
                return;
            }
            UIManager.Instance.GlowBetOk(true);
            float totalCoinsNeeded = 0;
            foreach (BetData store in playerRebetsBets)
            {
                totalCoinsNeeded += store.amount;
            }

            if (PlayerData.Instance.GetTotalCoins() < totalCoinsNeeded)
            {
                Debug.Log("Not enough coins to rebet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }
            foreach (BetData store in playerRebetsBets)
            {
                // Merged into the spot's entry when it already has one, so each spot keeps a
                // single BetData.
                UpdateBetAmount(store.bet, store.amount);

                //subtract coins
                PlayerData.Instance.SubtractCoins(store.amount);
                // The spot total is raised directly here rather than through AddBet. The next line
                // redraws the chip and refreshes the total display.
                store.bet.betAmount += store.amount;
                store.bet.SetCurrentBetAmountOnChips();
            }

            Debug.Log("Rebet successful!");
        }

        /// <summary>
        /// Deep-copies playerPlacedBets, so it must run while that list is still filled.
        /// CheckPlayerPlacedBets calls it just before clearing the placed list.
        /// </summary>
        public void StoreRebet()
        {

            playerRebetsBets.Clear(); // Clear previous rebet data

            foreach (BetData bet in playerPlacedBets)
            {
                BetData newBet = new BetData
                {
                    bet = bet.bet,
                    amount = bet.amount,
                    betValues = new List<float>(bet.betValues)
                };
                playerRebetsBets.Add(newBet);
            }
        }


        /// <summary>
        /// Doubles every stake: a negative BackBetAmount adds the amount to the spot and takes the
        /// same coins, then UpdateBetAmount doubles the entry. The copy avoids changing playerBets
        /// while looping over it.
        /// </summary>
        public void DoubleBet()
        {
            // For example, an entry of 10 on a spot holding 10: BackBetAmount(-10) makes the spot
            // 20, and UpdateBetAmount makes the entry 20.
            foreach (BetData bet in playerBets.ToList())
            {
                bet.bet.BackBetAmount(-bet.amount, true);
                UpdateBetAmount(bet.bet, bet.amount);
            }
            UIManager.Instance.SetTotalBetPlacedValue();
        }

        /// <summary>
        /// Sums the amount of every playerBets entry, and returns 0 when the list is empty.
        /// </summary>
        public float GetTotalBetAmount()
        {
            float totalAmount = 0f;
            foreach (var data in playerBets)
            {
                totalAmount += data.amount;
            }
            return totalAmount;
        }

        /// <summary>
        /// Uses the default float formatting, so 12 gives "12" and 12.5 gives "12.5" under the
        /// current culture.
        /// </summary>
        public string TotalBetToString()
        {
            float total = GetTotalBetAmount();
            return $"{total}";
        }
        /// <summary>
        /// Replaces playerPlacedBets with a fresh copy of every live stake.
        /// </summary>
        public void AddPlayerPrevBet()
        {
            playerPlacedBets.Clear(); // Clear previous placed bets

            foreach (BetData bet in playerBets)
            {
                BetData newBet = new BetData
                {
                    bet = bet.bet,
                    amount = bet.amount,
                    betValues = new List<float>(bet.betValues)
                };
                playerPlacedBets.Add(newBet);
            }
        }

        /// <summary>
        /// Builds the submit payload. Each spot's stake is split evenly over its covered numbers,
        /// and each number becomes its own draw. The placed snapshot is taken here, handed to
        /// StoreRebet, then cleared, so only playerRebetsBets keeps this round afterwards.
        /// </summary>
        public void CheckPlayerPlacedBets()
        {
            playerPlacedBets.Clear();

            List<string> allBets = new List<string>();
            List<ApiHandler.SimpleDraw> fullDraws = new List<ApiHandler.SimpleDraw>(); // Individual bets

            foreach (BetData bet in playerBets)
            {
                BetData newBet = new BetData
                {
                    bet = bet.bet,
                    amount = bet.amount,
                    betValues = new List<float>(bet.betValues)
                };
                playerPlacedBets.Add(newBet);

                // 🔹 Divide the amount by the number of bet values
                int betValuesCount = bet.betValues.Count;
                // For example, a stake of 12 on a spot covering four numbers gives 3 per number. A
                // spot with no numbers gives 0 and adds no draws.
                float singleBetAmount = betValuesCount > 0 ? (bet.amount / betValuesCount) : 0;

                List<string> formattedValues = new List<string>();
                foreach (float val in bet.betValues)
                {
                    // Mathf.Approximately is used because BetValues holds floats.
                    if (Mathf.Approximately(val, 37f)) // Check if it's "00"
                    {
                        formattedValues.Add("00");
                    }
                    else
                    {
                        formattedValues.Add($"{val}");
                    }
                }
                // For example, values 1, 2, 3 and 4 give the label "1-2-3-4", and with 3 per
                // number the display entry reads "1-2-3-4x3".
                string label = string.Join("-", formattedValues);
                allBets.Add($"{label}x{singleBetAmount}"); // Main string for display

                // 🔹 Send each bet individually to API
                foreach (float val in bet.betValues)
                {
                    // The (int) cast drops any fraction, so 5 becomes "5". Every draw from one
                    // spot carries that spot's whole label.
                    ApiHandler.SimpleDraw draw = new ApiHandler.SimpleDraw
                    {
                        drawno = Mathf.Approximately(val, 37f) ? "00" : ((int)val).ToString(),
                        drawqty = singleBetAmount, // Only the correct amount per number
                        drawtotal = singleBetAmount,
                        label = label
                    };
                    fullDraws.Add(draw);
                }
            }

            // Convert to single string
            string formattedAllBets = string.Join(",", allBets);
            // The joined string is only written to the log. The API receives the total as a string
            // and the list of draws.
            Debug.Log("Formatted Bets: " + formattedAllBets);

            // Send data to API
            ApiHandler.Instance.CreateBet(TotalBetToString(), fullDraws);

            // Store Rebet
            StoreRebet();
            playerPlacedBets.Clear(); // Reset placed bets
        }


        /// <summary>
        /// Restores a stake without touching coins. The playerBets entry and the spot total are
        /// both set to amount, replacing rather than adding. Then the whole of playerBets is
        /// snapshotted into the placed and rebet lists, so restoring several spots one by one
        /// leaves the rebet list holding all of them.
        /// </summary>
        public void SetPreviousBetData(BetAmount chip, float amount)
        {
            if (chip == null)
            {
                Debug.LogWarning("⚠️ SetPreviousBetData: BetAmount is null.");
                return;
            }

            // Always set the exact amount instead of adding
            SetBetAmountExact(chip, amount);
            chip.betAmount = amount;
            chip.SetCurrentBetAmountOnChips();
            Debug.LogError($"✅ SetPreviousBetData → {chip.name}, Amount: {amount}");
            AddPlayerPrevBet();
            StoreRebet();
        }

        /// <summary>
        /// Works like UpdateBetAmount but overwrites the value. For example, calling it with 10 on
        /// an entry of 25 leaves 10.
        /// </summary>
        public void SetBetAmountExact(BetAmount bet, float betAmount)
        {
            BetData existing = playerBets.Find(b => b.bet == bet);
            if (existing != null)
            {
                existing.amount = betAmount;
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

        public void SetLastSelectedBet(BetAmount bet)
        {
            lastSelectedBet = bet;
        }

        /// <summary>
        /// Refunds the spot last staked through AddBet. BackBetAmount already brings its total to
        /// 0. Removing the entry keeps GetTotalBetAmount equal to the stakes left, and clearing
        /// lastSelectedBet makes a second call do nothing.
        /// </summary>
        public void CancelSpecificBet()
        {
            if (lastSelectedBet != null)
            {
                // Refund the bet to the player
                lastSelectedBet.BackBetAmount(lastSelectedBet.betAmount,true);
                lastSelectedBet.betAmount = 0;

                // Remove the bet from playerBets
                lastSelectedBet.SetCurrentBetAmountOnChips();
                playerBets.RemoveAll(b => b.bet == lastSelectedBet); // Remove from bet list
                lastSelectedBet = null; // Clear the last selected bet
                UIManager.Instance.SetTotalBetPlacedValue();
            }
        }

        public void CheckWin(float winValue)
        {
            print("Checkiing Win Value: " + winValue.ToString());
        }


        /// <summary>
        /// Parses an HTML colour string such as #E53935 into a Unity Color for the message box.
        /// </summary>
        private Color HexToColor(string hex)
        {
            ColorUtility.TryParseHtmlString(hex, out Color color);
            return color;
        }

        /// <summary>
        /// The help text and colour are chosen only from the hovered object's name, so renaming a
        /// spot in the scene changes or loses its message. Names that are not listed blank the text
        /// but keep the previous colour.
        /// </summary>
        public void HoverMessageBox(GameObject gameObject)
        {
            var messagebox = UIManager.Instance.m_BottomMessageBox;

            switch (gameObject.name)
            {
                case "MBet_1": // Red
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
                    messagebox.text = "This is Straight Bet Win Points = Bet x 36";
                    messagebox.color = HexToColor("#E53935"); 
                    break;
                case "Bet_2to1(1)":
                case "Bet_2to1(2)":
                case "Bet_2to1(3)":
                    messagebox.text = "This is Column Bet Win Points = Bet x 3";
                    messagebox.color = HexToColor("#E53935"); 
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
                    messagebox.text = "This is Square Bet Win Points = Bet x 9";
                    messagebox.color = HexToColor("#0103e1"); 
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
                    messagebox.text = "This is Split Bet Win Points = Bet x 18";
                    messagebox.color = HexToColor("#2979FF"); 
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
                    messagebox.text = "This is Line Bet Win points = Bet x 6";
                    messagebox.color = HexToColor("#2979FF"); 
                    break;
                case "MLBet_Row_61":
                    messagebox.text = "This is Five Number Bet Win Points = Bet x 7";
                    messagebox.color = HexToColor("#E53935"); 
                    break;
                // MLBet_Row_1, 13, 25, 37 and 49 fall outside the grouped cases above, so each
                // gets its own text here.
                case "MLBet_Row_1":
                    messagebox.text = "This is Split Bet Win Points bet x 18";
                    messagebox.color = HexToColor("#2979FF"); 
                    break;
                case "MLBet_Row_13":
                    messagebox.text = "This is Straight Bet Win Points = Bet x 12";
                    messagebox.color = HexToColor("#E53935"); 
                    break;
                case "MLBet_Row_25":
                    messagebox.text = "This is Straight Bet Win Points = Bet x 12";
                    messagebox.color = HexToColor("#E53935"); 
                    break;
                case "MLBet_Row_37":
                    messagebox.text = "This is Straight Bet Win Points = Bet x 12";
                    messagebox.color = HexToColor("#E53935"); 
                    break;
                case "MLBet_Row_49":
                    messagebox.text = "This is Split Bet Win Points = Bet x 18";
                    messagebox.color = HexToColor("#2979FF"); 
                    break;
                case "Bet_1to12":
                case "Bet_2to12":
                case "Bet_3to12":
                    messagebox.text = "This is Dozen Bet Win Points = Bet x 3";
                    messagebox.color = HexToColor("#E53935"); 
                    break;
                case "Bet_1to18":
                    messagebox.text = "This is 1 to 18 Bet Win Points = Bet x 2";
                    messagebox.color = HexToColor("#E53935"); 
                    break;
                case "Bet_Even":
                    messagebox.text = "This is Even Bet Win Points = Bet x 2";
                    messagebox.color = HexToColor("#E53935"); 
                    break;
                case "Bet_AllRed":
                    messagebox.text = "This is Red Bet Win Points = Bet x 2";
                    messagebox.color = HexToColor("#E53935"); 
                    break;
                case "Bet_Black":
                    messagebox.text = "This is Black Bet Win Points = Bet x 2";
                    messagebox.color = HexToColor("#2979FF"); 
                    break;
                case "Bet_Odd":
                    messagebox.text = "This is Odd Bet Win Points = Bet x 2";
                    messagebox.color = HexToColor("#2979FF"); 
                    break;
                case "Bet_19to36":
                    messagebox.text = "This is 19 to 36 Bet Win Points = Bet x 2";
                    messagebox.color = HexToColor("#2979FF"); 
                    break;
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
                    messagebox.text = "This is Split Bet Win Points = Bet x 18";
                    messagebox.color = HexToColor("#2979FF"); 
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
                    messagebox.text = "This is Street Bet Win Points = Bet x 12";
                    messagebox.color = HexToColor("#E53935"); 
                    break;
                default:
                    messagebox.text = "";
                    break;
            }
        }
    }
}
