/*
 * Holds the player's wagers for a round as target/amount pairs and drives the chip selector
 * visuals. Chip taps set currentBetAmount, a glow, and a looping scale tween. Table actions add,
 * overwrite, double, cancel or clear entries in playerBets, and each action refreshes the UI total
 * afterwards. On submit, CheckPlayerPlacedBets turns each entry into per-identifier draw records
 * for ApiHandler.CreateBet and snapshots the round into playerRebetsBets. Rebet later replays that
 * snapshot after a coin check. Other scripts reach the manager through the static Instance set in
 * Awake.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using UnityEngine.EventSystems;
using System;

namespace FunAB
{
    public class BetManager : MonoBehaviour
    {
        /// <summary>
        /// Denomination of the chip currently selected; Awake starts it at 10 and SetCurrentBet
        /// replaces it.
        /// </summary>
        public float currentBetAmount;

        /// <summary>
        /// Glow object and chip button treated as selected at start; Awake seeds the selection
        /// state and starts the pulse from them.
        /// </summary>
        public GameObject DefaultLastSelectedGlow;
        public GameObject DefaultLastSelected;

        /// <summary>
        /// The glow currently shown; SetBetGlow hides it before showing the next one.
        /// </summary>
        GameObject lastSelectedGlow;
        /// <summary>
        /// Target recorded by SetLastSelectedBet; CancelSpecificBet acts on it and then sets it
        /// back to null.
        /// </summary>
        BetAmount lastSelectedBet;
        /// <summary>
        /// The looping scale tween on the selected chip, kept so it can be checked and killed when
        /// another chip is chosen.
        /// </summary>
        Tween activeGlowTween; // ✅ Store reference to the active glow tween

        // Bets Bets Bets
        public List<BetData> playerBets = new List<BetData>();
        /// <summary>
        /// Copy of playerBets made at submit time; CheckPlayerPlacedBets empties it again once
        /// StoreRebet has copied it.
        /// </summary>
        public List<BetData> playerPlacedBets = new List<BetData>();
        /// <summary>
        /// Previous round's bets replayed by Rebet; entries are separate BetData objects, so later
        /// in-place edits to playerBets amounts don't change them.
        /// </summary>
        public List<BetData> playerRebetsBets = new List<BetData>();

        /// <summary>
        /// Singleton access, set by the first instance to wake.
        /// </summary>
        public static BetManager Instance
        {
            get; 
            private set;
        }
        void Awake()
        {
            // A second BetManager destroys its own GameObject and returns before touching
            // selection state, so the first instance's glow and tween stay as they are.
            if(Instance == null)
            {
                Instance = this;
            } else
            {
                Destroy(gameObject);
                return;
            }

            // Overrides any value serialized on currentBetAmount, so each session starts on the 10
            // chip.
            currentBetAmount = 10f; 
            lastSelectedGlow = DefaultLastSelectedGlow;
            StartGlowScaleEffect(DefaultLastSelected);
        }

        public Sprite GetChipSprite(float amount)
        {
            // Exact float match against the eight denominations; any other amount, e.g. 75 or
            // 10.5, falls back to the 10 sprite.
            switch (amount)
            {
                case 10f: return Bet10;
                case 25f: return Bet25;
                case 50f: return Bet50;
                case 100f: return Bet100;
                case 500f: return Bet500;
                case 1000f: return Bet1000;
                case 5000f: return Bet5000;
                case 10000f: return Bet10000;
                default: return Bet10;
            }
        }
        public void SetCurrentBet(float value)
        {
            // The bet sound plays only when ApiHandler reports a non-exe build; the value is
            // stored either way.
            if (!ApiHandler.Instance.isExeBuild) // SOUND FOR WEBGL
            {
                SoundManager.Instance.PlayBetSound();
            }
            currentBetAmount = value;
        }

        /// <summary>
        /// Accumulates onto the target's existing entry, so 30 already on a target plus 20 gives
        /// 50, while a first bet creates a new entry. Lookup is by BetAmount reference, so a target
        /// has one entry as long as entries come through this method or SetBetAmountExact.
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
                playerBets.Add(new BetData { bet = bet, amount = betAmount });
            }
        }


        public Sprite Bet10;
        public Sprite Bet25;
        public Sprite Bet50;
        public Sprite Bet100;
        public Sprite Bet500;
        public Sprite Bet1000;
        public Sprite Bet5000;
        public Sprite Bet10000;

        /// <summary>
        /// Hides the previous glow, shows the new one, and remembers the new one even if its name
        /// matched none of the known glow names.
        /// </summary>
        public void SetBetGlow(GameObject glow)
        {
            if (lastSelectedGlow != null)
            {
                print("Resetting Last Selected Glow");
                ResetButton(lastSelectedGlow);  // ✅ Immediately reset last glow
            }

            ApplyGlow(glow);  // ✅ Apply new glow effect immediately

            lastSelectedGlow = glow;  // ✅ Store new glow as last selected
        }

        private void ApplyGlow(GameObject glow)
        {
            // Only objects named like the eight glow objects are activated; any other name leaves
            // the object unchanged.
            switch (glow.name)
            {
                case "BetGlow10":    glow.SetActive(true); break;
                case "BetGlow25":    glow.SetActive(true); break;
                case "BetGlow50":    glow.SetActive(true); break;
                case "BetGlow100":   glow.SetActive(true); break;
                case "BetGlow500":   glow.SetActive(true); break;
                case "BetGlow1000":   glow.SetActive(true); break;
                case "BetGlow5000":   glow.SetActive(true); break;
                case "BetGlow10000": glow.SetActive(true); break;
            }
        }

        private void ResetButton(GameObject glow)
        {
            // Same name filter as ApplyGlow, so an unrecognised glow stays active.
            switch (glow.name)
            {
                case "BetGlow10":    glow.SetActive(false); break;
                case "BetGlow25":    glow.SetActive(false); break;
                case "BetGlow50":    glow.SetActive(false); break;
                case "BetGlow100":   glow.SetActive(false); break;
                case "BetGlow500":   glow.SetActive(false); break;
                case "BetGlow1000":   glow.SetActive(false); break;
                case "BetGlow5000":   glow.SetActive(false); break;
                case "BetGlow10000": glow.SetActive(false); break;
            }
        }


        public void ScaleSelectedBet(GameObject button)
        {
            print("Scaling Selected Bet: " + button.name);
            // Only the eight chip button names start the pulse; other buttons are logged and
            // ignored.
            switch (button.name)
            {
                case "Bet10": StartGlowScaleEffect(button); break;
                case "Bet25": StartGlowScaleEffect(button); break;
                case "Bet50": StartGlowScaleEffect(button); break;
                case "Bet100": StartGlowScaleEffect(button); break;
                case "Bet500": StartGlowScaleEffect(button); break;
                case "Bet1000": StartGlowScaleEffect(button); break;
                case "Bet5000": StartGlowScaleEffect(button); break;
                case "Bet10000": StartGlowScaleEffect(button); break;
            }
        }

        // ✅ DOTween Glow Scaling Function
        private Dictionary<GameObject, Vector3> originalScales = new Dictionary<GameObject, Vector3>();
        /// <summary>
        /// Button whose scale is currently animated, or null before the first call.
        /// </summary>
        private GameObject lastScaledButton;  // ✅ Track the last scaled button

        /// <summary>
        /// Makes the selected chip pulse between its original scale and that scale plus 0.1 on
        /// every axis. An original of (1,1,1) tweens to (1.1,1.1,1.1) over 0.3 seconds, then back,
        /// looping forever with a sine ease. The previous button is put back to its stored scale
        /// before the new tween starts.
        /// </summary>
        private void StartGlowScaleEffect(GameObject button)
        {
            // ✅ Prevent unnecessary re-scaling on the same button
            if (lastScaledButton == button && activeGlowTween != null && activeGlowTween.IsActive())
            {
                Debug.Log($"✅ Button {button.name} is already being scaled. Skipping redundant animation.");
                return;
            }

            // ✅ Kill the existing tween if switching to a new button (but only if it's still active)
            if (activeGlowTween != null && activeGlowTween.IsActive())
            {
                // Kill(false) leaves the old button at whatever scale the tween had reached, which
                // is why its stored original is restored further down.
                activeGlowTween.Kill(false);  // ✅ Immediately stop the previous scaling effect
                Debug.Log($"🛑 Killed previous animation for {lastScaledButton.name}");
            }

            // ✅ Store original scale before any modification (only if not already stored)
            if (!originalScales.ContainsKey(button))
            {
                // Recorded only the first time a button is seen; a button is reset before another
                // starts pulsing, so later calls read this unmodified value instead of a mid-tween
                // size.
                originalScales[button] = button.transform.localScale;
                Debug.Log($"📌 Stored original scale for {button.name}: {originalScales[button]}");
            }

            // ✅ Compare with the lastScaledButton and reset if different
            if (lastScaledButton != null && lastScaledButton != button && originalScales.TryGetValue(lastScaledButton, out Vector3 lastButtonOriginalScale))
            {
                lastScaledButton.transform.localScale = lastButtonOriginalScale;
                Debug.Log($"🔄 Reset {lastScaledButton.name} to original scale: {lastButtonOriginalScale}");
            }

            // ✅ Get the stored scale for the new button
            if (originalScales.TryGetValue(button, out Vector3 newButtonOriginalScale))
            {
                // Growth is additive, so a button at (2,2,1) goes to (2.1,2.1,1.1), a smaller
                // relative change than on a unit-scaled one.
                Vector3 scaledSize = newButtonOriginalScale + new Vector3(0.1f, 0.1f, 0.1f);

                activeGlowTween = button.transform.DOScale(scaledSize, 0.3f)
                    .SetLoops(-1, LoopType.Yoyo)
                    .SetEase(Ease.InOutSine);

                Debug.Log($"🎯 Started scale animation for {button.name}: {newButtonOriginalScale} → {scaledSize}");
            }

            // ✅ Update `lastScaledButton` only after handling the scaling logic
            lastScaledButton = button;
        }


        /// <summary>
        /// Releases every entry through BackBetAmount with false as its second argument, then
        /// empties playerBets and refreshes the total. The false flag is the only difference from
        /// ClearAllBetAndReturnCoins, which passes true.
        /// </summary>
        public void ClearPlayerBetsAndNoReturnCoins()
        {
            for (int i = 0; i < playerBets.Count; i++)
            {
                BetData playerBet = playerBets[i];
                // ✅ Call BackBetAmount without returning coins
                playerBet.bet.BackBetAmount(playerBet.amount, false);
            }

            // ✅ Clear the player's personal bets
            playerBets.Clear();

            // ✅ UI Update
            UIManager.Instance.SetTotalBetPlacedValue();
        }


        

        /// <summary>
        /// Replays the last stored round on top of any current bets. The rebet button is disabled
        /// first, so it stays non-interactable even when the method returns early for an empty
        /// snapshot or too few coins.
        /// </summary>
        public void Rebet()
        {
            UIManager.Instance.m_RebetButton.interactable = false;
            if (playerRebetsBets.Count == 0)
            {
                Debug.LogWarning("No previous bets found for rebetting!");
                return;
            }

            // Coins are checked against the whole snapshot before anything changes, so a short
            // balance leaves bets and coins untouched rather than rebetting part of the round.
            float totalRebetAmount = playerRebetsBets.Sum(bet => bet.amount);
            // ✅ Check if player has enough coins to rebet
            if (PlayerData.Instance.GetTotalCoins() < totalRebetAmount)
            {
                Debug.Log("Not enough coins to rebet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return; // Exit if not enough coins
            }

            // ✅ Deduct coins and restore bets
            foreach (BetData rebetData in playerRebetsBets)
            {
                // Merges into an existing entry for the same target, so a target already holding
                // 20 plus a rebet of 50 ends up with 70 in playerBets.
                AddBets(rebetData.bet, rebetData.amount);

                // ✅ Deduct coins again for rebet
                PlayerData.Instance.SubtractCoins(rebetData.amount);

                // ✅ Ensure visual bet updates
                rebetData.bet.RebuildChipsFromAmount(rebetData.bet.betAmount + rebetData.amount);

            }


            UIManager.Instance.SetTotalBetPlacedValue();
            Debug.Log("Rebet successful!");
        }

        /// <summary>
        /// Deep-copies playerPlacedBets into the rebet snapshot; an empty playerPlacedBets leaves
        /// the snapshot empty too.
        /// </summary>
        public void StoreRebet()
        {
            playerRebetsBets.Clear();
            foreach (BetData bet in playerPlacedBets)
            {
                playerRebetsBets.Add(new BetData { bet = bet.bet, amount = bet.amount });
            }
        }

        /// <summary>
        /// Doubles every current entry: each amount is passed negated to BackBetAmount with true,
        /// then added again through AddBets, so 40 on a target becomes 80. Does nothing when there
        /// are no bets.
        /// </summary>
        public void DoubleBet()
        {
            if (playerBets.Count == 0)
                return;

            // Fixes each starting amount before anything changes, so each entry is doubled once
            // from its original value even though AddBets edits entries in place.
            List<BetData> doubledBets = new List<BetData>();

            // ✅ Create a snapshot of current bets before making changes
            foreach (BetData bet in playerBets)
            {
                doubledBets.Add(new BetData
                {
                    bet = bet.bet,
                    amount = bet.amount
                });
            }

            // ✅ Apply the doubled bets
            foreach (BetData doubledBet in doubledBets)
            {
                // ✅ Place the same amount again on the chip
                doubledBet.bet.BackBetAmount(-doubledBet.amount, true);

                // ✅ Add updated bet (doubled)
                AddBets(doubledBet.bet, doubledBet.amount);
            }



            UIManager.Instance.SetTotalBetPlacedValue();
        }

        /// <summary>
        /// Plain sum over playerBets; 0 when empty.
        /// </summary>
        public float GetTotalBetAmount()
        {
            float total = 0f;
            foreach (BetData bet in playerBets)
            {
                total += bet.amount;  // ✅ accumulate
            }
            return total;
        }

        public string TotalBetToString()
        {
            // Uses default float formatting, which follows the current culture, so 12.5 may be
            // written as "12,5" in some locales.
            return GetTotalBetAmount().ToString();
        }

        /// <summary>
        /// Maps a target's object name to the identifiers used in draw records. The table is
        /// rebuilt on each call and matched exactly, case included. Names of the form "Bet" plus an
        /// integer yield that integer, e.g. "Bet007" gives "7". Anything else logs a warning and
        /// yields an empty list, which CheckPlayerPlacedBets skips.
        /// </summary>
        public List<string> GetBetIdentifiersFromName(string betName)
        {
            Dictionary<string, List<string>> betMappings = new Dictionary<string, List<string>>
{
    { "AceTarget", new List<string> { "1" } },
    { "TwoTarget", new List<string> { "2" } },
    { "ThreeTarget", new List<string> { "3" } },
    { "FourTarget", new List<string> { "4" } },
    { "FiveTarget", new List<string> { "5" } },
    { "SixTarget", new List<string> { "6" } },
    { "SevenTarget", new List<string> { "7" } },
    { "EightTarget", new List<string> { "8" } },
    { "NineTarget", new List<string> { "9" } },
    { "TenTarget", new List<string> { "10" } },
    { "JackTarget", new List<string> { "11" } },
    { "QueenTarget", new List<string> { "12" } },
    { "KingTarget", new List<string> { "13" } },
    { "ClubTarget", new List<string> { "f" } },
    { "DiamondTarget", new List<string> { "c" } },
    { "SpadeTarget", new List<string> { "k" } },
    { "HeartTarget", new List<string> { "l" } },
    { "DiamondHeartTarget", new List<string> { "c", "l" } },  // Matches Both Diamond (c) & Heart (l)
    { "SpadeClubTarget", new List<string> { "k", "f" } },    // Matches Both Spade (k) & Club (f)
    { "A-6Target", new List<string> { "1", "2", "3", "4", "5", "6" } }, // Ace to Six
    { "7Target", new List<string> { "7" } }, // Seven Only
    { "8-KTarget", new List<string> { "8", "9", "10", "11", "12", "13" } }, // Eight to King
    { "AndarTarget", new List<string> { "under" } },
    { "BaharTarget", new List<string> { "bahar" } },

};

            // ✅ If a predefined bet ID exists, return it
            if (betMappings.TryGetValue(betName, out List<string> ids))
            {
                // The list comes from a table built for this call only, so a caller changing it
                // can't affect later lookups.
                return ids;
            }

            // ✅ Otherwise, assume it's a number (e.g., "Bet10" → 10)
            if (betName.StartsWith("Bet") && int.TryParse(betName.Substring(3), out int betValue))
            {
                return new List<string> { betValue.ToString() };
            }

            // ❌ Unknown bet name fallback
            Debug.LogWarning($"Unknown bet name: {betName}");
            return new List<string> { }; // Empty list if unknown
        }




        /// <summary>
        /// Replaces playerPlacedBets with new copies of the current bets so StoreRebet can snapshot
        /// them.
        /// </summary>
        public void AddPlayerPrevBet()
        {
            playerPlacedBets.Clear();

            foreach (BetData playerBet in playerBets)
            {
                playerPlacedBets.Add(new BetData
                {
                    bet = playerBet.bet,
                    amount = playerBet.amount,  // ✅ This should be the total bet amount
                });
            }
        }




        

        /// <summary>
        /// Submits the round. Every entry is copied to playerPlacedBets, then split evenly across
        /// its identifiers. DiamondHeartTarget with 50 becomes two draws of 25 labelled "c-l", and
        /// A-6Target with 100 becomes six draws of about 16.67 each. playerBets itself is left as
        /// is.
        /// </summary>
        public void CheckPlayerPlacedBets()
        {
            playerPlacedBets.Clear();

            List<string> betStrings = new List<string>();
            List<ApiHandler.SimpleDraw> Draws = new List<ApiHandler.SimpleDraw>();

            foreach (BetData playerBet in playerBets)
            {
                playerPlacedBets.Add(new BetData
                {
                    bet = playerBet.bet,
                    amount = playerBet.amount,
                });

                // The target's GameObject name decides its identifiers, so renaming a target in
                // the scene changes what is sent.
                string betName = playerBet.bet.name; 
                List<string> betIdentifiers = GetBetIdentifiersFromName(betName);

                if (betIdentifiers.Count == 0)
                {
                    Debug.LogWarning($"⚠️ No identifiers found for {betName}");
                    // A target with no identifiers sends no draws, yet stays in playerPlacedBets
                    // and in the total passed to CreateBet, which is summed from playerBets.
                    continue;
                }

                // Float division, so the per-identifier quantity need not be a whole number.
                float drawQty = playerBet.amount / betIdentifiers.Count; // ✅ Divide total bet amount by number of identifiers

                // ✅ Assign "7Special" ONLY if betName is "7Target"
                string displayLabel = (betName == "7Target") ? "7Special" : string.Join("-", betIdentifiers);

                // Summary text such as "c-lx25", joined below only for the log.
                betStrings.Add($"{displayLabel}x{drawQty}");

                foreach (string betId in betIdentifiers)
                {
                    ApiHandler.SimpleDraw drawData = new ApiHandler.SimpleDraw
                    {
                        drawno = betId,              // ✅ Each identifier separately
                        drawqty = drawQty,           // ✅ Correct quantity per identifier
                        drawtotal = drawQty,          // ✅ Matches the bet total
                        label = displayLabel
                    };

                    Draws.Add(drawData);

                    // ✅ Debug log formatted JSON message
                    Debug.Log($"{{\"label\": \"{displayLabel}\", \"drawno\": \"{betId}\", \"drawqty\": {drawQty}, \"drawtotal\": {drawQty}}}");
                }
            }

            string formattedBet = string.Join(",", betStrings); // ✅ Join all bets with commas
            Debug.Log($"Formatted Bets: {formattedBet}");

            // ✅ Send the bet to the server
            ApiHandler.Instance.CreateBet(TotalBetToString(), Draws);

            // Runs after playerPlacedBets is filled above, so the snapshot matches what was just
            // sent; clearing afterwards doesn't touch the copies.
            StoreRebet(); // ✅ Store bets for rebetting
            playerPlacedBets.Clear(); // ✅ Clear after placing bets
        }



        /// <summary>
        /// Restores a target to an exact amount, overwriting rather than adding. It then syncs the
        /// target's own betAmount and chip visuals and refreshes the total. A null target only logs
        /// a warning.
        /// </summary>
        public void SetPreviousBetData(BetAmount chip, float amount)
        {
            if (chip == null)
            {
                Debug.LogWarning("⚠️ SetPreviousBetData: BetAmount is null.");
                return;
            }

            // ✅ Set player bet data
            SetBetAmountExact(chip, amount);

            // ✅ Update bet data directly
            chip.betAmount = amount; // ✅ Set current bet amount

            // ✅ Rebuild chip visuals to reflect the correct amount
            chip.RebuildChipsFromAmount(amount);

            // ✅ Update UI
            UIManager.Instance.SetTotalBetPlacedValue();
        }


        /// <summary>
        /// Overwrite counterpart of AddBets: 30 already on a target set to 20 becomes 20, not 50.
        /// </summary>
        public void SetBetAmountExact(BetAmount bet, float betAmount)
        {
            BetData existingBet = playerBets.Find(b => b.bet == bet);
            if (existingBet != null)
            {
                existingBet.amount = betAmount; // ✅ Directly set previous bet amount
            }
            else
            {
                playerBets.Add(new BetData { bet = bet, amount = betAmount });
            }
        }

        public void SetLastSelectedBet(BetAmount bet)
        {
            lastSelectedBet = bet;
        }

        /// <summary>
        /// Cancels only the target last passed to SetLastSelectedBet. It refunds that target's
        /// betAmount through BackBetAmount with true, zeroes it, removes its chip objects and text,
        /// drops its playerBets entry and clears the selection. With no selection it does nothing.
        /// </summary>
        public void CancelSpecificBet()
        {
            if (lastSelectedBet != null)
            {
                lastSelectedBet.BackBetAmount(lastSelectedBet.betAmount, true); // ✅ Refund only the specific bet
                lastSelectedBet.betAmount = 0f;

                // ✅ Ensure all visual elements are removed
                foreach (Transform child in lastSelectedBet.chipsParrent)
                {
                    // Unity's Destroy takes effect at the end of the frame, so removing children
                    // while looping over them doesn't disturb the loop.
                    Destroy(child.gameObject);
                }

                // ✅ Ensure text fields are cleared
                lastSelectedBet.ChipBetAmount.text = "";

                // ✅ Remove from playerBets only if it exists
                playerBets.RemoveAll(b => b.bet == lastSelectedBet);
                lastSelectedBet = null; // ✅ Clear last selected bet
                UIManager.Instance.SetTotalBetPlacedValue();
            }
        }






        /// <summary>
        /// Refunding counterpart of ClearPlayerBetsAndNoReturnCoins, passing true with each entry's
        /// full amount.
        /// </summary>
        public void ClearAllBetAndReturnCoins()
        {
            print("Clearing All Bets and Returning Coins");

            for (int i = 0; i < playerBets.Count; i++)
            {
                BetData playerBet = playerBets[i];
                playerBet.bet.BackBetAmount(playerBet.amount, true); // ✅ Correctly refund full bet amount
            }

            playerBets.Clear(); // ✅ Clear all placed bets

            UIManager.Instance.SetTotalBetPlacedValue();
        }


        /// <summary>
        /// Only logs the value; no bets or coins change.
        /// </summary>
        public void CheckWin(float winValue)
        {
            print("Checkiing Win Value: " + winValue.ToString());
        }


    }

    /// <summary>
    /// One target and the amount on it; serializable so the bet lists show in the Inspector.
    /// </summary>
    [System.Serializable]
    public class BetData
    {
        public BetAmount bet;
        public float amount;
    }
}
