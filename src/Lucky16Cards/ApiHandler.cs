/*
 * Runs a timed card-wheel game against an HTTP backend, building GET and POST requests from a
 * configured base URL plus ids kept in PlayerPrefs, and handing each response to a parser that
 * updates fields or UI singletons. StartGame is the entry point; Start calls it, and so does every
 * resume or regain of focus. It fires several independent requests whose callbacks can arrive in
 * any order, then fetches the server timer. The timer response starts a once-per-second countdown
 * whose ticks drive the betting cut-off, the win-result fetch and the wheel spin, while Update
 * smooths a fill image from the same currentTime. A connectivity poll swaps between that countdown
 * and a local fallback timer, and the booster badge and ticket popup are side displays.
 */
using System;
using System.Collections;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DG.Tweening;
using TMPro;

namespace Lucky16Cards
{
    /// <summary>
    /// Singleton component. Awake keeps the first instance and destroys the GameObject of any later
    /// one, so Instance keeps pointing at the first for as long as it lives.
    /// </summary>
    public class ApiHandler : MonoBehaviour
    {
        /// <summary>
        /// Loaded from Resources in Awake. Only its baseUrl is read.
        /// </summary>
        private ApiConfig apiConfig;
        /// <summary>
        /// Endpoint paths are appended to m_BaseUrl. The query string for each is built at its call
        /// site.
        /// </summary>
        private string m_Balance = "/getbalance";
        private string m_Take = "/take";
        private string m_GetLoadData = "/getloaddata";
        /// <summary>
        /// Overwritten in Awake from the config. If the config is missing, it keeps whatever value
        /// was serialized on the component.
        /// </summary>
        public string m_BaseUrl;

        public static ApiHandler Instance { get; private set; }
        /// <summary>
        /// Written only by ProcessSetTakeResponse in this class, from the server's updatedBalance.
        /// </summary>
        [HideInInspector] public float playerBalance;
        /// <summary>
        /// Makes UIManager.CheckPreviousWinnValue run only on the first successful win-amount
        /// response in this component's life, not on each StartGame.
        /// </summary>
        private bool isPrevChecked;
        private int winningNumber;
        /// <summary>
        /// Last value from the win endpoint, reset to 0 after a successful take. A nonzero value
        /// when a countdown passes 0 either marks the first round complete or freezes the timer.
        /// </summary>
        private int winAmount;
        /// <summary>
        /// Comes from WheelData when it is set, otherwise from the load-data response. Exposed
        /// through GetWinningNumberValue.
        /// </summary>
        private int m_WinNumber;
        /// <summary>
        /// Set once the previous-bet response holds entries. After that, the history parser stops
        /// setting the wheel angle and the check-wheel response is ignored. This only takes effect
        /// if that response has already arrived, because the requests race.
        /// </summary>
        private bool isPrevBetDataValue;

        [Header("No Touch Object")]
        public GameObject m_NoTouchObject;
        /// <summary>
        /// The no-touch overlay activated in Awake stays up until the first countdown tick.
        /// </summary>
        private bool hasNoTouchBeenDisabled = false;

        [Space(10)]
        [Header("Exe Type")]
        public bool isExeBuild;

        [Header("Booster")]
        public GameObject m_BoosterObject;
        public TMP_Text m_BoosterText;
        private const float BOOSTER_DISPLAY_TIME = 5f;
        private const float BOOSTER_ANIM_TIME = 0.3f;
        /// <summary>
        /// Captured from the rect in Awake. ShowBooster pops up to it, and CloseBooster restores it
        /// after shrinking.
        /// </summary>
        private Vector3 boosterScale = Vector3.one;
        
        private RectTransform boosterRect;
        /// <summary>
        /// Handle to the pending auto-hide. Null when no hide is scheduled.
        /// </summary>
        private Coroutine boosterCoroutine;
        /// <summary>
        /// Booster of data[0] from the latest win-result response.
        /// </summary>
        private int winBooster;

        [Space(10)]
        [Header("Timer Fill Image")]
        public Image timerFillImage;
        private float targetFill = 0f;
        private int _currentTime;
        private Coroutine countdownCoroutine;
        /// <summary>
        /// Set on the 15-second tick and cleared on the 10-second tick or when a tick reads 59 or
        /// more.
        /// </summary>
        private bool isBlinked;
        /// <summary>
        /// Makes the auto-bet and button lock in UpdateTimerUI run once per round. Cleared when a
        /// tick reads 59 or more.
        /// </summary>
        private bool noMoreBetsCalled;
        /// <summary>
        /// True while the local fallback timer runs. The connectivity poll checks it so each
        /// online/offline transition is acted on once.
        /// </summary>
        private bool isUsingLocalTimer = false;
        private Coroutine localTimerCoroutine;
        /// <summary>
        /// Seeded from currentTime when the app goes offline and counted down by
        /// LocalTimerCoroutine.
        /// </summary>
        private float localTimer;
        private float lastSocketTimerUpdateTime;
        private Coroutine internetMonitorCoroutine;
        /// <summary>
        /// Set when a countdown ends with a pending win after the first round, which stops
        /// CountdownTimer. A successful take clears it. Clearing it does not restart the countdown
        /// by itself; a new one starts through ProcessTimeResponse or StopLocalTimer.
        /// </summary>
        public bool isTimerFrozen = false;
        /// <summary>
        /// Null means no countdown is running. ProcessTimeResponse, StopLocalTimer and the pause
        /// and focus handlers all rely on this.
        /// </summary>
        private Coroutine timerCoroutine;
        /// <summary>
        /// Seconds left in the round, always whole numbers. It is decremented by CountdownTimer and
        /// read by Update and by the previous-bet handler.
        /// </summary>
        public float currentTime;
        /// <summary>
        /// Seconds of the round shown as filled. Update keeps it within 1.5 s of maxRoundTime minus
        /// currentTime.
        /// </summary>
        private float roundElapsedTime = 0f;
        private float maxRoundTime = 60f;
        private float socketUpdateTimeout = 2f;
        /// <summary>
        /// Stays -1 until the first Update runs. After that it holds the integer part of the
        /// previous frame's currentTime, so a jump up can be detected.
        /// </summary>
        private int lastTrackedTime = -1;

