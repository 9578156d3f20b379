/*
 * Handles the withdraw form: it checks the contact and UPI fields, posts a JSON withdraw request
 * for the stored user and admin, and reports the outcome in a message box that blinks, fades in,
 * stays, then fades out. Awake takes the base URL from ApiConfig, Start wires the submit button
 * and hides the box, and disabling the object clears the inputs. It also offers a withdraw history
 * fetch that hands a JArray to the caller's callback, with an empty array on every failure.
 */
using System.Collections;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using System;

public class WithdrawManager : MonoBehaviour
{
    [Header("Withdraw Request")]
    public Button submitWithdrawButton;
    public TMP_InputField m_ContactNoInput;
    public TMP_InputField m_UpiIdInput;
    public TMP_InputField m_PointsInput;

    [Header("Message Box")]
    public GameObject messageBox;
    /// <summary>
    /// Taken from the message box in Start, or added there when absent; while it is null
    /// ShowMessage updates only the text.
    /// </summary>
    private CanvasGroup messageBoxCanvasGroup;
    public TMP_Text messageText;
    public float messageFadeDuration = 0.2f;
    public float messageDisplayDuration = 3f;
    public int messageBlinkCount = 2;
    public float messageBlinkInterval = 0.2f;

    /// <summary>
    /// Holds the running message animation so a new message can stop it before starting over.
    /// </summary>
    private Coroutine messageBoxCoroutine;

    [Header("Withdraw URLs")]
    private ApiConfig apiConfig;
    public string m_BaseUrl;
    string m_Withdraw = "/withdraw";
    string m_WithdrawHistory = "/withdraw/history";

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
    void Start()
    {
        if (submitWithdrawButton != null)
        {
            submitWithdrawButton.onClick.AddListener(OnSubmitWithdrawClicked);
        }

        if (messageBox != null)
        {
            messageBoxCanvasGroup = messageBox.GetComponent<CanvasGroup>();
            // Starting at alpha 0 and inactive keeps the box hidden until the first message.
            if (messageBoxCanvasGroup == null)
                messageBoxCanvasGroup = messageBox.AddComponent<CanvasGroup>();

            messageBoxCanvasGroup.alpha = 0f;
            messageBox.SetActive(false);
        }
    }

    /// <summary>
    /// Inputs are emptied whenever the object is disabled, so reopening it shows a blank form.
    /// </summary>
    void OnDisable()
    {
        ClearForm();
    }

    void ClearForm()
    {
        if (m_ContactNoInput != null) m_ContactNoInput.text = "";
        if (m_UpiIdInput != null) m_UpiIdInput.text = "";
        if (m_PointsInput != null) m_PointsInput.text = "";
    }

    void OnSubmitWithdrawClicked()
    {
        if (NetworkConnectivity.Instance == null || !NetworkConnectivity.Instance.IsInternetAvailable())
        {
            ShowMessage("Could Not Connect To Server");
            return;
        }
        string contactNo = m_ContactNoInput != null ? m_ContactNoInput.text.Trim() : "";
        string upiId = m_UpiIdInput != null ? m_UpiIdInput.text.Trim() : "";
        string points = m_PointsInput != null ? m_PointsInput.text.Trim() : "";

        // Either a UPI ID or a contact number is enough; points are not checked here and go to the
        // server as the trimmed text, possibly empty.
        if (string.IsNullOrEmpty(upiId) && string.IsNullOrEmpty(contactNo))
        {
            ShowMessage("Please provide either a UPI ID or contact number.");
            return;
        }


        SubmitWithdraw(contactNo, upiId, points);
    }

    public void SubmitWithdraw(string contactNo, string upiId, string points)
    {
        // Missing PlayerPrefs keys read as empty strings, and those are sent as they are.
        string userId = PlayerPrefs.GetString("UserId");
        string adminId = PlayerPrefs.GetString("AdminId");

        StartCoroutine(SubmitWithdrawRequest(userId, adminId, contactNo, upiId, points));
    }

