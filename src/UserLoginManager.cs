/*
 * Runs a login screen that reads a username and password from whichever input setup is active,
 * posts them as JSON to the configured server, and on success stores the returned ids and game
 * list in PlayerPrefs before loading the next scene. Awake must run before Start, because every
 * request URL is built from m_BaseUrl, which Awake copies from the ApiConfig asset. PlayerPrefs is
 * the shared state. Start reads a mismatch flag and a stored UserId to choose between an expiry
 * message and a logout call, and Remember Me keeps credentials there across that logout. Results
 * are reported through a blinking message box.
 */
using System.Collections;
using SELSAVIO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System.Timers;

public class UserLoginManager : MonoBehaviour
{
    /// <summary>
    /// When left unassigned, the login body sends 0 for both lat and lng instead of calling this
    /// service.
    /// </summary>
    public IPLocationService ipLocationService;
    /// <summary>
    /// Scene that StartGame loads after a successful login.
    /// </summary>
    public string loginScreenName;
    /// <summary>
    /// Only affects Start: it styles the desktop password field and wires the contact form. It is
    /// separate from isExe, which decides which fields login reads.
    /// </summary>
    public bool isExeBuild;

    [Header("Custom Keyboard Input Fields Android")]
    public TextMeshProUGUI usernameInput;
    public TextMeshProUGUI passwordInput;

    [Header("Exe Input Fields")]
    public bool isExe = false;
    public TMP_InputField exeUsernameInput;
    public TMP_InputField exePasswordInput;

    [Header("UI Elements")]
    public Button loginButton;
    public Button closeButton;

    [Header("Message Box")]
    public GameObject messageBox;
    /// <summary>
    /// Cached in Start; when messageBox is unassigned it stays null and ShowMessage only changes
    /// the text without blinking.
    /// </summary>
    private CanvasGroup messageBoxCanvasGroup;
    public TMP_Text messageText;

    [Header("Login URL")]
    private ApiConfig apiConfig;
    /// <summary>
    /// Any inspector value is replaced in Awake when the ApiConfig asset loads; otherwise the
    /// inspector value is used as the server root.
    /// </summary>
    public string m_BaseUrl;
    /// <summary>
    /// Both paths are appended directly to m_BaseUrl, so the base URL must not end with a slash to
    /// avoid a double slash.
    /// </summary>
    private string m_Balance = "/getbalance";
    private string m_Login = "/login";

    [Header("Loading UI")]
    public GameObject loadingObject;
    public bool showLoading = false;

    [Header("Combined Input Fields")]
    public bool useCombined = false;
    public TMP_InputField combinedUsernameInput;
    public TMP_InputField combinedPasswordInput;

    [Header("Final Text Preview")]
    public TextMeshProUGUI finalUsernamePreview;
    public TextMeshProUGUI finalPasswordPreview;
    /// <summary>
    /// When false, the password preview shows one dot per character instead of the text.
    /// </summary>
    public bool showPasswordPreview = false;
    /// <summary>
    /// These two flags are re-entry guards: they stop a change copied from the combined field into
    /// the label from being copied back again.
    /// </summary>
    public bool isUpdatingUsername = false;
    public bool isUpdatingPassword = false;

    [Header("Keyboard Manager Reference")]
    public keyboardManager keyboardManagerRef;

    [Header("Remember Me")]
    public Toggle rememberMeToggle;

    public Button m_ExitButton;

    /// <summary>
    /// PlayerPrefs keys for Remember Me; the saved password is stored as the same string that was
    /// sent to the server.
    /// </summary>
    private const string PREF_REMEMBER_ME = "RememberMe";
    private const string PREF_SAVED_USERNAME = "SavedUsername";
    private const string PREF_SAVED_PASSWORD = "SavedPassword";

    [Header("Contact Us")]
    public GameObject m_ContactUsPanel;
    public Button m_ContactUs;
    public GameObject m_ContactUsUnClicked;
    public GameObject m_ContactUsClicked;
    public Button m_Submit;
    public Button m_ContactClose;
    public TMP_InputField m_FullName;
    public TMP_InputField m_MobileNo;
    public TMP_InputField m_Email;
    public TMP_InputField m_Message;
    public TextMeshProUGUI m_ResponseBox;

    public KeyboardManager m_passwordKeyboardManager;

    /// <summary>
    /// How long the login button stays non-interactable after a successful login.
    /// </summary>
    private const float LoginButtonCooldownSeconds = 3f;
    private Coroutine loginButtonCooldownCoroutine;

    /// <summary>
    /// Holds the password of the last successful login for the rest of the process; it is not
    /// written to PlayerPrefs.
    /// </summary>
    public static string SessionPassword { get; private set; } = "";

    private void Awake()
    {
        // Resources.Load returns null when no asset named ApiConfig exists under a Resources
        // folder, in which case m_BaseUrl keeps its inspector value.
        apiConfig = Resources.Load<ApiConfig>("ApiConfig");

        if (apiConfig == null)
        {
            Debug.LogError("ApiConfig not found in Resources");
        }
        else
        {
            m_BaseUrl = apiConfig.baseUrl;

            Debug.Log("Base URL set to: " + m_BaseUrl);
        }

        PlayerPrefs.Save();
    }

