/*
 * Holds the text label that shows a chips value.
 */
using TMPro;
using UnityEngine;

namespace ZeroRoulette{
    public class ChipsGrand : MonoBehaviour
    {
       public TextMeshProUGUI chipsValueText;       
    }
}
