/*
 * Runs one roulette round against an HTTP game server: it fetches the round timer, the last
 * results, the win number, the win amount and any bet already placed, and it posts take and
 * create-bet requests. StartGame sends the GET requests together through the GetRequest coroutine.
 * Each response goes to a Process method that writes shared fields such as currentTime, winAmount,
 * winningNumber and latestHistoryReward, and that drives UIManager. CountdownTimer calls
 * UpdateTimerUI once a second, which runs UI steps at fixed seconds. At expiry the countdown
 * either freezes until the win is taken or starts again at 59. A monitor coroutine switches to a
 * local countdown while NetworkConnectivity reports no internet and back to the server timer when
 * it returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using static FunRoulette.BetAmount;
using static UnityEngine.GraphicsBuffer;
using UnityEngine.SceneManagement;
using static FunRoulette.GameHistoryHandler;
using DG.Tweening;
using static FunRoulette.UIManager;
using System.Linq;
using AnotherFileBrowser.Windows;

namespace FunRoulette
{
    /// <summary>
    /// Scene singleton reached through Instance; any later copy destroys its own GameObject in
    /// Awake.
    /// </summary>
    public class ApiHandler : MonoBehaviour
    {
        /// <summary>
        /// Loaded from Resources in Awake; only its baseUrl is read.
        /// </summary>
        private ApiConfig apiConfig;
        /// <summary>
        /// Every request URL begins with this value. Awake overwrites the inspector value whenever
        /// ApiConfig loads, so the inspector value is kept only when that asset is missing.
        /// </summary>
        public string m_BaseUrl;
        [HideInInspector]
        public float playerBalance;

        [Header("No Touch Object")]
        public GameObject m_NoTouchObject;
        /// <summary>
        /// Latch so the no-touch blocker is hidden only once per instance, not on every tick.
        /// </summary>
        private bool hasNoTouchBeenDisabled;

        /// <summary>
        /// Path segments appended to m_BaseUrl. m_Timer already ends with its query key, so the
        /// game id is appended directly after it.
        /// </summary>
        private string m_Take = "/take";
        private string m_Timer = "/gettimer?gameId=";
        private string m_Balance = "/getbalance";
        private string m_GetLoadData = "/getloaddata";

        /// <summary>
        /// drawno from the first entry of the last winresult response, returned by
        /// GetWinningNumberValue.
        /// </summary>
        private string winningNumber;
        /// <summary>
        /// Set from the /win response. A value above 0 at round end, after the first round, freezes
        /// the timer. A successful take resets it to 0.
        /// </summary>
        private int winAmount;

        private int m_WinNumber;

        /// <summary>
        /// True after getBetData returned a non-empty object. While true, the history response does
        /// not seed latestHistoryReward.
        /// </summary>
        private bool isPrevBetDataValue;

        [Space(10)]
        [Header("Exe Type")]
        public bool isExeBuild;

        [Header("Booster")]
        public GameObject m_BoosterObject;
        public TMP_Text m_BoosterText;

        /// <summary>
        /// Seconds the booster badge stays up before HideBoosterAfterDelay closes it.
        /// </summary>
        private const float BOOSTER_DISPLAY_TIME = 5f;
        /// <summary>
        /// Length of both the pop-in and the shrink tween.
        /// </summary>
        private const float BOOSTER_ANIM_TIME = 0.3f;

        private RectTransform boosterRect;
        private Coroutine boosterCoroutine;
        /// <summary>
        /// Scale captured in Awake so that showing and closing can return the badge to its authored
        /// size after tweening to zero. It stays at one when no booster object is assigned.
        /// </summary>
        private Vector3 boosterScale = Vector3.one;

        /// <summary>
        /// Booster multiplier taken from the first winresult entry.
        /// </summary>
        private int winBooster;

        public static ApiHandler Instance { get; private set; }
        /// <summary>
        /// The first instance registers itself, blocks touch, hides the booster and reads the base
        /// URL. If the config asset is missing it logs and returns early, after Instance is already
        /// set. Any later instance removes itself.
        /// </summary>
        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
                m_NoTouchObject.SetActive(true);

                if (m_BoosterObject != null)
                {
                    boosterRect = m_BoosterObject.GetComponent<RectTransform>();
                    // The scale is read before the object is hidden so the authored scale is kept
                    // for the tweens.
                    boosterScale = boosterRect.localScale;
                    m_BoosterObject.SetActive(false);
                }

                if (m_BoosterText != null)
                {
                    m_BoosterText.text = string.Empty;
                }

                // The asset must sit in a Resources folder under the name ApiConfig.
                apiConfig = Resources.Load<ApiConfig>("ApiConfig");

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
                Destroy(gameObject);
            }
        }
        /// <summary>
        /// When WheelData holds a preset number, the wheel animation is placed on it before any
        /// server data arrives.
        /// </summary>
        private void Start()
        {

            if (WheelData.IsSet)
            {
                m_WinNumber = WheelData.WinNumber;
                UIManager.Instance.spineRoulleteController.SetInitialAnim(m_WinNumber);
                Debug.Log($"🎯 Wheel pre-set to: {m_WinNumber}");
            }
            StartGame();
        }

        /// <summary>
        /// On resume the countdown handle is cleared, the view is closed through UIManager and
        /// StartGame runs again to resync with the server.
        /// </summary>
        private void OnApplicationPause(bool pause)
        {

            if (pause)
            {
                Debug.Log("App paused. Disconnecting...");
            }
            else
            {
                Debug.Log("App resumed. Re-fetching timer...");
                if (timerCoroutine != null)
                {
                    // With the handle null, the next time response always starts a fresh
                    // countdown, even when its value equals currentTime.
                    StopCoroutine(timerCoroutine);
                    timerCoroutine = null;
                }
                UIManager.Instance.OnCloseButtonClicked();
                StartGame();
            }
        }

        /// <summary>
        /// Gaining focus does the same resync as resuming. Losing focus only logs.
        /// </summary>
        private void OnApplicationFocus(bool hasFocus)
        {
            if (hasFocus)
            {
                Debug.Log("Focus gained — resume or refresh timer");
                if (timerCoroutine != null)
                {
                    StopCoroutine(timerCoroutine);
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
        /// Kept so StartGame can stop the previous monitor before starting a new one.
        /// </summary>
        Coroutine internetMonitorCoroutine;

        /// <summary>
        /// Each call replaces the continuity monitor, stopping the one before. All requests run at
        /// once, so their responses can arrive in any order.
        /// </summary>
        public void StartGame()
        {
            if (internetMonitorCoroutine != null) StopCoroutine(internetMonitorCoroutine);
            internetMonitorCoroutine = StartCoroutine(CheckInternetAndTimerContinuity());
            // The saved game name is mapped to the id used in every URL below. "None" is passed
            // when nothing was saved.
            string selectedGame = PlayerPrefs.GetString("SelectedGame", "None");
            gameId = SELSAVIO.GameDataManager.GetGameId(selectedGame);
            Debug.Log("🎯 Game ID for Fun Roullet: " + gameId);
            // Called here with false, and with true after a successful take.
            PlayerData.Instance.SetPlayerBalance(false);
            GetHistory(gameId);
            GetWinAmount();
            GetPreviousBetData();
            // The countdown starts only once this response is processed, in ProcessTimeResponse.
            GetTimer();
        }

        /// <summary>
        /// Asks for the round load data with the user, game and admin ids. The response only sets
        /// m_WinNumber and logs the draws.
        /// </summary>
        public void GetLoadData()
        {
            string selectedGame = PlayerPrefs.GetString("SelectedGame", "None");
            gameId = SELSAVIO.GameDataManager.GetGameId(selectedGame);
            Debug.Log("🎯 Game ID for Fun Target: " + gameId);
            string userId = PlayerPrefs.GetString("UserId");
            string adminId = PlayerPrefs.GetString("AdminId");

            string url = $"{m_BaseUrl}{m_GetLoadData}?id={userId}&gameId={gameId}&adminId={adminId}";
            Debug.Log("📡 Calling GetLoadData: " + url);
            StartCoroutine(GetRequest(url, ProcessGetLoadDataResponse));
        }

        /// <summary>
        /// JsonUtility maps fields by name. A null or non-numeric winnerno makes int.Parse throw;
        /// the catch logs it, and m_WinNumber keeps its earlier value.
        /// </summary>
        void ProcessGetLoadDataResponse(string json)
        {
            Debug.Log("📦 GetLoadData Raw Response: " + json);

            try
            {
                GetLoadDataResponse load = JsonUtility.FromJson<GetLoadDataResponse>(json);

                if (load != null && load.success)
                {
                    Debug.Log($"✅ WinBalance: {load.winBalance}");
                    Debug.Log($"✅ WinnerNo: {load.winnerno}");

                    // Store winner logic
                    m_WinNumber = int.Parse(load.winnerno);
                    // Print draw list
                    if (load.draws != null)
                    {
                        // The draws are only logged; no state is changed from them.
                        foreach (var draw in load.draws)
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
            catch (System.Exception ex)
            {
                Debug.LogError("❌ Error parsing GetLoadData response: " + ex.Message);
            }
        }

        #region Timer

        /// <summary>
        /// Result handled by ProcessTimeResponse, which may restart the countdown.
        /// </summary>
        public void GetTimer()
        {
            string url = m_BaseUrl + m_Timer + gameId;
            StartCoroutine(GetRequest(url, ProcessTimeResponse));
        }

        /// <summary>
        /// Turns the server's "mm:ss" text into seconds. For example, "01:05" gives 1*60+5 = 65.
        /// Text without exactly one colon, or with a non-numeric part, is logged and ignored, and
        /// the running countdown is left as it was.
        /// </summary>
        private void ProcessTimeResponse(string json)
        {

            try
            {
                TimeApiResponse timeResponse = JsonUtility.FromJson<TimeApiResponse>(json);
                if (timeResponse != null && !string.IsNullOrEmpty(timeResponse.time))
                {
                    Debug.Log("⏱️ Timer API Response: " + json);

                    string[] timeParts = timeResponse.time.Split(':');
                    if (timeParts.Length == 2 &&
                        int.TryParse(timeParts[0], out int minutes) &&
                        int.TryParse(timeParts[1], out int seconds))
                    {
                        // Whole numbers only, so currentTime stays integral and the exact
                        // threshold checks in UpdateTimerUI can match.
                        float totalSecondsFromServer = (minutes * 60) + seconds;
                        // The countdown is restarted only when the server value differs or none
                        // is running, so a repeated sync with the same value does not reset the
                        // one-second tick phase.
                        if (totalSecondsFromServer != currentTime || timerCoroutine == null)
                        {
                            currentTime = totalSecondsFromServer;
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
                        Debug.LogError($"❌ Invalid time format received: {timeResponse.time}");
                    }
                }
                else
                {
                    Debug.LogWarning("⚠️ Timer API response invalid or missing time.");
                }
            }
            catch (Exception ex)
            {
                Debug.LogError($"❌ JSON Parse Error in ProcessTimeResponse: {ex.Message}");
            }
        }

        /// <summary>
        /// Set when a round ends with a win still to take after the first round. A successful take
        /// clears it. The finished coroutine's handle stays in timerCoroutine, so a later time
        /// response restarts counting only when its value differs from currentTime.
        /// </summary>
        public bool isTimerFrozen = false;
        private Coroutine timerCoroutine;
        /// <summary>
        /// Seconds left in the round. The server sync, the countdown and the switch to the local
        /// timer all use it.
        /// </summary>
        public float currentTime;
        /// <summary>
        /// Set in StartGame and GetLoadData; read by every request URL.
        /// </summary>
        public string gameId;

        /// <summary>
        /// Each pass shows currentTime, waits one unscaled second and then decrements. Starting at
        /// 2, it shows 2 and 1, calls HandleTimerUpdate with 1 and then with 0 (which spins the
        /// wheel), shows 0, and drops to -1. It then handles the end of the round and shows 59
        /// next.
        /// </summary>
        private IEnumerator CountdownTimer()
        {
            while (true)
            {
                UpdateTimerUI(currentTime);
                yield return new WaitForSecondsRealtime(1f);
                currentTime--;
                // Checked after the decrement and before the round-end logic, so a freeze set
                // elsewhere stops the loop on the next tick, even mid-round.
                if (isTimerFrozen) yield break;
                if (currentTime < 0)
                {
                    // 🧠 Check if the first round is already completed
                    bool firstRound = PlayerPrefs.GetInt("FirstRoundCompletedRoulletee", 0) == 1;

                    // 🛑 FREEZE only if the first round is completed AND winAmount > 0
                    if (firstRound && winAmount > 0)
                    {
                        Debug.LogError("🛑 Timer is now frozen. Win amount exists after first round.");
                        UIManager.Instance.m_BottomMessageBox.text = "Please Take the Winning Points.";
                        isTimerFrozen = true;
                        yield break;
                    }

                    // ✅ FIRST ROUND OVER: Save only when there is a win
                    if (firstRound)
                    {
                        Debug.Log("🔁 Timer reached 0, no win amount. Continuing to next round.");
                    }
                    else if (winAmount > 0)
                    {
                        // The flag is saved only at the first round end that has a win. From the
                        // next round end on, any winAmount above 0 freezes the timer.
                        Debug.Log("✅ First round completed. Saving to PlayerPrefs.");
                        PlayerPrefs.SetInt("FirstRoundCompletedRoulletee", 1);
                        PlayerPrefs.Save(); // 🔒 Ensure it's saved immediately
                    }
                    else
                    {
                        Debug.Log("🔁 First round completed but No win. Continuing without saving.");
                    }

                    // 🔁 Restart timer
                    currentTime = 59;
                }
                else
                {
                    // Reached only for values from 0 upward, so the zero handling runs once per
                    // round, on the tick that lands exactly on 0.
                    HandleTimerUpdate(currentTime);
                }
            }
        }

        /// <summary>
        /// Stamped on every server-timer tick and when the connection returns.
        /// </summary>
        float lastSocketTimerUpdateTime;
        /// <summary>
        /// Does nothing while the local timer drives the display. At 0 it spins the wheel. The
        /// first tick also lifts the touch blocker.
        /// </summary>
        private void HandleTimerUpdate(float time)
        {
            lastSocketTimerUpdateTime = Time.time;
            if (isUsingLocalTimer)
            {
                return;
            }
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
        /// Per-round latches, cleared in UpdateTimerUI once time is 59 or more.
        /// </summary>
        bool isBlinked;
        bool noMoreBetsCalled = false;
        /// <summary>
        /// Called by both the countdown and the local timer. It compares exact float values, which
        /// match because time only moves in whole steps. Thresholds: 15 starts the blink, 10 stops
        /// it and closes betting, 8 down to 1 locks the close button, 2 fetches the result, and 59
        /// or more resets the latches.
        /// </summary>
        private void UpdateTimerUI(float time)
        {
            if (UIManager.Instance != null)
            {
                string newText = time.ToString("0");
                // The text is assigned only when it changes, which avoids rebuilding the mesh each
                // second for the same value.
                if (UIManager.Instance.m_TimerText.text != newText)
                {
                    UIManager.Instance.m_TimerText.text = newText;
                }
                else if (time == 0)
                {
                    UIManager.Instance.m_TimerText.text = "0";
                }
            }
            // The tick sound plays only once the win animation has finished.
            if (UIManager.Instance.isWinAnimCompleted && SoundManager.Instance != null)
            {
                SoundManager.Instance.PlayTimerSound();
            }

            // The blink runs from 15 down to 10; the isBlinked latch keeps the start and stop from
            // repeating.
            if (time == 15f && !isBlinked)
            {
                UIManager.Instance.StartTimerBlink();
                isBlinked = true;
            }

            if (time == 10f && isBlinked)
            {
                UIManager.Instance.StopTimerBlink();
                isBlinked = false;
            }


            // Betting closes once per round at 10 seconds or less, and only while the take button
            // is not interactable. An unaccepted bet is then submitted automatically.
            if (time <= 10f && !noMoreBetsCalled && !UIManager.Instance.m_TakeButton.interactable)
            {
                if (!UIManager.Instance.isBetAccepted)
                {
                    Debug.LogError("Auto Bet Placed");
                    UIManager.Instance.OnBetButtonClicked();
                }
                if (isExeBuild)
                {
                    UIManager.Instance.m_DemoGameMessage.text = "";
                }
                if (UIManager.Instance.isZoomedOn)
                {
                    UIManager.Instance.rouletteAnimations.RestoreTableScaleAnimation();
                }
                UIManager.Instance.SetButtonInteractable(false);
                noMoreBetsCalled = true;

                // A total under 1 means nothing was staked, so the message reports the closed
                // window instead.
                if (BetManager.Instance.GetTotalBetAmount() < 1)
                {
                    UIManager.Instance.m_BottomMessageBox.text = "Bet Time Over.";
                }
                // The rebet button is swapped back to the bet button once betting closes.
                if (UIManager.Instance.m_RebetButton.gameObject.activeSelf && UIManager.Instance.PrevGlow.activeSelf)
                {
                    print("Rebet Button is UNSABLE manking it UNActive");
                    UIManager.Instance.m_RebetButton.gameObject.SetActive(false);
                    UIManager.Instance.m_BetButton.gameObject.SetActive(true);
                }
            }

            // The close button is locked only for values 7 down to 1. It is usable at 8 and again
            // at 0.
            if (time > 0 && time < 8f)
            {
                UIManager.Instance.m_CloseButton.interactable = false;
            }
            else
            {
                UIManager.Instance.m_CloseButton.interactable = true;
            }

            // Two seconds ahead of the zero tick that spins the wheel, the win number and win
            // amount are requested. Their responses arrive asynchronously.
            if (time == 2)
            {
                GetWinNumber(gameId);
                GetWinAmount();
            }

            // 59 is set after each expiry, so the latches clear at the start of every round.
            if (time >= 59f)
            {
                isBlinked = false;
                noMoreBetsCalled = false;
            }
        }

        #endregion

        /// <summary>
        /// Field names must match the JSON keys for JsonUtility; only time is read.
        /// </summary>
        [Serializable]
        private class TimeApiResponse
        {
            public string time;     // e.g. "00:12"
            public string gameId;
            public string type;
        }

        /// <summary>
        /// True while LocalTimerCoroutine drives the display; HandleTimerUpdate skips its work
        /// then.
        /// </summary>
        bool isUsingLocalTimer = false;
        Coroutine localTimerCoroutine = null;
        float localTimer = 0;

        /// <summary>
        /// Stops the server countdown so only one source updates the display, then counts down from
        /// startTime.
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
        /// Restarts the countdown from currentTime. The local timer counts in localTimer and does
        /// not change currentTime, so counting resumes from the value held when the connection was
        /// lost.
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
        /// Waits on scaled time, unlike the countdown, and ends at 0 without starting a new round.
        /// Started at 3, it shows 3, 2 and 1; when it reaches 0, a connection that is still down
        /// closes the game and sets the NoInternet pref.
        /// </summary>
        IEnumerator LocalTimerCoroutine()
        {
            while (localTimer > 0)
            {
                // Cast to int, so any fraction is dropped from the displayed value.
                UpdateTimerUI((int)localTimer);
                yield return new WaitForSeconds(1f);
                localTimer--;
                Debug.Log("Local Timer: " + localTimer.ToString());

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
        }

        private float socketUpdateTimeout = 2f;
        /// <summary>
        /// Polls once a second for the whole session; a missing NetworkConnectivity counts as
        /// offline. It only acts on changes, through the isUsingLocalTimer flag.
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
                        // The local count starts from the last server-synced currentTime.
                        StartLocalTimer(currentTime);
                    }
                }
                else
                {
                    if (isUsingLocalTimer)
                    {
                        Debug.Log("✅ Internet restored. Switching back to Socket Timer.");
                        StopLocalTimer();
                        // After StopLocalTimer restarts the countdown, a fresh time response
                        // corrects it if the server value differs.
                        GetTimer();
                        lastSocketTimerUpdateTime = Time.time;
                    }
                }
                yield return new WaitForSeconds(1f);
            }
        }

        /// <summary>
        /// Called once per round from the zero tick; the wheel spin itself is handled by UIManager.
        /// </summary>
        private void HandleZeroTime()
        {
            if (UIManager.Instance != null)
            {
                UIManager.Instance.m_TimerText.text = currentTime.ToString("0");
                UIManager.Instance.RotateWheel();
            }
        }

        #region History

        /// <summary>
        /// Fetches the latest results for the admin and game; handled by
        /// ProcessGameHistoryResponse.
        /// </summary>
        public void GetHistory(string gameId)
        {
            string adminId = PlayerPrefs.GetString("AdminId");
            string url = m_BaseUrl + "/lastfiveresult?adminId=" + adminId + "&gameId=" + gameId;
            StartCoroutine(GetRequest(url, ProcessGameHistoryResponse));
        }

        /// <summary>
        /// Requested at 2 seconds left; handled by ProcessWinResultResponse.
        /// </summary>
        public void GetWinNumber(string gameId)
        {
            string adminId = PlayerPrefs.GetString("AdminId");
            string url = m_BaseUrl + "/winresult?adminId=" + adminId + "&gameId=" + gameId;
            StartCoroutine(GetRequest(url, ProcessWinResultResponse));
        }

        /// <summary>
        /// Requested at start and at 2 seconds left; handled by ProcessWinAmountResponse.
        /// </summary>
        public void GetWinAmount()
        {
            string userId = PlayerPrefs.GetString("UserId");
            string url = m_BaseUrl + "/win?id=" + userId + "&gameId=" + gameId;
            StartCoroutine(GetRequest(url, ProcessWinAmountResponse));
        }

        /// <summary>
        /// Shared GET helper. The callback runs only on success; on failure the error is logged and
        /// the matching Process method never runs, so its fields keep their previous values. The
        /// using block disposes the request after the callback returns.
        /// </summary>
        IEnumerator GetRequest(string url, Action<string> callback)
        {
            using (var request = UnityWebRequest.Get(url))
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
        /// Rebuilds the history panel in server order. An empty or failed response leaves the
        /// current history untouched.
        /// </summary>
        private void ProcessGameHistoryResponse(string json)
        {
            var response = JsonUtility.FromJson<DrawHistoryResponse>(json);
            if (response != null && response.success && response.data != null && response.data.Length > 0)
            {
                GameHistoryHandler.Instance.ClearAllData();
                Debug.Log("Historyy " + json);
                foreach (var item in response.data)
                {
                    GameHistoryHandler.Instance.AddHistoryItem(item.drawno, item.color);
                }
                // Seeded once per instance. History and bet data are fetched together, so
                // isPrevBetDataValue reflects only a getBetData response that has already arrived.
                if (!hasSetLatestHistoryReward && !isPrevBetDataValue)
                {
                    hasSetLatestHistoryReward = true;

                    // The latest (last) history entry seeds latestHistoryReward; "00" is stored as
                    // 37, the same index the bet buttons use for double zero.
                    string drawno = response.data[response.data.Length - 1].drawno;
                    latestHistoryReward = drawno == "00" ? 37 : int.Parse(drawno);
                }
                // The last entry is stored on every response, with "00" mapped to "37", and
                // persisted under LATEST_HISTORY_KEY for ProcessPreviousBetData.
                int lastIndex = response.data.Length - 1;
                string lastDrawno = response.data[lastIndex].drawno;
                latestHistoryData = lastDrawno == "00" ? "37" : lastDrawno;
                PlayerPrefs.SetString(LATEST_HISTORY_KEY, latestHistoryData);
                PlayerPrefs.Save();
                Debug.LogError("Updated Latest History Data: " + latestHistoryData);
            }
            else
            {
                Debug.LogError("Game history response is null or empty.");
            }
        }

        /// <summary>
        /// Only the first data entry is used. Its booster and drawno are stored, and drawno is
        /// passed to the wheel as the animation target.
        /// </summary>
        private void ProcessWinResultResponse(string json)
        {
            var response = JsonUtility.FromJson<WinResultResponse>(json);
            if (response != null && response.success && response.data != null && response.data.Length > 0)
            {
                winBooster = response.data[0].booster;
                string drawno = response.data[0].drawno.ToString();
                Debug.LogError("WIN-NUMBER = " + drawno);
                Debug.LogError("BOOSTER = " + winBooster.ToString());
                winningNumber = drawno;
                UIManager.Instance.spineRoulleteController.targetAnimation = drawno;
            }
            else
            {
                Debug.LogError("Win Number response is null or empty.");
            }
        }

        /// <summary>
        /// Ensures CheckPreviousWinnValue runs only on the first successful win-amount response of
        /// this instance.
        /// </summary>
        bool isPrevChecked = false;
        private void ProcessWinAmountResponse(string json)
        {
            var response = JsonUtility.FromJson<WinAmountResponse>(json);
            if (response != null && response.success)
            {
                Debug.Log("WIN-AMOUNT = " + response.winamount.ToString());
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

        #endregion

        #region Balance

        /// <summary>
        /// JsonUtility serializes this as an object with "id" and "gameId".
        /// </summary>
        [Serializable]
        private class TakeRequestBody
        {
            public string id;
            public string gameId;
        }

        /// <summary>
        /// Posts the take for this user and game; ProcessSetTakeResponse applies the result.
        /// </summary>
        public void SetTake()
        {
            string userId = PlayerPrefs.GetString("UserId");
            string url = m_BaseUrl + m_Take;
            string body = JsonUtility.ToJson(new TakeRequestBody
            {
                id = userId,
                gameId = gameId
            });

            StartCoroutine(PostRequest(url, body, ProcessSetTakeResponse));
        }

        /// <summary>
        /// Shared POST helper. It sends the body as UTF-8 JSON, and the callback runs only on
        /// success.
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
        /// On success it stores the new balance and clears the pending win, the freeze and the
        /// first-round flag. A missing updatedBalance gives 0. A non-integer value throws, which
        /// the catch logs, and then nothing is reset.
        /// </summary>
        private void ProcessSetTakeResponse(string json)
        {
            Debug.Log("SetTake Response: " + json);

            try
            {
                JObject response = JObject.Parse(json);
                bool success = response["success"]?.Value<bool>() ?? false;

                if (success)
                {
                    // With Value<int>, a balance sent as 12.5 fails conversion and lands in the
                    // catch below.
                    int updatedBalance = response["updatedBalance"]?.Value<int>() ?? 0;
                    playerBalance = updatedBalance; // ✅ fresh balance from server

                    Debug.Log($"✅ Balance updated: {playerBalance}");
                    PlayerData.Instance.SetPlayerBalance(true);
                    winAmount = 0;
                    isTimerFrozen = false;
                    PlayerPrefs.SetInt("FirstRoundCompletedRoulletee", 0);
                    PlayerPrefs.Save();
                    Debug.Log("🔄 Reset FirstRoundCompletedRoulletee to 0 after Take.");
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
        /// Fetches the balance for the saved user id and hands it to the callback.
        /// </summary>
        public void GetUserBalance(Action<float> onBalanceReceived)
        {
            string userId = PlayerPrefs.GetString("UserId");
            StartCoroutine(GetUserPointsBalance(userId, onBalanceReceived));
        }

        /// <summary>
        /// The balance token is read as text and parsed; a missing or non-numeric value gives 0. A
        /// failed request also calls back with 0, so callers receive 0 for errors as well.
        /// </summary>
        public IEnumerator GetUserPointsBalance(string userId, Action<float> onBalanceReceived)
        {
            string url = m_BaseUrl + m_Balance + "?id=" + userId;
            UnityWebRequest request = UnityWebRequest.Get(url);
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                JObject response = JObject.Parse(request.downloadHandler.text);
                float balance = float.TryParse(response["balance"]?.ToString(), out float result) ? result : 0f;
                Debug.Log("Balance: " + balance.ToString());

                onBalanceReceived?.Invoke(balance);
            }
            else
            {
                Debug.LogError("Balance request error: " + request.error);
                onBalanceReceived?.Invoke(0f);
            }
        }

        [Serializable]
        public class BetInfo
        {
            public string _id;
            public int sumDrawQty;
        }

        #endregion

        #region Create Bet

        [Serializable]
        private class UserIdBody
        {
            public string id;
        }

        /// <summary>
        /// Posts the placed draws with the total. JsonUtility serializes the list because
        /// SimpleDraw is marked Serializable. The response is only logged.
        /// </summary>
        public void CreateBet(string totalBet, List<SimpleDraw> draws)
        {
            string adminId = PlayerPrefs.GetString("AdminId");
            string userId = PlayerPrefs.GetString("UserId");

            var payload = new CreateBetBody
            {
                userId = userId,
                adminId = adminId,
                gameId = gameId,
                totalBet = totalBet,
                draws = draws
            };

            string jsonBody = JsonUtility.ToJson(payload);
            string url = m_BaseUrl + "/createbet";

            Debug.LogError("CreateBet POST URL: " + url + " | BODY: " + jsonBody);
            StartCoroutine(PostRequest(url, jsonBody, response =>
            {
                Debug.Log("CreateBet Response: " + response);
            }));
        }

        /// <summary>
        /// One result row, shared by the history and winresult responses.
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

        [Serializable]
        public class WinAmountResponse
        {
            public bool success;
            public int winamount;
        }

        /// <summary>
        /// One placed bet as sent to createbet.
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

        #endregion

        public string GetWinningNumberValue()
        {
            return winningNumber;
        }

        public int GetWinAmountValue()
        {
            return winAmount;
        }

        /// <summary>
        /// Returns the booster from the last winresult, 0 until one arrives.
        /// </summary>
        public int GetBoosterValue()
        {
            return winBooster;
        }

        /// <summary>
        /// A booster of 1 or less hides the badge at once. For 3, the text becomes "3x", the badge
        /// pops from scale zero to its authored scale with OutBack over 0.3 seconds, and it is
        /// closed after 5 seconds. DOKill first stops any running shrink so its OnComplete cannot
        /// hide the new badge.
        /// </summary>
        public void ShowBooster(int booster)
        {
            if (m_BoosterObject == null || m_BoosterText == null) return;

            if (boosterCoroutine != null)
            {
                StopCoroutine(boosterCoroutine);
                boosterCoroutine = null;
            }

            if (booster <= 1)
            {
                boosterRect.DOKill();
                m_BoosterObject.SetActive(false);
                m_BoosterText.text = string.Empty;
                return;
            }

            m_BoosterText.text = booster.ToString() + "x";

            boosterRect.DOKill();
            boosterRect.localScale = Vector3.zero;
            m_BoosterObject.SetActive(true);
            boosterRect.DOScale(boosterScale, BOOSTER_ANIM_TIME).SetEase(Ease.OutBack);
            boosterCoroutine = StartCoroutine(HideBoosterAfterDelay());
        }

        /// <summary>
        /// Cancels any pending auto-hide, then shrinks an active badge to zero. OnComplete
        /// deactivates it and restores its scale. It does nothing when the badge is already hidden.
        /// </summary>
        public void CloseBooster()
        {
            if (boosterCoroutine != null)
            {
                StopCoroutine(boosterCoroutine);
                boosterCoroutine = null;
            }

            if (m_BoosterObject == null || !m_BoosterObject.activeSelf) return;
            boosterRect.DOKill();
            boosterRect.DOScale(Vector3.zero, BOOSTER_ANIM_TIME)
                .SetEase(Ease.InBack)
                .OnComplete(() =>
                {
                    m_BoosterObject.SetActive(false);
                    boosterRect.localScale = boosterScale;
                    if (m_BoosterText != null)
                    {
                        m_BoosterText.text = string.Empty;
                    }
                });
        }

        private IEnumerator HideBoosterAfterDelay()
        {
            yield return new WaitForSeconds(BOOSTER_DISPLAY_TIME);
            // The handle is cleared first so CloseBooster does not try to stop the coroutine that
            // is running it.
            boosterCoroutine = null;
            CloseBooster();
        }

        #region PreviousBet

        /// <summary>
        /// Local bets are cleared before the request, so a failed request leaves the table empty.
        /// </summary>
        public void GetPreviousBetData()
        {
            string userId = PlayerPrefs.GetString("UserId");
            string url = m_BaseUrl + "/getBetData?userId=" + userId + "&gameId=" + gameId;
            BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
            StartCoroutine(GetRequest(url, ProcessPreviousBetData));
        }

        /// <summary>
        /// Matches testBetKey to the one bet button covering exactly the same numbers, duplicates
        /// included. "20 - 22" becomes ["20","22"], which matches a button whose BetValues are 20
        /// and 22 but not one with 20, 22 and 23. "00" is mapped to 37, the button value for double
        /// zero. The first match receives the amount.
        /// </summary>
        public void TestAddBetFromKey(float amount)
        {
            if (string.IsNullOrEmpty(testBetKey))
            {
                Debug.LogWarning("⚠️ testBetKey is empty or null.");
                return;
            }

            // Split using '-' and preserve duplicates
            string[] splitItems = testBetKey.Split('-');
            List<string> inputNumbers = new List<string>();

            foreach (string item in splitItems)
            {
                string trimmed = item.Trim();
                if (!string.IsNullOrEmpty(trimmed))
                {
                    if (trimmed == "00")
                        trimmed = "37";

                    inputNumbers.Add(trimmed);
                }
            }

            bool found = false;

            foreach (Button b in UIManager.Instance.m_BetableButtons)
            {
                BetAmount ba = b.GetComponent<BetAmount>();
                if (ba == null || ba.BetValues == null || ba.BetValues.Count == 0)
                    continue;

                List<string> buttonValues = new List<string>();
                foreach (float val in ba.BetValues)
                {
                    // Values are truncated to int text; 37 is matched approximately so float error
                    // cannot break the double-zero comparison.
                    string betVal = Mathf.Approximately(val, 37f) ? "37" : ((int)val).ToString();
                    buttonValues.Add(betVal);
                }

                // Clone both lists and sort to avoid subset issues
                List<string> clonedInput = new List<string>(inputNumbers);
                List<string> clonedButtonValues = new List<string>(buttonValues);

                // Sorting both lists turns the check into an order-free comparison of equal-length
                // lists.
                clonedInput.Sort();
                clonedButtonValues.Sort();

                if (clonedInput.Count == clonedButtonValues.Count)
                {
                    bool isMatch = true;
                    for (int i = 0; i < clonedInput.Count; i++)
                    {
                        if (clonedInput[i] != clonedButtonValues[i])
                        {
                            isMatch = false;
                            break;
                        }
                    }

                    if (isMatch)
                    {
                        BetManager.Instance.SetPreviousBetData(ba, amount);
                        found = true;
                        break;
                    }
                }
            }

            if (!found)
            {
                Debug.LogWarning("❌ No matching button found for key (including duplicates): " + string.Join("-", inputNumbers));
            }
        }

        [Header("Test Matching Bet")]
        private string testBetKey;
        /// <summary>
        /// Expects data to be an object that maps a bet key to an array of bets. Each key's
        /// sumDrawQty values are summed and placed on the matching button; for example, 10 and 5
        /// under "20 - 22" place 15. The first bet seen supplies resultDrawno for the win glow.
        /// Null or empty data re-enables the buttons only while more than 10 seconds remain.
        /// </summary>
        private void ProcessPreviousBetData(string json)
        {
            try
            {
                Debug.LogError(".......Previous Bet Data: " + json);
                JObject response = JObject.Parse(json);

                bool success = response["success"]?.Value<bool>() ?? false;
                if (!success)
                {
                    Debug.LogWarning("⚠️ No previous bet data found.");
                    return;
                }

                JToken dataToken = response["data"];

                // If data is null (not empty object or array), handle accordingly
                if (dataToken == null || dataToken.Type == JTokenType.Null)
                {
                    Debug.LogError("NO DATA ❕ The data is null.");
                    isPrevBetDataValue = false;
                    if (currentTime > 10)
                    {
                        UIManager.Instance.SetButtonInteractable(true);
                    }
                    return;
                }

                // Try to cast to object
                JObject data = dataToken as JObject;
                if (data == null || data.Count == 0)
                {
                    Debug.LogError("NO DATA ❕ The data array is empty.");
                    isPrevBetDataValue = false;
                    if (currentTime > 10)
                    {
                        UIManager.Instance.SetButtonInteractable(true);
                    }
                    return;
                }

                isPrevBetDataValue = true;
                // Marking the bet accepted stops UpdateTimerUI from submitting an automatic bet at
                // 10 seconds.
                UIManager.Instance.isBetAccepted = true;
                UIManager.Instance.SetButtonInteractable(false);

                bool first = false;
                foreach (var property in data)
                {
                    string key = property.Key; // e.g. "20 - 22"
                    float totalAmount = 0f;

                    // A value that is not an array becomes null here, and enumerating it throws.
                    // The catch below ends processing, so any remaining keys are skipped.
                    foreach (var bet in property.Value as JArray)
                    {
                        float bet_amount = bet["sumDrawQty"]?.Value<float>() ?? 0f;
                        totalAmount += bet_amount;
                        if (!first)
                        {
                            string resultDrawno = bet["resultDrawno"]?.ToString();
                            Debug.LogError($"Prev Checkl: {resultDrawno}");
                            Debug.LogError($"History Checkl: {latestHistoryReward}");

                            if (!string.IsNullOrEmpty(resultDrawno))
                            {
                                UIManager.Instance.SetWinGlow(resultDrawno);
                                // This overrides the reward seeded from history, with "00" mapped
                                // to 37 as elsewhere.
                                latestHistoryReward = (resultDrawno == "00" ? 37 : int.Parse(resultDrawno));
                            }
                            else
                            {
                                // Reads back the value ProcessGameHistoryResponse stored; with
                                // nothing saved, the default "0" parses to 0.
                                int savedNumber = int.Parse(PlayerPrefs.GetString(LATEST_HISTORY_KEY, "0"));
                                Debug.LogError("resultDrawno is null or empty. Using saved number: " + savedNumber);
                            }
                            first = true;
                        }
                    }
                    string formattedAmount = totalAmount.ToString("0.##");
                    testBetKey = key;
                    TestAddBetFromKey(totalAmount);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError($"❌ Error parsing previous bet data: {ex.Message}");
            }
        }
        #endregion

        /// <summary>
        /// Latest draw as text, with "00" already mapped to "37".
        /// </summary>
        public string latestHistoryData;
        /// <summary>
        /// -1 until the history or bet data supplies a number.
        /// </summary>
        public int latestHistoryReward = -1;
        /// <summary>
        /// PlayerPrefs key shared by the history writer and the bet-data reader.
        /// </summary>
        private const string LATEST_HISTORY_KEY = "LatestHistoryDrawNoFunRoullete";
        /// <summary>
        /// Latch so the history response seeds latestHistoryReward only once per instance.
        /// </summary>
        private bool hasSetLatestHistoryReward = false;

        #region GetLoadDataResponse

        /// <summary>
        /// Field names match the getloaddata JSON for JsonUtility; winnerno arrives as text and is
        /// parsed.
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

        #endregion
    }
}
