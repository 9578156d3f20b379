/*
 * Keeps the player's coin balance in one instance that survives scene loads, stores every change
 * in PlayerPrefs and shows it on a TextMeshPro label with two decimals. AddCoins, SubtractCoins
 * and SetPlayerBalance each end in SaveCoins, so storage and label change together.
 * SetPlayerBalance takes the balance from the ApiHandler callback. When asked to animate a rise,
 * it counts the label up in shrinking steps through a coroutine. That coroutine's handle is shared
 * with UpdateCoinUI, so any plain refresh stops a count-up.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace FunAB
{
    public class PlayerData : MonoBehaviour
    {

        public static PlayerData Instance { get; private set; }
        private const string COIN_KEY = "PlayerCoins";
        private float totalCoins;
        public TextMeshProUGUI m_Coins;

        /// <summary>
        /// Running count-up, if any; SetPlayerBalance and UpdateCoinUI stop it before the label is
        /// replaced.
        /// </summary>
        private Coroutine coinAnimationCoroutine;

        private void Awake()
        {
            // A second copy destroys its whole GameObject and returns before claiming Instance, so
            // the first copy stays.
            if(Instance != null && Instance != this)
            {
                Destroy(this.gameObject);
                return;
            }
            Instance = this;

            DontDestroyOnLoad(this.gameObject);
        }

        public void SetPlayerBalance(bool animate = false)
        {
            ApiHandler.Instance.GetUserBalance(
                (balance) =>
                {
                    // Only a rise animates; a drop, an equal value or animate false sets the label
                    // directly.
                    if (animate && balance > totalCoins)
                    {
                        float previousBalance = totalCoins;
                        totalCoins = balance;
                        // Saving first writes the final value to the label and stops an older
                        // count-up; the new coroutine then runs at once to its first yield and
                        // puts the start value on the label.
                        SaveCoins();

                        if (coinAnimationCoroutine != null) StopCoroutine(coinAnimationCoroutine);
                        coinAnimationCoroutine = StartCoroutine(AnimateCoinGain(previousBalance, totalCoins));
                    }
                    else
                    {
                        totalCoins = balance;
                        SaveCoins();
                        UpdateCoinUI();
                    }

                    print("Player Balance: " + totalCoins);
                }
                );
        }

        /// <summary>
        /// Writes the current total when no key is stored yet, then refreshes the label.
        /// </summary>
        private void LoadCoins()
        {
            if (!PlayerPrefs.HasKey(COIN_KEY))
            {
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
        /// Succeeds when the balance covers the amount, an equal amount leaving zero; otherwise
        /// nothing changes, the not-enough-coins notice shows and false is returned.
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

        /// <summary>
        /// PlayerPrefs.Save writes to storage on every change, and the label refresh here means
        /// callers need no separate UI update.
        /// </summary>
        private void SaveCoins()
        {
            PlayerPrefs.SetFloat(COIN_KEY, totalCoins);
            PlayerPrefs.Save();
            UpdateCoinUI();
        }

        private void UpdateCoinUI()
        {
            // A running count-up would overwrite this value with its stale target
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

        private IEnumerator AnimateCoinGain(float fromValue, float toValue)
        {
            // Whole coins count up while the target's fraction stays fixed: 5.30 to 15.75 gives
            // gain 10 and labels 5.75, 6.75, 7.75, 8.75, 9.75, 12.75, 15.75.
            int fromInt = Mathf.FloorToInt(fromValue);
            int toInt = Mathf.FloorToInt(toValue);
            float decimalPart = toValue - toInt;

            int gain = toInt - fromInt;

            // A rise of less than one whole coin, like 5.2 to 5.9, has no steps and only refreshes
            // the label.
            if (gain <= 0)
            {
                UpdateCoinUI();
                yield break;
            }

            List<int> decaySequence = GenerateDecaySequence(gain);
            decaySequence.Reverse(); // show late numbers first


            foreach (int step in decaySequence)
            {
                float displayValue = fromInt + step + decimalPart;
                m_Coins.text = displayValue.ToString("F2");
                yield return new WaitForSeconds(0.08f);
            }

            // Ensure final value is exactly displayed
            m_Coins.text = toValue.ToString("F2");
        }

        /// <summary>
        /// Multiplies startAmount by decayFactor and rounds until the value drops below minValue,
        /// skipping repeats of the last value and ending with 0; for 10 this gives 10, 7, 4, 3, 2,
        /// 1, 0.
        /// </summary>
        private List<int> GenerateDecaySequence(int startAmount, float decayFactor = 2f / 3f, int minValue = 1)
        {
            List<int> sequence = new List<int>();
            float current = startAmount;

            while (current >= minValue)
            {
                int rounded = Mathf.RoundToInt(current);
                if (sequence.Count == 0 || sequence[sequence.Count - 1] != rounded)
                {
                    sequence.Add(rounded);
                }
                current *= decayFactor;
            }

            sequence.Add(0);
            return sequence;
        }
    }
}
