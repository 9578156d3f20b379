/*
 * Holds a reference to one chip value text label, with no behaviour.
 */
using TMPro;
using UnityEngine;

namespace FunTarget
{
    public class ChipsGrand : MonoBehaviour
    {
        public TextMeshProUGUI chipsValueText;
        
    }
}
