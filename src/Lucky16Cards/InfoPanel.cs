/*
 * Drives a two-tab information screen: a ticket-history list and an account report, each fetched
 * from the server for a date range kept as yyyy-MM-dd strings. Awake wires every button once, and
 * OnEnable resets both ranges to today, caches the user id and loads history. The tab buttons,
 * date-picker buttons and refresh buttons all end in FetchGameHistory or FetchReportDetails.
 * History fills a fixed pool of existing rows, while the report replaces its content with one
 * freshly instantiated row. Cancel posts the ticket id of the row in
 * GameHistoryData.currentlySelected, and all-claim posts the user and game ids; both refresh the
 * balance through PlayerData, and cancel always, all-claim only on success, reload the history
 * list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Lucky16Cards
{
    public class InfoPanel : MonoBehaviour
    {
        /// <summary>
        /// gameId is sent as the gameId query parameter of the history and report requests and
        /// inside the all-claim JSON body.
        /// </summary>
        [Header("API Configuration")]
        public string gameId = "wbzegyzA";

        /// <summary>
        /// Inspector defaults only matter before the first enable. OnEnable and the refresh buttons
        /// overwrite the ranges with today, and the date-picker buttons overwrite them with the
        /// picked range.
        /// </summary>
        [Header("Date Range - History")]
        public string historyStartDate = "2025-06-25";
        public string historyEndDate = "2025-06-25";

        [Header("Date Range - Report")]
        public string reportStartDate = "2025-06-23";
        public string reportEndDate = "2025-06-25";

        /// <summary>
        /// Cached from the "UserId" PlayerPrefs key in OnEnable and used by both fetches; an absent
        /// key gives an empty string, so the id parameter is sent empty.
        /// </summary>
        private string userId;

        private ApiConfig apiConfig;
        /// <summary>
        /// Prefix of every endpoint URL. Awake replaces it with ApiConfig.baseUrl when that asset
        /// loads; otherwise the serialized value is kept.
        /// </summary>
        public string m_BaseUrl;

        [Header("History Panel")]
        [SerializeField] private Button m_GameHistory;

        [SerializeField] private GameObject GameHistory;

        [SerializeField] private GameObject gameHistoryItemPrefab;

        /// <summary>
        /// Its GameHistoryData children, active or not, are the fixed pool of history rows;
        /// FetchGameHistory reuses them in hierarchy order and never adds rows.
        /// </summary>
        [SerializeField] private Transform gameHistoryContentParent;

        public Button HistoryRefresh;


        [Header("Result Details Panel")]
        [SerializeField] private Button m_ResultDetails;

        [SerializeField] private GameObject ResultDetails;

        [SerializeField] private GameObject reportDetailsItemPrefab;
        /// <summary>
        /// Emptied on every report fetch and given one new instance of reportDetailsItemPrefab
        /// after a successful reply.
        /// </summary>
        [SerializeField] private Transform reportDetailsContentParent;

        public Button ReportRefresh;

        public Button FetchWithSelectedDateHistory;
        public Button FetchWithSelectedDateReport;

        [Header("Cancel Ticket")]
        public Button CancelTicketButton;

        [Header("Calim Ticket")]
        public Button CalimTicketButton;

        [Header("Details")]
        public Button m_DetailsButton;

        [Header("Reprint Button")]
        public Button ReprintButton;

        [Header("Print Report Button")]
        public Button PrintReportButton;

        [Header("All Claim Button")]
        public Button AllClaimButton;

        /// <summary>
        /// Shown only when a fetch request itself fails; each fetch hides its marker again once its
        /// response arrives.
        /// </summary>
        public GameObject m_HistoryNoData;
        public GameObject m_ReportNoData;

        /// <summary>
        /// One box reports every cancel outcome; CancelTicketAPI writes the text and schedules
        /// DisableCancelMessageBox two seconds later.
        /// </summary>
        [Header("Cancel Ticket Message Box UI")]
        public GameObject cancelTicketMessageBox;
        public TextMeshProUGUI cancelTicketText;

        /// <summary>
        /// Runs once per instance, so each listener is registered only once even though OnEnable
        /// reruns on every enable.
        /// </summary>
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

            m_HistoryNoData.SetActive(false);

            m_ReportNoData.SetActive(false);


            // Both tabs route through ShowPanel, which also reloads the panel it shows.
            m_GameHistory.onClick.AddListener(() => ShowPanel(m_GameHistory, GameHistory));
            m_ResultDetails.onClick.AddListener(() => ShowPanel(m_ResultDetails, ResultDetails));

            // These take the range from DateSelected; the refresh buttons below reset it to today
            // instead.
            FetchWithSelectedDateHistory.onClick.AddListener(OnNewDateSelectedHistory);
            FetchWithSelectedDateReport.onClick.AddListener(OnNewDateSelectedReport);

            HistoryRefresh.onClick.AddListener(OnGameHistoryRefreshButtonClicked);

            ReportRefresh.onClick.AddListener(OnGameReportRefreshButtonClicked);

            CancelTicketButton.onClick.AddListener(OnCancelTicketClicked);

            CalimTicketButton.onClick.AddListener(OnClaimTicketClicked);

            AllClaimButton.onClick.AddListener(OnAllClaimButtonClicked);

            m_DetailsButton.onClick.AddListener(OnDetailsButtonClicked);

            ReprintButton.onClick.AddListener(OnReprintButtonClicked);

            PrintReportButton.onClick.AddListener(OnPrintReportClicked);

            // Hides every pooled row so none shows stale content before the first fetch fills it.
            var existingItems = gameHistoryContentParent.GetComponentsInChildren<GameHistoryData>(true);
            foreach (var item in existingItems)
            {
                item.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Each enable restarts both ranges from today, so a range picked earlier is dropped. Only
        /// the history list is reloaded here; the report waits for its tab or buttons.
        /// </summary>
        private void OnEnable()
        {
            userId = PlayerPrefs.GetString("UserId");

            historyStartDate = DateTime.Now.ToString("yyyy-MM-dd");
            historyEndDate = DateTime.Now.ToString("yyyy-MM-dd");

            reportStartDate = DateTime.Now.ToString("yyyy-MM-dd");
            reportEndDate = DateTime.Now.ToString("yyyy-MM-dd");

            cancelTicketMessageBox.SetActive(false);

            GameHistoryRefresh();
        }

        /// <summary>
        /// The picked range is stored in the fields before fetching, so later tab switches and
        /// cancel refreshes keep using it.
        /// </summary>
        private void OnNewDateSelectedHistory()
        {
            historyStartDate = DateSelected.Instance.GetHistoryFromDate().ToString("yyyy-MM-dd");
            historyEndDate = DateSelected.Instance.GetHistoryToDate().ToString("yyyy-MM-dd");

            Debug.Log("Selected Date Range: " + historyStartDate + " to " + historyEndDate);

            StartCoroutine(FetchGameHistory(historyStartDate, historyEndDate));
        }

        private void OnNewDateSelectedReport()
        {
            reportStartDate = DateSelected.Instance.GetReportFromDate().ToString("yyyy-MM-dd");
            reportEndDate = DateSelected.Instance.GetReportToDate().ToString("yyyy-MM-dd");

            Debug.Log("Selected Date Range: " + reportStartDate + " to " + reportEndDate);

            StartCoroutine(FetchReportDetails(reportStartDate, reportEndDate));
        }

        public void GameReportRefresh()
        {
            StartCoroutine(FetchReportDetails(reportStartDate, reportEndDate));
        }

        /// <summary>
        /// Used by OnEnable, the all-claim success path and RefreshInfo; it fetches with whatever
        /// history range is currently stored.
        /// </summary>
        public void GameHistoryRefresh()
        {
            StartCoroutine(FetchGameHistory(historyStartDate, historyEndDate));
        }

        /// <summary>
        /// Acts as a tab switch: the chosen button's Image is enabled as a highlight and the
        /// other's disabled, and one panel is made active. The shown panel is then refetched with
        /// its stored range, so each switch costs one request.
        /// </summary>
        private void ShowPanel(Button activeButton, GameObject activePanel)
        {
            m_GameHistory.GetComponent<Image>().enabled = (activeButton == m_GameHistory);
            GameHistory.SetActive(activePanel == GameHistory);

            m_ResultDetails.GetComponent<Image>().enabled = (activeButton == m_ResultDetails);
            ResultDetails.SetActive(activePanel == ResultDetails);


            if (activePanel == GameHistory)
            {
                StartCoroutine(FetchGameHistory(historyStartDate, historyEndDate));
            }
            else if (activePanel == ResultDetails)
            {
                StartCoroutine(FetchReportDetails(reportStartDate, reportEndDate));
            }
        }
        private IEnumerator FetchGameHistory(string startDate, string endDate)
        {
            // limit=10 asks for at most ten rows; with yyyy-MM-dd dates, a one-day range sends the
            // same date as startDate and endDate.
            string url = m_BaseUrl + "/gamehistory?id=" + userId + "&startDate=" + startDate + "&endDate=" + endDate + "&gameId=" + gameId + "&limit=10";

            Debug.LogError("Game History URL: " + url);

            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                yield return request.SendWebRequest();

                // Cleared only after the response arrives, so a marker from an earlier failure
                // stays visible while the request is pending.
                m_HistoryNoData.SetActive(false);

                // On a transport or HTTP error every pooled row is hidden and the marker shown, so
                // old tickets never look current.
                if (request.result != UnityWebRequest.Result.Success)
                {
                    m_HistoryNoData.SetActive(true);

                    var existingItems = gameHistoryContentParent.GetComponentsInChildren<GameHistoryData>(true);
                    foreach (var item in existingItems)
                    {
                        item.gameObject.SetActive(false);  
                    }

                    Debug.LogError("Request failed: " + request.error);
                    yield break;
                }

                // The body is nested under a "data" key so JsonUtility can read the whole reply as
                // GameHistoryResponseWrapper.data. The reply must itself be an object with
                // success, message and data fields.
                string wrappedJson = "{\"data\":" + request.downloadHandler.text + "}";
                Debug.Log("GameHistory Response: " + request.downloadHandler.text);
                GameHistoryResponse response = JsonUtility.FromJson<GameHistoryResponseWrapper>(wrappedJson).data;

                // All rows are hidden first so rows from a longer earlier reply do not linger.
                var items = gameHistoryContentParent.GetComponentsInChildren<GameHistoryData>(true);
                foreach (var item in items)
                {
                    item.gameObject.SetActive(false);
                }

                if (response.success && response.data != null && response.data.Count > 0)
                {
                    m_HistoryNoData.SetActive(false);
                    // The number of rows shown is the smaller of reply size and pool size: 10
                    // tickets with 6 pooled rows show the first 6. Response order maps onto
                    // hierarchy order.
                    for (int i = 0; i < response.data.Count && i < items.Length; i++)
                    {
                        var itemUI = items[i];
                        itemUI.gameObject.SetActive(true);
                        itemUI.SetData(response.data[i]);
                    }
                }
            }
        }

        private IEnumerator FetchReportDetails(string startDate, string endDate)
        {
            // Unlike history, there is no limit parameter: the reply is one summary for the whole
            // range.
            string url = m_BaseUrl + "/accounts?id=" + userId + "&startDate=" + startDate + "&endDate=" + endDate + "&gameId=" + gameId;
            
            Debug.LogError("Report URL: " + url);

            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                yield return request.SendWebRequest();

                m_ReportNoData.SetActive(false);

                // Clear previous report items
                foreach (Transform child in reportDetailsContentParent)
                {
                    // Children are removed before the result is checked, so a failed request
                    // leaves the panel empty under the no-data marker. Destroy takes effect at the
                    // end of the frame.
                    Destroy(child.gameObject);
                }

                if (request.result != UnityWebRequest.Result.Success)
                {
                    m_ReportNoData.SetActive(true);
                    Debug.LogError("Report Details Request Failed: " + request.error);
                    yield break;
                }

                Debug.Log("Report Details Response: " + request.downloadHandler.text);
                // Parsed directly, without a wrapper, as an object whose data field is a single
                // ReportDetailsDataModel.
                ReportDetailsResponse response = JsonUtility.FromJson<ReportDetailsResponse>(request.downloadHandler.text);

                if (response.success && response.data != null)
                {
                    m_ReportNoData.SetActive(false);
                    // One row is created per fetch. ReportDetailsData.SetData fills its labels,
                    // and print-report later reads them back.
                    GameObject obj = Instantiate(reportDetailsItemPrefab, reportDetailsContentParent);
                    ReportDetailsData itemUI = obj.GetComponent<ReportDetailsData>();

                    if (itemUI != null)
                    {
                        itemUI.SetData(response.data);
                    }
                }
                else
                {
                    Debug.LogWarning("Failed to load report details: " + response.message);
                }
            }
        }

        /// <summary>
        /// Needs a selected history row, held statically by GameHistoryData, and a stored "UserId";
        /// if either is missing it only logs and sends nothing.
        /// </summary>
        public void OnCancelTicketClicked()
        {
            if (GameHistoryData.currentlySelected == null)
            {
                Debug.LogWarning("No ticket selected to cancel.");
                return;
            }

            string selectedTicketId = GameHistoryData.currentlySelected.GetTicketId();

            // This handler checks the "UserId" key, while Claim ticket below reads "user_id".
            if (!PlayerPrefs.HasKey("UserId"))
            {
                Debug.LogWarning("User ID not found in PlayerPrefs.");
                return;
            }

            string userId = PlayerPrefs.GetString("UserId");

            StartCoroutine(CancelTicketAPI(selectedTicketId, userId));
        }

        /// <summary>
        /// Sends ticketid and id as form fields. The outcome, whether success text, the server's
        /// message or a failure text, always lands in cancelTicketMessageBox.
        /// </summary>
        private IEnumerator CancelTicketAPI(string ticketId, string userId)
        {
            string url = m_BaseUrl + "/cancelticket";

            MonoBehaviour.print("URL: " + url);

            // Form data, NOT JSON
            WWWForm form = new WWWForm();
            form.AddField("ticketid", ticketId);
            form.AddField("id", userId);

            Debug.Log("Sending CancelTicket request for Ticket ID: " + ticketId + ", User ID: " + userId);

            using (UnityWebRequest request = UnityWebRequest.Post(url, form))
            {
                yield return request.SendWebRequest();

                if (request.result != UnityWebRequest.Result.Success)
                {
                    Debug.LogError("Cancel Ticket Request Failed: " + request.error);

                    cancelTicketMessageBox.SetActive(true);
                    cancelTicketText.text = "Failed to cancel ticket. Please try again.";
                }
                else
                {
                    Debug.Log("Cancel Ticket Response: " + request.downloadHandler.text);

                    // The try keeps a malformed body from ending the coroutine early, so the box
                    // is still hidden and the panel still refreshed afterwards.
                    try
                    {
                        CancelTicketResponse response = JsonUtility.FromJson<CancelTicketResponse>(request.downloadHandler.text);

                        if (response.success)
                        {
                            cancelTicketMessageBox.SetActive(true);
                            cancelTicketText.text = "Ticket cancelled successfully";
                        }
                        else
                        {
                            cancelTicketMessageBox.SetActive(true);
                            // A server refusal shows the server's own message text.
                            cancelTicketText.text = response.message;
                        }
                    }
                    catch (Exception ex)
                    {
                        Debug.LogError("Failed to parse cancel ticket response: " + ex.Message);
                        cancelTicketMessageBox.SetActive(true);
                        cancelTicketText.text = "Failed to process response";
                    }
                }

                // Scheduled on every path, so the box closes itself two seconds after it appears.
                Invoke(nameof(DisableCancelMessageBox), 2.0f);
            }
            // Runs after the request is disposed, regardless of outcome, and refreshes both
            // balance and history.
            RefreshInfo();
        }

        public void DisableCancelMessageBox()
        {
            cancelTicketMessageBox.SetActive(false);
        }

        /// <summary>
        /// Reloads the balance label through PlayerData and the history list of the panel held in
        /// UIManager.Instance.infoPanel, which need not be this instance.
        /// </summary>
        public void RefreshInfo()
        {
            PlayerData.Instance.SetPlayerBalance();
            UIManager.Instance.infoPanel.GameHistoryRefresh();
        }



        /// <summary>
        /// Resets the history range to today and also reloads the balance through RefreshInfo.
        /// </summary>
        public void OnGameHistoryRefreshButtonClicked()
        {
            Debug.Log("Game History Refresh Button Clicked");
            historyStartDate = DateTime.Now.ToString("yyyy-MM-dd");
            historyEndDate = DateTime.Now.ToString("yyyy-MM-dd");
            RefreshInfo();
        }

        /// <summary>
        /// Resets only the report range to today; the balance is not reloaded here.
        /// </summary>
        public void OnGameReportRefreshButtonClicked()
        {
            Debug.Log("Game Report Refresh Button Clicked");
            reportStartDate = DateTime.Now.ToString("yyyy-MM-dd");
            reportEndDate = DateTime.Now.ToString("yyyy-MM-dd");
            GameReportRefresh();
        }

        public void OnClaimTicketClicked()
        {
            MonoBehaviour.print("Cancel Ticket Button Clicked");
            if (GameHistoryData.currentlySelected == null)
            {
                Debug.LogWarning("No ticket selected to cancel.");
                return;
            }

            string selectedTicketId = GameHistoryData.currentlySelected.GetTicketId();

            if (!PlayerPrefs.HasKey("user_id"))
            {
                Debug.LogWarning("User ID not found in PlayerPrefs.");
                return;
            }

            string user_id = PlayerPrefs.GetString("user_id");
        }

        /// <summary>
        /// Makes the same checks as cancel, then hands only the ticket id to
        /// ApiHandler.FetchTicketDetails.
        /// </summary>
        public void OnDetailsButtonClicked()
        {
            MonoBehaviour.print("Details Button Clicked");


            if (GameHistoryData.currentlySelected == null)
            {
                Debug.LogWarning("No ticket selected to cancel.");
                return;
            }

            string selectedTicketId = GameHistoryData.currentlySelected.GetTicketId();

            if (!PlayerPrefs.HasKey("UserId"))
            {
                Debug.LogWarning("User ID not found in PlayerPrefs.");
                return;
            }

            string user_id = PlayerPrefs.GetString("UserId");

            ApiHandler.Instance.FetchTicketDetails(selectedTicketId);
        }

        public void OnReprintButtonClicked()
        {

        }

        /// <summary>
        /// Builds a summary from what the report row currently displays, not from the parsed model.
        /// </summary>
        public void OnPrintReportClicked()
        {
            MonoBehaviour.print("Print Report Button Clicked");

            // Null until a successful report fetch has created a row.
            ReportDetailsData latestReport = reportDetailsContentParent.GetComponentInChildren<ReportDetailsData>();

            if (latestReport == null)
            {
                Debug.LogWarning("No report data available to print.");
                return;
            }

            // Points are copied as label text, and the dates come from the stored report range
            // fields.
            ReportSummaryData reportSummaryData = new ReportSummaryData
            {
                retailerName = latestReport.nameText.text,
                fromDate = reportStartDate,
                toDate = reportEndDate,
                salePoint = latestReport.playPointsText.text,
                winPoint = latestReport.winPointsText.text,
                claimPoint = latestReport.claimText.text,
                commiPoint = latestReport.commissionText.text,
                ntpPoint = latestReport.ntpText.text
            };

        }

        public void OnAllClaimButtonClicked()
        {
            StartCoroutine(AllClaimCoroutine());
        }

        /// <summary>
        /// JsonUtility.ToJson writes these public fields as the keys userId and gameId.
        /// </summary>
        [Serializable]
        public class AllClaimRequest
        {
            public string userId;
            public string gameId;

            public AllClaimRequest(string userId, string gameId)
            {
                this.userId = userId;
                this.gameId = gameId;
            }
        }

        /// <summary>
        /// Field names must match the reply's keys for JsonUtility to fill them.
        /// </summary>
        [Serializable]
        public class AllClaimResponse
        {
            public bool success;
            public string message;
            public int totalWinAmount;
            public ClaimDetail[] claimDetails;
        }

        [Serializable]
        public class ClaimDetail
        {
            public string ticketid;
            public string luckynumber;
            public int wonpoints;
            public string drawtime;
        }

        /// <summary>
        /// Posts a raw JSON body, so the request is assembled by hand with an upload handler and a
        /// Content-Type header instead of a form.
        /// </summary>
        IEnumerator AllClaimCoroutine()
        {
            // Read fresh from PlayerPrefs; an absent key sends an empty userId.
            string userId = PlayerPrefs.GetString("UserId");
            string url = m_BaseUrl + "/allclaimbet";

            AllClaimRequest requestData = new AllClaimRequest(userId, gameId);
            string jsonData = JsonUtility.ToJson(requestData);

            using (UnityWebRequest www = new UnityWebRequest(url, "POST"))
            {
                byte[] bodyRaw = System.Text.Encoding.UTF8.GetBytes(jsonData);
                www.uploadHandler = new UploadHandlerRaw(bodyRaw);
                www.downloadHandler = new DownloadHandlerBuffer();
                www.SetRequestHeader("Content-Type", "application/json");

                yield return www.SendWebRequest();

                if (www.result == UnityWebRequest.Result.Success)
                {
                    Debug.Log("All Claim Response: " + www.downloadHandler.text);

                    AllClaimResponse response = JsonUtility.FromJson<AllClaimResponse>(www.downloadHandler.text);

                    // Only a successful claim reloads the history list; claimDetails are only
                    // logged.
                    if (response.success)
                    {
                        Debug.Log("🎉 " + response.message);
                        Debug.Log($"Total Win Amount: {response.totalWinAmount}");

                        foreach (var item in response.claimDetails)
                        {
                            Debug.Log($"Ticket: {item.ticketid}, Win: {item.wonpoints}, Draw: {item.drawtime}");
                        }

                        // Refresh UI
                        GameHistoryRefresh();
                    }
                    else
                    {
                        Debug.LogWarning("⚠️ " + response.message);
                    }
                }
                else
                {
                    Debug.LogError("❌ API Error: " + www.error);
                }

                // Reached on every outcome, so the balance is refreshed even after an error.
                PlayerData.Instance.SetPlayerBalance();
            }
        }

        /// <summary>
        /// Shape of the cancel reply; message is shown to the user when success is false.
        /// </summary>
        [Serializable]
        public class CancelTicketResponse
        {
            public bool success;
            public string message;
        }

        /// <summary>
        /// Its data field matches the key that FetchGameHistory wraps the raw body in.
        /// </summary>
        [Serializable]
        public class GameHistoryResponseWrapper
        {
            public GameHistoryResponse data;
        }

        /// <summary>
        /// One ticket of a history reply, filled by field-name match and passed to
        /// GameHistoryData.SetData.
        /// </summary>
        [Serializable]
        public class GameHistoryItem
        {
            public string ticketId;
            public string gameId;
            public int played;
            public int won;
            public int end;
            public int status;
            public string statusName;
            public string result;
            public string drawtime;
            public string tickettime;
        }

        /// <summary>
        /// Rows are shown only when success is true and data is a non-empty list.
        /// </summary>
        [Serializable]
        public class GameHistoryResponse
        {
            public bool success;
            public string message;
            public List<GameHistoryItem> data;
        }

        [Serializable]
        public class ReportDetailsResponseWrapper
        {
            public ReportDetailsResponse data;
        }

        [Serializable]
        public class ReportDetailsResponse
        {
            public bool success;
            public string message;
            public ReportDetailsDataModel data;
        }

        /// <summary>
        /// Report totals as integers; ReportDetailsData.SetData shows all of them except userId and
        /// totalTickets.
        /// </summary>
        [Serializable]
        public class ReportDetailsDataModel
        {
            public string userId;
            public string name;
            public int playpoints;
            public int winpoints;
            public int claim;
            public int unclaim;
            public int net;
            public int commission;
            public int ntp;
            public int totalTickets;
        }

        /// <summary>
        /// Print summary holding every value as display text.
        /// </summary>
        [Serializable]
        public class ReportSummaryData
        {
            public string retailerName;
            public string fromDate;
            public string toDate;
            public string salePoint;
            public string winPoint;
            public string claimPoint;
            public string commiPoint;
            public string ntpPoint;
        }
    }
}