    private void Start()
    {
        // The loading overlay runs as a coroutine, so the rest of Start continues while it is
        // shown for one second.
        if (showLoading)
        {
            ShowLoadingAndStartGame();
        }
        if (isExeBuild)
        {
            // Custom content type with Password input type masks the text with the bullet
            // character; ForceLabelUpdate redraws the field so the mask applies to text already
            // present.
            exePasswordInput.contentType = TMP_InputField.ContentType.Custom;
            exePasswordInput.inputType = TMP_InputField.InputType.Password;
            exePasswordInput.asteriskChar = '•';
            exePasswordInput.richText = false;
            exePasswordInput.lineType = TMP_InputField.LineType.SingleLine;
            exePasswordInput.ForceLabelUpdate();

            // IntegerNumber still accepts a leading minus sign, so ValidateMobileInput strips
            // every non-digit; together with the 10-character limit this matches the 10-digit
            // check in ValidateForm.
            m_MobileNo.contentType = TMP_InputField.ContentType.IntegerNumber;
            m_MobileNo.characterLimit = 10;
            m_MobileNo.onValueChanged.AddListener(ValidateMobileInput);
            m_ContactUsPanel.SetActive(false);
            // Opening the panel activates both button visuals; only the close handler or
            // ResetContactClciked hides the clicked one again.
            m_ContactUs.onClick.AddListener(() =>
            {
                m_ContactUsClicked.SetActive(true);
                m_ContactUsUnClicked.SetActive(true);
                m_ContactUsPanel.SetActive(true);
            });

            
            // Closing clears the four form fields so the next opening starts empty; the response
            // box keeps its last text.
            m_ContactClose.onClick.AddListener(() =>
            {
                m_ContactUsClicked.SetActive(false);
                m_ContactUsUnClicked.SetActive(true);
                m_ContactUsPanel.SetActive(false);
                m_FullName.text = "";
                m_MobileNo.text = "";
                m_Email.text = "";
                m_Message.text = "";
            });

            // When every field passes, the response box gets this fixed message; when a check
            // fails, ValidateForm has already written that field's error there.
            m_Submit.onClick.AddListener(() =>
            {
                Debug.Log("Submit Contact Us Form");
                if (ValidateForm())
                {
                    m_ResponseBox.text = "Mail is not Sent please try again later.";
                }
            });
        }
        Application.targetFrameRate = 60;
        loginButton.onClick.AddListener(OnLoginClicked);
        // Quitting goes through a coroutine so the close button and the Escape key share the same
        // path.
        closeButton.onClick.AddListener(() => StartCoroutine(CloseGame()));

        if (messageBox != null)
        {
            // The message box needs a CanvasGroup component; alpha 0 keeps it hidden until the
            // first message blinks it in.
            messageBoxCanvasGroup = messageBox.GetComponent<CanvasGroup>();
            messageBoxCanvasGroup.alpha = 0;
        }
        // Starts the "Please Now Login" blink, which uses messageBoxCanvasGroup directly and so
        // expects the message box to be assigned.
        StartCoroutine(ShowInitialMessage());
        PrintSavedGames();
        // Remember Me is loaded before HandleLogout runs, and HandleLogout restores the Remember
        // Me keys after wiping PlayerPrefs, so the filled-in credentials stay valid across the
        // logout.
        SetupRememberMe();
        // A flag value of 1 shows EXPIRED and skips the logout request; this file only ever writes
        // 0 to it, after a successful login.
        if (PlayerPrefs.HasKey("DeviceMismatchFlag") && PlayerPrefs.GetInt("DeviceMismatchFlag") == 1)
        {
            ShowMessage("EXPIRED");
            Debug.LogError("MESSGAE device mismatch detected");
        }
        else
        {
            Debug.LogError("No device mismatch detected, proceeding with logout if needed.");
            StartCoroutine(HandleLogout());
        }
        if (isExe)
        {
            SetupExeInputValidation();
        }
        if (useCombined)
        {
            SetupRealTimeSync();
            SetupPasswordMasking();
            SetupFinalPreview();
        }
        m_ExitButton.onClick.AddListener(() =>
        {
            Application.Quit();
        });
    }

    /// <summary>
    /// On first run the key is missing and Remember Me defaults to on; for example, a fresh install
    /// shows the toggle checked and tries to load credentials, which are empty, so
    /// LoadSavedCredentials returns early.
    /// </summary>
    private void SetupRememberMe()
    {
        if (!PlayerPrefs.HasKey(PREF_REMEMBER_ME))
        {
            PlayerPrefs.SetInt(PREF_REMEMBER_ME, 1);
            PlayerPrefs.Save();
        }

        bool rememberMeEnabled = PlayerPrefs.GetInt(PREF_REMEMBER_ME) == 1;

        if (rememberMeToggle != null)
        {
            // isOn is set before the listener is added, so restoring the stored state does not
            // call OnRememberMeToggleChanged and cannot clear the saved credentials.
            rememberMeToggle.isOn = rememberMeEnabled;
            rememberMeToggle.onValueChanged.AddListener(OnRememberMeToggleChanged);
        }

        if (rememberMeEnabled)
        {
            LoadSavedCredentials();
        }
    }

