/*
 * Drives the game screen's controls, messages and win feedback, and acts as the bridge between
 * player input and the BetManager, ApiHandler and SoundManager singletons. Button clicks and
 * keyboard shortcuts (Enter, Space or keypad period, Escape) go to the bet, rebet, take and close
 * handlers, which lock or unlock the betting controls as the round moves on. isWinValueClaimed is
 * shared state: while a win is unclaimed, RotateWheel skips the spin, sets isNoRotation, and
 * OnTakeButtonClicked later reads that flag. Glows, timer blinking, pin blinking, winning-button
 * flashing and the win count animation each run as coroutines tracked in fields, so they can be
 * stopped or restarted.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace FunTarget
{
    public class UIManager : MonoBehaviour
    {
        /// <summary>
        /// Set by the first UIManager to wake. Any later instance destroys its own GameObject, so
        /// other scripts always reach the first one.
        /// </summary>
        public static UIManager Instance { get; private set; }

        /// <summary>
        /// Holds every ChangeSprite flasher started by StartSpriteChange, so StopSpriteChange can
        /// stop them all at once, including two flashing the same button.
        /// </summary>
        private List<Coroutine> activeSpriteCoroutines = new List<Coroutine>();
        public HistoryBase historyPrefab;

        public TextMeshProUGUI m_TotalBetPlaced;
        public TextMeshProUGUI m_TotalWinAmount;
        private float winAmount;
        public SpineFunTargetControlle roulette;
        public FunTargetAnim FunTargetAnim;
        public TextMeshProUGUI m_TimerText;
        public TextMeshProUGUI m_BottomMessageBox;
        public Button m_RebetButton, m_TakeButton, m_BetButton, m_DoubleButton, m_ClearButton, m_CloseButton;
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

        private Image betOkImage, prevGlowImage, takeGlowImage;

        /// <summary>
        /// One LoopGlow coroutine per glow Image. Because the Image is the key, repeated
        /// GlowX(true) calls do not stack fades.
        /// </summary>
        private Dictionary<Image, Coroutine> activeGlows = new Dictionary<Image, Coroutine>();

        private Coroutine glowCoroutine;

        public Button[] m_BetableButtons;
        public Button[] m_CoinsButtons;

        private Coroutine timerBlinkCoroutine;
        private float blinkInterval = 0.3f;
        public bool isExeTimer = false;

        public GameObject m_TimerZeor;

        /// <summary>
        /// False while a positive win is waiting to be taken. RotateWheel checks it to decide
        /// whether the wheel spins this round.
        /// </summary>
        [HideInInspector] public bool isWinValueClaimed = true;
        public bool isWinAnimCompleted = true;
        public bool isFullBhav = false;

        public Button m_ResultPanel;
        public Button m_ResultClose;
        public GameObject m_ResultObject;

        /// <summary>
        /// Seconds the pointer has been held over the close button. Update resets it whenever the
        /// hold breaks.
        /// </summary>
        private float closeHoldTimer = 0f;
        private const float closeHoldDuration = 0.5f;
        /// <summary>
        /// Set by RotateWheel when a spin was skipped because of an unclaimed win.
        /// OnTakeButtonClicked then leaves the Rebet button hidden.
        /// </summary>
        public bool isNoRotation = false;

        public bool isWinSpriteChanged = false;

        Coroutine pinCoroutine;
        [HideInInspector] public bool isBetAccepted = false;

        public string mainMenuScence;

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                Destroy(this.gameObject);
            }
        }

        /// <summary>
        /// The glows are hidden and their alpha is zeroed so the first LoopGlow fade starts from
        /// transparent. DeActiveReBet shows the Bet button instead of Rebet, and Take stays
        /// disabled until a win is set.
        /// </summary>
        private void Start()
        {
            CheckForInternet();
            if (m_ResultObject != null)
            {
                m_ResultObject.SetActive(false);

            }
            if (m_ResultPanel != null)
            {
                m_ResultPanel.onClick.AddListener(() =>
                {
                    if (m_ResultObject != null)
                    {
                        m_ResultObject.SetActive(true);

                    }
                });
            }

            if (m_ResultClose != null)
            {
                m_ResultClose.onClick.AddListener(() =>
                {
                    if (m_ResultObject != null)
                    {
                        m_ResultObject.SetActive(false);
                    }

                });
            }

            m_NotEnoughCoins.SetActive(false);

            m_TakeButton.onClick.AddListener(OnTakeButtonClicked);
            m_BetButton.onClick.AddListener(OnBetButtonClicked);
            m_DoubleButton.onClick.AddListener(OnDoubleButtonClicked);
            m_RebetButton.onClick.AddListener(OnRebetButtonClicked);
            m_ClearButton.onClick.AddListener(OnClearButtonClicked);
            m_CloseButton.onClick.AddListener(OnCloseButtonClicked);
            CancelSpecificBet.onClick.AddListener(CancelSpecificBetClicked);
            // Sets the normal starting layout: the Bet button is visible, Rebet is hidden and the
            // previous-bet glow is off.
            DeActiveReBet();

            BetOkGlow.SetActive(false);
            PrevGlow.SetActive(false);
            TakeGlow.SetActive(false);


            if (BetOkGlow)
                BetOkGlow.GetComponent<Image>().color = SetAlpha(BetOkGlow.GetComponent<Image>().color, 0f);

            if (PrevGlow)
                PrevGlow.GetComponent<Image>().color = SetAlpha(PrevGlow.GetComponent<Image>().color, 0f);

            if (TakeGlow)
                TakeGlow.GetComponent<Image>().color = SetAlpha(TakeGlow.GetComponent<Image>().color, 0f);
            // The build type decides the wording of the starting prompt. ResetMessage writes the
            // same texts again later.
            if(ApiHandler.Instance.isExeBuild)
            {
                m_BottomMessageBox.text = "YOUR MINIMUM BET IS=5";
            }
            else
            {
                m_BottomMessageBox.text = "Please Bet to Start Game . Minimum Bet=5";
            }        
            m_TakeButton.interactable = false;
            SoundManager.Instance.PlayWelcomeSound();

        }

        private void Update()
        {
            // ActiveReBet and DeActiveReBet keep only one of Bet and Rebet active, so Enter acts
            // on whichever one is showing and can be used.
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                print("eEnterClickedd");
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

            // Hold-to-close: while the mouse or first touch stays on the close button, deltaTime
            // adds up, and after 0.5 s the scene closes. At 60 fps that is about 30 frames.
            // Leaving the button, releasing it, or the button being non-interactable sets the
            // count back to zero.
            bool isMouseOverCloseButton = false;

            // ➤ Check mouse or touch position
            if (Input.GetMouseButton(0) || (Input.touchCount > 0 && (Input.GetTouch(0).phase == TouchPhase.Stationary || Input.GetTouch(0).phase == TouchPhase.Moved)))
            {
                isMouseOverCloseButton = IsPointerOverButton(m_CloseButton);
            }
            if (isMouseOverCloseButton && m_CloseButton.interactable)
            {
                closeHoldTimer += Time.deltaTime;

                if (closeHoldTimer >= closeHoldDuration)
                {
                    closeHoldTimer = 0f;
                    OnCloseButtonClicked();
                }
            }
            else
            {
                closeHoldTimer = 0f;
            }
        }
        /// <summary>
        /// Raycasts every UI element under the first touch, or under the mouse when there is no
        /// touch. Only a hit whose GameObject is the button itself counts, so a hit on a child such
        /// as its label alone returns false.
        /// </summary>
        private bool IsPointerOverButton(Button button)
        {
            PointerEventData pointerData = new PointerEventData(EventSystem.current)
            {
                position = Input.touchCount > 0 ? Input.GetTouch(0).position : (Vector2)Input.mousePosition
            };

            List<RaycastResult> results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(pointerData, results);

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
        /// With no connection, returns to the main menu scene and writes the NoInternet flag to
        /// PlayerPrefs. SceneManager.LoadScene finishes on a later frame, so the flag write after
        /// it still runs.
        /// </summary>
        public void CheckForInternet()
        {
            if (NetworkConnectivity.Instance != null && !NetworkConnectivity.Instance.IsInternetAvailable())
            {
                OnCloseButtonClicked();
                PlayerPrefs.SetInt("NoInternet", 1);
            }
        }
        /// <summary>
        /// A positive pending win from ApiHandler puts the screen into "take first" mode. Take is
        /// enabled and glowing, the pin blinks, the betting controls are locked, and
        /// isWinValueClaimed is cleared so the next RotateWheel will not spin.
        /// </summary>
        public void CheckPreviousWinnValue()
        {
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
        }
        /// <summary>
        /// The order matters. Bets are cleared without refund, the displayed win counts down to
        /// zero, the server is told about the take, the previous-bet option returns unless the last
        /// spin was skipped, and a frozen timer is restarted. The flags are reset last so the next
        /// round can spin.
        /// </summary>
        public void OnTakeButtonClicked()
        {
            ApiHandler.Instance.CloseBooster();
            if (NetworkConnectivity.Instance != null && !NetworkConnectivity.Instance.IsInternetAvailable())
            {
                OnCloseButtonClicked();
                PlayerPrefs.SetInt("NoInternet", 1);
                return;
            }
            if (!ApiHandler.Instance.isExeBuild)
            {
                SoundManager.Instance.PlayTakeButtonSound();
            }
            
            BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();


            // Reads the amount from the label, not from ApiHandler. A label that is not numeric is
            // simply reset to "0" with no animation.
            if (float.TryParse(m_TotalWinAmount.text, out float winAmount))
            {
                AnimateWinAmount(winAmount, true);
            }
            else
            {
                m_TotalWinAmount.text = "0";
            }

            StopBetWinGlow();
            if (ApiHandler.Instance.isExeBuild)
            {
                m_BottomMessageBox.text ="";
            }
            else
            {
                m_BottomMessageBox.text = "You can either make a Bet or Press BETOK Button.";
            }
            
            GlowTake(false);
            GlowPrev(true);

            ApiHandler.Instance.SetTake();
            if (!isNoRotation)
            {
                ActiveReBet();

            }

            if (ApiHandler.Instance.isTimerFrozen)
            {
                ApiHandler.Instance.isTimerFrozen = false;
                ApiHandler.Instance.GetTimer();
            }
            SetButtonInteractable(true);
            m_TakeButton.interactable = false;
            isBetAccepted = false;
            isWinValueClaimed = true;
            if (!ApiHandler.Instance.isExeBuild)
            {
                StopPinAnimation();
            }

            ApiHandler.Instance.GetHistory(ApiHandler.Instance.gameId);
            // Invoke looks the method up by its name as a string, so renaming SetWheel silently
            // stops the wheel reset. The call runs 0.5 s later and reads latestHistoryData at that
            // moment.
            Invoke("SetWheel", 0.5f);
        }
        private void SetWheel()
        {
            roulette.SetInitialAnim(ApiHandler.Instance.latestHistoryData);
        }
        /// <summary>
        /// Starts only when no blink is already running, so repeated calls do not stack coroutines.
        /// </summary>
        public void StartTimerBlink()
        {
            if (timerBlinkCoroutine == null)
            {
                timerBlinkCoroutine = StartCoroutine(TimerBlink());
            }

        }

        /// <summary>
        /// Does nothing unless a blink is running. It then hides the glow and, in exe-timer mode,
        /// makes sure the timer text and zero object end up visible whatever toggle state the blink
        /// stopped in.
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
        /// Flips the visibility of each element every 0.3 s, giving a 0.6 s on/off cycle. It loops
        /// until StopTimerBlink stops it.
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
        /// Turning a glow on starts its fade loop only if the Image has none yet. Turning it off
        /// stops and removes the loop and forces alpha to 0, so a later start fades in from
        /// invisible.
        /// </summary>
        private void HandleGlow(GameObject obj, Image img, bool value)
        {
            if (value)
            {
                obj.SetActive(true);
                if (!activeGlows.ContainsKey(img))
                {
                    Coroutine coroutine = StartCoroutine(LoopGlow(img));
                    activeGlows[img] = coroutine;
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

                img.color = SetAlpha(img.color, 0f);
            }
        }

        /// <summary>
        /// One full pulse takes 0.5 s: 0.25 s fading in, then 0.25 s fading out, repeated until
        /// HandleGlow stops it.
        /// </summary>
        private IEnumerator LoopGlow(Image image)
        {
            float duration = 0.5f;

            while (true)
            {
                yield return FadeImageAlpha(image, 0f, 1f, duration / 2f);
                yield return FadeImageAlpha(image, 1f, 0f, duration / 2f);
            }
        }

        /// <summary>
        /// The colour is captured once, so only alpha changes. Because elapsed usually overshoots
        /// the duration, the final assignment puts alpha exactly at the target. With a zero
        /// duration the loop is skipped and the target is set straight away.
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

        private Color SetAlpha(Color color, float alpha)
        {
            color.a = alpha;
            return color;
        }

        public void ActiveReBet()
        {
            GlowPrev(true);
            m_BetButton.gameObject.SetActive(false);
            m_RebetButton.gameObject.SetActive(true);
        }

        public void DeActiveReBet()
        {
            GlowPrev(false);
            m_BetButton.gameObject.SetActive(true);
            m_RebetButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// After a single bet is removed, an empty total resets the prompt and turns off the BetOk
        /// glow, since there is nothing left to accept.
        /// </summary>
        public void CancelSpecificBetClicked()
        {
            BetManager.Instance.CancelSpecificBet();
            Debug.LogError("Total Bet Amount After Cancel Specific Bet: " + BetManager.Instance.GetTotalBetAmount());
            if (BetManager.Instance.GetTotalBetAmount() <= 0.0f)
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
        /// Spins only when the previous win has been claimed. Otherwise it shows the Bet button and
        /// records the skipped spin in isNoRotation.
        /// </summary>
        public void RotateWheel()
        {
            if (isWinValueClaimed)
            {
                isWinAnimCompleted = false;
                roulette.PlayTargetAnimation();
                isNoRotation = false;
            }
            else
            {
                Debug.LogError("NO ROTATION FOR THIS TIME!");
                DeActiveReBet();
                isNoRotation = true;
            }
        }

        public void ShowNotEnoughCoins()
        {
            m_BottomMessageBox.text = "Score Insufficient.";
        }

        /// <summary>
        /// Pops the warning in from zero scale over 0.5 s, keeps it up for 2 s, then shrinks it and
        /// deactivates it in the tween's OnComplete callback, so it stays active until the shrink
        /// ends.
        /// </summary>
        private IEnumerator ShowAndHideNotEnoughCoins()
        {
            // Store initial scale (or Vector3.zero for popup animation)
            m_NotEnoughCoins.transform.localScale = Vector3.zero;

            // Animate scale to original size
            m_NotEnoughCoins.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
            m_NotEnoughCoins.SetActive(true);

            yield return new WaitForSeconds(2f); // Wait before hiding

            // Animate scale down to Vector3.zero before deactivating
            m_NotEnoughCoins.transform.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack).OnComplete(() =>
            {
                m_NotEnoughCoins.SetActive(false);
            });
        }

        /// <summary>
        /// A zero win clears bets without refund and unlocks betting. A positive win enables Take
        /// and marks the win unclaimed, which blocks the next spin until it is taken. The label is
        /// updated in both cases.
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
        /// Take is not part of this group. Callers set m_TakeButton on its own, because it is
        /// enabled exactly when the rest are locked.
        /// </summary>
        public void SetButtonInteractable(bool value)
        {
            m_BetButton.interactable = value;
            m_DoubleButton.interactable = value;
            m_RebetButton.interactable = value;
            m_ClearButton.interactable = value;
            CancelSpecificBet.interactable = value;

            foreach (var item in m_BetableButtons)
            {
                item.interactable = value;
            }

            foreach (var item in m_CoinsButtons)
            {
                item.interactable = value;
            }
        }

        /// <summary>
        /// Maps a result number to a button index: 1 to 9 go to index 0 to 8, and 0 goes to index
        /// 9. For example, 3 flashes m_BetableButtons[2]. Other values do nothing.
        /// </summary>
        public void SetPreviousWinGlow(int value)
        {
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
            }
        }

        /// <summary>
        /// Stops any earlier flashing first so only the new winning button flashes. It uses the
        /// same number-to-index mapping as SetPreviousWinGlow.
        /// </summary>
        public void SetWinValueGlow()
        {
            StopBetWinGlow();
            int winNumber = roulette.GetWinNumber();
            print("Winning Number For Glowww: " + winNumber);
            switch (winNumber)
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
            }

        }

        /// <summary>
        /// Each call adds a new flasher even for an index that is already flashing.
        /// isWinSpriteChanged lets StopBetWinGlow skip the cleanup when nothing was started.
        /// </summary>
        public void StartSpriteChange(int index)
        {
            Coroutine newCoroutine = StartCoroutine(ChangeSprite(index));
            activeSpriteCoroutines.Add(newCoroutine);
            isWinSpriteChanged = true;
        }

        /// <summary>
        /// Alternates the button between the red and green bet sprites every 0.2 s until it is
        /// stopped.
        /// </summary>
        private IEnumerator ChangeSprite(int index)
        {
            while (true)
            {
                m_BetableButtons[index].GetComponent<Image>().sprite = BetManager.Instance.redBetSprite;
                yield return new WaitForSeconds(0.2f);
                m_BetableButtons[index].GetComponent<Image>().sprite = BetManager.Instance.greenBetSprite;
                yield return new WaitForSeconds(0.2f);
            }
        }
        public void StopBetWinGlow()
        {
            if (isWinSpriteChanged)
            {
                StopSpriteChange();
            }
        }
        /// <summary>
        /// Besides stopping every flasher, this also shows the Bet button (DeActiveReBet) and
        /// resets every betable button to the red sprite, because a stopped flasher may have left a
        /// button green.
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

            foreach (var item in m_BetableButtons)
            {
                item.GetComponent<Image>().sprite = BetManager.Instance.redBetSprite;
            }
            isWinSpriteChanged = false;
        }
        /// <summary>
        /// Restarts the blink, so calling it twice never leaves two blinkers fighting over RedPin.
        /// </summary>
        public void StartPinAnimation()
        {
            if (pinCoroutine != null)
            {
                StopCoroutine(pinCoroutine);
            }
            pinCoroutine = StartCoroutine(PinGlowAnimation());
        }
        IEnumerator PinGlowAnimation()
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
        /// Whether or not a blink was running, it leaves the pin in its resting look: DefaultPin
        /// shown and RedPin hidden.
        /// </summary>
        public void StopPinAnimation()
        {
            if (pinCoroutine != null)
            {
                StopCoroutine(pinCoroutine);
                pinCoroutine = null;
            }
            // Reset to default state
            DefaultPin.SetActive(true);
            RedPin.SetActive(false);
        }

        /// <summary>
        /// Does nothing when no bet is placed. Otherwise it locks every betting control, then
        /// re-enables only Rebet, and only after that asks BetManager to check the placed bets.
        /// </summary>
        public void OnBetButtonClicked()
        {
            if (BetManager.Instance.GetTotalBetAmount() > 0.0f)
            {
                if (NetworkConnectivity.Instance != null && !NetworkConnectivity.Instance.IsInternetAvailable())
                {
                    OnCloseButtonClicked();
                    PlayerPrefs.SetInt("NoInternet", 1);
                    return;
                }
                isBetAccepted = true;
                m_BottomMessageBox.text = "Your Bet Has Been Accepted.";
                SetButtonInteractable(false);
                GlowBetOk(false);
                m_RebetButton.interactable = true;
                BetManager.Instance.CheckPlayerPlacedBets();

                if (ApiHandler.Instance.isExeBuild)
                {
                    StopCancelGlow();
                }

            }

        }
        public void OnCloseButtonClicked()
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(mainMenuScence);
        }

        /// <summary>
        /// Compares coins against the current bet total before doubling. For example, 150 coins
        /// against a 200 total shows the insufficient message and skips DoubleBet.
        /// </summary>
        private void OnDoubleButtonClicked()
        {
            if (PlayerData.Instance.GetTotalCoins() < BetManager.Instance.GetTotalBetAmount())
            {
                Debug.Log("Not enough coins Double Wala!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }
            BetManager.Instance.DoubleBet();
        }

        /// <summary>
        /// The win flashing is stopped and buttons reset before BetManager restores the previous
        /// bets, so the restored layout is not overwritten by a flasher. The BetOk glow then
        /// prompts for confirmation.
        /// </summary>
        private void OnRebetButtonClicked()
        {
            isBetAccepted = false;
            print("Rebet Button Clicked");
            DeActiveReBet();
            StopSpriteChange();
            BetManager.Instance.Rebet();
            GlowBetOk(true);
        }

        private void OnClearButtonClicked()
        {
            GlowBetOk(false);
            BetManager.Instance.ClearAllBetAndReturnCoins();
            if (ApiHandler.Instance.isExeBuild)
            {
                StopCancelGlow();
            }
        }
        public void StartCancelGlow()
        {
            GlowCancel(true);
        }
        public void StopCancelGlow()
        {
            GlowCancel(false);
        }

        /// <summary>
        /// The reset is scheduled by method name through Invoke, two seconds later.
        /// </summary>
        public void ShowMaxBetReached()
        {
            // Display a UI message when max bet is reached
            m_BottomMessageBox.text = "Maximum Bet Limit is 5000.";

            // Reset the message after a few seconds
            Invoke("ResetMessage", 2f); // Reset message after 2 seconds
        }

        private void ResetMessage()
        {
            if (ApiHandler.Instance.isExeBuild)
            {
                m_BottomMessageBox.text = "YOUR MINIMUM BET IS=5";
            }
            else
            {
                m_BottomMessageBox.text = "Please Bet to Start Game . Minimum Bet -5";
            }                  
        }
        /// <summary>
        /// Tracks the running count so a new AnimateWinAmount call stops the old one, and two
        /// counts never write the label at once.
        /// </summary>
        Coroutine winAmountCoroutine;
        /// <summary>
        /// Time of the last tick, shared across animations. It keeps ticks at least 0.07 s apart.
        /// </summary>
        float lastTickSoundTime = 0f;
        public void AnimateWinAmount(float targetAmount, bool countDown = false)
        {
            if (winAmountCoroutine != null)
                StopCoroutine(winAmountCoroutine);

            winAmountCoroutine = StartCoroutine(CountWinAmount(targetAmount, countDown));
        }

        /// <summary>
        /// Builds a falling sequence from the target. Counting down uses it as it is; counting up
        /// reverses it. For a target of 10 the sequence is 10,7,4,3,2,1,0, so seven steps at 0.08 s
        /// take about 0.56 s. The first step never ticks, because it equals the starting
        /// previousAmount. The label ends on "0" when counting down, or on the rounded target when
        /// counting up.
        /// </summary>
        private IEnumerator CountWinAmount(float targetAmount, bool countDown)
        {
            List<int> valuesToShow = GenerateDecaySequence(Mathf.RoundToInt(targetAmount), 0.6666667f, 1);

            if (!countDown)
                valuesToShow.Reverse();
            int previousAmount = countDown ? Mathf.RoundToInt(targetAmount) : 0;
            foreach (int amount in valuesToShow)
            {
                bool isDrop = false;

                if (countDown && amount < previousAmount)
                {
                    isDrop = true;
                }
                else if (!countDown && amount > previousAmount)
                {
                    isDrop = true;
                }
                if (ApiHandler.Instance.isExeBuild)
                {
                    if (isDrop && Time.time - lastTickSoundTime >= 0.07f)
                    {
                        SoundManager.Instance.PlayTickSound();
                        lastTickSoundTime = Time.time;
                    }
                }
                else
                {
                    if (isDrop && Time.time - lastTickSoundTime >= 0.07f)
                    {
                        SoundManager.Instance.PlayTickSound();
                        lastTickSoundTime = Time.time;
                    }
                }
                previousAmount = amount;
                m_TotalWinAmount.text = amount.ToString();
                yield return new WaitForSeconds(0.08f);
            }

            m_TotalWinAmount.text = countDown ? "0" : Mathf.RoundToInt(targetAmount).ToString();
            // Play TakeButtonSound when animation finishes
            if (ApiHandler.Instance.isExeBuild)
            {
                SoundManager.Instance.PlayTakeButtonSound();
            }
        }

        
        /// <summary>
        /// Multiplies by the decay factor until the value drops below minValue, skipping a value
        /// equal to the one just added, then appends 0. For 10 this gives 7, 4, 3, 2, 1 and stops
        /// at about 0.88. A start of 0 or below returns just [0]. Larger amounts only add steps
        /// logarithmically, so 5000 gives about twenty entries.
        /// </summary>
        private List<int> GenerateDecaySequence(int startAmount, float decayFactor = 0.6666667f, int minValue = 1)
        {
            List<int> sequence = new List<int>();
            float current = startAmount;

            while (current >= minValue)
            {
                int roundedValue = Mathf.RoundToInt(current);
                if (sequence.Count == 0 || sequence[sequence.Count - 1] != roundedValue)
                {
                    sequence.Add(roundedValue);
                }

                current *= decayFactor;
            }

            sequence.Add(0);

            return sequence;
        }

    }
}
