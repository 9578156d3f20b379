/*
 * A singleton MonoBehaviour that runs the client side of a 60-second round game. It builds URLs
 * from the configured base URL and PlayerPrefs ids, sends GET and POST requests as coroutines, and
 * applies each JSON reply to shared fields and UI managers. StartGame sends several independent
 * requests whose replies can arrive in any order, then syncs with the server clock. A
 * once-per-second countdown drives the round's thresholds: auto bet and betting lock at 10, result
 * lookup at 2, wheel spin at 0, and a freeze at round end while a win is unclaimed. A connectivity
 * monitor swaps in a local countdown while offline.
 */
using System;
using System.Collections;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using SELSAVIO;
using Firebase;
using Firebase.Database;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;

namespace FunTarget
{
    /// <summary>
    /// Only one instance survives Awake, and other scripts reach it through Instance. Awake must
    /// run before Start, because every request URL begins with m_BaseUrl.
    /// </summary>
    public class ApiHandler : MonoBehaviour
    {
        // Singleton instance
        public static ApiHandler Instance { get; private set; }

        // Configuration
        private ApiConfig apiConfig;
        /// <summary>
        /// Prefix for every request URL. Awake overwrites it from the ApiConfig resource, and if
        /// that resource is missing the Inspector value stays.
        /// </summary>
        public string m_BaseUrl;
        /// <summary>
        /// Written only by ProcessSetTakeResponse, just before PlayerData.SetPlayerBalance(true) is
        /// called.
        /// </summary>
        [HideInInspector] public float playerBalance;
        /// <summary>
        /// Makes UIManager.CheckPreviousWinnValue run only once per component lifetime, on the
        /// first successful win-amount reply.
        /// </summary>
        private bool isPrevChecked = false;
        /// <summary>
        /// Holds the drawno from the latest win-result reply, exposed through
        /// GetWinningNumberValue.
        /// </summary>
        private int winningNumber = 0;
        /// <summary>
        /// Set by the win-amount reply and cleared by a successful Take. CountdownTimer reads it at
        /// round end to decide whether to freeze.
        /// </summary>
        private int winAmount = 0;
        /// <summary>
        /// Holds the booster from the latest win-result reply, exposed through GetBoosterValue.
        /// </summary>
        private int winBooster = 0;
        private int m_WinNumber;
        /// <summary>
        /// Set to true when the server reports bets already placed this round. Once true,
        /// ProcessCheckWheelResponse ignores its reply.
        /// </summary>
        private bool isPrevBetDataValue = false;

        // API endpoints
        private string m_Take = "/take";
        /// <summary>
        /// Combined with "?id=" and the user id in GetUserPointsBalance.
        /// </summary>
        private string m_Balance = "/getbalance";
        /// <summary>
        /// Already ends in "?gameId=", so GetTimer appends the raw game id directly.
        /// </summary>
        private string m_Timer = "/gettimer?gameId=";
        private string m_GetLoadData = "/getloaddata";

        [Header("No Touch Object")]
        public GameObject m_NoTouchObject;
        /// <summary>
        /// The blocking overlay turned on in Awake is hidden once, on the first server-timer tick,
        /// and never re-shown by this class.
        /// </summary>
        private bool hasNoTouchBeenDisabled = false;

        [Space(10)]
        [Header("Exe Type")]
        public bool isExeBuild;

        // ---------------- BOOSTER ----------------
        [Header("Booster")]
        public GameObject m_BoosterObject;
        public TMP_Text m_BoosterText;

        private const float BOOSTER_DISPLAY_TIME = 5f;   // seconds to stay visible
        private const float BOOSTER_ANIM_TIME = 0.3f;    // scale in/out time

        /// <summary>
        /// Cached in Awake only when m_BoosterObject is assigned. ShowBooster and CloseBooster
        /// check that object before touching this.
        /// </summary>
        private RectTransform boosterRect;
        /// <summary>
        /// The designed scale, captured before the object is hidden. Show tweens grow to it, and
        /// close restores it after shrinking.
        /// </summary>
        private Vector3 boosterScale = Vector3.one;
        /// <summary>
        /// Handle of the pending auto-hide, so a new show or a manual close can cancel it.
        /// </summary>
        private Coroutine boosterCoroutine;

        private int _currentTime;
        private Coroutine countdownCoroutine;
        private float socketUpdateTimeout = 2f;


        /// <summary>
        /// Booster setup runs before the config load, so it still happens when ApiConfig is missing
        /// and Awake returns early.
        /// </summary>
        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
                // Keeps input blocked until HandleTimerUpdate sees the first countdown tick.
                m_NoTouchObject.SetActive(true);

                // ---------------- BOOSTER INIT ----------------
                if (m_BoosterObject != null)
                {
                    boosterRect = m_BoosterObject.GetComponent<RectTransform>();
                    // Read before the object is hidden, so the inspector scale is kept as the
                    // tween target.
                    boosterScale = boosterRect.localScale;
                    m_BoosterObject.SetActive(false);
                }

                if (m_BoosterText != null)
                {
                    m_BoosterText.text = "";
                }
                // ---------------------------------------------

