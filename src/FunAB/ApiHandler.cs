/*
 * Runs one card-game screen against an HTTP backend: StartGame starts a once-a-second connectivity
 * watchdog, reads the game id, and fires GET requests for history, win amount, previous bets, the
 * previous win number and the timer. Their callbacks update UIManager, BetManager and
 * GameHistoryHandler in whatever order the responses arrive. The timer reply, "mm:ss", seeds a
 * one-second countdown in currentTime that drives the UI on every tick. At five seconds or less it
 * asks once per round for the win result and win amount. Past zero it wraps to 59, unless a win is
 * still untaken after the first round; then it freezes until SetTake succeeds. While offline, a
 * local timer takes over, and on reconnect the server timer is fetched again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DG.Tweening;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace FunAB
{
    public class ApiHandler : MonoBehaviour
    {
        #region Singleton & Base URLs

        /// <summary>
        /// Set by the first Awake; any later instance destroys its own GameObject, so callers
        /// always reach the first one.
        /// </summary>
        public static ApiHandler Instance { get; private set; }

        /// <summary>
        /// Loaded from Resources in Awake. If the asset is missing, Awake returns early and
        /// m_BaseUrl keeps whatever value it already had.
        /// </summary>
        private ApiConfig apiConfig;
        public string m_BaseUrl;

        /// <summary>
        /// Written only from updatedBalance in a successful take response, just before
        /// PlayerData.SetPlayerBalance(true) is called.
        /// </summary>
        [HideInInspector] public float playerBalance;

        #endregion Singleton & Base URLs

        #region Timer & Game State

        /// <summary>
        /// The game id is appended directly after this query prefix to build the timer URL.
        /// </summary>
        private const string m_Timer = "/gettimer?gameId=";
        private float socketUpdateTimeout = 2f; // seconds

        /// <summary>
        /// Lets only the first successful win-amount response call
        /// UIManager.CheckPreviousWinnValue; nothing in this class sets it back to false.
        /// </summary>
        private bool isPrevChecked = false;
        private string winningValue;
        /// <summary>
        /// Last value from the /win endpoint. A positive value at round end after the first round
        /// freezes the countdown, and a successful take sets it back to 0.
        /// </summary>
        private float winAmount = 0f;
        /// <summary>
        /// Per-round latch so ResetAlertTimer runs once between 6 and 58 seconds. It is cleared,
        /// together with the other round flags, when the timer shows 59 or more.
        /// </summary>
        private bool alertTimerResetDone = false;
        /// <summary>
        /// True once the previous-bet response has entries. Until then the history response may set
        /// the initial shuffle card from its latest item.
        /// </summary>
        private bool isPrevBetDataValue = false;

        [Space(10)]
        [Header("Exe Type")] public bool isExeBuild = false;

        #endregion Timer & Game State

        #region Booster

        [Header("Booster")]
        public GameObject m_BoosterObject;
        public TMP_Text m_BoosterText;

        /// <summary>
        /// Holds the scale the booster was authored with, captured in Awake, so pop-in and hide
        /// animations return to it instead of to one.
        /// </summary>
        private Vector3 boosterScale = Vector3.one;
        private const float BOOSTER_DISPLAY_TIME = 5f;
        private const float BOOSTER_ANIM_TIME = 0.3f;
        private RectTransform boosterRect;
        private Coroutine boosterCoroutine;
        /// <summary>
        /// Booster of the first draw item in the latest win result, exposed through
        /// GetBoosterValue.
        /// </summary>
        private int winBooster = 0;

        #endregion Booster

        #region No-Touch & Internet

        [Header("No Touch Object")]
        public GameObject m_NoTouchObject;

        /// <summary>
        /// The no-touch blocker shown in Awake is hidden on the first server-timer tick; this flag
        /// keeps that from happening more than once.
        /// </summary>
        private bool hasNoTouchBeenDisabled = false;

        #endregion No-Touch & Internet

        #region Game & Round Management

        private int _currentTime;
        private const string m_Take = "/take";
        private Coroutine countdownCoroutine;
        private bool isBlinked = false;
        private bool noMoreBetsCalled = false;
        /// <summary>
        /// True while the offline fallback counts down; HandleTimerUpdate returns early during that
        /// time.
        /// </summary>
        private bool isUsingLocalTimer = false;
        private Coroutine localTimerCoroutine;
        private float localTimer;
        private float lastSocketTimerUpdateTime = 0f;
        private Coroutine internetMonitorCoroutine;
        /// <summary>
        /// Set when the countdown stops for an untaken win and cleared by a successful take. The
        /// countdown also checks it after every decrement, so setting it from outside ends the loop
        /// on the next tick.
        /// </summary>
        public bool isTimerFrozen = false;
        private Coroutine timerCoroutine;
        /// <summary>
        /// Seconds left in the round, taken from the server "mm:ss" reply and decremented once per
        /// real second by CountdownTimer.
        /// </summary>
        public float currentTime;
        /// <summary>
        /// Ensures the win result and win amount are requested once in the 0–5 second window; it is
        /// reset when the timer reaches 59.
        /// </summary>
        private bool isWinResultRequested = false;

        public string gameId;
        private bool hasSetLatestHistoryReward = false;

        /// <summary>
        /// "colour_drawno" string, set from the history response or the previous-win response,
        /// whichever writes last.
        /// </summary>
        public string latestHistoryReward = "";
        public string latestHistoryData;

        /// <summary>
        /// PlayerPrefs key under which the newest history entry is saved as "colour_drawno".
        /// </summary>
        private const string LATEST_HISTORY_KEY = "LatestHistoryDrawNoTripleChance";

        #endregion Game & Round Management

        #region Win & Type & Colour

        /// <summary>
        /// JsonUtility target for the timer reply; only time, in "mm:ss" form, is read here.
        /// </summary>
        [Serializable]
        private class TimeApiResponse
        {
            public string time;
            public string gameId;
            public string type;
        }

        /// <summary>
        /// Both hold lowercase values taken from the first item of the win result.
        /// </summary>
        private string winCardType;
        private string winColour;

        #endregion Win & Type & Colour

        #region Getter & Setter

        /// <summary>
        /// Both cards are stored as "lowercasecolour_number" strings built in
        /// ProcessWinResultResponse.
        /// </summary>
        public string m_AndarCard;
        public string m_BaharCard;
        /// <summary>
        /// Cached by ProcessPreviousWinNumberResponse and read later by CheckWinLabel once the
        /// second request returns.
        /// </summary>
        private string PrevWinColour, PrevWinNumber, PrevWinType;
        private string m_Balance = "/getbalance";

        #endregion Getter & Setter

        #region SocketModule

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
                // Blocks input until the countdown's first tick reaches HandleTimerUpdate, which
                // hides it.
                m_NoTouchObject.SetActive(true); // Both for LocalTimer and Socket Timer
                if (m_BoosterObject != null)
                {
                    boosterRect = m_BoosterObject.GetComponent<RectTransform>();
                    // Keep the authored scale before hiding, since ShowBooster starts from zero
                    // scale and animates back up to this value.
                    boosterScale = boosterRect.localScale;
                    m_BoosterObject.SetActive(false);
                }

                if (m_BoosterText != null)
                    m_BoosterText.text = string.Empty;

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
                Destroy(gameObject);
        }

        private void Start()
        {
            StartGame();
        }

        /// <summary>
        /// On resume it stops the running countdown, calls the same close handler that is used
        /// elsewhere, and rebuilds everything through StartGame. Focus gain below takes the
        /// identical path.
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
                    StopCoroutine(timerCoroutine);
                    timerCoroutine = null;
                }

                UIManager.Instance.OnCloseButtonClicked();
                StartGame();
            }
        }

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

        #endregion SocketModule

        #region APIMethods

        /// <summary>
        /// Re-entrant setup for a round: it replaces the watchdog so two never run together, then
        /// issues all requests at once. Each callback runs only on HTTP success.
        /// ProcessGameHistoryResponse reads isPrevBetDataValue, so its effect depends on whether
        /// the previous-bet reply came back first.
        /// </summary>
        public void StartGame()
        {
            if (internetMonitorCoroutine != null) StopCoroutine(internetMonitorCoroutine);
            internetMonitorCoroutine = StartCoroutine(CheckInternetAndTimerContinuity());

            // The game id is looked up from the "SelectedGame" preference; if nothing is stored,
            // "None" is passed to the lookup.
            string selectedGame = PlayerPrefs.GetString("SelectedGame", "None");
            gameId = SELSAVIO.GameDataManager.GetGameId(selectedGame);
            Debug.Log("🎯 Game ID for Fun Ab: " + gameId);

            PlayerData.Instance.SetPlayerBalance(false);
            GetHistory(gameId);
            GetWinAmount();
            GetPreviousBetData();
            CheckPreviousWinNumber();
            GetTimer();
        }

        public void GetTimer()
        {
            string url = m_BaseUrl + m_Timer + gameId;
            Debug.Log("Fetching Timer from: " + url);
            StartCoroutine(GetRequest(url, ProcessTimeResponse));
        }

        /// <summary>
        /// Parses "mm:ss" into seconds and restarts the countdown only when the value differs or no
        /// countdown exists. A malformed string or a JSON exception is logged and changes nothing.
        /// </summary>
        private void ProcessTimeResponse(string json)
        {
            try
            {
                var response = JsonUtility.FromJson<TimeApiResponse>(json);
                if (response != null && !string.IsNullOrEmpty(response.time))
                {
                    Debug.Log("⏱️ Timer API Response: " + json);

                    string[] parts = response.time.Split(':');
                    if (parts.Length == 2 &&
                        int.TryParse(parts[0], out int minutes) &&
                        int.TryParse(parts[1], out int seconds))
                    {
                        // Example: "01:05" gives 1*60+5 = 65 seconds, and "00:45" gives 45.
                        float serverTime = (minutes * 60) + seconds;

                        // Restart timer if there's a meaningful change or no countdown is running
                        if (serverTime != currentTime || timerCoroutine == null)
                        {
                            currentTime = serverTime;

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
        /// Each pass shows currentTime, waits one real second, then decrements it. Example: it
        /// shows 0, waits, the value drops to -1, it wraps to 59 and continues without calling
        /// HandleTimerUpdate. The next pass then shows 59, which resets the round flags in
        /// UpdateTimerUI.
        /// </summary>
        private IEnumerator CountdownTimer()
        {
            while (true)
            {
                UpdateTimerUI(currentTime);
                // Realtime wait, so the countdown is not affected by Time.timeScale.
                yield return new WaitForSecondsRealtime(1f);
                currentTime--;

                if (isTimerFrozen)
                { yield break; }

                // Round end. FirstRoundCompletedFunAB is stored in PlayerPrefs, so it persists
                // across sessions. With flag 1 and a pending win, the timer freezes. With flag 0
                // and a win, the flag is set and the round still advances. With no win, it always
                // advances.
                if (currentTime < 0)
                {
                    if (PlayerPrefs.GetInt("FirstRoundCompletedFunAB", 0) == 1)
                    {
                        if (winAmount > 0)
                        {
                            Debug.LogError("🛑 Timer is now frozen. Win amount exists after first round.");
                            UIManager.Instance.m_BottomMessageBox.text = "Please Take the Winning Points.";
                            isTimerFrozen = true;
                            yield break;
                        }
                        else
                        {
                            Debug.Log("🔁 Timer reached 0, no win amount. Continuing to next round.");
                        }
                    }
                    else if (winAmount > 0)
                    {
                        Debug.Log("✅ First round completed. Saving to PlayerPrefs.");
                        PlayerPrefs.SetInt("FirstRoundCompletedFunAB", 1);
                        PlayerPrefs.Save();
                    }
                    else
                    {
                        Debug.Log("🔁 First round completed but No win. Continuing without saving.");
                    }

                    // Wraps to 59 rather than 60, so a round shows 59 down to 0.
                    currentTime = 59f;
                    continue;
                }

                // Receives the value after the decrement, while UpdateTimerUI above received the
                // value before it.
                HandleTimerUpdate(currentTime);
            }
        }

        /// <summary>
        /// Handles per-tick work for the server timer: it stamps the time, runs the five-second
        /// cleanup, and hides the startup blocker on the first tick.
        /// </summary>
        private void HandleTimerUpdate(float time)
        {
            lastSocketTimerUpdateTime = Time.time;

            if (isUsingLocalTimer)
                return;

            // currentTime starts as a whole number and drops by exactly 1, so an exact float
            // comparison with 5 can match.
            if (time == 5)
            {
                Debug.Log("🕛 Socket Timer reached 0. Local Timer also considered 0");

                HandleFiveSecondTime();
            }

            if (!hasNoTouchBeenDisabled)
            {
                m_NoTouchObject.SetActive(false);
                hasNoTouchBeenDisabled = true;
            }
        }

        /// <summary>
        /// Shared by the server countdown and the local timer. It formats the text, plays the tick
        /// sound, closes betting at 10 seconds, gates the close button, requests the win at 5
        /// seconds or less, resets round flags at 59 or more, and updates the fill.
        /// </summary>
        private void UpdateTimerUI(float time)
        {
            if (UIManager.Instance != null)
            {
                // The "00" format pads single digits, so 7 becomes "07". The else branch writes
                // "0" only when the text already reads "00" and the time is 0.
                string newTime = time.ToString("00");
                if (UIManager.Instance.m_TimerText.text != newTime)
                {
                    UIManager.Instance.m_TimerText.text = newTime;
                }
                else if (time == 0)
                {
                    UIManager.Instance.m_TimerText.text = "0";
                }
            }

            // The tick sound plays only after UIManager reports the win animation has finished.
            if (UIManager.Instance.isWinAnimCompleted && SoundManager.Instance != null)
            {
                SoundManager.Instance.PlayTimerSound();
            }

            // Blink logic
            if (time == 15 && !isBlinked)
            {
                isBlinked = true;
            }
            if (time == 10 && isBlinked)
            {
                isBlinked = false;
            }

            // Betting closes once per round at 10 seconds or less, and only while the take button
            // is not interactable. Bets not yet accepted are submitted automatically before the
            // buttons are disabled.
            if (time <= 10 && !noMoreBetsCalled && UIManager.Instance.m_TakeButton.interactable == false)
            {
                UIManager.Instance.SetAlertTimer();
                if (UIManager.Instance.isBetAccepted == false)
                {
                    Debug.LogError("Auto Bet Placed");
                    UIManager.Instance.OnBetButtonClicked();
                }
                UIManager.Instance.SetButtonInteractable(false);
                noMoreBetsCalled = true;
                // A total below 1 means nothing was staked this round, so the message reports that
                // bet time is over.
                if (BetManager.Instance.GetTotalBetAmount() < 1)
                {
                    UIManager.Instance.m_BottomMessageBox.text = "Bet Time Over.";
                }

                // When both the rebet button and the previous-bet glow are showing, rebet is
                // swapped back to the plain bet button once betting closes.
                if (UIManager.Instance.m_RebetButton.gameObject.activeSelf && UIManager.Instance.PrevGlow.activeSelf)
                {
                    print("Rebet Button is UNSABLE manking it UNActive");
                    UIManager.Instance.m_RebetButton.gameObject.SetActive(false);
                    UIManager.Instance.m_BetButton.gameObject.SetActive(true);
                }
            }
            // Enable/Disable Button
            if (time > 0 && time < 8)
            {
                UIManager.Instance.m_CloseButton.interactable = false;
            }
            else
            {
                UIManager.Instance.m_CloseButton.interactable = true;
            }

            if (time > 5 && time < 59 && !alertTimerResetDone)
            {
                UIManager.Instance.ResetAlertTimer();
                alertTimerResetDone = true;
            }

            // First tick in the 0–5 window: the shuffle duration is set to the remaining time
            // clamped to 1..5. For example, 5 gives 5, 3 gives 3, and 0 gives 1. The win result
            // and win amount are then requested.
            if (time <= 5 && time >= 0)
            {
                // Later ticks in the window return here, which also skips the flag reset and the
                // fill update below.
                if (isWinResultRequested)
                    return;

                isWinResultRequested = true;

                float shuffleDuration = Mathf.Clamp(time, 1f, 5f);
                UIManager.Instance.cardShuffle.totalShuffleDuration = shuffleDuration;
                Debug.Log($"Setting Shuffle Duration to {shuffleDuration} seconds.");

                GetWinNumber(gameId);
                GetWinAmount();

                Debug.LogError("Timer is between 5 and 0");
            }

            // From 59 seconds on, reset all flags
            if (time >= 59)
            {
                UIManager.Instance.m_CloseButton.interactable = true;
                isBlinked = false;
                noMoreBetsCalled = false;
                alertTimerResetDone = false;
                isWinResultRequested = false;
            }

            // Fill amount
            UIManager.Instance.m_TimerFill.fillAmount = currentTime / 60;
        }

        /// <summary>
        /// Switches to the offline countdown: it stops the server countdown and any earlier local
        /// one, then starts counting from startTime.
        /// </summary>
        private void StartLocalTimer(float startTime)
        {
            if (timerCoroutine != null)
            {
                StopCoroutine(timerCoroutine);
                timerCoroutine = null;
            }
            if (localTimerCoroutine != null)
                StopCoroutine(localTimerCoroutine);
            localTimer = startTime;
            localTimerCoroutine = StartCoroutine(LocalTimerCoroutine());
            isUsingLocalTimer = true;
        }

        /// <summary>
        /// Ends offline mode. It restarts the server countdown from the stored currentTime when
        /// none exists; the watchdog then calls GetTimer to correct that value.
        /// </summary>
        private void StopLocalTimer()
        {
            if (localTimerCoroutine != null)
            {
                StopCoroutine(localTimerCoroutine);
                localTimerCoroutine = null;
            }
            isUsingLocalTimer = false;

            // Restart the server-based timer when internet is back
            if (timerCoroutine == null)
            {
                timerCoroutine = StartCoroutine(CountdownTimer());
            }
        }

        /// <summary>
        /// Counts down in scaled seconds, passing the whole-number value to the shared UI update.
        /// When it reaches 0 and is still offline, it calls the close handler and stores
        /// NoInternet=1. A start value of 0 or less skips the loop.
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
                    if (NetworkConnectivity.Instance != null && !NetworkConnectivity.Instance.IsInternetAvailable())
                    {
                        // Internet absent — Go back to lobby UI.
                        UIManager.Instance.OnCloseButtonClicked();
                        PlayerPrefs.SetInt("NoInternet", 1);
                    }
                }
            }
        }

        /// <summary>
        /// Checks connectivity once per second and runs until StartGame replaces it. A missing
        /// NetworkConnectivity instance counts as offline.
        /// </summary>
        private IEnumerator CheckInternetAndTimerContinuity()
        {
            while (true)
            {
                if (NetworkConnectivity.Instance == null || !NetworkConnectivity.Instance.IsInternetAvailable())
                {
                    if (!isUsingLocalTimer)
                    {
                        Debug.Log("⚠️ No Internet. Switching to Local Timer!");
                        // currentTime is whatever the countdown last set, so the local timer
                        // continues from that point.
                        StartLocalTimer(currentTime);
                    }
                }
                else
                {
                    if (isUsingLocalTimer)
                    {
                        Debug.Log("✅ Internet restored. Switching back to Socket Timer.");
                        // Order matters: StopLocalTimer restarts the countdown from the old value,
                        // and when the GetTimer response arrives, ProcessTimeResponse replaces it
                        // if the server disagrees.
                        StopLocalTimer();
                        GetTimer();
                        lastSocketTimerUpdateTime = Time.time;
                    }
                }

                yield return new WaitForSeconds(1f);
            }
        }

        /// <summary>
        /// Runs when the post-decrement time reaches 5: it hides the clear and cancel controls,
        /// resets the circular alert, and empties the fill.
        /// </summary>
        private void HandleFiveSecondTime()
        {
            if (UIManager.Instance != null)
            {
                UIManager.Instance.m_TimerText.text = currentTime.ToString("0"); // optional timer visual
                UIManager.Instance.m_ClearButton.gameObject.SetActive(false);
                UIManager.Instance.CancelSpecificBet.gameObject.SetActive(false);
                UIManager.Instance.ResetAlertTimer(); // Reset Circular Timer
                UIManager.Instance.m_TimerFill.fillAmount = 0;
            }
        }

        /// <summary>
        /// adminId comes from PlayerPrefs; when nothing is stored there, an empty value is sent in
        /// the query.
        /// </summary>
        public void GetHistory(string gameId)
        {
            string adminId = PlayerPrefs.GetString("AdminId");
            string url = $"{m_BaseUrl}/lastfiveresult?adminId={adminId}&gameId={gameId}";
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
        /// Shared GET helper: the callback receives the body only on success. On failure it logs
        /// the error and URL and skips the callback, so the caller's state stays as it was. The
        /// using block disposes the request after the callback returns.
        /// </summary>
        private IEnumerator GetRequest(string url, Action<string> callback)
        {
            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                yield return request.SendWebRequest();
                if (request.result == UnityWebRequest.Result.Success)
                    callback?.Invoke(request.downloadHandler.text);
                else
                {
                    Debug.LogError("GET Error: " + request.error);
                    Debug.LogError("GET Error: " + url);
                }
            }
        }

        /// <summary>
        /// Shared by the history and win-result replies; JsonUtility fills fields by matching
        /// names, and absent ones keep their defaults.
        /// </summary>
        [Serializable]
        public class DrawItem
        {
            public string _id;
            public int drawno;
            public int booster;
            public string color;
            public string type;
            public string andarcardno;
            public string andarcardcolor;
            public string baharcardno;
            public string baharcardcolor;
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
            public float winamount;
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

        [Serializable]
        public class PreviousBetDataResponse
        {
            public bool message;
            public Dictionary<string, List<BetInfo>> data;
        }

        [Serializable]
        public class BetInfo
        {
            public int sumDrawQty;
            public string resultDrawno;
            public int resultBooster;
            public int resultRandomValue;
            public string label;
        }

        /// <summary>
        /// Rebuilds the history panel from "color_drawno" entries, spread over five slots by index
        /// modulo 5, so 7 items fill slots 0–4 and then 0–1. The last array element counts as the
        /// newest. It is saved to PlayerPrefs on every success, but used for the initial card only
        /// once.
        /// </summary>
        private void ProcessGameHistoryResponse(string json)
        {
            DrawHistoryResponse drawResp = JsonUtility.FromJson<DrawHistoryResponse>(json);
            if (drawResp != null && drawResp.success && drawResp.data != null && drawResp.data.Length > 0)
            {
                print("Game History Response: " + json);
                int index = 0;
                GameHistoryHandler.Instance.ClearAllData();

                foreach (var item in drawResp.data)
                {
                    string combined = $"{item.color}_{item.drawno}";
                    GameHistoryHandler.Instance.AddHistoryItem(combined, index % 5); // index % 5 ensures 5 history objects round-robin
                    index++;
                }
                // The initial card comes from history only the first time, and only if the
                // previous-bet data has not already marked a pending bet.
                if (hasSetLatestHistoryReward == false && isPrevBetDataValue == false)
                {
                    hasSetLatestHistoryReward = true;
                    // Set Latest History Reward (should be set once)
                    string historylatestData = $"{drawResp.data[drawResp.data.Length - 1].color}_{drawResp.data[drawResp.data.Length - 1].drawno}";
                    latestHistoryReward = historylatestData;

                    UIManager.Instance.cardShuffle.SetInitialCard(historylatestData);
                }

                // Save to PlayerPrefs
                int lastIndex = drawResp.data.Length - 1;
                latestHistoryData = $"{drawResp.data[lastIndex].color}_{drawResp.data[lastIndex].drawno}";
                PlayerPrefs.SetString(LATEST_HISTORY_KEY, latestHistoryData);
                PlayerPrefs.Save();
                Debug.LogError("Updated Latest History Data: " + latestHistoryData);
            }

            else
            {
                Debug.LogError("Game history response is null or empty.");
            }
        }

        public string GetWinCardType()
        {
            return winCardType;
        }

        public string GetWinColour()
        {
            return winColour;
        }

        /// <summary>
        /// Uses only the first draw item. Colour and type are lowercased; for example, colour "C"
        /// with drawno 12 gives winningValue "c_12". After storing the cards and values, it
        /// schedules the card animation.
        /// </summary>
        private void ProcessWinResultResponse(string json)
        {
            WinResultResponse winResp = JsonUtility.FromJson<WinResultResponse>(json);
            Debug.LogError("WinResponse: " + json);
            if (winResp != null && winResp.success && winResp.data != null && winResp.data.Length > 0)
            {
                winBooster = winResp.data[0].booster;
                string drawNo = winResp.data[0].drawno.ToString();
                string colour = winResp.data[0].color.ToLower();
                string type = winResp.data[0].type.ToLower();

                var drawItem = winResp.data[0];

                string andarCard = drawItem.andarcardcolor.ToLower() + "_" + drawItem.andarcardno;
                string baharCard = drawItem.baharcardcolor.ToLower() + "_" + drawItem.baharcardno;

                m_AndarCard = andarCard;
                m_BaharCard = baharCard;

                Debug.Log("Andar Card = " + andarCard);
                Debug.Log("Bahar Card = " + baharCard);

                // Combine and trigger the animation
                string cardToFlip = $"{colour}_{drawNo}";
                print("🎯 WIN-Card = " + cardToFlip);
                print($"🎯 BOOSTER = {winBooster}");
                winningValue = $"{colour}_{drawNo}";
                winCardType = type;
                winColour = colour;

                // Invoke looks the method up by its string name after 0.5 scaled seconds, so
                // renaming CardAnimation needs this string changed too.
                Invoke("CardAnimation", 0.5f);
            }
            else
            {
                Debug.LogError("Win Number response is null or empty.");
            }
        }

        public void CardAnimation()
        {
            UIManager.Instance.RotateCard();
        }

        public string GetAndarCard() => m_AndarCard;

        public string GetBaharCard() => m_BaharCard;

        /// <summary>
        /// Stores winAmount on success. The first success also asks UIManager to check the earlier
        /// win, which keeps later responses from overwriting the message box text.
        /// </summary>
        private void ProcessWinAmountResponse(string json)
        {
            WinAmountResponse amtResp = JsonUtility.FromJson<WinAmountResponse>(json);
            Debug.LogError("WinAmt : " + json);
            if (amtResp != null && amtResp.success)
            {
                Debug.Log("WIN-AMOUNT = " + amtResp.winamount.ToString());
                winAmount = amtResp.winamount;

                // So that Messege Box Text Does not overwrite the NO Bet Placed Text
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

        /// <summary>
        /// Posts {"id","gameId"} to the take endpoint; the reply is handled in
        /// ProcessSetTakeResponse.
        /// </summary>
        public void SetTake()
        {
            string userId = PlayerPrefs.GetString("UserId");
            string url = m_BaseUrl + m_Take;
            string jsonBody = JsonUtility.ToJson(new TakeRequestBody { id = userId, gameId = gameId });
            StartCoroutine(PostRequest(url, jsonBody, ProcessSetTakeResponse));
        }

        /// <summary>
        /// POST helper: it sends the JSON body as raw UTF-8 with a JSON content type and, like
        /// GetRequest, calls the callback only on success.
        /// </summary>
        private IEnumerator PostRequest(string url, string jsonBody, Action<string> callback)
        {
            using (UnityWebRequest request = new UnityWebRequest(url, "POST"))
            {
                byte[] bodyRaw = new UTF8Encoding().GetBytes(jsonBody);
                request.uploadHandler = new UploadHandlerRaw(bodyRaw);
                request.downloadHandler = new DownloadHandlerBuffer();
                request.SetRequestHeader("Content-Type", "application/json");
                yield return request.SendWebRequest();
                if (request.result == UnityWebRequest.Result.Success)
                    callback?.Invoke(request.downloadHandler.text);
                else
                    Debug.LogError("POST Error: " + request.error);
            }
        }

        /// <summary>
        /// On success it sets playerBalance from updatedBalance (0 when the key is missing),
        /// refreshes PlayerData, zeroes winAmount, unfreezes the timer and resets the first-round
        /// preference. A JSON parse error is caught and logged.
        /// </summary>
        private void ProcessSetTakeResponse(string json)
        {
            Debug.Log("SetTake Response: " + json);
            try
            {
                JObject jsonObj = JObject.Parse(json);
                if (jsonObj["success"]?.Value<bool>() == true)
                {
                    float newBalance = jsonObj["updatedBalance"]?.Value<float>() ?? 0f;
                    playerBalance = newBalance;
                    Debug.Log($"✅ Balance updated: {playerBalance}");
                    PlayerData.Instance.SetPlayerBalance(true);
                    winAmount = 0;
                    isTimerFrozen = false;

                    // Reset First Round Flag
                    PlayerPrefs.SetInt("FirstRoundCompletedFunAB", 0);
                    PlayerPrefs.Save();
                    Debug.Log("🔄 FirstRoundCompletedFunAB reset after Take.");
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

        public void GetUserBalance(Action<float> onBalanceReceived)
        {
            string userId = PlayerPrefs.GetString("UserId");
            StartCoroutine(GetUserPointsBalance(userId, onBalanceReceived));
        }

        /// <summary>
        /// The balance is read as text and parsed. A missing or unparseable value yields 0, and a
        /// failed request also reports 0 to the callback, so callers cannot tell a zero balance
        /// from an error.
        /// </summary>
        public IEnumerator GetUserPointsBalance(string userId, Action<float> onBalanceReceived)
        {
            string url = m_BaseUrl + m_Balance + "?id=" + userId;
            using UnityWebRequest request = UnityWebRequest.Get(url);
            yield return request.SendWebRequest();
            if (request.result == UnityWebRequest.Result.Success)
            {
                var responseJson = JObject.Parse(request.downloadHandler.text);
                float balance = float.TryParse(responseJson["balance"]?.ToString() ?? "0", out float b) ? b : 0;
                Debug.Log("Balance: " + balance);
                onBalanceReceived?.Invoke(balance);
            }
            else
            {
                Debug.LogError("Balance request error: " + request.error);
                onBalanceReceived?.Invoke(0f);
            }
        }

        [Serializable]
        public class SimpleDraw
        {
            public string drawno;
            public float drawqty;
            public float drawtotal;
            public string label;
        }

        /// <summary>
        /// totalBet is sent as a string, and draws are serialized as an array of SimpleDraw
        /// objects.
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
        /// Posts the bet with user and admin ids from PlayerPrefs; the reply is only logged, and
        /// nothing here changes on success.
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

            Debug.LogError("CreateBet POST URL: " + url + " | BODY: " + jsonBody);

            StartCoroutine(PostRequest(url, jsonBody, response =>
            {
                Debug.Log("CreateBet Response: " + response);
            }));
        }

        public string GetWinningNumberValue()
        {
            return winningValue;
        }

        public float GetWinAmountValue()
        {
            return winAmount;
        }

        public int GetBoosterValue()
        {
            return winBooster;
        }

        #endregion APIMethods

        #region Booster

        /// <summary>
        /// Cancels any pending auto-hide first. A booster of 1 or less hides everything at once.
        /// Otherwise it shows text such as "3x", kills running tweens on the rect, and pops it from
        /// zero to the stored scale with OutBack. It hides again after five seconds.
        /// </summary>
        public void ShowBooster(int booster)
        {
            if (m_BoosterObject == null || m_BoosterText == null) return;
            if (boosterCoroutine != null)
            {
                StopCoroutine(boosterCoroutine);
                boosterCoroutine = null;
            }
            // Only show booster if value is higher than 1x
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
            boosterRect.DOScale(boosterScale, BOOSTER_ANIM_TIME)
                .SetEase(Ease.OutBack);
            boosterCoroutine = StartCoroutine(HideBoosterAfterDelay());
        }

        /// <summary>
        /// Stops the pending hide, then shrinks the booster to zero and deactivates it. It restores
        /// the stored scale and clears the text so the next ShowBooster starts clean. An inactive
        /// object returns without animating.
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
                    if (m_BoosterText != null) m_BoosterText.text = string.Empty;
                });
        }

        /// <summary>
        /// The handle is cleared before CloseBooster runs, so CloseBooster does not stop the
        /// coroutine that is calling it.
        /// </summary>
        private IEnumerator HideBoosterAfterDelay()
        {
            yield return new WaitForSeconds(BOOSTER_DISPLAY_TIME);
            boosterCoroutine = null;
            CloseBooster();
        }

        #endregion Booster

        #region PrevBetData

        /// <summary>
        /// Local bets are cleared before the request goes out, so a failed request leaves the board
        /// empty.
        /// </summary>
        public void GetPreviousBetData()
        {
            string userId = PlayerPrefs.GetString("UserId");
            string url = $"{m_BaseUrl}/getBetData?userId={userId}&gameId={gameId}";
            Debug.Log("📡 Requesting Bet Data from: " + url);
            BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
            StartCoroutine(GetRequest(url, ProcessPreviousBetData));
        }

        /// <summary>
        /// Expects "data" to be an object keyed by label, each value an array of bets. It sums
        /// sumDrawQty per label and maps labels to button names, found by GameObject name in
        /// m_BetableButtons. For example, label "5" with bets 10 and 20 puts 30 on FiveTarget. The
        /// first bet seen sets the Andar and Bahar cards.
        /// </summary>
        private void ProcessPreviousBetData(string json)
        {
            try
            {
                Debug.LogError("Previous Bet OK Data: " + json);
                JObject jsonObj = JObject.Parse(json);

                if (jsonObj["success"]?.Value<bool>() != true)
                {
                    Debug.LogWarning("⚠️ 'message' was false in previous bet response.");
                    return;
                }

                JObject dataObj = jsonObj["data"] as JObject;

                // Check for usable result
                if (dataObj == null || !dataObj.HasValues)
                {
                    Debug.LogError("NO DATA ❕ The data array is empty.");

                    // With no previous bets, buttons are re-enabled only if more than 10 seconds
                    // remain, which matches the cutoff in UpdateTimerUI.
                    if (currentTime > 10)
                        UIManager.Instance.SetButtonInteractable(true);

                    isPrevBetDataValue = false;
                    return;
                }

                // A restored bet counts as already accepted, so the 10-second cutoff does not
                // submit it again automatically.
                isPrevBetDataValue = true;
                UIManager.Instance.isBetAccepted = true;
                UIManager.Instance.SetButtonInteractable(false);
                Dictionary<string, string> labelToObjectMap = new Dictionary<string, string>
        {
            { "1", "AceTarget" },
            { "2", "TwoTarget" },
            { "3", "ThreeTarget" },
            { "4", "FourTarget" },
            { "5", "FiveTarget" },
            { "6", "SixTarget" },
            { "7", "SevenTarget" },
             { "7Special", "7Target" },
            { "8", "EightTarget" },
            { "9", "NineTarget" },
            { "10", "TenTarget" },
            { "11", "JackTarget" },
            { "12", "QueenTarget" },
            { "13", "KingTarget" },
            { "f", "ClubTarget" },
            { "c", "DiamondTarget" },
            { "k", "SpadeTarget" },
            { "l", "HeartTarget" },
            { "under", "AndarTarget" },
            { "bahar", "BaharTarget" },
            { "c-l", "DiamondHeartTarget" },
            { "k-f", "SpadeClubTarget" },
            { "1-2-3-4-5-6", "A-6Target" },
            { "8-9-10-11-12-13", "8-KTarget" }
        };

                Dictionary<string, float> labelTotals = new Dictionary<string, float>();
                bool resultCardSet = false;

                foreach (var kvp in dataObj)
                {
                    string label = kvp.Key;
                    JArray betList = kvp.Value as JArray;

                    if (betList == null || betList.Count == 0) continue;

                    float totalQty = 0;

                    foreach (var bet in betList)
                    {
                        var qtyToken = bet["sumDrawQty"];
                        int qty = qtyToken?.Value<int>() ?? 0;
                        totalQty += qty;

                        // Set result card info only once
                        if (!resultCardSet)
                        {
                            string drawno = bet["resultDrawno"]?.ToString();
                            string resultLabel = bet["label"]?.ToString();
                            string resultAndarCardNo = bet["resultAndarCardNo"]?.ToString();
                            string resultAndarCardColor = bet["resultAndarCardColor"]?.ToString();
                            string resultBaharCardNo = bet["resultBaharCardNo"]?.ToString();
                            string resultBaharCardColor = bet["resultBaharCardColor"]?.ToString();
                            Debug.LogError($"🃏 First Bet Result → Drawno: {drawno}, Label: {resultLabel}, Andar: {resultAndarCardColor}_{resultAndarCardNo}, Bahar: {resultBaharCardColor}_{resultBaharCardNo}, ");
                            UIManager.Instance.SetCards(resultAndarCardColor + "_" + resultAndarCardNo, resultBaharCardColor + "_" + resultBaharCardNo);
                            resultCardSet = true;
                        }
                    }

                    if (!labelTotals.ContainsKey(label))
                        labelTotals[label] = 0;

                    labelTotals[label] += totalQty;
                }

                // Set Previous Data
                foreach (var kvp in labelTotals)
                {
                    string label = kvp.Key;
                    float amount = kvp.Value;

                    // Labels with no entry in the map, or with no matching button or BetAmount
                    // component, are skipped and contribute nothing.
                    if (!labelToObjectMap.TryGetValue(label, out string buttonName))
                    {
                        Debug.LogWarning("⚠️ No mapping found for label: " + label);
                        continue;
                    }

                    var targetButton = Array.Find(UIManager.Instance.m_BetableButtons, (Button btn) => btn.name == buttonName);
                    if (targetButton == null)
                    {
                        continue;
                    }

                    BetAmount betAmount = targetButton.GetComponent<BetAmount>();
                    if (betAmount == null)
                    {
                        continue;
                    }

                    // Now Set Previous data
                    BetManager.Instance.SetPreviousBetData(betAmount, amount);
                }

                // Runs after every label amount is applied, so the stored rebet covers the full
                // restored set.
                BetManager.Instance.AddPlayerPrevBet();

                BetManager.Instance.StoreRebet();
            }
            catch (Exception e)
            {
                Debug.LogError("❌ Error parsing previous bet data: " + e.Message);
            }
        }

        #endregion PrevBetData

        #region Check for Window Win Number

        /// <summary>
        /// Starts a two-step chain: the previous win number is cached, then FetchAndCheckWinLabels
        /// fetches the bet data and CheckWinLabel lights the matching glows.
        /// </summary>
        public void CheckPreviousWinNumber()
        {
            string userId = PlayerPrefs.GetString("UserId");

            string url = $"{m_BaseUrl}/getlastwinnumber?userId={userId}&gameId={gameId}";
            Debug.Log("📡 Checking Previous Win Number: " + url);
            StartCoroutine(GetRequest(url, ProcessPreviousWinNumberResponse));
        }

        private void SetPrevWinColour(string colour)
        {
            PrevWinColour = colour;
        }

        private void SetPrevWinNumber(string value)
        {
            PrevWinNumber = value;
        }

        private void SetPrevWinType(string type)
        {
            PrevWinType = type;
        }

        private string GetPrevWinColour() => PrevWinColour;

        private string GetPrevWinNumber() => PrevWinNumber;

        private string GetPrevWinType() => PrevWinType;

        /// <summary>
        /// Reads top-level fields, not a data array. On success it sets the initial shuffle card,
        /// which may override the one set from history depending on arrival order. It caches
        /// colour, number and type, sets the cards, and fetches bet labels.
        /// </summary>
        private void ProcessPreviousWinNumberResponse(string json)
        {
            try
            {
                JObject jsonObj = JObject.Parse(json);

                if (jsonObj["success"]?.Value<bool>() == true)
                {
                    print("Prevoius Win JSON:\n" + json);

                    // Getting all relevant fields
                    string drawNo = jsonObj["drawno"]?.ToString();
                    string colour = jsonObj["color"]?.ToString();           // Important to set WINNING COLOUR
                    string type = jsonObj["type"]?.ToString();
                    string booster = jsonObj["booster"]?.ToString();
                    string random = jsonObj["random"]?.ToString();
                    string andarCardNo = jsonObj["andarcardno"]?.ToString();
                    string andarCardColor = jsonObj["andarcardcolor"]?.ToString();
                    string baharCardNo = jsonObj["baharcardno"]?.ToString();
                    string baharCardColor = jsonObj["baharcardcolor"]?.ToString();

                    string cardToFlip = $"{colour}_{drawNo}";
                    latestHistoryReward = cardToFlip;

                    UIManager.Instance.cardShuffle.SetInitialCard(cardToFlip);

                    SetPrevWinColour(colour);
                    SetPrevWinNumber(drawNo);
                    SetPrevWinType(type);

                    UIManager.Instance.SetCards(andarCardColor + "_" + andarCardNo, baharCardColor + "_" + baharCardNo);
                    FetchAndCheckWinLabels();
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
        /// Calls the same endpoint as GetPreviousBetData, but does not clear bets first and routes
        /// the reply to CheckWinLabel.
        /// </summary>
        private void FetchAndCheckWinLabels()
        {
            string userId = PlayerPrefs.GetString("UserId");

            string url = $"{m_BaseUrl}/getBetData?userId={userId}&gameId={gameId}";
            StartCoroutine(GetRequest(url, CheckWinLabel));
        }

        /// <summary>
        /// A label matches if it equals the cached colour, number or type, is "7Special" when the
        /// number is "7", or is a hyphenated group containing the number or colour. For example,
        /// number "7" with colour "c" matches "7", "7Special", "c" and "c-l". Matches are
        /// case-sensitive, and all glows are turned off before the matches are lit.
        /// </summary>
        public void CheckWinLabel(string json)
        {
            Debug.LogError("🔍 CheckWinLabel Raw Previous Bet JSON:\n" + json);
            try
            {
                JObject jsonObj = JObject.Parse(json);

                if (jsonObj["success"]?.Value<bool>() != true)
                {
                    Debug.LogWarning("⚠️ 'success' was false in CheckWinLabel response.");
                    return;
                }

                JObject dataObj = jsonObj["data"] as JObject;
                if (dataObj == null || !dataObj.HasValues)
                {
                    Debug.LogError("🚫 No data in CheckWinLabel.");
                    return;
                }

                // ✅ Get saved winning info (colour + number) set from ProcessPreviousWinNumberResponse
                string winColour = GetPrevWinColour();
                string winNumber = GetPrevWinNumber();
                string winType = GetPrevWinType();

                // Type may be empty; only colour and number must be present for matching to
                // proceed.
                if (string.IsNullOrEmpty(winColour) || string.IsNullOrEmpty(winNumber))
                {
                    Debug.LogError("❌ WIN colour or number not found.");
                    return;
                }

                Debug.Log("🎯 WIN Colour: " + winColour + " | WIN Number: " + winNumber + " | WIN Type: " + winType);

                List<string> keyList = new List<string>();
                List<string> matchingLabels = new List<string>();

                foreach (var item in dataObj)
                {
                    string key = item.Key;
                    keyList.Add(key);

                    if (key == winColour || key == winNumber || key == winType || (key == "7Special" && winNumber == "7") ||
                        (key.Contains("-") &&
                         (key.Split('-').Contains(winNumber) || key.Split('-').Contains(winColour))))
                    {
                        matchingLabels.Add(key);
                    }
                }

                foreach (GameObject go in UIManager.Instance.glowObjects)
                {
                    go.SetActive(false);
                }

                // ✅ Print matching labels
                Debug.Log("🎯 Matched Labels with WIN Colour or Number or type:");
                foreach (string label in matchingLabels)
                {
                    UIManager.Instance.FilterWinGlow(label);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("❌ Error in CheckWinLabel: " + e.Message);
            }
        }

        #endregion Check for Window Win Number
    }
}
