/*
 * Fetches one day's draw results from the web API and shows them as a list of reusable ResultItem
 * rows. Awake reads the base URL from an ApiConfig resource and wires the view button. OnEnable
 * loads today's results, and the button loads the date picked in DateSelected. GetDayResults
 * builds the query, cancels any request still in flight, hides the old rows and starts a
 * coroutine. That coroutine downloads, parses, reverses and trims the list before PopulateResults
 * fills the rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;

namespace Lucky16Cards
{
    public class ResultPanel : MonoBehaviour
    {
        /// <summary>
        /// Shape of the /dayresults reply as read by JsonUtility; only success and data are checked
        /// here, and fields absent from the reply keep their defaults.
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

        public Button ResultViewButton;
        [SerializeField] private Transform resultParent;
        [SerializeField] private ResultItem resultPrefab;
        [SerializeField] private GameObject loadingObject;

        private ApiConfig apiConfig;
        [SerializeField] private int maxResults = 30;

        public string ResultDate = "2025-06-25";
        private Coroutine m_DayResultsCoroutine;
        /// <summary>
        /// Kept so GetDayResults can dispose it when it stops the coroutine. After a normal finish
        /// it still refers to the request the using block already disposed, but disposal here only
        /// happens while m_DayResultsCoroutine is non-null.
        /// </summary>
        private UnityWebRequest m_DayResultsRequest;
        private string m_BaseUrl;
        private string m_DayResults = "/dayresults";

        private void Awake()
        {
            // Fetch API config
            apiConfig = Resources.Load<ApiConfig>("ApiConfig");
            // Without the config m_BaseUrl stays null, which string concatenation treats as empty,
            // so later URLs begin with the path alone.
            if (apiConfig == null)
            {
                Debug.LogError("ApiConfig not found in Resources");
            }
            else
            {
                m_BaseUrl = apiConfig.baseUrl;
            }

            // Registered in Awake rather than OnEnable, so the listener is added once even when
            // the panel is toggled repeatedly.
            ResultViewButton.onClick.AddListener(OnResultViewButtonClicked);
        }
        private void OnEnable()
        {
            GetDayResults(DateTime.Now.ToString("yyyy-MM-dd"));
            ResultDate = DateTime.Now.ToString("yyyy-MM-dd");  // Update ResultDate format to yyyy-MM-dd
        }
        public void OnResultViewButtonClicked()
        {
         ResultDate = DateSelected.Instance.GetSingleDate().ToString("yyyy-MM-dd"); // Pass in yyyy-MM-dd directly
            GetDayResults(ResultDate);
        }
        public void GetDayResults(string date)
        {
            string gameId = SELSAVIO.GameDataManager.GetGameId(PlayerPrefs.GetString("SelectedGame", "None"));
            string adminId = PlayerPrefs.GetString("AdminId");
            // Gives base + /dayresults?adminId=..&gameId=..&date=yyyy-MM-dd, with the values
            // inserted as they are.
            string url = m_BaseUrl + m_DayResults + $"?adminId={adminId}&gameId={gameId}&date={date}";

            // Only one request runs at a time; a newer date stops the older coroutine so a late
            // reply cannot overwrite the newer list, and disposes its request, which the stopped
            // coroutine never reaches the end of.
            if (m_DayResultsCoroutine != null)
            {
                StopCoroutine(m_DayResultsCoroutine);
                m_DayResultsRequest?.Dispose();
            }

            // Rows are hidden, not destroyed, so PopulateResults can reuse them; if the request
            // then fails the panel stays empty.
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
            // The request is stored in the field before sending, so a later GetDayResults can
            // dispose it if this coroutine is stopped mid-flight.
            using (UnityWebRequest request = m_DayResultsRequest = UnityWebRequest.Get(url))
            {
                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.Success)
                {
                    Debug.Log("DayResults Response: " + request.downloadHandler.text);
                    DayResultsResponse response = JsonUtility.FromJson<DayResultsResponse>(request.downloadHandler.text);
                    if (response != null && response.success && response.data != null)
                    {
                        // Reversal happens before trimming, so with 45 results and maxResults 30
                        // the rows show what were the server's last 30 entries, last one first.
                        response.data.Reverse();
                        if (response.data.Count > maxResults)
                        {
                            response.data.RemoveRange(maxResults, response.data.Count - maxResults);
                        }
                        PopulateResults(response.data);
                    }
                    else
                    {
                        // An unsuccessful reply shows no rows, just as the error branch leaves the
                        // rows ClearResults already hid.
                        PopulateResults(new List<DayResult>());
                    }
                }
                else
                {
                    Debug.LogError("DayResults Error: " + request.error + " | " + request.downloadHandler.text);
                }
            }

            // A stopped coroutine never reaches this, but the next GetDayResults turns loading on
            // again anyway.
            SetLoading(false);
            m_DayResultsCoroutine = null;
        }

        /// <summary>
        /// Row i reuses the i-th child when it exists and instantiates the prefab otherwise: 12
        /// results over 20 children fill 12 and hide 8, while 25 results create 5 new rows. Each
        /// reused child must carry a ResultItem.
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
                item.SetData(FormatTime(results[i]), $"{results[i].drawno} - {results[i].booster}x");
            }

            // Hide extra items
            for (int i = results.Count; i < resultParent.childCount; i++)
            {
                resultParent.GetChild(i).gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Parses date plus timeclose as a 12-hour time with AM/PM, so "03:15:00 PM" becomes
        /// dd/MM/yyyy with the hour unpadded ("3:15:00 PM"). A 24-hour value like "15:15:00" fails
        /// the exact parse, and the raw joined text is returned.
        /// </summary>
        private string FormatTime(DayResult result)
        {
            if (DateTime.TryParseExact(result.date + " " + result.timeclose, "yyyy-MM-dd hh:mm:ss tt", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime res))
            {
                return res.ToString("dd/MM/yyyy h:mm:ss tt", System.Globalization.CultureInfo.InvariantCulture);
            }
            return result.date + " " + result.timeclose;
        }
    }
}
