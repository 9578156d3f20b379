/*
 * Shows one result row by writing a time string and a result string into its two assigned text
 * fields.
 */
using TMPro;
using UnityEngine;

namespace FunTarget
{
    public class ResultItem : MonoBehaviour
    {
        public TMP_Text timeText, resultText;
        public void SetData(string time, string result)
        {
            timeText.text = time;
            resultText.text = result;
        }
    }
}
