/*
 * Fetches one day's draw results for the selected game from the server and lists them as reusable
 * ResultItem rows. It loads today's results each time it is enabled, and the view button loads the
 * day picked in DateSelected. Each request stops and disposes the previous one, hides the rows and
 * shows the loading object. The coroutine then parses the JSON, reverses and trims the list to
 * maxResults, and fills the rows. Rows are reused by child index, and new ones are created only
 * when the list outgrows the existing children.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace FunTarget
{
    public class ResultPanel : MonoBehaviour
    {
        public string ResultDate = "2025-06-25";

        [SerializeField] private int maxResults = 30;

        string m_DayResults = "/dayresults";

        public Button ResultViewButton;

        [SerializeField] Transform resultParent;
        [SerializeField] ResultItem resultPrefab;

        [SerializeField] GameObject loadingObject;

        private Coroutine m_DayResultsCoroutine;
        private UnityWebRequest m_DayResultsRequest;

        private ApiConfig apiConfig;
        private string m_BaseUrl;

        private void Awake()
        {
            // The base URL comes from an ApiConfig asset in Resources; when it is missing the
            // error is logged and m_BaseUrl stays null.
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
            GetDayResults(DateTime.Now.ToString("yyyy-MM-dd"));
            ResultDate = (DateTime.Now.ToString("yyyy-MM-dd"));
        }

        public void OnResultViewButtonClicked()
        {
            ResultDate = DateSelected.Instance.GetSingleDate().ToString("yyyy-MM-dd");
            GetDayResults(ResultDate);
        }


        #region  API| Get Day Results
        public void GetDayResults(string date)
        {

            // The game name and admin id come from PlayerPrefs; with no game saved, the name
            // "None" is looked up in GameDataManager.
            string gameName = PlayerPrefs.GetString("SelectedGame", "None");
            string adminId = PlayerPrefs.GetString("AdminId");

            string gameId = SELSAVIO.GameDataManager.GetGameId(gameName);
            // The request reads baseUrl/dayresults?adminId=…&gameId=…&date=…, with the date in
            // yyyy-MM-dd form.
            string url = m_BaseUrl + m_DayResults + "?adminId=" + adminId + "&gameId=" + gameId + "&date=" + date;

            // One request runs at a time: a running one is stopped and its request disposed before
            // the new one starts.
            if (m_DayResultsCoroutine != null)
            {
                StopCoroutine(m_DayResultsCoroutine);
                m_DayResultsRequest?.Dispose();
            }
            ClearResults();
            SetLoading(true);
            m_DayResultsCoroutine = StartCoroutine(GetDayResultsRequest(url));
        }
        void ClearResults()
        {
            // Rows are only hidden, never destroyed, so PopulateResults can reuse them.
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
        IEnumerator GetDayResultsRequest(string url)
        {
            Debug.Log("DayResults URL: " + url);

            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                m_DayResultsRequest = request;
                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.Success)
                {
                    Debug.Log("DayResults Response: " + request.downloadHandler.text);

                    // JsonUtility fills DayResultsResponse by matching its field names to the JSON
                    // keys.
                    var response = JsonUtility.FromJson<DayResultsResponse>(request.downloadHandler.text);

                    if (response != null && response.success && response.data != null)
                    {
                        response.data.Reverse(); // Newest on top

                        // Trimming after the reverse keeps the last maxResults rows the server
                        // sent, in reverse order; of 40 rows, the final 30 remain.
                        if (response.data.Count > maxResults)
                        {

                            response.data.RemoveRange(maxResults, response.data.Count - maxResults);
                        }


                        PopulateResults(response.data);
                    }
                    else
                    {

                        // An unsuccessful or empty response hides every row.
                        PopulateResults(new List<DayResult>());
                    }
                }
                else
                {
                    // On a network or HTTP error the rows stay hidden by ClearResults, and the
                    // loading object is still turned off below.
                    Debug.LogError("DayResults Error: " + request.error + " | " + request.downloadHandler.text);
                }
            }
            SetLoading(false);
            m_DayResultsCoroutine = null;
        }
        /// <summary>
        /// Row i reuses child i when it exists and otherwise instantiates the prefab under
        /// resultParent. With 3 children and 5 results, 3 are reused and 2 created; children past
        /// the result count are hidden.
        /// </summary>
        void PopulateResults(List<DayResult> results)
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

        string FormatTime(DayResult result)
        {

            // date and timeclose are joined and parsed as a 12-hour time with AM/PM. A timeclose
            // of 03:15:00 PM comes out after the dd/MM/yyyy date as 3:15:00 PM; text that does not
            // match is returned joined but unchanged.
            if (DateTime.TryParseExact(
                result.date + " " + result.timeclose,
                "yyyy-MM-dd hh:mm:ss tt",
                CultureInfo.InvariantCulture,
                DateTimeStyles.None,
                out DateTime dt))
            {
                return dt.ToString("dd/MM/yyyy h:mm:ss tt", CultureInfo.InvariantCulture);
            }

            return result.date + " " + result.timeclose;
        }





        #endregion
        #region Model Classes


        /// <summary>
        /// Shape of the day-results JSON; the panel reads only success and data.
        /// </summary>
        [Serializable]
        public class DayResultsResponse
        {
            public bool success;
            public string date;
            public int count;
            public List<DayResult> data;
        }

        /// <summary>
        /// One draw; the panel uses date, timeclose, drawno and booster.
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

        #endregion
    }
}