    /// <summary>
    /// Turning the toggle off deletes the saved credentials at once. Turning it on saves nothing
    /// until the next successful login calls SaveCredentials.
    /// </summary>
    private void OnRememberMeToggleChanged(bool isOn)
    {
        PlayerPrefs.SetInt(PREF_REMEMBER_ME, isOn ? 1 : 0);

        if (!isOn)
        {
            ClearSavedCredentials();
        }

        PlayerPrefs.Save();
        Debug.Log($"Remember Me toggled: {isOn}");
    }

    /// <summary>
    /// Copies the saved pair into every assigned input for the active mode. The plain password
    /// label only gets asterisks of the same length, for example "abc12" becomes "*****".
    /// OnLoginClicked later swaps an all-asterisk password back to the saved one.
    /// </summary>
    private void LoadSavedCredentials()
    {
        string savedUsername = PlayerPrefs.GetString(PREF_SAVED_USERNAME, "");
        string savedPassword = PlayerPrefs.GetString(PREF_SAVED_PASSWORD, "");

        // Returns only when both values are empty; if just one was saved, the other fields are
        // overwritten with an empty string.
        if (string.IsNullOrEmpty(savedUsername) && string.IsNullOrEmpty(savedPassword))
            return;

        Debug.Log($"Loading saved credentials - Username: {savedUsername}, Password length: {savedPassword.Length}");

        if (usernameInput != null)
        {
            usernameInput.text = savedUsername;
        }

        if (passwordInput != null)
        {
            passwordInput.text = new string('*', savedPassword.Length);
        }

        if (isExe)
        {
            if (exeUsernameInput != null)
            {
                exeUsernameInput.text = savedUsername;
            }
            if (exePasswordInput != null)
            {
                exePasswordInput.text = savedPassword;
            }
        }

        if (useCombined)
        {
            if (combinedUsernameInput != null)
            {
                combinedUsernameInput.text = savedUsername;
            }
            if (combinedPasswordInput != null)
            {
                combinedPasswordInput.text = savedPassword;
            }
        }

        // The keyboard manager keeps the real password apart from its masked label, so it gets the
        // real value here.
        if (m_passwordKeyboardManager != null && m_passwordKeyboardManager.isPassword)
        {
            m_passwordKeyboardManager.SetActualText(savedPassword);
        }

        if (useCombined)
        {
            UpdateFinalUsernamePreview(savedUsername);
            UpdateFinalPasswordPreview(savedPassword);
        }
    }

    /// <summary>
    /// Called only from LoginRequest after the server accepts the login while the toggle is on.
    /// </summary>
    private void SaveCredentials(string username, string password)
    {
        PlayerPrefs.SetString(PREF_SAVED_USERNAME, username);
        PlayerPrefs.SetString(PREF_SAVED_PASSWORD, password);
        PlayerPrefs.Save();
        Debug.Log("Credentials saved for Remember Me");
    }

    private void ClearSavedCredentials()
    {
        PlayerPrefs.DeleteKey(PREF_SAVED_USERNAME);
        PlayerPrefs.DeleteKey(PREF_SAVED_PASSWORD);
        PlayerPrefs.Save();
        Debug.Log("Saved credentials cleared");
    }

    /// <summary>
    /// Restores the Contact Us button visuals without hiding the panel.
    /// </summary>
    public void ResetContactClciked()
    {
        m_ContactUsClicked.SetActive(false);
        m_ContactUsUnClicked.SetActive(true);
    }
    /// <summary>
    /// Rebuilds the value from its digits, for example "98-76" becomes "9876". Assigning text fires
    /// onValueChanged again, but the second call finds only digits and changes nothing, which ends
    /// the loop.
    /// </summary>
    void ValidateMobileInput(string value)
    {
        string digitsOnly = "";
        foreach (char c in value)
            if (char.IsDigit(c)) digitsOnly += c;

        if (value != digitsOnly)
            m_MobileNo.text = digitsOnly;
    }
    /// <summary>
    /// Keyboard shortcuts only apply in desktop mode. Tab switches between the two fields and moves
    /// to the username field from anywhere else, including when nothing is selected.
    /// </summary>
    void Update()
    {
        if (!isExe) return;

        if (Input.GetKeyDown(KeyCode.Tab))
        {
            GameObject current = EventSystem.current.currentSelectedGameObject;

            if (current == exeUsernameInput.gameObject)
            {
                exePasswordInput.Select();
                exePasswordInput.ActivateInputField();
            }
            else if (current == exePasswordInput.gameObject)
            {
                exeUsernameInput.Select();
                exeUsernameInput.ActivateInputField();
            }
            else
            {
                exeUsernameInput.Select();
                exeUsernameInput.ActivateInputField();
            }
        }

        // Each Enter press starts a new login attempt; the login button's cooldown does not apply
        // to this key.
        if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
        {
            OnLoginClicked();
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Debug.Log("Back button pressed");
            StartCoroutine(CloseGame());
        }
    }

    /// <summary>
    /// characterLimit caps typing at 15, and the listener also trims any longer value that reaches
    /// the field.
    /// </summary>
    void SetupExeInputValidation()
    {
        if (exePasswordInput != null)
        {
            exePasswordInput.contentType = TMP_InputField.ContentType.Password;
            exePasswordInput.characterLimit = 15;
            exePasswordInput.ForceLabelUpdate();
            exePasswordInput.onValueChanged.AddListener(ValidateExePasswordInput);
        }
    }

