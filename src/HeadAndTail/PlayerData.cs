/*
 * Keeps the player's coin balance in one scene-persistent instance, mirrors it to PlayerPrefs and
 * shows it as text with two decimals. SetPlayerBalance pulls the balance from ApiHandler. It
 * either sets the balance at once or, for a gain, counts the label up through a decaying series of
 * steps. AddCoins and SubtractCoins change the local total and save it, and every save also
 * redraws the label.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace HeadAndTail
{
    public class PlayerData : MonoBehaviour
    {
        public static PlayerData Instance { get; private set; }
        private const string COIN_KEY = "PlayerCoins";

        private float totalCoins;
        public TextMeshProUGUI m_Coins;
        
        private Coroutine coinAnimationCoroutine;
        

        private void Awake()
        {
            // A later copy destroys itself, so Instance keeps referring to the first one that
            // woke.
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this;
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// The balance arrives in a callback, so totalCoins changes only when ApiHandler answers.
        /// The count-up runs only when requested and the new balance is higher; a drop or an
        /// unchanged value is shown at once.
        /// </summary>
        public void SetPlayerBalance(bool animate = false)
        {
            ApiHandler.Instance.GetUserBalance(balance =>
            {
                if (animate && balance > totalCoins)
                {
                    // The old total becomes the count-up's start. SaveCoins below already writes
                    // the new total to the label, which the coroutine then overwrites step by
                    // step.
                    float oldBalance = totalCoins;
                    totalCoins = balance;
                    SaveCoins();
                    
                    if (coinAnimationCoroutine != null)
                    {
                        StopCoroutine(coinAnimationCoroutine);
                    }
                    coinAnimationCoroutine = StartCoroutine(AnimateCoinGain(oldBalance, totalCoins));
                }
                else
                {
                    totalCoins = balance;
                    SaveCoins();
                    UpdateCoinUI();
                }
            });
        }

        private void LoadCoins()
        {
            if (!PlayerPrefs.HasKey(COIN_KEY))
            {
                // If no save, store the current balance
                SaveCoins();
            }
            UpdateCoinUI();
        }

        public void AddCoins(float amount)
        {
            totalCoins += amount;
            SaveCoins();
        }

        /// <summary>
        /// Allows spending down to exactly zero, so 10 from 10 returns true and leaves 0. A larger
        /// amount changes nothing, shows the not-enough-coins message and returns false.
        /// </summary>
        public bool SubtractCoins(float amount)
        {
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

        private void SaveCoins()
        {
            PlayerPrefs.SetFloat(COIN_KEY, totalCoins);
            PlayerPrefs.Save();
            UpdateCoinUI();
        }

        private void UpdateCoinUI()
        {
            // A running count-up would otherwise overwrite this value with its older target.
            if (coinAnimationCoroutine != null) StopCoroutine(coinAnimationCoroutine);
            if (m_Coins != null)
            {
                m_Coins.text = totalCoins.ToString("F2");
            }
        }

        public float GetTotalCoins()
        {
            return totalCoins;
        }
        
        /// <summary>
        /// Counts only the integer part and shows the final decimals on every step. From 12.30 to
        /// 20.75, difference 8 gives 8, 5, 4, 2, 1, 0, reversed to 0, 1, 2, 4, 5, 8. The label then
        /// reads 12.75, 13.75, 14.75, 16.75, 17.75 and 20.75, one step every 0.08 s.
        /// </summary>
        private IEnumerator AnimateCoinGain(float fromValue, float toValue)
        {
            // Get integer parts
            int fromInt = Mathf.FloorToInt(fromValue);
            int toInt = Mathf.FloorToInt(toValue);
            float decimalPart = toValue - toInt;
            
            // Calculate the difference we need to animate
            int difference = toInt - fromInt;
            
            // If no integer change, just update display
            if (difference <= 0)
            {
                UpdateCoinUI();
                yield break;
            }
            
            // Generate decrementing sequence just for the integer part
            List<int> values = GenerateDecaySequence(difference);
            
            // Reverse to count ascending
            values.Reverse();
            
            // Animate through the integer sequence
            foreach (int val in values)
            {
                // Add back the integer portion we're counting plus the final decimal
                float currentValue = fromInt + val + decimalPart;
                m_Coins.text = currentValue.ToString("F2");
                yield return new WaitForSeconds(0.08f); // Adjust speed here
            }
            
            // Ensure final value is exact
            m_Coins.text = toValue.ToString("F2");
        }

        /// <summary>
        /// Multiplies by about two thirds until the value drops below minValue, rounding each step
        /// and skipping a value equal to the previous one. The list ends with 0 added after the
        /// loop. Values only fall, so comparing with the last entry is enough to drop repeats.
        /// </summary>
        private List<int> GenerateDecaySequence(int startAmount, float decayFactor = 0.6666667f, int minValue = 1)
        {
            List<int> values = new List<int>();
            float current = startAmount;

            while (current >= minValue)
            {
                int rounded = Mathf.RoundToInt(current);
                if (values.Count == 0 || values[values.Count - 1] != rounded)
                {
                    values.Add(rounded);
                }
                current *= decayFactor; // Apply decay
            }

            // Finish the sequence at 0
            values.Add(0);
            return values;
        }
    }
}
