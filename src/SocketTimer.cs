/*
 * Keeps one persistent Socket.IO client that gets and shows the round countdown for the selected
 * game. ConnectSocket opens a WebSocket connection carrying the stored userId and, once connected,
 * emits timerData with the admin id and the selected game's id. Each timer event is handled on
 * Unity's main thread: its first entry, if the gameId matches, is parsed from mm:ss and restarts a
 * local countdown coroutine that redraws timerText every 0.2 s and also pushes the seconds to the
 * matching ApiHandler. SocketUIBinder supplies the scene references, and EmitSocketTimerPayload
 * forces a reconnect that sends the subscription again.
 */
using UnityEngine;
using SocketIOClient;
using TMPro;
using SocketIOClient.JsonSerializer;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Collections;
using PimDeWitte.UnityMainThreadDispatcher;
using Newtonsoft.Json.Linq;
using UnityEngine.Rendering;

public class SocketTimer : MonoBehaviour
{
    /// <summary>
    /// Set in Awake by the first instance; later copies destroy themselves, so SocketUIBinder and
    /// other callers reach the one that persists across scene loads.
    /// </summary>
    public static SocketTimer Instance { get; private set; }

    /// <summary>
    /// Replaced on every ConnectSocket call; any previous instance is disconnected and disposed
    /// first, so only one connection delivers timer events.
    /// </summary>
    private SocketIOUnity socket;
    public TextMeshProUGUI timerText;
    string m_SocketTimerUrl = "https://timer-server.example"; // Adjust the URL as needed
    /// <summary>
    /// Assigned from scene objects by SocketUIBinder; the timer handler writes currentTime only
    /// into the one whose case matches the selected game, and skips it if null.
    /// </summary>
    public FunTarget.ApiHandler apiHandlerTarget;
    public FunRoulette.ApiHandler apiHandlerRoulette;
    public FunTripleChance.ApiHandler apiHandlerTripleChance;
    public FunAB.ApiHandler apiHandlerFunAB;

    private float receivedTimeFromServer;    // Timer value received from the server (in seconds)
    private float receivedAtTime;            // Local time when the server timer was received
    private bool isTimerActive = false;      // Whether the local timer countdown is active
    private Coroutine countdownCoroutine;    // Reference to running coroutine
    /// <summary>
    /// One entry of the timer event array; time must be in mm:ss form, for example 01:30, and
    /// gameId must equal the selected game's id for the entry to be used.
    /// </summary>
    [Serializable]
    public class TimerData
    {
        public string gameId;
        public string time;
        public string type;
    }
    [Serializable]
        public class TimerPayload
        {
            public string adminId;
            public string gameId;
        }


