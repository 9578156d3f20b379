using TMPro;
using UnityEngine;

namespace FunRoulette
{
    /// <summary>
    /// One row of the results list: the draw time and the result text.
    /// </summary>
    public class ResultItem : MonoBehaviour
    {
        public TMP_Text timeText; // UI text for time
        public TMP_Text resultText; // UI text for result
        
        public void SetData(string time, string result)
        {
            timeText.text = time;
            resultText.text = result;
        }   
    }
}
