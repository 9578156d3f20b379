/*
 * History row component exposing the image that shows a card.
 */
namespace FunAB
{
    using UnityEngine;
    using UnityEngine.UI;

    public class HistoryBase : MonoBehaviour
    {

        public Image CardPreview;
    }
}