    private void Awake()
    {
        Debug.Log("📡 SocketIOManager Awake");

        // The first instance wins; a second one arriving with a newly loaded scene removes its
        // whole GameObject and returns before it can overwrite Instance.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject); // Avoid duplicates
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject); // Optional
    }

    private void Start()
    {
        print("SocketIOManager URL : " + m_SocketTimerUrl);
        // Connects only when NetworkConnectivity exists and reports internet; otherwise no
        // connection is made until EmitSocketTimerPayload or DelayedReconnect runs with
        // connectivity.
        if (NetworkConnectivity.Instance != null && NetworkConnectivity.Instance.IsInternetAvailable())
        {
            ConnectSocket();
        }
    }

    private void StartLocalTimerCountdown(float serverTime)
    {
        // Stopping the previous coroutine keeps a single countdown writing timerText when a new
        // timer event arrives mid-count.
        if (countdownCoroutine != null)
            StopCoroutine(countdownCoroutine);

        countdownCoroutine = StartCoroutine(RunLocalCountdown(serverTime));
    }
    private int lastDisplayedSeconds = -1;



    private IEnumerator RunLocalCountdown(float duration)
    {
        // Real time is used here and in the wait below, so the countdown ignores Time.timeScale
        // and keeps running while game time is paused.
        float endTime = Time.realtimeSinceStartup + duration;

        while (Time.realtimeSinceStartup < endTime)
        {
            // Rounding up keeps the display from reaching 0 early: with 4.3 s left it shows 5, and
            // it turns to 4 only once under 4 s remain.
            int secondsLeft = Mathf.Max(0, Mathf.CeilToInt(endTime - Time.realtimeSinceStartup));

            if (secondsLeft != lastDisplayedSeconds)
            {
                lastDisplayedSeconds = secondsLeft;
            }

            UpdateFormattedTimerText(secondsLeft);
            yield return new WaitForSecondsRealtime(0.2f); // Smooth UI update
        }

        Debug.Log("✅ Countdown finished at 0s.");
        // The loop exits once time reaches endTime, when its last tick may still have shown 1, so
        // 0 is written explicitly.
        UpdateFormattedTimerText(0);
        isTimerActive = false;
    }
    private void UpdateFormattedTimerText(int secondsLeft)
    {
        if (timerText == null)
        {
            return;
        }

        // The selected game is read from PlayerPrefs on every tick, so a game switch changes the
        // format on the next update.
        string selectedGame = PlayerPrefs.GetString("SelectedGame", "Fun Target");
        string formattedTime;

        if (selectedGame == "Triple Fun")
        {
            // Only the Minutes and Seconds parts are printed, so 90 becomes 01:30 while 3725
            // becomes 02:05 because the hour is dropped.
            var ts = TimeSpan.FromSeconds(secondsLeft);
            formattedTime = string.Format("{0:00}:{1:00}", ts.Minutes, ts.Seconds);
        }
        else if (selectedGame == "Fun AB")
        {
            // Two-digit padding, so 5 shows as 05; the branch below shows it as 5.
            formattedTime = secondsLeft.ToString("00");
        }
        else
        {
            formattedTime = secondsLeft.ToString("0");
        }

        // Comparing first avoids reassigning the same string on the several 0.2 s ticks that fall
        // within one displayed second.
        if (timerText.text != formattedTime)
        {
            timerText.text = formattedTime;
        }
    }

    private void ConnectSocket()
    {
        // Check for existing active connection
        if (socket != null && socket.Connected)
        {
            Debug.Log("...⚠️ Socket already connected. Skipping ConnectSocket.");
            return;
        }

        // Cleanup any old socket
        if (socket != null)
        {
            // A socket that exists but is not connected is torn down and rebuilt rather than
            // reused.
            Debug.Log("..Disposing previous socket connection...");
            socket.Disconnect();
            socket.Dispose();
            socket = null;
        }

        print("++Connecting to Socket.IO server...");

        // Prepare userId & query
        string userId = PlayerPrefs.GetString("UserId");
        string connectionUrl = $"{m_SocketTimerUrl}?userId={Uri.EscapeDataString(userId)}";

        // Create socket instance ONCE
        socket = new SocketIOUnity(m_SocketTimerUrl, new SocketIOOptions
        {
            Transport = SocketIOClient.Transport.TransportProtocol.WebSocket,
            Reconnection = false,
            Query = new Dictionary<string, string>
            {
                {"userId", userId}
            },
            ExtraHeaders = new Dictionary<string, string>()
        });

        // JSON serializer
        socket.JsonSerializer = new SocketIOClient.Newtonsoft.Json.NewtonsoftJsonSerializer();

        // Event: On Connected
        socket.OnConnected += (sender, e) =>
        {
            // Socket.IO callbacks do not run on Unity's main thread; enqueueing moves the
            // PlayerPrefs reads and the emit onto it.
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                Debug.Log("Socket Successfully connected to the Socket.IO server");

                string selectedGame = PlayerPrefs.GetString("SelectedGame", "Fun Target");
                string gameId = SELSAVIO.GameDataManager.GetGameId(selectedGame);

                Debug.LogError("Selected Game SOCKET: " + selectedGame + "  -" + gameId);

                // Sent as timerData on every successful connect, so reconnecting after a game
                // change sends the new gameId.
                var payLoadObj = new
                {
                    adminId = PlayerPrefs.GetString("AdminId"),
                    gameId = gameId
                };
                string jsonPayload = JsonConvert.SerializeObject(payLoadObj);
                socket.EmitStringAsJSON("timerData", jsonPayload);
            });
        };

        socket.On("timer", response =>
        {
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                try
                {
                    // Deserialize to a List<TimerData>
                    List<TimerData> timerList = JsonConvert.DeserializeObject<List<TimerData>>(response.ToString());

                    // Only the first entry is used; an empty or null array just logs a warning and
                    // leaves any running countdown as it was.
                    if (timerList != null && timerList.Count > 0)
                    {
                        TimerData firstTimer = timerList[0];

                        string selectedGame = PlayerPrefs.GetString("SelectedGame", "Fun Target");
                        string gameId = SELSAVIO.GameDataManager.GetGameId(selectedGame);

                        // Timers for other games are ignored, tying the countdown to the game
                        // selected at the moment the event is handled.
                        if (firstTimer.gameId == gameId)
                        {
                            // MM:SS test
                            if (TimeSpan.TryParseExact(firstTimer.time, @"mm\:ss", null, out TimeSpan ts))
                            {
                                // 01:30 parses to 90 seconds; a string not in mm:ss form, such as
                                // a bare 90, fails TryParseExact and goes to the warning branch.
                                int secondsLeft = (int)ts.TotalSeconds;

                                receivedTimeFromServer = secondsLeft;
                                receivedAtTime = Time.realtimeSinceStartup;
                                isTimerActive = true;
                                StartLocalTimerCountdown(secondsLeft);

                                // Each case label is compared exactly with the stored game name; a
                                // value matching none logs a warning, and the local countdown
                                // above has already started either way.
                                switch (selectedGame)
                                {
                                    case "Fun Targett":
                                        if (apiHandlerTarget != null) apiHandlerTarget.currentTime = secondsLeft;
                                        break;

                                    case "Fun Roullett":
                                        if (apiHandlerRoulette != null) apiHandlerRoulette.currentTime = secondsLeft;
                                        break;

                                    case "Triple Funt":
                                        if (apiHandlerTripleChance != null) apiHandlerTripleChance.currentTime = secondsLeft;
                                        break;

                                    case "Fun ABt":
                                        if (apiHandlerFunAB != null) apiHandlerFunAB.currentTime = secondsLeft;
                                        break;

                                    default:
                                        Debug.LogWarning("⚠ No matching ApiHandler found for game: " + selectedGame);
                                        break;
                                }
                            }
                            else
                            {
                                Debug.LogWarning("⛔ Could not parse timer string: '" + firstTimer.time + "'");
                            }
                        }
                        else
                        {
                            Debug.LogError("GameId does not match. Ignoring timer update.");
                        }
                    }
                    else
                    {
                        Debug.LogWarning("Timer data list is empty or null.");
                    }
                }
                catch (Exception e)
                {
                    // Malformed JSON or a shape mismatch ends up here, is logged, and leaves the
                    // running countdown unchanged.
                    Debug.LogWarning("Error handling 'timer' event: " + e.Message);
                }
            });
        });

        // Event: OnDisconnect
        socket.OnDisconnected += (sender, e) =>
        {
            Debug.Log("❌ Disconnected from Socket.IO Server: " + e);
        };
        // Event: OnReconnectAttempt

        socket.OnReconnectAttempt += (sender, e) =>
        {
            Debug.Log("Reconnect attempt...");
        };

        // Connect safely
        socket.Connect();
    }
    /// <summary>
    /// Forces a fresh connection, after which the OnConnected handler emits timerData with the
    /// current selection; without connectivity it does nothing and leaves any existing socket in
    /// place.
    /// </summary>
    public void EmitSocketTimerPayload()
    {
        if (NetworkConnectivity.Instance != null && NetworkConnectivity.Instance.IsInternetAvailable())
        {
            if (socket != null)
            {
                socket.Disconnect();
                socket.Dispose();
                socket = null;
            }

            ConnectSocket();
        }
    }

    /// <summary>
    /// Waits in scaled game time, so a zero Time.timeScale stalls it; ConnectSocket then returns
    /// early if the socket is already connected.
    /// </summary>
    private IEnumerator DelayedReconnect(float delay)
    {
        yield return new WaitForSeconds(delay);
        if (NetworkConnectivity.Instance != null && NetworkConnectivity.Instance.IsInternetAvailable())
        {
            ConnectSocket();
        }
    }


}
