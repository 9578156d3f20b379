/*
 * Keeps the round's bets as one BetData entry per betting spot and moves them through three lists.
 * playerBets holds them while betting, playerPlacedBets is a snapshot taken when the bet is sent,
 * and playerRebetsBets keeps them for a later Rebet. BetAmount calls AddBets and
 * SetLastSelectedBet as chips go down; CheckPlayerPlacedBets builds the request for
 * ApiHandler.CreateBet, copies the snapshot into the rebet list and clears it. The clearing
 * methods undo playerBets through BetAmount.BackBetAmount, with or without a refund. Each frame,
 * Update turns digit and keypad keys into press and release calls on the mapped spots.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
namespace HeadAndTail
{
    public class BetManager : MonoBehaviour
    {
        public static BetManager Instance { get; private set; }

        // Track individual bets placed by the player
        public List<BetData> playerBets = new List<BetData>();
        /// <summary>
        /// Snapshot of playerBets taken at submission; it is cleared again once copied to the rebet
        /// list.
        /// </summary>
        public List<BetData> playerPlacedBets = new List<BetData>();
        /// <summary>
        /// Bets that Rebet places again; StoreRebet replaces them after each submission.
        /// </summary>
        public List<BetData> playerRebetsBets = new List<BetData>();


        /// <summary>
        /// Chip value that each click stakes. It is 10 after Awake until SetCurrentBet changes it.
        /// </summary>
        public float currentBetAmount;

        public GameObject DefaultLastSelectedGlow;
        /// <summary>
        /// Glow that is currently lit; SetBetGlow turns it off before lighting another.
        /// </summary>
        GameObject lastSelectedGlow;
        /// <summary>
        /// Keeps the first instance. Any later copy destroys its own object and skips the setup
        /// below.
        /// </summary>
        void Awake()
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
            currentBetAmount = 10f;
            lastSelectedGlow = DefaultLastSelectedGlow;

        }

        public void SetCurrentBet(float value)
        {
            SoundManager.Instance.PlayChipsSelectSound();
            currentBetAmount = value;
        }
        /// <summary>
        /// Merges into the spot's existing entry, so playerBets holds at most one entry per
        /// BetAmount. Example: 10 then 20 on the same spot gives one entry of 30.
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
                BetData newBet = new BetData { bet = bet, amount = betAmount };
                playerBets.Add(newBet);
            }
        }

        /// <summary>
        /// Passing the glow that is already lit skips the reset, so it stays on.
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
        /// Hides only objects named Glow_1 to Glow_8; any other name is left as it is.
        /// </summary>
        void ResetButton(GameObject glow)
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
        /// Mirrors ResetButton: only the eight Glow_ names are shown.
        /// </summary>
        void ApplyGlow(GameObject glow)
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
        /// Refunds each entry through BackBetAmount and hides its glow, then empties the list and
        /// refreshes the total.
        /// </summary>
        public void ClearAllBetAndReturnCoins()
        {
            for (int i = 0; i < playerBets.Count; i++)
            {
                BetData bet = playerBets[i];
                bet.bet.BackBetAmount(bet.amount, true);
                bet.bet.BetButtonGlow.gameObject.SetActive(false);

            }
            playerBets.Clear();

            UIManager.Instance.SetTotalBetPlacedValue();
        }

        /// <summary>
        /// Sets each spot's display back without refunding, then empties the list.
        /// </summary>
        public void ClearPlayerBetsAndNoReturnCoins()
        {
            for (int i = 0; i < playerBets.Count; i++)
            {
                BetData bet = playerBets[i];
                bet.bet.BackBetAmount(bet.amount, false);

            }

            playerBets.Clear();

            UIManager.Instance.SetTotalBetPlacedValue();


        }


        /// <summary>
        /// The rebet button is disabled first, even when the call returns early. The whole saved
        /// total is checked before any coins are taken, so a rebet is placed in full or not at all.
        /// Example: head 50 and tail 30 need 80 coins; with 70 coins nothing is deducted.
        /// </summary>
        public void Rebet()
        {
            UIManager.Instance.m_RebetButton.interactable = false;

            // Check if a rebet is available
            if (playerRebetsBets.Count == 0)
            {
                Debug.LogWarning("No previous bets found for rebetting!");
                return;
            }
            UIManager.Instance.GlowBetOk(true);
            // Calculate total rebet amount
            float totalRebetAmount = 0;
            foreach (var bet in playerRebetsBets)
            {
                totalRebetAmount += bet.amount;
            }

            // Ensure player has enough coins
            if (PlayerData.Instance.GetTotalCoins() < totalRebetAmount)
            {
                Debug.Log("Not enough coins to rebet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }




            // Apply rebetting logic
            foreach (var bet in playerRebetsBets)
            {

                AddBets(bet.bet, bet.amount); // Merges into the spot's entry, if it has one

                PlayerData.Instance.SubtractCoins(bet.amount); // Deduct from balance
                // betAmount is raised directly here rather than through AddBet, so the 5000 limit
                // and the current chip value do not apply.
                bet.bet.betAmount += bet.amount;
                bet.bet.SetCurrentBetAmountOnChips();


                // The name test ignores case.
                if (bet.bet.name.ToLower().Contains("head"))
                {
                    UIManager.Instance.m_HeadBetGlow.SetActive(true);
                }
                else if (bet.bet.name.ToLower().Contains("tail"))
                {
                    UIManager.Instance.m_TailBetGlow.SetActive(true);
                }
            }


            Debug.Log("Rebet successful!");
        }



        public void ClearRebets()
        {
            playerRebetsBets.Clear();

        }
        /// <summary>
        /// Copies each entry into a new BetData, so later changes to playerPlacedBets do not alter
        /// the saved rebet.
        /// </summary>
        public void StoreRebet()
        {
            playerRebetsBets.Clear();

            foreach (var bet in playerPlacedBets)
            {
                BetData newBet = new BetData { bet = bet.bet, amount = bet.amount };
                playerRebetsBets.Add(newBet);
            }
        }
        /// <summary>
        /// Doubles every spot from a copy of the current amounts, so each spot grows once by its
        /// pre-double value. BackBetAmount with a negative amount raises betAmount and passes that
        /// negative amount to AddCoins. Example: a head stake of 40 becomes 80 in both betAmount
        /// and its entry.
        /// </summary>
        public void DoubleBet()
        {
            if (playerBets.Count == 0) return;

            // Create a copy of bets to avoid modifying the collection while iterating
            List<BetData> betsToDouble = new List<BetData>();
            foreach (var bet in playerBets)
            {
                BetData newBet = new BetData { bet = bet.bet, amount = bet.amount };
                betsToDouble.Add(newBet);
            }

            // Double each bet without refunding
            foreach (var bet in betsToDouble)
            {
                bet.bet.BackBetAmount(-bet.amount, true);  // Subtract the existing bet amount to not refund
                AddBets(bet.bet, bet.amount);              // Add the same bet again
            }


            UIManager.Instance.SetTotalBetPlacedValue();
        }



        /// <summary>
        /// Sum of the playerBets entries; 0 when nothing is placed.
        /// </summary>
        public float GetTotalBetAmount()
        {
            float totalBetsPlaced = 0;
            foreach (var bet in playerBets)
            {
                totalBetsPlaced += bet.amount;
            }
            return totalBetsPlaced;
        }

        /// <summary>
        /// The same sum as GetTotalBetAmount, returned as text.
        /// </summary>
        public string TotalBetToString()
        {
            float totalBetsPlaced = 0;
            foreach (var bet in playerBets)
            {
                totalBetsPlaced += bet.amount;
            }
            return totalBetsPlaced.ToString();
        }
        /// <summary>
        /// Replaces the snapshot with copies of the current entries.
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
        /// Copies the entries into the snapshot and builds one SimpleDraw per spot, using the
        /// spot's object name as drawno, then sends them with the total. The (int) cast drops
        /// fractions, so 12.5 is sent as 12, while the total string keeps 12.5.
        /// </summary>
        public void CheckPlayerPlacedBets()
        {
            playerPlacedBets.Clear();

            List<string> betStrings = new List<string>(); // Required for UI
            List<ApiHandler.SimpleDraw> apiBets = new List<ApiHandler.SimpleDraw>(); // Required for API

            foreach (var bet in playerBets)
            {
                BetData newBet = new BetData();
                string betName = bet.bet.name; // Get bet name before reassigning
                newBet.bet = bet.bet; // Do NOT overwrite bet with name!
                newBet.amount = bet.amount;
                playerPlacedBets.Add(newBet);

                // Add formatted bet for UI (string log)
                betStrings.Add($"{betName}X{bet.amount}"); // Format "1X130"

                // Add bet for API (SimpleDraw object)
                apiBets.Add(new ApiHandler.SimpleDraw
                {
                    drawno = betName,
                    drawqty = (int)bet.amount,
                    drawtotal = (int)bet.amount
                });
            }

            // Convert bet strings to a single string for logging and API
            string formattedBets = string.Join(",", betStrings);
            Debug.Log("Formatted Bets: " + formattedBets); // Now logs correctly as "1X130,2X55"

            ApiHandler.Instance.CreateBet(TotalBetToString(), apiBets);

            // StoreRebet reads playerPlacedBets, so it must run before the clear below.
            StoreRebet();
            playerPlacedBets.Clear();
        }

        /// <summary>
        /// Puts a known amount back on a spot, updating its entry, its betAmount and its label
        /// without touching coins. Unlike Rebet, the glow check here is case-sensitive.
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

            // Show corresponding glow
            if (chip.name.Contains("head"))
            {
                UIManager.Instance.m_HeadBetGlow.SetActive(true);
            }
            else if (chip.name.Contains("tail"))
            {
                UIManager.Instance.m_TailBetGlow.SetActive(true);
            }
        }




        /// <summary>
        /// Spot that most recently took a chip through AddBet; CancelSpecificBet clears it.
        /// </summary>
        BetAmount lastSelectedBet;
        public void SetLastSelectedBet(BetAmount bet)
        {
            lastSelectedBet = bet;
        }

        /// <summary>
        /// Refunds the last spot's whole total, sets it to zero, removes its entry, and forgets the
        /// spot, so a second call does nothing.
        /// </summary>
        public void CancelSpecificBet()
        {

            if (lastSelectedBet != null)
            {
                Debug.LogError("Cancelling last selected bet: " + lastSelectedBet.name);

                // Refund the bet
                lastSelectedBet.BackBetAmount(lastSelectedBet.betAmount, true);
                lastSelectedBet.betAmount = 0;
                lastSelectedBet.SetCurrentBetAmountOnChips(); // Reset UI

                playerBets.RemoveAll(b => b.bet == lastSelectedBet); // Remove from active bets
                lastSelectedBet = null;
                UIManager.Instance.SetTotalBetPlacedValue();
            }

        }

        /// <summary>
        /// Only logs the value it is given.
        /// </summary>
        public void CheckWin(float winValue)
        {
            print("Checkiing Win Value: " + winValue);


        }

        /// <summary>
        /// Key-to-spot map filled in Start; the top-row digit and the keypad digit point to the
        /// same spot.
        /// </summary>
        private Dictionary<KeyCode, BetAmount> keyToBetMap = new Dictionary<KeyCode, BetAmount>();
        /// <summary>
        /// Key down and key up are read separately so that a hold can span frames. A spot not
        /// currently active in UIManager's betable list ignores both.
        /// </summary>
        void Update()
        {
            foreach (var kvp in keyToBetMap)
            {
                if (!IsMappedButtonActive(kvp.Value))
                    continue;

                if (Input.GetKeyDown(kvp.Key))
                {
                    kvp.Value.OnKeyboardPointerDown();
                }

                if (Input.GetKeyUp(kvp.Key))
                {
                    kvp.Value.OnKeyboardPointerUp();
                }
            }
        }
        /// <summary>
        /// True only if the spot's own object is one of m_BetableButtons and that button is
        /// interactable and active in the hierarchy.
        /// </summary>
        bool IsMappedButtonActive(MonoBehaviour mapped)
        {
            if (UIManager.Instance == null || UIManager.Instance.m_BetableButtons == null)
                return false;

            foreach (var btn in UIManager.Instance.m_BetableButtons)
            {
                if (btn != null && btn.interactable && btn.gameObject.activeInHierarchy && btn.gameObject == mapped.gameObject)
                {
                    return true;
                }
            }

            return false;
        }



        /// <summary>
        /// Indexes 0 to 8 map to digits 1 to 9, and index 9 maps to 0. Example: the third button
        /// answers Alpha3 and Keypad3.
        /// </summary>
        void Start()
        {
            keyToBetMap = new Dictionary<KeyCode, BetAmount>();

            for (int i = 0; i < allBetButtons.Count; i++)
            {
                KeyCode key = (i == 9) ? KeyCode.Alpha0 : KeyCode.Alpha1 + i;
                KeyCode keypadKey = (i == 9) ? KeyCode.Keypad0 : KeyCode.Keypad1 + i;
                keyToBetMap[key] = allBetButtons[i];
                keyToBetMap[keypadKey] = allBetButtons[i];

            }

        }

        [Header("Keyboard Bet Mapping")]
        public List<BetAmount> allBetButtons; // Assign these in Inspector in order


        /// <summary>
        /// Drops the entry only; coins and betAmount are left to the caller.
        /// </summary>
        public void RemoveSpecificBet(BetAmount bet)
        {
            playerBets.RemoveAll(b => b.bet == bet); // So not refunded
        }

        /// <summary>
        /// Does nothing when the spot has no entry.
        /// </summary>
        public void RemoveAndRefundSpecificBet(BetAmount bet)
        {
            BetData betData = playerBets.Find(b => b.bet == bet);
            if (betData != null)
            {
                bet.BackBetAmount(betData.amount, true);
                bet.betAmount = 0;
                bet.SetCurrentBetAmountOnChips();

                playerBets.RemoveAll(b => b.bet == bet);
                UIManager.Instance.SetTotalBetPlacedValue();
            }
        }







    }

    /// <summary>
    /// One spot and its stake; playerBets holds at most one of these per spot.
    /// </summary>
    [System.Serializable]
    public class BetData
    {
        public BetAmount bet;
        public float amount;
    }
}
