/*
 * Keeps the round history strip: it adds one entry per result under a parent and can clear them
 * all.
 */
using UnityEngine;
using UnityEngine.UI;


namespace HeadAndTail
{
    public class GameHistoryHandler : MonoBehaviour
    {
        public static GameHistoryHandler Instance { get; private set; }

        public Transform m_HistoryBaseParent;
        public Sprite m_HeadSprite;
        public Sprite m_TailSprite;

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

        /// <summary>
        /// Destroy is deferred to the end of the frame, so the children remain until then.
        /// </summary>
        public void ClearAllData()
        {
            foreach (Transform child in m_HistoryBaseParent)
            {
                Destroy(child.gameObject);
            }
        }

        /// <summary>
        /// Only the exact string head picks the head sprite; any other value, including other
        /// casing, shows the tail sprite.
        /// </summary>
        public void AddHistoryItem(string result, string time)
        {
            var historyItem = Instantiate(UIManager.Instance.historyPrefab, m_HistoryBaseParent);
            historyItem.m_HistoryImage.sprite = (result == "head") ? m_HeadSprite : m_TailSprite;
            historyItem.m_Time.text = time;
        }
    }
}
