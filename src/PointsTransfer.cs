/*
 * Collects a receiver id, PIN and amount, then posts them as JSON, together with the stored UserId
 * and the session password, to the transfer endpoint built from ApiConfig. OnEnable resets and
 * configures the three fields each time the panel is shown, and Update cycles keyboard focus
 * through them with Tab. A successful response shows the server's message, refreshes the balance
 * through mainMenuManager and clears the fields.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using TMPro;
using System.Text.RegularExpressions;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

public class PointsTransfer : MonoBehaviour
{
    [Header("Input Fields")]
    public TMP_InputField receiverIdInput;
    public TMP_InputField pinInput;
    public TMP_InputField amountInput;

    [Header("UI Elements")]
    public TMP_Text messageText;

    private string m_Transfer = "/transfer";

    private ApiConfig apiConfig;
    /// <summary>
    /// Full endpoint URL: Awake sets it to ApiConfig's base URL with /transfer appended, and leaves
    /// it unchanged if the resource is missing.
    /// </summary>
    public string transferUrl;

    /// <summary>
    /// Only chooses the PIN mask character: • when set, * otherwise.
    /// </summary>
    public bool isExeBuild;
    public MainMenuManager mainMenuManager;

    private TMP_InputField[] inputs;
    private int currentIndex = 0;




    void Awake()
    {
        apiConfig = Resources.Load<ApiConfig>("ApiConfig");

        if (apiConfig == null)
        {
            Debug.LogError("ApiConfig not found in Resources");
            return;
        }

        transferUrl = apiConfig.baseUrl;
        transferUrl += m_Transfer;

        Debug.Log("Transfer URL set to: " + transferUrl);
    }


    /// <summary>
    /// Runs on every enable, so the fields and message are blank and focus returns to the receiver
    /// id each time the panel opens. The listener is removed before being added, so repeated
    /// enables do not stack the handler. The receiver id ends up Alphanumeric with an 8-character
    /// limit, because the last contentType assignment wins.
    /// </summary>
    private void OnEnable()
    {
        receiverIdInput.contentType = TMP_InputField.ContentType.IntegerNumber;
        if (isExeBuild)
        {
            pinInput.contentType = TMP_InputField.ContentType.Password;
            pinInput.inputType = TMP_InputField.InputType.Password;
            pinInput.asteriskChar = '•';
        }

        else
        {
            pinInput.contentType = TMP_InputField.ContentType.Password;
            pinInput.inputType = TMP_InputField.InputType.Password;
            pinInput.asteriskChar = '*';
        }


        pinInput.keyboardType = TouchScreenKeyboardType.NumberPad;
        amountInput.contentType = TMP_InputField.ContentType.IntegerNumber;

        receiverIdInput.text = "";
        pinInput.text = "";
        amountInput.text = "";
        messageText.text = "";

        amountInput.onValueChanged.RemoveAllListeners();
        amountInput.onValueChanged.AddListener(OnAmountValueChanged);

        inputs = new TMP_InputField[] { receiverIdInput, pinInput, amountInput };
        currentIndex = 0;
        FocusInput(currentIndex);

        receiverIdInput.characterLimit = 8;

        receiverIdInput.contentType = TMP_InputField.ContentType.Alphanumeric;

    }

    /// <summary>
    /// Strips every non-digit from the amount; for example, 12a5 becomes 125. Setting the text
    /// fires this handler again, which then finds nothing left to change.
    /// </summary>
    private void OnAmountValueChanged(string value)
    {
        string filtered = Regex.Replace(value, "[^0-9]", "");
        if (filtered != value)
        {
            amountInput.text = filtered;
        }
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            // Wraps around the three inputs: from the amount field at index 2, focus returns to
            // index 0.
            currentIndex = (currentIndex + 1) % inputs.Length;
            FocusInput(currentIndex);
        }
    }

    private void FocusInput(int index)
    {
        inputs[index].ActivateInputField();
        inputs[index].Select();
    }


    /// <summary>
    /// Only checks that the three fields are non-empty after trimming. The stored UserId and the
    /// session password are passed on as they are.
    /// </summary>
    public void OnTransferClicked()
    {


        print("Transfer button clicked-Trasfer ho rha haii");
        string receiverId = receiverIdInput.text.Trim();
        string pin = pinInput.text.Trim();
        string amount = amountInput.text.Trim();
        string id = PlayerPrefs.GetString("UserId", "");
        string password = UserLoginManager.SessionPassword;

        if (string.IsNullOrEmpty(receiverId) || string.IsNullOrEmpty(pin) || string.IsNullOrEmpty(amount))
        {
            ShowMessage("Please fill all fields.");
            return;
        }

        StartCoroutine(TransferPoints(receiverId, id, amount, pin, password));
    }

    private IEnumerator TransferPoints(string receiverId, string id, string amount, string pin, string password)
    {
        // The GK prefix is added here, so the field holds only the rest of the id; for example,
        // input 12345 is sent as GK12345. The anonymous object's member names become the JSON
        // keys.
        var requestData = new
        {
            receiverId = "GK" + receiverId,
            id,
            amount,
            pin,
            password
        };

        string json = JsonConvert.SerializeObject(requestData);
        Debug.LogError("Sending Transfer Request to: " + transferUrl);

        using UnityWebRequest request = new UnityWebRequest(transferUrl, "POST");

        byte[] bodyRaw = System.Text.Encoding.UTF8.GetBytes(json);
        request.uploadHandler = new UploadHandlerRaw(bodyRaw);
        request.downloadHandler = new DownloadHandlerBuffer();

        request.SetRequestHeader("Content-Type", "application/json");

        yield return request.SendWebRequest();

        Debug.Log("Transfer response: " + request.downloadHandler.text);

        if (request.result == UnityWebRequest.Result.Success)
        {
            string responseJson = request.downloadHandler.text;

            JObject response = JObject.Parse(responseJson);
            // A success response without a message field shows the fallback text instead.
            string message = response["message"]?.ToString() ?? "Transfer Succesfull!";

            ShowMessage(message);


            mainMenuManager.UpdateUserBalance();
            Debug.Log("Transfer response: " + responseJson);

            // Clear input fields after success
            receiverIdInput.text = "";
            pinInput.text = "";
            amountInput.text = "";
        }
        else
        {
            ShowMessage("Transfer failed. Please try again.");
            Debug.LogError("Transfer request error: " + request.error);
        }

    }





    /// <summary>
    /// Does nothing when no message text is assigned.
    /// </summary>
    private void ShowMessage(string message)
    {
        if (messageText != null)
        {
            messageText.text = message;
        }
    }
}