        public string gameId;
        /// <summary>
        /// Ends with "gameId=", so GetTimer appends the id directly.
        /// </summary>
        private string m_Timer = "/gettimer?gameId=";

        /// <summary>
        /// Makes the history response set the wheel angle at most once in this component's life.
        /// </summary>
        private bool hasSetLatestHistoryReward = false;
        public int latestHistoryReward = -1;
        public string latestHistoryData;
        public string latestCardName;
        public string latestCardType;
        /// <summary>
        /// PlayerPrefs key under which the history parser stores the latest drawno.
        /// </summary>
        private const string LATEST_HISTORY_KEY = "LatestHistoryDrawNoFunTarget";

        [Header("Ticket Details")]
        public GameObject m_PopUp;
        public TextMeshProUGUI m_ticketIdText;
        public TextMeshProUGUI m_GameId;
        public TextMeshProUGUI m_PlayedAmount;
        public TextMeshProUGUI m_WonAmount;
        public Image cardNameImage;
        public Image cardTypeImage;

        private void Awake()
        {
            // The first instance wins. Its setup below runs only once.
            if (Instance == null)
            {
                Instance = this;
                // Blocks input until HandleTimerUpdate runs on the first countdown tick.
                m_NoTouchObject.SetActive(true);

                // Booster setup
                if (m_BoosterObject != null)
                {
                    // The scale is read before the object is hidden, so the animations know the
                    // size to return to.
                    boosterRect = m_BoosterObject.GetComponent<RectTransform>();
                    boosterScale = boosterRect.localScale;
                    m_BoosterObject.SetActive(false);
                }
                if (m_BoosterText != null)
                {
                    m_BoosterText.text = string.Empty;
                }

                // Load config
                apiConfig = Resources.Load<ApiConfig>("ApiConfig");
                // With no config, Awake returns early and m_BaseUrl keeps its serialized value.
                // Every URL is later built from that value.
                if (apiConfig == null)
                {
                    Debug.LogError("ApiConfig not found in Resources");
                    return;
                }
                m_BaseUrl = apiConfig.baseUrl;
                Debug.Log("Base URL set to: " + m_BaseUrl);
            }
            else
            {
                // Destroys the whole duplicate GameObject, not only this component.
                Destroy(gameObject);
            }
        }

        private void Start()
        {
            // A WinNumber already held in WheelData is used directly. Otherwise the load-data
            // request sets m_WinNumber when its response arrives.
            if (WheelData.IsSet)
            {
                m_WinNumber = WheelData.WinNumber;
            }
            else
            {
                GetLoadData();
            }
            // Update divides by this to get the fill fraction. Its early return skips the fill
            // while this is 0 or less.
            maxRoundTime = 60f;
            // Runs whichever branch was taken above, so the load-data response may land after the
            // round requests have started.
            StartGame();
        }

