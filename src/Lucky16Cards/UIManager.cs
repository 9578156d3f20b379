/*
 * Runs the game screen's UI: Start wires the bet, double, rebet, clear, cancel, take, close, info
 * and result buttons, and Update mirrors them with the Enter, Space, keypad period and Escape keys
 * and a half-second hold on the close button. Presses are passed on to BetManager and ApiHandler,
 * and one instance is kept in the static Instance. Round state lives in flags: while a win is
 * unclaimed, betting is disabled, RotateWheel skips the spin and Take is enabled. Take then counts
 * the win down to zero and re-enables betting if more than 10 remains on the timer. Blinking
 * glows, the timer, the red pin and the sprite loops each run as a coroutine kept in a field, list
 * or dictionary so that its stop method can end it. Start, Bet and Take first check connectivity
 * and, when offline, load the main menu scene and set the NoInternet preference.
 */
using System.Collections;
using System.Collections.Generic;

using DG.Tweening;

using TMPro;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using System;

namespace Lucky16Cards
{
    public class UIManager : MonoBehaviour
    {
        /// <summary>
        /// Set by the first instance to run Awake; other classes call back through it, as
        /// OnTakeButtonClicked does for the rebet button.
        /// </summary>
        public static UIManager Instance { get; private set; }

        public HistoryBase historyPrefab;
        public HistoryBase historyPrefab_Special;
        public InfoPanel infoPanel;
        public TextMeshProUGUI m_TotalBetPlaced;

        public TextMeshProUGUI m_TotalWinAmount;

        /// <summary>
        /// Last win read from ApiHandler by SetTotalWinAmountValue and shown in m_TotalWinAmount.
        /// </summary>
        private float winAmount;

        public Roulette roulette;
        public FunTargetAnim FunTargetAnim;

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

        private Image betOkImage;
        private Image prevGlowImage;
        private Image takeGlowImage;
        /// <summary>
        /// Handles of the sprite loops started by StartSpriteChange, all stopped and cleared
        /// together by StopSpriteChange.
        /// </summary>
        private List<Coroutine> activeSpriteCoroutines = new List<Coroutine>();
        /// <summary>
        /// One running fade loop per glow Image, so a second GlowX(true) on an already glowing
        /// image does not start a second loop.
        /// </summary>
        private Dictionary<Image, Coroutine> activeGlows = new Dictionary<Image, Coroutine>();
        private Coroutine glowCoroutine;
        /// <summary>
        /// Half-period of the timer blink: each toggle of the timer glow waits 0.3 s, so a full
        /// on/off cycle takes 0.6 s.
        /// </summary>
        private float blinkInterval = 0.3f;

        public Button[] m_BetableButtons;
        public Button[] m_CoinsButtons;

        [Header("Info")]


        public Button m_InfoButton;
        public Button m_InfoCloseButton;
        public GameObject m_InfoGameObject;

        private Coroutine timerBlinkCoroutine; // Blink coroutine
        public bool isExeTimer;
        public GameObject m_TimerZeor;

        /// <summary>
        /// True when no win is waiting to be taken; RotateWheel only spins while it is true.
        /// </summary>
        [HideInInspector] public bool isWinValueClaimed = true;
        public bool isWinAnimCompleted = true;

        public bool isFullBhav;
        /// <summary>
        /// Seconds the pointer has stayed on the close button in a row; reset to zero on any frame
        /// without the hold.
        /// </summary>
        private float closeHoldTimer = 0f;
        private const float closeHoldDuration = 0.5f; // seconds

        public Button m_ResultPanel;
        public Button m_ResultClose;
        public GameObject m_ResultObject;

        /// <summary>
        /// Set by RotateWheel when the spin was skipped for an unclaimed win; OnTakeButtonClicked
        /// then leaves the rebet glow off.
        /// </summary>
        public bool isNoRotation;

        /// <summary>
        /// True while StartSpriteChange loops may be running; StopBetWinGlow uses it to skip
        /// StopSpriteChange otherwise.
        /// </summary>
        public bool isWinSpriteChanged;


        private void Awake()
        {
            // Keeps one UIManager: the first to wake becomes Instance and any later copy destroys
            // its own GameObject.
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                Destroy(gameObject);
            }
        }

