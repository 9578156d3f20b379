using System;
using System.Collections;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using TMPro;

public class DepositManager : MonoBehaviour
{
    [Header("Deposit QR")]
    public RawImage qrImage;
    public TMP_Text upiIdText;
    public Button downloadQrButton;
    private Texture2D qrTexture;

    [Header("Deposit Request")]
    public Button submitDepositButton;
    public TMP_InputField m_DepositUTRInput;
    public TMP_InputField m_DepositAmountInput;
    public TMP_InputField m_DepositMobileInput;

    [Header("Message Box")]
    public GameObject messageBox;
    private CanvasGroup messageBoxCanvasGroup;
    public TMP_Text messageText;
    private Coroutine messageBoxCoroutine;
    public float messageFadeDuration = 0.2f;
    public float messageDisplayDuration = 3f;
    public int messageBlinkCount = 2;
    public float messageBlinkInterval = 0.2f;

    private string m_DepositQr = "/deposit/qr";
    private string m_Deposit = "/deposit";
    [Header("Deposit URLs")]
    private ApiConfig apiConfig;
    public string m_BaseUrl;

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
        if (submitDepositButton != null)
        {
            submitDepositButton.onClick.AddListener(OnSubmitDepositClicked);
        }

        if (downloadQrButton != null)
        {
            downloadQrButton.onClick.AddListener(OnDownloadQrClicked);
        }

        if (messageBox != null)
        {
            // A CanvasGroup is added if missing because the blink and fade routines drive its
            // alpha.
            messageBoxCanvasGroup = messageBox.GetComponent<CanvasGroup>();
            if (messageBoxCanvasGroup == null)
            {
                messageBoxCanvasGroup = messageBox.AddComponent<CanvasGroup>();
            }
            // Starting hidden with alpha 0 lets the first message begin from an invisible box.
            messageBoxCanvasGroup.alpha = 0f;
            messageBox.SetActive(false);
        }

