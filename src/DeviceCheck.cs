/*
 * Keeps one persistent object that polls the server once per second and sends the player back to
 * the login scene when the device ID the server holds for the stored user differs from this
 * device's ID. Awake sets up the singleton and takes the base URL from the ApiConfig resource.
 * Start reads the stored user ID and starts the polling loop only when one exists.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Networking;
using Newtonsoft.Json;
using UnityEngine.SceneManagement;

public class DeviceCheck : MonoBehaviour
{
    /// <summary>
    /// Shape of the JSON answer; only deviceId is compared.
    /// </summary>
    [System.Serializable]
    public class DeviceResponse
    {
        public bool status;
        public string message;
        public string deviceId;
    }

    private string m_BaseUrl;
    private ApiConfig apiConfig;

    private string userId;
    private string localDeviceId;

    public string m_LoginSceneName ="Login";

    // Singleton
    public static DeviceCheck Instance { get; private set; }
    public GameObject Dispatcher;

    /// <summary>
    /// Any later instance destroys its own GameObject so the first one keeps polling, and
    /// DontDestroyOnLoad lets the survivor outlive scene changes.
    /// </summary>
    void Awake()
    {
        // Ensure Singleton
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;

        DontDestroyOnLoad(gameObject);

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
        userId = PlayerPrefs.GetString("UserId");
        localDeviceId = SystemInfo.deviceUniqueIdentifier;

        if (string.IsNullOrEmpty(userId))
        {
            Debug.LogError("UserId not found in PlayerPrefs");
            return;
        }

        StartCoroutine(ContinuousDeviceCheck());
    }

    // ============================ Continuous Device Check ============================
    IEnumerator ContinuousDeviceCheck()
    {
        // Each request finishes before the one-second wait begins, so checks never overlap and the
        // real interval is the wait plus the request time.
        while (true)
        {
            yield return StartCoroutine(CheckDeviceId(userId));
            yield return new WaitForSeconds(1.0f); // Check every second
        }
    }

    IEnumerator CheckDeviceId(string userId)
    {
        string url = m_BaseUrl + "/checkdeviceid?userId=" + userId;
        using UnityWebRequest request = UnityWebRequest.Get(url);
        yield return request.SendWebRequest();

        if (request.result == UnityWebRequest.Result.Success)
        {
            string jsonResponse = request.downloadHandler.text;

            try
            {
                DeviceResponse response = JsonConvert.DeserializeObject<DeviceResponse>(jsonResponse);

                // An answer without deviceId gives null, which counts as a mismatch; a body of
                // null makes this line throw, and that lands in the catch below.
                if (response.deviceId != localDeviceId)
                {
                    Debug.LogWarning("Device ID mismatch! Redirecting to Login scene...");
                    // Destroy is deferred to the end of the frame, so LoadScene below still runs;
                    // destroying this object also ends the polling loop.
                    Destroy(SocketIOManager.Instance.gameObject);
                    if (Dispatcher != null)
                    {
                        Destroy(Dispatcher);
                    }
                    Destroy(gameObject);
                    SceneManager.LoadScene(m_LoginSceneName);
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError("JSON Parsing Error: " + e.Message);
            }
        }
        else
        {
            Debug.LogError("Request Error: " + request.error);
        }
    }
}
