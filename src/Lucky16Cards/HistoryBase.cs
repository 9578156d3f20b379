/*
 * Shows one past draw: the first two characters of drawno are turned into rank and suit sprites
 * through the handler, the time goes into an optional label, and a booster badge is shown only for
 * multipliers above 1.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
namespace Lucky16Cards
{
    public class HistoryBase : MonoBehaviour 
    {
        public Image m_CardRankImage;
        public Image m_CardSuitImage;
        public Image m_BoosterImage;
        public TextMeshProUGUI m_Time;
        public void SetData(string drawno, int booster, string time, GameHistoryHandler handler)
        {
            // An invalid drawno returns before anything is touched, so the row keeps whatever it
            // displayed before.
            if (string.IsNullOrEmpty(drawno) || drawno.Length < 2)
            {
                Debug.LogError("Invalid drawno: " + drawno);
                return;
            }

            char firstChar = drawno[0];
            char secondChar = drawno[1];

            // Set Rank Sprite
            Sprite rankSprite = handler.GetRankSprite(firstChar);
            // When the handler returns null, the current sprite is left in place rather than
            // cleared.
            if (rankSprite != null)
            {
                m_CardRankImage.sprite = rankSprite;
            }

            // Set Suit Sprite
            Sprite suitSprite = handler.GetSuitSprite(secondChar);
            if (suitSprite != null)
            {
                m_CardSuitImage.sprite = suitSprite;
            }

            // Set Time Text
            if (m_Time != null)
            {
                m_Time.text = time;
            }

            // Handle Booster Image
            if (booster > 1)
            {
                m_BoosterImage.gameObject.SetActive(true);
                Sprite boosterSprite = handler.GetBoosterSprite(booster);
                if (boosterSprite != null)
                {
                    m_BoosterImage.sprite = boosterSprite;
                }
            }
            else
            {
                m_BoosterImage.gameObject.SetActive(false);
            }
        }
    }
}
