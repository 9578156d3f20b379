/*
 * Holds the round's bets in a singleton that spots and other managers reach through Instance.
 * Spots add to playerBets through AddBets and keep their own betAmount in step. Clearing,
 * cancelling and doubling work through each spot's BackBetAmount, so coins, labels and the list
 * move together. On submission CheckPlayerPlacedBets turns playerBets into draw entries for
 * ApiHandler.CreateBet and saves them as the rebet set, which Rebet later replays after a coin
 * check. The class also holds the selected denomination and the lit glow object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Android;

namespace FunTripleChance
{
    public class BetManager : MonoBehaviour
    {
        /// <summary>
        /// Denomination placed by each click on a spot; Awake sets it to 1, replacing any value
        /// from the Inspector.
        /// </summary>
        public float currentBetAmount = 0; // Default bet amount
        /// <summary>
        /// Live bets for the round with one entry per spot, because AddBets merges repeat bets into
        /// the existing entry.
        /// </summary>
        public List<BetData> playerBets = new List<BetData>();
        /// <summary>
        /// Submission snapshot; CheckPlayerPlacedBets fills it, copies it to the rebet list, then
        /// empties it.
        /// </summary>
        public List<BetData> playerPlacedBets = new List<BetData>();

        /// <summary>
        /// Bets of the last submitted round, which Rebet replays.
        /// </summary>
        public List<BetData> playerRebetsBets = new List<BetData>();
        private GameObject lastSelectedButton;
        private BetAmount lastSelectedBet;

        public GameObject DefaultLastSelectedGlow;
        private GameObject lastSelectedGlow;

        public static BetManager Instance { get; private set; }

        /// <summary>
        /// A second instance destroys its own GameObject and skips the setup below.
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
            currentBetAmount = 1;
            lastSelectedGlow = DefaultLastSelectedGlow;
        }
        public void SetCurrentBet(float value)
        {
            SoundManager.Instance.PlayButtonClickSound();
            currentBetAmount = value; // Set new bet amount
        }

        /// <summary>
        /// Updates only the list, so callers adjust the spot's betAmount and the coins themselves.
        /// Two calls of 10 for the same spot give one entry of 20.
        /// </summary>
        public void AddBets(BetAmount bet, float betAmount)
        {
            BetData existingBet = playerBets.Find(b => b.bet == bet);
            if (existingBet!= null)
            {
                existingBet.amount += betAmount;
            }
            else
            {
                BetData newBet = new BetData {bet=bet,amount=betAmount};
                playerBets.Add(newBet);
            }
        }

        /// <summary>
        /// Turns off the previous glow unless it is the same object, then lights the new one.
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
        /// Only objects named Glow_1 to Glow_8 are switched off; any other name is ignored.
        /// </summary>
        private void ResetButton(GameObject glow)
        {
            switch (glow.name)
            {
                case "Glow_1": glow.SetActive(false); break;
                case "Glow_2": glow.SetActive(false); break;
                case "Glow_3": glow.SetActive(false); break;
                case "Glow_4": glow.SetActive(false); break;
                case "Glow_5": glow.SetActive(false); break;
                case "Glow_6": glow.SetActive(false); break;
                case "Glow_7": glow.SetActive(false); break;
                case "Glow_8": glow.SetActive(false); break;
            }
        }

       /// <summary>
       /// Same name filter as ResetButton, but switching the glow on.
       /// </summary>
       private void ApplyGlow(GameObject glow)
        {
            switch (glow.name)
            {
                case "Glow_1": glow.SetActive(true); break;
                case "Glow_2": glow.SetActive(true); break;
                case "Glow_3": glow.SetActive(true); break;
                case "Glow_4": glow.SetActive(true); break;
                case "Glow_5": glow.SetActive(true); break;
                case "Glow_6": glow.SetActive(true); break;
                case "Glow_7": glow.SetActive(true); break;
                case "Glow_8": glow.SetActive(true); break;
            }
        }
        
        /// <summary>
        /// Takes back each spot's listed amount with a refund, and clears the list after the loop
        /// so the loop sees every entry.
        /// </summary>
        public void ClearAllBetAndReturnCoins()
        {
            // Loop through all stored bets
            for (int i = 0; i < playerBets.Count; i++)
            {
                BetData bet = playerBets[i];
                bet.bet.BackBetAmount(bet.amount,true);
            }
            playerBets.Clear(); // Clear stored bets
            UIManager.Instance.SetTotalBetPlacedValue();
        }

        /// <summary>
        /// Same unwinding as ClearAllBetAndReturnCoins, but no coins go back to the player.
        /// </summary>
        public void ClearPlayerBetsAndNoReturnCoins()
        {
            // Loop through all stored bets
            for (int i = 0; i < playerBets.Count; i++)
            {
                BetData bet = playerBets[i];
                bet.bet.BackBetAmount(bet.amount,false);
            }
            playerBets.Clear(); // Clear stored bets
            UIManager.Instance.SetTotalBetPlacedValue();
        }
        public void Rebet()
        {

            // Disabled before any check, so the button stays off even when the rebet fails.
            UIManager.Instance.m_RebetButton.interactable = false;
            if (playerRebetsBets.Count == 0)
            {
                Debug.LogWarning("No previous bets found for rebetting!");
                return;
            }

            // Calculate total rebet amount
            float totalRebetAmount = 0;
            foreach (var bet in playerRebetsBets)
            {
                totalRebetAmount += bet.amount;
            }

            // Check if the player has enough coins
            if (PlayerData.Instance.GetTotalCoins() < totalRebetAmount)
            {
                Debug.Log("Not enough coins to rebet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }
            foreach (BetData bet in playerRebetsBets)
            {
                // Restore bets to their respective locations
                AddBets(bet.bet, bet.amount);
                // Deduct from player's coins
                PlayerData.Instance.SubtractCoins(bet.amount);
                // AddBets only touches the list, so the spot's stake and label are raised here as
                // well.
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
                // New BetData objects keep the rebet list separate from the entries in
                // playerPlacedBets.
                BetData existingBet = new BetData {bet=bet.bet,amount=bet.amount};
                playerRebetsBets.Add(existingBet);
            }

        }
        public void DoubleBet()
        {
            if (playerBets.Count == 0)
            {
                return;
            }
            // Snapshot of the pre-doubling amounts, taken because AddBets changes the entries in
            // playerBets.
            List<BetData> tempBets = new List<BetData>();

            foreach (var bet in playerBets)
            {
                BetData existingBet = new BetData {bet=bet.bet,amount=bet.amount};
                tempBets.Add(existingBet);
            }
            foreach (var bet in tempBets)
            {
                // A negative amount makes BackBetAmount add to the stake: a spot with 10 goes to
                // 20, and AddBets lifts its entry to 20.
                bet.bet.BackBetAmount(-bet.amount,true);
                AddBets(bet.bet, bet.amount);
            }
            UIManager.Instance.SetTotalBetPlacedValue();
        }
        public float GetTotalBetAmount()
        {
            float amount = 0;
            foreach (var item in playerBets)
            {
                amount += item.amount;
            }
            return amount;
        }
        public string TotalBetToString()
        {
            return GetTotalBetAmount().ToString();
        }

        /// <summary>
        /// Replaces playerPlacedBets with copies of the current bets.
        /// </summary>
        public void AddPlayerPrevBet()
        {
            playerPlacedBets.Clear();
            foreach (var item in playerBets)
            {
                BetData curBet = new BetData();
                curBet.bet = item.bet;
                curBet.amount = item.amount;
                playerPlacedBets.Add(curBet);

            }
        }

        public void CheckPlayerPlacedBets()
        {
            playerPlacedBets.Clear();

            List<string> betStrings = new();
            List<ApiHandler.SimpleDraw> draws = new();

            foreach (var item in playerBets)
            {
                BetData curBet = new BetData();

                // A name like "Bet_07" yields "07"; names shorter than four characters make
                // Substring throw.
                string drawno = item.bet.name.Substring(4);

                curBet.bet = item.bet;
                curBet.amount = item.amount;

                playerPlacedBets.Add(curBet);

                // Produces entries such as "07x20", which are only logged.
                betStrings.Add($"{drawno.ToLower()}x{item.amount}");
                // The int casts truncate, so an amount of 2.5 is sent as 2.
                draws.Add(new ApiHandler.SimpleDraw
                {
                    drawno = drawno,
                    drawqty = (int)item.amount,
                    drawtotal = (int)item.amount
                });
            }
            string formattedBets = string.Join(",", betStrings);
            Debug.Log("Formatted Bets: " + formattedBets);


            // The total goes as a string built from the float sum.
            ApiHandler.Instance.CreateBet(TotalBetToString(), draws);

            // The rebet set is copied from playerPlacedBets before that list is cleared.
            StoreRebet();
            playerPlacedBets.Clear(); // Clear betlist after emit to backend

        }

        /// <summary>
        /// Restores a stake without deducting any coins.
        /// </summary>
        public void SetPreviousBetData(BetAmount chip, float amount)
        {
            if (chip == null)
            {
                Debug.LogWarning("⚠️ SetPreviousBetData: chip is null.");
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
        /// BackBetAmount with the full stake refunds it and brings the stake to zero; the entry is
        /// then removed so the list matches.
        /// </summary>
        public void CancelSpecificBet()
        {
            if (lastSelectedBet != null)
            {

                lastSelectedBet.BackBetAmount(lastSelectedBet.betAmount, true);
                lastSelectedBet.betAmount = 0;
                lastSelectedBet.SetCurrentBetAmountOnChips();
                playerBets.RemoveAll(b => b.bet == lastSelectedBet);

                lastSelectedBet = null;
                UIManager.Instance.SetTotalBetPlacedValue();
            }
        }

        /// <summary>
        /// Only logs the value.
        /// </summary>
        public void CheckWin(float winValue)
        {
            print("Checkiing Win Value: " + winValue.ToString());

        }

    }
    /// <summary>
    /// One spot and the amount staked on it.
    /// </summary>
    [Serializable]
    public class BetData
    {
        public BetAmount bet;
        public float amount;
    }
}
