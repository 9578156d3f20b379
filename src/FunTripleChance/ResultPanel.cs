/*
 * Fetches one day's draw results for the selected game from a web endpoint and shows them in a
 * list of reused rows. Enabling the panel loads today's results, and the view button loads the
 * date chosen in the date picker. Each request cancels any earlier one, hides the old rows and
 * shows a loading marker. The JSON reply is parsed into the nested serializable types, reversed,
 * cut to maxResults and written into pooled ResultItem rows, and any surplus rows are hidden.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using static FunTripleChance.ApiHandler;
using System;
using UnityEngine.Networking;

namespace FunTripleChance
{
    
    public class ResultPanel : MonoBehaviour
    {
        /// <summary>
        /// Holds the date last requested, in yyyy-MM-dd form; OnEnable and the view button
        /// overwrite it on each load.
        /// </summary>
        public string ResultDate = "2025-06-25";
        //result panel buttons
        public Button ResultViewButton;


        [SerializeField]
        private Transform resultParent;

        [SerializeField]
        private ResultItem resultPrefab;

        [SerializeField]
        private GameObject loadingObject;

        /// <summary>
        /// Cap on the number of rows shown; with 45 results, only the first 30 after reversal are
        /// kept.
        /// </summary>
        [SerializeField]
        private int maxResults = 30;

        private string m_DayResults = "/dayresults";

        /// <summary>
        /// JsonUtility fills these types by matching public field names to JSON keys, so renaming a
        /// field stops that key from being read.
        /// </summary>
        [Serializable]
        public class DayResultsResponse
        {
            public bool success;
            public string date;
            public int count;
            public List<DayResult> data;
        }

        [Serializable]
        public class DayResult
        {
            public string gameid;
            public string drawno;
            public string color;
            public int booster;
            public string timeopen;
            public string timeclose;
            public string date;
            public string time;
        }

        // cached config + coroutine handles
        private ApiConfig apiConfig;
        /// <summary>
        /// Handles to the running load, so a new request can stop the old coroutine and dispose its
        /// web request.
        /// </summary>
        private Coroutine m_DayResultsCoroutine;
        private UnityWebRequest m_DayResultsRequest;
        private string m_BaseUrl;

        private void Awake()
        {
            // Loaded from a Resources asset named ApiConfig; if it is missing, m_BaseUrl stays
            // null and concatenation treats it as empty, so URLs begin with the path alone.
            apiConfig = Resources.Load<ApiConfig>("ApiConfig");
            if (apiConfig == null) Debug.LogError("ApiConfig not found in Resources");
            else m_BaseUrl = apiConfig.baseUrl;

            ResultViewButton.onClick.AddListener(OnResultViewButtonClicked);
        }

        private void OnEnable()
        {
            GetDayResults(System.DateTime.Now.ToString("yyyy-MM-dd"));
            ResultDate = System.DateTime.Now.ToString("yyyy-MM-dd");
        }

        //buttons Functionss
        public void OnResultViewButtonClicked()
        {
            ResultDate = DateSelected.Instance.GetSingleDate().ToString("yyyy-MM-dd");
            GetDayResults(ResultDate);
        }

        public void GetDayResults(string date)
        {
            // The game id is looked up from the game name saved in PlayerPrefs, and the name None
            // is used when no game is saved.
            string gameId = SELSAVIO.GameDataManager.GetGameId(PlayerPrefs.GetString("SelectedGame", "None"));
            string adminId = PlayerPrefs.GetString("AdminId");

            string url = m_BaseUrl + m_DayResults
                       + "?adminId=" + adminId
                       + "&gameId=" + gameId
                       + "&date=" + date;

            // Only one load runs at a time, so an earlier reply can no longer fill rows for a date
            // that is no longer wanted.
            if (m_DayResultsCoroutine != null)
            {
                StopCoroutine(m_DayResultsCoroutine);
                m_DayResultsRequest?.Dispose();
            }

            ClearResults();
            SetLoading(true);

            // keep only this branch running
            m_DayResultsCoroutine = StartCoroutine(GetDayResultsRequest(url));
        }

        private void ClearResults()
        {
            // Rows are only hidden, not destroyed, so PopulateResults can reuse them by index.
            for (int i = 0; i < resultParent.childCount; i++)
                resultParent.GetChild(i).gameObject.SetActive(false);
        }

        private void SetLoading(bool isLoading)
        {
            if (loadingObject != null)
                loadingObject.SetActive(isLoading);
        }
         
        private IEnumerator GetDayResultsRequest(string url)
        {
            Debug.Log("DayResults URL: " + url);
            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                m_DayResultsRequest = request;
                yield return request.SendWebRequest();

                // On a failed request the rows stay hidden and only the log shows the error; the
                // loading marker is still cleared below.
                if (request.result == UnityWebRequest.Result.Success)
                {
                    Debug.Log("DayResults Response: " + request.downloadHandler.text);
                    DayResultsResponse response = JsonUtility.FromJson<DayResultsResponse>(request.downloadHandler.text);

                    // A reply whose success is false, or that has no data list, is treated as an
                    // empty day, which hides every row.
                    if (response != null && response.success && response.data != null)
                    {
                        // Reverse the received order
                        response.data.Reverse();
                        
                        // Limit results to maxResults
                        if (response.data.Count > maxResults)
                        {
                            // With 45 entries, after reversal RemoveRange(30, 15) drops indices 30
                            // to 44, keeping the server's last 30 entries in reverse order.
                            response.data.RemoveRange(maxResults, response.data.Count - maxResults);
                        }
                        
                        PopulateResults(response.data);
                    }
                    else
                    {
                        // No data available
                        PopulateResults(new List<DayResult>());
                    }
                }
                else
                {
                    Debug.LogError("DayResults Error: " + request.error + " | " + request.downloadHandler.text);
                }
            }

            // Reached after both success and failure, so the loading marker always clears and the
            // handle is freed for the next call.
            SetLoading(false);
            m_DayResultsCoroutine = null;
        }

        private void PopulateResults(List<DayResult> results)
        {
            // Create or update result items
            for (int i = 0; i < results.Count; i++)
            {
                ResultItem item;
                // Existing children are reused in order, and a new prefab instance is made only
                // when this list is longer than any shown before.
                if (i < resultParent.childCount)
                {
                    item = resultParent.GetChild(i).GetComponent<ResultItem>();
                }
                else
                {
                    item = Instantiate(resultPrefab, resultParent);
                }

                item.gameObject.SetActive(true);
                // The result text joins the draw number and the booster, so drawno 7 with booster
                // 2 reads "7 - 2x".
                item.SetData(
                    FormatTime(results[i]),
                    $"{results[i].drawno} - {results[i].booster}x"
                );
            }

            // Disable excess items
            for (int i = results.Count; i < resultParent.childCount; i++)
            {
                resultParent.GetChild(i).gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Expects date as yyyy-MM-dd and timeclose as 12-hour time with seconds and AM/PM, parsed
        /// with the invariant culture. A closing time of 09:05:00 AM comes out as 9:05:00 AM after
        /// a day/month/year date. Input in any other shape is returned unchanged, as the date and
        /// time joined by a space.
        /// </summary>
        private string FormatTime(DayResult result)
        {
            // Combine date and closing time
            string dateTimeString = $"{result.date} {result.timeclose}";
            
            // Parse the DateTime (assuming server sends in 12-hour format with AM/PM)
            if (DateTime.TryParseExact(
                dateTimeString, 
                "yyyy-MM-dd hh:mm:ss tt", 
                System.Globalization.CultureInfo.InvariantCulture,
                System.Globalization.DateTimeStyles.None,
                out DateTime parsedDateTime
            ))
            {
                // Format as "25/06/2025 6:20:43 PM"
                return parsedDateTime.ToString("dd/MM/yyyy h:mm:ss tt", System.Globalization.CultureInfo.InvariantCulture);
            }
            else
            {
                // Fallback if parsing fails
                return $"{result.date} {result.timeclose}";
            }
        }
    }
}
