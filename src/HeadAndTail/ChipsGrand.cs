/*
 * Holds the text label that shows a chip's value.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


namespace HeadAndTail
{
    public class ChipsGrand : MonoBehaviour
    {
        public TextMeshProUGUI chipsValueText; 
    }
}
