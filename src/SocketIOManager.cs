/*
 * Keeps one persistent Socket.IO connection that checks every second whether the stored user is
 * still logged in on this device. Awake makes a singleton that survives scene loads and derives
 * the server root from the configured base URL. Start and each resume connect only when
 * connectivity reports internet. Once connected, a coroutine emits checkStatus, and each
 * statusResponse compares the returned device id with the local one. A mismatch sets a PlayerPrefs
 * flag, loads a login scene and destroys this manager. Socket callbacks queue their Unity work
 * through the main-thread dispatcher.
 */
using Newtonsoft.Json;
using PimDeWitte.UnityMainThreadDispatcher;
using SELSAVIO;
using SocketIOClient;
using SocketIOClient.JsonSerializer;
using SocketIOClient.Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SocketIOManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; later copies destroy themselves in Awake.
    /// </summary>
    public static SocketIOManager Instance { get; private set; }

    private ApiConfig apiConfig;
    public string m_BaseUrl;
    private SocketIOUnity socket;
    /// <summary>
    /// Only scheme and host of the base URL plus a trailing slash, so any port, path or query is
    /// dropped; stays null if parsing fails.
    /// </summary>
    private string serverUrl;
    public GameObject loaderUI;

    /// <summary>
    /// Kept so a new connection or a disconnect can stop the running status loop before another
    /// starts.
    /// </summary>
    private Coroutine checkStatusCoroutine;

    private bool shouldReconnectAfterPause = false;
    private bool isConnecting = false;

    /// <summary>
    /// Chooses the login scene: Login-Exe when true, Login otherwise.
    /// </summary>
    public bool isExeCheck;

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);

        // Without this Resources asset Awake stops early and serverUrl stays null.
        apiConfig = Resources.Load<ApiConfig>("ApiConfig");
        if (apiConfig == null)
        {
            Debug.LogError("ApiConfig not found in Resources");
            return;
        }

        m_BaseUrl = apiConfig.baseUrl;

        try
        {
            // Uri throws on a malformed or relative base URL; the error is only logged.
            Uri uri = new Uri(m_BaseUrl);
            serverUrl = uri.Scheme + "://" + uri.Host + "/";
        }
        catch (Exception ex)
        {
            Debug.LogError($"Invalid base URL format: {m_BaseUrl} | Error: {ex.Message}");
        }
    }

    void Start()
    {
        print("SocketIOManager URL : " + serverUrl);
        // Without internet no socket is created until the app is resumed.
        if (NetworkConnectivity.Instance != null && NetworkConnectivity.Instance.IsInternetAvailable())
        {
            ConnectSocket();
        }
    }





    void ConnectSocket()
    {
        // A connected socket is kept, so repeated calls never open a second connection.
        if (socket != null && socket.Connected)
        {
            Debug.Log("...⚠️ Socket already connected. Skipping ConnectSocket.");
            return;
        }

        // A stale socket is disconnected and disposed so its handlers stop firing before the
        // replacement is built.
        if (socket != null)
        {
            Debug.Log("..Disposing previous socket connection...");
            socket.Disconnect();
            socket.Dispose();
            socket = null;
        }

        isConnecting = true;
        
        print("++Connecting to Socket.IO server...");
        string userId = PlayerPrefs.GetString("UserId");

        // WebSocket only, with the stored user id as a query parameter; library reconnection is
        // off, so new connections come only from Start or a resume.
        socket = new SocketIOUnity(serverUrl, new SocketIOOptions
        {
            Transport = SocketIOClient.Transport.TransportProtocol.WebSocket,
            Query = new Dictionary<string, string>
            {
                {"userId", userId }
            },
            ExtraHeaders = new Dictionary<string, string>(),
            Reconnection = false
        });
        socket.JsonSerializer = new NewtonsoftJsonSerializer();


        socket.OnConnected += (sender, e) =>
        {
            // Socket events arrive off Unity's main thread, so UI, PlayerPrefs and coroutine calls
            // are queued to run there.
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                isConnecting = false;
                Debug.Log("✅ Socket Successfully connected to the Socket.IO server");
                if (loaderUI != null)
                {
                    loaderUI.SetActive(false);
                }
                // Falls back to Fun Target when no game was saved; the looked-up id is only
                // logged.
                string selectedGameName = PlayerPrefs.GetString("SelectedGame", "Fun Target");
                string selectedGameId = GameDataManager.GetGameId(selectedGameName);
                Debug.LogError("Selected Game SOCKET: " + selectedGameName + "  -" + selectedGameId);

                // Stop existing coroutine if running
                if (checkStatusCoroutine != null)
                    StopCoroutine(checkStatusCoroutine);

                // Start new coroutine
                checkStatusCoroutine = StartCoroutine(EmitCheckStatusCoroutine());
                              
            });

        };


        socket.On("statusResponse", (response) =>
        {
            try
            {
                // The payload is read as a JSON array of status objects, and only the first
                // element's deviceId is compared.
                string rawJson = response.ToString();
                List<StatusResponseData> statusList = JsonConvert.DeserializeObject<List<StatusResponseData>>(rawJson);

                if (statusList != null && statusList.Count > 0)
                {
                    UnityMainThreadDispatcher.Instance().Enqueue(() =>
                    {
                        string serverDeviceId = statusList[0].deviceId;
                        string localDeviceId = SystemInfo.deviceUniqueIdentifier;

                        // Matching ids clear the flag; any other value, null included, sets it to
                        // 1 and returns the user to login.
                        if (serverDeviceId == localDeviceId)
                        {                         
                            PlayerPrefs.SetInt("DeviceMismatchFlag", 0);
                            PlayerPrefs.Save();
                        }
                        else
                        {                          
                            PlayerPrefs.SetInt("DeviceMismatchFlag", 1);
                            PlayerPrefs.Save();
                            StartCoroutine(LoadLoginAfterDelay());  
                        }


                    });
                }
                else
                {
                    // An empty or null list only logs a warning and leaves the flag unchanged.
                    UnityMainThreadDispatcher.Instance().Enqueue(() =>
                    {                        
                        Debug.LogWarning("⚠️ statusResponse is empty.");
                    });
                }
            }
            catch (Exception ex)
            {
                // Parse errors are caught inside the socket callback and logged on the main
                // thread.
                UnityMainThreadDispatcher.Instance().Enqueue(() =>
                {                  
                    Debug.LogError("❌ Error parsing statusResponse: " + ex.Message);
                });
            }
        });



        // Stops the status loop; nothing here reconnects.
        socket.OnDisconnected += (sender, e) =>
        {
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                Debug.Log("❌ Disconnected from Socket.IO Server: " + e);

                isConnecting = false;

                // Stop the coroutine
                if (checkStatusCoroutine != null)
                {
                    StopCoroutine(checkStatusCoroutine);
                    checkStatusCoroutine = null;
                }
            });
        };


        socket.OnReconnectAttempt += (sender, e) =>
        {
            Debug.Log("Reconnect attempt...");
        };

        socket.Connect();
    }

    /// <summary>
    /// After one second loads the login scene, then destroys this manager; a destroyed object
    /// compares equal to null, so a later manager can take Instance.
    /// </summary>
    IEnumerator LoadLoginAfterDelay()
    {
        yield return new WaitForSeconds(1);
        if (isExeCheck)
        {
            SceneManager.LoadScene("Login-Exe");

        }
        else
        {
            SceneManager.LoadScene("Login");
        }
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Serializes any payload with Newtonsoft and sends it as a JSON string; ConnectSocket must
    /// have created the socket first.
    /// </summary>
    public void Emit(string eventName, object payload)
    {
        // Convert the payload object to a JSON string.
        string payloadJson = JsonConvert.SerializeObject(payload);

        // Emit the event with the JSON string payload.
        socket.EmitStringAsJSON(eventName, payloadJson);
    }

    private void OnApplicationQuit()
    {
        if (socket != null)
        {
            socket?.Disconnect();
            socket.Dispose();
            socket = null;
        }
    }

    /// <summary>
    /// Pausing disconnects and disposes the socket; resuming shows the loader and reconnects after
    /// half a second.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            Debug.Log("App paused. Disconnecting socket...");

            if (socket != null)
            {
                Debug.Log("..Disposing previous socket connection...");
                socket?.Disconnect();
                socket.Dispose();
                socket = null;
            }
        }
        else
        {
            Debug.Log("App resumed. Checking login status...");
            // The loader stays visible until OnConnected hides it, so it remains shown when no
            // internet is found.
            loaderUI.SetActive(true);

            StartCoroutine(CheckStatusAfterResume(0.5f));
        }
    }

    private IEnumerator CheckStatusAfterResume(float delay)
    {
        yield return new WaitForSeconds(delay);
        if (NetworkConnectivity.Instance != null && NetworkConnectivity.Instance.IsInternetAvailable())
        {
            ConnectSocket();
        }
    }



    /// <summary>
    /// Loops until stopped, emitting only while connected, so short gaps skip sends without ending
    /// the loop.
    /// </summary>
    IEnumerator EmitCheckStatusCoroutine()
    {
        while (true)
        {
            if (socket != null && socket.Connected)
            {
                EmitCheckStatus();  // Emit status every second
            }

            yield return new WaitForSeconds(1f); // Wait 1 second before next emit
        }
    }
    string serverDeviceId = "";
    /// <summary>
    /// Sends the stored user id and this device's unique identifier; replies are handled by the
    /// statusResponse listener.
    /// </summary>
    public void EmitCheckStatus()
    {
        if (socket != null && socket.Connected)
        {
            string userId = PlayerPrefs.GetString("UserId");

            string deviceId = SystemInfo.deviceUniqueIdentifier;

            string payloadJson = JsonConvert.SerializeObject(new UserIdPayload
            {
                userId = userId,
                deviceId = deviceId
            });
            socket.EmitStringAsJSON("checkStatus", payloadJson);
        }
        else
        {
            Debug.LogError("⚠️ Socket not connected. Cannot emit checkStatus.");
        }
    }

    /// <summary>
    /// Body of checkStatus; field names become the JSON keys.
    /// </summary>
    [Serializable]
    public class UserIdPayload
    {
        public string userId;

        public string deviceId;
    }

    /// <summary>
    /// One element of the statusResponse array; only deviceId is read.
    /// </summary>
    [Serializable]
    public class StatusResponseData
    {
        public bool isLoggedIn;

        public string deviceId;
        public string error;
    }





}