    IEnumerator SubmitWithdrawRequest(string userId, string adminId, string contactNo, string upiId, string points)
    {
        // The anonymous type serializes to a JSON object whose property names match these variable
        // names, all with string values.
        var body = new
        {
            userId,
            adminId,
            contactNo,
            upiId,
            points
        };

        string jsonString = JsonConvert.SerializeObject(body);
        string url = m_BaseUrl + m_Withdraw;
        Debug.Log("Withdraw Request URL: " + url + " | BODY: " + jsonString);

        using (UnityWebRequest request = new UnityWebRequest(url, "POST"))
        {
            byte[] jsonToSend = Encoding.UTF8.GetBytes(jsonString);
            request.uploadHandler = new UploadHandlerRaw(jsonToSend);
            request.downloadHandler = new DownloadHandlerBuffer();
            request.SetRequestHeader("Content-Type", "application/json");

            // HTTP error status codes also land in the else branch below, so the user sees the
            // connection message rather than any server message.
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                string response = request.downloadHandler.text;
                Debug.Log("Withdraw Response: " + response);

                JObject json = null;
                try
                {
                    json = JObject.Parse(response);
                }
                catch (Exception ex)
                {
                    Debug.LogError("Error parsing Withdraw response: " + ex.Message);
                }

                // A body that failed to parse leaves json null, which reads as not successful and
                // shows the default failure text.
                bool success = json?["success"]?.Value<bool>() ?? false;

                if (success)
                {
                    // Only a successful response clears the form; a failure keeps the entered
                    // values for another try.
                    ShowMessage(json["message"]?.ToString() ?? "Withdraw request submitted.");
                    ClearForm();
                }
                else
                {
                    ShowMessage(json?["message"]?.ToString() ?? "Withdraw request failed. Try again.");
                }
            }
            else
            {
                Debug.LogError("Withdraw request error: " + request.error);
                ShowMessage("Could Not Connect To Server");
            }
        }
    }



    public void GetWithdrawHistory(Action<JArray> onHistoryReceived)
    {
        string userId = PlayerPrefs.GetString("UserId");

        // A failed request passes null to the callback below, which makes the parse throw and ends
        // in an empty array.
        string url = m_BaseUrl + m_WithdrawHistory + "?id=" + userId;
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
            bool success = response["success"]?.Value<bool>() ?? false;

            if (success)
            {
                JArray data = response["data"] as JArray;
                if (data != null)
                {
                    onHistoryReceived?.Invoke(data);
                    return;
                }
            }

            // Success false, or a data value that is missing or not an array, falls through to an
            // empty array.
            onHistoryReceived?.Invoke(new JArray());
        }
        catch (Exception ex)
        {
            Debug.LogError("Error parsing Withdraw History response: " + ex.Message);
            onHistoryReceived?.Invoke(new JArray());
        }
    }
    IEnumerator GetRequest(string url, Action<string> callback)
    {
        using (UnityWebRequest request = UnityWebRequest.Get(url))
        {
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                callback?.Invoke(request.downloadHandler.text);
            }
            else
            {
                Debug.LogError("GET Error: " + request.error);
                callback?.Invoke(null);
            }
        }
    }

    void ShowMessage(string message)
    {
        if (messageText != null)
        {
            messageText.text = message;
        }

        Debug.Log(message);

        if (messageBox != null && messageBoxCanvasGroup != null)
        {
            // Stopping the old routine midway leaves alpha where it was; the new routine sets it
            // again from its first blink.
            if (messageBoxCoroutine != null)
                StopCoroutine(messageBoxCoroutine);
            messageBoxCoroutine = StartCoroutine(ShowMessageBoxRoutine());
        }
    }

    IEnumerator ShowMessageBoxRoutine()
    {
        messageBox.SetActive(true);

        // With the defaults, two blinks of 0.2 s on and 0.2 s off take 0.8 s, then a 0.2 s fade
        // in, a 3 s hold and a 0.2 s fade out, about 4.2 s in all; these waits and Fade use scaled
        // time, so they stall while Time.timeScale is 0.
        for (int i = 0; i < messageBlinkCount; i++)
        {
            messageBoxCanvasGroup.alpha = 1f;
            yield return new WaitForSeconds(messageBlinkInterval);
            messageBoxCanvasGroup.alpha = 0f;
            yield return new WaitForSeconds(messageBlinkInterval);
        }

        yield return Fade(messageBoxCanvasGroup, 0f, 1f, messageFadeDuration);

        yield return new WaitForSeconds(messageDisplayDuration);

        yield return Fade(messageBoxCanvasGroup, 1f, 0f, messageFadeDuration);
        messageBox.SetActive(false);

        if (messageText != null)
        {
            messageText.text = "";
        }
        // Clearing the handle at the end marks that no message animation is running.
        messageBoxCoroutine = null;
    }


    /// <summary>
    /// Steps alpha from from to to over duration seconds, one step per frame; for 0.2 s at 0.05 s
    /// per frame alpha goes 0.25, 0.5, 0.75, 1. A duration of zero or less skips the loop, and the
    /// final assignment puts alpha exactly at to.
    /// </summary>
    IEnumerator Fade(CanvasGroup canvasGroup, float from, float to, float duration)
    {
        float elapsed = 0f;
        canvasGroup.alpha = from;

        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            canvasGroup.alpha = Mathf.Lerp(from, to, elapsed / duration);
            yield return null;
        }

        canvasGroup.alpha = to;
    }
}