        private void Start()
        {
            // Runs first, so an offline start begins loading the main menu scene before any button
            // is wired.
            CheckForInternet();

            // --- ResultObject Button Logic ---
            if (m_ResultObject != null)
                m_ResultObject.SetActive(false);

            if (m_ResultPanel != null)
            {
                m_ResultPanel.onClick.AddListener(() =>
                {
                    if (m_ResultObject != null)
                        m_ResultObject.SetActive(true);
                });
            }
            if (m_ResultClose != null)
            {
                m_ResultClose.onClick.AddListener(() =>
                {
                    if (m_ResultObject != null)
                        m_ResultObject.SetActive(false);
                });
            }

            // Info and not-enough-coins panels start hidden; the info panel is opened and closed
            // only by the two listeners below.
            m_InfoGameObject.SetActive(false);
            m_NotEnoughCoins.SetActive(false);

            m_TakeButton.onClick.AddListener(OnTakeButtonClicked);
            m_BetButton.onClick.AddListener(OnBetButtonClicked);
            m_DoubleButton.onClick.AddListener(OnDoubleButtonClicked);
            m_RebetButton.onClick.AddListener(OnRebetButtonClicked);
            m_ClearButton.onClick.AddListener(OnClearButtonClicked);
            m_CloseButton.onClick.AddListener(OnCloseButtonClicked);
            CancelSpecificBet.onClick.AddListener(CancelSpecificBetClicked);

            m_InfoButton.onClick.AddListener(() =>
            {
                m_InfoGameObject.SetActive(true);
            });

            m_InfoCloseButton.onClick.AddListener(() =>
            {
                m_InfoGameObject.SetActive(false);
            });

            // Glows start off and at alpha 0, so the first fade in LoopGlow does not flash from a
            // leftover alpha set in the scene.
            DeActiveReBet();

            BetOkGlow.SetActive(false);
            PrevGlow.SetActive(false);
            TakeGlow.SetActive(false);

            // Ensure the images start fully transparent
            if (BetOkGlow) BetOkGlow.GetComponent<Image>().color = SetAlpha(BetOkGlow.GetComponent<Image>().color, 0);
            if (PrevGlow) PrevGlow.GetComponent<Image>().color = SetAlpha(PrevGlow.GetComponent<Image>().color, 0);
            if (TakeGlow) TakeGlow.GetComponent<Image>().color = SetAlpha(TakeGlow.GetComponent<Image>().color, 0);

            if (ApiHandler.Instance.isExeBuild)
            {
                m_BottomMessageBox.text = "YOUR MINIMUM BET IS=5";
            }
            else
            {
                m_BottomMessageBox.text = "Please Bet to Start Game . Minimum Bet=5";
            }

            // Take stays disabled until CheckPreviousWinnValue or SetTotalWinAmountValue finds a
            // win.
            m_TakeButton.interactable = false;

            SoundManager.Instance.PlayWelcomeSound();
        }

        private void Update()
        {
            // Enter acts on Bet first and falls back to Rebet only when Bet can't be pressed, so
            // one key press never triggers both.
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
            // Space or keypad period takes the win, but only while the Take button is both
            // interactable and shown.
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


            // A press counts as a hold while the left mouse button is down or the first touch is
            // stationary or moving over the close button; a touch that has just begun or ended
            // does not count.
            bool isHoldingCloseButton = false;
            if (Input.GetMouseButton(0) || (Input.touchCount > 0 && (Input.GetTouch(0).phase == TouchPhase.Stationary || Input.GetTouch(0).phase == TouchPhase.Moved)))
            {
                if (IsPointerOverButton(m_CloseButton))
                {
                    isHoldingCloseButton = true;
                }
            }

            // Only increment timer if holding on CloseButton AND CloseButton is interactable
            if (isHoldingCloseButton && m_CloseButton.interactable)
            {
                // With closeHoldDuration at 0.5, about 30 frames of holding at 60 fps reach the
                // limit.
                closeHoldTimer += Time.deltaTime;
                if (closeHoldTimer >= closeHoldDuration)
                {
                    // The button is made not interactable on closing, so that neither a longer
                    // hold nor the click on release loads the main menu again.
                    closeHoldTimer = 0f;
                    OnCloseButtonClicked();
                    m_CloseButton.interactable = false;
                }
            }
            else
            {
                closeHoldTimer = 0f;
            }
        }

