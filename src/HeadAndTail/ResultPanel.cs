/*
 * Fetches one day's draw results for the selected game from the server and lists them in a
 * reusable set of row items. Awake reads the base URL from an ApiConfig asset in Resources.
 * Enabling the panel loads today's results, and the view button loads the date chosen in
 * DateSelected. Each request cancels the one still running, hides the old rows and shows a loader.
 * The coroutine then parses the JSON, keeps at most maxResults entries and fills rows, creating
 * new ones only when the existing children run out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using SELSAVIO;

namespace HeadAndTail
{
    public class ResultPanel : MonoBehaviour
    {
        public Button ResultViewButton;

        [SerializeField] private Transform resultParent;
        [SerializeField] private ResultItem resultPrefab;
        [SerializeField] private GameObject loadingObject;

        private ApiConfig apiConfig;
        private Coroutine m_DayResultsCoroutine;
        private UnityWebRequest m_DayResultsRequest;
        private string m_BaseUrl;

        private string m_DayResults = "/dayresults";
        
        public string ResultDate = "2025-06-25";
        
        [SerializeField] private int maxResults = 30;
        
        /// <summary>
        /// JsonUtility fills fields by matching JSON key names, so renaming a field here stops that
        /// value from loading.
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

        private void Awake()
        {
            apiConfig = Resources.Load<ApiConfig>("ApiConfig");
            if (apiConfig == null)
            {
                Debug.LogError("ApiConfig not found in Resources");
            }
            else
            {
                m_BaseUrl = apiConfig.baseUrl;
            }

            ResultViewButton.onClick.AddListener(OnResultViewButtonClicked);
        }

        private void OnEnable()
        {
            // Awake runs before OnEnable, so the base URL has been read before this first request.
            GetDayResults(System.DateTime.Now.ToString("yyyy-MM-dd"));
            ResultDate = System.DateTime.Now.ToString("yyyy-MM-dd");
        }

        public void OnResultViewButtonClicked()
        {
            ResultDate = DateSelected.Instance.GetSingleDate().ToString("yyyy-MM-dd");
            GetDayResults(ResultDate);
        }
        
        public void GetDayResults(string date)
        {
            // The game id is looked up from the name stored under "SelectedGame". The admin id
            // comes straight from PlayerPrefs and is empty if it was never stored.
            string gameId =
                GameDataManager.GetGameId(
                    PlayerPrefs.GetString("SelectedGame", "None"));
            string adminId = PlayerPrefs.GetString("AdminId");

            string url =
                m_BaseUrl + m_DayResults + "?adminId=" + adminId + "&gameId=" + gameId + "&date=" + date;

            if (m_DayResultsCoroutine != null)
            {
                StopCoroutine(m_DayResultsCoroutine);
                m_DayResultsRequest?.Dispose(); // Its using block never ends once stopped
            }

            // Old rows are hidden before the request, so a failed request leaves the panel empty
            // rather than showing the previous results.
            ClearResults();
            SetLoading(true);
            m_DayResultsCoroutine = StartCoroutine(GetDayResultsRequest(url));
        }

        /// <summary>
        /// Rows are deactivated, not destroyed, so PopulateResults can reuse them by index.
        /// </summary>
        private void ClearResults()
        {
            for (int i = 0; i < resultParent.childCount; i++)
            {
                resultParent.GetChild(i).gameObject.SetActive(false);
            }
        }

        private void SetLoading(bool isLoading)
        {
            if (loadingObject != null)
            {
                loadingObject.SetActive(isLoading);
            }
        }

        private IEnumerator GetDayResultsRequest(string url)
        {
            Debug.Log("DayResults URL: " + url);

            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                m_DayResultsRequest = request;
                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.Success)
                {
                    Debug.Log("DayResults Response: " + request.downloadHandler.text);
                    DayResultsResponse response =
                        JsonUtility.FromJson<DayResultsResponse>(request.downloadHandler.text);
                    if (response != null && response.success && response.data != null)
                    {
                        // Reverse order then limit to maxResults
                        response.data.Reverse();
                        // After the reverse, the first maxResults entries are the last ones in the
                        // server's order. With 45 entries and maxResults 30, server entries 15 to
                        // 44 remain, shown from 44 down.
                        if (response.data.Count > maxResults)
                        {
                            response.data.RemoveRange(maxResults, response.data.Count - maxResults);
                        }
                        PopulateResults(response.data);
                    }
                    else
                    {
                        // An unsuccessful answer or one with no data still goes through
                        // PopulateResults, which hides every row.
                        PopulateResults(new List<DayResult>());
                    }
                }
                else
                {
                    Debug.LogError("DayResults Error: " + request.error + " | " +
                                   request.downloadHandler.text);
                }
            }

            // Reached after both success and error. Clearing the fields stops the next
            // GetDayResults from stopping or disposing a finished request.
            SetLoading(false);
            m_DayResultsCoroutine = null;
            m_DayResultsRequest = null;
        }

        /// <summary>
        /// Row i shows entry i. The result text joins draw number and booster, so drawno 12 with
        /// booster 3 gives "12 - 3x".
        /// </summary>
        private void PopulateResults(List<DayResult> results)
        {
            // Reuse existing items and activate as needed
            for (int i = 0; i < results.Count; i++)
            {
                ResultItem item;
                if (i < resultParent.childCount)
                {
                    item = resultParent.GetChild(i).GetComponent<ResultItem>();
                }
                else
                {
                    item = Instantiate(resultPrefab, resultParent);
                }

                item.gameObject.SetActive(true);
                item.SetData(FormatTime(results[i]), string.Format("{0} - {1}x", results[i].drawno, results[i].booster));
            }

            // Disable any extra items beyond the results we have
            for (int i = results.Count; i < resultParent.childCount; i++)
            {
                resultParent.GetChild(i).gameObject.SetActive(false);
            }
        }
        
        /// <summary>
        /// Parses the date and the 12-hour close time in the invariant culture and rewrites them
        /// day first, so "03:05:09 PM" becomes "3:05:09 PM" after a day/month/year date. Text that
        /// does not parse is shown as received.
        /// </summary>
        private string FormatTime(DayResult result)
        {
            if (DateTime.TryParseExact(result.date + " " + result.timeclose, "yyyy-MM-dd hh:mm:ss tt", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime time))
            {
                return time.ToString("dd/MM/yyyy h:mm:ss tt", CultureInfo.InvariantCulture);
            }

            return result.date + " " + result.timeclose;
        }
    }
}
