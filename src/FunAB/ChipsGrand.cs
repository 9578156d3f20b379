/*
 * Component that only exposes a TextMeshPro label for a chip value.
 */
using TMPro;
using UnityEngine;

namespace FunAB
{
    public class ChipsGrand : MonoBehaviour
    {
        public TextMeshProUGUI chipsValueText;
    }
}
