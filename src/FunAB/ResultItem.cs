/*
 * Holds one results row's two text labels and fills them with preformatted time and result
 * strings.
 */
using TMPro;
using UnityEngine;

namespace FunAB
{
    public class ResultItem : MonoBehaviour
    {
        public TMP_Text timeText;
        public TMP_Text resultText;

        public void SetData(string time, string result)
        {
            timeText.text = time;
            resultText.text = result;
        }
    }
}
