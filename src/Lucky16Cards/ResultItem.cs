/*
 * Shows one result row by copying a time string and a result string into two text labels.
 */
using TMPro;
using UnityEngine;

namespace Lucky16Cards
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
