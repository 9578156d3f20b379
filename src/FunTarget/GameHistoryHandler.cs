/*
 * Singleton that keeps past results as child objects under m_HistoryBaseParent. It adds one child
 * per result and destroys all of them on clear.
 */
using UnityEngine;

namespace FunTarget
{
    public class GameHistoryHandler : MonoBehaviour
    {
        public static GameHistoryHandler Instance { get; private set; }
        public Transform m_HistoryBaseParent;

        private void Awake()
        {
            if (Instance == null) Instance = this;
            else { Destroy(gameObject); return; }
        }

        public void ClearAllData()
        {
            foreach(Transform item in m_HistoryBaseParent)
            {
                Destroy(item.gameObject);
            }
        }

        public void AddHistoryItem(int result)
        {
            // Each new entry is appended as the last child and shows the integer result.
            var history = Instantiate(UIManager.Instance.historyPrefab, m_HistoryBaseParent);
            history.m_HistoryResult.text = result.ToString();
        }
    }
}
