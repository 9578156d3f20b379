/*
 * Connects the game to its HTTP backend and runs the round countdown, as a single Unity component
 * that other scripts reach through a static instance. Start restores the wheel's opening pose,
 * either from WheelData or from a load-data request, then StartGame sends the history, win-amount,
 * previous-bet and timer requests at the same time. Each response arrives through a callback that
 * updates shared fields such as currentTime, winAmount, the win numbers and the latest history,
 * and drives UIManager. CountdownTimer lowers currentTime once per real second, and UpdateTimerUI
 * and HandleTimerUpdate act at fixed seconds: they close betting at 10, fetch the result at 2 and
 * spin the wheel at 0. A monitor coroutine switches to a local countdown while connectivity is
 * lost. Awake must run first, because it sets the base URL that every request is built on.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using DG.Tweening;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;


namespace FunTripleChance
{
    /// <summary>
    /// Only the first instance is kept: Awake destroys any later copy's GameObject, so callers use
    /// Instance rather than scene references.
    /// </summary>
    public class ApiHandler : MonoBehaviour
    {
        /// <summary>
        /// Assigned once in Awake by the first instance and never cleared by this class.
        /// </summary>
        public static ApiHandler Instance { get; private set; }

        /// <summary>
        /// Loaded from Resources in Awake; only its baseUrl is read.
        /// </summary>
        private ApiConfig apiConfig;

        /// <summary>
        /// Every endpoint path is added to this by plain string concatenation, which is why each
        /// path below starts with a slash.
        /// </summary>
        public string m_BaseUrl = "";
        private string m_Take = "/take";
        private string m_Balance = "/getbalance";
        private string m_GetLoadData = "/getloaddata";
        /// <summary>
        /// Set from the Take response's updatedBalance, or 0 when that field is absent, just before
        /// PlayerData refreshes the balance display.
        /// </summary>
        [HideInInspector] public float playerBalance = 0f;
        /// <summary>
        /// Latches after the first successful win-amount response, so CheckPreviousWinnValue runs
        /// once for the lifetime of this component.
        /// </summary>
        private bool isPrevChecked = false;
        private int winningNumber = 0;
        /// <summary>
        /// The last value from /win. A value above zero at a round boundary either records the
        /// first round or freezes the countdown, and a successful Take resets it to 0.
        /// </summary>
        private int winAmount = 0;

        /// <summary>
        /// Digits of the opening wheel pose, taken from WheelData or parsed from the load-data
        /// winnerno.
        /// </summary>
        private int[] m_WinNumberTriple;
        /// <summary>
        /// Lets the newest history draw set the wheel pose only once, and only if previous-bet data
        /// has not already claimed the pose.
        /// </summary>
        private bool hasSetLatestHistoryReward = false;
        /// <summary>
        /// Each of the three stays at -1 until it is filled from the newest history draw or from a
        /// previous bet's result draw.
        /// </summary>
        public int latestHistoryReward1 = -1;
        public int latestHistoryReward2 = -1;
        public int latestHistoryReward3 = -1;
        /// <summary>
        /// Filled from /winresult, which is requested at 2 seconds, and exposed through the
        /// GetWinningNumberValue getters.
        /// </summary>
        private int winNumber1;
        private int winNumber2;
        private int winNumber3;
        
        /// <summary>
        /// True when getBetData returned bets for this round. History then leaves the wheel pose
        /// alone, because the bet's result draw is the pose to show.
        /// </summary>
        private bool isPrevBetDataValue = false;
        [Header("No Touch Object")]
        public GameObject m_NoTouchObject;
        /// <summary>
        /// The overlay shown in Awake is hidden once, on the first countdown tick handled while the
        /// local timer is off.
        /// </summary>
        bool hasNoTouchBeenDisabled = false;
        
        [Space(10)]
        [Header("Exe Type")]
        public bool isExeBuild = false;

        [Header("Booster")]
        public GameObject m_BoosterObject;
        public TMPro.TMP_Text m_BoosterText;
        /// <summary>
        /// Holds the booster's scale from Awake. The show tween grows back to it, and closing
        /// restores it after shrinking to zero.
        /// </summary>
        private Vector3 boosterScale = Vector3.one;
        private RectTransform boosterRect;
        private Coroutine boosterCoroutine;
        /// <summary>
        /// Booster timing in seconds: 5 on screen before auto-hide, and 0.3 for each scale tween.
        /// </summary>
        private const float BOOSTER_DISPLAY_TIME = 5f;
        private const float BOOSTER_ANIM_TIME = 0.3f;

        /// <summary>
        /// The booster multiplier from the first /winresult item. It is stored even when the draw
        /// number fails to parse.
        /// </summary>
        private int winBooster;

        private int _currentTime;
        /// <summary>
        /// Ends with the query key, so GetTimer appends the game id directly after it.
        /// </summary>
        private string m_Timer = "/gettimer?gameId=";
        private Coroutine countdownCoroutine;
        /// <summary>
        /// Latch that lets the bet cut-off in UpdateTimerUI run once per round. UpdateTimerUI
        /// clears it when a time of 118 or more comes through.
        /// </summary>
        private bool noMoreBetsCalled = false;

        /// <summary>
        /// While true, HandleTimerUpdate only stamps the time and returns, so the overlay and the
        /// zero-second spin are skipped during an offline countdown.
        /// </summary>
        private bool isUsingLocalTimer = false;
        private Coroutine localTimerCoroutine;
        /// <summary>
        /// Seconds left on the offline countdown. It is seeded from currentTime and counts down to
        /// 0, with no rollover into a new round.
        /// </summary>
        private float localTimer = 0;
        private float socketUpdateTimeout = 2f;
        /// <summary>
        /// Set to Time.time on every handled tick and when the connection returns.
        /// </summary>
        private float lastSocketTimerUpdateTime = 0f;
        private Coroutine internetMonitorCoroutine;
        /// <summary>
        /// Set at a round boundary when an unclaimed win exists after the first round.
        /// CountdownTimer exits, and a successful Take clears the flag.
        /// </summary>
        public bool isTimerFrozen = false;
        /// <summary>
        /// Handle of the running CountdownTimer. A null value tells ProcessTimeResponse to start a
        /// countdown even when the server time equals currentTime.
        /// </summary>
        private Coroutine timerCoroutine;


        /// <summary>
        /// The first instance registers itself, shows the no-touch overlay, captures the booster's
        /// rect and scale and then hides it, and loads ApiConfig. Later instances remove
        /// themselves.
        /// </summary>
        void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
                // Stays active until HandleTimerUpdate hides it on the first countdown tick.
                m_NoTouchObject.SetActive(true);
                if (m_BoosterObject != null)
                {
                    boosterRect = m_BoosterObject.GetComponent<RectTransform>();
                    // Read before the object is hidden, so that ShowBooster can later tween back
                    // to the scale the object was designed with.
                    boosterScale = boosterRect.localScale;
                    m_BoosterObject.SetActive(false);
                }
                if (m_BoosterText != null)
                {
                    m_BoosterText.text = string.Empty;
                }

                apiConfig = Resources.Load<ApiConfig>("ApiConfig");

                if (apiConfig == null)
                {
                    Debug.LogError("ApiConfig not found in Resources");
                    // Returning here leaves m_BaseUrl at its serialized value, and every later
                    // request is built on that value.
                    return;
                }

                // Set and use the URL
                m_BaseUrl = apiConfig.baseUrl;
                Debug.Log("Base URL set to: " + m_BaseUrl);
            }
            else
            {
                Destroy(gameObject);
            }
        }
        /// <summary>
        /// When WheelData holds a triple, the wheel starts from those digits; with no WheelData,
        /// load data is fetched for the pose. When WheelData is set but not triple, neither runs.
        /// StartGame runs in every case.
        /// </summary>
        void Start()
        {
            if (WheelData.IsSet)
            {
                if (WheelData.IsTriple)
                {
                    m_WinNumberTriple = WheelData.WinNumberTriple;

                    // Combine the three numbers into a single string
                    string combinedWinTriple = string.Join("", m_WinNumberTriple);
                    UIManager.Instance.spineTripleFunController.SetInitialAnim(combinedWinTriple);

                    Debug.Log("Wheel pre-set to triple: " + combinedWinTriple);
                }
            }
            else
            {
                GetLoadData(); // for randomising Wheel at first time
            }           

            StartGame();
        }

        // Called when app goes to background / foreground

        void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                Debug.Log("App paused. Disconnecting...");
            }
            else
            {
                Debug.Log("App resumed. Re-fetching timer...");
                // Stopping and nulling the handle makes ProcessTimeResponse start a fresh
                // countdown, even if the server returns the same seconds as currentTime.
                if (timerCoroutine != null)
                    StopCoroutine(timerCoroutine);
                timerCoroutine = null;
                UIManager.Instance.OnCloseButtonClicked();
                StartGame();
            }
        }

        /// <summary>
        /// Regaining focus follows the same restart path as resuming from pause. Both restarts stop
        /// the existing countdown handle before StartGame.
        /// </summary>
        void OnApplicationFocus(bool hasFocus)
        {            
            if (hasFocus)
            {
                Debug.Log("Focus gained — resume or refresh timer");
                if (timerCoroutine != null)
                    StopCoroutine(timerCoroutine);
                timerCoroutine = null;
                UIManager.Instance.OnCloseButtonClicked();
                StartGame();
            }
            else
            {
                Debug.Log("Focus lost — maybe user opened notification panel");
            }
        }

        /// <summary>
        /// The four GET requests run concurrently and their callbacks can arrive in any order. For
        /// that reason the handlers coordinate through flags such as isPrevBetDataValue and
        /// hasSetLatestHistoryReward rather than relying on call order.
        /// </summary>
        public void StartGame()
        {
            // Repeated calls from pause and focus would otherwise stack several monitors that all
            // toggle the local timer.
            if (internetMonitorCoroutine != null) StopCoroutine(internetMonitorCoroutine);
            internetMonitorCoroutine = StartCoroutine(CheckInternetAndTimerContinuity());
            
            string selectedGame = PlayerPrefs.GetString("SelectedGame", "None");
            // Resolved from the SelectedGame preference ("None" when unset), and needed before the
            // requests below, because each one embeds gameId.
            gameId = SELSAVIO.GameDataManager.GetGameId(selectedGame);
            Debug.Log("🎯 Game ID for Triple Fun: " + gameId);
            PlayerData.Instance.SetPlayerBalance(false);
            GetHistory(gameId);
            GetWinAmount();
            GetPreviousBetData();            
            GetTimer();
        }

        /// <summary>
        /// Builds a query from the stored UserId and AdminId and the resolved gameId. Its response
        /// only sets the wheel's opening pose and logs the draws.
        /// </summary>
        public void GetLoadData()
        {
            string selectedGame = PlayerPrefs.GetString("SelectedGame", "None");
            gameId = SELSAVIO.GameDataManager.GetGameId(selectedGame);
            Debug.Log("🎯 Game ID for Fun Target: " + gameId);
            string userId = PlayerPrefs.GetString("UserId");
            string adminId = PlayerPrefs.GetString("AdminId");
            string url = m_BaseUrl + m_GetLoadData + "?id=" + userId + "&gameId=" + gameId+"&adminId="+adminId;
            Debug.Log("📡 Calling GetLoadData: " + url);
            StartCoroutine(GetRequest(url, ProcessGetLoadDataResponse));
        }
        /// <summary>
        /// A winnerno such as "4-5-1" is split into [4, 5, 1] and sent to the wheel as "451".
        /// Without a dash the pose is left unchanged. A non-numeric part makes int.Parse throw, and
        /// a missing winnerno makes Contains throw; the catch logs both.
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
                    Debug.Log("✅ WinnerNo: " + response.winnerno);
                    string triple = response.winnerno;
                    if (triple.Contains("-"))
                    {
                        string[] parts = triple.Split('-');
                        m_WinNumberTriple = new int[parts.Length];
                        for (int i = 0; i < parts.Length; i++)
                        {
                            m_WinNumberTriple[i] = int.Parse(parts[i]);
                        }
                        string combinedWinTriple = string.Join("", m_WinNumberTriple);
                        UIManager.Instance.spineTripleFunController.SetInitialAnim(combinedWinTriple);
                        Debug.Log("✅ WinNumberTriple stored: " + combinedWinTriple);
                    }

                    // List draws (optional)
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
            catch (Exception ex)
            {
                Debug.LogError("❌ Error parsing GetLoadData response: " + ex.Message);
            }
        }

        
        /// <summary>
        /// Its response reaches ProcessTimeResponse, which decides whether the countdown restarts.
        /// </summary>
        public void GetTimer()
        {            
            string url = m_BaseUrl + m_Timer + gameId;
            Debug.Log("Fetching Timer from: " + url);
            StartCoroutine(GetRequest(url, ProcessTimeResponse));
        }

        /// <summary>
        /// The time field is expected in "minutes:seconds" form. The other two fields are parsed
        /// but not read.
        /// </summary>
        [Serializable]
        class TimeApiResponse
        {
            public string time;
            public string gameId;
            public string type;
        }

        /// <summary>
        /// "01:35" parses to 1 * 60 + 35 = 95 seconds. Anything other than exactly two numeric
        /// parts is logged, and the running countdown is left as it is.
        /// </summary>
        void ProcessTimeResponse(string json)
        {
            try
            {
                TimeApiResponse response = JsonUtility.FromJson<TimeApiResponse>(json);

                if (response != null && !string.IsNullOrEmpty(response.time))
                {
                    string[] parts = response.time.Split(':');
                    if (parts.Length == 2 &&
                        int.TryParse(parts[0], out int minutes) &&
                        int.TryParse(parts[1], out int seconds))
                    {
                        float incomingTime = minutes * 60 + seconds;                        

                        // The countdown is restarted when the server value differs, or when no
                        // countdown is running. A matching value leaves a running coroutine
                        // untouched, so there is no visible jump.
                        if (incomingTime != currentTime || timerCoroutine == null)
                        {
                            currentTime = incomingTime;

                            if (timerCoroutine != null)
                            {
                                StopCoroutine(timerCoroutine);
                                timerCoroutine = null;
                            }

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
        /// Each pass shows currentTime, waits one real second (unaffected by Time.timeScale), then
        /// decrements. The value 0 goes to HandleTimerUpdate, which spins the wheel. The next
        /// decrement to -1 marks the round boundary, and the count resets to 119 without calling
        /// HandleTimerUpdate for that tick.
        /// </summary>
        IEnumerator CountdownTimer()
        {
            while (true)
            {
                UpdateTimerUI(currentTime);
                yield return new WaitForSecondsRealtime(1f);
                currentTime--;

                // Checked after every wait, so a frozen countdown ends before it handles another
                // tick.
                if (isTimerFrozen)
                {
                    yield break;
                }

                if (currentTime < 0)
                {

                    // A saved preference that survives restarts. It is 0 until a round ends with a
                    // win amount, and ProcessSetTakeResponse resets it after a successful Take.
                    int firstRoundCompleted = PlayerPrefs.GetInt("FirstRoundCompletedTripleFun", 0);

                    // Example: with the flag at 0 and winAmount at 50, the first boundary saves
                    // the flag and play continues from 119. If 50 is still unclaimed at the next
                    // boundary, the countdown freezes and the player is asked to take the points.
                    if (firstRoundCompleted == 1)
                    {
                        if (winAmount > 0)
                        {
                            Debug.LogError("🛑 Timer is now frozen. Win amount exists after first round.");
                            UIManager.Instance.m_BottomMessageBox.text = "Please Take the Winning Points.";
                            isTimerFrozen = true;
                            break;
                        }
                        else
                        {
                            Debug.Log("🔁 Timer reached 0, no win amount. Continuing to next round.");
                        }
                    }

                    else
                    {
                        if (winAmount > 0)
                        {
                            Debug.Log("✅ First round completed. Saving to PlayerPrefs.");
                            PlayerPrefs.SetInt("FirstRoundCompletedTripleFun", 1);
                            PlayerPrefs.Save();
                        }
                        else
                        {
                            Debug.Log("🔁 First round completed but No win. Continuing without saving.");
                        }
                    }
                    // The next round starts at 119 after the boundary, which UpdateTimerUI shows
                    // as "01:59".
                    currentTime = 119;
                }
                else
                {
                    HandleTimerUpdate(currentTime);
                }
            }
        }

        /// <summary>
        /// Runs for every tick from 119 down to 0. Zero shows "0:00" and spins the wheel, except
        /// while the local timer is in use.
        /// </summary>
        void HandleTimerUpdate(float time)
        {
            lastSocketTimerUpdateTime = Time.time;
            if (isUsingLocalTimer) return;

            if (time == 0) HandleZeroTime();

            if (!hasNoTouchBeenDisabled)
            {
                m_NoTouchObject.SetActive(false);
                hasNoTouchBeenDisabled = true;
            }
        }

        /// <summary>
        /// TimeSpan turns the seconds into "mm:ss", so 95 becomes "01:35". The three timer texts
        /// are written only when the main text changes. UpdateTimerUI then applies the per-second
        /// thresholds, and the local timer also calls it, so those thresholds fire offline too.
        /// </summary>
        void UpdateTimerUI(float time)
        {
            if (UIManager.Instance != null)
            {
                TimeSpan timeSpan = TimeSpan.FromSeconds(time);
                string formattedTime = string.Format("{0:00}:{1:00}", timeSpan.Minutes, timeSpan.Seconds);

                if (UIManager.Instance.m_TimerText.text != formattedTime)
                {
                    UIManager.Instance.m_TimerText.text = formattedTime;
                    UIManager.Instance.m_TimerText_Left.text = formattedTime;
                    UIManager.Instance.m_TimerText_Right.text = formattedTime;
                }
                else if (time == 0)
                {
                    UIManager.Instance.m_TimerText.text = "2.00";
                    UIManager.Instance.m_TimerText_Left.text = "2.00";
                    UIManager.Instance.m_TimerText_Right.text = "2.00";
                }
            }
            if (UIManager.Instance.isWinAnimCompleted)
            {
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.PlayTimerSound();
                }
                    
            }
                
            // The timer effect starts at 15 seconds and stops at 10.
            if (currentTime == 15f)
            {
                UIManager.Instance.StartTimerEffect();
            }

            if (time == 10f)
            {
                UIManager.Instance.StopTimerEffect();
            }
            

            // At 10 seconds or fewer, once per round and only while the Take button is not
            // interactable, this closes betting. It places any bet not yet accepted, locks the bet
            // controls and zoom buttons, and swaps a glowing rebet button back to the bet button.
            if (time <= 10 && !noMoreBetsCalled && !UIManager.Instance.m_TakeButton.interactable)
            {
                if (!UIManager.Instance.isBetAccepted)
                {
                    Debug.LogError("Auto Bet Placed");
                    UIManager.Instance.OnBetButtonClicked();
                }
                UIManager.Instance.StopTimerEffect();
                UIManager.Instance.funTripleChanceAnim.SetAnimButtonInteractable(false);
                if (UIManager.Instance.isZoomedOn)
                {
                    UIManager.Instance.funTripleChanceAnim.ResetLeft();
                    UIManager.Instance.funTripleChanceAnim.ResetRight();
                    UIManager.Instance.funTripleChanceAnim.ResetMiddle();
                }
                UIManager.Instance.SetButtonInteractable(false);
                noMoreBetsCalled = true;
                // A total below 1 means no chips were placed before the cut-off.
                if (BetManager.Instance.GetTotalBetAmount() < 1)
                {
                    UIManager.Instance.m_BottomMessageBox.text = "Bet Time Over.";

                }
                if (UIManager.Instance.m_RebetButton.gameObject.activeSelf && UIManager.Instance.PrevGlow.activeSelf)
                {
                    print("Rebet Button is UNSABLE manking it UNActive");
                    UIManager.Instance.m_RebetButton.gameObject.SetActive(false);
                    UIManager.Instance.m_BetButton.gameObject.SetActive(true);
                }

            }

            // Closing is blocked for the final seconds 1 to 7, and allowed at 0 and at 8 or more.
            if (time > 0 && time < 8)
            {
                UIManager.Instance.m_CloseButton.interactable = false;
            }
            else
            {
                UIManager.Instance.m_CloseButton.interactable = true;
            }


            // Fetching at 2 seconds lets the winning draw set the wheel's target animation and the
            // win amount refresh before the wheel spins at 0.
            if (time == 2)
            {
                GetWinNumber(gameId);
                GetWinAmount();
            }

            // A time of 118 or more means a new round has begun, so the cut-off latch is cleared.
            if (time >= 118)
            {
                noMoreBetsCalled = false;
            }
        }


        /// <summary>
        /// Stops the server-driven countdown so that two coroutines never write the timer at once,
        /// then counts down from startTime.
        /// </summary>
        void StartLocalTimer(float startTime)
        {
            if (timerCoroutine != null)
            {
                StopCoroutine(timerCoroutine);
                timerCoroutine = null;
            }

            if (localTimerCoroutine != null) StopCoroutine(localTimerCoroutine);
            localTimer = startTime;
            localTimerCoroutine = StartCoroutine(LocalTimerCoroutine());
            isUsingLocalTimer = true;
        }

        /// <summary>
        /// Stops the offline countdown and restarts CountdownTimer only if no handle remains.
        /// CountdownTimer continues from currentTime, which the local timer never changes.
        /// </summary>
        void StopLocalTimer()
        {
            if (localTimerCoroutine != null)
            {
                StopCoroutine(localTimerCoroutine);
                localTimerCoroutine = null;
            }
            isUsingLocalTimer = false;

            if (timerCoroutine == null)
            {
                timerCoroutine = StartCoroutine(CountdownTimer());
            }

        }

        /// <summary>
        /// Uses scaled WaitForSeconds, unlike the online countdown. The float is truncated to whole
        /// seconds for display. When it reaches 0 while still offline, the game closes and
        /// NoInternet is stored as 1. With a start value of 0 or less, the loop never runs.
        /// </summary>
        IEnumerator LocalTimerCoroutine()
        {
            while (localTimer > 0)
            {
                UpdateTimerUI((int)localTimer);
                yield return new WaitForSeconds(1);
                localTimer--;
                Debug.Log("Local Timer: " + localTimer);

                if (localTimer == 0)
                {
                    Debug.Log("🕛 Local timer 0 — back to lobby");

                    if (NetworkConnectivity.Instance != null &&
                        !NetworkConnectivity.Instance.IsInternetAvailable())
                    {
                        UIManager.Instance.OnCloseButtonClicked();
                        PlayerPrefs.SetInt("NoInternet", 1);
                    }
                }
            }
        }


        /// <summary>
        /// Polls every second. A missing NetworkConnectivity counts as offline, and only a change
        /// between online and offline triggers a switch.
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
                        // Seeded with the last server-driven value, so the display continues where
                        // it stopped.
                        StartLocalTimer(currentTime);
                    }
                }
                else
                {
                    if (isUsingLocalTimer)
                    {
                        Debug.Log("✅ Internet restored. Switching back to Socket Timer.");
                        StopLocalTimer();
                        // The server time corrects any drift that built up while the local timer
                        // ran. The timestamp is also set so the switch counts as a fresh update.
                        GetTimer();
                        lastSocketTimerUpdateTime = Time.time;
                    }
                }

                yield return new WaitForSeconds(1);
            }
        }


        /// <summary>
        /// Shows zero on all three timer texts and starts the wheel spin. It is called only from
        /// HandleTimerUpdate at exactly 0.
        /// </summary>
        void HandleZeroTime()
        {
            if (UIManager.Instance != null)
            {
                UIManager.Instance.m_TimerText.text = "0:00";
                UIManager.Instance.m_TimerText_Left.text = "0:00";
                UIManager.Instance.m_TimerText_Right.text = "0:00";
                UIManager.Instance.RotateWheel();
            }
        }

        /// <summary>
        /// Requests the recent draws for this admin and game. ProcessGameHistoryResponse rebuilds
        /// the history lists from the reply.
        /// </summary>
        public void GetHistory(string gameId)
        {
            string adminId = PlayerPrefs.GetString("AdminId");
            string url = m_BaseUrl + "/lastfiveresult?adminId=" + adminId + "&gameId=" + gameId;
            StartCoroutine(GetRequest(url, ProcessGameHistoryResponse));
        }

        /// <summary>
        /// The reply sets the winning numbers, the booster and the wheel's target animation.
        /// </summary>
        public void GetWinNumber(string gameId)
        {
            
            string adminId = PlayerPrefs.GetString("AdminId");
            string url = m_BaseUrl + "/winresult?adminId=" + adminId + "&gameId=" + gameId;
            StartCoroutine(GetRequest(url, ProcessWinResultResponse));
        }

        /// <summary>
        /// Uses the gameId field. Every successful reply overwrites winAmount.
        /// </summary>
        public void GetWinAmount()
        {
            string userId = PlayerPrefs.GetString("UserId");
            string url = m_BaseUrl + "/win?id=" + userId + "&gameId=" + gameId;
            StartCoroutine(GetRequest(url, ProcessWinAmountResponse));
        }


        /// <summary>
        /// Shared GET helper. The callback runs only when the request succeeds; failures are only
        /// logged, so callers keep their previous state. The using block disposes the request once
        /// the callback returns.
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
        /// The field names match the JSON keys, because JsonUtility maps by field name.
        /// </summary>
        [Serializable]
        public class DrawItem
        {
            public string _id;
            public string drawno;     // example: "4-5-1"
            public int booster;
        }

        [Serializable]
        public class DrawHistoryResponse
        {
            public bool success;
            public DrawItem[] data;
        }
        /// <summary>
        /// On a non-empty reply, all history is cleared and rebuilt. Each draw such as "4-5-1" adds
        /// "451" to the triple list, "51" to the double list and "1" to the single list. The last
        /// array item counts as the newest draw. An empty or failed reply leaves the existing
        /// history untouched.
        /// </summary>
        void ProcessGameHistoryResponse(string json)
        {
            var response = JsonUtility.FromJson<DrawHistoryResponse>(json);
            if (response != null && response.success && response.data != null && response.data.Length > 0)
            {
                GameHistoryHandler.Instance.ClearAllData();
                foreach (var item in response.data)
                {
                    string triple = item.drawno.Replace("-", ""); // e.g., "234"
                    string doubleDigit = triple.Length >= 2 ? triple.Substring(triple.Length - 2) : triple; // e.g., "34"
                    string singleDigit = triple.Length >= 1 ? triple.Substring(triple.Length - 1) : triple; // e.g., "4"

                    GameHistoryHandler.Instance.AddTripleDigitHistory(triple);
                    GameHistoryHandler.Instance.AddDoubleDigitHistory(doubleDigit);
                    GameHistoryHandler.Instance.AddSingleDigitHistory(singleDigit);
                }

                // Add latest history win once
                if (!hasSetLatestHistoryReward && !isPrevBetDataValue)
                {
                    hasSetLatestHistoryReward = true;

                    // The newest draw is the last array element, matching the order in which
                    // history was added above.
                    string latestDraw = response.data[response.data.Length - 1].drawno;

                    string[] eachNumber = latestDraw.Split('-');
                    if (eachNumber.Length == 3)
                    {
                        latestHistoryReward1 = int.Parse(eachNumber[0]);
                        latestHistoryReward2 = int.Parse(eachNumber[1]);
                        latestHistoryReward3 = int.Parse(eachNumber[2]);

                        // PadLeft with width 1 changes only empty parts, which become "0". "4",
                        // "5" and "1" join to "451".
                        string combinedString = eachNumber[0].PadLeft(1, '0') + eachNumber[1].PadLeft(1, '0') + eachNumber[2].PadLeft(1, '0');
                        UIManager.Instance.spineTripleFunController.SetInitialAnim(combinedString);
                    }
                    else
                    {
                        Debug.LogError("Unexpected drawno format: " + latestDraw);
                    }
                }

                
                int lastIndex = response.data.Length - 1;
                // Saved without dashes, for example "451". ProcessPreviousBetData later reads it
                // back from PlayerPrefs as a fallback pose.
                latestHistoryData = response.data[lastIndex].drawno.Replace("-",""); //Store latest history separately

                //Save to PlayerPrefs
                PlayerPrefs.SetString(LATEST_HISTORY_KEY, latestHistoryData);
                PlayerPrefs.Save();

                Debug.LogError("Updated Latest History Data: " + latestHistoryData);
            }
            else
            {
                Debug.LogError("Game history response is null or empty.");
            }

        }
        [Serializable]
        public class WinResultResponse
        {
            public bool success;
            public DrawItem[] data;
        }

        /// <summary>
        /// Only the first item is used. "4-5-1" gives winNumber1..3 = 4, 5, 1 and the target
        /// animation "451". If any part fails to parse, the numbers keep their old values but the
        /// booster is still updated.
        /// </summary>
        void ProcessWinResultResponse(string json)
        {
            var response = JsonUtility.FromJson<WinResultResponse>(json);

            if (response != null && response.success && response.data != null && response.data.Length > 0)
            {
                winBooster = response.data[0].booster;
                string drawno = response.data[0].drawno; // example "4-5-1"
                Debug.LogError("Win Number Response: " + json);
                // Split the drawno by '-'
                string[] numbers = drawno.Split('-');

                if (numbers.Length == 3 && int.TryParse(numbers[0], out int num1) &&
                                           int.TryParse(numbers[1], out int num2) &&
                                           int.TryParse(numbers[2], out int num3))
                {
                    Debug.LogError($"WIN-NUMBERS = {num1}, {num2}, {num3}");
                    Debug.LogError($"BOOSTER = {winBooster}");
                    // Store each number separately if needed
                    winNumber1 = num1;
                    winNumber2 = num2;
                    winNumber3 = num3;

                    // Combine them together as a single string if needed
                    string combinedString = $"{num1}{num2}{num3}";
                    UIManager.Instance.spineTripleFunController.targetAnimation = combinedString;

                    Debug.LogError($"COMBINED NUMBER = {combinedString}");
                }
                else
                {
                    Debug.LogError("Failed to parse drawno into three numbers: " + drawno);
                }
            }
            else
            {
                Debug.LogError("Win Number response is null or empty.");
            }
        }


        /// <summary>
        /// The three getters return the last parsed winning numbers. Each is 0 until a win result
        /// has parsed.
        /// </summary>
        public int GetWinningNumberValue1()
        {
            return winNumber1;
        }
        public int GetWinningNumberValue2()
        {
            return winNumber2;
        }
        public int GetWinningNumberValue3()
        {
            return winNumber3;
        }


        [Serializable]
        public class WinAmountResponse
        {
            public bool success;
            public int winamount;
        }

        /// <summary>
        /// Every success overwrites winAmount, which CountdownTimer reads at the round boundary.
        /// Only the first success asks UIManager to check for an earlier unclaimed win.
        /// </summary>
        void ProcessWinAmountResponse(string json)
        {
            var response = JsonUtility.FromJson<WinAmountResponse>(json);
            if (response != null && response.success)
            {
                Debug.Log("WIN-AMOUNT = " + response.winamount);
                winAmount = response.winamount;
                if (!isPrevChecked)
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

        /// <summary>
        /// Sends the stored UserId and the gameId as a JSON body. Only a reply with success true
        /// changes any state.
        /// </summary>
        public void SetTake()
        {
            string userId = PlayerPrefs.GetString("UserId");
            string url = m_BaseUrl + m_Take;
            Debug.Log("SetTake POST URL: " + url);
            string jsonBody = JsonUtility.ToJson(new TakeRequestBody { id = userId, gameId = gameId });
            StartCoroutine(PostRequest(url, jsonBody, ProcessSetTakeResponse));
        }

        [Serializable]
        class TakeRequestBody
        {
            public string id;
            public string gameId;
        }

        [Serializable]
        class UserIdBody
        {
            public string id;
        }

        /// <summary>
        /// The body is UTF-8 JSON. DownloadHandlerBuffer is attached so the reply text can be
        /// passed to the callback. As in the GET helper, failures are only logged.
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

        /// <summary>
        /// A success resets the claim state: it stores the new balance (0 when absent), refreshes
        /// the balance display and clears winAmount. It also unfreezes the countdown and resets the
        /// first-round flag, so the next winning round is recorded again instead of freezing.
        /// </summary>
        void ProcessSetTakeResponse(string json)
        {
            try
            {
                JObject response = JObject.Parse(json);

                if (response["success"]?.Value<bool>() == true)
                {
                    float updatedBalance = response["updatedBalance"]?.Value<float>() ?? 0f;
                    playerBalance = updatedBalance;

                    PlayerData.Instance.SetPlayerBalance(true);
                    winAmount = 0;
                    // If the timer froze while this Take was on its way, the countdown has ended;
                    // fetching the timer restarts it.
                    if (isTimerFrozen) GetTimer();
                    isTimerFrozen = false;
                    PlayerPrefs.SetInt("FirstRoundCompletedTripleFun", 0);
                    PlayerPrefs.Save();
                    Debug.Log("🔄 FirstRoundCompletedTripleFun reset after Take.");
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

        /// <summary>
        /// Reads the stored UserId and delivers the balance to the callback.
        /// </summary>
        public void GetUserBalance(Action<float> onBalanceReceived)
        {
            string userId = PlayerPrefs.GetString("UserId");
            StartCoroutine(GetUserPointsBalance(userId, onBalanceReceived));
        }

        /// <summary>
        /// The balance is read as text and then parsed, so it is accepted whether the JSON holds a
        /// number or a string. Unparsable text gives 0, and a failed request also hands 0 to the
        /// callback.
        /// </summary>
        public IEnumerator GetUserPointsBalance(string userId, Action<float> onBalanceReceived)
        {
            string url = m_BaseUrl + m_Balance + "?id=" + userId;
            UnityWebRequest request = UnityWebRequest.Get(url);

            yield return request.SendWebRequest();
            if (request.result == UnityWebRequest.Result.Success)
            {
                JObject response = JObject.Parse(request.downloadHandler.text);

                // Parse balance as string and convert safely
                string balanceString = response["balance"]?.ToString() ?? "0";
                float balance = float.TryParse(balanceString, out float parsedBalance) ? parsedBalance : 0f;

                Debug.Log("Balance: " + balance);
                onBalanceReceived?.Invoke(balance);
            }
            else
            {
                Debug.LogError("Balance request error: " + request.error);
                onBalanceReceived?.Invoke(0f);
            }
        }


        /// <summary>
        /// One bet line in the createbet body: the drawn number, its quantity and its total.
        /// </summary>
        [Serializable]
        public class SimpleDraw
        {
            public string drawno;
            public int drawqty;
            public int drawtotal;
        }

        /// <summary>
        /// totalBet is sent as a string, as the caller passes it.
        /// </summary>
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
        /// The reply to getloaddata. Only success, winBalance, winnerno and the draws list are
        /// read.
        /// </summary>
        [Serializable]
        public class GetLoadDataResponse
        {
            public bool success;
            public int winBalance;
            public string winnerno;
            public List<LoadDataDraw> draws;
        }

        [Serializable]
        public class LoadDataDraw
        {
            public string drawno;
            public int drawqty;
            public int drawtotal;
            public string label;
        }
        /// <summary>
        /// The reply is only logged. Bet acceptance and the balance are not updated here.
        /// </summary>
        public void CreateBet(string totalBet, List<SimpleDraw> draws)
        {
            // Create bet body
            string jsonBody = JsonUtility.ToJson(new CreateBetBody
            {
                userId = PlayerPrefs.GetString("UserId"),
                adminId = PlayerPrefs.GetString("AdminId"),
                gameId = gameId,
                totalBet = totalBet,
                draws = draws
            });

            string url = m_BaseUrl + "/createbet";

            Debug.LogError("CreateBet POST URL: " + url + " | BODY: " + jsonBody);

            StartCoroutine(PostRequest(url, jsonBody, (response) =>
            {
                Debug.Log("CreateBet Response: " + response);
            }));
        }

        /// <summary>
        /// Returns the last value from /win, or 0 after a successful Take.
        /// </summary>
        public int GetWinAmountValue()
        {
            return winAmount;
        }

        /// <summary>
        /// Returns the booster from the last win result.
        /// </summary>
        public int GetBoosterValue()
        {
            return winBooster;
        }


        /// <summary>
        /// Any pending auto-hide is cancelled first. A booster of 1 or less hides at once.
        /// Otherwise, 3 shows "3x", scales up from zero to the captured scale over 0.3 seconds with
        /// OutBack, and hides after 5 seconds.
        /// </summary>
        public void ShowBooster(int booster)
        {
            if (m_BoosterObject == null || m_BoosterText == null) return;

            // Cancel previous coroutine if running
            if (boosterCoroutine != null)
            {
                StopCoroutine(boosterCoroutine);
                boosterCoroutine = null;
            }

            // If booster is 1, hide immediately
            if (booster <= 1)
            {
                // Killing tweens first keeps a running close tween's OnComplete from firing later
                // and hiding the object again.
                boosterRect.DOKill();
                m_BoosterObject.SetActive(false);
                m_BoosterText.text = string.Empty;
                return;
            }

            m_BoosterText.text = booster.ToString() + "x";

            // Stop any existing tween
            boosterRect.DOKill();

            // Reset scale and show with animation
            boosterRect.localScale = Vector3.zero;
            m_BoosterObject.SetActive(true);

            boosterRect.DOScale(boosterScale, BOOSTER_ANIM_TIME)
                .SetEase(Ease.OutBack);

            // Start hide after 5s
            boosterCoroutine = StartCoroutine(HideBoosterAfterDelay());
        }


        /// <summary>
        /// Shrinks the booster to zero and then deactivates it, restoring the captured scale so the
        /// next ShowBooster starts from the right size. It does nothing beyond cancelling the timer
        /// if the booster is already hidden.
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

            boosterRect.DOKill();

            boosterRect.DOScale(Vector3.zero, BOOSTER_ANIM_TIME)
                .SetEase(Ease.InBack)
                .OnComplete(() =>
                {
                    m_BoosterObject.SetActive(false);
                    boosterRect.localScale = boosterScale;
                    if (m_BoosterText != null)
                        m_BoosterText.text = string.Empty;
                });
        }

        /// <summary>
        /// The handle is cleared before CloseBooster, so CloseBooster does not call StopCoroutine
        /// on this coroutine while it is still running.
        /// </summary>
        private IEnumerator HideBoosterAfterDelay()
        {
            yield return new WaitForSeconds(BOOSTER_DISPLAY_TIME);
            boosterCoroutine = null;
            CloseBooster();
        }

        /// <summary>
        /// The reply to getBetData. A non-empty data list means the player already has bets in the
        /// current round.
        /// </summary>
        [Serializable]
        public class PreviousBetDataResponse
        {
            public bool success;
            public List<BetInfo> data;
        }

        /// <summary>
        /// _id is matched against the end of a bet button's name, and sumDrawQty is the amount
        /// restored on that button.
        /// </summary>
        [Serializable]
        public class BetInfo
        {
            public string _id;
            public int sumDrawQty;
            public string resultDrawno;
            public int resultBooster;
        }

        public void GetPreviousBetData()
        {

            string userId = PlayerPrefs.GetString("UserId");
            string url = m_BaseUrl + "/getBetData?userId=" + userId +
                         "&gameId=" + gameId;
            Debug.Log("📡 Requesting Bet Data from: " + url);
            StartCoroutine(GetRequest(url, ProcessPreviousBetData));
        }
        /// <summary>
        /// With bets present, the wheel pose comes from the bet's result draw, or from the saved
        /// latest history. Coins are cleared without refund, betting is locked as already accepted,
        /// each bet is restored on its button, and the rebet data is stored. With no bets, betting
        /// reopens only if more than 10 seconds remain.
        /// </summary>
        void ProcessPreviousBetData(string json)
        {
            try
            {
                PreviousBetDataResponse response = JsonUtility.FromJson<PreviousBetDataResponse>(json);

                if (response != null && response.success)
                {
                    if (response.data != null && response.data.Count > 0)
                    {
                        Debug.LogError("....Prev Bet Ok ..... Raw Previous Bet Data: " + json);

                        // Set here and read by the history handler, so the bet's result draw is
                        // not overwritten by the newest history draw if history arrives later.
                        isPrevBetDataValue = true;

                        BetInfo firstBetInfo = response.data[0];
                        Debug.Log($"✅ First resultDrawno: {firstBetInfo.resultDrawno}, resultBooster: {firstBetInfo.resultBooster}");

                        Debug.LogError("✅ latestHistoryData number " + latestHistoryData);
                        BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();

                        if (!string.IsNullOrEmpty(firstBetInfo.resultDrawno))
                        {
                            string[] eachNumber = firstBetInfo.resultDrawno.Split('-');

                            if (eachNumber.Length == 3 &&
                                int.TryParse(eachNumber[0], out int num1) &&
                                int.TryParse(eachNumber[1], out int num2) &&
                                int.TryParse(eachNumber[2], out int num3))
                            {
                                Debug.LogError($"✅ Parsed resultDrawno: {num1}, {num2}, {num3}");
                                UIManager.Instance.SetPrevWinValueGlow(num1,num2,num3);
                                latestHistoryReward1 = num1;
                                latestHistoryReward2 = num2;
                                latestHistoryReward3 = num3;
                                string combinedString = $"{num1}{num2}{num3}";
                                UIManager.Instance.spineTripleFunController.SetInitialAnim(combinedString);
                                UIManager.Instance.funTripleChanceAnim.SetStopSprite();
                            }
                            else
                            {
                                Debug.LogError("❌ Failed to parse resultDrawno into 3 integers.");
                            }
                        }

                        else
                        {
                            //   Use PlayerPrefs saved latest history as fallback
                            string savedHistory = PlayerPrefs.GetString(LATEST_HISTORY_KEY, "0-0-0");
                            // A saved "451" becomes "4-5-1" and then "451" again. When nothing is
                            // saved, the default "0-0-0" gives "000".
                            if (!savedHistory.Contains("-") && savedHistory.Length == 3)
                                savedHistory = savedHistory[0] + "-" + savedHistory[1] + "-" + savedHistory[2];
                            string[] parts = savedHistory.Split('-');

                            if (parts.Length == 3)
                            {
                                string combinedString = parts[0] + parts[1] + parts[2];
                                Debug.LogError("combinedString = " + combinedString);
                                UIManager.Instance.spineTripleFunController.SetInitialAnim(combinedString);
                            }
                            else
                            {
                                Debug.LogError("❌ Malformed saved latest history string: " + savedHistory);
                            }
                        }
                        // Marking the bet accepted stops the cut-off in UpdateTimerUI from placing
                        // the bet a second time.
                        UIManager.Instance.isBetAccepted = true;
                        UIManager.Instance.SetButtonInteractable(false);


                        // Loop through and match IDs with buttons in m_AllGlowBetableButtons
                        foreach (var bet in response.data)
                        {
                            Debug.Log($"🎯 Bet ID: {bet._id}, Qty: {bet.sumDrawQty}");

                            // Array.Find returns the first button in array order whose name ends
                            // with the id.
                            var targetButton = System.Array.Find(
                                UIManager.Instance.m_AllGlowBetableButtons,
                                btn => btn.name.EndsWith(bet._id)   // matches "Button 2"
                                       || (bet._id == "0" && btn.name.EndsWith("0"))
                            );

                            if (targetButton != null)
                            {
                                var betObj = targetButton.GetComponent<BetAmount>();
                                if (betObj != null)
                                {
                                    BetManager.Instance.SetPreviousBetData(betObj, bet.sumDrawQty);
                                }
                                else
                                {
                                    Debug.LogWarning($"⚠️ Button '{targetButton.name}' does not have a BetAmount component.");
                                }
                            }
                            else
                            {
                                Debug.LogWarning($"⚠️ No Button found for ID: {bet._id} in m_BetableButtons.");
                            }
                        }

                        // Runs after every returned bet is restored, so the totals and the rebet
                        // snapshot include all of them.
                        BetManager.Instance.AddPlayerPrevBet();
                        BetManager.Instance.StoreRebet();
                    }
                    else
                    {
                        
                        // Matches the 10-second cut-off in UpdateTimerUI, so betting is not
                        // reopened after betting has closed.
                        if (currentTime > 10f)
                        {
                            UIManager.Instance.SetButtonInteractable(true);
                        }

                        isPrevBetDataValue = false;
                    }
                }
                else
                {
                    Debug.LogError("⚠️ No valid data found in previous bet response.");
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogError("❌ Error parsing previous bet data: " + ex.Message);
            }
        }

        /// <summary>
        /// Seconds left in the round. The server timer sets it, CountdownTimer lowers it, and it
        /// seeds the local timer and gates the previous-bet handler.
        /// </summary>
        public float currentTime;
        /// <summary>
        /// Resolved in StartGame and GetLoadData from the SelectedGame preference, and embedded in
        /// every game-specific request.
        /// </summary>
        public string gameId;

        /// <summary>
        /// The newest history draw without dashes, for example "451", also saved under the key
        /// below.
        /// </summary>
        public string latestHistoryData;
        /// <summary>
        /// PlayerPrefs key for the newest history draw. ProcessPreviousBetData reads it when a bet
        /// has no result draw.
        /// </summary>
        private const string LATEST_HISTORY_KEY = "LatestHistoryDrawNoTripleChance";
    }
}
