/*
 * Runs the main menu screen. On start it shows the saved username and the balance: the balance
 * comes from a GET request when online, or from the cached PlayerPrefs value when offline. Start
 * then wires every button and hides the panels. Button presses swap images between pressed and
 * default sprites, open or close panels, and pass transfer work on to pointsManager and
 * pointsTransfer. Logout destroys persistent objects, calls the server's logout endpoint, wipes
 * PlayerPrefs except the remember-me keys, and loads the scene named by mainMenuScence. Awake must
 * set m_BaseUrl before Start sends the first request.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Networking;
using Newtonsoft.Json;
using DG.Tweening;
using Newtonsoft.Json.Linq;

public class MainMenuManager : MonoBehaviour
{
    /// <summary>
    /// When true, CheckAuthAnim returns before starting the looping fade, so CheckAuth stays as it
    /// is.
    /// </summary>
    public bool isExeBuild = false;
    public PointsManager pointsManager;
    public PointsTransfer pointsTransfer;
    public TextMeshProUGUI m_bottomMessageBoxTnternet;
    public Button ReceiveButton;
    public Button m_RefreshButton;
    public Button ReceivablesRejectButton;
    public Button TransferableRejectButton;
    public Button LogoutButton;
    public Button RefreshButton;
    public Button PointTransferButton;
    public Button TransferPointsButton;
    public Button CloseTransferPointsButton;

    public Image ReceiveImage;
    public Image ReceivablesRejectImage;
    public Image TransferableRejectImage;
    public Image LogoutImage;
    public Image RefreshImage;
    public Image PointTransferImage;

    public Sprite ReceiveSprite;
    public Sprite ReceivablesRejectSprite;
    public Sprite TransferableRejectSprite;
    public Sprite LogoutSprite;
    public Sprite RefreshSprite;
    public Sprite PointTransferSprite;

    public Sprite DefaultReceiveSprite;
    public Sprite DefaultReceivablesRejectSprite;
    public Sprite DefaultTransferableRejectSprite;
    public Sprite DefaultLogoutSprite;
    public Sprite DefaultRefreshSprite;
    public Sprite DefaultPointTransferSprite;

    public GameObject PointTransferPanel;

    public GameObject TransferUnclicked;
    public GameObject TransferClicked;
    public GameObject CloseTransferUnclicked;
    public GameObject CloseTransferClicked;
    public GameObject SettingsPanel;
    public float delayTime = 0.5f; // This delay time will set the delay for the sprite to switch back to the default sprite
    public Button SettingsButton;
    public Button CloseSettingsButton;
    public Image CheckAuth;
    public TextMeshProUGUI UserName;
    public TextMeshProUGUI UserBalance;
    public Button m_BuyCoins;
    public Button m_BuyCoinsClose;
    public GameObject m_BuyCoinsPanel;
    public Button m_WithDrawCoins;
    public Button m_WithDrawClose;
    public GameObject m_WithDrawPanel;
    public Button m_BuyCoinHistory;
    public Button m_BuyCoinHistoryClose;
    public GameObject m_BuyCoinHistoryPanel;
    public Button m_WithDrawCoinsHistory;
    public Button m_WithDrawCoinsHistoryClose;
    public GameObject m_WithDrawCoinsHistoryPanel;
    /// <summary>
    /// Loaded from Resources in Awake; if the asset is missing, m_BaseUrl keeps whatever value the
    /// inspector gave it.
    /// </summary>
    private ApiConfig apiConfig;
    private const float LogoutButtonSceneLoadCooldownSeconds = 1f;

    // Base URL for API endpoints
    public string m_BaseUrl;
    // API endpoint paths
    private string m_Balance = "/getbalance";

    /// <summary>
    /// Scene name loaded by LoadMenu once a logout request has finished, whether it succeeded or
    /// failed.
    /// </summary>
    public string mainMenuScence;

    [Header("Audio")]
    public AudioSource buttonAudioSource;
    public AudioClip refreshButtonClip;
    public AudioClip logoutButtonClip;

    /// <summary>
    /// Destroyed during logout together with the SocketIOManager and DeviceCheck objects.
    /// </summary>
    public GameObject Dispatcher;

    // For remember me functionality
    const string PREF_REMEMBER_ME = "RememberMe";
    /// <summary>
    /// These keys are read before PlayerPrefs.DeleteAll in HandleLogout and written back afterwards
    /// when the remember-me flag was 1.
    /// </summary>
    const string PREF_SAVED_USERNAME = "SavedUsername";
    const string PREF_SAVED_PASSWORD = "SavedPassword";

    /// <summary>
    /// Started once from Start, so the logout button is disabled for the first second after the
    /// scene loads; it does not gate the Escape key handled in Update.
    /// </summary>
    IEnumerator LogoutButtonSceneLoadCooldown()
    {
        LogoutButton.interactable = false;
        yield return new WaitForSeconds(LogoutButtonSceneLoadCooldownSeconds);
        LogoutButton.interactable = true;
    }
    /// <summary>
    /// Unity calls Awake before Start, which is why the base URL is copied here:
    /// GetUserPointsBalance builds its URL from m_BaseUrl.
    /// </summary>
    void Awake()
    {
        apiConfig = Resources.Load<ApiConfig>("ApiConfig");
        if (apiConfig == null)
        {
            Debug.LogError("ApiConfig not found in Resources");
            return;
        }
        m_BaseUrl = apiConfig.baseUrl;
    }
    void Start()
    {
        // Placeholder text; SetBottomMessageNoInternet overwrites it at the end of Start.
        m_bottomMessageBoxTnternet.text = "OK";
        UserName.text = PlayerPrefs.GetString("Username");
        // Online, the balance arrives later through the callback. A failed request reports 0, so
        // the label shows "0.00". Offline, the last cached value is shown instead, defaulting to
        // 0; for example, 12.5 displays as "12.50".
        if (NetworkConnectivity.Instance.IsInternetAvailable())
        {
            GetUserBalance((balance) =>
            {
                if (UserBalance != null)
                    UserBalance.text = balance.ToString("F2");
            });
        }
        else
        {
            float storedBalance = PlayerPrefs.GetFloat("NoInternetUserBalance", 0f);
            if (UserBalance != null)
            {
                UserBalance.text = storedBalance.ToString("F2");
            }
            Debug.Log(".........Using NoInternetUserBalance: " + storedBalance.ToString());
        }

        // The key defaults to 1, so the auth fade plays on the first visit and again after logout,
        // because DeleteAll removes the key. It is then set to 0 and saved so later loads skip the
        // animation.
        if (PlayerPrefs.GetInt("FirstTimeMainMenu", 1) == 1)
        {
            CheckAuthAnim();
            PlayerPrefs.SetInt("FirstTimeMainMenu", 0);
            PlayerPrefs.Save();
        }
        else
        {
            DisableAuthAnim();
        }

        // Reloading the active scene by build index runs Awake and Start again, which refetches
        // the balance and rewires every listener on fresh objects.
        m_RefreshButton.onClick.AddListener(() =>
        {
            PlayButtonClip(refreshButtonClip);
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
        });

        // Called before any listener is attached; ClearGetReceivablesAndGetTransferables is called
        // later in this same Start and again during logout.
        pointsManager.GetReceivablesAndGetTransferables();

        PointTransferPanel.SetActive(false);

        SettingsPanel.SetActive(false);

        // Receive button
        ReceiveButton.onClick.AddListener(() =>
        {
            ChangeSprite(ReceiveImage, ReceiveSprite);
        });

        // Receivables reject button
        ReceivablesRejectButton.onClick.AddListener(() =>
        {
            ChangeSprite(ReceivablesRejectImage, ReceivablesRejectSprite);
        });

        // Transferable reject button
        TransferableRejectButton.onClick.AddListener(() =>
        {
            ChangeSprite(TransferableRejectImage, TransferableRejectSprite);
        });

        // Log Out
        LogoutButton.onClick.AddListener(() =>
        {
            PlayButtonClip(logoutButtonClip);
            StartCoroutine(HandleLogout());
        });
        // The cooldown is timed from scene load, not from a click.
        StartCoroutine(LogoutButtonSceneLoadCooldown());

        // Refresh Button
        RefreshButton.onClick.AddListener(() =>
        {
            ChangeSprite(RefreshImage, RefreshSprite);
        });

        // Points Transfer Button
        PointTransferButton.onClick.AddListener(() =>
        {
            StartCoroutine(HandlePointTransfer());
        });

        // Transfer Points Button
        TransferPointsButton.onClick.AddListener(() =>
        {
            StartCoroutine(HandleTransferPoints());
        });

        // Transfer Points Close Button
        CloseTransferPointsButton.onClick.AddListener(() =>
        {
            StartCoroutine(HandleCloseTransferPoints());
        });

        PointTransferPanel.SetActive(false);

        // Each transfer button is drawn by two objects; the unclicked one starts visible and the
        // coroutines swap them briefly on press.
        TransferUnclicked.SetActive(true);
        TransferClicked.SetActive(false);

        CloseTransferUnclicked.SetActive(true);
        CloseTransferClicked.SetActive(false);

        SettingsButton.onClick.AddListener(SettingButtonClicked);
        CloseSettingsButton.onClick.AddListener(CloseSettingsButtonClicked);

        // The coin and history panels are optional, so each one and its buttons are null-checked
        // before use and scenes without them still start.
        if (m_BuyCoinsPanel != null)
        {
            m_BuyCoinsPanel.SetActive(false);
        }
        if (m_WithDrawPanel != null)
        {
            m_WithDrawPanel.SetActive(false);
        }

        if (m_BuyCoins != null)
        {
            m_BuyCoins.onClick.AddListener(BuyCoinsButtonClicked);
        }
        if (m_BuyCoinsClose != null)
        {
            m_BuyCoinsClose.onClick.AddListener(CloseBuyCoinsButtonClicked);
        }
        if (m_WithDrawCoins != null)
        {
            m_WithDrawCoins.onClick.AddListener(WithDrawButtonClicked);
        }
        if (m_WithDrawClose != null)
        {
            m_WithDrawClose.onClick.AddListener(CloseWithDrawButtonClicked);
        }
        if (m_BuyCoinHistoryPanel != null)
        {
            m_BuyCoinHistoryPanel.SetActive(false);
        }
        if (m_WithDrawCoinsHistoryPanel != null)
        {
            m_WithDrawCoinsHistoryPanel.SetActive(false);
        }
        if (m_BuyCoinHistory != null)
        {
            m_BuyCoinHistory.onClick.AddListener(BuyCoinHistoryButtonClicked);
        }
        if (m_BuyCoinHistoryClose != null)
        {
            m_BuyCoinHistoryClose.onClick.AddListener(CloseBuyCoinHistoryButtonClicked);
        }
        if (m_WithDrawCoinsHistory != null)
        {
            m_WithDrawCoinsHistory.onClick.AddListener(WithDrawCoinsHistoryButtonClicked);
        }
        if (m_WithDrawCoinsHistoryClose != null)
        {
            m_WithDrawCoinsHistoryClose.onClick.AddListener(CloseWithDrawCoinsHistoryButtonClicked);
        }
        pointsManager.ClearGetReceivablesAndGetTransferables();
        // Puts all six button images back to their default sprites.
        ResetSprites();

        // Must run last so it replaces the "OK" set at the top of Start.
        SetBottomMessageNoInternet();
    }
    void Update()
    {
        // Escape also receives the Android back button in Unity; each press starts a separate
        // logout coroutine.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Debug.Log("Back button pressed");
            StartCoroutine(HandleLogout());
        }
    }
    /// <summary>
    /// Treats NoInternet as a one-shot flag: a value of 1 shows the error text, then the flag is
    /// reset to 0 so later loads show "OK" unless something sets it again.
    /// </summary>
    public void SetBottomMessageNoInternet()
    {
        m_bottomMessageBoxTnternet.text = PlayerPrefs.GetInt("NoInternet") == 1 ? "Could Not Connect To Server" : "OK";
        PlayerPrefs.SetInt("NoInternet", 0);
    }
    /// <summary>
    /// Public entry point for refreshing the label from outside; it logs the fetched value and
    /// skips the write if UserBalance is unassigned.
    /// </summary>
    public void UpdateUserBalance()
    {
        GetUserBalance((balance) =>
        {
            Debug.Log("User balance fetched: " + balance.ToString());
            if (UserBalance != null)
            {
                UserBalance.text = balance.ToString("F2");
            }
        });
    }
    /// <summary>
    /// A missing UserId reads as an empty string, so the request is sent with an empty id
    /// parameter.
    /// </summary>
    public void GetUserBalance(System.Action<float> onBalanceReceived)
    {
        string userId = PlayerPrefs.GetString("UserId");
        StartCoroutine(GetUserPointsBalance(userId, onBalanceReceived));
    }

    /// <summary>
    /// The URL is m_BaseUrl + "/getbalance?id=" + userId, with userId appended without escaping;
    /// for id 42 the path ends in "/getbalance?id=42".
    /// </summary>
    public IEnumerator GetUserPointsBalance(string userId, System.Action<float> onBalanceReceived)
    {
        string url = m_BaseUrl + m_Balance + "?id=" + userId;
        using UnityWebRequest request = UnityWebRequest.Get(url);
        yield return request.SendWebRequest();

        if (request.result == UnityWebRequest.Result.Success)
        {
            // JObject.Parse throws on a body that is not a JSON object, which ends the coroutine
            // without invoking the callback.
            var response = JObject.Parse(request.downloadHandler.text);
            // A missing "balance" key becomes "0", and an unparsable value falls back to 0f;
            // {"balance": 25.75} yields 25.75.
            float balance = float.TryParse(response["balance"]?.ToString() ?? "0", out var value) ? value : 0f;
            Debug.Log("Balance: " + balance.ToString());
            // Cached so that Start can show the last known balance when there is no internet.
            PlayerPrefs.SetFloat("NoInternetUserBalance", balance);
            onBalanceReceived?.Invoke(balance);
        }
        else
        {
            Debug.LogError("Balance request error: " + request.error);
            // Errors report 0 to the caller and leave the cached NoInternetUserBalance unchanged.
            onBalanceReceived?.Invoke(0f);
        }
    }

    void ResetSprites()
    {
        ReceiveImage.sprite = DefaultReceiveSprite;
        ReceivablesRejectImage.sprite = DefaultReceivablesRejectSprite;
        TransferableRejectImage.sprite = DefaultTransferableRejectSprite;
        LogoutImage.sprite = DefaultLogoutSprite;
        RefreshImage.sprite = DefaultRefreshSprite;
        PointTransferImage.sprite = DefaultPointTransferSprite;
    }

    void SettingButtonClicked()
    {
        SettingsPanel.SetActive(true);
    }

    void CloseSettingsButtonClicked()
    {
        SettingsPanel.SetActive(false);
    }

    void BuyCoinsButtonClicked()
    {
        print("Buyyy");
        if (m_BuyCoinsPanel != null)
        {
            m_BuyCoinsPanel.SetActive(true);
        }
    }
    void CloseBuyCoinsButtonClicked()
    {
        if (m_BuyCoinsPanel != null)
        {
            m_BuyCoinsPanel.SetActive(false);
        }
    }
    void WithDrawButtonClicked()
    {
        if (m_WithDrawPanel != null)
        {
            m_WithDrawPanel.SetActive(true);
        }
    }
    void CloseWithDrawButtonClicked()
    {
        if (m_WithDrawPanel != null)
        {
            m_WithDrawPanel.SetActive(false);
        }
    }
    void BuyCoinHistoryButtonClicked()
    {
        if (m_BuyCoinHistoryPanel != null)
        {
            m_BuyCoinHistoryPanel.SetActive(true);
        }
    }
    void CloseBuyCoinHistoryButtonClicked()
    {
        if (m_BuyCoinHistoryPanel != null)
        {
            m_BuyCoinHistoryPanel.SetActive(false);
        }
    }
    void WithDrawCoinsHistoryButtonClicked()
    {
        if (m_WithDrawCoinsHistoryPanel != null)
        {
            m_WithDrawCoinsHistoryPanel.SetActive(true);
        }
    }
    void CloseWithDrawCoinsHistoryButtonClicked()
    {
        if (m_WithDrawCoinsHistoryPanel != null)
        {
            m_WithDrawCoinsHistoryPanel.SetActive(false);
        }
    }
    void LoadMenu()
    {
        SceneManager.LoadScene(mainMenuScence);
    }

    /// <summary>
    /// Order matters: persistent objects are destroyed and points data cleared before the request,
    /// and the pressed logout sprite is shown while the request is in flight. With no UserId, only
    /// a warning is logged and no scene is loaded.
    /// </summary>
    IEnumerator HandleLogout()
    {
        Debug.LogError("Logging out...");
        if (SocketIOManager.Instance != null)
        {
            Destroy(SocketIOManager.Instance.gameObject);
        }
        if (Dispatcher != null)
        {
            Destroy(Dispatcher);
        }

        if (DeviceCheck.Instance != null)
        {
            Destroy(DeviceCheck.Instance.gameObject);
        }

        pointsManager.ClearGetReceivablesAndGetTransferables();
        LogoutImage.sprite = LogoutSprite;
        // Get UserId from PlayerPrefs
        string userId = PlayerPrefs.GetString("UserId", "");
        if (!string.IsNullOrEmpty(userId))
        {
            // Prepare logout URL
            string logoutUrl = m_BaseUrl + "/logout?id=" + userId;
            using UnityWebRequest request = UnityWebRequest.Get(logoutUrl);
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                Debug.Log("Logout request successful");

                // Keeps the pressed logout sprite visible for delayTime before it reverts.
                yield return new WaitForSeconds(delayTime);

                LogoutImage.sprite = DefaultLogoutSprite;

                Debug.Log("Logout request successful");

                // Check if Remember Me was enabled before logging out
                bool rememberMe = PlayerPrefs.GetInt(PREF_REMEMBER_ME, 0) == 1;
                string savedUsername = PlayerPrefs.GetString(PREF_SAVED_USERNAME, "");
                string savedPassword = PlayerPrefs.GetString(PREF_SAVED_PASSWORD, "");
                PlayerPrefs.DeleteAll();

                // Restore Remember Me credentials if it was enabled
                if (rememberMe)
                {
                    // Written back only when the flag was 1; Save flushes them to disk before the
                    // scene change.
                    PlayerPrefs.SetInt(PREF_REMEMBER_ME, 1);
                    PlayerPrefs.SetString(PREF_SAVED_USERNAME, savedUsername);
                    PlayerPrefs.SetString(PREF_SAVED_PASSWORD, savedPassword);
                    PlayerPrefs.Save();
                }
                LoadMenu();
            }
            else
            {
                // On failure the menu loads without clearing PlayerPrefs, so UserId and the other
                // keys remain.
                Debug.LogWarning("⚠️ Logout request failed: " + request.error);
                LoadMenu();
            }
        }
        else
        {
            Debug.LogWarning("⚠️ No UserId found in PlayerPrefs for logout.");
        }

    }

    /// <summary>
    /// PlayOneShot lets clips overlap, so quick repeated presses each play; a missing source or
    /// clip is skipped silently.
    /// </summary>
    void PlayButtonClip(AudioClip clip)
    {
        if (buttonAudioSource != null && clip != null)
        {
            buttonAudioSource.PlayOneShot(clip);
        }
    }

    /// <summary>
    /// Resetting all six images first leaves at most one button showing its pressed sprite; that
    /// sprite stays until another ChangeSprite or reset.
    /// </summary>
    void ChangeSprite(Image targetImage, Sprite newSprite)
    {
        ResetAllSprites();
        targetImage.sprite = newSprite;
    }

    void ResetAllSprites()
    {
        ReceiveImage.sprite = DefaultReceiveSprite;
        ReceivablesRejectImage.sprite = DefaultReceivablesRejectSprite;
        TransferableRejectImage.sprite = DefaultTransferableRejectSprite;
        LogoutImage.sprite = DefaultLogoutSprite;
        RefreshImage.sprite = DefaultRefreshSprite;
        PointTransferImage.sprite = DefaultPointTransferSprite;
    }

    /// <summary>
    /// Flashes the pressed sprite for 0.2 seconds, then restores the default and opens the transfer
    /// panel.
    /// </summary>
    IEnumerator HandlePointTransfer()
    {
        ResetAllSprites();
        PointTransferImage.sprite = PointTransferSprite;

        yield return new WaitForSeconds(0.2f);

        PointTransferImage.sprite = DefaultPointTransferSprite;

        PointTransferPanel.SetActive(true);
    }

    /// <summary>
    /// The clicked object shows for delayTime, then the unclicked one returns; OnTransferClicked
    /// runs only after that visual swap.
    /// </summary>
    IEnumerator HandleTransferPoints()
    {
        TransferUnclicked.SetActive(false);
        TransferClicked.SetActive(true);

        yield return new WaitForSeconds(delayTime);

        TransferClicked.SetActive(false);
        TransferUnclicked.SetActive(true);


        pointsTransfer.OnTransferClicked();
    }

    /// <summary>
    /// Refreshes the points data first, flashes the close button for 0.1 seconds, and only then
    /// hides the transfer panel.
    /// </summary>
    IEnumerator HandleCloseTransferPoints()
    {
        Debug.Log("Close Transfer Points button clicked");
        pointsManager.GetReceivablesAndGetTransferables();

        CloseTransferUnclicked.SetActive(false);
        CloseTransferClicked.SetActive(true);

        yield return new WaitForSeconds(0.1f);

        CloseTransferClicked.SetActive(false);
        CloseTransferUnclicked.SetActive(true);
        PointTransferPanel.SetActive(false);
    }

    void CheckAuthAnim()
    {

        if (isExeBuild)
            return;

        // Fades alpha to 0 over 0.2 seconds with infinite yoyo loops, so the image pulses between
        // its current alpha and invisible until its tweens are killed.
        CheckAuth.DOFade(0f, 0.2f).SetLoops(-1, LoopType.Yoyo);
    }

    void DisableAuthAnim()
    {
        // Starts a zero-duration fade to full opacity, then DOKill stops the tweens targeting
        // CheckAuth, including any looping fade started by CheckAuthAnim.
        CheckAuth.DOFade(1f, 0);
        CheckAuth.DOKill();
    }
}
