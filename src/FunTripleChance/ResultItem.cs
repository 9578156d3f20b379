/*
 * One row of the day-results list, with separate labels for the time and the result.
 */
using TMPro;
using UnityEngine;

namespace FunTripleChance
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
