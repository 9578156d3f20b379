/*
 * Holds the image and time label of one history entry.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace HeadAndTail
{
    public class HistoryBase : MonoBehaviour
    {
        public Image m_HistoryImage;
        public TextMeshProUGUI m_Time;
    }
}
