/*
 * Keeps three lists of past results, one per digit-count column, as child objects under assigned
 * parent transforms. Awake makes the first instance the static Instance and destroys any later
 * copy. Each Add method clones UIManager's shared history prefab under its own parent and writes
 * the value into that clone's label. ClearAllData empties all three columns.
 */
using UnityEngine;

namespace FunTripleChance
{
    public class GameHistoryHandler : MonoBehaviour
    {
        public static GameHistoryHandler Instance { get; private set; }

        [Header("History Base Parents")]
        public Transform singleDigitParent;
        public Transform doubleDigitParent;
        public Transform tripleDigitParent;

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
                Debug.Log("GameHistoryHandler: Instance set.");
            }
            else
            {
                Debug.LogWarning("GameHistoryHandler: Duplicate instance detected. Destroying this one.");
                Destroy(gameObject);
            }
        }

        // Method to clear all children under the parent transforms
        public void ClearAllData()
        {
            // Destroy is deferred to the end of the frame, so removed children still count under
            // each parent until then.
            foreach (Transform child in singleDigitParent)
            {
                Destroy(child.gameObject);
            }

            foreach (Transform child in doubleDigitParent)
            {
                Destroy(child.gameObject);
            }

            foreach (Transform child in tripleDigitParent)
            {
                Destroy(child.gameObject);
            }
        }

        // Separate methods for each digit type
        public void AddSingleDigitHistory(string value)
        {
            // New entries are appended as the parent's last child, after all earlier entries.
            HistoryBase history = Instantiate(UIManager.Instance.historyPrefab, singleDigitParent);
            history.m_HistoryResult.text = value;
        }

        public void AddDoubleDigitHistory(string value)
        {
            HistoryBase history = Instantiate(UIManager.Instance.historyPrefab, doubleDigitParent);
            history.m_HistoryResult.text = value;
        }

        public void AddTripleDigitHistory(string value)
        {
            HistoryBase history = Instantiate(UIManager.Instance.historyPrefab, tripleDigitParent);
            history.m_HistoryResult.text = value;
        }
    }
}