        private bool IsPointerOverButton(Button button)
        {
            // Uses the first touch if there is one, otherwise the mouse, and raycasts every UI
            // element under that point.
            PointerEventData pointerData = new PointerEventData(EventSystem.current)
            {
                position = Input.touchCount > 0 ? Input.GetTouch(0).position : (Vector2)Input.mousePosition
            };
            List<RaycastResult> results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(pointerData, results);

            foreach (var result in results)
            {
                // Only a hit on the button's own GameObject counts; a hit on a child object of the
                // button does not.
                if (result.gameObject == button.gameObject)
                {
                    return true;
                }
            }
            return false;
        }

        public void CheckForInternet()
        {
            // Without a NetworkConnectivity instance the check is skipped and play continues.
            if (NetworkConnectivity.Instance != null)
            {
                if (!NetworkConnectivity.Instance.IsInternetAvailable())
                {
                    OnCloseButtonClicked();
                    PlayerPrefs.SetInt("NoInternet", 1);
                }
            }
        }

        public void CheckPreviousWinnValue()
        {
            // A win left over from the last round is restored here: the amount is shown, Take is
            // enabled and blinking, the pin blinks and all betting controls are locked until it is
            // taken.
            if (ApiHandler.Instance.GetWinAmountValue() > 0)
            {
                PlayerPrefs.SetInt("FirstRoundCompletedFunTarget", 1);
                m_TotalWinAmount.text = ApiHandler.Instance.GetWinAmountValue().ToString();

                if (ApiHandler.Instance.isExeBuild)
                {
                    m_BottomMessageBox.text = "Please Take the Winning Points.";
                }
                else
                {
                    m_BottomMessageBox.text = "Congratulations!!! You Win.";
                }

                m_TakeButton.interactable = true;
                GlowTake(true);


                StartPinAnimation();
                SetButtonInteractable(false);

                // Marks the win as pending, so RotateWheel will not spin until Take sets this back
                // to true.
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

            // Rebet is disabled in both cases; OnTakeButtonClicked turns it back on.
            m_RebetButton.interactable = false;
        }

        public void OnTakeButtonClicked()
        {
            // Closes the booster before the connectivity check, so it is closed even when going
            // offline sends the player to the main menu.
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

            if (!ApiHandler.Instance.isExeBuild)
            {
                SoundManager.Instance.PlayTakeButtonSound();
            }

            // Bets on the table are cleared without returning their coins before the win is
            // counted down.
            BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();

            // Counts the displayed win down to 0 (for example 10, 7, 4, 3, 2, 1, 0); text that
            // doesn't parse as a number is replaced by 0 at once.
            if (float.TryParse(m_TotalWinAmount.text, out float result))
                AnimateWinAmount(result, true);
            else m_TotalWinAmount.text = "0";
            StopBetWinGlow();


            if (ApiHandler.Instance.isExeBuild)
            {
                m_BottomMessageBox.text = "YOUR MINIMUM BET IS=5";
            }
            else
            {
                m_BottomMessageBox.text = "You can either make a Bet or Press BETOK Button.";
            }

            GlowTake(false);
            ApiHandler.Instance.SetTake();
            // A timer that was frozen for the pending win is unfrozen and fetched again once the
            // win is taken.
            if (ApiHandler.Instance.isTimerFrozen)
            {
                ApiHandler.Instance.isTimerFrozen = false;
                ApiHandler.Instance.GetTimer();
            }
            m_TakeButton.interactable = false;
            // The round's bet and win flags are reset, so the next Bet press and the next spin
            // start fresh.
            isBetAccepted = false;
            isWinValueClaimed = true;
            // Betting and Rebet are re-enabled only if more than 10 remains on the timer;
            // otherwise the controls stay locked for this round.
            if (ApiHandler.Instance.currentTime > 10)
            {
                if (!isNoRotation)
                {
                    ActiveReBet();
                }

                SetButtonInteractable(true);
                Instance.m_RebetButton.interactable = true;
            }

            if (!ApiHandler.Instance.isExeBuild)
                StopPinAnimation();
            
            // History is requested first; SetWheel runs 0.7 s later and reads latestCardName and
            // latestCardType as they stand then.
            ApiHandler.Instance.GetHistory(ApiHandler.Instance.gameId);
            Invoke(nameof(SetWheel), 0.7f);
        }

        private void SetWheel()
        {
            roulette.SetWheelAngle(ApiHandler.Instance.latestCardName, ApiHandler.Instance.latestCardType);
            Debug.LogError("Setting Wheel Angle to: " + ApiHandler.Instance.latestCardName + " " + ApiHandler.Instance.latestCardType);
        }
       
        public void StartTimerBlink()
        {
            // The null check means repeated calls leave a single blink running.
            if (timerBlinkCoroutine == null)
            {
                timerBlinkCoroutine = StartCoroutine(TimerBlink());
            }
        }

        public void StopTimerBlink()
        {
            if (timerBlinkCoroutine != null)
            {
                // Cleanup runs only if a blink was running; it leaves the glow off and, for
                // isExeTimer, the timer text and zero shown, because the toggling may have stopped
                // them hidden.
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

        private IEnumerator TimerBlink()
        {
            while (true)
            {
                // In the isExeTimer mode the timer text and the zero object blink too, in step
                // with the glow.
                if (isExeTimer)
                {
                    m_TimerText.gameObject.SetActive(!m_TimerText.gameObject.activeSelf);
                    m_TimerZeor.SetActive(!m_TimerZeor.activeSelf);
                }

                TimerGlow.SetActive(!TimerGlow.activeSelf);
                yield return new WaitForSeconds(blinkInterval);
            }
        }

        /// <summary>
        /// GlowCancel, GlowBetOk, GlowPrev and GlowTake all pass their glow object and its Image to
        /// HandleGlow, which owns the fade loops.
        /// </summary>
        public void GlowCancel(bool value)
        {
            Image cancelImage = CancelGlow.GetComponent<Image>();
            HandleGlow(CancelGlow, cancelImage, value);
        }

        public void GlowBetOk(bool value)
        {
            Image betOkImage = BetOkGlow.GetComponent<Image>();
            HandleGlow(BetOkGlow, betOkImage, value);
        }

        public void GlowPrev(bool value)
        {
            Image prevGlowImage = PrevGlow.GetComponent<Image>();
            HandleGlow(PrevGlow, prevGlowImage, value);
        }

        public void GlowTake(bool value)
        {
            Image takeGlowImage = TakeGlow.GetComponent<Image>();
            HandleGlow(TakeGlow, takeGlowImage, value);
        }

        private void HandleGlow(GameObject obj, Image img, bool value)
        {
            // Turning a glow on shows the object and starts a loop only if none runs for that
            // image. Turning it off hides the object, stops and removes the loop and sets the
            // alpha to 0, so the next start fades in from 0.
            if (value)
            {
                obj.SetActive(true);
                if (!activeGlows.ContainsKey(img))
                {
                    Coroutine glowCoroutine = StartCoroutine(LoopGlow(img));
                    activeGlows[img] = glowCoroutine;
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
                img.color = SetAlpha(img.color, 0);
            }
        }

        private IEnumerator LoopGlow(Image image)
        {
            // One pulse lasts 0.5 s: 0.25 s fading in to full alpha, then 0.25 s fading out to 0,
            // until stopped.
            float duration = 0.5f;

            while (true)
            {
                yield return FadeImageAlpha(image, 0f, 1f, duration / 2f);
                yield return FadeImageAlpha(image, 1f, 0f, duration / 2f);
            }
        }

        private IEnumerator FadeImageAlpha(Image image, float from, float to, float duration)
        {
            float elapsed = 0f;
            // Only the alpha changes; the RGB values are taken once at the start and kept.
            Color color = image.color;

            while (elapsed < duration)
            {
                elapsed += Time.deltaTime;
                // Lerp clamps elapsed / duration to 1, so a frame that overshoots the duration
                // still gives the target alpha.
                float alpha = Mathf.Lerp(from, to, elapsed / duration);
                image.color = SetAlpha(color, alpha);
                yield return null;
            }

            // Sets the exact target alpha after the loop, since the last frame's value may fall
            // short of it.
            image.color = SetAlpha(color, to);
        }

        /// <summary>
        /// Color is a struct, so this changes and returns a copy; callers must assign the result
        /// back to image.color.
        /// </summary>
        private Color SetAlpha(Color color, float alpha)
        {
            color.a = alpha;
            return color;
        }

        public void ActiveReBet()
        {
            GlowPrev(true);
        }

        public void DeActiveReBet()
        {
            GlowPrev(false);
        }

        public void CancelSpecificBetClicked()
        {
            // After a cancel that leaves no bet, the minimum-bet prompt returns and the BetOk glow
            // stops.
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
            m_TotalBetPlaced.text = "" + BetManager.Instance.GetTotalBetAmount();
        }

        public void RotateWheel()
        {
            // The wheel only spins when no win is waiting. Otherwise the spin is skipped, the
            // rebet glow is turned off and isNoRotation records the skip for OnTakeButtonClicked.
            if (isWinValueClaimed)
            {
                Debug.LogError("ROTATION FOR THIS TIME!");
                isWinAnimCompleted = false;

                roulette.Rotate();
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

        IEnumerator ShowAndHideNotEnoughCoins()
        {
            // The panel pops in from scale 0 over 0.5 s with overshoot, stays for 2 s, then
            // shrinks back over 0.5 s and is turned off when that tween completes.
            m_NotEnoughCoins.transform.localScale = Vector3.zero;
            m_NotEnoughCoins.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
            m_NotEnoughCoins.SetActive(true);
            yield return new WaitForSeconds(2f);
            m_NotEnoughCoins.transform.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack).OnComplete(() =>
            {
                m_NotEnoughCoins.SetActive(false);
            });
        }

        public void SetTotalWinAmountValue()
        {
            // A win of 0 clears the round's bets without returning their coins and unlocks
            // betting. A positive win lights Take, turns off the rebet glow and marks the win
            // unclaimed.
            winAmount = ApiHandler.Instance.GetWinAmountValue();
            if (winAmount == 0)
            {
                BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
            }
            // A negative value takes the no-win branch below but does not clear the bets, since
            // only exactly 0 reaches the clear above.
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

            m_TotalWinAmount.text = "" + winAmount;
        }

        /// <summary>
        /// Toggles the betting controls and every bet and coin button together; Take, Rebet and
        /// Close are not affected.
        /// </summary>
        public void SetButtonInteractable(bool value)
        {
            Debug.LogError("Setting Button Interactable to: " + value);
            m_BetButton.interactable = value;
            m_DoubleButton.interactable = value;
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

        public void SetPreviousWinGlow(int value)
        {
            // Maps a result value to a sprite index: 1 to 9 go to 0 to 8 and 0 goes to 9 (for
            // example 5 gives 4); any other value starts nothing.
            switch (value)
            {
                case 0:// 00
                    StartSpriteChange(9);
                    break;
                case 1:// A
                    StartSpriteChange(0);
                    break;
                case 2:// 2
                    StartSpriteChange(1);
                    break;
                case 3: // 3
                    StartSpriteChange(2);
                    break;
                case 4: // 4
                    StartSpriteChange(3);
                    break;
                case 5: // 5
                    StartSpriteChange(4);
                    break;
                case 6: // 6
                    StartSpriteChange(5);
                    break;
                case 7: // 7
                    StartSpriteChange(6);
                    break;
                case 8: // 8
                    StartSpriteChange(7);
                    break;
                case 9: // 9
                    StartSpriteChange(8);
                    break;
            }
        }

        public void SetWinValueGlow()
        {
        }

        public void StartSpriteChange(int index)
        {
            // Each call adds another loop to the list, so repeated calls stack until
            // StopSpriteChange stops them all.
            Coroutine coroutine = StartCoroutine(ChangeSprite(index));
            activeSpriteCoroutines.Add(coroutine);
            isWinSpriteChanged = true;
        }

        private IEnumerator ChangeSprite(int index)
        {
            // Never ends by itself; it runs until StopSpriteChange stops it.
            while (true)
            {
                yield return new WaitForSeconds(0.2f);
                yield return new WaitForSeconds(0.2f);
            }
        }

        public void StopBetWinGlow()
        {
            if (isWinSpriteChanged)
                StopSpriteChange();
        }


        public void StopSpriteChange()
        {
            // Also turns the rebet glow off, so OnRebetButtonClicked and StopBetWinGlow both leave
            // that glow off.
            DeActiveReBet();

            foreach (var coroutine in activeSpriteCoroutines)
            {
                if (coroutine != null)
                {
                    StopCoroutine(coroutine);
                }
            }
            activeSpriteCoroutines.Clear();
            isWinSpriteChanged = false;
        }

        private Coroutine pinCoroutine;

        public void StartPinAnimation()
        {
            // A running pin blink is stopped first, so a restart never leaves two loops toggling
            // RedPin.
            if (pinCoroutine != null)
                StopCoroutine(pinCoroutine);

            pinCoroutine = StartCoroutine(PinGlowAnimation());
        }

        private IEnumerator PinGlowAnimation()
        {
            while (true)
            {
                // Red pin is on for 0.2 s and off for 0.2 s, a 0.4 s cycle.
                RedPin.SetActive(true);
                yield return new WaitForSeconds(0.2f);
                RedPin.SetActive(false);
                yield return new WaitForSeconds(0.2f);
            }
        }

        public void StopPinAnimation()
        {
            if (pinCoroutine != null)
            {
                StopCoroutine(pinCoroutine);
                pinCoroutine = null;
            }

            // Default pin is shown and the red pin hidden even when no blink was running.
            DefaultPin.SetActive(true);
            RedPin.SetActive(false);
        }

        [HideInInspector] public bool isBetAccepted;
        public void OnBetButtonClicked()
        {
            // Pressing Bet with no chips placed does nothing; with chips it locks all betting
            // controls and hands the placed bets to BetManager.CheckPlayerPlacedBets.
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

                isBetAccepted = true;
                m_BottomMessageBox.text = "Your Bet Has Been Accepted.";
                SetButtonInteractable(false);
                GlowBetOk(false);
                BetManager.Instance.CheckPlayerPlacedBets();

                if (ApiHandler.Instance.isExeBuild)
                {
                    StopCancelGlow();
                }
            }
        }

        /// <summary>
        /// Name of the scene loaded by OnCloseButtonClicked, taken from the Inspector.
        /// </summary>
        public string mainMenuScence;
        public void OnCloseButtonClicked()
        {
            // Runs on this component, and each call starts its own scene load.
            StartCoroutine(LoadMainMenuSceneAsync());
        }

        IEnumerator LoadMainMenuSceneAsync()
        {
            AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(mainMenuScence);

            // Wait until the asynchronous scene fully loads
            while (!asyncLoad.isDone)
            {
                yield return null;
            }
        }

        private void OnDoubleButtonClicked()
        {
            // Compares the coins held with the current total bet before BetManager.DoubleBet is
            // called; for example 40 coins against a bet of 50 only shows the insufficient
            // message.
            if (PlayerData.Instance.GetTotalCoins() < BetManager.Instance.GetTotalBetAmount())
            {
                Debug.Log("Not enough coins Double Wala!");

                Instance.ShowNotEnoughCoins();
                return;
            }

            BetManager.Instance.DoubleBet();
        }

        private void OnRebetButtonClicked()
        {
            // Clears the accepted state and the win and rebet glows before BetManager restores the
            // previous bets.
            isBetAccepted = false;
            print("Rebet Button Clicked");
            DeActiveReBet();
            StopSpriteChange();
            BetManager.Instance.Rebet();

            // BetOk only starts glowing when the restored total is above 1.
            if (BetManager.Instance.GetTotalBetAmount() > 1)
            {
                print("Reeeeeeeeeeeeeeeeeeeeeee");
                GlowBetOk(true);
            }
        }

        private void OnClearButtonClicked()
        {
            // BetOk glow stops together with the clear, since no bet is left to confirm.
            GlowBetOk(false);
            BetManager.Instance.ClearAllBetAndReturnCoins();

            if (ApiHandler.Instance.isExeBuild)
            {
                StopCancelGlow();
            }
        }

        /// <summary>
        /// StartCancelGlow and StopCancelGlow are thin wrappers over GlowCancel.
        /// </summary>
        public void StartCancelGlow()
        {
            GlowCancel(true);
        }

        public void StopCancelGlow()
        {
            GlowCancel(false);
        }


        public void ShowMaxBetReached()
        {
            m_BottomMessageBox.text = "Maximum Bet Limit is 5000.";
            // The limit message is restored to the default prompt 2 s after the last hit. Another
            // message set meanwhile is kept.
            CancelInvoke(nameof(ResetMessage));
            Invoke(nameof(ResetMessage), 2f);
        }

        private void ResetMessage()
        {
            // Both default prompts here match those set in Start and after Take for the same build
            // type.
            if (m_BottomMessageBox.text != "Maximum Bet Limit is 5000.") return;
            if (ApiHandler.Instance.isExeBuild)
            {
                m_BottomMessageBox.text = "YOUR MINIMUM BET IS=5";
            }
            else
            {
                m_BottomMessageBox.text = "Please Bet to Start Game . Minimum Bet -5";
            }
        }

        private Coroutine winAmountCoroutine;

        public void AnimateWinAmount(float targetAmount, bool countDown = false)
        {
            // A running count is stopped first, so two counts never write to m_TotalWinAmount at
            // once.
            if (winAmountCoroutine != null)
                StopCoroutine(winAmountCoroutine);

            winAmountCoroutine = StartCoroutine(CountWinAmount(targetAmount, countDown));
        }

        /// <summary>
        /// Shared across counts, so tick sounds stay at least 0.07 s apart even when one count
        /// replaces another.
        /// </summary>
        float lastTickSoundTime = 0f;

        private IEnumerator CountWinAmount(float targetAmount, bool countDown)
        {
            // For a target of 10 the steps are 10, 7, 4, 3, 2, 1, 0; counting up uses them
            // reversed, 0 to 10.
            List<int> decayValues = GenerateDecaySequence(Mathf.RoundToInt(targetAmount), 2f / 3f, 1);
            if (!countDown)
                decayValues.Reverse(); // Reverse the decay sequence to count up

            // The start value equals the first step, so the first step plays no tick; each later
            // step that moves toward the end may tick.
            int previousAmount = countDown ? Mathf.RoundToInt(targetAmount) : 0;

            foreach (int amount in decayValues)
            {
                bool shouldPlayTick = false;
                if (countDown && amount < previousAmount)
                    shouldPlayTick = true;
                else if (!countDown && amount > previousAmount)
                    shouldPlayTick = true;

                if (ApiHandler.Instance.isExeBuild)
                {
                    if (shouldPlayTick && Time.time - lastTickSoundTime >= 0.07f)
                    {
                        SoundManager.Instance.PlayTickSound();
                        lastTickSoundTime = Time.time;
                    }
                }
                else
                {
                    if (shouldPlayTick && Time.time - lastTickSoundTime >= 0.07f)
                    {
                        SoundManager.Instance.PlayTickSound();
                        lastTickSoundTime = Time.time;
                    }
                }

                previousAmount = amount;
                m_TotalWinAmount.text = amount.ToString();
                // Each step waits 0.08 s, so the 7 steps for 10 take about 0.56 s.
                yield return new WaitForSeconds(0.08f);
            }

            // The final text is set exactly: 0 after a count down, the rounded target after a
            // count up.
            m_TotalWinAmount.text = countDown ? "0" : Mathf.RoundToInt(targetAmount).ToString();

            if (ApiHandler.Instance.isExeBuild)
            {
                SoundManager.Instance.PlayTakeButtonSound();
            }
        }

        /// <summary>
        /// Generates a list of integer values that decay over time by multiplying by 2/3, down to minValue.
        /// </summary>
        /// <param name="startAmount">Initial value</param>
        /// <param name="decayFactor">Multiplier per step (default 2/3)</param>
        /// <param name="minValue">Stop when reaching this value</param>
        /// <returns>List of decaying int values</returns>
        private List<int> GenerateDecaySequence(int startAmount, float decayFactor = 2f / 3f, int minValue = 1)
        {
            // For 0 or a negative start the loop does not run and the list is just [0]; for 1 it
            // is [1, 0].
            List<int> decayList = new List<int>();
            float current = startAmount;

            while (current >= minValue)
            {
                int roundedValue = Mathf.RoundToInt(current);
                // A step that rounds to the same value as the last one is not added again, so the
                // list never repeats a number.
                if (decayList.Count == 0 || decayList[decayList.Count - 1] != roundedValue)
                    decayList.Add(roundedValue);

                // Multiplying by 2/3 each time keeps the step count small: a start of 10 goes 10,
                // 6.67, 4.44, 2.96, 1.98, 1.32, then 0.88 ends the loop.
                current *= decayFactor;
            }

            // Ensure final step always reaches 0
            decayList.Add(0);

            // The last entry is always 0, so a count down ends at 0 and a reversed count up starts
            // at 0.
            return decayList;
        }
    }
}
