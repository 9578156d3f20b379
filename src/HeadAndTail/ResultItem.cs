/*
 * Fills one result row's time and result labels from the given strings.
 */
using TMPro;
using UnityEngine;

namespace HeadAndTail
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
