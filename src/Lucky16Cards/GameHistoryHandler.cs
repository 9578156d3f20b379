using System.Collections.Generic;
using UnityEngine;

namespace Lucky16Cards
{
    /// <summary>
    /// Singleton that builds the rows of past draws and maps card codes to rank, suit and booster
    /// sprites.
    /// </summary>
    public class GameHistoryHandler : MonoBehaviour
    {
        public static GameHistoryHandler Instance { get; private set; }

        public Transform m_HistoryBaseParent;

        [Header("Rank Sprites (Card Name)")] public Sprite spriteAce; // Ace sprite
        public Sprite spriteJack; // Jack sprite
        public Sprite spriteQueen; // Queen sprite
        public Sprite spriteKing; // King sprite

        [Header("Suit Sprites (Card Type)")] public Sprite spriteHearts; // Hearts suit
        public Sprite spriteClubs; // Clubs suit
        public Sprite spriteSpades; // Spades suit
        public Sprite spriteDiamonds; // Diamonds suit

        [Header("Booster Sprites")]
        [Tooltip("Index 0 = 2x booster, Index 1 = 3x booster, Index 2 = 4x booster, etc.")]
        public List<Sprite> boosterSprites;
        // Sprites for boosters


        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                Destroy(gameObject);
            }
        }
        
        

        public void ClearAllData()
        {
            // Destroy is deferred to the end of the frame, so the children stay visible to code
            // that runs in this same frame.
            foreach (Transform t in m_HistoryBaseParent)
            {
                Destroy(t.gameObject);
            }
        }

        public void AddHistoryItem(string drawno, int booster, string time,  bool isFirst = false)
        {
            // isFirst picks the special prefab for the highlighted entry. Every row is parented
            // under m_HistoryBaseParent.
            var historyRow = Instantiate(isFirst ? UIManager.Instance.historyPrefab_Special : UIManager.Instance.historyPrefab, m_HistoryBaseParent);

            historyRow.SetData(drawno, booster, time, this);
            
        }
        
        // Method to get rank sprite
        public Sprite GetRankSprite(char rank)
        {
            switch (rank)
            {
                case 'A': return spriteAce;
                case 'J': return spriteJack;
                case 'Q': return spriteQueen;
                case 'K': return spriteKing;
                default:
                    Debug.LogError("Unknown rank: " + rank);
                    // Only A, J, Q and K have sprites. Any other character logs an error and
                    // returns null.
                    return null; // Fallback if rank not found
            }
        }

        // Method to get suit sprite
        public Sprite GetSuitSprite(char suit)
        {
            switch (suit)
            {
                case 'H': return spriteHearts;
                case 'C': return spriteClubs;
                case 'S': return spriteSpades;
                case 'D': return spriteDiamonds;
                default:
                    Debug.LogError("Unknown suit: " + suit);
                    return null; // Fallback if suit not found
            }
        }
        
        // Method to get booster sprite based on boosterValue (2-10)
        public Sprite GetBoosterSprite(int boosterValue)
        {
            // Booster value 2x = index 0, 3x = index 1, etc.
            int index = boosterValue - 2;
            // Example: a booster of 3 maps to index 1. Values below 2 or beyond the list log an
            // error and return null.
            if (index >= 0 && index < boosterSprites.Count)
            {
                return boosterSprites[index];
            }
            Debug.LogError("Booster sprite not found for value: " + boosterValue);
            return null; // Fallback if booster not found
        }
    }
}
