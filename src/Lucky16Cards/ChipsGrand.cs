/*
 * Holds only a text reference for a chips value, with no behavior.
 */
using TMPro;
using UnityEngine;

namespace Lucky16Cards
{
    public class ChipsGrand : MonoBehaviour
    {
        public TextMeshProUGUI chipsValueText;
    }
}
