/*
 * Shows the logged-in user's pending incoming receivables and outgoing transferables as clickable
 * rows. It lets the user accept or reject receivables and cancel transfers through JSON POST calls
 * to the configured server. Awake reads the base URL from the ApiConfig resource. A refresh clears
 * both lists, waits, then fetches receivables and then transferables one after the other and
 * rebuilds the rows. Clicking a row or a select-all toggle writes into that list's pair of
 * selected ids and id-to-row map, which the action buttons read to build their payload. After a
 * successful action the selected rows are destroyed and the selection is emptied.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine.UI;

public class PointsManager : MonoBehaviour
{
    /// <summary>
    /// Used only on the success paths of receive and cancel to refresh the shown balance, so it
    /// must be assigned for those paths to complete.
    /// </summary>
    public MainMenuManager mainMenuManager;

    [Header("Receivables UI")]
    public Transform receivablesParent;
    /// <summary>
    /// Each fetched receivable becomes an instance of this prefab under receivablesParent. The
    /// prefab is expected to carry a RecieveData component. Only instances that also have a Button
    /// and a child named Highlight with an Image become selectable.
    /// </summary>
    public GameObject receivablesDataPrefab;

    [Header("Transferables UI")]
    public Transform transferablesParent;
    /// <summary>
    /// Same as the receivables prefab, but the row carries a TransferData component instead.
    /// </summary>
    public GameObject transferablesDataPrefab;

    [Header("Receive Action")]
    public Button receivePointsButton;
    public Button rejectPointsButton;

    [Header("Refresh Button")]
    public Button refreshButton;
    [Header("Reject Transfer Action")]
    public Button rejectTransferButton;

    /// <summary>
    /// Endpoint paths appended to m_BaseUrl. The two list GETs add the user id as the query
    /// parameter id, and the three action paths receive a JSON POST body.
    /// </summary>
    private string m_Receivables = "/receivables";
    private string m_Transferables = "/transferables";
    private string m_Reject = "/reject";
    private string m_Receive = "/receive";
    private string m_Cancel = "/cancel";

    private ApiConfig apiConfig; 
    /// <summary>
    /// Public, so it is serialized and shown in the inspector. Awake overwrites it from ApiConfig,
    /// and if the resource is missing it keeps whatever value was serialized.
    /// </summary>
    public string m_BaseUrl;

    [Header("Select All Toggles")]
    public Toggle selectAllReceivablesToggle;
    public Toggle selectAllTransferablesToggle;



    void Awake()
    {
        // Loads the asset named ApiConfig from a Resources folder. Awake runs before Start, so the
        // URL is set before any button listener exists.
        apiConfig = Resources.Load<ApiConfig>("ApiConfig");


        if (apiConfig == null)
        {
            Debug.LogError("ApiConfig not found in Resources");
            return;
        }

        m_BaseUrl = apiConfig.baseUrl;

        Debug.Log("Base URL set to: " + m_BaseUrl);
    }

    /// <summary>
    /// Each button and toggle is hooked only if it is assigned in the inspector, so an unassigned
    /// control simply has no behaviour.
    /// </summary>
    void Start()
    {
        if (receivePointsButton != null)
        {
            receivePointsButton.onClick.AddListener(OnReceivePointsClicked);
        }

        if (refreshButton != null)
        {
            refreshButton.onClick.AddListener(GetReceivablesAndGetTransferables);
        }

        if (rejectPointsButton != null)
        {
            rejectPointsButton.onClick.AddListener(OnRejectPointsClicked);
        }

        if (rejectTransferButton != null)
        {
            rejectTransferButton.onClick.AddListener(OnRejectTransferClicked);
        }

        if (selectAllReceivablesToggle != null)
            selectAllReceivablesToggle.onValueChanged.AddListener(OnSelectAllReceivablesToggled);

        if (selectAllTransferablesToggle != null)
            selectAllTransferablesToggle.onValueChanged.AddListener(OnSelectAllTransferablesToggled);


    }

    /// <summary>
    /// Destroys every row under both parents and empties the selection lists, selection maps and
    /// button lists together, so none of them keeps a reference to a destroyed row.
    /// </summary>
    public void ClearGetReceivablesAndGetTransferables()
    {
        string userId = PlayerPrefs.GetString("UserId", "");

        foreach(Transform child in receivablesParent)
        {
            Destroy(child.gameObject);
        }

        foreach(Transform child in transferablesParent)
        {
            Destroy(child.gameObject);
        }

        selectedReceivableIds.Clear();
        selectedReceivableMap.Clear();
        recieveButtons.Clear();

        selectedTransferableIds.Clear();
        selectedTransferableMap.Clear();
        transferButtons.Clear();
    }

    /// <summary>
    /// Disables refresh first so a second refresh cannot overlap this one. It becomes interactable
    /// again at once when no UserId is stored, or through AcitveRefresh half a second after the
    /// transferables request finishes.
    /// </summary>
    public void GetReceivablesAndGetTransferables()
    {
        refreshButton.interactable = false;

        string userId = PlayerPrefs.GetString("UserId", "");
        if (!string.IsNullOrEmpty(userId))
        {
            ClearGetReceivablesAndGetTransferables();

                StartCoroutine(DelayedReceivablesAndTransferables(userId, 0.5f));
        }
        else
        {
            Debug.LogError("UserId not found in PlayerPrefs. Make sure you're logged in first.");
            refreshButton.interactable = true;
        }
    }

    /// <summary>
    /// Waits delay seconds, then runs GetReceivables to completion before GetTransferables starts.
    /// The two requests therefore never run at once, and the refresh button is re-enabled only
    /// after both.
    /// </summary>
    private IEnumerator DelayedReceivablesAndTransferables(string userId, float delay)
    {
        yield return new WaitForSeconds(delay);

        yield return StartCoroutine(GetReceivables(userId));
        yield return StartCoroutine(GetTransferables(userId));
    }


    /// <summary>
    /// Builds one row per entry in the data array of a response whose success field is true. A
    /// failed request is only logged. Success false, a missing data array or an empty array leave
    /// the list empty. Missing entry fields fall back to placeholders; for example, an entry
    /// without amount shows 0.
    /// </summary>
    IEnumerator GetReceivables(string userId)
    {
        string url = m_BaseUrl + m_Receivables + "?id=" + userId;
        UnityWebRequest request = UnityWebRequest.Get(url);
        yield return request.SendWebRequest();

        if (request.result == UnityWebRequest.Result.Success)
        {
            JObject json = JObject.Parse(request.downloadHandler.text);

            if (json["success"]?.Value<bool>() == true)
            {
                JArray dataArray = json["data"] as JArray;
                if (dataArray != null && dataArray.Count > 0)
                {
                    foreach (JToken item in dataArray)
                    {
                        string itemId = item["_id"]?.ToString() ?? "unknown_id";
                        // The sender name is read from the username inside the nested userId
                        // object; if either level is missing, the row shows Unknown.
                        string username = item["userId"]?["username"]?.ToString() ?? "Unknown";
                        string amount = item["amount"]?.ToString() ?? "0";
                        string status = item["status"]?.ToString() ?? "unknown";

                        GameObject newData = Instantiate(receivablesDataPrefab, receivablesParent);

                        // The highlight starts hidden and is the only visual mark that a row is
                        // selected.
                        Transform highlightChild = newData.transform.Find("Highlight");
                        Image highlightImage = highlightChild != null ? highlightChild.GetComponent<Image>() : null;
                        if (highlightImage != null)
                            highlightImage.enabled = false;

                        RecieveData recieveData = newData.GetComponent<RecieveData>();
                        recieveData.SetData(username, amount, status, itemId);

                        Button buttonComponent = newData.GetComponent<Button>();

                        // Rows lacking a Button or a Highlight image are still shown, but they are
                        // never added to recieveButtons, so neither a click nor select-all can
                        // select them.
                        if (buttonComponent != null && highlightImage != null)
                        {
                            recieveButtons.Add(buttonComponent);

                            // Single selection: the handler hides every highlight in
                            // recieveButtons and empties both selection structures before
                            // selecting this row. After a click, only this row's id is selected.
                            // The lambda captures this iteration's itemId, newData and
                            // highlightImage.
                            buttonComponent.onClick.AddListener(() =>
                            {
                            // Disable all highlights
                            foreach (var btn in recieveButtons)
                            {
                                var img = btn.transform.Find("Highlight")?.GetComponent<Image>();
                                if (img != null)
                                    img.enabled = false;
                            }

                                // 🔄 Clear prior receivable selections
                                selectedReceivableIds.Clear();
                            selectedReceivableMap.Clear();

                            // Enable highlight on this one
                            highlightImage.enabled = true;

                            recieveData.PrintDetails();

                                // ✅ Now add to the selection list
                                selectedReceivableIds.Add(itemId);
                                // The map keeps the row object so that a later successful receive
                                // or reject can destroy exactly the selected rows.
                                selectedReceivableMap[itemId] = newData;
                            });
                        }

                    }
                }
            }
        }
        else
        {
            Debug.LogError("Receivables request failed: " + request.error);
        }
    }

    /// <summary>
    /// Posts the selected ids as an object with id set to the user id and receiveData set to the id
    /// array. Nothing is sent without a stored UserId or with an empty selection. For example, with
    /// rows a1 and b2 selected through select-all, receiveData is [a1, b2].
    /// </summary>
    public void OnReceivePointsClicked()
    {
        print("Receive Points button clickedddddddddddddddddddddddddddddddd!");

        string userId = PlayerPrefs.GetString("UserId", "");
        if (string.IsNullOrEmpty(userId))
        {
            Debug.LogError("User ID not found!");
            return;
        }

        if (selectedReceivableIds.Count == 0)
        {
            Debug.LogWarning("No receivable IDs selected!");
            return;
        }

        Debug.Log("Selected Receivable IDs:");
        foreach (var id in selectedReceivableIds)
        {
            Debug.Log(" - " + id);
        }

        JObject payload = new JObject
        {
            ["id"] = userId,
            ["receiveData"] = new JArray(selectedReceivableIds)
        };

        Debug.Log("Sending JSON payload:");
        Debug.Log(payload.ToString());

        StartCoroutine(SendReceivePointsRequest(payload));
    }



    /// <summary>
    /// Builds the same payload shape as OnReceivePointsClicked, including the receiveData key, but
    /// sends it to the reject endpoint.
    /// </summary>
    public void OnRejectPointsClicked()
    {


        string userId = PlayerPrefs.GetString("UserId", "");
        if (string.IsNullOrEmpty(userId))
        {
            Debug.LogError("User ID not found!");
            return;
        }

        if (selectedReceivableIds.Count == 0)
        {
            Debug.LogWarning("No receivable IDs selected for rejection!");
            return;
        }

        Debug.Log("Rejecting Receivable IDs:");
        foreach (var id in selectedReceivableIds)
        {
            Debug.Log(" - " + id);
        }

        JObject payload = new JObject
        {
            ["id"] = userId,
            ["receiveData"] = new JArray(selectedReceivableIds)
        };

        Debug.Log("Sending reject JSON payload:");
        Debug.Log(payload.ToString());

        StartCoroutine(SendRejectPointsRequest(payload));
    }

    /// <summary>
    /// On success, removes each selected row's Button from recieveButtons before destroying the
    /// row, so later highlight loops and select-all never touch a destroyed object, and then
    /// empties the selection. Unlike the receive path, it does not update the balance. On failure
    /// the rows and selection stay as they were, so the action can be sent again.
    /// </summary>
    private IEnumerator SendRejectPointsRequest(JObject payload)
    {
        string url = m_BaseUrl + m_Reject;
        UnityWebRequest request = new UnityWebRequest(url, "POST");
        // The payload's JSON text is sent as raw UTF-8 with a JSON content type. The
        // DownloadHandlerBuffer is what makes the response text readable afterwards.
        byte[] bodyRaw = System.Text.Encoding.UTF8.GetBytes(payload.ToString());
        request.uploadHandler = new UploadHandlerRaw(bodyRaw);
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Content-Type", "application/json");

        Debug.Log("Sending REJECT POST request to: " + url);
        yield return request.SendWebRequest();

        if (request.result == UnityWebRequest.Result.Success)
        {
            Debug.Log("📩 Server Response: " + request.downloadHandler.text);

            foreach (var id in selectedReceivableIds)
            {
                if (selectedReceivableMap.ContainsKey(id))
                {
                    recieveButtons.Remove(selectedReceivableMap[id].GetComponent<Button>());
                    Destroy(selectedReceivableMap[id]);
                }
            }

            selectedReceivableIds.Clear();
            selectedReceivableMap.Clear();
            
        }
        else
        {
            Debug.LogError("📩 Server Response: " + request.downloadHandler.text);
        }
    }

    /// <summary>
    /// Same request and row cleanup as SendRejectPointsRequest, except that on success it first
    /// asks mainMenuManager to update the user balance.
    /// </summary>
    private IEnumerator SendReceivePointsRequest(JObject payload)
    {
        string url = m_BaseUrl + m_Receive;
        UnityWebRequest request = new UnityWebRequest(url, "POST");
        byte[] bodyRaw = System.Text.Encoding.UTF8.GetBytes(payload.ToString());
        request.uploadHandler = new UploadHandlerRaw(bodyRaw);
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Content-Type", "application/json");

        Debug.Log("Sending POST request to: " + url);
        yield return request.SendWebRequest();

        if (request.result == UnityWebRequest.Result.Success)
        {
            Debug.Log("Server Response: " + request.downloadHandler.text);

            mainMenuManager.UpdateUserBalance();

            foreach (var id in selectedReceivableIds)
            {
                if (selectedReceivableMap.ContainsKey(id))
                {
                    recieveButtons.Remove(selectedReceivableMap[id].GetComponent<Button>());
                    Destroy(selectedReceivableMap[id]);
                }
            }

            selectedReceivableIds.Clear();
            selectedReceivableMap.Clear();
        }
        else
        {
            Debug.LogError("❌ Request failed: " + request.error);
            Debug.LogError("📩 Server Response: " + request.downloadHandler.text);
        }
    }



    /// <summary>
    /// Mirrors GetReceivables for the transferables list. The shown name comes from the username
    /// inside toUserId, and rows hold a TransferData component. Whatever the outcome, it schedules
    /// AcitveRefresh half a second later, which is what re-enables the refresh button after a
    /// refresh.
    /// </summary>
    IEnumerator GetTransferables(string userId)
    {
        string url = m_BaseUrl + m_Transferables + "?id=" + userId;
        UnityWebRequest request = UnityWebRequest.Get(url);
        yield return request.SendWebRequest();

        if (request.result == UnityWebRequest.Result.Success)
        {
            JObject json = JObject.Parse(request.downloadHandler.text);

            if (json["success"]?.Value<bool>() == true)
            {
                JArray dataArray = json["data"] as JArray;
                if (dataArray != null && dataArray.Count > 0)
                {
                    foreach (JToken item in dataArray)
                    {
                        string itemId = item["_id"]?.ToString() ?? "unknown_id";
                        string username = item["toUserId"]?["username"]?.ToString() ?? "Unknown";
                        string amount = item["amount"]?.ToString() ?? "0";
                        string status = item["status"]?.ToString() ?? "unknown";

                        GameObject newData = Instantiate(transferablesDataPrefab, transferablesParent);

                        Button buttonComponent = newData.GetComponent<Button>();

                        Transform highlightChild = newData.transform.Find("Highlight");
                        Image highlightImage = highlightChild != null ? highlightChild.GetComponent<Image>() : null;
                        if (highlightImage != null)
                            highlightImage.enabled = false;

                        TransferData transferData = newData.GetComponent<TransferData>();
                        transferData.SetData(username, amount, status, itemId);

                       
                        if (buttonComponent != null && highlightImage != null)
                        {
                            transferButtons.Add(buttonComponent);

                            // Same single-selection rule as receivable rows, but applied only to
                            // transferButtons and the transferable selection, so selecting a
                            // transfer leaves the receivable selection untouched.
                            buttonComponent.onClick.AddListener(() =>
                            {
                            foreach (var btn in transferButtons)
                            {
                                var img = btn.transform.Find("Highlight")?.GetComponent<Image>();
                                if (img != null)
                                    img.enabled = false;
                            }

                            // 🔄 Clear prior selections
                            selectedTransferableIds.Clear();
                            selectedTransferableMap.Clear();

                            highlightImage.enabled = true;

                            transferData.PrintDetails();


                            // ✅ Add this transferable item ID and data
                            selectedTransferableIds.Add(itemId);
                            selectedTransferableMap[itemId] = newData;


                        });
                        }

                    }

                    
                }

                
            }
        }
        else
        {
            Debug.LogError("Transferables request failed: " + request.error);
        }

        // Invoke looks the method up by this name string, so renaming AcitveRefresh breaks the
        // call without any compile error.
        Invoke("AcitveRefresh", 0.5f);
    }

    public void AcitveRefresh()
    {
        refreshButton.interactable = true;
    }
    /// <summary>
    /// Posts an object with id set to the user id and transferData set to the selected id array to
    /// the cancel endpoint. The guards match the receivable actions: without a stored UserId or a
    /// selected transferable, nothing is sent.
    /// </summary>
    public void OnRejectTransferClicked()
    {
        string userId = PlayerPrefs.GetString("UserId", "");

        if (string.IsNullOrEmpty(userId))
        {
            Debug.LogError("User ID not found!");
            return;
        }

        if (selectedTransferableIds.Count == 0)
        {
            Debug.LogWarning("No transferable IDs selected for rejection!");
            return;
        }

        // Log selected items
        Debug.Log("Rejecting Transferable IDs:");
        foreach (var id in selectedTransferableIds)
        {
            Debug.Log(" - " + id);
        }

        // Prepare JSON payload
        JObject payload = new JObject
        {
            ["id"] = userId,
            ["transferData"] = new JArray(selectedTransferableIds)
        };

        Debug.Log("Sending cancel transfer JSON payload:");
        Debug.Log(payload.ToString());

        // Start network call
        StartCoroutine(SendRejectTransferRequest(payload));
    }


    /// <summary>
    /// On success, updates the balance, then removes and destroys the cancelled rows and clears the
    /// transferable selection. On failure the rows and selection are kept.
    /// </summary>
    private IEnumerator SendRejectTransferRequest(JObject payload)
    {
        string url = m_BaseUrl + m_Cancel;
        UnityWebRequest request = new UnityWebRequest(url, "POST");
        byte[] bodyRaw = System.Text.Encoding.UTF8.GetBytes(payload.ToString());
        request.uploadHandler = new UploadHandlerRaw(bodyRaw);
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Content-Type", "application/json");

        Debug.Log("Sending CANCEL POST request to: " + url);
        yield return request.SendWebRequest();

        if (request.result == UnityWebRequest.Result.Success)
        {
            Debug.Log("✅ Successfully cancelled transfers.");
            Debug.Log("📩 Server Response: " + request.downloadHandler.text);


            mainMenuManager.UpdateUserBalance();

            foreach (var id in selectedTransferableIds)
            {
                if (selectedTransferableMap.ContainsKey(id))
                {
                    transferButtons.Remove(selectedTransferableMap[id].GetComponent<Button>());
                    Destroy(selectedTransferableMap[id]);
                }
            }

            // ✅ Clear data
            selectedTransferableIds.Clear();
            selectedTransferableMap.Clear();

        }
        else
        {
            Debug.LogError("❌ Cancel transfer request failed: " + request.error);
            Debug.LogError("📩 Server Response: " + request.downloadHandler.text);
        }
    }

    /// <summary>
    /// Turning the toggle on highlights every selectable row and adds each id not already selected,
    /// so an earlier click selection is kept rather than duplicated. For example, with a1 clicked
    /// and rows a1, b2 and c3 present, the selection becomes a1, b2, c3. Turning it off hides every
    /// highlight and empties the whole selection; with no selectable rows it changes nothing.
    /// </summary>
    private void OnSelectAllReceivablesToggled(bool isOn)
    {
        foreach (var btn in recieveButtons)
        {
            GameObject go = btn.gameObject;
            string id = go.GetComponent<RecieveData>().GetId();

            // Toggle highlight
            var img = go.transform.Find("Highlight")?.GetComponent<Image>();
            if (img != null)
                img.enabled = isOn;

            // Toggle selection state
            if (isOn)
            {
                if (!selectedReceivableIds.Contains(id))
                {
                    selectedReceivableIds.Add(id);
                    selectedReceivableMap[id] = go;
                }
            }
            else
            {
                selectedReceivableIds.Clear();
                selectedReceivableMap.Clear();
            }
        }
    }

    /// <summary>
    /// Same behaviour as OnSelectAllReceivablesToggled, for transferable rows and their own
    /// selection.
    /// </summary>
    private void OnSelectAllTransferablesToggled(bool isOn)
    {
        foreach (var btn in transferButtons)
        {
            GameObject go = btn.gameObject;
            string id = go.GetComponent<TransferData>().GetId();

            // Toggle highlight
            var img = go.transform.Find("Highlight")?.GetComponent<Image>();

            if (img != null)
                img.enabled = isOn;

            // Toggle selection state
            if (isOn)
            {
                if (!selectedTransferableIds.Contains(id))
                {
                    selectedTransferableIds.Add(id);
                    selectedTransferableMap[id] = go;
                }
            }
            else
            {
                selectedTransferableIds.Clear();
                selectedTransferableMap.Clear();
            }
        }
    }






    /// <summary>
    /// Selectable row buttons, filled as rows are built and emptied on each refresh. The click
    /// handlers and select-all toggles loop over these lists, which is why successful actions
    /// remove the buttons of destroyed rows from them.
    /// </summary>
    [Header("Instantiated Buttons")]
    public List<Button> recieveButtons = new List<Button>();
    public List<Button> transferButtons = new List<Button>();


    /// <summary>
    /// Receivable selection: the list gives the id order sent in payloads. The map from id to row
    /// object is kept in step with the list so the rows can be destroyed after a successful action.
    /// </summary>
    List<string> selectedReceivableIds = new List<string>();
    Dictionary<string, GameObject> selectedReceivableMap = new Dictionary<string, GameObject>();

    /// <summary>
    /// Same pair for transferables, kept entirely separate from the receivable selection.
    /// </summary>
    List<string> selectedTransferableIds = new List<string>();
    Dictionary<string, GameObject> selectedTransferableMap = new Dictionary<string, GameObject>();





}
