/*
 * Holds the text label of one game history entry.
 */
using TMPro;
using UnityEngine;

namespace ZeroRoulette
{
    public class HistoryBase : MonoBehaviour
    {
        public TextMeshProUGUI m_HistoryResult;
    }

}
