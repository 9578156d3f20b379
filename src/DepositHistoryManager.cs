/*
 * Loads the user's deposit history when the object is enabled and rebuilds the list under the
 * parent from a prefab. The base address comes from the config asset in Awake. The user id comes
 * from PlayerPrefs. The response is parsed into a JArray, and any unusable reply becomes an empty
 * array, so the list is cleared.
 */
using System;
using System.Collections;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;

public class DepositHistoryManager : MonoBehaviour
{
    [Header("Deposit History URL")]
    private ApiConfig apiConfig;
    public string m_BaseUrl;
    private string m_DepositHistory = "/deposit/history";

    [Header("Deposit History List")]
    public DepositHistoryItem m_DepositHistoryItemPrefab;
    public Transform m_DepositHistoryParent;
    
    private void Awake()
    {
        // This must run before OnEnable builds the request URL, which Awake does for an object
        // that starts enabled.
        apiConfig = Resources.Load<ApiConfig>("ApiConfig");
        if (apiConfig == null)
        {
            Debug.LogError("ApiConfig not found in Resources");
            // Returning early keeps whatever base URL the Inspector holds.
            return;
        }
        m_BaseUrl = apiConfig.baseUrl;
        Debug.Log("Base URL set to: " + m_BaseUrl);
    }

    void OnEnable()
    {
        // The history is fetched again each time the panel is shown.
        GetDepositHistory(OnDepositHistoryReceived);
    }

    void OnDepositHistoryReceived(JArray history)
    {
        Debug.Log($"Deposit History Loaded: {history.Count} entries");
        PopulateDepositHistory(history);
    }

    void PopulateDepositHistory(JArray history)
    {
        if (m_DepositHistoryItemPrefab == null || m_DepositHistoryParent == null)
            return;

        // Old rows are destroyed first, so repeated enables do not stack duplicate entries.
        foreach (Transform child in m_DepositHistoryParent)
            Destroy(child.gameObject);

        foreach (var entry in history)
        {
            // Array items that are not objects are skipped without creating a row.
            if (entry is JObject depositEntry)
            {
                DepositHistoryItem itemInstance = Instantiate(m_DepositHistoryItemPrefab, m_DepositHistoryParent);
                itemInstance.SetData(depositEntry);
            }
        }
    }

    public void GetDepositHistory(Action<JArray> onHistoryReceived)
    {
        // A missing key gives an empty id, so the request is still sent with an empty id value.
        string userId = PlayerPrefs.GetString("UserId");
        string url = m_BaseUrl + m_DepositHistory + "?id=" + userId;

        StartCoroutine(GetRequest(url, (json) =>
        {
            ProcessDepositHistoryResponse(json, onHistoryReceived);
        }));
    }

    void ProcessDepositHistoryResponse(string json, Action<JArray> onHistoryReceived)
    {
        Debug.Log($"Deposit History Response: {json}");

        try
        {
            JObject responseObject = JObject.Parse(json);
            // A missing success field counts as false.
            bool success = responseObject["success"]?.Value<bool>() ?? false;

            if (success && responseObject["data"] is JArray historyArray)
            {
                onHistoryReceived?.Invoke(historyArray);
                return;
            }

            // A failed or malformed reply still calls back with an empty array, which clears the
            // displayed list.
            onHistoryReceived?.Invoke(new JArray());
        }
        catch (Exception e)
        {
            Debug.LogError("Error parsing Deposit History response: " + e.Message);
            onHistoryReceived?.Invoke(new JArray());
        }
    }
  
   IEnumerator GetRequest(string url, Action<string> callback)
    {
        using (UnityWebRequest request = UnityWebRequest.Get(url))
        {
            yield return request.SendWebRequest();

            // On a network error only a log is written and the callback never runs, so the
            // previous rows stay on screen.
            if (request.result == UnityWebRequest.Result.Success)
                callback?.Invoke(request.downloadHandler.text);
            else
                Debug.LogError("GET Error: " + request.error);
        }
    }
}