                apiConfig = Resources.Load<ApiConfig>("ApiConfig");
                if (apiConfig == null)
                {
                    Debug.LogError("ApiConfig not found in Resources");
                    return;
                }
                this.m_BaseUrl = apiConfig.baseUrl;
                Debug.Log("Base URL set to: " + m_BaseUrl);
            }
            else
            {
                // A second copy is destroyed, so the first instance keeps ownership of the timers
                // and requests.
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// When WheelData already holds a number, the wheel is set from it without a load-data
        /// request. StartGame runs either way.
        /// </summary>
        void Start()
        {
            if (WheelData.IsSet)
            {
                m_WinNumber = WheelData.WinNumber;
                UIManager.Instance.roulette.SetInitialAnim(m_WinNumber);
            }
            else
            {
                GetLoadData();
            }
            StartGame();
        }
        /// <summary>
        /// On resume, the countdown handle is cleared first. ProcessTimeResponse restarts the timer
        /// whenever timerCoroutine is null, so the fresh server time always takes effect even if it
        /// equals the old value.
        /// </summary>
        void OnApplicationPause(bool pause)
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
                    StopCoroutine(timerCoroutine);
                    timerCoroutine = null;
                }
                // Calls UIManager's close handler before the requests are sent again.
                UIManager.Instance.OnCloseButtonClicked();
                StartGame();
            }
        }

        /// <summary>
        /// Repeats the resume path whenever focus returns. On platforms that send both pause and
        /// focus events, StartGame can run twice in a row.
        /// </summary>
        void OnApplicationFocus(bool hasFocus)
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
        /// Stops any earlier monitor so only one polls connectivity. Then gameId is resolved before
        /// the request methods that read the field. Each request is its own coroutine, so replies
        /// are handled in network order, not call order.
        /// </summary>
        public void StartGame()
        {
            if (internetMonitorCoroutine != null) StopCoroutine(internetMonitorCoroutine);
            internetMonitorCoroutine = StartCoroutine(CheckInternetAndTimerContinuity());

            // With no stored selection the key "None" is passed to GameDataManager.
            string selectedGame = PlayerPrefs.GetString("SelectedGame", "None");
            gameId = SELSAVIO.GameDataManager.GetGameId(selectedGame);

            Debug.Log("🎯 Game ID for Fun Target: " + gameId);
            PlayerData.Instance.SetPlayerBalance(false);
            GetHistory(gameId);
            GetWinAmount();
            GetPreviousBetData();
            CheckWheelRandom();
            CheckPreviousRandomNumber();
            GetTimer();
        }

        // SENDS Load data ==> lAST DRAW AMOUNT, LAST DRAW SIDES
        public void GetLoadData()
        {
            string selectedGame = PlayerPrefs.GetString("SelectedGame", "None");
            gameId = SELSAVIO.GameDataManager.GetGameId(selectedGame);

            string userId = PlayerPrefs.GetString("UserId");
            string adminId = PlayerPrefs.GetString("AdminId");
            // The query values are inserted as stored, with no escaping, for example base +
            // "/getloaddata?id=U&gameId=G&adminId=A".
            string url = $"{m_BaseUrl}{m_GetLoadData}?id={userId}&gameId={gameId}&adminId={adminId}";
            StartCoroutine(GetRequest(url, ProcessGetLoadDataResponse));
        }

        /// <summary>
        /// Only winnerno is used, to set the wheel's starting pose. The draws list is only logged.
        /// </summary>
        private void ProcessGetLoadDataResponse(string json)
        {
            try
            {
                GetLoadDataResponse response = JsonUtility.FromJson<GetLoadDataResponse>(json);
                if (response != null && response.success)
                {
                    Debug.Log($"✅ WinBalance: {response.winBalance}");
                    Debug.Log($"✅ WinnerNo: {response.winnerno}");

                    // int.Parse throws on an empty or non-numeric winnerno. The catch below logs
                    // it, and the wheel is left unchanged.
                    m_WinNumber = int.Parse(response.winnerno);
                    UIManager.Instance.roulette.SetInitialAnim(m_WinNumber);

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
        // Timer API
        public void GetTimer()
        {
            string url = m_BaseUrl + m_Timer + gameId;
            StartCoroutine(GetRequest(url, ProcessTimeResponse));
        }

        /// <summary>
        /// Only time is read, in "mm:ss" form. The other fields are parsed but unused here.
        /// </summary>
        [Serializable]
        private class TimeApiResponse
        {
            public string time;
            public string gameId;
            public string type;

        }
        /// <summary>
        /// Seconds left in the current round. The countdown, the offline switch-over and
        /// ProcessPreviousBetData's 10-second check all read it.
        /// </summary>
        public float currentTime;

        public String gameId;

        /// <summary>
        /// Null means no server countdown is running. ProcessTimeResponse and StopLocalTimer use
        /// this to decide whether to start one.
        /// </summary>
        private Coroutine timerCoroutine;

        /// <summary>
        /// Converts "mm:ss" to seconds, then restarts the countdown when that value differs or none
        /// is running. For example, "01:05" gives 1*60+5 = 65. If 65 equals currentTime and a
        /// countdown is already running, the reply is ignored.
        /// </summary>
        private void ProcessTimeResponse(string json)
        {
            try
            {
                TimeApiResponse response = JsonUtility.FromJson<TimeApiResponse>(json);

                if (response != null && !string.IsNullOrEmpty(response.time))
                {
                    string[] timeParts = response.time.Split(':');

                    // Exactly two parts are needed, so "1:02:03" or "65" is rejected and logged.
                    if (timeParts.Length == 2 &&
                        int.TryParse(timeParts[0], out int minutes) &&
                        int.TryParse(timeParts[1], out int seconds))
                    {
                        float totalSeconds = minutes * 60 + seconds;

                        // Restart timer if totalSeconds changed, or if no countdown is running
                        if (totalSeconds != currentTime || timerCoroutine == null)
                        {
                            currentTime = totalSeconds;

                            if (timerCoroutine != null)
                            {
                                StopCoroutine(timerCoroutine);
                                // Clearing the handle keeps the null check in StopLocalTimer in
                                // step with what is actually running.
                                timerCoroutine = null;  // 🔥 IMPORTANT !!!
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
                        Debug.LogError($"❌ Invalid time format received: {response.time}");
                    }
                }
                else
                {
                    Debug.LogWarning("⚠️ Timer API response invalid or missing time.");
                }
            }
            catch (Exception e)
            {
                Debug.LogError($"❌ JSON Parse Error in ProcessTimeResponse: {e.Message}");
            }
        }

        /// <summary>
        /// Each pass shows currentTime, waits one real-time second (unaffected by timeScale), then
        /// decrements. From 1 it shows 1, then 0 (the wheel spins), then reaches -1. At -1 the
        /// round-end rules run and the value wraps to 59, so a round shows 59 down to 0.
        /// </summary>
        private IEnumerator CountdownTimer()
        {
            while (true)
            {
                UpdateTimerUI(currentTime);
                HandleTimerUpdate(currentTime);

                yield return new WaitForSecondsRealtime(1f);
                currentTime--;

                // Checked after each wait. Once frozen, this coroutine ends and does not restart
                // itself; a new CountdownTimer must be started to count again.
                if (isTimerFrozen)
                {

                    yield break;
                }

                // Round-end rules, using a flag kept in PlayerPrefs across sessions. Flag 0 with a
                // win sets the flag and the game carries on. Flag 1 with a win freezes the timer
                // at "0" with a prompt to take. With no win the game carries on either way.
                if (currentTime < 0)
                {
                    if (PlayerPrefs.GetInt("FirstRoundCompletedFunTarget", 0) == 1)
                    {
                        if (winAmount > 0)
                        {
                            Debug.LogError("🛑 Timer is now frozen. Win amount exists after first round.");
                            UIManager.Instance.m_BottomMessageBox.text = "Please Take the Winning Points.";
                            UIManager.Instance.m_TimerText.text = "0";
                            isTimerFrozen = true;
                            yield break;
                        }
                        else
                        {
                            Debug.LogError("🔁 Timer reached 0, no win amount. Continuing to next round.");
                            // Continue loop normally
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

                    // Wraps to 59 for the next 60-second round.
                    currentTime = 59f;
                }

            }

        }

        /// <summary>
        /// Called on every countdown tick. It returns early while the offline timer is active,
        /// spins the wheel at exactly 0, and hides the input blocker the first time it runs.
        /// </summary>
        private void HandleTimerUpdate(float time)
        {
            lastSocketTimerUpdateTime = Time.time;

            if (isUsingLocalTimer)
            {
                return;
            }

            if (time == 0)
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
        /// Shared by the server countdown and the offline timer, so the thresholds below fire in
        /// both. Values are whole seconds that drop by 1, so each equality check matches once per
        /// round.
        /// </summary>
        private void UpdateTimerUI(float time)
        {
            if (UIManager.Instance != null)
            {
                // Formats with no decimals, for example 12 becomes "12".
                string timeString = time.ToString("0");
                if (UIManager.Instance.m_TimerText.text != timeString)
                {
                    UIManager.Instance.m_TimerText.text = timeString;
                }
                else if (time == 0)
                {
                    UIManager.Instance.m_TimerText.text = "0";
                }
            }

            // Ticks play every second when isFullBhav is true. Otherwise they play only after the
            // win animation has completed.
            if (UIManager.Instance != null && UIManager.Instance.isFullBhav == false)
            {
                if (UIManager.Instance.isWinAnimCompleted == true)
                {
                    if (SoundManager.Instance != null)
                        SoundManager.Instance.PlayTimerSound();
                }
            }
            else
            {
                SoundManager.Instance.PlayTimerSound();
            }

            // Blinking runs from 15 down to 10. isBlinked stops a restart at 15 and lets the stop
            // at 10 happen only once.
            if (time == 15 && !isBlinked)
            {
                UIManager.Instance.StartTimerBlink();
                isBlinked = true;
            }

            if (time == 10 && isBlinked)
            {
                UIManager.Instance.StopTimerBlink();

                // The pin animation stop is skipped in exe builds, but the bet-button glow stop is
                // not.
                if (UIManager.Instance.isWinValueClaimed)
                {
                    if (!isExeBuild)
                        UIManager.Instance.StopPinAnimation();  // ✅ Stop pin anim
                    UIManager.Instance.StopBetWinGlow();    // ✅ Stop Bet Button glow
                }
                isBlinked = false;
            }

            // Betting closes at 10 seconds or less, but only while Take is not interactable. If a
            // win is still waiting to be taken, the lock waits for a later tick. If nothing was
            // accepted yet, the bet button is pressed automatically first, and noMoreBetsCalled
            // limits this to once per round.
            if (time <= 10 && !noMoreBetsCalled && UIManager.Instance.m_TakeButton.interactable == false)
            {
                print("No Autoo Called");
                if (UIManager.Instance.isBetAccepted == false)
                {
                    Debug.LogError("Auto Bet Placed");
                    UIManager.Instance.OnBetButtonClicked();
                }
                UIManager.Instance.SetButtonInteractable(false);
                noMoreBetsCalled = true;

                // A total under 1 means nothing was staked, so the player is told the time is
                // over.
                if (BetManager.Instance.GetTotalBetAmount() < 1f)
                {
                    UIManager.Instance.m_BottomMessageBox.text = "Bet Time Over.";
                }

                // When both the rebet button and PrevGlow are showing, the rebet button is swapped
                // back for the bet button.
                if (UIManager.Instance.m_RebetButton.gameObject.activeSelf && UIManager.Instance.PrevGlow.activeSelf)
                {
                    print("Rebet Button is UNSABLE manking it UNActive");
                    UIManager.Instance.m_RebetButton.gameObject.SetActive(false);
                    UIManager.Instance.m_BetButton.gameObject.SetActive(true);
                }
            }

            // The close button is disabled only from 7 to 1 seconds (strictly between 0 and 8). It
            // is enabled at 0 and from 8 upward.
            if (time > 0f && time < 8f)
            {
                UIManager.Instance.m_CloseButton.interactable = false;
            }
            else
            {
                UIManager.Instance.m_CloseButton.interactable = true;
            }

            // Results are requested 2 seconds before the spin, so the stop index and win data can
            // arrive before HandleZeroTime rotates the wheel.
            if (time == 2)
            {
                GetWinNumber(gameId);
                GetWinAmount();
            }

            // 59 is the first value of a new round after the wrap, so the per-round flags reset
            // here. Any larger server start value resets them too.
            if (time >= 59)
            {
                isBlinked = false;
                noMoreBetsCalled = false;
            }
        }

        private bool isBlinked = false;
        private bool noMoreBetsCalled = false;
        /// <summary>
        /// True while offline. It makes HandleTimerUpdate skip its work and stops the monitor from
        /// starting a second local timer.
        /// </summary>
        private bool isUsingLocalTimer = false;
        private Coroutine localTimerCoroutine;
        /// <summary>
        /// Counts down separately from currentTime. On reconnect the server countdown resumes from
        /// the currentTime held at disconnect until GetTimer's reply corrects it.
        /// </summary>
        private float localTimer = 0f;
        private float lastSocketTimerUpdateTime;

        /// <summary>
        /// Stops the server countdown so only one coroutine drives the UI, replaces any running
        /// local timer, and then marks the offline mode.
        /// </summary>
        private void StartLocalTimer(float startTime)
        {
            // Stop socket timer coroutine if running
            if (timerCoroutine != null)
            {
                StopCoroutine(timerCoroutine);
                timerCoroutine = null;
            }

            // Also stop local timer if already running
            if (localTimerCoroutine != null)
            {
                StopCoroutine(localTimerCoroutine);
            }

            localTimer = startTime;
            localTimerCoroutine = StartCoroutine(LocalTimerCoroutine());
            isUsingLocalTimer = true;
        }

        /// <summary>
        /// Ends offline mode. It resumes CountdownTimer from the stored currentTime only if no
        /// server countdown handle exists.
        /// </summary>
        private void StopLocalTimer()
        {
            if (localTimerCoroutine != null)
            {
                StopCoroutine(localTimerCoroutine);
                localTimerCoroutine = null;
            }

            isUsingLocalTimer = false;

            // 🔥 Resume socket timer only if it's NOT already running
            if (timerCoroutine == null)
            {
                timerCoroutine = StartCoroutine(CountdownTimer());
            }
        }

        /// <summary>
        /// Uses scaled WaitForSeconds and does not wrap. From 3 it shows 3, 2, 1 and ends when the
        /// value reaches 0, so 0 is never displayed here. With a start of 0 or less the loop never
        /// runs, and offline mode stays on until the connection returns.
        /// </summary>
        private IEnumerator LocalTimerCoroutine()
        {
            while (localTimer > 0)
            {
                UpdateTimerUI((int)localTimer);
                yield return new WaitForSeconds(1f);
                localTimer--;

                Debug.Log("Local Timer: " + localTimer.ToString());
                if (localTimer == 0)
                {
                    Debug.Log("🕛 Local timer 0 — back to lobby");
                    // Back to lobby
                    if (NetworkConnectivity.Instance != null && !NetworkConnectivity.Instance.IsInternetAvailable())
                    {
                        // A lobby return happens only if the connection is still down when the
                        // local count ends. The NoInternet flag is stored in PlayerPrefs.
                        UIManager.Instance.OnCloseButtonClicked(); // 🔥 Return to lobby only if no internet
                        PlayerPrefs.SetInt("NoInternet", 1);
                    }
                }
            }
        }

        /// <summary>
        /// Polls once a second and acts only on changes. If there is no NetworkConnectivity
        /// instance, the device counts as online.
        /// </summary>
        private IEnumerator CheckInternetAndTimerContinuity()
        {
            while (true)
            {
                bool noInternet = (NetworkConnectivity.Instance != null && !NetworkConnectivity.Instance.IsInternetAvailable());

                if (noInternet)
                {
                    if (!isUsingLocalTimer)
                    {
                        Debug.Log("⚠️ No Internet. Switching to Local Timer!");
                        StartLocalTimer(currentTime); // 🔥 Start local timer from current seconds
                    }
                }
                else
                {
                    if (isUsingLocalTimer)
                    {
                        Debug.Log("✅ Internet restored. Switching back to Socket Timer.");
                        StopLocalTimer();

                        // After the server countdown resumes, a fresh time request resyncs it. The
                        // reply differs from the stale currentTime, so ProcessTimeResponse
                        // restarts the count.
                        GetTimer();
                        lastSocketTimerUpdateTime = Time.time;
                    }
                }

                yield return new WaitForSeconds(1f);
            }
        }

        /// <summary>
        /// Shows "0" and starts the wheel spin through UIManager.
        /// </summary>
        void HandleZeroTime()
        {
            if (UIManager.Instance != null)
            {

                UIManager.Instance.m_TimerText.text = "0";
                UIManager.Instance.RotateWheel();
            }
        }

        /// <summary>
        /// The gameId parameter hides the field with the same name. StartGame passes the field.
        /// </summary>
        public void GetHistory(string gameId)
        {
            string adminId = PlayerPrefs.GetString("AdminId");
            string url = m_BaseUrl + "/lastresults" + "?adminId=" + adminId + "&gameId=" + gameId;
            StartCoroutine(GetRequest(url, ProcessGameHistoryResponse));
        }

        /// <summary>
        /// Called at 2 seconds left. The reply sets the wheel stop index, the win number and the
        /// booster.
        /// </summary>
        public void GetWinNumber(string gameId)
        {
            string adminId = PlayerPrefs.GetString("AdminId");
            string url = m_BaseUrl + "/winresult" + "?adminId=" + adminId + "&gameId=" + gameId;
            StartCoroutine(GetRequest(url, ProcessWinResultResponse));
        }

        /// <summary>
        /// Any success result passes the body text to the callback. On failure the error is only
        /// logged and the callback is not called. The using block disposes the request after the
        /// callback returns.
        /// </summary>
        private IEnumerator GetRequest(string url, Action<string> callback)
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

        bool hasSetLatestHistoryReward = false;

        /// <summary>
        /// The drawno of the last element in the latest history reply, also saved to PlayerPrefs
        /// under LATEST_HISTORY_KEY.
        /// </summary>
        public int latestHistoryData = 0;
        private const string LATEST_HISTORY_KEY = "LatestHistoryDrawNoFunTarget";

        /// <summary>
        /// Replaces the history list in server order and treats the last array element as the
        /// newest draw. A null, failed or empty reply leaves the old history in place.
        /// </summary>
        private void ProcessGameHistoryResponse(string json)
        {
            DrawHistoryResponse response = JsonUtility.FromJson<DrawHistoryResponse>(json);
            if (response != null && response.success && response.data != null && response.data.Length > 0)
            {
                GameHistoryHandler.Instance.ClearAllData();

                foreach (var drawItem in response.data)
                {
                    GameHistoryHandler.Instance.AddHistoryItem(drawItem.drawno);
                }

                if (!hasSetLatestHistoryReward && !isPrevBetDataValue)
                {
                    hasSetLatestHistoryReward = true; // Mark as processed
                }

                latestHistoryData = response.data[response.data.Length - 1].drawno;
                PlayerPrefs.SetInt(LATEST_HISTORY_KEY, latestHistoryData);
                PlayerPrefs.Save();
            }
            else
            {
                Debug.LogError("Game history response is null or empty.");
            }
        }

        public int latestHistoryReward = -1; // default invalid

        /// <summary>
        /// Parses the same JSON twice. JObject reads data[0].randomvalue as the wheel stop index,
        /// with -1 when it is absent. JsonUtility then reads drawno and booster. For example, data
        /// [{drawno 7, booster 2, randomvalue 13}] gives stop index 13, win number 7, booster 2 and
        /// target animation "7".
        /// </summary>
        private void ProcessWinResultResponse(string json)
        {
            print(".............");
            print("Win Result Response: " + json);
            try
            {
                JObject root = JObject.Parse(json);
                JToken dataToken = root["data"];
                int drawNo = -1; // default invalid

                if (dataToken != null && dataToken.Type == JTokenType.Array && dataToken.HasValues)
                {
                    JToken firstItem = dataToken[0];
                    // A missing key gives null through the ?. chain, and ?? turns that into -1.
                    drawNo = firstItem?["randomvalue"]?.Value<int>() ?? -1;
                }

                Debug.Log($"randomValues = {drawNo}");
                UIManager.Instance.FunTargetAnim.SetFinalStopIndex(drawNo);
            }
            catch (Exception e)
            {
                Debug.LogError("❌ Failed to parse randomValues: " + e.Message);
            }

            // Runs even when the JObject parse above failed, so the win number can still update.
            WinResultResponse resultResponse = JsonUtility.FromJson<WinResultResponse>(json);
            if (resultResponse != null && resultResponse.success && resultResponse.data != null && resultResponse.data.Length > 0)
            {
                int winningValue = resultResponse.data[0].drawno;
                int boosterValue = resultResponse.data[0].booster;
                Debug.Log("WIN-NUMBER = " + winningValue);
                Debug.Log("BOOSTER = " + boosterValue);
                winningNumber = winningValue;
                winBooster = boosterValue;
                UIManager.Instance.roulette.targetAnimation = winningValue.ToString();
            }
            else
            {
                Debug.LogError("Win Number response is null or empty.");
            }
        }

        // -------------------------------------------------
        // BOOSTER SHOW
        // -------------------------------------------------
        public void ShowBooster(int booster)
        {
            if (m_BoosterObject == null || m_BoosterText == null)
            {
                return;
            }

            if (boosterCoroutine != null)
            {
                StopCoroutine(boosterCoroutine);
                boosterCoroutine = null;
            }

            // SHOW ONLY IF > 1
            if (booster <= 1)
            {
                // Kills any running close tween, whose OnComplete would otherwise hide the object
                // after this call.
                boosterRect.DOKill();
                m_BoosterObject.SetActive(false);
                m_BoosterText.text = "";
                return;
            }

            m_BoosterText.text = booster.ToString() + "x";

            // BOUNCE IN ANIMATION
            boosterRect.DOKill();
            boosterRect.localScale = Vector3.zero;

            m_BoosterObject.SetActive(true);
            boosterRect.DOScale(boosterScale, BOOSTER_ANIM_TIME)
                        .SetEase(Ease.OutBack);

            boosterCoroutine = StartCoroutine(HideBoosterAfterDelay());
        }

        // -------------------------------------------------
        // BOOSTER CLOSE (CALLED FROM UIManager)
        // -------------------------------------------------
        public void CloseBooster()
        {
            if (boosterCoroutine != null)
            {
                StopCoroutine(boosterCoroutine);
                boosterCoroutine = null;
            }
            if (m_BoosterObject == null || !m_BoosterObject.activeSelf)
            {
                return;
            }

            boosterRect.DOKill();
            boosterRect.DOScale(Vector3.zero, BOOSTER_ANIM_TIME)
                        .SetEase(Ease.InBack)
                        .OnComplete(() =>
                        {
                            m_BoosterObject.SetActive(false);
                            boosterRect.localScale = boosterScale;

                            if (m_BoosterText != null)
                            {
                                m_BoosterText.text = "";
                            }
                        });
        }

        // -------------------------------------------------
        // AUTO CLOSE AFTER DELAY
        // -------------------------------------------------
        private IEnumerator HideBoosterAfterDelay()
        {
            yield return new WaitForSeconds(BOOSTER_DISPLAY_TIME);
            boosterCoroutine = null;
            CloseBooster();
        }

        // Game history response model
        [Serializable]
        public class DrawHistoryResponse
        {
            public bool success;
            public DrawItem[] data;
        }

        [Serializable]
        public class DrawItem
        {
            public string _id;
            public int drawno;
            public int booster;
            public int randomvalue;
        }

        // Win result response model
        [Serializable]
        public class WinResultResponse
        {
            public bool success;
            public DrawItem[] data;
        }
        /// <summary>
        /// Called from StartGame and again at 2 seconds left. The reply updates winAmount, which
        /// the round-end freeze rule reads.
        /// </summary>
        public void GetWinAmount()
        {
            string userId = PlayerPrefs.GetString("UserId");
            string url = m_BaseUrl + "/win" + "?id=" + userId + "&gameId=" + gameId;
            StartCoroutine(GetRequest(url, ProcessWinAmountResponse));
        }

        // Win Amount response model
        [Serializable]
        public class WinAmountResponse
        {
            public bool success;
            public int winamount;
        }

        /// <summary>
        /// A failed reply leaves winAmount unchanged. The first success also asks UIManager to
        /// restore a win left from an earlier session.
        /// </summary>
        private void ProcessWinAmountResponse(string json)
        {
            WinAmountResponse response = JsonUtility.FromJson<WinAmountResponse>(json);
            if (response != null && response.success)
            {
                Debug.Log("WIN-AMOUNT = " + response.winamount);
                winAmount = response.winamount;


                if (!isPrevChecked)
                {
                    isPrevChecked = true;
                    UIManager.Instance.CheckPreviousWinnValue();                    //  Use if the player left the game midway
                }
            }
            else
            {
                Debug.LogError("Win amount response is null or failed.");
            }
        }

        // SENDS "Take" for take the win value creadits
        public void SetTake()
        {
            string userId = PlayerPrefs.GetString("UserId");
            TakeRequestBody requestBody = new TakeRequestBody
            {
                id = userId,
                gameId = gameId
            };
            string url = m_BaseUrl + m_Take;
            string body = JsonUtility.ToJson(requestBody);
            StartCoroutine(PostRequest(url, body, ProcessSetTakeResponse));
        }

        /// <summary>
        /// Sends the body as UTF-8 JSON with the matching Content-Type. Failure handling is the
        /// same as GetRequest: logged, with no callback.
        /// </summary>
        private IEnumerator PostRequest(string url, string jsonBody, Action<string> callback)
        {
            using (UnityWebRequest request = new UnityWebRequest(url, "POST"))
            {
                byte[] bodyRaw = Encoding.UTF8.GetBytes(jsonBody);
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
        /// On success it sets the balance (0 if the key is missing), clears winAmount, lifts the
        /// freeze and resets the first-round flag, so the next round end will not freeze. It does
        /// not restart the countdown itself.
        /// </summary>
        private void ProcessSetTakeResponse(string json)
        {
            try
            {
                JObject root = JObject.Parse(json);
                bool success = root["success"]?.Value<bool>() ?? false;
                if (success)
                {
                    float updatedBalance = root["updatedBalance"]?.Value<float>() ?? 0f;
                    playerBalance = updatedBalance;
                    PlayerData.Instance.SetPlayerBalance(true);
                    winAmount = 0;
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

        [Serializable]
        private class TakeRequestBody
        {
            public string id;
            public string gameId;
        }

        [Serializable]
        private class UserIdBody
        {
            public string id;
        }

        // SENDS random date for chekeing if already a bet request sended
        public void CheckWheelRandom()
        {
            string adminId = PlayerPrefs.GetString("AdminId");
            string url = m_BaseUrl + "/checkwheel" + "?adminId=" + adminId + "&gameId=" + gameId;
            StartCoroutine(GetRequest(url, ProcessCheckWheelResponse));
        }

        // If the bet is already placed then it will show the results randomly till the loadData API not gets called
        private void ProcessCheckWheelResponse(string json)
        {
            if (isPrevBetDataValue)
            {
                Debug.LogError("❌ Previous Bet Data is present. Skipping CheckWheel.");
                return;
            }

            try
            {
                JObject root = JObject.Parse(json);
                // A missing key passes -1 on to SetImageDirectlyByIndex.
                int spin = root["random"]?.Value<int>() ?? -1;
                UIManager.Instance.FunTargetAnim.SetImageDirectlyByIndex(spin);
            }
            catch (Exception e)
            {
                Debug.LogError("❌ Error parsing CheckWheel response: " + e.Message);
            }
        }

        // Region Get last 'revealed' random number result for the CURRENT player.
        public void CheckPreviousRandomNumber()
        {
            string userId = PlayerPrefs.GetString("UserId");
            string url = m_BaseUrl + "/getlastwinnumber" + "?userId=" + userId + "&gameId=" + gameId;
            StartCoroutine(GetRequest(url, ProcessPreviousRandomNumberResponse));
        }

        private void ProcessPreviousRandomNumberResponse(string json)
        {
            /*
             Example reposne
             {
            "success": true,
            "random": 13
            }
             */
            try
            {
                JObject root = JObject.Parse(json);
                bool success = root["success"]?.Value<bool>() ?? false;
                if (success)
                {
                    int prevRandom = root["random"]?.Value<int>() ?? -1;
                    Debug.LogError($"✅ Prev Random: {prevRandom}");

                    // Proceed to animate wheel, update UI, etc.
                    UIManager.Instance.FunTargetAnim.SetImageDirectlyByIndex(prevRandom);
                }
                else
                {
                    Debug.LogError("❌ No Win Number found.");
                }
            }
            catch (Exception e)
            {
                Debug.LogError("❌ Error parsing Previous Win Number response: " + e.Message);
            }
        }




        /// <summary>
        /// Wraps GetUserPointsBalance with the stored user id. The callback always runs: with the
        /// parsed balance, with 0 if parsing fails, or with 0 on a request error.
        /// </summary>
        public void GetUserBalance(System.Action<float> onBalanceReceived)
        {
            string userId = PlayerPrefs.GetString("UserId");
            StartCoroutine(GetUserPointsBalance(userId, onBalanceReceived));
        }

        public IEnumerator GetUserPointsBalance(string userId, System.Action<float> onBalanceReceived)
        {
            string url = m_BaseUrl + m_Balance + "?id=" + userId;

            UnityWebRequest request = UnityWebRequest.Get(url);
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                JObject response = JObject.Parse(request.downloadHandler.text);
                // A missing balance key becomes "0". A non-numeric value makes TryParse leave
                // parsedBalance at 0.
                string balanceStr = response["balance"]?.ToString() ?? "0";

                float.TryParse(balanceStr, out var parsedBalance);
                onBalanceReceived?.Invoke(parsedBalance);
            }
            else
            {
                Debug.LogError("Balance request error: " + request.error);
                onBalanceReceived?.Invoke(0f);
            }
        }

        // This one will store the the bet data for the ADmin side panel updation
        public void CreateBet(string totalBet, List<SimpleDraw> draws)
        {
            var payload = new CreateBetBody
            {
                userId = PlayerPrefs.GetString("UserId"),
                adminId = PlayerPrefs.GetString("AdminId"),
                gameId = gameId,
                totalBet = totalBet,
                draws = draws
            };

            string json = JsonUtility.ToJson(payload);
            string url = m_BaseUrl + "/createbet";

            Debug.LogError("CreateBet POST URL: " + url + " | BODY: " + json);

            StartCoroutine(PostRequest(url, json, response =>
            {
                Debug.Log("CreateBet Response: " + response);
            }));
        }

        [Serializable]
        public class SimpleDraw
        {
            public int drawno;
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

        /// <summary>
        /// winnerno and drawno arrive as strings. winnerno is turned into an int with int.Parse in
        /// ProcessGetLoadDataResponse.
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
        /// Kept so StartGame can stop the previous monitor before starting another, since focus and
        /// resume events call StartGame repeatedly.
        /// </summary>
        private Coroutine internetMonitorCoroutine;


        /// <summary>
        /// Set by CountdownTimer when a round ends with an unclaimed win after the first round, and
        /// cleared by a successful Take.
        /// </summary>
        public bool isTimerFrozen = false;


        // Getter functions

        public int GetWinningNumberValue()
        {
            return winningNumber;
        }

        public int GetWinAmountValue()
        {
            return winAmount;
        }
        public int GetBoosterValue()
        {
            return winBooster;
        }
        [Serializable]
        public class PreviousBetDataResponse
        {
            public bool success;
            public List<BetInfo> data;
        }

        /// <summary>
        /// _id is matched against the ends of bet button names. sumDrawQty is the amount restored
        /// on that button. The result fields are strings.
        /// </summary>
        [Serializable]
        public class BetInfo
        {
            public string _id;
            public int sumDrawQty;
            public string resultDrawno;
            public string resultBooster;
        }

        public void GetPreviousBetData()
        {
            string userId = PlayerPrefs.GetString("UserId");
            string url = m_BaseUrl + "/getBetData" + "?userId=" + userId + "&gameId=" + gameId;

            StartCoroutine(GetRequest(url, ProcessPreviousBetData));
        }
        /// <summary>
        /// Non-empty data means the player already bet this round. It marks the bet accepted, locks
        /// the buttons, clears current bets, glows the first entry's result, puts each amount back
        /// on its button, then records the restored bet and stores it for rebet. Empty data
        /// re-opens betting only with more than 10 seconds left.
        /// </summary>
        private void ProcessPreviousBetData(string json)
        {
            try
            {
                PreviousBetDataResponse response = JsonUtility.FromJson<PreviousBetDataResponse>(json);
                if (response != null && response.success)
                {
                    if (response.data != null && response.data.Count > 0)
                    {
                        UIManager.Instance.isBetAccepted = true;
                        UIManager.Instance.SetButtonInteractable(false);
                        isPrevBetDataValue = true;

                        // Runs before the loop, so restored amounts are not added on top of stake
                        // already on the table.
                        BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
                        BetInfo firstBet = response.data[0];
                        Debug.Log($"✅ First resultDrawno: {firstBet.resultDrawno}, resultBooster: {firstBet.resultBooster}");
                        Debug.LogError("✅ latestHistoryData number " + latestHistoryData);
                        if (!string.IsNullOrEmpty(firstBet.resultDrawno))
                        {
                            // ✅ Try parsing drawNo safely
                            if (int.TryParse(firstBet.resultDrawno, out int winningValue))
                            {
                                UIManager.Instance.SetPreviousWinGlow(winningValue);
                            }
                            else
                            {
                                Debug.LogError("resultDrawno is not a valid integer. Skipping SetPreviousWinGlow.");
                            }
                        }

                        foreach (var bet in response.data)
                        {
                            // Array.Find returns the first button whose name ends with _id. With
                            // _id "5", a button named "...15" placed before "...5" in the array
                            // would be picked.
                            var matchingButton = Array.Find(
                            UIManager.Instance.m_BetableButtons,
                                                btn => btn.name.EndsWith(bet._id) || (bet._id == "0" && btn.name.EndsWith("0"))
                                                );


                            if (matchingButton != null)
                            {
                                var betAmount = matchingButton.GetComponent<BetAmount>();
                                if (betAmount != null)
                                {
                                    BetManager.Instance.SetPreviousBetData(betAmount, bet.sumDrawQty);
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

                        BetManager.Instance.AddPlayerPrevBet();
                        BetManager.Instance.StoreRebet();
                    }
                    else
                    {
                        Debug.LogError("NO DATA ❕ The data array is empty.");
                        // Matches the 10-second lock in UpdateTimerUI, so betting is not re-opened
                        // after the auto-bet point.
                        if (currentTime > 10)
                        {
                            // In case the game panel is opened before 10s mark then show the bet button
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
            catch (Exception e)
            {
                Debug.LogError("❌ Error parsing previous bet data: " + e.Message);
            }
        }

    }
}
