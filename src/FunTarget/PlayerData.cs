/*
 * Keeps one persistent coin balance, stores it in PlayerPrefs and shows it on a TextMeshPro label,
 * with a count-up on the label when the balance rises. SetPlayerBalance takes the balance from
 * ApiHandler, and AddCoins and SubtractCoins change it locally. Every change goes through
 * SaveCoins, which stores the value and rewrites the label. UpdateCoinUI stops any running
 * count-up before writing, so an animated gain must start after SaveCoins, as SetPlayerBalance
 * does. The count-up walks a decaying list of integer offsets and ends on the exact new total.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;


namespace FunTarget
{
    public class PlayerData : MonoBehaviour
    {
        private const string COIN_KEY = "PlayerCoins";
        private float totalCoins;
        public static PlayerData Instance { get; private set; }
        public TextMeshProUGUI m_Coins;

        private Coroutine coinAnimationCoroutine;

        private void Awake()
        {
            // The first instance becomes Instance and survives scene loads; any later copy
            // destroys its own GameObject.
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
            }
            else
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);
            }
        }
        public void SetPlayerBalance(bool animate = false)
        {
            // The callback runs when ApiHandler delivers the balance. Only a rise with animate set
            // counts up; a drop, an equal value or animate false goes straight to the label.
            ApiHandler.Instance.GetUserBalance((balance) =>
            {
                if (animate && balance > totalCoins)
                {
                    float oldTotal = totalCoins;
                    totalCoins = balance;
                    // SaveCoins rewrites the label and stops any old count-up before the new one
                    // starts from oldTotal.
                    SaveCoins();
                    if (coinAnimationCoroutine != null)
                        StopCoroutine(coinAnimationCoroutine);

                    coinAnimationCoroutine = StartCoroutine(AnimateCoinGain(oldTotal, totalCoins));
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


            // A value is written only when none is stored yet; the stored value is not read back
            // into totalCoins here.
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

        public bool SubtractCoins(float amount)
        {
            // An amount equal to the balance is allowed and leaves zero. A shortfall changes
            // nothing, shows the not-enough-coins message and returns false.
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

        private void SaveCoins()
        {
            PlayerPrefs.SetFloat(COIN_KEY, totalCoins);
            PlayerPrefs.Save();
            UpdateCoinUI();
        }

        private void UpdateCoinUI()
        {
            // A running count-up is stopped, so it cannot later write its older target.
            if (coinAnimationCoroutine != null)
                StopCoroutine(coinAnimationCoroutine);
            if (m_Coins != null)
            {
                // F2 keeps two decimals, e.g. 12.5 shows as 12.50.
                m_Coins.text = totalCoins.ToString("F2");
            }

        }
        public float GetTotalCoins()
        {
            return totalCoins;
        }


        private IEnumerator AnimateCoinGain(float fromValue, float toValue)
        {
            int fromInt = Mathf.FloorToInt(fromValue);
            int toInt = Mathf.FloorToInt(toValue);
            // The fraction of the new total is added to every shown step. From 12.5 to 22.75 gives
            // fromInt 12, toInt 22, fraction 0.75 and delta 10, so the label first shows 12.75
            // rather than 12.50.
            float fraction = toValue - toInt;

            int delta = toInt - fromInt;

            if (delta <= 0)
            {
                UpdateCoinUI(); // Just update UI if no change
                yield break;
            }

            var sequence = GenerateDecaySequence(delta);

            // The list is built largest first, so reversed it climbs from 0 to delta. For delta 10
            // it is 0, 1, 2, 3, 4, 7, 10, shown as 12.75 up to 22.75 at 0.08 s a step.
            sequence.Reverse();

            foreach (int step in sequence)
            {
                float display = fromInt + step + fraction;
                m_Coins.text = display.ToString("F2");
                yield return new WaitForSeconds(0.08f);
            }

            // After the loop the label is set to the exact target, two decimals included.
            m_Coins.text = toValue.ToString("F2");
        }


        /// <summary>
        /// Multiplies by decayFactor until the value falls below minValue, keeps each rounded value
        /// unless it repeats the previous one, then appends 0. For 10 the values 10, 6.67, 4.44,
        /// 2.96, 1.98, 1.32 round to 10, 7, 4, 3, 2, 1; 0.88 ends the loop, giving 10, 7, 4, 3, 2,
        /// 1, 0. A start of 0 yields only 0.
        /// </summary>
        private List<int> GenerateDecaySequence(int startAmount, float decayFactor = 2f / 3f, int minValue = 1)
        {
            List<int> sequence = new List<int>();
            float current = startAmount;

            while (current >= minValue)
            {
                int value = Mathf.RoundToInt(current);
                if (sequence.Count == 0 || sequence[sequence.Count - 1] != value)
                {
                    sequence.Add(value);
                }
                current *= decayFactor;
            }

            sequence.Add(0); // ensure last is 0 (land on exact boundary)

            return sequence;
        }
    }
}
