/*
 * Drives the screen for a heads-or-tails betting round. It wires the on-screen buttons and
 * keyboard shortcuts, shows bet and win totals and prompts, and runs the blinking glows, pins and
 * count animations as coroutines. Betting itself goes to BetManager, round and win state to
 * ApiHandler, and sounds to SoundManager. The flags isWinValueClaimed, isNoRotation and
 * isBetAccepted carry state between calls: a win that has not been taken keeps Take enabled, skips
 * the next wheel spin and changes what Take re-enables afterwards. Other scripts reach it through
 * the static Instance set in Awake.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace HeadAndTail
{
    /// <summary>
    /// Singleton MonoBehaviour. Its public methods are called from outside to move the UI through a
    /// round: win shown, take, bet, spin and timer blink.
    /// </summary>
    public class UIManager : MonoBehaviour
    {
        public HistoryBase historyPrefab;

        public TextMeshProUGUI m_TotalBetPlaced;
        public TextMeshProUGUI m_TotalWinAmount;
        /// <summary>
        /// Last win value read from ApiHandler in SetTotalWinAmountValue, kept as a float for
        /// display.
        /// </summary>
        private float winAmount;
        public HeadAndTailAnim headTailAnim;
        public TextMeshProUGUI m_TimerText;
        public TextMeshProUGUI m_BottomMessageBox;

        public Button m_RebetButton;
        public Button m_TakeButton;
        public Button m_BetButton;
        public Button m_DoubleButton;
        public Button m_ClearButton;
        public Button m_CloseButton;
        public Button CancelSpecificBet;
        public GameObject m_NotEnoughCoins;

        [Header("Pin Objects")]
        public GameObject DefaultPin;
        public GameObject RedPin;


        public GameObject TimerGlow;
        public GameObject BetOkGlow;
        public GameObject CancelGlow;
        public GameObject PrevGlow;
        public GameObject TakeGlow;
        /// <summary>
        /// Coroutines started by StartSpriteChange. They stay here until StopSpriteChange stops all
        /// of them and clears the list.
        /// </summary>
        private List<Coroutine> activeSpriteCoroutines = new List<Coroutine>();
        /// <summary>
        /// Half-period of the timer blink: each toggle waits 0.3 s, so a full on/off cycle takes
        /// 0.6 s.
        /// </summary>
        private float blinkInterval = 0.3f;
        private Image betOkImage;
        private Image prevGlowImage;
        private Image takeGlowImage;
        /// <summary>
        /// Maps each glow Image to its running LoopGlow. The key check in HandleGlow stops a
        /// repeated GlowX(true) from starting a second loop on the same image.
        /// </summary>
        private Dictionary<Image, Coroutine> activeGlows = new();
        private Coroutine glowCoroutine;

        public Button[] m_BetableButtons;
        public Button[] m_CoinsButtons;

        /// <summary>
        /// Null means the timer is not blinking. StartTimerBlink and StopTimerBlink both test it,
        /// so repeated calls do nothing.
        /// </summary>
        private Coroutine timerBlinkCoroutine;
        /// <summary>
        /// When true, the timer blink also toggles the timer text and m_TimerZeor, and stopping the
        /// blink makes both visible again.
        /// </summary>
        public bool isExeTimer = false;
        public GameObject m_TimerZeor;

        public bool isWinAnimStarted = false;
        public bool isFullBhav = false;
        //hold close button properties/////////////
        private float closeHoldTimer = 0f;
        /// <summary>
        /// Seconds the pointer must stay pressed on the close button before OnCloseButtonClicked
        /// runs.
        /// </summary>
        private const float closeHoldDuration = 0.5f;


        /// <summary>
        /// False while a win is waiting to be taken. RotateWheel reads it to skip the spin, and
        /// Take, SetTotalWinAmountValue and CheckPreviousWinnValue set it.
        /// </summary>
        [HideInInspector] public bool isWinValueClaimed = true;
        /// <summary>
        /// Cleared by RotateWheel when a spin starts.
        /// </summary>
        public bool isWinAnimCompleted = true;

        public GameObject m_TailBetGlow;
        public GameObject m_HeadBetGlow;
        public Button m_ResultPanel;
        public Button m_ResultClose;
        public GameObject m_ResultObject;

        /// <summary>
        /// Set by RotateWheel when a spin was skipped. OnTakeButtonClicked then enables Rebet
        /// without lighting its glow.
        /// </summary>
        public bool isNoRotation = false;
        /// <summary>
        /// True once StartSpriteChange has run. StopBetWinGlow only stops the sprite coroutines
        /// while it is set.
        /// </summary>
        public bool isWinSpriteChanged = false;
        public static UIManager Instance { get; private set; }

        /// <summary>
        /// Running red-pin blink. StartPinAnimation replaces it and StopPinAnimation clears it.
        /// </summary>
        private Coroutine pinCoroutine;
        /// <summary>
        /// Set by Bet OK, and cleared by Take and Rebet.
        /// </summary>
        [HideInInspector] public bool isBetAccepted = false;
        /// <summary>
        /// Scene loaded by OnCloseButtonClicked. That covers the close button, Escape, a long press
        /// and every lost-internet check.
        /// </summary>
        public string mainMenuScence;

        /// <summary>
        /// Running count animation. AnimateWinAmount stops it before starting a new one, so two
        /// counts never write the text at once.
        /// </summary>
        private Coroutine winAmountCoroutine;
        /// <summary>
        /// Shared by all count runs, so tick sounds play at most once per 0.07 s even when runs
        /// follow each other.
        /// </summary>
        private float lastTickSoundTime;

        /// <summary>
        /// The first instance becomes Instance. Any later one destroys its whole GameObject, so
        /// only one UIManager serves the static accessor.
        /// </summary>
        void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                Destroy(gameObject);
            }
        }


        /// <summary>
        /// Wires every button listener, hides the result panel, the not-enough-coins object and all
        /// glows, sets the opening prompt and disables Take. ApiHandler.Instance and
        /// SoundManager.Instance must already exist here.
        /// </summary>
        void Start()
        {
            // Without internet this schedules the main menu scene. The rest of Start still runs
            // this frame.
            CheckForInternet();
            if (m_ResultObject != null)
                m_ResultObject.SetActive(false);

            if (m_ResultPanel != null)
                m_ResultPanel.onClick.AddListener(() =>
                {
                    if (m_ResultObject != null)
                        m_ResultObject.SetActive(true);
                });

            if (m_ResultClose != null)
                m_ResultClose.onClick.AddListener(() =>
                {
                    if (m_ResultObject != null)
                        m_ResultObject.SetActive(false);
                });

            m_NotEnoughCoins.SetActive(false);
            m_TakeButton.onClick.AddListener(OnTakeButtonClicked);
            m_BetButton.onClick.AddListener(OnBetButtonClicked);
            m_DoubleButton.onClick.AddListener(OnDoubleButtonClicked);
            m_RebetButton.onClick.AddListener(OnRebetButtonClicked);
            m_ClearButton.onClick.AddListener(OnClearButtonClicked);
            m_CloseButton.onClick.AddListener(OnCloseButtonClicked);
            CancelSpecificBet.onClick.AddListener(CancelSpecificBetClicked);
            DeActiveReBet();
            BetOkGlow.SetActive(false);
            PrevGlow.SetActive(false);
            TakeGlow.SetActive(false);
            // Glow images start fully transparent, the same state HandleGlow leaves when a glow is
            // switched off.
            if (BetOkGlow)
                BetOkGlow.GetComponent<Image>().color = SetAlpha(BetOkGlow.GetComponent<Image>().color, 0);
            if (PrevGlow)
                PrevGlow.GetComponent<Image>().color = SetAlpha(PrevGlow.GetComponent<Image>().color, 0);
            if (TakeGlow)
                TakeGlow.GetComponent<Image>().color = SetAlpha(TakeGlow.GetComponent<Image>().color, 0);

            if (ApiHandler.Instance.isExeBuild)
            {
                m_BottomMessageBox.text = "YOUR MINIMUM BET IS=5";
            }
            else
            {
                m_BottomMessageBox.text = "Please Bet to Start Game . Minimum Bet=5";
            }

            // Take stays disabled until CheckPreviousWinnValue or SetTotalWinAmountValue finds a
            // positive win.
            m_TakeButton.interactable = false;
            SoundManager.Instance.PlayWelcomeSound();
        }

        /// <summary>
        /// Polls the keyboard shortcuts and the long press on the close button every frame.
        /// </summary>
        void Update()
        {
            #region All Keyboard Events

            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                print("eEnterClickedd");
                // A key acts only when its button is interactable and active, so a key can never
                // do what a disabled button cannot. Enter triggers Bet OK first and falls back to
                // Rebet.
                if (m_BetButton != null && m_BetButton.interactable && m_BetButton.gameObject.activeInHierarchy)
                {
                    Debug.LogError("Bet Button Clicked KeyBoarddd");
                    OnBetButtonClicked();
                }
                else if (m_RebetButton != null && m_RebetButton.interactable && m_RebetButton.gameObject.activeInHierarchy)
                {
                    Debug.LogError("Rebet Button Clicked KeyBoarddd");
                    OnRebetButtonClicked();
                }
            }

            // Space or keypad period triggers Take under the same interactable and active checks.
            if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.KeypadPeriod))
            {
                if (m_TakeButton != null && m_TakeButton.interactable && m_TakeButton.gameObject.activeInHierarchy)
                {
                    Debug.LogError("Take Button Clicked KeyBoarddd");
                    OnTakeButtonClicked();
                }
            }
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (m_CloseButton.interactable)
                {
                    Debug.Log("Back button pressed");
                    OnCloseButtonClicked();
                }
                else
                {
                    Debug.LogError("Clsoe nhi ho rha haii.............");
                }
            }

            #endregion

            // Counts as a press while the mouse button is held or the first touch is stationary or
            // moving, with the pointer over the close button.
            bool isCloseButtonPressed = false;
            if (Input.GetMouseButton(0) || (Input.touchCount > 0 && (Input.GetTouch(0).phase == TouchPhase.Stationary || Input.GetTouch(0).phase == TouchPhase.Moved)))
            {
                if (IsPointerOverButton(m_CloseButton))
                {
                    isCloseButtonPressed = true;
                }
            }
            // The timer adds up frame time only while the press continues. At 60 fps about 30
            // frames reach 0.5 s, and releasing or moving off the button resets it to 0.
            if (isCloseButtonPressed && m_CloseButton.interactable == true)
            {
                // Start a timer to simulate the hold
                closeHoldTimer += Time.deltaTime;
                if (closeHoldTimer >= closeHoldDuration)
                {
                    // Reset the timer and call the function after the delay
                    closeHoldTimer = 0;
                    OnCloseButtonClicked();
                }
            }
            else
            {
                // Reset the timer if the button is released
                closeHoldTimer = 0;
            }
        }

        /// <summary>
        /// Raycasts all UI under the first touch, or under the mouse if there is no touch. Returns
        /// true if the button's own GameObject is anywhere among the hits, not only on top. Needs a
        /// current EventSystem.
        /// </summary>
        bool IsPointerOverButton(Button button)
        {
            PointerEventData eventData = new PointerEventData(EventSystem.current)
            {
                position = Input.touchCount > 0 ? Input.GetTouch(0).position : (Vector2)Input.mousePosition
            };

            List<RaycastResult> results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(eventData, results);

            foreach (var result in results)
            {
                if (result.gameObject == button.gameObject)
                {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Skips the check when no NetworkConnectivity instance exists. LoadScene only takes effect
        /// later, so the NoInternet flag is still written after it.
        /// </summary>
        public void CheckForInternet()
        {
            if (NetworkConnectivity.Instance != null)
            {
                if (!NetworkConnectivity.Instance.IsInternetAvailable())
                {
                    OnCloseButtonClicked();
                    PlayerPrefs.SetInt("NoInternet", 1);
                }
            }
        }
        // function for checking the previous win value taken or not
        public void CheckPreviousWinnValue()
        {
            // A positive pending win from the server puts the UI back into the take-pending state:
            // win shown, Take enabled and glowing, pin blinking, betting locked and
            // isWinValueClaimed false.
            if (ApiHandler.Instance.GetWinAmountValue() > 0)
            {
                PlayerPrefs.SetInt("FirstRoundCompletedFunTarget", 1);
                m_TotalWinAmount.text = ApiHandler.Instance.GetWinAmountValue().ToString();
                if (ApiHandler.Instance.isExeBuild)
                {
                    m_BottomMessageBox.text = "Please Take the Winning Points.YOUR MINIMUM BET IS=5";
                }
                else
                {
                    m_BottomMessageBox.text = "Congratulations!!! You Win.";
                }
                m_TakeButton.interactable = true;
                GlowTake(true);
                StartPinAnimation();
                SetButtonInteractable(false);
                isWinValueClaimed = false;
            }
            else
            {
                print("No Previous Win Value Claimed");
                PlayerPrefs.SetInt("FirstRoundCompletedFunTarget", 0);
                m_TakeButton.interactable = false;
                GlowTake(false);
                isWinValueClaimed = true;
            }

            // Rebet is disabled in both cases. Take re-enables it later.
            m_RebetButton.interactable = false;
        }

        #region Button Callbacks
        /// <summary>
        /// Collects the shown win. It closes the booster, clears bets without refunding, counts the
        /// win text down to 0, tells the server, and re-enables betting if enough time is left.
        /// Without internet it leaves for the main menu before changing anything.
        /// </summary>
        public void OnTakeButtonClicked()
        {
            ApiHandler.Instance.CloseBooster();
            if (NetworkConnectivity.Instance != null)
            {
                if (!NetworkConnectivity.Instance.IsInternetAvailable())
                {
                    OnCloseButtonClicked();
                    PlayerPrefs.SetInt("NoInternet", 1);
                    return;
                }
            }
            Instance.m_TailBetGlow.SetActive(false);
            Instance.m_HeadBetGlow.SetActive(false);
            SoundManager.Instance.PlayBetButtonSound();

            if (!ApiHandler.Instance.isExeBuild)
            {
                SoundManager.Instance.PlayTakeButtonSound();
            }
            // Bets are cleared without returning coins, because the round's stakes are settled by
            // the win being taken.
            BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
            // The amount to count down comes from the displayed text. Text that does not parse as
            // a float is just reset to "0" with no animation.
            if (float.TryParse(m_TotalWinAmount.text, out float currentWinAmount))
            {
                AnimateWinAmount(currentWinAmount, true);
            }
            else
            {
                m_TotalWinAmount.text = "0";
            }


            StopBetWinGlow();
            if (ApiHandler.Instance.isExeBuild)
            {
                m_BottomMessageBox.text = "";
            }
            else
            {
                m_BottomMessageBox.text = "You can either make a Bet or Press BETOK Button.";
            }

            GlowTake(false);
            // Tells the server the win was taken. A frozen timer is unfrozen and fetched again so
            // the countdown resumes.
            ApiHandler.Instance.SetTake();
            if (ApiHandler.Instance.isTimerFrozen)
            {
                ApiHandler.Instance.isTimerFrozen = false;
                ApiHandler.Instance.GetTimer();
            }
            m_TakeButton.interactable = false;
            isBetAccepted = false;
            isWinValueClaimed = true;
            // Betting comes back only when ApiHandler.currentTime is above 10. At 10 or below the
            // bet controls keep their previous state.
            if (ApiHandler.Instance.currentTime > 10)
            {
                // After a skipped spin, Rebet is enabled but its glow is not lit.
                if (!isNoRotation)
                {
                    ActiveReBet();
                }
                Instance.m_RebetButton.interactable = true;
                SetButtonInteractable(true);
            }

            if (!ApiHandler.Instance.isExeBuild)
            {
                StopPinAnimation();
            }
            // History is requested now, and SetWheel runs 0.8 s later. It reads latestHistoryData
            // at that moment, so it uses whatever the request has stored by then.
            ApiHandler.Instance.GetHistory(ApiHandler.Instance.gameId);
            Invoke("SetWheel", 0.8f);
        }

        private void SetWheel()
        {
            headTailAnim.SetInitialAnim(ApiHandler.Instance.latestHistoryData);
        }
        #endregion


        #region Timer  Glow
        /// <summary>
        /// Does nothing if a blink is already running.
        /// </summary>
        public void StartTimerBlink()
        {
            if (timerBlinkCoroutine == null)
                timerBlinkCoroutine = StartCoroutine(TimerBlink());
        }

        /// <summary>
        /// Hides the glow. In exe-timer mode it also shows the timer text and zero object again,
        /// because the blink may have stopped them while hidden.
        /// </summary>
        public void StopTimerBlink()
        {
            if (timerBlinkCoroutine != null)
            {
                StopCoroutine(timerBlinkCoroutine);
                timerBlinkCoroutine = null;
                TimerGlow.SetActive(false);
                if (isExeTimer)
                {
                    m_TimerText.gameObject.SetActive(true);
                    m_TimerZeor.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Toggles the glow, and in exe-timer mode the text and zero object too, every 0.3 s until
        /// StopTimerBlink stops it.
        /// </summary>
        private IEnumerator TimerBlink()
        {
            while (true)
            {
                if (isExeTimer)
                {
                    m_TimerText.gameObject.SetActive(!m_TimerText.gameObject.activeSelf);
                    m_TimerZeor.SetActive(!m_TimerZeor.activeSelf);
                }
                TimerGlow.SetActive(!TimerGlow.activeSelf);
                yield return new WaitForSeconds(blinkInterval);
            }
        }
        #endregion

        #region Glow Code
        public void GlowCancel(bool value)
        {
            Image img = CancelGlow.GetComponent<Image>();
            HandleGlow(CancelGlow, img, value);
        }

        public void GlowBetOk(bool value)
        {
            Image img = BetOkGlow.GetComponent<Image>();
            HandleGlow(BetOkGlow, img, value);
        }

        public void GlowPrev(bool value)
        {
            Image img = PrevGlow.GetComponent<Image>();
            HandleGlow(PrevGlow, img, value);
        }

        public void GlowTake(bool value)
        {
            Image img = TakeGlow.GetComponent<Image>();
            HandleGlow(TakeGlow, img, value);
        }

        /// <summary>
        /// On: activates the object and starts one LoopGlow per image. Off: deactivates it, stops
        /// and forgets the loop, and sets alpha to 0 so a later start fades in from transparent.
        /// </summary>
        private void HandleGlow(GameObject obj, Image img, bool value)
        {
            if (value)
            {
                obj.SetActive(true);
                if (!activeGlows.ContainsKey(img))
                {
                    Coroutine c = StartCoroutine(LoopGlow(img));
                    activeGlows[img] = c;
                }
            }
            else
            {
                obj.SetActive(false);
                if (activeGlows.ContainsKey(img))
                {
                    StopCoroutine(activeGlows[img]);
                    activeGlows.Remove(img);
                }
                img.color = SetAlpha(img.color, 0f); // Reset to transparent
            }
        }

        /// <summary>
        /// One cycle fades in over 0.25 s and out over 0.25 s, repeating until HandleGlow stops it.
        /// </summary>
        private IEnumerator LoopGlow(Image image)
        {
            float duration = 0.5f;
            while (true)
            {
                yield return FadeImageAlpha(image, 0f, 1f, duration / 2);
                yield return FadeImageAlpha(image, 1f, 0f, duration / 2);
            }
        }

        /// <summary>
        /// Keeps the image's RGB captured at the start and only changes alpha. Mathf.Lerp clamps t,
        /// so with duration 0.25 and deltaTime 0.1 alpha goes 0.4, 0.8, 1. The last line sets the
        /// exact target.
        /// </summary>
        private IEnumerator FadeImageAlpha(Image image, float from, float to, float duration)
        {
            float elapsed = 0f;
            Color color = image.color;
            while (elapsed < duration)
            {
                elapsed += Time.deltaTime;
                float alpha = Mathf.Lerp(from, to, elapsed / duration);
                image.color = SetAlpha(color, alpha);
                yield return null;
            }
            image.color = SetAlpha(color, to);
        }

        /// <summary>
        /// Color is a struct, so only the returned copy changes and the caller's value stays as it
        /// was.
        /// </summary>
        private Color SetAlpha(Color color, float alpha)
        {
            color.a = alpha;
            return color;
        }
        /// <summary>
        /// The rebet glow is the Prev glow object.
        /// </summary>
        public void ActiveReBet()
        {
            GlowPrev(true);
        }
        public void DeActiveReBet()
        {
            GlowPrev(false);
        }
        #endregion

        /// <summary>
        /// Removes one bet through BetManager. When nothing is left, it restores the minimum-bet
        /// prompt and stops the Bet OK glow.
        /// </summary>
        public void CancelSpecificBetClicked()
        {
            SoundManager.Instance.PlayBetButtonSound();
            BetManager.Instance.CancelSpecificBet();
            Debug.LogError("Total Bet Amount After Cancel Specific Bet: " + BetManager.Instance.GetTotalBetAmount());
            if (BetManager.Instance.GetTotalBetAmount() <= 0)
            {
                m_BottomMessageBox.text = "Please Bet to Start Game . Minimum Bet -5";
                GlowBetOk(false);
            }
        }


        public void SetTotalBetPlacedValue()
        {
            m_TotalBetPlaced.text = BetManager.Instance.GetTotalBetAmount().ToString();
        }

        /// <summary>
        /// Spins only when no win is waiting to be taken. Otherwise it skips the spin, turns off
        /// the rebet glow and records isNoRotation for OnTakeButtonClicked.
        /// </summary>
        public void RotateWheel()
        {
            if (isWinValueClaimed)
            {
                Debug.LogError("ROTATION FOR THIS TIME!");
                isWinAnimCompleted = false;
                headTailAnim.StartAnimation();
                isNoRotation = false;
            }
            else
            {
                Debug.LogError("NO ROTATION FOR THIS TIME!");
                DeActiveReBet();
                isNoRotation = true;
            }
        }

        /// <summary>
        /// Only changes the bottom message. No popup is shown.
        /// </summary>
        public void ShowNotEnoughCoins()
        {
            m_BottomMessageBox.text = "Score Insufficient.";
        }

        /// <summary>
        /// Pops the object in from scale 0 over 0.5 s, holds it for 2 s, then shrinks it and
        /// deactivates it when the shrink tween completes.
        /// </summary>
        private IEnumerator ShowAndHideNotEnoughCoins()
        {
            m_NotEnoughCoins.transform.localScale = Vector3.zero;
            m_NotEnoughCoins.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
            m_NotEnoughCoins.SetActive(true);

            yield return new WaitForSeconds(2f);

            m_NotEnoughCoins.transform.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack).OnComplete(() =>
            {
                m_NotEnoughCoins.SetActive(false);
            });
        }

        /// <summary>
        /// A zero win clears bets without refund and unlocks betting. A positive win enables Take
        /// and its glow, turns off the rebet glow and marks the win unclaimed, leaving the bet
        /// buttons as they were.
        /// </summary>
        public void SetTotalWinAmountValue()
        {
            winAmount = ApiHandler.Instance.GetWinAmountValue();
            if (winAmount == 0)
            {
                BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
            }
            if (winAmount > 0)
            {
                GlowTake(true);
                GlowPrev(false);
                isWinValueClaimed = false;
                m_TakeButton.interactable = true;
            }
            else
            {
                GlowTake(false);
                SetButtonInteractable(true);
                isWinValueClaimed = true;
                m_TakeButton.interactable = false;
            }
            m_TotalWinAmount.text = winAmount.ToString();
        }

        /// <summary>
        /// Covers Bet OK, Double, Clear, cancel-one, every betable spot and every coin button.
        /// Take, Rebet and Close are not touched.
        /// </summary>
        public void SetButtonInteractable(bool value)
        {
            m_BetButton.interactable = value;
            m_DoubleButton.interactable = value;
            m_ClearButton.interactable = value;
            CancelSpecificBet.interactable = value;
            for (int i = 0; i < m_BetableButtons.Length; i++)
            {
                m_BetableButtons[i].interactable = value;
            }
            for (int i = 0; i < m_CoinsButtons.Length; i++)
            {
                m_CoinsButtons[i].interactable = value;
            }

        }
        public void SetPreviousWinGlow(int value)
        {
            // Each value 1–9 maps to the index one lower, and 0 maps to 9. For example 3 gives 2.
            // Values outside 0–9 start nothing.
            switch (value)
            {
                case 0:
                    StartSpriteChange(9);
                    break;
                case 1:
                    StartSpriteChange(0);
                    break;
                case 2:
                    StartSpriteChange(1);
                    break;
                case 3:
                    StartSpriteChange(2);
                    break;
                case 4:
                    StartSpriteChange(3);
                    break;
                case 5:
                    StartSpriteChange(4);
                    break;
                case 6:
                    StartSpriteChange(5);
                    break;
                case 7:
                    StartSpriteChange(6);
                    break;
                case 8:
                    StartSpriteChange(7);
                    break;
                case 9:
                    StartSpriteChange(8);
                    break;
                default:
            return;
            }
        }

        /// <summary>
        /// Each call adds another coroutine to the list, so repeated calls stack until
        /// StopSpriteChange.
        /// </summary>
        public void StartSpriteChange(int index)
        {
            Coroutine c = StartCoroutine(ChangeSprite(index));
            activeSpriteCoroutines.Add(c);
            isWinSpriteChanged = true;
        }
        /// <summary>
        /// Loops in 0.2 s waits until StopSpriteChange stops it.
        /// </summary>
        private IEnumerator ChangeSprite(int index)
        {
            while (true)
            {
                yield return new WaitForSeconds(0.2f);

                yield return new WaitForSeconds(0.2f);
            }
        }

        public void StopBetWinGlow()
        {
            if (isWinSpriteChanged == true)
            {
                StopSpriteChange();
            }
        }

        /// <summary>
        /// Also switches off the rebet glow, then stops every stored coroutine and empties the
        /// list.
        /// </summary>
        public void StopSpriteChange()
        {
            DeActiveReBet();
            foreach (Coroutine coroutine in activeSpriteCoroutines)
            {
                if (coroutine != null)
                {
                    StopCoroutine(coroutine);
                }
            }
            activeSpriteCoroutines.Clear();
            isWinSpriteChanged = false;
        }


        /// <summary>
        /// Restarts the blink if one is running, so only one pin coroutine exists at a time.
        /// </summary>
        public void StartPinAnimation()
        {
            if (pinCoroutine != null)
            {
                StopCoroutine(pinCoroutine);
            }
            pinCoroutine = StartCoroutine(PinGlowAnimation());
        }

        /// <summary>
        /// Toggles only RedPin, 0.2 s on and 0.2 s off. DefaultPin is left as it is.
        /// </summary>
        private IEnumerator PinGlowAnimation()
        {
            while (true)
            {
                RedPin.SetActive(true);
                yield return new WaitForSeconds(0.2f);
                RedPin.SetActive(false);
                yield return new WaitForSeconds(0.2f);
            }
        }


        /// <summary>
        /// Safe to call when no blink is running. It always shows the default pin and hides the red
        /// one.
        /// </summary>
        public void StopPinAnimation()
        {
            if (pinCoroutine != null)
            {
                StopCoroutine(pinCoroutine);
                pinCoroutine = null;
            }
            DefaultPin.SetActive(true);
            RedPin.SetActive(false);
        }



        #region Bet_Ok_Button

        /// <summary>
        /// With no bets placed this does nothing. Otherwise, after an internet check, it marks the
        /// bet accepted, locks all bet controls, stops the Bet OK glow and has BetManager check the
        /// placed bets.
        /// </summary>
        public void OnBetButtonClicked()
        {
            // Will call this function on click of bet ok button
            if (BetManager.Instance.GetTotalBetAmount() > 0)
            {
                if (NetworkConnectivity.Instance != null)
                {
                    if (!NetworkConnectivity.Instance.IsInternetAvailable())
                    {
                        OnCloseButtonClicked();
                        PlayerPrefs.SetInt("NoInternet", 1);
                        return;
                    }
                }
                SoundManager.Instance.PlayBetButtonSound();
                isBetAccepted = true;
                m_BottomMessageBox.text = "Your Bet Has Been Accepted.";
                SetButtonInteractable(false);
                GlowBetOk(false);
                BetManager.Instance.CheckPlayerPlacedBets();
                if (ApiHandler.Instance.isExeBuild == true)
                {
                    StopCancelGlow();
                }
            }
        }


        #endregion

        #region close Button
        public void OnCloseButtonClicked()
        {
            SceneManager.LoadScene(mainMenuScence);
        }
        #endregion

        #region DoubleButton
        /// <summary>
        /// Doubling needs free coins of at least the current total. For example, a total of 50 with
        /// 40 coins is refused with the "Score Insufficient." message.
        /// </summary>
        private void OnDoubleButtonClicked()
        {
            if (PlayerData.Instance.GetTotalCoins() < BetManager.Instance.GetTotalBetAmount())
            {
                Debug.Log("Not enough coins Double Wala!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }
            SoundManager.Instance.PlayBetButtonSound();
            BetManager.Instance.DoubleBet();
        }
        #endregion

        #region RebetButton
        /// <summary>
        /// Replays the previous bets through BetManager after stopping the rebet glow and the
        /// sprite coroutines. Bet OK glows only when the new total is above 1, so a total of 5
        /// lights it.
        /// </summary>
        private void OnRebetButtonClicked()
        {
            SoundManager.Instance.PlayBetButtonSound();
            isBetAccepted = false;
            print("Rebet Button Clicked");
            DeActiveReBet();
            StopSpriteChange();
            BetManager.Instance.Rebet();
            if (BetManager.Instance.GetTotalBetAmount() > 1)
            {
                print("Reeeeeeeeeeeeeeeeeeeeeee");
                GlowBetOk(true);
            }
        }
        #endregion

        #region ClearButton
        /// <summary>
        /// Unlike Take, clearing here returns the coins through BetManager.
        /// </summary>
        private void OnClearButtonClicked()
        {
            SoundManager.Instance.PlayBetButtonSound();
            GlowBetOk(false);
            BetManager.Instance.ClearAllBetAndReturnCoins();
            if (ApiHandler.Instance.isExeBuild == true)
            {
                StopCancelGlow();
            }
        }
        #endregion
        #region CancelAllBet
        public void StartCancelGlow()
        {
            GlowCancel(true);
        }
        public void StopCancelGlow()
        {
            GlowCancel(false);
        }
        #endregion

        #region Maximum Bets Reached
        /// <summary>
        /// The limit message stays for 2 s. ResetMessage then writes the minimum-bet prompt,
        /// whatever message was set in between.
        /// </summary>
        public void ShowMaxBetReached()
        {
            m_BottomMessageBox.text = "Maximum Bet Limit is 5000.";
            Invoke(nameof(ResetMessage), 2f);
        }

        private void ResetMessage()
        {
            if (ApiHandler.Instance.isExeBuild == true)
            {
                m_BottomMessageBox.text = "YOUR MINIMUM BET IS=5";
            }
            else
            {
                m_BottomMessageBox.text = "Please Bet to Start Game . Minimum Bet -5";
            }
        }
        #endregion

        #region count Amount

        /// <summary>
        /// Stops any running count first, so a new target always replaces the old animation.
        /// </summary>
        public void AnimateWinAmount(float targetAmount, bool countDown = false)
        {
            if (winAmountCoroutine != null) StopCoroutine(winAmountCoroutine);
            winAmountCoroutine = StartCoroutine(CountWinAmount(targetAmount, countDown));
        }
        /// <summary>
        /// Walks a decaying sequence from the target. For 10 it is 10, 7, 4, 3, 2, 1, 0, reversed
        /// when counting up. Each step waits 0.08 s, so 7 steps take about 0.56 s.
        /// </summary>
        private IEnumerator CountWinAmount(float targetAmount, bool countDown)
        {
            List<int> amounts = GenerateDecaySequence(Mathf.RoundToInt(targetAmount));

            if (!countDown)
                amounts.Reverse(); // If counting up, go from small to large

            // The first value equals the starting amount, 10 down or 0 up, so the first step plays
            // no tick.
            int previousAmount = countDown ? Mathf.RoundToInt(targetAmount) : 0;

            foreach (int value in amounts)
            {
                bool isTickWorthy = false;

                if (countDown && value < previousAmount)
                    isTickWorthy = true;
                else if (!countDown && value > previousAmount)
                    isTickWorthy = true;
                // In both build types a tick plays only when the shown value changed and at least
                // 0.07 s have passed since the last tick.
                if (ApiHandler.Instance.isExeBuild)
                {
                    if (isTickWorthy)
                    {
                        if (Time.time - lastTickSoundTime >= 0.07f)
                        {
                            SoundManager.Instance.PlayTickSound();
                            lastTickSoundTime = Time.time;
                        }
                    }
                }
                else
                {
                    if (isTickWorthy && (Time.time - lastTickSoundTime >= 0.07f))
                    {
                        SoundManager.Instance.PlayTickSound();
                        lastTickSoundTime = Time.time;
                    }
                }



                // Update previous amount
                previousAmount = value;

                m_TotalWinAmount.text = value.ToString();
                yield return new WaitForSeconds(0.08f); // You can adjust the speed here
            }

            // The final text is set exactly, "0" when counting down or the rounded target when
            // counting up.
            m_TotalWinAmount.text = countDown ? "0" : Mathf.RoundToInt(targetAmount).ToString();
            if (ApiHandler.Instance.isExeBuild)
            {
                SoundManager.Instance.PlayTakeButtonSound();
            }
        }
        /// <summary>
        /// Multiplies by decayFactor until the value drops below minValue, adding each rounded
        /// value unless it repeats the last one. A start of 2 gives 2, 1, 0. A start of 0 or less
        /// gives only the final 0.
        /// </summary>
        private List<int> GenerateDecaySequence(int startAmount, float decayFactor = 0.6666667f, int minValue = 1)
        {
            List<int> amounts = new List<int>();
            float current = startAmount;

            while (current >= minValue)
            {
                int rounded = Mathf.RoundToInt(current);
                if (amounts.Count == 0 || amounts[amounts.Count - 1] != rounded)
                {
                    amounts.Add(rounded);
                }
                current *= decayFactor;
            }

            amounts.Add(0); // always ensure a final 0 step for smooth finish
            return amounts;
        }
        #endregion
    }
}
