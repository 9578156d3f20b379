/*
 * Shows one day's draw results fetched from the server, reusing row objects under resultParent.
 * Opening the panel requests today's local date, and the view button requests the date chosen in
 * DateSelected. Both go through GetDayResults, which builds the query URL, cancels any request in
 * flight, hides the rows and shows the loading object. The request coroutine parses the JSON
 * reply, reverses it, keeps at most maxResults entries and passes them to PopulateResults, which
 * fills the rows and formats each close time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace FunAB
{
    public class ResultPanel : MonoBehaviour
    {
        /// <summary>
        /// Cap on rows shown; with 45 results the reversed list keeps its first 30, which are the
        /// last 30 the server sent.
        /// </summary>
        [SerializeField] private int maxResults = 30;

        public Button ResultViewButton;

        [SerializeField] Transform resultParent;
        [SerializeField] private ResultItem resultPrefab;

        [SerializeField] private GameObject loadingObject;

        private ApiConfig apiConfig;
        public string ResultDate = "2025-06-25";

        private string m_DayResults = "/dayresults";
        private Coroutine m_DayResultsCoroutine;
        private UnityWebRequest m_DayResultsRequest;
        private string m_BaseUrl;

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
            GetDayResults(System.DateTime.Now.ToString("yyyy-MM-dd"));
            ResultDate = System.DateTime.Now.ToString("yyyy-MM-dd");
        }

        public void OnResultViewButtonClicked()
        {
            var date = DateSelected.Instance.GetSingleDate().ToString("yyyy-MM-dd");
            ResultDate = date;
            GetDayResults(date);
        }

        public void GetDayResults(string date)
        {
            // The stored SelectedGame name, or "None" when unset, is mapped to a game id by
            // GameDataManager.
            string gameId = SELSAVIO.GameDataManager.GetGameId(PlayerPrefs.GetString("SelectedGame", "None"));
            var adminId = PlayerPrefs.GetString("AdminId");

            var url = m_BaseUrl + m_DayResults + "?adminId=" + adminId + "&gameId=" + gameId + "&date=" + date;

            // The older coroutine is stopped and its request disposed, so a late reply can't
            // overwrite rows for the newer date.
            if (m_DayResultsCoroutine != null)
            {
                StopCoroutine(m_DayResultsCoroutine);
                m_DayResultsRequest?.Dispose();
            }

            // Rows are hidden rather than destroyed so PopulateResults can reuse them.
            ClearResults();
            SetLoading(true);
            m_DayResultsCoroutine = StartCoroutine(GetDayResultsRequest(url));
        }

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

            // The request is also kept in m_DayResultsRequest so a newer GetDayResults call can
            // dispose it.
            using (UnityWebRequest request = m_DayResultsRequest = UnityWebRequest.Get(url))
            {
                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.Success)
                {
                    Debug.Log("DayResults Response: " + request.downloadHandler.text);

                    DayResultsResponse response =
                        JsonUtility.FromJson<DayResultsResponse>(request.downloadHandler.text);

                    if (response != null && response.success && response.data != null)
                    {
                        response.data.Reverse();

                        if (response.data.Count > maxResults)
                        {
                            response.data.RemoveRange(maxResults, response.data.Count - maxResults);
                        }

                        PopulateResults(response.data);
                    }
                    else
                    {
                        // An unsuccessful or empty reply still runs PopulateResults with no items,
                        // which leaves every row hidden.
                        PopulateResults(new List<DayResult>());
                    }
                }
                else
                {
                    // On a network or HTTP error the rows stay hidden from ClearResults, and only
                    // the log records the failure.
                    Debug.LogError("DayResults Error: " + request.error + " | " + request.downloadHandler.text);
                }
            }

            // Reached only when the coroutine finishes; a stopped one skips this, and the call
            // that stopped it has already shown the loading object again.
            SetLoading(false);
            m_DayResultsCoroutine = null;
        }

        /// <summary>
        /// Row i reuses child i when it exists and instantiates resultPrefab otherwise, then
        /// children past the result count are hidden; 3 results over 5 children fill children 0 to
        /// 2 and hide 3 and 4.
        /// </summary>
        private void PopulateResults(List<DayResult> results)
        {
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
                // A drawno of 12 with booster 2 shows as "12 - 2x".
                item.SetData(
                    FormatTime(results[i]),
                    $"{results[i].drawno} - {results[i].booster}x"
                );
            }

            for (int i = results.Count; i < resultParent.childCount; i++)
            {
                resultParent.GetChild(i).gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Parses date plus timeclose as a 12-hour time with AM/PM; a timeclose of "03:15:00 PM"
        /// comes out as day/month/year then "3:15:00 PM", and text that fails to parse, such as a
        /// time without AM/PM, is returned joined as it was.
        /// </summary>
        private string FormatTime(DayResult result)
        {
            const string combined = "yyyy-MM-dd hh:mm:ss tt";
            const string output = "dd/MM/yyyy h:mm:ss tt";

            if (System.DateTime.TryParseExact(
                    result.date + " " + result.timeclose,
                    combined,
                    CultureInfo.InvariantCulture,
                    DateTimeStyles.None,
                    out var dt))
            {
                return dt.ToString(output, CultureInfo.InvariantCulture);
            }

            return result.date + " " + result.timeclose;
        }

        // ================= MODELS =================

        [Serializable]
        public class DayResultsResponse
        {
            public bool success;
            public string date;
            public int count;
            /// <summary>
            /// Filled by JsonUtility by field name; reversed and trimmed in place before display.
            /// </summary>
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
    }
}
