/*
 * Acts as a single client for an HTTP game backend and runs the round countdown. StartGame sends
 * GET requests for history, winnings, previous bets, the wheel check and the timer. Each reply
 * comes back through GetRequest or PostRequest callbacks, which parse the JSON and push results
 * into UIManager, BetManager, PlayerData and GameHistoryHandler. The server time seeds
 * currentTime, which CountdownTimer lowers once per real second while UpdateTimerUI and
 * HandleTimerUpdate drive the round phases: blink at 15, bet lock at 10, result fetch at 2, coin
 * spin at 0 and a reset to 30. A monitor coroutine switches to a local countdown when connectivity
 * drops and switches back when it returns, and unclaimed winnings can freeze the countdown until
 * SetTake succeeds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;
using TMPro;
using DG.Tweening;

namespace HeadAndTail
{

    public class ApiHandler : MonoBehaviour
    {
        #region Singleton
        /// <summary>
        /// Set in Awake by the first instance, and any later copy destroys itself, so other scripts
        /// reach this component only through Instance.
        /// </summary>
        public static ApiHandler Instance { get; private set; }
        #endregion

        #region Variables
        /// <summary>
        /// Loaded from Resources in Awake, and only its baseUrl is read.
        /// </summary>
        ApiConfig apiConfig;
        /// <summary>
        /// Prefix for every request URL. Awake overwrites it from ApiConfig, so a value set in the
        /// Inspector survives only when the config asset is missing.
        /// </summary>
        public string m_BaseUrl;
        string m_Take = "/take";
        string m_Balance = "/getbalance";
        string m_GetLoadData = "/getloaddata";
        /// <summary>
        /// Written from the server's updatedBalance after a successful take, just before PlayerData
        /// is told to refresh.
        /// </summary>
        [HideInInspector] public float playerBalance;
        /// <summary>
        /// Makes UIManager.CheckPreviousWinnValue run only on the first successful win-amount reply
        /// for the lifetime of this component.
        /// </summary>
        bool isPrevChecked = false;
        /// <summary>
        /// drawno of the latest win result. It is compared with "head" and "tail" to preset the
        /// coin landing.
        /// </summary>
        string winningNumber;
        /// <summary>
        /// Winnings reported by the /win endpoint. A positive value at rollover after the first
        /// round freezes the countdown, and a successful take sets it back to 0.
        /// </summary>
        int winAmount;
        /// <summary>
        /// winnerno from getloaddata, handed to the head/tail animation as its starting face.
        /// </summary>
        string m_WinNumber;
        /// <summary>
        /// Set when getBetData returns bets. It makes the checkwheel reply return early and stops
        /// the history reply from setting hasSetLatestHistoryReward.
        /// </summary>
        bool isPrevBetDataValue=false;
        [HeaderAttribute("No Touch Object")]
        public GameObject m_NoTouchObject;

        /// <summary>
        /// Lets HandleTimerUpdate hide the no-touch blocker only once, on the first countdown tick
        /// after Awake turned it on.
        /// </summary>
        bool hasNoTouchBeenDisabled = false;

        [Space(10)]
        [Header("Exe Type")]
        public bool isExeBuild = false;

        [Header("Booster")]

        public GameObject m_BoosterObject;
        public TMP_Text m_BoosterText;

        /// <summary>
        /// Seconds the booster badge stays visible before HideBoosterAfterDelay closes it.
        /// </summary>
        const float BOOSTER_DISPLAY_TIME = 5f;
        /// <summary>
        /// Duration of both the pop-in and the shrink-out tweens.
        /// </summary>
        const float BOOSTER_ANIM_TIME = 0.3f;

        /// <summary>
        /// Captured from the RectTransform in Awake, so tweens return to the authored size rather
        /// than to a scale of one.
        /// </summary>
        Vector3 boosterScale = Vector3.one;
        RectTransform boosterRect;
        /// <summary>
        /// Pending auto-hide. ShowBooster and CloseBooster stop it before acting, so an older timer
        /// cannot hide a newer badge.
        /// </summary>
        Coroutine boosterCoroutine;
        /// <summary>
        /// Multiplier from the first win-result entry, returned by GetBoosterValue.
        /// </summary>
        int winBooster;

        private int _currentTime;
        private Coroutine countdownCoroutine;
        /// <summary>
        /// Pairs the blink start at 15 with the stop at 10, so each happens once per round.
        /// </summary>
        private bool isBlinked = false;

         /// <summary>
         /// Latches the no-more-bets block so it runs once per round. It is cleared when the timer
         /// reads 29 or more.
         /// </summary>
         bool noMoreBetsCalled = false;

        //offline workings
        private bool isUsingLocalTimer = false;
        /// <summary>
        /// Handle of the offline countdown. StartLocalTimer replaces it and StopLocalTimer clears
        /// it.
        /// </summary>
        private Coroutine localTimerCoroutine = null;
        /// <summary>
        /// Offline seconds remaining, seeded from currentTime when connectivity is lost.
        /// </summary>
        private float localTimer;

        /// <summary>
        /// Stamped with Time.time on every countdown tick and whenever the server countdown is
        /// restored.
        /// </summary>
        private float lastSocketTimerUpdateTime = 0f;
        private float socketUpdateTimeout = 2f;
        /// <summary>
        /// Single handle for the connectivity monitor. StartGame stops the previous monitor before
        /// starting a new one.
        /// </summary>
        private Coroutine internetMonitorCoroutine;

        /// <summary>
        /// Set at rollover when winnings are still unclaimed after the first round. The countdown
        /// exits on its next tick, and a successful take clears the flag.
        /// </summary>
        public bool isTimerFrozen = false;
        /// <summary>
        /// Handle of the running CountdownTimer. ProcessTimeResponse and StopLocalTimer treat null
        /// as "no server countdown" and start one.
        /// </summary>
        private Coroutine timerCoroutine;
        /// <summary>
        /// Seconds left in the round. CountdownTimer lowers it and sets it back to 30 once it drops
        /// below zero.
        /// </summary>
        public float currentTime;
        /// <summary>
        /// Resolved from the selected game name and appended to most request URLs.
        /// </summary>
        public string gameId;
        /// <summary>
        /// Query prefix. The game id is concatenated directly after it.
        /// </summary>
        private string m_Timer = "/gettimer?gameId=";
        bool hasSetLatestHistoryReward = false;
        /// <summary>
        /// drawno of the tenth history entry, also persisted under LATEST_HISTORY_KEY.
        /// </summary>
        public string latestHistoryData;
        const string LATEST_HISTORY_KEY = "LatestHistoryDrawNoFunTarget";
        public int latestHistoryReward = -1;


        #endregion




        #region Helper classes 
        /// <summary>
        /// JSON shape of the gettimer reply. Only time is read, in "minutes:seconds" form.
        /// </summary>
        [Serializable]
        private class TimeApiResponse
        {
            public string time;
            public string gameId;
            public string type;
        }
        /// <summary>
        /// Reply of getBetData. A non-empty data list means the player already has bets in the
        /// current round.
        /// </summary>
        [System.Serializable]
        public class PreviousBetDataResponse
        {
            public bool success;
            public List<BetInfo> data;
        }

        /// <summary>
        /// One bet slot. _id is matched against bet button names, and sumDrawQty is the amount
        /// restored onto that button.
        /// </summary>
        [System.Serializable]
        public class BetInfo
        {
            public string _id;
            public int sumDrawQty;
            /// <summary>
            /// Parsed as an integer to choose which button receives the previous-win glow.
            /// </summary>
            public string resultDrawno;
            public string resultBooster;
        }


        /// <summary>
        /// POST body for /take. JsonUtility turns the field names into JSON keys.
        /// </summary>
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

        /// <summary>
        /// Draw record shared by the history and win-result replies.
        /// </summary>
        [Serializable]
        public class DrawItem
        {
            public string _id;
            public string drawno;
            public string time;
            public int booster;
            /// <summary>
            /// Read separately through JObject in ProcessWinResultResponse, and only logged there.
            /// </summary>
            public int randomvalue;
        }

        [Serializable]
        public class DrawHistoryResponse
        {
            public bool success;
            public DrawItem[] data;
        }

        /// <summary>
        /// Same shape as the history reply, but only data[0] is read.
        /// </summary>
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
        /// One per-button bet line, sent inside CreateBetBody.draws.
        /// </summary>
        [Serializable]
        public class SimpleDraw
        {
            public string drawno;
            public int drawqty;
            public int drawtotal;
        }

        /// <summary>
        /// POST body for /createbet. totalBet is sent as the string the caller passed in.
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
        /// Reply of getloaddata. winnerno seeds the head/tail animation, and the rest is only
        /// logged.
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



        #region Unity Life Cycle
        /// <summary>
        /// The first instance registers itself, shows the no-touch blocker, records the booster's
        /// authored scale and hides it, then reads the base URL. Any later copy destroys its own
        /// GameObject instead.
        /// </summary>
        void Awake()
        {

            if (Instance == null)
            {
               Instance = this;
                // Blocks input until the first countdown tick, when HandleTimerUpdate hides it.
                m_NoTouchObject.SetActive(true);
                if (m_BoosterObject != null)
                    {
                    boosterRect = m_BoosterObject.GetComponent<RectTransform>();
                    boosterScale = boosterRect.localScale;
                    m_BoosterObject.SetActive(false);
                    }
                if (m_BoosterText != null) m_BoosterText.text = string.Empty;
                // The asset must be named ApiConfig inside a Resources folder. If it is absent,
                // Awake returns with m_BaseUrl left as serialized.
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
            /// Load data is fetched only while WheelData.IsSet is false, but StartGame runs in both
            /// cases.
            /// </summary>
            void Start()  //Called once at the beginning of the game.
            {
            if (!WheelData.IsSet)
            {
                GetLoadData();
            }

            StartGame();
        }

        /// <summary>
        /// Resuming stops the countdown, calls OnCloseButtonClicked and reruns StartGame, so a
        /// fresh gettimer reply restarts the countdown. Pausing only logs.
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

                // Clearing the handle matters because ProcessTimeResponse restarts the countdown
                // when timerCoroutine is null, even if the server time equals currentTime.
                if (timerCoroutine != null) StopCoroutine(timerCoroutine);
                timerCoroutine = null;

                UIManager.Instance.OnCloseButtonClicked();
                StartGame();
            }
        }
        /// <summary>
        /// Gaining focus repeats the resume refresh, and losing focus only logs.
        /// </summary>
        void OnApplicationFocus(bool hasFocus)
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

        /// <summary>
        /// Each call stops the earlier continuity monitor before starting a new one, so pause,
        /// resume and focus events leave only one running.
        /// </summary>
        public void StartGame()
        {
            if (internetMonitorCoroutine != null) StopCoroutine(internetMonitorCoroutine);
            internetMonitorCoroutine = StartCoroutine(CheckInternetAndTimerContinuity());

            // When no game was chosen, the default "None" is passed to GameDataManager.GetGameId
            // as it is.
            string selectedGame = PlayerPrefs.GetString("SelectedGame", "None");
            gameId = SELSAVIO.GameDataManager.GetGameId(selectedGame);
            Debug.Log("🎯 Game ID for Fun Target: " + gameId);

            // The following requests are sent together and their replies arrive in any order. The
            // checkwheel reply depends on whether the getBetData reply has already set
            // isPrevBetDataValue.
            PlayerData.Instance.SetPlayerBalance(false);
            GetHistory(gameId);
            GetWinAmount();
            GetPreviousBetData();
            CheckWheelRandom();

            // The timer is requested last. Its reply starts the countdown or keeps the running
            // one.
            GetTimer();
        }
        /// <summary>
        /// Builds the getloaddata query by concatenating the selected game id with the saved user
        /// and admin ids. The reply goes to ProcessGetLoadDataResponse.
        /// </summary>
        public void GetLoadData()
        {
            string selectedGame = PlayerPrefs.GetString("SelectedGame", "None");
            gameId = SELSAVIO.GameDataManager.GetGameId(selectedGame);
            string userId = PlayerPrefs.GetString("UserId");
            string adminId = PlayerPrefs.GetString("AdminId");

            string url = m_BaseUrl + m_GetLoadData + "?id=" + userId + "&gameId=" + gameId + "&adminId=" + adminId;

            StartCoroutine(GetRequest(url, ProcessGetLoadDataResponse));
        }

        /// <summary>
        /// Only a reply with success true reaches the animation. Failed replies and parse
        /// exceptions are logged and leave m_WinNumber unchanged.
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
                    m_WinNumber = response.winnerno;

                    if (response.draws != null)
                    {
                        foreach (var draw in response.draws)
                        {
                            Debug.Log($"🎯 Draw -> drawno: {draw.drawno}, drawqty: {draw.drawqty}, drawtotal: {draw.drawtotal}, label: {draw.label}");
                        }
                    }

                    UIManager.Instance.headTailAnim.SetInitialAnim(m_WinNumber);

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
        /// Uses the gameId already resolved by StartGame or GetLoadData, so calling it before
        /// either leaves the id part empty.
        /// </summary>
        public void GetTimer()
        {
            string url = m_BaseUrl + m_Timer + gameId;
            StartCoroutine(GetRequest(url, ProcessTimeResponse));
        }

        /// <summary>
        /// Accepts only "m:s" strings. For example, "0:25" becomes 25 seconds. If the parsed value
        /// equals the current value and a countdown is running, it is left running so it does not
        /// drift or restart mid-second. Any other format is logged and ignored.
        /// </summary>
        private void ProcessTimeResponse(string json)
        {
            try
            {
                TimeApiResponse response = JsonUtility.FromJson<TimeApiResponse>(json);

                if (response != null && !string.IsNullOrEmpty(response.time))
                {
                    string[] timeParts = response.time.Split(':');
                    if (timeParts.Length == 2 &&
                        int.TryParse(timeParts[0], out int minutes) &&
                        int.TryParse(timeParts[1], out int seconds))
                    {
                        float newTime = minutes * 60 + seconds;
                        // A restart happens when the value differs or no countdown exists, for
                        // example after a resume cleared the handle.
                        if (newTime != currentTime || timerCoroutine == null)
                        {
                            currentTime = newTime;

                            if (timerCoroutine != null)
                            {
                                // Stopping before starting leaves exactly one coroutine lowering
                                // currentTime.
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
            catch (Exception e)
            {
                Debug.LogError("❌ JSON Parse Error in ProcessTimeResponse: " + e.Message);
            }
        }

        /// <summary>
        /// Each pass shows and handles the current value, waits one second, then decrements it, so
        /// a round starting at 30 shows 30 down to 0. From 0 the value becomes −1 and the rollover
        /// branch runs, normally resetting to 30.
        /// </summary>
        private IEnumerator CountdownTimer()
        {
            while (true)
            {
                UpdateTimerUI(currentTime);
                HandleTimerUpdate(currentTime);

                // The realtime wait keeps Time.timeScale from slowing or pausing the countdown.
                yield return new WaitForSecondsRealtime(1f);

                currentTime--;

                // Checked right after the wait, so setting isTimerFrozen stops the countdown
                // within about a second.
                if (isTimerFrozen)
                {
                    yield break;
                }

                if (currentTime < 0)
                {
                    // The flag persists in PlayerPrefs across sessions. It becomes 1 after a round
                    // ends with winnings and returns to 0 after a successful take.
                    bool firstRoundDone = PlayerPrefs.GetInt("FirstRoundCompletedFunTarget", 0) == 1;

                    if (firstRoundDone)
                    {
                        // With the flag already set, unclaimed winnings stop the countdown at 0
                        // and prompt the player to take them.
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
                        }
                    }
                    else
                    {
                        // The first rollover with winnings only records the flag and continues.
                        // The freeze applies at the next rollover if the winnings remain
                        // unclaimed.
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

                    // New round length. HandleTimerUpdate sees 30 on the next pass and re-arms its
                    // per-round flags.
                    currentTime = 30;
                }



            }
        }

        /// <summary>
        /// Called on each server countdown tick after the display update. At 0 it hands off to
        /// HandleZeroTime to spin, and on the first tick it hides the no-touch blocker.
        /// </summary>
        void HandleTimerUpdate(float time)
        {
            lastSocketTimerUpdateTime = Time.time;

            // While the local timer owns the countdown, only the timestamp above is updated.
            if (isUsingLocalTimer) return;

            // Timer reached 0 and socket update still valid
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
        /// Runs every threshold-driven UI action for one tick and is shared by the server and local
        /// countdowns. Exact comparisons like time == 15 work because both counters start from
        /// whole numbers and move in whole steps.
        /// </summary>
        void UpdateTimerUI(float time)
        {
            if (UIManager.Instance != null)
            {
                string displayText = time.ToString("0");

                // Text is written only when it changes, except that 0 is always forced onto the
                // display.
                if (UIManager.Instance.m_TimerText.text != displayText)
                {
                    UIManager.Instance.m_TimerText.text = displayText;
                }
                else if (time == 0)
                {
                    UIManager.Instance.m_TimerText.text = "0";
                }
            }

            //Sound 
           if (UIManager.Instance.isWinAnimCompleted)
        {
            if (SoundManager.Instance != null) SoundManager.Instance.PlayTimerSound();
        }
        else
        {
            SoundManager.Instance.PlayTimerSound();
        }

            // Win indicating animation 
            if (time == 15 && isBlinked == false)
            {
                UIManager.Instance.StartTimerBlink();
                isBlinked = true;
            }

            // At 10 the blink stops. If the previous win was claimed, its bet glow is stopped too,
            // along with the pin animation on non-exe builds.
            if (time == 10 && isBlinked == true)
            {
                UIManager.Instance.StopTimerBlink();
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
                     

            //No more Bets call
            if (time <= 10 && noMoreBetsCalled==false)
            {
                if (!UIManager.Instance.m_TakeButton.interactable)
                {
                    
                    print("No Autoo Called");
                    UIManager.Instance.m_RebetButton.interactable = false;
                    UIManager.Instance.GlowPrev(false);
                    if (!UIManager.Instance.isBetAccepted)
                    {
                        Debug.LogError("Auto Bet Placed");
                        UIManager.Instance.OnBetButtonClicked();
                    }
                   

                    UIManager.Instance.SetButtonInteractable(false);
                    noMoreBetsCalled = true;

                    // A total below 1 means nothing was staked, so the message reports that
                    // betting has closed.
                    if (BetManager.Instance.GetTotalBetAmount() < 1)
                    {
                        UIManager.Instance.m_BottomMessageBox.text = "Bet Time Over.";
                    }
                    
                }
            }

            //no more betting
            if (time > 0f && time < 8f)
            {
                UIManager.Instance.m_CloseButton.interactable = false;
            }
            else
            {
                UIManager.Instance.m_CloseButton.interactable = true;
            }

            // Fetched two seconds early so presetLandOnHead and the winnings are set before
            // HandleZeroTime spins at 0.
            if (time==2)
            {
                GetWinNumber(gameId);
                GetWinAmount();
            }

            // Flags the win animation one tick before the spin.
            if (time==1)
            {
                UIManager.Instance.isWinAnimStarted = true;
            }

            //Timer Reset 
            if (time>=29f)
            {
                Debug.Log("🔁 Timer reset detected. Resetting flags for new round..........");
                isBlinked = false;
                noMoreBetsCalled = false;
            }
        }

        #endregion

        #region Countdown Timer

        /// <summary>
        /// Stops the server countdown so only one coroutine drives the timer UI, then counts
        /// locally from startTime. isUsingLocalTimer keeps the monitor from starting it again.
        /// </summary>
        void StartLocalTimer(float startTime)
        {
            if (timerCoroutine != null)
            {
                StopCoroutine(timerCoroutine); // ⛔ Stop socket timer
                timerCoroutine = null;
            }

            if (localTimerCoroutine != null)
                StopCoroutine(localTimerCoroutine);

            localTimer = startTime;
            localTimerCoroutine = StartCoroutine(LocalTimerCoroutine());
            isUsingLocalTimer = true;
        }

        /// <summary>
        /// Restarts CountdownTimer from the currentTime held when it was stopped. The monitor calls
        /// GetTimer right afterwards to resynchronise.
        /// </summary>
        void StopLocalTimer()
        {

            if (localTimerCoroutine != null)
            {
                StopCoroutine(localTimerCoroutine);
                localTimerCoroutine = null;
            }

            isUsingLocalTimer = false;

            // ✅ Restart socket timer after local stops
            if (timerCoroutine == null)
                timerCoroutine = StartCoroutine(CountdownTimer());
        }

        /// <summary>
        /// Calls UpdateTimerUI each second, so offline rounds still fire the same thresholds,
        /// including the requests at 2. A start value of 0 or below skips the loop. Otherwise, with
        /// a start of 3, it shows 3, 2 and 1, and the value then reaches 0 without being shown.
        /// </summary>
        IEnumerator LocalTimerCoroutine()
        {
            while (localTimer > 0)
            {
                UpdateTimerUI((int)localTimer);
                yield return new WaitForSeconds(1f);
                localTimer--;
                Debug.Log("Local Timer: " + localTimer);
                // At 0, a connection that is still missing closes the game view and records
                // NoInternet = 1 in PlayerPrefs.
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
        /// Polls once a second, and a missing NetworkConnectivity instance counts as offline. Loss
        /// starts the local timer once from currentTime. On recovery it stops the local timer,
        /// restarts the server countdown and requests fresh time.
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
                        StartLocalTimer(currentTime);
                    }
                }
                else
                {
                    if (isUsingLocalTimer)
                    {
                        Debug.Log("✅ Internet restored. Switching back to Socket Timer.");
                        StopLocalTimer();
                        GetTimer();
                        lastSocketTimerUpdateTime = Time.time;
                    }
                }

                yield return new WaitForSeconds(1f);
            }
        }


        #endregion

       
        #region Timer Zero Start Animation + Win number start
        /// <summary>
        /// Shows 0 and starts the spin. The landing face comes from presetLandOnHead, which was set
        /// by the win-result reply at 2.
        /// </summary>
        void HandleZeroTime()
        {

            if (UIManager.Instance != null)
            {
                UIManager.Instance.m_TimerText.text = "0";

                UIManager.Instance.RotateWheel();
            }
        }
        #endregion

        #region Game & Win History
        /// <summary>
        /// The reply replaces the whole history list through ProcessGameHistoryResponse.
        /// </summary>
        public void GetHistory(string gameId)
        {
            string adminId = PlayerPrefs.GetString("AdminId");
            string url = m_BaseUrl + "/lastresults?adminId=" + adminId + "&gameId=" + gameId;
            StartCoroutine(GetRequest(url, ProcessGameHistoryResponse));
        }


        /// <summary>
        /// Called at 2 seconds. The reply sets the win number, the booster and the coin preset.
        /// </summary>
        public void GetWinNumber(string gameId)
        {
            string adminId = PlayerPrefs.GetString("AdminId");
            string url = m_BaseUrl + "/winresult?adminId=" + adminId + "&gameId=" + gameId;
            StartCoroutine(GetRequest(url, ProcessWinResultResponse));
        }

        /// <summary>
        /// Called from StartGame and again at 2 seconds. The reply updates winAmount.
        /// </summary>
        public void GetWinAmount()
        {
            string id = PlayerPrefs.GetString("UserId");
            string url = m_BaseUrl + "/win?id=" + id + "&gameId=" + gameId;
            StartCoroutine(GetRequest(url, ProcessWinAmountResponse));
        }

        /// <summary>
        /// Shared GET helper. On success it passes the body text to the callback. On any failure it
        /// logs and never calls the callback, so callers keep their previous state. The request is
        /// disposed when the using block ends.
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
                    Debug.LogError("GET Error: " + request.error + " URL: " + url);
                }
            }
        }

        /// <summary>
        /// A successful, non-empty reply clears the history and re-adds every entry in server
        /// order. An empty or failed reply is logged, and the existing list is kept.
        /// </summary>
        void ProcessGameHistoryResponse(string json)
        {
            DrawHistoryResponse response = JsonUtility.FromJson<DrawHistoryResponse>(json);
            print("....Game History Response: " + json);
            if (response != null && response.success && response.data != null && response.data.Length > 0)
            {
                GameHistoryHandler.Instance.ClearAllData();
                foreach (var item in response.data)
                {
                    GameHistoryHandler.Instance.AddHistoryItem(item.drawno, item.time);
                    print("History Item: " + item.drawno + " History Time" + item.time);
                }

                // Set once, and only while no previous bet has been found.
                if (!hasSetLatestHistoryReward && !isPrevBetDataValue)
                {
                    hasSetLatestHistoryReward = true;
                }

                // Index 9 is the tenth entry in the server's order. Its drawno is saved to
                // PlayerPrefs immediately.
                latestHistoryData = response.data[9].drawno;
                PlayerPrefs.SetString(LATEST_HISTORY_KEY, latestHistoryData);



                PlayerPrefs.Save();
            }
            else
            {
                Debug.LogError("Game history response is null or empty.");
            }
        }

        /// <summary>
        /// Parses the reply twice. JObject reads data[0].randomvalue only for logging, and
        /// JsonUtility then fills WinResultResponse. The comparison is case-sensitive: "head" sets
        /// presetLandOnHead true, "tail" sets it false, and any other value leaves it as it was.
        /// </summary>
        void ProcessWinResultResponse(string json)
        {
            print(".............");
            print("Win Result Response: " + json);


            // Directly parse randomValues
            try
            {
                var root = JObject.Parse(json);
                var dataToken = root["data"];
                int randomVal = -1;

                if (dataToken != null && dataToken.Type == JTokenType.Array && dataToken.HasValues)
                {
                    // The null-conditional chain yields −1 instead of throwing when the first
                    // entry or its key is missing.
                    randomVal = dataToken[0]?["randomvalue"]?.Value<int>() ?? -1;
                }
                Debug.Log($"randomValues = {randomVal}");
            }
            catch (Exception e)
            {
                Debug.LogError("❌ Failed to parse randomValues: " + e.Message);
            }

            WinResultResponse response = JsonUtility.FromJson<WinResultResponse>(json);
            if (response != null && response.success && response.data != null && response.data.Length > 0)
            {

                // Stored for GetBoosterValue only. The badge is not shown from here.
                winBooster = response.data[0].booster;

                var firstEntry = response.data[0];
                string drawNo = firstEntry.drawno;
                int booster = firstEntry.booster;

                Debug.Log("WIN-NUMBER = " + drawNo);
                Debug.Log("BOOSTER = " + booster);


                winningNumber = drawNo;

                Debug.LogError(".....Winning Number: " + winningNumber);
                
                if (winningNumber=="head")
                {
                    Debug.LogError(".....Land on Head");
                    UIManager.Instance.headTailAnim.presetLandOnHead = true;

                }

                else if (winningNumber == "tail")
                {
                    Debug.LogError(".....Land on Tail");
                    UIManager.Instance.headTailAnim.presetLandOnHead = false;
                }
            }
            else
            {
                Debug.LogError("Win Number response is null or empty.");
            }
        }


        /// <summary>
        /// A successful reply overwrites winAmount. Only the first one also triggers
        /// UIManager.CheckPreviousWinnValue.
        /// </summary>
        void ProcessWinAmountResponse(string json)
        {
            WinAmountResponse response = JsonUtility.FromJson<WinAmountResponse>(json);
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
        #endregion

        #region Player Timer
        /// <summary>
        /// Posts the saved user id and the current gameId to /take. The reply credits the winnings.
        /// </summary>
        public void SetTake()
        {
            string id = PlayerPrefs.GetString("UserId");

            string url = m_BaseUrl + m_Take;

            string jsonData = JsonUtility.ToJson(new TakeRequestBody
            {
                id = id,
                gameId = gameId
            });


            StartCoroutine(PostRequest(url, jsonData, ProcessSetTakeResponse));
        }

        /// <summary>
        /// Sends jsonBody as UTF-8 with a JSON content type. The callback runs only on success, and
        /// failures are logged without a callback.
        /// </summary>
        IEnumerator PostRequest(string url, string jsonBody, Action<string> callback)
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
        #endregion

        #region Player Balance
        /// <summary>
        /// On success the balance becomes updatedBalance, or 0 if that key is missing. Winnings are
        /// cleared, the freeze flag is lowered and the first-round flag is reset. Only the flag is
        /// lowered here, so a new countdown comes from ProcessTimeResponse or StopLocalTimer.
        /// </summary>
        private void ProcessSetTakeResponse(string json)
        {
            try
            {
                JObject responseObject = JObject.Parse(json);
                if (responseObject["success"]?.Value<bool>() == true)
                {
                    float newBalance = responseObject["updatedBalance"]?.Value<float>() ?? 0f;

                    playerBalance = newBalance;
                        PlayerData.Instance.SetPlayerBalance(true);
                        winAmount = 0;
                        isTimerFrozen = false; // 🔓 Unfreeze timer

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

        /// <summary>
        /// The reply goes to ProcessCheckWheelResponse, which acts only when no previous bet has
        /// been seen.
        /// </summary>
        public void CheckWheelRandom()
        {
           
            string adminId = PlayerPrefs.GetString("AdminId");

            string url = m_BaseUrl + "/checkwheel?adminId=" + adminId + "&gameId=" + gameId;

            StartCoroutine(GetRequest(url, ProcessCheckWheelResponse));
        }

        /// <summary>
        /// Because StartGame sends getBetData first, the early return applies only when that reply
        /// has already arrived. A missing random key returns silently, and parse errors are logged.
        /// </summary>
        private void ProcessCheckWheelResponse(string json)
        {
            // Skip if previous bet data exists
            if (isPrevBetDataValue)
            {
                Debug.LogError("❌ Previous Bet Data is present. Skipping CheckWheel.");
                return;
            }

            try
            {
                // Parse the JSON response
                JObject responseObject = JObject.Parse(json);
                var randomToken = responseObject["random"];
                if (randomToken == null)
                {
                    return;
                }

                int prevRandom = randomToken.Value<int>();
            }
            catch (Exception e)
            {
                Debug.LogError("❌ Error parsing CheckWheel response: " + e.Message);
            }
        }


        /// <summary>
        /// The reply is only logged, showing −1 when the random key is absent.
        /// </summary>
        public void CheckPreviousRandomNumber()
        {
            string userId = PlayerPrefs.GetString("UserId");
            string url = m_BaseUrl + "/getlastwinnumber?userId=" + userId + "&gameId=" + gameId;

            StartCoroutine(GetRequest(url, ProcessPreviousRandomNumberResponse));
        }
        
        private void ProcessPreviousRandomNumberResponse(string json)
        {
            try
            {
                // Parse the JSON response
                JObject responseObject = JObject.Parse(json);
                var isSuccess = responseObject["success"]?.Value<bool>() ?? false;

                if (isSuccess)
                {
                    var randomToken = responseObject["random"];
                    int prevRnd = randomToken?.Value<int>() ?? -1;
                    Debug.LogError($"✅ Prev Random: {prevRnd}");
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

        // get balance from server 
        public void GetUserBalance(Action<float> onBalanceReceived)
        {
            // Reads the saved UserId and delegates to the coroutine, which always invokes the
            // callback once.
            string userId = PlayerPrefs.GetString("UserId");
            StartCoroutine(GetUserPointsBalance(userId, onBalanceReceived));
        }

        /// <summary>
        /// The callback gets the parsed balance, or 0 on transport failure or an unparseable value.
        /// For example, {"balance":"120.5"} gives 120.5 and {"balance":"abc"} gives 0.
        /// </summary>
        public IEnumerator GetUserPointsBalance(string userId, Action<float> onBalanceReceived)
        {
            string url = m_BaseUrl + m_Balance + "?id=" + userId;
            UnityWebRequest request = UnityWebRequest.Get(url);
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                float balance = 0f;
                try
                {
                    var response = JObject.Parse(request.downloadHandler.text);
                    balance = float.TryParse(response["balance"]?.ToString() ?? "0", out float res) ? res : 0f;
                }
                catch (Exception e)
                {
                    Debug.LogError("Balance parse error: " + e.Message);
                }
                onBalanceReceived?.Invoke(balance);
            }
            else
            {
                Debug.LogError("Balance request error: " + request.error);
                onBalanceReceived?.Invoke(0f);
            }
        }
        #endregion

        #region Get Random 

        // Called from UIManager to place the bet on the server
        public void CreateBet(string totalBet, List<SimpleDraw> draws)
        {
            // The body combines the saved user and admin ids with the current gameId. The reply is
            // only logged, and failures surface through PostRequest's log.
            var body = new CreateBetBody
            {
                userId = PlayerPrefs.GetString("UserId"),
                adminId = PlayerPrefs.GetString("AdminId"),
                gameId = gameId,
                totalBet = totalBet,
                draws = draws
            };

            string json = JsonUtility.ToJson(body);
            string url = m_BaseUrl + "/createbet";
            Debug.LogError($"CreateBet POST URL: {url} | BODY: {json}");
            StartCoroutine(PostRequest(url, json, response => {
                Debug.Log("CreateBet Response: " + response);
            }));
        }
        #endregion

        #region Booster
        /// <summary>
        /// Returns the last win-result drawno. It is null until the first reply arrives.
        /// </summary>
        public string GetWinningNumberValue()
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

        /// <summary>
        /// Needs both references, because boosterRect is set in Awake only when the object exists.
        /// A value of 1 or less hides the badge at once. Otherwise 3 shows "3x", pops from zero
        /// scale with OutBack and hides after BOOSTER_DISPLAY_TIME.
        /// </summary>
        public void ShowBooster(int booster)
        {
            if (m_BoosterObject == null || m_BoosterText == null) return;

            // Cancels an earlier auto-hide so a new badge gets its full display time.
            if (boosterCoroutine != null) { StopCoroutine(boosterCoroutine); boosterCoroutine = null; }

            if (booster <= 1)
            {
                // Killing running tweens keeps an unfinished pop or shrink from overriding this
                // state.
                boosterRect.DOKill();
                m_BoosterObject.SetActive(false);
                m_BoosterText.text = string.Empty;
                return;
            }

            m_BoosterText.text = booster + "x";
            boosterRect.DOKill();
            boosterRect.localScale = Vector3.zero;
            m_BoosterObject.SetActive(true);
            boosterRect.DOScale(boosterScale, BOOSTER_ANIM_TIME).SetEase(Ease.OutBack);
            boosterCoroutine = StartCoroutine(HideBoosterAfterDelay());
        }
        /// <summary>Shrink-hides Booster UI — safe to call externally.</summary>
        public void CloseBooster()
        {
            if (boosterCoroutine != null) { StopCoroutine(boosterCoroutine); boosterCoroutine = null; }
            // Does nothing when the badge is already inactive. After the shrink it restores
            // boosterScale and clears the text.
            if (m_BoosterObject == null || !m_BoosterObject.activeSelf) return;
            boosterRect.DOKill();
            boosterRect.DOScale(Vector3.zero, BOOSTER_ANIM_TIME).SetEase(Ease.InBack).OnComplete(() => {
                m_BoosterObject.SetActive(false);
                boosterRect.localScale = boosterScale;
                if (m_BoosterText != null) m_BoosterText.text = string.Empty;
            });
        }

        /// <summary>
        /// Clears the handle before CloseBooster runs, so CloseBooster does not stop the very
        /// coroutine that is calling it.
        /// </summary>
        IEnumerator HideBoosterAfterDelay()
        {
            yield return new WaitForSeconds(BOOSTER_DISPLAY_TIME);
            boosterCoroutine = null;
            CloseBooster();
        }
        #endregion

        #region Get Data for load

        /// <summary>
        /// Asks the server for bets this user already placed in the current game. The reply goes to
        /// ProcessPreviousBetData.
        /// </summary>
        public void GetPreviousBetData()
        {
            string userId = PlayerPrefs.GetString("UserId");
            string url = m_BaseUrl + "/getBetData?userId=" + userId + "&gameId=" + gameId;
            Debug.Log("📡 Requesting Bet Data from: " + url);
            StartCoroutine(GetRequest(url, ProcessPreviousBetData));
        }

        /// <summary>
        /// With bets present, it locks betting, marks them accepted and clears the board. It then
        /// glows the previous result when it is an integer and restores each amount onto the button
        /// whose name equals _id. Finally BetManager adds the restored bets and stores them for
        /// rebet.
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
                        Debug.LogError("....Prev Bet Ok ..... Raw Previous Bet Data: " + json); // ✅ Print raw response

                        // Clears the board first so restored amounts replace the current bets
                        // instead of stacking on them.
                        BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
                        var firstBet = response.data[0];

                        Debug.Log("✅ First resultDrawno: " + firstBet.resultDrawno + ", resultBooster: " + firstBet.resultBooster);
                        Debug.LogError("✅ latestHistoryData number " + latestHistoryData);

                            if (!string.IsNullOrEmpty(firstBet.resultDrawno))
                            {
                                if (int.TryParse(firstBet.resultDrawno, out int drawNo))
                                {
                                    UIManager.Instance.SetPreviousWinGlow(drawNo);
                                }
                                else
                                {
                                Debug.LogError("resultDrawno is not a valid integer. Skipping SetPreviousWinGlow.");
                                }
                            }

                        foreach (BetInfo bet in response.data)
                        {
                            // Array.Find returns null when no button name matches, and that bet is
                            // then logged and skipped.
                            Button matchingButton = Array.Find(UIManager.Instance.m_BetableButtons, btn => btn.name == bet._id);
                            if (matchingButton != null)
                            {
                                BetAmount betAmount = matchingButton.GetComponent<BetAmount>();
                                if (betAmount != null)
                                {
                                    BetManager.Instance.SetPreviousBetData(betAmount, bet.sumDrawQty);
                                }
                                else
                                {
                                    Debug.LogWarning("⚠️ Button '" + matchingButton.name + "' does not have a BetAmount component.");
                                }
                            }
                            else
                            {
                                Debug.LogWarning("⚠️ No Button found for ID: " + bet._id + " in m_BetableButtons.");
                            }
                        }

                        BetManager.Instance.AddPlayerPrevBet();
                        BetManager.Instance.StoreRebet();
                    }
                    else
                    {
                        Debug.LogError("NO DATA ❕ The data array is empty.");
                        // Above 10 seconds betting is still open. At 10 or below, UpdateTimerUI
                        // has already locked it, so the buttons stay disabled.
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
            catch (Exception e)
            {
                Debug.LogError("❌ Error parsing previous bet data: " + e.Message);
            }
        }
        #endregion
    }




}