    /// <summary>
    /// Keeps the first 15 characters and puts the caret at the end; for example, a 20-character
    /// value becomes characters 0 to 14 with the caret at 15.
    /// </summary>
    void ValidateExePasswordInput(string input)
    {
        if (input.Length > 15)
        {
            string trimmed = input.Substring(0, 15);
            exePasswordInput.text = trimmed;
            exePasswordInput.caretPosition = trimmed.Length;
        }
    }

    /// <summary>
    /// Uses the UserId that LoginRequest stored; logs an error if no login has happened or
    /// HandleLogout has wiped PlayerPrefs.
    /// </summary>
    public void SetUserData()
    {
        var userId = PlayerPrefs.GetString("UserId");
        if (!string.IsNullOrEmpty(userId))
        {
            StartCoroutine(GetBalance(userId));
        }
        else
        {
            Debug.LogError("User ID is not set in PlayerPrefs.");
        }
    }

    /// <summary>
    /// Clears the on-screen keyboard labels and the message; the desktop and combined fields are
    /// left as they are.
    /// </summary>
    public void RefreshTextBoxexs()
    {
        usernameInput.text = "";
        passwordInput.text = "";
        messageText.text = "";
    }

    public void ShowLoadingAndStartGame()
    {
        StartCoroutine(ShowLoadingAndStartGameCoroutine());
    }

    /// <summary>
    /// Shows the loading object for a fixed one second, whatever else is loading.
    /// </summary>
    private IEnumerator ShowLoadingAndStartGameCoroutine()
    {
        if (loadingObject != null)
        {
            loadingObject.SetActive(true);
        }
        yield return new WaitForSeconds(1f);
        if (loadingObject != null)
        {
            loadingObject.SetActive(false);
        }
    }

    /// <summary>
    /// Cuts the password label text to its first 15 characters.
    /// </summary>
    void OnPasswordChanged(string input)
    {
        if (input.Length > 15)
        {
            passwordInput.text = input.Substring(0, 15);
        }
    }
    

    /// <summary>
    /// Requires connectivity first, then plays the login sound and picks the source: desktop fields
    /// when isExe, else combined mode, else the keyboard labels. Only the desktop path skips Trim.
    /// Combined mode prefers the combined password field, then the keyboard manager's real text,
    /// then the label.
    /// </summary>
    private void OnLoginClicked()
    {
        if (NetworkConnectivity.Instance.IsInternetAvailable())
        {
            string username = "";
            string password = "";
            PlayLoginSound();
            if (isExe)
            {
                username = exeUsernameInput.text;
                password = exePasswordInput.text;
            }
            else if (useCombined)
            {
                username = usernameInput.text.Trim();

                if (useCombined && combinedPasswordInput != null)
                {
                    password = combinedPasswordInput.text.Trim();
                }
                else if (m_passwordKeyboardManager != null && m_passwordKeyboardManager.isPassword)
                {
                    password = m_passwordKeyboardManager.GetActualText().Trim();
                }
                else
                {
                    password = passwordInput.text.Trim();
                }

                Debug.LogError($"Login using combined fields - Username: {username}, Password Length: {password.Length}");
            }
            else
            {

                username = usernameInput.text.Trim();
                password = "";

                if (m_passwordKeyboardManager != null && m_passwordKeyboardManager.isPassword)
                {
                    password = m_passwordKeyboardManager.GetActualText().Trim();
                }
                else
                {
                    password = passwordInput.text.Trim();
                }
            }

            // Only the keyboard-label path needs this, because only its label holds asterisks
            // after a Remember Me load. Any password made only of '*' is replaced when a saved
            // password exists, for example "*****" with a saved "abc12" sends "abc12".
            if (rememberMeToggle != null && rememberMeToggle.isOn && !isExe && !useCombined)
            {
                string savedPassword = PlayerPrefs.GetString(PREF_SAVED_PASSWORD, "");
                if (!string.IsNullOrEmpty(savedPassword) && IsAllStars(password))
                {
                    password = savedPassword;
                    PlayerPrefs.Save();
                }
            }

            PlayerPrefs.Save();

            print("Login Username: " + username);
            print("Login Password length: " + password.Length);

            // Only two cases are blocked: both fields empty, or a username with no password. An
            // empty username with a password still goes to the server.
            if (string.IsNullOrEmpty(username) && string.IsNullOrEmpty(password))
            {
                ShowMessage("Please Enter Login ID");
                return;
            }
            else if (!string.IsNullOrEmpty(username) && string.IsNullOrEmpty(password))
            {
                ShowMessage("Please Enter correct Password");
                return;
            }

            StartCoroutine(LoginRequest(username, password));
        }
        else
        {
            Debug.Log("No internet connection.");
            ShowMessage("Could Not Connect To Server");
        }
    }

    /// <summary>
    /// Empty text returns false, so an empty password is never swapped for the saved one and
    /// reaches the empty-password check instead.
    /// </summary>
    private bool IsAllStars(string text)
    {
        if (string.IsNullOrEmpty(text))
            return false;

        foreach (char c in text)
        {
            if (c != '*')
                return false;
        }
        return true;
    }