        /// <summary>
        /// Pausing only logs. On resume the countdown is dropped and rebuilt from a fresh server
        /// time, because the coroutine does not advance while the app is suspended.
        /// </summary>
        private void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                Debug.Log("App paused. Disconnecting...");
                return;
            }
            else
            {
                Debug.Log("App resumed. Re-fetching timer...");
                // Nulling the handle as well as stopping it makes the next ProcessTimeResponse
                // start a fresh countdown.
                if (timerCoroutine != null) StopCoroutine(timerCoroutine);
                timerCoroutine = null;
                UIManager.Instance.OnCloseButtonClicked();
                StartGame();
            }
        }

        /// <summary>
        /// If both this and OnApplicationPause fire on one resume, StartGame runs twice. The first
        /// timer response starts a countdown; the second skips the restart when it carries the same
        /// time, and replaces the countdown otherwise.
        /// </summary>
        private void OnApplicationFocus(bool hasFocus)
        {
            if (hasFocus)
            {
                Debug.Log("Focus gained — resume or refresh timer");
                if (timerCoroutine != null) StopCoroutine(timerCoroutine);
                timerCoroutine = null;
                UIManager.Instance.OnCloseButtonClicked();
                StartGame();
            }
            else
            {
                Debug.Log("Focus lost — maybe user opened notification panel");
            }
        }

        public void StartGame()
        {
            // Stops the previous poll so repeated StartGame calls never leave two polls running.
            if (internetMonitorCoroutine != null) StopCoroutine(internetMonitorCoroutine);
            internetMonitorCoroutine = StartCoroutine(CheckInternetAndTimerContinuity());
            // "None" is passed on to GetGameId when no game was selected.
            string selectedGame = PlayerPrefs.GetString("SelectedGame", "None");
            // gameId is set before the requests below because each of their URLs or bodies embeds
            // it.
            gameId = SELSAVIO.GameDataManager.GetGameId(selectedGame);
            Debug.Log("🎯 Game ID for Fun Target: " + gameId);

            PlayerData.Instance.SetPlayerBalance(false);
            // These requests are independent coroutines. Their callbacks run in whatever order the
            // responses arrive, and GetTimer going last does not make its response last.
            GetHistory(gameId);
            GetWinAmount();
            GetPreviousBetData();
            CheckWheelRandom();
            CheckPreviousRandomNumber();
            GetTimer();
        }

        public void GetLoadData()
        {
            string selectedGame = PlayerPrefs.GetString("SelectedGame", "None");
            // Also overwrites gameId, since Start can call this before StartGame sets it.
            this.gameId = SELSAVIO.GameDataManager.GetGameId(selectedGame);
            string userId = PlayerPrefs.GetString("UserId");
            string adminId = PlayerPrefs.GetString("AdminId");

            var url = $"{m_BaseUrl}{m_GetLoadData}?id={userId}&gameId={gameId}&adminId={adminId}";
            StartCoroutine(
                GetRequest(url, ProcessGetLoadDataResponse)
            );
        }

        private void ProcessGetLoadDataResponse(string json)
        {
            try
            {
                // JsonUtility fills fields by matching JSON key names. A missing key leaves its
                // default.
                var response = JsonUtility.FromJson<GetLoadDataResponse>(json);
                if (response != null && response.success)
                {
                    Debug.Log($"✅ WinBalance: {response.winBalance}");
                    Debug.Log($"✅ WinnerNo: {response.winnerno}");

                    // int.Parse throws on a null or non-numeric winnerno. The catch below logs it
                    // and m_WinNumber stays unchanged.
                    m_WinNumber = int.Parse(response.winnerno);

                    // The draws are only logged; nothing in this class keeps them.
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

        public void GetTimer()
        {
            string url = m_BaseUrl + m_Timer + gameId;
            StartCoroutine(GetRequest(url, ProcessTimeResponse));
        }

        /// <summary>
        /// Parses "mm:ss" from the server. Example: "00:42" gives 42 seconds. The countdown
        /// restarts only when the value differs from currentTime or no countdown is running, so an
        /// unchanged resync does not cause a double tick. Malformed input leaves the running
        /// countdown untouched.
        /// </summary>
        void ProcessTimeResponse(string json)
        {
            try
            {
                var timeResponse = JsonUtility.FromJson<TimeApiResponse>(json);
                if (timeResponse != null && !string.IsNullOrEmpty(timeResponse.time))
                {
                    string[] parts = timeResponse.time.Split(':');
                    if (parts.Length == 2 &&
                        int.TryParse(parts[0], out int minutes) &&
                        int.TryParse(parts[1], out int seconds))
                    {
                        // Example: "01:05" gives 1 * 60 + 5 = 65 seconds.
                        float totalSeconds = minutes * 60 + seconds;

                        // Only restart countdown if time is different, or if it was stopped
                        if (totalSeconds != currentTime || timerCoroutine == null)
                        {
                            currentTime = totalSeconds;

                            // Stop any existing countdown before starting new one
                            if (timerCoroutine != null)
                            {
                                StopCoroutine(timerCoroutine);
                                timerCoroutine = null;
                            }

                            timerCoroutine = StartCoroutine(CountdownTimer());
                        }
                        else
                        {
                            // Same time as current, no need to restart
                            Debug.Log("🔁 Server timer matched current, skipping restart.");
                        }
                    }
                    else
                    {
                        Debug.LogError("❌ Invalid time format received: " + timeResponse.time);
                    }
                }
                else
                {
                    Debug.LogWarning("⚠️ Timer API response invalid or missing time.");
                }
            }
            catch (Exception e)
            {
                Debug.LogError("❌ JSON Parse Error in ProcessTimeResponse: " + e.Message);
            }
        }

        /// <summary>
        /// Each pass shows and handles the current value, waits one real second (unaffected by
        /// timeScale), then decrements. The server's value is therefore displayed first and 0 gets
        /// its own tick. Example: from 1 it shows 1, waits, shows 0 and spins the wheel, waits,
        /// then reaches -1 and handles the round end.
        /// </summary>
        IEnumerator CountdownTimer()
        {
            while (true)
            {
                UpdateTimerUI(currentTime);
                HandleTimerUpdate(currentTime);

                yield return new WaitForSecondsRealtime(1f);
                currentTime -= 1;

                // Checked after each wait, so a freeze set from outside ends the loop within a
                // second and skips the round-end handling.
                if (isTimerFrozen)
                {
                    yield break;
                }

                if (currentTime < 0f)
                {
                    // The flag is stored in PlayerPrefs, so it survives restarts. The first round
                    // that ends with a win only sets it; a later round ending with a win freezes
                    // the timer until a take clears both.
                    if (PlayerPrefs.GetInt("FirstRoundCompletedFunTarget", 0) == 1)
                    {
                        if (winAmount > 0)
                        {
                            Debug.LogError("🛑 Timer is now frozen. Win amount exists after first round.");
                            UIManager.Instance.m_BottomMessageBox.text = "Please Take the Winning Points.";
                            UIManager.Instance.m_TimerText.text = "0";
                            // The loop exits here, leaving currentTime at -1 and timerCoroutine
                            // pointing at a finished coroutine.
                            isTimerFrozen = true;
                            yield break;
                        }
                        else
                        {
                            Debug.LogError("🔁 Timer reached 0, no win amount. Continuing to next round.");
                        }
                    }
                    else
                    {
                        if (winAmount > 0)
                        {
                            Debug.Log("✅ First round completed. Saving to PlayerPrefs.");
                            PlayerPrefs.SetInt("FirstRoundCompletedFunTarget", 1);
                            PlayerPrefs.Save();
                        }
                        else
                        {
                            Debug.Log("🔁 First round completed but No win. Continuing without saving.");
                        }
                    }
                    // Wraps to 59, not 60. The next tick shows 59, which makes UpdateTimerUI reset
                    // the per-round blink and no-more-bets flags.
                    currentTime = 59;
                }
            }
        }

        /// <summary>
        /// Runs on every countdown tick but not on local-timer ticks. The wheel therefore spins at
        /// 0 only while the server countdown drives the round.
        /// </summary>
        private void HandleTimerUpdate(float time)
        {
            lastSocketTimerUpdateTime = Time.time;
            if (time == 0f)
            {
                Debug.Log("🕛 Socket Timer reached 0. Local Timer also considered 0");
                HandleZeroTime();
            }
            if (!hasNoTouchBeenDisabled)
            {
                m_NoTouchObject.SetActive(false);
                hasNoTouchBeenDisabled = true;
            }
        }

        /// <summary>
        /// The fill shows elapsed = maxRoundTime - currentTime and advances smoothly between the
        /// whole-second ticks.
        /// </summary>
        void Update()
        {
            if (timerFillImage == null || maxRoundTime <= 0f) return;

            // A rise of more than 5 seconds means a new round or resync. Example: tracked 0, now
            // 59, so the fill restarts from empty.
            if (lastTrackedTime != -1 && currentTime > lastTrackedTime + 5)
            {
                roundElapsedTime = 0;
                timerFillImage.fillAmount = 0f;
            }
            else if (Mathf.Abs((maxRoundTime - currentTime) - roundElapsedTime) > 1.5f)
            {
                roundElapsedTime = (maxRoundTime - currentTime);
                timerFillImage.fillAmount = Mathf.Clamp01(roundElapsedTime / maxRoundTime);
            }
            else
            {
                // Otherwise it advances by frame time, clamped to one round, so the fill moves
                // continuously between ticks.
                roundElapsedTime += Time.deltaTime;
                roundElapsedTime = Mathf.Clamp(roundElapsedTime, 0f, maxRoundTime);
                timerFillImage.fillAmount = roundElapsedTime / maxRoundTime;
            }

            // Truncated to int for the jump check on the next frame.
            lastTrackedTime = (int)currentTime;
        }

        /// <summary>
        /// Both timers call this once per tick. The exact-value checks below each act on the single
        /// tick equal to their value; the local timer passes whole seconds.
        /// </summary>
        private void UpdateTimerUI(float time)
        {
            if (UIManager.Instance != null)
            {
                // The "0" format rounds to a whole number with no decimals.
                string currentTimeText = time.ToString("0");
                if (UIManager.Instance.m_TimerText.text != currentTimeText)
                {
                    UIManager.Instance.m_TimerText.text = currentTimeText;
                }
                else if (time == 0f)
                {
                    UIManager.Instance.m_TimerText.text = "0"; // Force set 0
                }
            }

            // The tick sound plays only once UIManager reports the win animation complete.
            if (UIManager.Instance != null && UIManager.Instance.isWinAnimCompleted)
            {
                if (SoundManager.Instance != null)
                       SoundManager.Instance.PlayTimerSound();
            }

            if (time == 15f && !isBlinked)
            {
                UIManager.Instance.StartTimerBlink();
                isBlinked = true;
            }
            // Requires isBlinked, so if the round was joined below 15 seconds this block is
            // skipped and the rebet button is left as it was.
            if (time == 10f && isBlinked)
            {
                UIManager.Instance.StopTimerBlink();
                UIManager.Instance.GlowPrev(false);
                UIManager.Instance.m_RebetButton.interactable = false;
                if (UIManager.Instance.isWinValueClaimed)
                {
                    if (!Instance.isExeBuild)
                    {
                        UIManager.Instance.StopPinAnimation();
                    }
                    UIManager.Instance.StopBetWinGlow();
                }
                isBlinked = false;
            }

            // Runs once per round, at or below 10 seconds. While the take button is interactable
            // (a win is waiting), it is retried every tick until the button turns off.
            if (time <= 10 && !noMoreBetsCalled && !UIManager.Instance.m_TakeButton.interactable)
            {
                print("No Autoo Called");

                // With no accepted bet, the bet button action is triggered automatically before
                // the buttons are locked.
                if (!UIManager.Instance.isBetAccepted)
                {
                    Debug.LogError("Auto Bet Placed");
                    UIManager.Instance.OnBetButtonClicked();
                }
                UIManager.Instance.SetButtonInteractable(false);
                noMoreBetsCalled = true;

                // A total under 1 means nothing was staked this round, so the player is told
                // betting has closed.
                if (BetManager.Instance.GetTotalBetAmount() < 1)
                {
                    UIManager.Instance.m_BottomMessageBox.text = "Bet Time Over.";
                }
            }

            // The close button is disabled on ticks 7 down to 1, and enabled at 0 and at 8 or
            // more.
            if (time < 8 && time > 0f)
            {
                UIManager.Instance.m_CloseButton.interactable = false;
            }
            else
            {
                UIManager.Instance.m_CloseButton.interactable = true;
            }

            // At 2 seconds the result and win amount are fetched, so they can arrive before the
            // spin on the 0 tick.
            if (time == 2f)
            {
                GetWinNumber(gameId);
                GetWinAmount();
            }

            // Ticks of 59 or more mark a new round. The wrap in CountdownTimer always lands here.
            if (time >= 59f)
            {
                isBlinked = false;
                noMoreBetsCalled = false;
            }
        }

        /// <summary>
        /// The server countdown is stopped first so only one timer drives UpdateTimerUI.
        /// </summary>
        private void StartLocalTimer(float startTime)
        {
            // Stop socket timer countdown coroutine to avoid conflict
            if (timerCoroutine != null)
            {
                StopCoroutine(timerCoroutine);
                timerCoroutine = null;
            }

            // Stop existing local timer if running
            if (localTimerCoroutine != null)
                StopCoroutine(localTimerCoroutine);

            localTimer = startTime;
            localTimerCoroutine = StartCoroutine(LocalTimerCoroutine());
            isUsingLocalTimer = true;
        }

        private void StopLocalTimer()
        {
            if (localTimerCoroutine != null)
            {
                StopCoroutine(localTimerCoroutine);
                localTimerCoroutine = null;
            }
            isUsingLocalTimer = false;

            // Restarts the countdown from currentTime, which the local timer did not change. The
            // GetTimer call that follows in the connectivity poll resyncs it.
            if (timerCoroutine == null)
            {
                timerCoroutine = StartCoroutine(CountdownTimer());
            }
        }

        /// <summary>
        /// Uses scaled WaitForSeconds and stops at 0 rather than wrapping. It does nothing when
        /// started at 0 or below.
        /// </summary>
        private IEnumerator LocalTimerCoroutine()
        {
            while (localTimer > 0)
            {
                UpdateTimerUI((int)localTimer);

                yield return new WaitForSeconds(1f);
                localTimer -= 1;

                Debug.Log("Local Timer: " + localTimer);

                // At 0, if still offline, the game is closed and NoInternet is stored as 1 in
                // PlayerPrefs.
                if (localTimer == 0f)
                {
                    Debug.Log("🕛 Local timer 0 — back to lobby");
                    if (NetworkConnectivity.Instance != null && !NetworkConnectivity.Instance.IsInternetAvailable())
                    {
                        UIManager.Instance.OnCloseButtonClicked();
                        PlayerPrefs.SetInt("NoInternet", 1);
                    }
                }
            }
        }

        /// <summary>
        /// Polls connectivity every second for the whole session. A missing NetworkConnectivity
        /// instance counts as offline, which switches to the local timer. StartGame stops the old
        /// copy before it starts a new one.
        /// </summary>
        private IEnumerator CheckInternetAndTimerContinuity()
        {
            while (true)
            {
                bool isInternetAvailable = (NetworkConnectivity.Instance != null) && NetworkConnectivity.Instance.IsInternetAvailable();

                if (!isInternetAvailable)
                {
                    // Only the first offline poll switches timers, because isUsingLocalTimer is
                    // already true on the polls after it.
                    if (!isUsingLocalTimer)
                    {
                        Debug.Log("⚠️ No Internet. Switching to Local Timer!");
                        StartLocalTimer(currentTime);
                    }
                }
                else
                {
                    if (isUsingLocalTimer)
                    {
                        Debug.Log("✅ Internet restored. Switching back to Socket Timer.");
                        StopLocalTimer();
                        // Fetches the server time so the restarted countdown is corrected to the
                        // real round position.
                        GetTimer();
                        lastSocketTimerUpdateTime = Time.time;
                    }
                }

                yield return new WaitForSeconds(1f);
            }
        }

        private void HandleZeroTime()
        {
            if (UIManager.Instance != null)
            {
                UIManager.Instance.m_TimerText.text = "0";
                // The wheel spin is triggered only from here, that is, from the 0 tick of the
                // server countdown.
                UIManager.Instance.RotateWheel();
            }
        }

        /// <summary>
        /// The parameter shadows the field of the same name. StartGame passes the field's value.
        /// </summary>
        public void GetHistory(string gameId)
        {
            string adminId = PlayerPrefs.GetString("AdminId");
            string url = $"{m_BaseUrl}/lastresults?adminId={adminId}&gameId={gameId}";
            StartCoroutine(GetRequest(url, ProcessGameHistoryResponse));
        }

        public void GetWinNumber(string gameId)
        {
            string adminId = PlayerPrefs.GetString("AdminId");
            string url = $"{m_BaseUrl}/winresult?adminId={adminId}&gameId={gameId}";
            StartCoroutine(GetRequest(url, ProcessWinResultResponse));
        }

        public void GetWinAmount()
        {
            string userId = PlayerPrefs.GetString("UserId");
            string url = $"{m_BaseUrl}/win?id={userId}&gameId={gameId}";
            StartCoroutine(GetRequest(url, ProcessWinAmountResponse));
        }

        /// <summary>
        /// On failure the error is logged and the callback is never invoked, so every parser leaves
        /// its state as it was.
        /// </summary>
        IEnumerator GetRequest(string url, System.Action<string> callback)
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

        void ProcessGameHistoryResponse(string json)
        {
            // This parser has no try/catch, unlike most others here.
            DrawHistoryResponse response = JsonUtility.FromJson<DrawHistoryResponse>(json);
            print("Game History Response: " + json);

            if (response != null && response.success && response.data != null && response.data.Length > 0)
            {
                // The list is cleared first so each response replaces the history instead of
                // appending to it.
                GameHistoryHandler.Instance.ClearAllData();

                // Walks from the last element to the first. The last element counts as the latest
                // and is added first. Example: length 3 gives indices 2, 1, 0, with isLatest true
                // only for 2.
                for (int i = response.data.Length - 1; i >= 0; i--)
                {
                    var item = response.data[i];
                    bool isLatest = (i == response.data.Length - 1);
                    GameHistoryHandler.Instance.AddHistoryItem(item.drawno, item.booster, item.time, isLatest);
                }

                // The wheel angle comes from history only once, and only if no previous bet data
                // has been seen yet.
                if (!hasSetLatestHistoryReward && !isPrevBetDataValue)
                {
                    hasSetLatestHistoryReward = true;
                    string latest = response.data[response.data.Length - 1].drawno;
                    // All but the last character is the card name and the last is the type.
                    // Example: "QD" gives "Q" and "D".
                    string cardName = latest.Substring(0, latest.Length - 1);
                    string cardType = latest.Substring(latest.Length - 1, 1);
                    UIManager.Instance.roulette.SetWheelAngle(cardName, cardType);
                }

                // Save latest
                latestHistoryData = response.data[response.data.Length - 1].drawno;
                Debug.Log("....Latest History DrawNo: " + latestHistoryData);

                latestCardName = latestHistoryData.Substring(0, latestHistoryData.Length - 1);
                latestCardType = latestHistoryData[latestHistoryData.Length - 1].ToString();

                Debug.Log("....Latest History Card Name: " + latestCardName);
                Debug.Log("....Latest History Card Type: " + latestCardType);

                // ✅ Save to PlayerPrefs
                PlayerPrefs.SetString(LATEST_HISTORY_KEY, latestHistoryData);
                PlayerPrefs.Save();
            }
            else
            {
                Debug.LogError("Game history response is null or empty.");
            }
        }

        void ProcessWinResultResponse(string json)
        {
            print("Win Result Response: " + json);
            try
            {
                // The JSON is parsed twice: once with JObject for randomvalue, and once with
                // JsonUtility further down for drawno and booster.
                var parsedObject = JObject.Parse(json);

                // Get data[0].randomvalue safely
                int randomValue = -1;

                var dataToken = parsedObject["data"];
                if (dataToken != null && dataToken.Type == JTokenType.Array && dataToken.HasValues)
                {
                    var firstItem = dataToken[0];
                    randomValue = firstItem?["randomvalue"]?.Value<int>() ?? -1;
                }

                Debug.Log($"randomValues = {randomValue}");
                UIManager.Instance.FunTargetAnim.SetFinalStopIndex(randomValue);
            }
            catch (System.Exception ex)
            {
                Debug.LogError("❌ Failed to parse randomValues: " + ex.Message);
            }
            // Outside the try, so it runs even when the first parse failed.
            WinResultResponse response = JsonUtility.FromJson<WinResultResponse>(json);

            if (response != null && response.success && response.data != null && response.data.Length > 0)
            {
                // Stored even if the drawno below turns out invalid.
                winBooster = response.data[0].booster;
                string drawno = response.data[0].drawno;
                int booster = response.data[0].booster;

                Debug.Log("DRAW-NO = " + drawno);
                Debug.Log("BOOSTER = " + booster.ToString());

                // Parse drawno
                if (!string.IsNullOrEmpty(drawno) && drawno.Length >= 2)
                {
                    string cardName = drawno[0].ToString();
                    string cardType = drawno[1].ToString();

                    Debug.Log("Card Name (Outer): " + cardName);
                    Debug.Log("Card Type (Inner): " + cardType);

                    // EXTRA VISUAL STUFF
                    UIManager.Instance.roulette.OutterStop = cardName;
                    UIManager.Instance.roulette.InnerStop = cardType;

                    UIManager.Instance.roulette.m_BoosterValue = booster.ToString();
                }
                else
                {
                    Debug.LogError("Invalid drawno format: " + drawno);
                }
            }
            else
            {
                Debug.LogError("Win Number response is null or empty.");
            }
        }

        void ProcessWinAmountResponse(string json)
        {
            // winAmount decides, at the end of the countdown, whether the round is marked or
            // frozen.
            var response = JsonUtility.FromJson<WinAmountResponse>(json);
            if (response != null && response.success)
            {
                Debug.Log("WIN-AMOUNT = " + response.winamount.ToString());
                winAmount = response.winamount;

                // The previous-win check runs only on the first successful response.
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

        public void SetTake()
        {
            string userId = PlayerPrefs.GetString("UserId");
            string url = m_BaseUrl + m_Take;

            // Serialized by JsonUtility as an object with the id and gameId keys.
            TakeRequestBody body = new TakeRequestBody
            {
                id = userId,
                gameId = gameId
            };
            string jsonBody = JsonUtility.ToJson(body);

            StartCoroutine(PostRequest(url, jsonBody, ProcessSetTakeResponse));
        }

        /// <summary>
        /// Sends the JSON as a raw UTF-8 body with a JSON content type. Failure handling matches
        /// GetRequest: log only, no callback.
        /// </summary>
        IEnumerator PostRequest(string url, string jsonBody, System.Action<string> callback)
        {
            using (UnityWebRequest request = new UnityWebRequest(url, "POST"))
            {
                byte[] bodyRaw = new UTF8Encoding().GetBytes(jsonBody);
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

        void ProcessSetTakeResponse(string json)
        {
            try
            {
                JObject parsedObject = JObject.Parse(json);
                // A missing or null success key counts as failure.
                bool success = parsedObject["success"]?.Value<bool>() ?? false;

                if (success)
                {
                    // A missing updatedBalance becomes 0, which is then assigned as the balance.
                    float updatedBalance = parsedObject["updatedBalance"]?.Value<float>() ?? 0f;
                    playerBalance = updatedBalance;
                    PlayerData.Instance.SetPlayerBalance(true);
                    winAmount = 0;
                    // Unfreezes the timer and resets the first-round flag. The next round ending
                    // with a win is then only marked, not frozen.
                    isTimerFrozen = false;
                    PlayerPrefs.SetInt("FirstRoundCompletedFunTarget", 0);
                    PlayerPrefs.Save();
                    Debug.Log("🔄 FirstRoundCompletedFunTarget reset after Take.");
                }
                else
                {
                    Debug.LogError("❌ SetTake response indicates failure.");
                }
            }
            catch (Exception e)
            {
                Debug.LogError("❌ Error parsing SetTake response: " + e.Message);
            }
        }

        public void CheckWheelRandom()
        {
            string adminId = PlayerPrefs.GetString("AdminId");
            string url = $"{m_BaseUrl}/checkwheel?adminId={adminId}&gameId={gameId}";
            StartCoroutine(GetRequest(url, ProcessCheckWheelResponse));
        }

        void ProcessCheckWheelResponse(string json)
        {
            // The skip applies only if the previous-bet response arrived first.
            if (isPrevBetDataValue)
            {
                Debug.LogError("❌ Previous Bet Data is present. Skipping CheckWheel.");
                return;
            }
            try
            {
                JObject parsedObject = JObject.Parse(json);
                // A missing random value becomes -1 and is still passed on.
                int winNumber = parsedObject["random"]?.Value<int>() ?? -1;
                UIManager.Instance.FunTargetAnim.SetImageDirectlyByIndex(winNumber);
            }
            catch (Exception ex)
            {
                Debug.LogError("❌ Error parsing CheckWheel response: " + ex.Message);
            }
        }

        public void CheckPreviousRandomNumber()
        {
            string userId = PlayerPrefs.GetString("UserId");
            string url = $"{m_BaseUrl}/getlastwinnumber?userId={userId}&gameId={gameId}";
            StartCoroutine(GetRequest(url, ProcessPreviousRandomNumberResponse));
        }

        void ProcessPreviousRandomNumberResponse(string json)
        {
            try
            {
                JObject parsedObject = JObject.Parse(json);
                bool success = parsedObject["success"]?.Value<bool>() ?? false;

                if (success)
                {
                    int prevWinNumber = parsedObject["random"]?.Value<int>() ?? -1;
                    Debug.LogError($"✅ Prev Random: {prevWinNumber}");
                    // This and the check-wheel response both call SetImageDirectlyByIndex. The
                    // later of the two to arrive makes the last call.
                    UIManager.Instance.FunTargetAnim.SetImageDirectlyByIndex(prevWinNumber);
                }
                else
                {
                    Debug.LogError("❌ No Win Number found.");
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("❌ Error parsing Previous Win Number response: " + ex.Message);
            }
        }

        /// <summary>
        /// The callback receives 0 both on failure and when the balance cannot be parsed.
        /// </summary>
        public void GetUserBalance(System.Action<float> onBalanceReceived)
        {
            string userId = PlayerPrefs.GetString("UserId");
            StartCoroutine(GetUserPointsBalance(userId, onBalanceReceived));
        }

        /// <summary>
        /// Any request failure or an unparseable balance is reported as 0 to the callback, so 0
        /// does not tell "empty balance" apart from "error".
        /// </summary>
        public IEnumerator GetUserPointsBalance(string userId, System.Action<float> onBalanceReceived)
        {
            string url = $"{m_BaseUrl}{m_Balance}?id={userId}";
            using UnityWebRequest request = UnityWebRequest.Get(url);
            yield return request.SendWebRequest();
            if (request.result == UnityWebRequest.Result.Success)
            {
                JObject balanceData = JObject.Parse(request.downloadHandler.text);
                // The token is converted to text and parsed, so both a JSON number and a numeric
                // string are accepted.
                float balance = float.TryParse(balanceData["balance"]?.ToString(), out float parsedBalance) ? parsedBalance : 0f;
                onBalanceReceived?.Invoke(balance);
            }
            else
            {
                Debug.LogError("Balance request error: " + request.error);
                onBalanceReceived?.Invoke(0f);
            }
        }

        /// <summary>
        /// totalBet is sent as a string. The draws list is serialized through the Serializable
        /// SimpleDraw fields.
        /// </summary>
        public void CreateBet(string totalBet, List<SimpleDraw> draws)
        {
            string userId = PlayerPrefs.GetString("UserId");
            string adminId = PlayerPrefs.GetString("AdminId");

            var body = new CreateBetBody
            {
                userId = userId,
                adminId = adminId,
                gameId = gameId,
                totalBet = totalBet,
                draws = draws
            };

            string jsonBody = JsonUtility.ToJson(body);
            string url = m_BaseUrl + "/createbet";

            Debug.LogError($"CreateBet POST URL: {url} | BODY: {jsonBody}");

            // The response is only logged; no state changes on success or failure.
            StartCoroutine(PostRequest(url, jsonBody, (response) =>
            {
                Debug.Log("CreateBet Response: " + response);
            }));
        }

        public int GetWinningNumberValue()
        {
            return m_WinNumber;
        }

        public int GetWinAmountValue()
        {
            return winAmount;
        }
        public int GetBoosterValue()
        {
            return winBooster;
        }
        /// <summary>
        /// Shows the booster as "Nx" for 5 seconds. Example: 3 shows "3x".
        /// </summary>
        public void ShowBooster(int booster)
        {
            if (m_BoosterObject == null || m_BoosterText == null) return;

            // Stop previous coroutine if its running
            if (boosterCoroutine != null)
            {
                StopCoroutine(boosterCoroutine);
                boosterCoroutine = null;
            }

            // 0, 1 and negatives hide at once with no animation.
            if (booster <= 1) // Hide booster if 0 or 1
            {
                boosterRect.DOKill();
                m_BoosterObject.SetActive(false);
                m_BoosterText.text = string.Empty;
                return;
            }

            m_BoosterText.text = booster.ToString() + "x";

            // Always kill before animating again (for repeated ShowBooster calls)
            boosterRect.DOKill();

            // Starts from zero scale so the OutBack ease pops up to the stored scale over 0.3 s.
            boosterRect.localScale = Vector3.zero;
            m_BoosterObject.SetActive(true);
            boosterRect.DOScale(boosterScale, BOOSTER_ANIM_TIME).SetEase(Ease.OutBack);

            boosterCoroutine = StartCoroutine(HideBoosterAfterDelay());
        }

        /// <summary>
        /// Cancels any pending hide, then does nothing further if the badge is already inactive.
        /// </summary>
        public void CloseBooster()
        {
            // Stop any previous delay before closing
            if (boosterCoroutine != null)
            {
                StopCoroutine(boosterCoroutine);
                boosterCoroutine = null;
            }

            if (m_BoosterObject == null || !m_BoosterObject.activeSelf) return;

            boosterRect.DOKill();
            // Shrinks over 0.3 s, then deactivates, restores the stored scale and clears the text,
            // so the badge is back at normal size if shown again.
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

        private IEnumerator HideBoosterAfterDelay()
        {
            yield return new WaitForSeconds(BOOSTER_DISPLAY_TIME);
            // The handle is nulled before CloseBooster so CloseBooster does not try to stop this
            // coroutine.
            boosterCoroutine = null;
            CloseBooster();
        }

        public void GetPreviousBetData()
        {
            string userId = PlayerPrefs.GetString("UserId");
            string url = $"{m_BaseUrl}/getBetData?userId={userId}&gameId={gameId}";

            StartCoroutine(GetRequest(url, ProcessPreviousBetData));
        }

        void ProcessPreviousBetData(string json)
        {
            try
            {
                PreviousBetDataResponse response = JsonUtility.FromJson<PreviousBetDataResponse>(json);

                if (response != null && response.success)
                {
                    if (response.data != null && response.data.Count > 0)
                    {
                        // Existing bets mark the round as already bet: the bet is accepted,
                        // buttons are locked and isPrevBetDataValue is set for the history and
                        // check-wheel parsers.
                        UIManager.Instance.isBetAccepted = true;
                        UIManager.Instance.SetButtonInteractable(false);
                        isPrevBetDataValue = true;

                        // Cleared first so the restored bets replace any local ones instead of
                        // adding to them.
                        BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();

                        // ✅ Properly look inside the first BetInfo item in data
                        BetInfo firstBet = response.data[0];

                        Debug.Log("✅ First resultDrawno: " + firstBet.resultDrawno + ", resultBooster: " + firstBet.resultBooster);
                        Debug.LogError("✅ latestHistoryData number " + latestHistoryData);

                        if (!string.IsNullOrEmpty(firstBet.resultDrawno))
                        {
                            string drawno = firstBet.resultDrawno;

                            if (drawno.Length >= 2)
                            {
                                // Same split as the history parser: the last character is the
                                // type. Example: "JC" gives "J" and "C".
                                string cardName = drawno.Substring(0, drawno.Length - 1);
                                string cardType = drawno.Substring(drawno.Length - 1);

                                Debug.Log("Card Name: " + cardName);
                                Debug.Log("Card Type: " + cardType);

                                UIManager.Instance.roulette.SetWheelAngle(cardName, cardType);
                            }
                            else
                            {
                                Debug.LogError("Invalid resultDrawno format.");
                            }
                        }

                        foreach (var bet in response.data)
                        {
                            // Array.Find returns the first button in array order whose name ends
                            // with the id. With ids "5" and "15", a name ending in "15" also ends
                            // in "5".
                            Button matchingButton = Array.Find(UIManager.Instance.m_BetableButtons, btn =>
                                                          btn.name.EndsWith(bet._id) || (bet._id == "0" && btn.name.EndsWith("0")));
                            if (matchingButton != null)
                            {
                                BetAmount button = matchingButton.GetComponent<BetAmount>();
                                if (button != null)
                                {
                                    BetManager.Instance.SetPreviousBetData(button, bet.sumDrawQty);
                                }
                                else
                                {
                                    Debug.LogWarning($"⚠️ Button '{matchingButton.name}' does not have a BetAmount component.");
                                }
                            }
                            else
                            {
                                Debug.LogWarning($"⚠️ No Button found for ID: {bet._id} in m_BetableButtons.");
                            }
                        }

                        // Runs only after every bet has been restored, so all amounts are added
                        // and stored as the rebet in one go.
                        BetManager.Instance.AddPlayerPrevBet();
                        BetManager.Instance.StoreRebet();
                    }
                    else
                    {
                        Debug.LogError("NO DATA ❕ The data array is empty.");
                        // Buttons are re-enabled only with more than 10 seconds left, matching the
                        // 10-second cut-off in UpdateTimerUI.
                        if (currentTime > 10)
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
            catch (Exception ex)
            {
                Debug.LogError("❌ Error parsing previous bet data: " + ex.Message);
            }
        }

        /// <summary>
        /// The popup opens before the request. If the request fails, no callback runs and it stays
        /// open.
        /// </summary>
        public void FetchTicketDetails(string ticketId)
        {
            m_PopUp.SetActive(true);
            string url = m_BaseUrl + "/ticketdetails?ticketId=" + ticketId + "&gameId=" + gameId;
            Debug.Log("Fetching ticket details from: " + url);
            StartCoroutine(GetRequest(url, ProcessTicketDetails));
        }

        void ProcessTicketDetails(string json)
        {
            try
            {
                var result = JObject.Parse(json);
                bool success = result["success"]?.ToObject<bool>() ?? false;

                if (success)
                {
                    print("Ticket details fetched successfully: " + json);

                    // Indexing data throws when it is missing; the catch below logs that.
                    var data = result["data"];
                    string ticketId = data["ticketId"]?.ToString();
                    string playPoints = data["playPoints"]?.ToString();
                    string winPoints = data["winPoints"]?.ToString();
                    string drawNo = data["drawno"]?.ToString(); // e.g., "A S"
                    string booster = data["booster"]?.ToString();

                    // Update UI
                    if (m_PopUp != null) m_PopUp.SetActive(true);
                    if (m_ticketIdText != null) m_ticketIdText.text = ticketId;
                    // A fixed label is shown instead of the id from the response.
                    if(m_GameId != null) m_GameId.text = "Lucky Card 16";
                    if (m_PlayedAmount != null) m_PlayedAmount.text = playPoints;
                    if (m_WonAmount != null) m_WonAmount.text = winPoints;

                    // Parse drawno
                    SetCardSprites(drawNo);

                    // Invoke looks the method up by name, so renaming DisableDetailPop breaks the
                    // auto-close.
                    Invoke("DisableDetailPop", 2f); // Auto-close after 2 seconds
                }
                else
                {
                    Debug.LogWarning($"⚠️ Ticket details fetch failed: {result["message"]?.ToString() ?? "Unknown error"}");
                }
            }
            catch (Exception ex)
            {
                Debug.LogError($"❌ Error parsing ticket details: {ex.Message}");
            }
        }

        /// <summary>
        /// The first character picks the name sprite and the second the type sprite, both taken
        /// from GameHistoryHandler. Any other character clears that image.
        /// </summary>
        private void SetCardSprites(string result)
        {
            if (string.IsNullOrEmpty(result) || result.Length < 2)
            {
                Debug.LogWarning("Invalid card result: " + result);
                return;
            }

            char nameChar = result[0];
            char typeChar = result[1];

            // Set name sprite
            switch (nameChar)
            {
                case 'A':
                    cardNameImage.sprite = GameHistoryHandler.Instance.spriteAce;
                    break;
                case 'J':
                    cardNameImage.sprite = GameHistoryHandler.Instance.spriteJack;
                    break;
                case 'Q':
                    cardNameImage.sprite = GameHistoryHandler.Instance.spriteQueen;
                    break;
                case 'K':
                    cardNameImage.sprite = GameHistoryHandler.Instance.spriteKing;
                    break;
                default:
                    Debug.LogWarning("Unsupported card name: " + nameChar);
                    cardNameImage.sprite = null;
                    break;
            }

            // Set type sprite
            switch (typeChar)
            {
                case 'S':
                    cardTypeImage.sprite = GameHistoryHandler.Instance.spriteSpades;
                    break;
                case 'H':
                    cardTypeImage.sprite = GameHistoryHandler.Instance.spriteHearts;
                    break;
                case 'D':
                    cardTypeImage.sprite = GameHistoryHandler.Instance.spriteDiamonds;
                    break;
                case 'C':
                    cardTypeImage.sprite = GameHistoryHandler.Instance.spriteClubs;
                    break;
                default:
                    Debug.LogWarning("Unsupported card type: " + typeChar);
                    cardTypeImage.sprite = null;
                    break;
            }
        }

        public void DisableDetailPop()
        {
            m_PopUp.SetActive(false);
        }

        #region Response Classes
        /// <summary>
        /// JsonUtility fills these public fields by exact key name. A key renamed on either side is
        /// left at its default with no error.
        /// </summary>
        [Serializable]
        class TimeApiResponse
        {
            public string time;
            public string gameId;
            public string type;
        }

        [Serializable]
        public class PreviousBetDataResponse
        {
            public bool success;
            public List<BetInfo> data;
        }

        [Serializable]
        public class BetInfo
        {
            /// <summary>
            /// Matched against the suffix of bet button names in ProcessPreviousBetData.
            /// </summary>
            public string _id;
            public int sumDrawQty;
            public string resultDrawno;
            /// <summary>
            /// A string here, while the other booster fields are ints.
            /// </summary>
            public string resultBooster;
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
        /// Element type of WinResultResponse.data. Only drawno and booster are read, and
        /// randomvalue is read separately through JObject.
        /// </summary>
        [Serializable]
        public class DrawItem
        {
            public string _id;
            public string drawno;
            public int booster;
            public int randomvalue;
        }
        [Serializable]
        public class DrawHistoryResponse
        {
            public bool success;
            public DrawHistoryItem[] data;
        }

        /// <summary>
        /// Only drawno, booster and time are passed on to the history list.
        /// </summary>
        [Serializable]
        public class DrawHistoryItem
        {
            public string drawno;
            public string color;
            public string joker;
            public string time;
            public string type;
            public int booster;
            public int randomvalue;
        }

        [Serializable]
        public class WinResultResponse
        {
            public bool success;
            public DrawItem[] data;
        }

        [Serializable]
        public class WinAmountResponse
        {
            public bool success;
            /// <summary>
            /// An int, so a fractional amount from the server would not map onto it.
            /// </summary>
            public int winamount;
        }

        /// <summary>
        /// Sent inside CreateBetBody. Its three fields become the JSON keys of each draw.
        /// </summary>
        [Serializable]
        public class SimpleDraw
        {
            public string drawno;
            public int drawqty;
            public int drawtotal;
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

        [Serializable]
        public class GetLoadDataResponse
        {
            public bool success;
            public int winBalance;
            /// <summary>
            /// A string that ProcessGetLoadDataResponse converts with int.Parse.
            /// </summary>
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
        #endregion
    }
}
