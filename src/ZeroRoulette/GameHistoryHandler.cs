/*
 * Adds a coloured result entry to the history list under m_HistoryBaseParent and can clear that
 * list, reached through Instance, which the first handler to wake holds. Each entry is a copy of
 * UIManager's historyPrefab whose result text is set and coloured by name.
 */
using UnityEngine;

namespace ZeroRoulette{
    public class GameHistoryHandler : MonoBehaviour
    {
        public static GameHistoryHandler Instance { get; private set; }
        public Transform m_HistoryBaseParent;

        private void Awake()
        {
            // Singleton pattern
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                Destroy(gameObject);
                return;
            }
        }

        public void ClearAllData()
        {
            // Destroy takes effect at the end of the frame, so the children can be walked while
            // being destroyed.
            foreach (Transform item in m_HistoryBaseParent)
            {
                Destroy(item.gameObject);
            }
        }

        public void AddHistoryItem(string result, string color)
        {
            var newItem = Instantiate(UIManager.Instance.historyPrefab, m_HistoryBaseParent);
            newItem.m_HistoryResult.text = result;
            // Matching is exact and case-sensitive. "red" and "green" get their own colours, while
            // "black" or any other text gets black on the desktop build and white otherwise.
            switch (color)
            {
                case "red":
                    newItem.m_HistoryResult.color = Color.red;
                    break;
                case "black":
                    if (ApiHandler.Instance.isExeBuild)
                    {
                        newItem.m_HistoryResult.color = Color.black;
                        break;
                    } 
                    newItem.m_HistoryResult.color = Color.white;
                    break;
                case "green":
                    newItem.m_HistoryResult.color = Color.green;
                    break;
                default:
                    if (ApiHandler.Instance.isExeBuild)
                    {
                        newItem.m_HistoryResult.color = Color.black;
                        break;
                    }
                    newItem.m_HistoryResult.color = Color.white;
                    break;
            }
        }
    }
}