        // Runs in Start, after Awake has set m_BaseUrl; if ApiConfig was missing the URL is only
        // the relative path.
        GetDepositQr();
    }

    void OnDisable()
    {
        // Clears typed inputs whenever the screen is hidden, so a reopened form starts empty.
        ClearForm();
    }

    private void ClearForm()
    {
        if (m_DepositAmountInput != null)
        {
            m_DepositAmountInput.text = "";
        }

        if (m_DepositUTRInput != null)
        {
            m_DepositUTRInput.text = "";
        }

        if (m_DepositMobileInput != null)
        {
            m_DepositMobileInput.text = "";
        }
    }

    public void GetDepositQr()
    {
        string url = m_BaseUrl + m_DepositQr;
        // An empty AdminId omits the query string entirely rather than sending an empty value.
        string adminId = PlayerPrefs.GetString("AdminId");

        if (!string.IsNullOrEmpty(adminId))
        {
            url += "?adminId=" + adminId;
        }

        StartCoroutine(GetRequest(url, ProcessDepositQrResponse));
    }

    private void ProcessDepositQrResponse(string json)
    {
        try
        {
            JObject res = JObject.Parse(json);
            // Value<bool> throws if "success" is present but not convertible to bool; the catch
            // below only logs it, so the player sees nothing.
            if (res["success"]?.Value<bool>() == true)
            {
                var data = res["data"];
                string qrImagePath = data?["qrImage"]?.ToString();
                string upiId = data?["upiId"]?.ToString();

                if (upiIdText != null)
                {
                    upiIdText.text = upiId ?? "";
                }

                if (!string.IsNullOrEmpty(qrImagePath) && qrImage != null)
                {
                    StartCoroutine(LoadQrImage(qrImagePath));
                }
            }
            else
            {
                // Shown only when the server answers success false; network failures in GetRequest
                // are logged without a message.
                ShowMessage(res["message"]?.ToString() ?? "Unable to fetch deposit QR.");
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("Error parsing Deposit QR response: " + ex.Message);
        }
    }

    private IEnumerator LoadQrImage(string qrImagePath)
    {
        // Throws UriFormatException if m_BaseUrl is empty or relative, which happens when Awake
        // found no ApiConfig.
        Uri baseUri = new Uri(m_BaseUrl);
        string baseRoot = baseUri.Scheme + "://" + baseUri.Authority;

        string url = qrImagePath.StartsWith("http") ? qrImagePath : baseRoot + qrImagePath;

        using (UnityWebRequest request = UnityWebRequestTexture.GetTexture(url))
        {
            // The using block disposes the request but not the downloaded texture; qrTexture and
            // qrImage keep the reference, so each reload allocates a new Texture2D.
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                Texture2D tex = DownloadHandlerTexture.GetContent(request);
                qrImage.texture = tex;
                qrTexture = tex;
            }
            else
            {
                Debug.LogError("QR image download error: " + request.error);
            }
        }
    }

    private void OnDownloadQrClicked()
    {
        if (qrTexture == null)
        {
            ShowMessage("QR code not available yet.");
            return;
        }

        ShowMessage("QR download is only supported on Android.");
    }

    private void OnSubmitDepositClicked()
    {
        if (NetworkConnectivity.Instance == null || !NetworkConnectivity.Instance.IsInternetAvailable())
        {
            ShowMessage("Could Not Connect To Server");
            return;
        }

        string amountStr = m_DepositAmountInput != null ? m_DepositAmountInput.text.Trim() : "";
        string utrStr = m_DepositUTRInput != null ? m_DepositUTRInput.text.Trim() : "";
        string mobileStr = m_DepositMobileInput != null ? m_DepositMobileInput.text.Trim() : "";

        // int.TryParse rejects decimals and values above int.MaxValue, so "100.50" and overflowing
        // amounts both show the invalid-amount message.
        if (string.IsNullOrEmpty(amountStr) || !int.TryParse(amountStr, out int amount) || amount <= 0)
        {
            ShowMessage("Please enter a valid deposit amount.");
            return;
        }

        if (string.IsNullOrEmpty(utrStr))
        {
            ShowMessage("Please enter a valid UTR number.");
            return;
        }

        // Length is checked before parsing, so "+123456789" or "-123456789" still pass as ten
        // characters; the parsed value is discarded and the trimmed string is sent.
        if (string.IsNullOrEmpty(mobileStr) || mobileStr.Length != 10 || !long.TryParse(mobileStr, out long mobiles))
        {
            ShowMessage("Please enter a valid 10 digit mobile number.");
            return;
        }

        SubmitDeposit(amount, utrStr, mobileStr);
    }

    public void SubmitDeposit(int amount, string utrno, string mobile)
    {
        // Missing keys come back as empty strings and are sent as such; nothing here checks them.
        string userId = PlayerPrefs.GetString("UserId");
        string adminId = PlayerPrefs.GetString("AdminId");
        StartCoroutine(SubmitDepositRequest(userId, adminId, amount, utrno, mobile));
    }

    private IEnumerator SubmitDepositRequest(string userId, string adminId, int amount, string utrno, string mobile)
    {
        var payload = new
        {
            userId = userId,
            adminId = adminId,
            amount = amount,
            utrno = utrno,
            mobile = mobile
        };

        string jsonData = JsonConvert.SerializeObject(payload);
        string url = m_BaseUrl + m_Deposit;

        Debug.Log("Deposit Request URL: " + url + " | BODY: " + jsonData);

        using (UnityWebRequest request = new UnityWebRequest(url, "POST"))
        {
            byte[] bodyRaw = System.Text.Encoding.UTF8.GetBytes(jsonData);
            request.uploadHandler = new UploadHandlerRaw(bodyRaw);
            request.downloadHandler = new DownloadHandlerBuffer();
            request.SetRequestHeader("Content-Type", "application/json");

            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                string response = request.downloadHandler.text;
                Debug.Log("Deposit Response: " + response);

                // Parse runs outside any try, so a non-JSON success body throws inside the
                // coroutine, ending it without a message and without clearing the form.
                JObject res = JObject.Parse(response);
                if (res["success"]?.Value<bool>() == true)
                {
                    ShowMessage(res["message"]?.ToString() ?? "Deposit request submitted. Waiting for admin approval.");
                    // The form is cleared only on a successful response, so a failed request keeps
                    // the player's entries for retry.
                    ClearForm();
                }
                else
                {
                    ShowMessage(res["message"]?.ToString() ?? "Deposit request failed. Try again.");
                }
            }
            else
            {
                Debug.LogError("Deposit request error: " + request.error);
                ShowMessage("Could Not Connect To Server");
            }
        }
    }

    private IEnumerator GetRequest(string url, Action<string> callback)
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
            }
        }
    }

    private void ShowMessage(string message)
    {
        if (messageText != null)
        {
            messageText.text = message;
        }

        Debug.Log(message);

        if (messageBox != null && messageBoxCanvasGroup != null)
        {
            // Restarting replaces a running blink or fade, so the newest message always gets the
            // full sequence instead of overlapping animations.
            if (messageBoxCoroutine != null)
            {
                StopCoroutine(messageBoxCoroutine);
            }
            messageBoxCoroutine = StartCoroutine(ShowMessageBoxRoutine());
        }
    }

    /// <summary>
    /// Blinks messageBlinkCount times, then fades in, holds and fades out; with defaults that is
    /// 2×0.4 + 0.2 + 3 + 0.2 = 4.2 seconds.
    /// </summary>
    private IEnumerator ShowMessageBoxRoutine()
    {
        messageBox.SetActive(true);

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

        messageBoxCoroutine = null;
    }

    private IEnumerator Fade(CanvasGroup canvasGroup, float from, float to, float duration)
    {
        float elapsed = 0f;
        canvasGroup.alpha = from;

        // With duration zero or less the loop never runs and the final assignment snaps straight
        // to the target alpha.
        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            // Lerp clamps the ratio to 1, so the last frame overshooting elapsed past duration
            // cannot push alpha beyond the target.
            canvasGroup.alpha = Mathf.Lerp(from, to, elapsed / duration);
            yield return null;
        }

        canvasGroup.alpha = to;
    }
}
