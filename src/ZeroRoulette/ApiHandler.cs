/*
 * Runs one roulette round against an HTTP backend from a single Unity component. StartGame
 * resolves a game id from saved preferences and fires GET requests for history, win amount,
 * previous bets and the round timer, and each JSON reply goes to its own handler, which updates
 * the wheel, the bets or the UI. The timer reply starts a once-a-second countdown on currentTime.
 * Each tick calls UpdateTimerUI, which closes betting, places an automatic bet and requests the
 * round's result at fixed seconds, while Update fills a progress image from the same currentTime.
 * A monitor coroutine switches to a local countdown when connectivity drops and back when it
 * returns. Other classes read results through the getters and call SetTake, CreateBet and
 * GetUserBalance.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace ZeroRoulette
{
    public class ApiHandler : MonoBehaviour
    {
        /// <summary>
        /// Set by the first instance to wake up; any later instance destroys its own GameObject in
        /// Awake.
        /// </summary>
        public static ApiHandler Instance { get; private set; }

        // URL


        private ApiConfig apiConfig;


        /// <summary>
        /// Prefix for every request URL. Awake overwrites it from the ApiConfig asset, so the
        /// Inspector value is only used when that asset cannot be loaded.
        /// </summary>
        public string m_BaseUrl;
        /// <summary>
        /// Path suffixes appended to m_BaseUrl for the take POST, the balance GET and the load-data
        /// GET.
        /// </summary>
        string m_Take = "/take";
        string m_Balance = "/getbalance";
        string m_GetLoadData = "/getloaddata"; 

        [HideInInspector]
        public float playerBalance;

        [Header("No Touch Object")]
        public GameObject m_NoTouchObject;
        /// <summary>
        /// Lets the no-touch blocker be hidden on the first timer tick handled while the server
        /// countdown drives the display, and never again after that.
        /// </summary>
        bool hasNoTouchBeenDisabled = false;

        /// <summary>
        /// Draw number from the winresult reply, kept as the raw string and returned by
        /// GetWinningNumberValue.
        /// </summary>
        string winningNumber;
        int winAmount;
        int m_WinNumber;
        /// <summary>
        /// True after a previous-bet reply that contained bets. The history handler reads it to
        /// leave the initial wheel pose to ProcessPreviousBetData.
        /// </summary>
        bool isPrevBetDataValue;

        [Space(10)]
        [Header("Exe Type")]

        [Space(10)]
        [Header("Timer Fill Image")]
        public Image timerFillImage;

        private float targetFill;  
        


        /// <summary>
        /// When set, the demo message text is cleared at the moment betting closes.
        /// </summary>
        public bool isExeBuild;  

        [Header("Booster")]
        public GameObject m_BoosterObject;    
        public TMP_Text m_BoosterText; 

        /// <summary>
        /// Seconds the booster badge stays visible before HideBoosterAfterDelay closes it.
        /// </summary>
        private const float BOOSTER_DISPLAY_TIME = 5f;
        /// <summary>
        /// Duration in seconds of both the scale-in and the scale-out tween of the badge.
        /// </summary>
        private const float BOOSTER_ANIM_TIME = 0.3f;
        private RectTransform boosterRect;

        /// <summary>
        /// Scale the badge grows to and is restored to after closing. Awake captures it from the
        /// layout before hiding the badge.
        /// </summary>
        private Vector3 boosterScale = Vector3.one;
        /// <summary>
        /// Pending auto-close. It is stopped whenever the badge is shown again or closed, so only
        /// one is pending at a time.
        /// </summary>
        private Coroutine boosterCoroutine;

        /// <summary>
        /// Booster multiplier from the first entry of the winresult reply.
        /// </summary>
        int winBooster;

        // Timer

        int _currentTime; 

        Coroutine countdownCoroutine;

        /// <summary>
        /// The frame-boundary ticks at 59 or more clear both flags, so each round can blink and
        /// close betting once.
        /// </summary>
        private bool isBlinked = false; // Flag to ensure blink starts only once
        private bool noMoreBetsCalled = false; // Flag to ensure the method is called once

        /// <summary>
        /// Full round length in seconds, used as the divisor for the fill image. Update returns
        /// early if it is zero or below.
        /// </summary>
        float maxRoundTime = 60f;
        float socketUpdateTimeout = 2f;




        /// <summary>
        /// True while LocalTimerCoroutine owns the display. HandleTimerUpdate then only records the
        /// time of the tick.
        /// </summary>
        bool isUsingLocalTimer = false;
        Coroutine localTimerCoroutine;
        /// <summary>
        /// Seconds left on the offline countdown, seeded from currentTime when the switch happens.
        /// </summary>
        float localTimer = 0f;
        /// <summary>
        /// Time.time of the last server tick handled, or of the moment connectivity came back.
        /// </summary>
        float lastSocketTimerUpdateTime = 0f;

        Coroutine internetMonitorCoroutine;

        /// <summary>
        /// When set, CountdownTimer exits after its next one-second wait. A successful take reply
        /// clears it.
        /// </summary>
        public bool isTimerFrozen = false;

        /// <summary>
        /// Query prefix for the timer request; GetTimer appends gameId directly after the equals
        /// sign.
        /// </summary>
        string m_Timer = "/gettimer?gameId=";

        /// <summary>
        /// The running server countdown. Null means none is running, which ProcessTimeResponse and
        /// StopLocalTimer check before starting one.
        /// </summary>
        Coroutine timerCoroutine;

        /// <summary>
        /// Seconds left in the round as the server countdown last set them. It is shared by
        /// CountdownTimer, Update, the local timer seed and the previous-bet handler.
        /// </summary>
        public float currentTime;  
        /// <summary>
        /// Seconds the fill image treats as elapsed, advanced every frame and resynced when it
        /// drifts from currentTime.
        /// </summary>
        float roundElapsedTime = 0f;  

        /// <summary>
        /// Resolved from the saved game name in StartGame and GetLoadData. Every request sends it.
        /// </summary>
        public string gameId; 
        /// <summary>
        /// currentTime truncated at the end of the previous frame. It is -1 until the first frame,
        /// so the reset check is skipped on that frame.
        /// </summary>
        int lastTrackedTime = -1;

        /// <summary>
        /// Makes the history reply set the initial wheel pose at most once for this component's
        /// lifetime.
        /// </summary>
        bool hasSetLatestHistoryReward = false;
        /// <summary>
        /// Wheel number for the initial pose, with "00" stored as 37. It stays -1 until a history
        /// or previous-bet reply sets it.
        /// </summary>
        public int latestHistoryReward = -1;

        /// <summary>
        /// Latest draw number as a string, with "00" stored as "37", also saved under
        /// LATEST_HISTORY_KEY.
        /// </summary>
        public string latestHistoryData;

        /// <summary>
        /// PlayerPrefs key that ProcessPreviousBetData reads back when a bet entry has no result
        /// number.
        /// </summary>
        private const string LATEST_HISTORY_KEY = "LatestHistoryDrawNoFunRoullete";

        /// <summary>
        /// Makes CheckPreviousWinnValue run only for the first successful win-amount reply.
        /// </summary>
        bool isPrevChecked;


        /// <summary>
        /// testBetKey holds the key of the bet group being restored: numbers joined by dashes, as
        /// used in the previous-bet reply.
        /// </summary>
        [Header("Test Matching Bet")]
        string testBetKey;


        private void Awake()
        {



            // The first instance becomes the singleton and sets itself up. Any duplicate skips all
            // setup and is destroyed below.
            if (Instance == null)
            {
                Instance = this;



                // Blocks input until the first server tick handled by HandleTimerUpdate hides it.
                m_NoTouchObject.SetActive(true);



                // The scale is read before the badge is hidden, so ShowBooster and CloseBooster
                // can restore the laid-out size later.
                if (m_BoosterObject != null)
                {
                    boosterRect = m_BoosterObject.GetComponent<RectTransform>();
                    boosterScale = boosterRect.localScale;
                    m_BoosterObject.SetActive(false);
                }

                if (m_BoosterText != null)
                    m_BoosterText.text = string.Empty;



                // Loads the asset from a Resources folder. If it is missing, the error is logged
                // and m_BaseUrl keeps its Inspector value.
                apiConfig = Resources.Load<ApiConfig>("ApiConfig");

                if (apiConfig == null)
                {
                    Debug.LogError("ApiConfig not found in Resources");
                    return;
                }

                m_BaseUrl = apiConfig.baseUrl;
                Debug.Log("Base URL set to: " + m_BaseUrl);



                return;
            }

            Destroy(gameObject);
        }



        void Start()
        {


            // If a winning number was already stored in WheelData, the wheel is posed on it before
            // any request goes out.
            if (WheelData.IsSet)
            {
                m_WinNumber = WheelData.WinNumber;
                UIManager.Instance.spineRoulleteController.SetInitialAnim(m_WinNumber);
                Debug.Log($"🎯 Wheel pre-set to: {m_WinNumber}");
            }


            // Resets the round length here as well as at the field's declaration, so an Inspector
            // or serialized value cannot change it.
            maxRoundTime = 60f;


            StartGame();
        }

        void OnApplicationPause(bool pause)
        {
            // Pausing only logs. The resume branch stops the server countdown, runs the UI
            // close-button handler and restarts the whole request sequence.
            if (pause)
            {
                // App paused (includes notification open on Android)
                Debug.Log("App paused. Disconnecting...");
            }
            else
            {
                Debug.Log("App resumed. Re-fetching timer...");

                if (timerCoroutine != null)
                {
                    StopCoroutine(timerCoroutine); // ✅ Stop local countdown safely
                    timerCoroutine = null;
                }

                // Runs the same handler as the close button before the request sequence restarts.
                UIManager.Instance.OnCloseButtonClicked();

                StartGame();
            }
        }

        void OnApplicationFocus(bool hasFocus)
        {
            // Gaining focus does the same work as resuming from pause. If both events fire,
            // StartGame runs twice, but its monitor restart keeps a single monitor.
            if (hasFocus)
            {

                Debug.Log("Focus gained — resume or refresh timer");


                if (timerCoroutine != null)
                {
                    StopCoroutine(timerCoroutine); // ✅ Stop local countdown safely
                    timerCoroutine = null;
                }


                UIManager.Instance.OnCloseButtonClicked();


                StartGame();




            }
            else
            {
                Debug.Log("Focus lost — maybe user opened notification panel");
            }
        }


        /// <summary>
        /// Each call replaces the internet monitor coroutine, stopping the one before. The gameId
        /// must be set before the requests below, because each of them reads it.
        /// </summary>
        public void StartGame()
        {


            // Stopping the old monitor first keeps only one connectivity loop running, however
            // often StartGame is called.
            if (internetMonitorCoroutine != null) StopCoroutine(internetMonitorCoroutine);
            internetMonitorCoroutine = StartCoroutine(CheckInternetAndTimerContinuity());


            // "None" is the fallback name when no game was selected. The game data manager maps
            // the name to the id sent with every request.
            string selectedGame = PlayerPrefs.GetString("SelectedGame", "None");
            gameId = SELSAVIO.GameDataManager.GetGameId(selectedGame);




            Debug.Log("🎯 Game ID for Fun Roullet: " + gameId);

            PlayerData.Instance.SetPlayerBalance(false);

            // These requests run concurrently and their replies can arrive in any order. History
            // and previous bets both set the wheel's initial pose.
            GetHistory(gameId);



            GetWinAmount();

            GetPreviousBetData();



            // The timer reply starts the countdown, which drives the rest of the round.
            GetTimer();




        }




        // Load Data

        public void GetLoadData()
        {
            // Get Selected Game Name
            string selectedGame = PlayerPrefs.GetString("SelectedGame", "None");

            // Map to Game ID using Dictionary
            gameId = SELSAVIO.GameDataManager.GetGameId(selectedGame);
            Debug.Log("🎯 Game ID for Fun Target: " + gameId);


            // PlayerPrefs returns an empty string for a missing UserId or AdminId, and the empty
            // value is sent as is.
            string userId = PlayerPrefs.GetString("UserId");  
            string adminId = PlayerPrefs.GetString("AdminId");

            string apiUrl = $"{m_BaseUrl}{m_GetLoadData}?id={userId}&gameId={gameId}&adminId={adminId}";
            Debug.Log("📡 Calling GetLoadData: " + apiUrl);

            // Only the success path reaches ProcessGetLoadDataResponse. A failed request is logged
            // inside GetRequest.
            StartCoroutine(GetRequest(apiUrl, ProcessGetLoadDataResponse));
        }


        // MY NOTES: FOR PARSING RESPONSE AND SHIFTING CONTROL TO THROUGH RESPONSE BEFORE PASSING TO OTHER SCRIPTS

        [System.Serializable]
        public class GetLoadDataResponse
        {
            public bool success;
            public int winBalance;
            public string winnerno;
            /// <summary>
            /// JsonUtility fills this list from the reply's draws array. It is null when the reply
            /// has no such array.
            /// </summary>
            public List<LoadDataDraw> draws;
        }

        [System.Serializable]
        public class LoadDataDraw
        {
            public string drawno;
            public int drawqty;
            public int drawtotal;
            public string label;
        }

        /// <summary>
        /// Parses the load-data reply with JsonUtility and stores the winner number in m_WinNumber.
        /// The draws are only logged.
        /// </summary>
        void ProcessGetLoadDataResponse(string json)
        {
            Debug.Log("📦 GetLoadData Raw Response: " + json);
            try
            {
                GetLoadDataResponse response = JsonUtility.FromJson<GetLoadDataResponse>(json);
                if (response != null && response.success)
                {
                    Debug.Log($"✅ WinBalance: {response.winBalance}");
                    Debug.Log($"✅ WinnerNo: {response.winnerno}");


                    // A non-numeric winnerno throws here and ends in the catch below, which leaves
                    // m_WinNumber unchanged.
                    m_WinNumber = int.Parse(response.winnerno);

                    if (response.draws != null)
                    {
                        foreach (var draw in response.draws)
                        {
                            Debug.Log($"🎯 Draw -> drawno: {draw.drawno}, drawqty: {draw.drawqty}, drawtotal: {draw.drawtotal}, label: {draw.label}");
                        }
                    }
                }
                else
                {
                    Debug.LogError("❌ GetLoadData response failed or null.");
                }
            }
            catch (Exception e)
            {
                Debug.LogError("❌ Error parsing GetLoadData response: " + e.Message);
            }
        }


        // TIMER WORKING


        public void GetTimer()
        {


            // The URL is the base, the timer query prefix and the game id, with no other
            // parameters.
            string url = m_BaseUrl + m_Timer + gameId;

            StartCoroutine(GetRequest(url, ProcessTimeResponse));
        }

        /// <summary>
        /// Shape of the timer reply. Only time is read, as an "mm:ss" string.
        /// </summary>
        [System.Serializable]
        class TimeApiResponse
        {
            public string time;
            public string gameId;
            public string type;
        }

        /// <summary>
        /// Turns the server's "mm:ss" into seconds and restarts the countdown when the value
        /// differs or no countdown runs, so a repeated identical reply does not reset the tick
        /// phase.
        /// </summary>
        void ProcessTimeResponse(string json)
        {

            try
            {


                var response = JsonUtility.FromJson<TimeApiResponse>(json);

                if (response != null && !string.IsNullOrEmpty(response.time))
                {
                    // Parse "mm:ss" to total seconds
                    string[] parts = response.time.Split(':');
                    if (parts.Length == 2 &&
                        int.TryParse(parts[0], out int minutes) &&
                        int.TryParse(parts[1], out int seconds))
                    {
                        // "00:45" gives 45 and "01:05" gives 65. Any other shape, such as "45" or
                        // "1:2:3", falls to the format error below.
                        float serverTotalSeconds = (minutes * 60) + seconds;

                        // Check if timer is different from current time, or no countdown runs
                        if (serverTotalSeconds != currentTime || timerCoroutine == null)
                        {
                            // currentTime is set before the restart, so the new countdown shows
                            // the server value on its first tick.
                            currentTime = serverTotalSeconds;

                            // Stop previous coroutine if exists (global variable)
                            if (timerCoroutine != null)
                            {
                                // Stopping the old countdown ensures two coroutines never
                                // decrement currentTime together.
                                StopCoroutine(timerCoroutine);
                                timerCoroutine = null;
                            }

                            // Start new countdown
                            timerCoroutine = StartCoroutine(CountdownTimer());
                        }
                        else
                        {
                            Debug.Log("🔁 Server timer matched current, skipping restart.");
                        }
                    }
                    else
                    {
                        Debug.LogError("❌ Invalid time format received: " + response.time);
                    }
                }
                else
                {
                    Debug.LogWarning("⚠️ Timer API response invalid or missing time.");
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("❌ JSON Parse Error in ProcessTimeResponse: " + ex.Message);
            }
        }







        /// <summary>
        /// Shows currentTime, waits one real-time second so the game's time scale has no effect,
        /// then decrements. For example, from 1 it shows 1 and drops to 0, and HandleTimerUpdate(0)
        /// rotates the wheel. The next tick shows 0, drops to -1 and wraps to 59 without a handler
        /// call, and the tick after that shows 59, which resets the per-round flags.
        /// </summary>
        IEnumerator CountdownTimer()
        {

            while (true)
            {
                UpdateTimerUI(currentTime);

                yield return new WaitForSecondsRealtime(1f);
                currentTime -= 1f;

                if (isTimerFrozen)
                {
                    // The coroutine exits without starting another, so the display stays still
                    // until something starts a new countdown.
                    yield break;
                }

                if (currentTime < 0)
                {
                    // Wrapping to 59 starts the next round locally without waiting for a server
                    // reply.
                    currentTime = 59f;
                }
                else
                {
                    HandleTimerUpdate(currentTime);
                }
            }
        }



        /// <summary>
        /// Fills the round progress image each frame in one of three ways. A jump up of more than 5
        /// seconds, for example from 2 to 59, is a new round and empties the bar. A drift over 1.5
        /// seconds resyncs it: with currentTime 40 and elapsed 15, |60-40-15| is 5, so elapsed
        /// becomes 20 and fill 0.333. Otherwise elapsed grows by the frame time for smooth
        /// movement.
        /// </summary>
        void Update()
        {
            if (timerFillImage == null || maxRoundTime <= 0) return;

            // detect round reset or bad timing
            if (lastTrackedTime != -1 && (currentTime > lastTrackedTime + 5))
            {
                // reset round for new timer
                roundElapsedTime = 0f;
                timerFillImage.fillAmount = 0f;
            }
            else if (Mathf.Abs(maxRoundTime - currentTime - roundElapsedTime) > 1.5f)
            {
                // sync elapsed time with visible second
                roundElapsedTime = maxRoundTime - currentTime;
                timerFillImage.fillAmount = Mathf.Clamp01(roundElapsedTime / maxRoundTime);
            }
            else
            {
                roundElapsedTime += Time.deltaTime;
                roundElapsedTime = Mathf.Clamp(roundElapsedTime, 0f, maxRoundTime);
                timerFillImage.fillAmount = roundElapsedTime / maxRoundTime;
            }

            // Records the truncated second for the next frame's round-reset check.
            lastTrackedTime = (int)currentTime;
        }



        void HandleTimerUpdate(float time)
        {
            lastSocketTimerUpdateTime = Time.time; // always update, even if local timer used



            // While offline the local countdown owns the display, so neither the zero handling nor
            // the blocker change runs from server ticks.
            if (isUsingLocalTimer) return;



            // The countdown only moves in whole-second steps from a whole-second server value, so
            // the exact comparison with zero holds on the last tick.
            if (time == 0f)
            {
                Debug.Log("🕛 Socket Timer reached 0. Local Timer also considered 0");
                HandleZeroTime();
            }

            // The blocker is hidden once, on the first handled tick, because the timer is running
            // from then on.
            if (!hasNoTouchBeenDisabled)
            {
                m_NoTouchObject.SetActive(false);
                hasNoTouchBeenDisabled = true;
            }
        }



        /// <summary>
        /// Called once a second by either countdown with the seconds left. It drives the round's
        /// phases from that value: blinking, closing bets, the close button, the result request at
        /// 2 and the flag reset at 59 and above.
        /// </summary>
        void UpdateTimerUI(float time)
        {

            if (UIManager.Instance != null)
            {
                // The "0" format rounds to a whole number, so 9.6 shows as "10".
                string newText = time.ToString("0");



                // Only update if changed
                if (UIManager.Instance.m_TimerText.text != newText)
                {
                    UIManager.Instance.m_TimerText.text = newText;
                }
                else
                {
                    // ⏳ Force sync when timer value is same but expected change
                    if (time == 0f)
                    {



                        // Rewrites "0" even when the text already matches, so the zero second is
                        // always written to the label.
                        UIManager.Instance.m_TimerText.text = "0";
                    }
                }
            }

            // The tick sound plays every second once the win animation has finished.
            if (UIManager.Instance.isWinAnimCompleted && SoundManager.Instance != null)
            {
                SoundManager.Instance.PlayTimerSound();
            }

            // Blink timer at 16 seconds
            if (time == 16f && !isBlinked)
            {
                UIManager.Instance.StartTimerBlink();
                isBlinked = true; // Set flag to true so it doesn't blink again
            }

            // Stop blinking when timer reaches 10
            if (time == 10f && isBlinked)
            {
                UIManager.Instance.StopTimerBlink();
                isBlinked = false; // Reset flag for future blinks
            }




            // Sound For  Last Spark

            if (time <= 10f && !noMoreBetsCalled)
            {





                // Betting closes only while the take button is not interactable. Until then
                // noMoreBetsCalled stays false, so this check runs again on every later tick at or
                // below 10.
                if (!UIManager.Instance.m_TakeButton.interactable)
                {




                    UIManager.Instance.m_NeighbourBetObject.SetActive(false);

                    UIManager.Instance.m_NeighbourBet.gameObject.SetActive(false);

                    UIManager.Instance.m_RebetButton.interactable = false;







                    UIManager.Instance.GlowPrev(false);


                    // A bet that has not been accepted by this point is submitted automatically
                    // through the normal bet button handler.
                    if (UIManager.Instance.isBetAccepted == false)
                    {
                        Debug.LogError("Auto Bet Placed");
                        UIManager.Instance.OnBetButtonClicked();
                    }


                    if (isExeBuild)
                    {
                        UIManager.Instance.m_DemoGameMessage.text = "";
                    }

                    UIManager.Instance.SetButtonInteractable(false);
                    // Set only after the close-out steps, so the block runs once per round; the
                    // ticks at 59 and above reset it.
                    noMoreBetsCalled = true;


                    // With a total below one unit, the message tells the player that betting time
                    // has ended.
                    if (BetManager.Instance.GetTotalBetAmount() < 1)
                    {
                        UIManager.Instance.m_BottomMessageBox.text = "Bet Time Over.";
                    }



                }




            }


            if (time > 0 && time < 8)
            {
                // The close button is disabled from 7 down to 1 seconds left, and enabled at 0 and
                // from 8 up.
                UIManager.Instance.m_CloseButton.interactable = false;
            }
            else
            {
                UIManager.Instance.m_CloseButton.interactable = true;
            }




            // Show Win Amount at 2 seconds
            if (time == 2f)
            {

                // Requesting the winning number and win amount two seconds early gives the replies
                // time to arrive before the zero tick rotates the wheel.
                GetWinNumber(gameId);
                GetWinAmount();
            }


            // The countdown wraps to 59 after -1, so the tick showing 59 starts a new round and
            // clears the blink and bet-close flags.
            if (time >= 59)
            {


                isBlinked = false;
                noMoreBetsCalled = false;
            }
        }






        /// <summary>
        /// Switches the display to an offline countdown starting at startTime, stopping the server
        /// countdown so only one drives the UI.
        /// </summary>
        void StartLocalTimer(float startTime)
        {

            // Stop any existing server timer countdown immediately
            if (timerCoroutine != null)
            {
                StopCoroutine(timerCoroutine);
                timerCoroutine = null;
            }

            if (localTimerCoroutine != null)
                StopCoroutine(localTimerCoroutine);

            // The offline countdown runs on its own counter and leaves currentTime at the value it
            // had when the connection dropped.
            localTimer = startTime;
            localTimerCoroutine = StartCoroutine(LocalTimerCoroutine());

            isUsingLocalTimer = true;
        }




        /// <summary>
        /// Ends the offline countdown and resumes the server countdown from currentTime, which
        /// still holds the value from before the outage, until a fresh timer reply replaces it.
        /// </summary>
        void StopLocalTimer()
        {
            if (localTimerCoroutine != null)
            {
                StopCoroutine(localTimerCoroutine);
                localTimerCoroutine = null;
            }

            isUsingLocalTimer = false;

            // Resume server timer countdown if not running
            if (timerCoroutine == null)
            {
                timerCoroutine = StartCoroutine(CountdownTimer());
            }
        }


        /// <summary>
        /// Counts localTimer down in scaled one-second steps, showing whole seconds. It never calls
        /// HandleTimerUpdate, so the wheel does not rotate while offline.
        /// </summary>
        IEnumerator LocalTimerCoroutine()
        {
            while (localTimer > 0)
            {
                UpdateTimerUI((int)localTimer);
                yield return new WaitForSeconds(1);
                localTimer -= 1;
                Debug.Log("Local Timer: " + localTimer);

                // At zero, if the connection is still down, the game closes and a NoInternet flag
                // of 1 is saved in PlayerPrefs. The loop then ends and isUsingLocalTimer stays
                // true until the monitor sees the connection return.
                if (localTimer == 0)
                {
                    Debug.Log("🕛 Local timer 0 — back to lobby");

                    if (NetworkConnectivity.Instance != null && !NetworkConnectivity.Instance.IsInternetAvailable())
                    {
                        UIManager.Instance.OnCloseButtonClicked();
                        PlayerPrefs.SetInt("NoInternet", 1);
                    }
                }
            }

            // when local timer finishes (0), wait for websocket to continue
        }

        /// <summary>
        /// Polls connectivity every scaled second for as long as the component lives. A missing
        /// NetworkConnectivity instance counts as offline.
        /// </summary>
        IEnumerator CheckInternetAndTimerContinuity()
        {
            while (true)
            {
                if (NetworkConnectivity.Instance == null || !NetworkConnectivity.Instance.IsInternetAvailable())
                {
                    if (!isUsingLocalTimer)
                    {
                        Debug.Log("⚠️ No Internet. Switching to Local Timer!");
                        // The offline countdown starts from the last server-driven value of
                        // currentTime.
                        StartLocalTimer(currentTime);
                    }
                }
                else
                {
                    if (isUsingLocalTimer)
                    {
                        Debug.Log("✅ Internet restored. Switching back to Socket Timer.");
                        StopLocalTimer();
                        // After switching back, a fresh timer request corrects any drift between
                        // the resumed countdown and the server.
                        GetTimer(); // ← get fresh time from server
                        lastSocketTimerUpdateTime = Time.time; // treat as just updated
                    }
                }

                yield return new WaitForSeconds(1f);



            }
        }




        /// <summary>
        /// Runs when the server countdown reaches 0. It writes currentTime, which is 0 at that
        /// point, to the label and starts the wheel rotation.
        /// </summary>
        void HandleZeroTime()
        {

            if (UIManager.Instance != null)
            {
                UIManager.Instance.m_TimerText.text = currentTime.ToString("0");
                UIManager.Instance.RotateWheel();
            }


        }

        // GAME HISTORY INITIATOR

        public void GetHistory(string gameId)
        {

            string adminId = PlayerPrefs.GetString("AdminId");
            // This uses the gameId parameter, not the field, although StartGame passes the field's
            // value.
            var url = m_BaseUrl + "/lastresults?adminId=" + adminId + "&gameId=" + gameId;
            StartCoroutine(GetRequest(url, ProcessGameHistoryResponse));
        }


        public void GetWinNumber(string gameId)
        {

            string adminId = PlayerPrefs.GetString("AdminId");
            // Both AdminId and the given game id are sent. The reply is handled by
            // ProcessWinResultResponse.
            var url = m_BaseUrl + "/winresult?adminId=" + adminId + "&gameId=" + gameId;

            StartCoroutine(GetRequest(url, ProcessWinResultResponse));

        }


        /// <summary>
        /// Requests this user's win for the current game. GetWinAmountValue reads the stored
        /// result.
        /// </summary>
        public void GetWinAmount()
        {
            string userId = PlayerPrefs.GetString("UserId");

            var url = m_BaseUrl + "/win?id=" + userId + "&gameId=" + gameId;

            StartCoroutine(GetRequest(url, ProcessWinAmountResponse));
        }

        /// <summary>
        /// Sends a GET and passes the body text to the callback only on success. On failure it logs
        /// and the callback never runs, so the state it would update stays unchanged. The using
        /// block disposes the request after the reply.
        /// </summary>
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
                }
            }
        }

        /// <summary>
        /// Rebuilds the history panel from the reply in the order received, sets the initial wheel
        /// pose once from the last entry, and saves that entry's number for later use.
        /// </summary>
        void ProcessGameHistoryResponse(string json)
        {

            var data = JsonUtility.FromJson<DrawHistoryResponse>(json);
            if (data != null && data.success && data.data != null && data.data.Length > 0)
            {


                // Clearing first means the panel shows exactly the entries of this reply, without
                // duplicates from earlier calls.
                GameHistoryHandler.Instance.ClearAllData(); // Clear existing data

                foreach (var item in data.data)
                {
                    GameHistoryHandler.Instance.AddHistoryItem(item.drawno, item.color);


                }

                if (!hasSetLatestHistoryReward)
                {
                    if (isPrevBetDataValue == false)
                    {
                        hasSetLatestHistoryReward = true;

                        // This reads the latest (last) entry, whatever the length of the list. The
                        // start is applied once, and only when no earlier bet is restoring the
                        // wheel instead.
                        String latestResultNumber = data.data[data.data.Length - 1].drawno;

                        // "00" is stored as 37, and any other number is parsed, for example "17"
                        // gives 17.
                        latestHistoryReward = (latestResultNumber == "00") ? 37 : int.Parse(latestResultNumber);
                        UIManager.Instance.spineRoulleteController.SetInitialAnim(latestHistoryReward);
                    }


                }

                // Unlike the one-time pose above, the latest number is saved on every successful
                // reply.
                int lastIndex = data.data.Length - 1;
                string resultNumber = data.data[lastIndex].drawno;

                latestHistoryData = (resultNumber == "00") ? "37" : resultNumber;

                PlayerPrefs.SetString(LATEST_HISTORY_KEY, latestHistoryData);
                PlayerPrefs.Save();



            }
            else
            {
                Debug.LogError("Game history response is null or empty.");
            }
        }



        /// <summary>
        /// Stores the draw number and booster from the first entry of the winresult reply, and
        /// points the wheel animation at that number.
        /// </summary>
        void ProcessWinResultResponse(string json)
        {


            var response = JsonUtility.FromJson<WinResultResponse>(json);

            Debug.Log("Win Result Response: " + json);

            if (response != null && response.success && response.data != null && response.data.Length > 0)
            {
                string winningNumberResponse = response.data[0].drawno.ToString();

                Debug.LogError("WIN-NUMBER = " + winningNumberResponse);
                Debug.LogError("Booster = " + response.data[0].booster.ToString());
                this.winningNumber = winningNumberResponse;

                winBooster = response.data[0].booster;

                // The wheel's target animation gets the draw number string as received.
                UIManager.Instance.spineRoulleteController.targetAnimation = winningNumberResponse;


            }
            else
            {
                Debug.LogError("Win Number response is null or empty.");
            }
        }





        /// <summary>
        /// Entry shape shared by the history and winresult replies. JsonUtility fills the fields
        /// whose names match the JSON keys.
        /// </summary>
        [Serializable]
        public class DrawItem
        {
            public string _id;
            public string drawno;
            public int booster;
            public string color;
        }

        [Serializable]
        public class DrawHistoryResponse
        {
            public bool success;
            public DrawItem[] data;
        }

        [Serializable]
        public class WinResultResponse
        {
            public bool success;
            public DrawItem[] data;
        }



        /// <summary>
        /// Shows a multiplier badge that scales in and closes itself after BOOSTER_DISPLAY_TIME. A
        /// value of 1 or less hides the badge at once, and 3 shows "3x". It does nothing unless
        /// both the object and its text are assigned.
        /// </summary>
        public void ShowBooster(int booster)
        {
            if (m_BoosterObject == null || m_BoosterText == null)
                return;

            // Kill previous coroutine if running
            if (boosterCoroutine != null)
            {
                StopCoroutine(boosterCoroutine);
                boosterCoroutine = null;
            }

            if (booster <= 1)
            {
                // Kill existing tweens to prevent conflict
                boosterRect.DOKill();

                // Hide immediately
                m_BoosterObject.SetActive(false);
                m_BoosterText.text = string.Empty;
                return;
            }

            m_BoosterText.text = booster.ToString() + "x";

            // Kill existing tweens to prevent conflict
            boosterRect.DOKill();

            // Initialize
            boosterRect.localScale = Vector3.zero;
            m_BoosterObject.SetActive(true);

            // Animate to downward scale (flip animation)
            boosterRect.DOScale(boosterScale, BOOSTER_ANIM_TIME).SetEase(Ease.OutBack);

            // Start auto-close only if visible
            boosterCoroutine = StartCoroutine(HideBoosterAfterDelay());
        }

        /// <summary>
        /// Stops any pending auto-close, then scales the badge down to zero and hides it. When the
        /// badge is missing or already hidden, it only stops the pending close.
        /// </summary>
        public void CloseBooster()
        {
            if (boosterCoroutine != null)
            {
                StopCoroutine(boosterCoroutine);
                boosterCoroutine = null;
            }

            if (m_BoosterObject == null || !m_BoosterObject.activeSelf)
                return;

            // Kill any tweens currently affecting boosterRect
            boosterRect.DOKill();

            boosterRect.DOScale(Vector3.zero, BOOSTER_ANIM_TIME)
                        .SetEase(Ease.InBack)
                        .OnComplete(() =>
                        {
                            m_BoosterObject.SetActive(false);
                            // The scale is restored after hiding, so the badge has its normal size
                            // if it is activated elsewhere.
                            boosterRect.localScale = boosterScale; // reset scale

                            if (m_BoosterText != null)
                                m_BoosterText.text = string.Empty;
                        });
        }


        private IEnumerator HideBoosterAfterDelay()
        {
            yield return new WaitForSeconds(BOOSTER_DISPLAY_TIME);
            // The handle is cleared before CloseBooster, so CloseBooster does not stop this
            // coroutine while it is running.
            boosterCoroutine = null;
            CloseBooster();
        }


        /// <summary>
        /// Stores the win amount. On the first successful reply in this component's life, it also
        /// asks the UI to check the previous win.
        /// </summary>
        void ProcessWinAmountResponse(string json)
        {
            var response = JsonUtility.FromJson<WinAmountResponse>(json);
            if (response != null && response.success)
            {
                Debug.LogError("WIN-AMOUNT = " + response.winamount.ToString());

                winAmount = response.winamount;

                if (isPrevChecked == false)
                {
                    isPrevChecked = true;

                    UIManager.Instance.CheckPreviousWinnValue();
                }

            }
            else
            {
                Debug.LogError("Win amount response is null or failed.");
            }
        }


        [Serializable]
        public class WinAmountResponse
        {
            public bool success;
            public int winamount;
        }



        #region "Take Response Handling"

        [Serializable]
        private class TakeRequestBody
        {
            public string id;
            public string gameId;
        }


        /// <summary>
        /// POSTs the user id and game id as JSON, for example {"id":"u1","gameId":"g1"}. On success
        /// the reply updates the balance.
        /// </summary>
        public void SetTake()
        {
            var userId = PlayerPrefs.GetString("UserId");


            var url = m_BaseUrl + m_Take;


            TakeRequestBody requestBody = new TakeRequestBody
            {
                id = userId,
                gameId = gameId
            };


            string jsonBody = JsonUtility.ToJson(requestBody);


            StartCoroutine(PostRequest(url, jsonBody, ProcessSetTakeResponse));
        }

        /// <summary>
        /// Sends the JSON body as UTF-8 with a JSON content type. The callback gets the reply text
        /// only on success, and failures are just logged.
        /// </summary>
        IEnumerator PostRequest(string url, string jsonBody, Action<string> callback)
        {
            using (UnityWebRequest request = new UnityWebRequest(url, "POST"))
            {
                byte[] bodyRaw = new System.Text.UTF8Encoding().GetBytes(jsonBody);
                request.uploadHandler = new UploadHandlerRaw(bodyRaw);
                request.downloadHandler = new DownloadHandlerBuffer();
                request.SetRequestHeader("Content-Type", "application/json");

                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.Success)
                {
                    callback?.Invoke(request.downloadHandler.text);
                }
                else
                {
                    Debug.LogError("POST Error: " + request.error);
                }
            }
        }

        #endregion

        #region "Take Response Processing" 


        /// <summary>
        /// A successful take sets the new balance, refreshes the player data, zeroes the stored
        /// win, clears the timer freeze and saves the round-completed preference as 0.
        /// </summary>
        void ProcessSetTakeResponse(string json)
        {
            try
            {
                JObject response = JObject.Parse(json);

                // A success value that is not a boolean makes Value<bool> throw, and the catch
                // below logs it.
                if (response["success"]?.Value<bool>() == true)
                {
                    // A missing updatedBalance becomes 0.
                    int balance = response["updatedBalance"]?.Value<int>() ?? 0;
                    playerBalance = balance;



                    PlayerData.Instance.SetPlayerBalance(true);
                    winAmount = 0;

                    isTimerFrozen = false;


                    PlayerPrefs.SetInt("FirstRoundCompletedRoulletee", 0);
                    PlayerPrefs.Save();

                }
                else
                {
                    Debug.LogError("❌ SetTake response indicates failure.");
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("❌ Error parsing SetTake response: " + ex.Message);
            }
        }

        #endregion


        #region "Balance Response Handling"

        [Serializable]
        private class UserIdBody
        {
            public string id;
        }



        /// <summary>
        /// Fetches the balance for the saved user id. The callback always runs: with the balance,
        /// or with 0 when the request fails.
        /// </summary>
        public void GetUserBalance(Action<float> onBalanceReceived)
        {
            string userId = PlayerPrefs.GetString("UserId");
            StartCoroutine(GetUserPointsBalance(userId, onBalanceReceived));
        }

        public IEnumerator GetUserPointsBalance(string userId, Action<float> onBalanceReceived)
        {


            string url = m_BaseUrl + m_Balance + "?id=" + userId;

            UnityWebRequest request = UnityWebRequest.Get(url);


            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                JObject jsonObject = JObject.Parse(request.downloadHandler.text);
                // A reply of {"balance": 125.5} gives 125.5. A missing or non-numeric value gives
                // 0.
                float balance = float.TryParse(jsonObject["balance"]?.ToString() ?? "0", out float result) ? result : 0f;
                Debug.Log("Balance: " + balance);

                onBalanceReceived?.Invoke(balance);
            }
            else
            {
                Debug.LogError("Balance request error: " + request.error);
                onBalanceReceived?.Invoke(0f);
            }
        }
        #endregion


        #region "Create Bet Response Handling" 

        /// <summary>
        /// One bet line sent in the createbet body. JsonUtility writes the fields under these
        /// names.
        /// </summary>
        [Serializable]
        public class SimpleDraw
        {
            public string drawno;
            public float drawqty;
            public float drawtotal;
            public string label;
        }

        [Serializable]
        public class CreateBetBody
        {
            public string userId;
            public string adminId;
            public string gameId;
            public string totalBet;
            public List<SimpleDraw> draws;
        }

        /// <summary>
        /// POSTs the user, admin and game ids, the total as a string and the bet lines. The reply
        /// is only logged, so nothing in this component changes.
        /// </summary>
        public void CreateBet(string totalBet, List<SimpleDraw> draws)
        {
            CreateBetBody body = new CreateBetBody
            {
                userId = PlayerPrefs.GetString("UserId"),
                adminId = PlayerPrefs.GetString("AdminId"),
                gameId = gameId,
                totalBet = totalBet,
                draws = draws
            };

            string jsonBody = JsonUtility.ToJson(body);
            string url = m_BaseUrl + "/createbet";
            Debug.LogError("CreateBet POST URL: " + url + " | BODY: " + jsonBody);

            StartCoroutine(PostRequest(url, jsonBody, (response) =>
            {
                Debug.Log("CreateBet Response: " + response);
            }));
        }



        #endregion




        #region "Get Number & Amount Value"
        /// <summary>
        /// Null until the first successful winresult reply.
        /// </summary>
        public string GetWinningNumberValue()
        {
            return winningNumber;
        }



        /// <summary>
        /// Zero after a successful take, and otherwise the last win amount received.
        /// </summary>
        public int GetWinAmountValue()
        {
            return winAmount;

        }




        public int GetBoosterValue()
        {
            return winBooster;
        }

        #endregion


        #region "Previous Bet ResponseHandling"


        /// <summary>
        /// Local bets are cleared before the request, so the board stays empty if the request fails
        /// or returns no data.
        /// </summary>
        public void GetPreviousBetData()
        {

            string userId = PlayerPrefs.GetString("UserId");


            var url = m_BaseUrl + "/getBetData?userId=" + userId + "&gameId=" + gameId;

            BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
            StartCoroutine(GetRequest(url, ProcessPreviousBetData));
        }





        /// <summary>
        /// Finds the bettable button whose numbers match testBetKey and restores amount on it. For
        /// example, the key "17-20" gives ["17","20"], and a button with values 20 and 17 gives
        /// ["20","17"], which sorted is equal, so it matches. "00" in the key and 37 on a button
        /// both become "37". Only the first matching button gets the amount.
        /// </summary>
        public void TestAddBetFromKey(float amount)
        {
            if (string.IsNullOrEmpty(testBetKey))
            {
                Debug.LogWarning("⚠️ testBetKey is empty or null.");
                return;
            }

            var numbersFromKey = new List<string>();
            foreach (var part in testBetKey.Split('-'))
            {
                var trimmed = part.Trim();
                if (!string.IsNullOrEmpty(trimmed))
                {
                    if (trimmed == "00") trimmed = "37";
                    numbersFromKey.Add(trimmed);
                }
            }

            bool buttonFound = false;

            foreach (var button in UIManager.Instance.m_BetableButtons)
            {
                var betAmount = button.GetComponent<BetAmount>();
                if (betAmount == null || betAmount.BetValues.Count == 0)
                    continue;

                // Normalize betAmount.BetValues into a string list
                var buttonNumbers = new List<string>();
                foreach (var val in betAmount.BetValues)
                {
                    // Values other than 37 are truncated to whole numbers before the comparison.
                    string numStr = Mathf.Approximately(val, 37f) ? "37" : ((int)val).ToString();
                    buttonNumbers.Add(numStr);
                }

                // Create sorted copies
                var sortedKeyNumbers = new List<string>(numbersFromKey);
                var sortedButtonNumbers = new List<string>(buttonNumbers);
                // Both lists are sorted the same way, so only element equality matters and the
                // order in the key does not.
                sortedKeyNumbers.Sort();
                sortedButtonNumbers.Sort();

                // Different counts cannot match, so repeated numbers must appear the same number
                // of times on both sides.
                if (sortedKeyNumbers.Count != sortedButtonNumbers.Count)
                    continue;

                bool isMatch = true;
                for (int i = 0; i < sortedKeyNumbers.Count; i++)
                {
                    if (sortedKeyNumbers[i] != sortedButtonNumbers[i])
                    {
                        isMatch = false;
                        break;
                    }
                }

                if (isMatch)
                {
                    BetManager.Instance.SetPreviousBetData(betAmount, amount);
                    buttonFound = true;
                    break;
                }
            }

            if (!buttonFound)
            {
                Debug.LogWarning("❌ No matching button found for key (including duplicates): " + string.Join("-", numbersFromKey));
            }
        }



        /// <summary>
        /// Restores the user's bets for the current round. The data object maps each bet key to an
        /// array of entries with sumDrawQty and resultDrawno. Each key's quantities are summed and
        /// placed on the matching button, and the first entry seen sets the wheel pose and the win
        /// glow.
        /// </summary>
        void ProcessPreviousBetData(string json)
        {
            try
            {
                Debug.LogError(".......Previous Bet Data: " + json);
                JObject response = JObject.Parse(json);

                // A missing or false success value returns without touching isPrevBetDataValue or
                // the buttons.
                if (response["success"]?.Value<bool>() != true)
                {
                    Debug.LogWarning("⚠️ No previous bet data found.");


                    return;
                }

                // Safely get the data token
                JToken dataToken = response["data"];

                // Check if the data is null
                if (dataToken == null || dataToken.Type == JTokenType.Null)
                {
                    Debug.LogError("NO DATA ❕ The data is null.");
                    isPrevBetDataValue = false;

                    // Buttons are re-enabled only when more than 10 seconds remain, since betting
                    // closes at 10.
                    if (currentTime > 10f)
                    {
                        UIManager.Instance.SetButtonInteractable(true);
                    }

                    return;
                }

                // Check if the data object is empty (using newtonsoft.json)
                JObject dataObj = dataToken as JObject;
                // A data array instead of an object gives null from the cast and is treated the
                // same as empty.
                if (dataObj == null || dataObj.Count == 0) // Check if it's empty
                {
                    Debug.LogError("NO DATA ❕ The data array is empty.");
                    isPrevBetDataValue = false;

                    if (currentTime > 10f)
                    {
                        UIManager.Instance.SetButtonInteractable(true);
                    }

                    return; // Return if the array is empty
                }

                // Once bets exist, the bet counts as accepted and the buttons are locked, so the
                // automatic bet at 10 seconds does not fire.
                isPrevBetDataValue = true;
                UIManager.Instance.isBetAccepted = true;
                UIManager.Instance.SetButtonInteractable(false);

                // Only the first entry of the first key sets the wheel pose, whatever the number
                // of keys.
                bool hasEnteredOnce = false;

                foreach (var drawKvp in dataObj)
                {
                    string key = drawKvp.Key;
                    float totalBetAmount = 0f;

                    // A value that is not an array throws here. Keys handled before it keep their
                    // restored bets, and the catch logs the error.
                    JArray drawArray = (JArray)drawKvp.Value;

                    foreach (var draw in drawArray)
                    {
                        // A missing sumDrawQty counts as 0. For example, entries with 5 and 10
                        // give 15 for that key.
                        float drawQty = draw["sumDrawQty"]?.Value<float>() ?? 0f;
                        totalBetAmount += drawQty;

                        if (hasEnteredOnce == false)
                        {

                            var resultDrawno = draw["resultDrawno"]?.ToString();
                            Debug.LogError("Prev Checkl: " + resultDrawno);
                            Debug.LogError("History Checkl: " + latestHistoryReward);


                            if (!string.IsNullOrEmpty(resultDrawno))
                            {

                                UIManager.Instance.SetWinGlow(resultDrawno);

                                // "00" maps to 37, as in the history handler. This overrides any
                                // pose set from history.
                                latestHistoryReward = (resultDrawno == "00") ? 37 : int.Parse(resultDrawno);
                                UIManager.Instance.spineRoulleteController.SetInitialAnim(latestHistoryReward);


                            }
                            else
                            {
                                // The saved number comes from the last history reply. When none
                                // has been saved, "0" parses to 0.
                                int savedNumber = int.Parse(PlayerPrefs.GetString(LATEST_HISTORY_KEY, "0"));

                                Debug.LogError("resultDrawno is null or empty. Using saved number: " + savedNumber);

                                UIManager.Instance.spineRoulleteController.SetInitialAnim(savedNumber);
                            }




                            hasEnteredOnce = true;
                        }







                    }

                    string formattedAmount = totalBetAmount.ToString("0.##");

                    // The key is passed through the field because TestAddBetFromKey reads
                    // testBetKey, not a parameter.
                    testBetKey = key;
                    TestAddBetFromKey(totalBetAmount);
                }



            }
            catch (Exception ex)
            {
                Debug.LogError("❌ Error parsing previous bet data: " + ex.Message);
            }
        }


        [Serializable]
        public class BetInfo
        {
            public string _id;
            public int sumDrawQty;
        }


        #endregion



    }
}