    /// <summary>
    /// Sends the credentials with the device identifier, the fixed device string and the
    /// coordinates. A successful response stores the session data in PlayerPrefs, applies Remember
    /// Me, starts the button cooldown, loads the next scene and requests the balance. Any failure
    /// only shows a message.
    /// </summary>
    private IEnumerator LoginRequest(string username, string password)
    {
        string deviceId = SystemInfo.deviceUniqueIdentifier;
        Debug.LogError("..Device ID: " + deviceId);

        string userDevice = GetUserDevice();

        // Newtonsoft uses the anonymous object's property names as the JSON keys, so renaming them
        // changes the request body.
        string jsonData = JsonConvert.SerializeObject(new
        {
            username = username,
            password = password,
            deviceId = deviceId,
            userdevice = userDevice,
            lat = ipLocationService != null ? ipLocationService.GetLatitude() : 0f,
            lng = ipLocationService != null ? ipLocationService.GetLongitude() : 0f,
        });

        Debug.LogError("Login Request for user: " + username);

        string url = m_BaseUrl + m_Login;

        using UnityWebRequest request = new UnityWebRequest(url, "POST");
        byte[] bodyRaw = System.Text.Encoding.UTF8.GetBytes(jsonData);
        request.uploadHandler = new UploadHandlerRaw(bodyRaw);
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Content-Type", "application/json");

        // Success needs both a completed transfer and an HTTP 2xx status; a 4xx or 5xx reply falls
        // to the final else and shows "Check UserId and Password".
        yield return request.SendWebRequest();

        if (request.result == UnityWebRequest.Result.Success)
        {
            // JObject.Parse throws on a body that is not a JSON object, which ends this coroutine
            // with no message shown.
            var json = JObject.Parse(request.downloadHandler.text);

            // A missing "success" key or a false value both take the failure branch and show the
            // server's "message".
            if (json["success"]?.Value<bool>() == true)
            {
                string userId = json["_id"]?.ToString();
                string adminId = json["adminId"]?.ToString();

                PlayerPrefs.SetString("UserId", userId);
                PlayerPrefs.SetString("AdminId", adminId);
                SessionPassword = password;
                PlayerPrefs.SetString("Username", username);

                // When "games" is absent, the loop is skipped and TotalGames keeps whatever value
                // it had from before.
                JArray games = (JArray)json["games"];
                Debug.LogError("....Games Array: " + games);
                if (games != null)
                {
                    PlayerPrefs.SetInt("TotalGames", games.Count);

                    int savedCount = 0;

                    for (int i = 0; i < games.Count; i++)
                    {
                        JToken g = games[i];

                        // Missing keys fall back to -1, "Unknown" and "N/A", so one incomplete
                        // entry is still saved and counted.
                        int gameIndex = g["gameIndex"]?.Value<int>() ?? -1;
                        string gameName = g["gameName"]?.ToString() ?? "Unknown";
                        string gameId = g["gameId"]?.ToString() ?? "N/A";

                        GameDataManager.SaveGameData(gameName, gameIndex, gameId);

                        // Only the name is written per position here; all three values go to
                        // GameDataManager.SaveGameData.
                        PlayerPrefs.SetString($"Game_{i}_Name", gameName);

                        Debug.Log($"✅ Saved Game: {gameName}, Index: {gameIndex}, ID: {gameId}");
                        savedCount++;
                    }

                    Debug.LogError("....Total Games Available: " + savedCount);
                }

                PlayerPrefs.Save();

                Debug.Log("✅ Login successful.");
                Debug.Log("UserId: " + PlayerPrefs.GetString("UserId"));
                Debug.Log("AdminId: " + PlayerPrefs.GetString("AdminId"));

                // Resetting the flag makes the next Start send a logout instead of showing
                // EXPIRED.
                PlayerPrefs.SetInt("DeviceMismatchFlag", 0);
                PlayerPrefs.Save();

                // The toggle's state when the login succeeds decides the outcome: on saves this
                // pair, off removes any earlier saved pair.
                if (rememberMeToggle != null && rememberMeToggle.isOn)
                {
                    SaveCredentials(username, password);
                }
                else
                {
                    ClearSavedCredentials();
                }

                PlayerPrefs.Save();

                // If a cooldown is already running it is restarted, so the button is re-enabled 3
                // seconds after the latest success.
                if (loginButton != null)
                {
                    loginButton.interactable = false;
                    if (loginButtonCooldownCoroutine != null)
                    {
                        StopCoroutine(loginButtonCooldownCoroutine);
                    }
                    loginButtonCooldownCoroutine = StartCoroutine(LoginButtonCooldown());
                }

                // The scene load is requested before the balance coroutine starts on this object.
                StartGame();
                StartCoroutine(GetBalance(userId));
            }
            else
            {
                var msg = json["message"]?.ToString();

                // The server text is matched exactly, question mark included, and is shown without
                // it.
                if (msg == "User Already Login?")
                {
                    ShowMessage("User Already Login");
                }
                else
                {
                    ShowMessage(msg ?? "Login failed. Try again.");
                }
            }
        }
        else
        {
            ShowMessage("Check UserId and Password");
            Debug.LogError("Request error: " + request.error);
        }
    }

    /// <summary>
    /// Returns the same constant whatever the isExe and isExeBuild settings are.
    /// </summary>
    private string GetUserDevice()
    {
        return "Exe";
    }

