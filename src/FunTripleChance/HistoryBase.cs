/*
 * Holds the label that a history entry's value is written into.
 */
using UnityEngine;
using TMPro;

namespace FunTripleChance
{
    public class HistoryBase : MonoBehaviour
    {
        public TextMeshProUGUI m_HistoryResult;
    }
}
