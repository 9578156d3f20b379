/*
 * Keeps the player's coin total in one instance that survives scene loads. Every change is
 * mirrored to PlayerPrefs and to the m_Coins label with two decimals. SetPlayerBalance replaces
 * the total with the balance fetched through ApiHandler and, when asked to animate a rise, counts
 * the label up in steps from GenerateDecaySequence. AddCoins and SubtractCoins change the total
 * locally.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace ZeroRoulette
{
    public class PlayerData : MonoBehaviour
    {
        private const string COIN_KEY = "PlayerCoins";
        private float totalCoins;
        public TextMeshProUGUI m_Coins;
        private Coroutine coinAnimationCoroutine;
        // Singleton instance
        public static PlayerData Instance { get; private set; }

        private void Awake()
        {
            // Singleton pattern: Keep the player data instance alive across scenes
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this;
            DontDestroyOnLoad(gameObject);
        }

        public void SetPlayerBalance(bool animate  =  false)
        {
            ApiHandler.Instance.GetUserBalance(balance =>
            {
                // Only a rise is animated. An equal or lower balance, or animate false, is written
                // straight to the label.
                if (animate &&  balance  > totalCoins)
                {
                    float oldCoins = totalCoins;
                    totalCoins = balance;
                    // SaveCoins already writes the final value and stops any running count; the
                    // new count then redraws from the old whole amount upward.
                    SaveCoins();
                    if (coinAnimationCoroutine != null)
                        StopCoroutine(coinAnimationCoroutine);
                    coinAnimationCoroutine = StartCoroutine(AnimateCoinGain(oldCoins, totalCoins));
                }
                else
                {
                    totalCoins = balance;
                    SaveCoins();
                    UpdateCoinUI();
                }
                print("Player Balance: " + totalCoins.ToString());
            });
        }
        /// <summary>
        /// Writes the current total under the key only when none is stored yet, then redraws the
        /// label.
        /// </summary>
        void LoadCoins()
        {
            if (!PlayerPrefs.HasKey(COIN_KEY))
            {
                SaveCoins();
            }
            UpdateCoinUI();  // Update the UI at startup
        }

        public void AddCoins(float amount)
        {
            totalCoins += amount;
            SaveCoins();
        }
        public bool SubtractCoins(float amount)
        {
            // Nothing is taken when the total is short. 5 minus 3 leaves 2 and returns true; 3
            // minus 5 shows the not-enough message and returns false.
            if (totalCoins >= amount)
            {
                totalCoins -= amount;
                SaveCoins();
                return true;
            }
            else
            {
                UIManager.Instance.ShowNotEnoughCoins();
                Debug.Log("Not enough coins!");
                return false;
            }
        }
        void SaveCoins()
        {
            PlayerPrefs.SetFloat(COIN_KEY, totalCoins);
            PlayerPrefs.Save();
            UpdateCoinUI();  // Update UI whenever coins change
        }
        void UpdateCoinUI()
        {
            // A running count-up is stopped first, or it would end on its older target after this
            // write.
            if (coinAnimationCoroutine != null)
                StopCoroutine(coinAnimationCoroutine);
            if (m_Coins != null)
            {
                m_Coins.text = totalCoins.ToString("F2");  // Show 2 decimal places
            }
        }

        public float GetTotalCoins()
        {
            return totalCoins;
        }

        private System.Collections.IEnumerator AnimateCoinGain(float fromValue, float toValue)
        {
            // Counts the whole part up and carries the target's fraction on every frame, one step
            // each 0.08 s. For example, 100 to 110.25 shows 100.25, 101.25, 102.25, 103.25,
            // 104.25, 107.25, 110.25.
            int fromInt = Mathf.FloorToInt(fromValue);
            int toInt = Mathf.FloorToInt(toValue);
            float decimalPart = toValue - toInt;

            int gainedAmount = toInt - fromInt;
            if (gainedAmount <= 0)
            {
                // Only decimal change, just update directly
                UpdateCoinUI();
                yield break;
            }

            var animFrames = GenerateDecaySequence(gainedAmount, 2f / 3f, 1);
            animFrames.Reverse(); // Count up from zero

            foreach (var val in animFrames)
            {
                float displayValue = fromInt + val + decimalPart;
                m_Coins.text = displayValue.ToString("F2");
                yield return new WaitForSeconds(0.08f);
            }
            m_Coins.text = toValue.ToString("F2");
        }
        private List<int> GenerateDecaySequence(int startAmount, float decayFactor = 2f / 3f, int minValue = 1)
        {
            var result = new List<int>();
            float curr = startAmount;
            while (curr >= minValue)
            {
                int currInt = Mathf.RoundToInt(curr);
                if (result.Count == 0 || result[result.Count - 1] != currInt)
                    result.Add(currInt);
                curr *= decayFactor;
            }
            result.Add(0); // add zero before animating
            return result;
        }

    }
}
