/*
 * Holds the text label showing one past result in the history list.
 */
using TMPro;
using UnityEngine;

namespace FunTarget
{
    public class HistoryBase : MonoBehaviour
    {
        public TextMeshProUGUI m_HistoryResult;
        
    }
}
