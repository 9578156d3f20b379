/*
 * Loads the stored user's withdraw history each time the object is enabled and rebuilds a list of
 * row prefabs from it. OnEnable calls GetWithdrawHistory, whose GET coroutine hands the raw body
 * to ProcessWithdrawHistoryResponse; that turns it into a JArray and passes it to
 * OnWithdrawHistoryReceived, which clears the parent and spawns one WithdrawHistoryItem per entry.
 * Failure paths in this class pass an empty array, so old rows are removed and none are added.
 */
using System.Collections;
using Newtonsoft.Json.Linq;
using UnityEngine.Networking;
using UnityEngine;
using System;

public class WithdrawHistoryManager : MonoBehaviour
{
    [Header("Withdraw History URL")]
    private ApiConfig apiConfig;

    /// <summary>
    /// Filled from ApiConfig in Awake, which Unity runs before OnEnable on the same object, so the
    /// first request already has the base URL; without the resource it keeps its Inspector value.
    /// </summary>
    public string m_BaseUrl;
    string m_WithdrawHistory = "/withdraw/history";

    [Header("Withdraw History List")]
    public WithdrawHistoryItem m_WithdrawHistoryItemPrefab;
    public Transform m_WithdrawHistoryParent;

    void Awake()
    {
        apiConfig = Resources.Load<ApiConfig>("ApiConfig");
        if (apiConfig == null)
        {
            Debug.LogError("ApiConfig not found in Resources");
            return;
        }

        m_BaseUrl = apiConfig.baseUrl;
        Debug.Log("Base URL set to: " + m_BaseUrl);
    }

    void OnEnable()
    {
        GetWithdrawHistory(OnWithdrawHistoryReceived);
    }

    void OnWithdrawHistoryReceived(JArray history)
    {
        if (history == null)
        {
            Debug.LogWarning("Withdraw History is null.");
            return;
        }

        Debug.Log($"Withdraw History Loaded: {history.Count} entries");

        PopulateWithdrawHistory(history);
    }

    void PopulateWithdrawHistory(JArray history)
    {
        if (m_WithdrawHistoryItemPrefab == null)
        {
            Debug.LogError("Withdraw History Item Prefab is not assigned.");
            return;
        }

        if (m_WithdrawHistoryParent == null)
        {
            Debug.LogError("Withdraw History Parent is not assigned.");
            return;
        }

        // Destroy is deferred to the end of the frame, so this child loop is not disturbed and the
        // old rows vanish in the same frame the new ones appear.
        foreach (Transform child in m_WithdrawHistoryParent)
        {
            Destroy(child.gameObject);
        }

        foreach (JToken token in history)
        {
            // Tokens that are not objects, such as numbers or nested arrays, are skipped and get
            // no row.
            JObject entry = token as JObject;

            if (entry != null)
            {
                WithdrawHistoryItem newItem = Instantiate(m_WithdrawHistoryItemPrefab, m_WithdrawHistoryParent);
                newItem.SetData(entry);
            }
        }
    }

    public void GetWithdrawHistory(Action<JArray> onHistoryReceived)
    {
        string userId = PlayerPrefs.GetString("UserId", "");

        if (string.IsNullOrEmpty(userId))
        {
            Debug.LogError("UserId not found in PlayerPrefs.");

            // With no stored user no request is made, and the callback still runs once with an
            // empty array.
            onHistoryReceived?.Invoke(new JArray());
            return;
        }

        // The user ID is URL-escaped before it is appended as the id query parameter.
        string url = m_BaseUrl + m_WithdrawHistory + "?id=" + UnityWebRequest.EscapeURL(userId);
        Debug.Log("Get Withdraw History URL: " + url);
        StartCoroutine(GetRequest(url, (json) =>
        {
            ProcessWithdrawHistoryResponse(json, onHistoryReceived);
        }));
    }

    private void ProcessWithdrawHistoryResponse(string json, Action<JArray> onHistoryReceived)
    {
        Debug.Log("Withdraw History Response: " + json);

        try
        {
            JObject response = JObject.Parse(json);
            // A missing success key counts as false.
            bool success = response["success"]?.Value<bool>() ?? false;

            if (success)
            {
                JArray data = response["data"] as JArray;

                if (data != null)
                {
                    Debug.Log($"Withdraw History API returned {data.Count} records.");

                    onHistoryReceived?.Invoke(data);
                }
                else
                {
                    Debug.LogWarning("Withdraw History API success = true but data is missing or is not an array.");
                    onHistoryReceived?.Invoke(new JArray());
                }
            }
            else
            {
                Debug.LogWarning("Withdraw History API returned success = false.");
                onHistoryReceived?.Invoke(new JArray());
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("Error parsing Withdraw History response: " + ex.Message);
            onHistoryReceived?.Invoke(new JArray());
        }
    }
    /// <summary>
    /// On any failure, HTTP error status codes included, the callback receives null;
    /// ProcessWithdrawHistoryResponse then fails to parse it and falls back to an empty array.
    /// </summary>
    IEnumerator GetRequest(string url, Action<string> callback)
    {
        using (UnityWebRequest request = UnityWebRequest.Get(url))
        {
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                Debug.Log($"GET Withdraw History Success: {request.responseCode}");
                callback?.Invoke(request.downloadHandler.text);
            }
            else
            {
                Debug.LogError($"GET Withdraw History Error: {request.error}");
                Debug.LogError($"Response Code: {request.responseCode}");

                if (request.downloadHandler != null)
                {
                    Debug.LogError($"Server Response: {request.downloadHandler.text}");
                }

                callback?.Invoke(null);
            }
        }
    }
}
