using UnityEngine;
using TMPro;
using System.Collections;
using System.Collections.Generic;
namespace FunTripleChance
{
    /// <summary>
    /// Singleton that owns the coin balance, mirrors it to PlayerPrefs under COIN_KEY and survives
    /// scene loads.
    /// </summary>
    public class PlayerData : MonoBehaviour
    {
        public static PlayerData Instance { get; private set; }

        private const string COIN_KEY = "PlayerCoins";
        private float totalCoins;

        public TextMeshProUGUI m_Coins;

        private Coroutine coinAnimationCoroutine;

        private void Awake()
        {
            // A duplicate returns right after Destroy, so it never replaces Instance or reaches
            // DontDestroyOnLoad.
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this;
            DontDestroyOnLoad(gameObject); // Keeps data after scene reload
        }

        public void SetPlayerBalance(bool animate = false)
        {
            // The server balance always overwrites the local total; the local value is used only
            // as the starting point for the animation.
            ApiHandler.Instance.GetUserBalance((balance) =>
            {
                // A drop or an unchanged balance, or animate set to false, shows the new value at
                // once with no animation.
                if (animate && balance > totalCoins) // Animate only when the balance grows
                {
                    float previousBalance = totalCoins;
                    totalCoins = balance;
                    // SaveCoins already writes the final value to the label; the coroutine started
                    // below overwrites it right away, so the count-up is what the player sees.
                    SaveCoins(); // Ensure PlayerPrefs saves immediately

                    // Stop any ongoing animation and start new one
                    if (coinAnimationCoroutine != null)
                    { 
                        // Restarting from previousBalance keeps two coroutines from writing the
                        // label in turn.
                        StopCoroutine(coinAnimationCoroutine);
                    }

                    coinAnimationCoroutine = StartCoroutine(AnimateCoinGain(previousBalance, totalCoins));
                }
                else // Otherwise update without animation
                {
                    totalCoins = balance;
                    SaveCoins();
                    UpdateCoinUI();
                }
                print("Player Balance: " + totalCoins);
            });
            
        }

        // Load saved coins
        private void LoadCoins()
        {
            if (!PlayerPrefs.HasKey(COIN_KEY))
            {
                // Saves the current in-memory total, which is 0 on a fresh instance, so the key
                // exists afterwards.
                SaveCoins(); // If no value is saved, initialize coins to 0
            }
            UpdateCoinUI();
        }

        // Add coins
        public void AddCoins(float amount)
        {
            totalCoins += amount;
            SaveCoins();
        }

        // Subtract coins (for placing bets, etc.)
        public bool SubtractCoins(float amount)
        {
            // Does nothing to the balance when funds are short; the caller must check the false
            // return.
            if (totalCoins >= amount)
            {
                totalCoins -= amount;
                SaveCoins();
                return true;
            }
            UIManager.Instance.ShowNotEnoughCoins();
            Debug.Log("Not enough coins!");
            return false;
        }

        // Save coins to PlayerPrefs
        private void SaveCoins()
        {
            PlayerPrefs.SetFloat(COIN_KEY, totalCoins);
            PlayerPrefs.Save();
            UpdateCoinUI();
        }

        // Update UI text with coin value
        private void UpdateCoinUI()
        {
            if (coinAnimationCoroutine != null)
                StopCoroutine(coinAnimationCoroutine);
            if (m_Coins != null)
            {
                // Always two decimals, e.g. 12.5 shows as "12.50".
                m_Coins.text = $"{totalCoins:F2}";
            }
        }

        // Get total coins
        public float GetTotalCoins()
        {
            return totalCoins;
        }

        //  Animate coins one by one from start to end
        private IEnumerator AnimateCoinGain(float fromValue, float toValue)
        {
            // Counting runs over whole coins while the fractional part of the target stays fixed.
            // E.g. 10.4 to 20.75: whole coins 10 to 20, suffix .75.
            int fromInt = Mathf.FloorToInt(fromValue);
            int toInt = Mathf.FloorToInt(toValue);
            float decimalPart = toValue - toInt;

            int totalCount = toInt - fromInt;
            // A gain of under one whole coin, e.g. 10.2 to 10.9, skips the count and shows the
            // final value.
            if (totalCount <= 0)
            {
                UpdateCoinUI();
                yield break;
            }

            //  Generate decreasing sequence
            List<int> decayList = GenerateDecaySequence(totalCount);
            // E.g. a gain of 10 gives 10,7,4,3,2,1,0; reversed it is 0,1,2,3,4,7,10, about 0.08 s
            // per frame.
            decayList.Reverse(); // Reverse so it starts small and increases

            foreach (int step in decayList)
            {
                float displayValue = fromInt + step + decimalPart;
                m_Coins.text = $"{displayValue:F2}";
                yield return new WaitForSeconds(0.08f); // Adjust speed
            }

            //  Ensure final value is exactly `toValue`
            m_Coins.text = $"{toValue:F2}";
        }

        /// <summary>
        /// Values shrink geometrically, so the frame count grows with the logarithm of the gain: a
        /// gain of 1000 takes about 18 frames, not 1000.
        /// </summary>
        private List<int> GenerateDecaySequence(int startAmount, float decayFactor = 2f / 3f, int minValue = 1)
        {
            List<int> sequence = new List<int>();
            float currentValue = startAmount;

            while (currentValue >= minValue)
            {
                int step = Mathf.RoundToInt(currentValue);
                // Rounding makes neighbours repeat near the tail, e.g. 1.33 and 0.89 both round to
                // 1, so only one of them is kept.
                if (sequence.Count == 0 || sequence[sequence.Count - 1] != step) // Prevent duplicates
                {
                    sequence.Add(step);
                }
                currentValue *= decayFactor;
            }

            // The trailing 0 becomes the first frame after the reverse and shows the starting
            // whole value.
            sequence.Add(0); // Ensure it stops at 0
            return sequence;
        }
    }
}
