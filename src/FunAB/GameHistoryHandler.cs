/*
 * Keeps a display of past cards split across five parent containers. AddHistoryItem instantiates
 * UIManager's history prefab under the chosen container and gives it a card sprite loaded from
 * Resources by name. ClearAllData destroys every item in all containers. Other code reaches it
 * through the singleton Instance.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FunAB
{

    public class GameHistoryHandler : MonoBehaviour
    {

        public Transform[] m_HistoryBaseParents = new Transform[5];


        public static GameHistoryHandler Instance
        {
            get;
            private set;
        }
        void Awake()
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
            foreach (Transform parent in m_HistoryBaseParents)
            {
                foreach (Transform child in parent)
                {
                    Destroy(child.gameObject);
                }
            }
        }

        public void AddHistoryItem(string cardCombination, int parentIndex)
        {
            // Valid indices run from 0 to the array length minus one; others log and add nothing.
            if (parentIndex < 0 || parentIndex >= m_HistoryBaseParents.Length)
            {
                Debug.LogWarning("Invalid parent index: " + parentIndex);
                return;
            }

            HistoryBase historyItem = Instantiate(UIManager.Instance.historyPrefab, m_HistoryBaseParents[parentIndex]);

            // Loads from the Resources Cards folder by the given name; a missing sprite still
            // leaves the new item in place with its prefab image.
            Sprite cardSprite = Resources.Load<Sprite>("Cards/" + cardCombination);
            if (cardSprite != null)
            {
                historyItem.CardPreview.sprite = cardSprite;
            }
            else
            {
                Debug.LogWarning("Card sprite not found for: " + cardCombination);
            }
        }




    }
}
