/*
 * Keeps the player's coin balance in one persistent instance, writes it to PlayerPrefs and shows
 * it on a TextMeshPro label with two decimals. SetPlayerBalance receives the server value through
 * ApiHandler's balance callback. Every change goes through SaveCoins, which stops any running
 * count-up, stores the balance and repaints the label. A rise can instead be shown as a count-up
 * whose steps come from GenerateDecaySequence.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Lucky16Cards
{
    public class PlayerData : MonoBehaviour
    {
        private const string COIN_KEY = "PlayerCoins";
        private float totalCoins;

        public static PlayerData Instance { get; private set; }

        public TextMeshProUGUI m_Coins;

        private Coroutine coinAnimationCoroutine;

        /// <summary>
        /// The first instance becomes Instance and survives scene loads; any later copy destroys
        /// its own GameObject.
        /// </summary>
        private void Awake()
        {
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this;
            DontDestroyOnLoad(gameObject);
        }

        public void SetPlayerBalance(bool animate = false)
        {
            ApiHandler.Instance.GetUserBalance(balance =>
            {
                // The count-up is started only after SaveCoins, because SaveCoins stops whatever
                // coroutine is in coinAnimationCoroutine; started earlier, the new animation would
                // be cancelled at once.
                if (animate && balance > totalCoins)
                {
                    // Animate from current coins to new balance
                    float oldCoins = totalCoins;
                    totalCoins = balance;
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
            });
        }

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
        /// Spending is allowed when the balance covers the amount exactly, leaving 0. Otherwise the
        /// balance is untouched, UIManager shows its not-enough notice, and false is returned.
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
            // A running count-up is stopped first, so that it cannot write its older target over
            // this balance.
            if (coinAnimationCoroutine != null)
                StopCoroutine(coinAnimationCoroutine);

            PlayerPrefs.SetFloat(COIN_KEY, totalCoins);
            PlayerPrefs.Save();
            UpdateCoinUI();
        }

        private void UpdateCoinUI()
        {
            if (m_Coins != null)
            {
                m_Coins.text = totalCoins.ToString("F2");
            }
        }

        public float GetTotalCoins() => totalCoins;

        /// <summary>
        /// Only the integer part counts up, and the target's fraction is added to every step. From
        /// 100.5 to 150.25: diff is 50, and the steps 0,1,2,3,4,7,10,15,22,33,50 appear as 100.25
        /// up to 150.25, 0.08 s apart. If both integer parts match, the label is set directly.
        /// </summary>
        private IEnumerator AnimateCoinGain(float fromValue, float toValue)
        {
            int fromInt = Mathf.FloorToInt(fromValue);
            int toInt = Mathf.FloorToInt(toValue);
            float decimalPart = toValue - toInt;
            int diff = toInt - fromInt;

            if (diff <= 0)
            {
                UpdateCoinUI();
                yield break;
            }

            // Get descending sequence (like 50 → 33 → 22 → ... → 0)
            List<int> decayValues = GenerateDecaySequence(diff);
            decayValues.Reverse(); // ascending

            foreach (int intStep in decayValues)
            {
                float visualValue = fromInt + intStep + decimalPart;
                m_Coins.text = visualValue.ToString("F2");
                yield return new WaitForSeconds(0.08f);
            }

            m_Coins.text = toValue.ToString("F2");
        }

        /// <summary>
        /// Multiplies by decayFactor until the value drops below minValue, rounding each value and
        /// skipping a repeat of the previous one, then appends 0. For 50 it yields
        /// 50,33,22,15,10,7,4,3,2,1,0; for a start below minValue it yields only [0].
        /// </summary>
        private List<int> GenerateDecaySequence(int startAmount, float decayFactor = 2f / 3f, int minValue = 1)
        {
            var sequence = new List<int>();
            float current = startAmount;

            while (current >= minValue)
            {
                int rounded = Mathf.RoundToInt(current);
                if (sequence.Count == 0 || sequence[sequence.Count - 1] != rounded)
                    sequence.Add(rounded);

                current *= decayFactor;
            }

            sequence.Add(0);
            return sequence;
        }
    }
}
