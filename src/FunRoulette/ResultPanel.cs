/*
 * Fetches one day's draw results from the server and lists them in pooled ResultItem rows. The
 * request URL joins the base URL from the ApiConfig resource, the dayresults path, and the admin
 * id and game id read from PlayerPrefs. The JSON reply is parsed with JsonUtility into
 * DayResultsResponse. Enabling the panel loads the current day, and the view button loads the date
 * picked in DateSelected. Each new request replaces any request still running, which is tracked
 * through m_DayResultsCoroutine and m_DayResultsRequest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using SELSAVIO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace FunRoulette
{
    public class ResultPanel : MonoBehaviour
    {
        /// <summary>
        /// JsonUtility fills fields by name and needs Serializable, so these field names must match
        /// the JSON keys exactly; a key missing from the reply leaves the field at its default.
        /// </summary>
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

        [Serializable]
        public class DayResultsResponse
        {
            public bool success;
            public string date;
            public int count;
            public List<DayResult> data;
        }
        public Button ResultViewButton;
        public string ResultDate = "2025-06-25";
        [SerializeField] private Transform resultParent;
        [SerializeField] private ResultItem resultPrefab;
        [SerializeField] private int maxResults = 30;
        [SerializeField] private GameObject loadingObject;
        private ApiConfig apiConfig;
        private Coroutine m_DayResultsCoroutine;
        private UnityWebRequest m_DayResultsRequest;

        /// <summary>
        /// Appended to m_BaseUrl. If ApiConfig did not load, m_BaseUrl stays null and requests go
        /// to this path alone.
        /// </summary>
        private string m_DayResults = "/dayresults";
        private string m_BaseUrl;
        void Awake()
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
        void OnEnable()
        {
            // The current date is formatted with the same yyyy-MM-dd pattern that the view button
            // uses.
            GetDayResults(DateTime.Now.ToString("yyyy-MM-dd"));
            ResultDate = DateTime.Now.ToString("yyyy-MM-dd");
        }
        
        public void OnResultViewButtonClicked()
        {
            ResultDate = DateSelected.Instance.GetSingleDate().ToString("yyyy-MM-dd");
            GetDayResults(ResultDate);
        }


        public void GetDayResults(string date)
        {
            // GameDataManager turns the stored game name into an id, with "None" passed when no
            // game was saved.
            string gameId = GameDataManager.GetGameId(PlayerPrefs.GetString("SelectedGame", "None"));
            string adminId = PlayerPrefs.GetString("AdminId");
            string url = m_BaseUrl + m_DayResults + $"?adminId={adminId}&gameId={gameId}&date={date}";
            // A request still running is stopped so a slower older reply cannot fill the list
            // after a newer one, and disposed, since its stopped coroutine never leaves its using.
            if (m_DayResultsCoroutine != null)
            {
                StopCoroutine(m_DayResultsCoroutine);
                m_DayResultsRequest.Dispose();
            }

            // Rows are hidden before the request, so a failed request leaves the list empty rather
            // than showing the previous day.
            ClearResults();
            SetLoading(true);
            m_DayResultsCoroutine = StartCoroutine(GetDayResultsRequest(url));
        }
        void ClearResults()
        {
            for (int i = 0; i < resultParent.childCount; i++)
            {
                resultParent.GetChild(i).gameObject.SetActive(false);
            }
        }
        void SetLoading(bool isLoading)
        {
            if (loadingObject != null)
            {
                loadingObject.SetActive(isLoading);
            }
        }

        private IEnumerator GetDayResultsRequest(string url)
        {
            Debug.Log("DayResults URL: " + url);
            // Assigning the field inside the using statement gives GetDayResults the handle it
            // needs if this coroutine is stopped mid-flight.
            using (UnityWebRequest request = m_DayResultsRequest = UnityWebRequest.Get(url))
            {

                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.Success)
                {
                    Debug.Log("DayResults Response: " + request.downloadHandler.text);
                    DayResultsResponse response = JsonUtility.FromJson<DayResultsResponse>(request.downloadHandler.text);

                    if (response != null && response.success && response.data != null)
                    {
                        // The server order is reversed and then cut to maxResults. With 50 entries
                        // and maxResults 30, the last 30 sent are kept, with the last one first.
                        response.data.Reverse();

                        if (response.data.Count > maxResults)
                        {
                            response.data.RemoveRange(maxResults, response.data.Count - maxResults);
                        }
                        PopulateResults(response.data);
                    }
                    else
                    {
                        PopulateResults(new List<DayResult>()); // leaves panel blank
                    }
                }
                else
                {
                    Debug.LogError($"DayResults Error: {request.error} | {request.downloadHandler.text}");
                }
            }
                // Reached after either branch, so the loading indicator closes and the next call
                // sees no request in flight.
                SetLoading(false);
                m_DayResultsCoroutine = null;
        }
        void PopulateResults(List<DayResult> results)
        {
            for (int i = 0; i < results.Count; i++)
            {
                ResultItem item;

                // Reuse existing instance
                if (i < resultParent.childCount)
                {
                    item = resultParent.GetChild(i).GetComponent<ResultItem>();
                }
                else
                {
                    item = Instantiate(resultPrefab, resultParent);
                }

                item.gameObject.SetActive(true);
                // Each row shows the formatted close time and the draw number with its booster,
                // such as "12 - 2x" for draw 12 with booster 2.
                item.SetData(FormatTime(results[i]), $"{results[i].drawno} - {results[i].booster}x");
            }

            // Deactivate any extra items
            for (int j = results.Count; j < resultParent.childCount; j++)
            {
                resultParent.GetChild(j).gameObject.SetActive(false);
            }
        }
        string FormatTime(DayResult result)
        {
            // The date and the 12-hour close time are parsed in invariant culture and rewritten
            // day-first, without a leading zero on the hour, so 03:05:09 PM shows as 3:05:09 PM.
            // Text that does not match falls back to the raw joined string.
            if (DateTime.TryParseExact(
                $"{result.date} {result.timeclose}",
                "yyyy-MM-dd hh:mm:ss tt",
                CultureInfo.InvariantCulture,
                DateTimeStyles.None,
                out DateTime dt))
            {
                return dt.ToString("dd/MM/yyyy h:mm:ss tt", CultureInfo.InvariantCulture);
            }
            return $"{result.date} {result.timeclose}";
        }

    }
}