    /// <summary>
    /// Sends a logout for any UserId left from an earlier session. Only a successful reply wipes
    /// PlayerPrefs. For example, with Remember Me on and "user1"/"pw" saved, everything is deleted
    /// and then those three keys are written back.
    /// </summary>
    private IEnumerator HandleLogout()
    {
        Debug.Log("Logging out...");
        string userId = PlayerPrefs.GetString("UserId", "");
        if (!string.IsNullOrEmpty(userId))
        {
            string url = m_BaseUrl + "/logout?id=" + userId;
            using UnityWebRequest request = UnityWebRequest.Get(url);
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                Debug.Log("Logout request successful");
                bool rememberMeEnabled = PlayerPrefs.GetInt(PREF_REMEMBER_ME, 0) == 1;
                string savedUsername = PlayerPrefs.GetString(PREF_SAVED_USERNAME, "");
                string savedPassword = PlayerPrefs.GetString(PREF_SAVED_PASSWORD, "");

                PlayerPrefs.DeleteAll();

                if (rememberMeEnabled)
                {
                    PlayerPrefs.SetInt(PREF_REMEMBER_ME, 1);
                    PlayerPrefs.SetString(PREF_SAVED_USERNAME, savedUsername);
                    PlayerPrefs.SetString(PREF_SAVED_PASSWORD, savedPassword);
                    PlayerPrefs.Save();
                }
            }
            else
            {
                Debug.LogWarning("⚠️ Logout request failed: " + request.error);
            }
        }
        else
        {
            Debug.LogWarning("⚠️ No UserId found in PlayerPrefs for logout.");
        }
    }

    /// <summary>
    /// Logs one line per stored game; keys that were never written show the defaults -1, "Unknown"
    /// and "N/A".
    /// </summary>
    public void PrintSavedGames()
    {
        int totalGames = PlayerPrefs.GetInt("TotalGames", 0);

        for (int i = 0; i < totalGames; i++)
        {
            int index = PlayerPrefs.GetInt($"Game_{i}_Index", -1);
            string name = PlayerPrefs.GetString($"Game_{i}_Name", "Unknown");
            string id = PlayerPrefs.GetString($"Game_{i}_Id", "N/A");

            Debug.Log($"Stored Game {i}: Index = {index}, Name = {name}, ID = {id}");
        }
    }

    public void GetUserBalance(string userId)
    {
        StartCoroutine(GetBalance(userId));
    }

    /// <summary>
    /// The balance is only logged; a missing "balance" key logs "0".
    /// </summary>
    public IEnumerator GetBalance(string userId)
    {
        string url = m_BaseUrl + m_Balance + "?id=" + userId;
        using UnityWebRequest request = UnityWebRequest.Get(url);
        yield return request.SendWebRequest();

        if (request.result == UnityWebRequest.Result.Success)
        {
            var json = JObject.Parse(request.downloadHandler.text);
            string balance = json["balance"]?.ToString() ?? "0";
            Debug.LogError("Balance: " + balance);
        }
        else
        {
            Debug.LogError("Balance request error: " + request.error);
        }
    }
    /// <summary>
    /// Each call starts its own blink; calls close together run alongside each other and both write
    /// the same alpha.
    /// </summary>
    void ShowMessage(string message)
    {
        if (messageText != null)
        {
            messageText.text = message;
        }
        if (messageBoxCanvasGroup != null)
        {
            StartCoroutine(FadeMessageBox());
        }
    }

    /// <summary>
    /// Five cycles of 0.2 s shown and 0.2 s hidden take 2 seconds; after the last hidden wait,
    /// alpha is set to 1, so the message stays visible.
    /// </summary>
    IEnumerator ShowInitialMessage()
    {
        messageText.text = "Please Now Login";

        for (int i = 0; i < 5; i++)
        {
            messageBoxCanvasGroup.alpha = 1;
            yield return new WaitForSeconds(0.2f);
            messageBoxCanvasGroup.alpha = 0;
            yield return new WaitForSeconds(0.2f);

            if (i == 4)
            {
                messageBoxCanvasGroup.alpha = 1;
            }
        }
    }

    /// <summary>
    /// Same 2-second blink as the opening message, also ending with the box visible.
    /// </summary>
    IEnumerator FadeMessageBox()
    {
        for (int i = 0; i < 5; i++)
        {
            messageBoxCanvasGroup.alpha = 1;
            yield return new WaitForSeconds(0.2f);
            messageBoxCanvasGroup.alpha = 0;
            yield return new WaitForSeconds(0.2f);
            if (i == 4)
            {
                messageBoxCanvasGroup.alpha = 1;
            }
        }
    }

    public void StartGame()
    {
        StartCoroutine(StartGamee());
    }

    /// <summary>
    /// LoadScene switches scenes at the end of the frame; the wait after it does not delay the
    /// load.
    /// </summary>
    IEnumerator StartGamee()
    {
        SceneManager.LoadScene(loginScreenName);
        yield return new WaitForSeconds(0.5f);
    }

    /// <summary>
    /// Application.Quit has no effect in the Unity Editor, so this only closes built players.
    /// </summary>
    IEnumerator CloseGame()
    {
        Application.Quit();
        yield return new WaitForSeconds(0.5f);
    }

    /// <summary>
    /// Re-enables the button and clears the handle so the next success knows no cooldown is
    /// running.
    /// </summary>
    IEnumerator LoginButtonCooldown()
    {
        yield return new WaitForSeconds(LoginButtonCooldownSeconds);
        if (loginButton != null)
        {
            loginButton.interactable = true;
        }
        loginButtonCooldownCoroutine = null;
    }

    #region Combined Input Field Methods

    /// <summary>
    /// Setting text on the combined field fires onValueChanged, so OnCombinedUsernameChanged writes
    /// the same text back to the label and updates the preview.
    /// </summary>
    public void OnUsernameKeyboardClicked()
    {
        if (useCombined && combinedUsernameInput != null && usernameInput != null)
        {
            string syncedText = usernameInput.text;
            combinedUsernameInput.text = syncedText;
            combinedUsernameInput.ForceLabelUpdate();

            Debug.Log("Synced username text: " + syncedText);
        }
    }

    /// <summary>
    /// Prefers the keyboard manager's real text because the label may only hold mask characters;
    /// setting the combined field then triggers OnCombinedPasswordChanged.
    /// </summary>
    public void OnPasswordKeyboardClicked()
    {
        if (useCombined && combinedPasswordInput != null && passwordInput != null)
        {
            string syncedText = "";

            if (m_passwordKeyboardManager != null && m_passwordKeyboardManager.isPassword)
            {
                syncedText = m_passwordKeyboardManager.GetActualText();
            }
            else
            {
                syncedText = passwordInput.text;
            }

            combinedPasswordInput.text = syncedText;
            combinedPasswordInput.ForceLabelUpdate();

            Debug.Log($"Synced password text length: {syncedText.Length}");
        }
    }

    /// <summary>
    /// Masks the combined password field with '.' to match the dot masking of the final preview.
    /// </summary>
    private void SetupPasswordMasking()
    {
        if (combinedPasswordInput != null)
        {
            combinedPasswordInput.contentType = TMP_InputField.ContentType.Password;
            combinedPasswordInput.asteriskChar = '.';
            combinedPasswordInput.ForceLabelUpdate();

            Debug.Log("Combined password input field set to password mode with asterisks");
        }
    }

    /// <summary>
    /// Each listener is added only when both the combined field and its matching label exist,
    /// because the handlers write into the label.
    /// </summary>
    private void SetupRealTimeSync()
    {
        if (combinedUsernameInput != null && usernameInput != null)
        {
            combinedUsernameInput.onValueChanged.AddListener(OnCombinedUsernameChanged);
        }

        if (combinedPasswordInput != null && passwordInput != null)
        {
            combinedPasswordInput.onValueChanged.AddListener(OnCombinedPasswordChanged);
        }
    }

    /// <summary>
    /// SetTextWithoutNotify copies into the combined fields without firing onValueChanged, so
    /// labels and previews are not rewritten.
    /// </summary>
    public void SyncToCombined()
    {
        if (!useCombined) return;

        if (usernameInput != null && combinedUsernameInput != null && !isUpdatingUsername)
        {
            isUpdatingUsername = true;
            combinedUsernameInput.SetTextWithoutNotify(usernameInput.text);
            isUpdatingUsername = false;
        }

        if (passwordInput != null && combinedPasswordInput != null && !isUpdatingPassword)
        {
            isUpdatingPassword = true;

            string actualPassword = "";

            if (m_passwordKeyboardManager != null && m_passwordKeyboardManager.isPassword)
            {
                actualPassword = m_passwordKeyboardManager.GetActualText();
            }
            else
            {
                actualPassword = passwordInput.text;
            }

            combinedPasswordInput.SetTextWithoutNotify(actualPassword);
            isUpdatingPassword = false;
        }
    }

    /// <summary>
    /// Priority is the combined field, then the keyboard manager's real text, then the label; it
    /// returns "" when none is assigned.
    /// </summary>
    public string GetActualPasswordText()
    {
        if (useCombined && combinedPasswordInput != null)
        {
            return combinedPasswordInput.text;
        }

        if (m_passwordKeyboardManager != null && m_passwordKeyboardManager.isPassword)
        {
            return m_passwordKeyboardManager.GetActualText();
        }

        return passwordInput != null ? passwordInput.text : "";
    }

    #endregion

    #region Final Text Preview Methods

    /// <summary>
    /// Both previews start empty; LoadSavedCredentials fills them later when Remember Me has saved
    /// credentials.
    /// </summary>
    private void SetupFinalPreview()
    {
        if (finalUsernamePreview != null)
        {
            finalUsernamePreview.text = "";
            Debug.Log("Final username preview field initialized");
        }

        if (finalPasswordPreview != null)
        {
            finalPasswordPreview.text = "";
            Debug.Log("Final password preview field initialized");
        }
    }

    /// <summary>
    /// The guard stops the label write from starting another sync while this one runs.
    /// </summary>
    private void OnCombinedUsernameChanged(string newValue)
    {
        if (isUpdatingUsername) return;

        isUpdatingUsername = true;

        if (usernameInput != null)
        {
            usernameInput.text = newValue;
        }

        UpdateFinalUsernamePreview(newValue);

        isUpdatingUsername = false;

        Debug.Log("Username synced: " + newValue);
    }

    /// <summary>
    /// Copies the value to the label, preview and keyboard manager, then enforces 15 characters.
    /// For example, a 16-character entry is first copied in full and then replaced everywhere by
    /// its first 15 characters. SetTextWithoutNotify keeps the cut from firing this handler again.
    /// </summary>
    private void OnCombinedPasswordChanged(string newValue)
    {
        if (isUpdatingPassword) return;

        isUpdatingPassword = true;

        if (passwordInput != null)
        {
            passwordInput.text = newValue;
        }

        UpdateFinalPasswordPreview(newValue);

        if (m_passwordKeyboardManager != null && m_passwordKeyboardManager.isPassword)
        {
            m_passwordKeyboardManager.SetActualText(newValue);
        }

        if (newValue.Length > 15)
        {
            string limitedValue = newValue.Substring(0, 15);
            combinedPasswordInput.SetTextWithoutNotify(limitedValue);
            passwordInput.text = limitedValue;
            UpdateFinalPasswordPreview(limitedValue);

            if (m_passwordKeyboardManager != null)
            {
                m_passwordKeyboardManager.SetActualText(limitedValue);
            }
        }

        isUpdatingPassword = false;

        Debug.Log($"Password synced (length: {newValue.Length})");
    }

    private void UpdateFinalUsernamePreview(string username)
    {
        if (finalUsernamePreview != null)
        {
            finalUsernamePreview.text = username;
            finalUsernamePreview.ForceMeshUpdate();
            Debug.Log("Final username preview updated: " + username);
        }
    }

    /// <summary>
    /// When hidden, the preview shows one dot per character, for example "secret" becomes "......".
    /// </summary>
    private void UpdateFinalPasswordPreview(string password)
    {
        if (finalPasswordPreview != null)
        {
            if (showPasswordPreview)
            {
                print("ppppppppppppppppp11111111111111111111");
                finalPasswordPreview.text = password;
            }
            else
            {
                print("ppppppppppppppppp2222222222222222222");
                finalPasswordPreview.text = new string('.', password.Length);
            }
            

            finalPasswordPreview.ForceMeshUpdate();
            Debug.Log($"Final password preview updated (length: {password.Length})");
        }
    }

    /// <summary>
    /// The keyboard label wins over the combined field for the username, while the password follows
    /// GetActualPasswordText's priority.
    /// </summary>
    public void SyncToFinalPreview()
    {
        if (!useCombined) return;

        string username = "";
        if (usernameInput != null)
        {
            username = usernameInput.text;
        }
        else if (combinedUsernameInput != null)
        {
            username = combinedUsernameInput.text;
        }

        UpdateFinalUsernamePreview(username);

        string password = GetActualPasswordText();
        UpdateFinalPasswordPreview(password);
    }

    /// <summary>
    /// Redraws the preview at once so the new visibility applies to the current password.
    /// </summary>
    public void TogglePasswordPreviewVisibility()
    {
        showPasswordPreview = !showPasswordPreview;

        string password = GetActualPasswordText();
        UpdateFinalPasswordPreview(password);

        Debug.Log("Password preview visibility toggled: " + (showPasswordPreview ? "Visible" : "Hidden"));
    }

    public string GetFinalUsernamePreview()
    {
        return finalUsernamePreview != null ? finalUsernamePreview.text : "";
    }

    /// <summary>
    /// While hidden, this returns the real password from the inputs rather than the dots on screen;
    /// while visible, it returns the preview text.
    /// </summary>
    public string GetFinalPasswordPreview()
    {
        if (finalPasswordPreview != null)
        {
            if (showPasswordPreview)
            {
                return finalPasswordPreview.text;
            }
            else
            {
                return GetActualPasswordText();
            }
        }
        return "";
    }



    #endregion



    #region Contact us
    /// <summary>
    /// Checks run in order and stop at the first failure: name, then mobile, then email. The name
    /// needs 3 or more ASCII letters or spaces, the mobile exactly 10 digits, and the email one '@'
    /// and a dot after it, with no spaces.
    /// </summary>
    public bool ValidateForm()
    {
        m_ResponseBox.text = "";

        if (string.IsNullOrWhiteSpace(m_FullName.text))
        {
            ShowError("Please provide Full Name.");
            return false;
        }
        if (!System.Text.RegularExpressions.Regex.IsMatch(m_FullName.text, "^[a-zA-Z ]{3,}$"))
        {
            ShowError("Name must contain only letters and minimum 3 characters");
            return false;
        }


        if (m_MobileNo.text == "")
        {
            ShowError("Please provide valid Mobile Number.");
            return false;
        }
        if (!System.Text.RegularExpressions.Regex.IsMatch(m_MobileNo.text, "^[0-9]{10}$"))
        {
            ShowError("Please provide valid Mobile Number.");
            return false;
        }

        if (m_Email.text == "")
        {
            ShowError("Please provide Email ID.");
            return false;
        }
        if (!System.Text.RegularExpressions.Regex.IsMatch(m_Email.text, @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
        {
            ShowError("Please provide valid Email ID.");
            return false;
        }

        return true;
    }

    public AudioClip m_LoginSound;
    public AudioSource m_LoginAudioSource;

    /// <summary>
    /// Played at the start of each login attempt that passes the connectivity check, before the
    /// inputs are checked.
    /// </summary>
    public void PlayLoginSound()
    {
        m_LoginAudioSource.PlayOneShot(m_LoginSound);
    }



    #endregion end contact us
    /// <summary>
    /// Errors go to the contact form's response box, not to the login message box.
    /// </summary>
    void ShowError(string message)
    {
        m_ResponseBox.text = message;
        Debug.LogError(message);
    }
}
