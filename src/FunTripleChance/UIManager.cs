/*
 * Drives the game screen's controls and feedback: Start wires every button, Update maps Enter,
 * Space and Escape to the same handlers, and the rest of the class moves the screen through
 * betting, bet accepted, spin and take. Which actions are open depends on shared flags.
 * isWinValueClaimed decides whether RotateWheel plays the spin, and isNoRotation then decides
 * whether taking shows Rebet. isWinSpriteChanged keeps the win-highlight loops alive. The
 * activeGlows dictionary holds one glow loop per image. Every animation is a coroutine on this
 * component, so it has to be stopped here: hiding the glowing object does not stop it.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace FunTripleChance
{
    public class UIManager : MonoBehaviour
    {
        [Header("Zoom")]
        public bool isZoomedOn = true;

        [Header("Script Refences")]
        public FunTripleChanceAnim funTripleChanceAnim;
        public TriplesTableController triplesTableController;
        public HistoryBase historyPrefab;

        [Header("UI References Amount")]
        public TextMeshProUGUI m_TotalBetPlaced;
        public TextMeshProUGUI m_TotalWinAmount;
        float winAmount = 0;

        //------------Center Image Title
        public SpineTripleFunController spineTripleFunController;
        public Sprite centerBallTitle;

        //------------Time
        public TextMeshProUGUI m_TimerText;
        public TextMeshProUGUI m_TimerText_Right;
        public TextMeshProUGUI m_TimerText_Left;

        //------------Bottom message box
        public TextMeshProUGUI m_BottomMessageBox;

        //--------------Buttons

        [Header("Non Betable Buttons")]
        [SerializeField] public Button m_TakeButton;
        [SerializeField] public Button m_BetButton;
        [SerializeField] private Button m_DoubleButton;
        public Button m_RebetButton;
        [SerializeField] public Button m_CloseButton;

        [Header("Betable Buttons")]
        [SerializeField] private Button[] m_BetableButtons;
        public Button[] m_CoinsButtons;
        public Button[] m_AllGlowBetableButtons;

        [Header("Table Controller")]
        public Button[] m_TableControllerButtons;

        [Header("Not Enough Coins Image")]
        [SerializeField] private GameObject m_NotEnoughCoins;

        [Header("Close Bet After 2200")]
        public Button m_ClearButton1;
        public Button CancelSpecificBet1;
        public GameObject m_TimerText_LeftObject;

        public Button m_ClearButton2;
        public Button CancelSpecificBet2;
        public GameObject m_TimerText_RightObject;

        public Button m_ClearButton3;
        public Button CancelSpecificBet3;

        [Header("Zoom On Off Buttons")]
        public Button ZoomOn;
        public Button ZoomOff;

        [Header("Sprite references")]
        private int currentIndex = 0;
        public float changeInterval = 1f;

        /// <summary>
        /// Set in Awake, which runs before any Start, so the other scripts' Start methods and later
        /// callbacks can reach this instance.
        /// </summary>
        public static UIManager Instance
        {
            get; private set;
        }

        private void Awake()
        {
            // The first UIManager to wake keeps the slot. Any later one destroys its whole
            // GameObject, not just the component.
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                Destroy(this.gameObject);
            }
        }

        [Header("Timer Frozen")]
        public Image Timer;
        public Sprite TimerDefault;
        public Sprite TimerPink;

        private Coroutine timerCoroutine;

        /// <summary>
        /// Starts true so the first RotateWheel plays. It is false while a win is shown and not yet
        /// taken, which makes RotateWheel skip the spin.
        /// </summary>
        private bool isWinValueClaimed = true;

        [Header("Win Button Glow")]
        public GameObject BetOkGlow;
        public GameObject PrevGlow;
        public GameObject TakeGlow;

        /// <summary>
        /// Set by RotateWheel when it skips a spin. OnTakeButtonClicked reads it to decide whether
        /// to show the Rebet button.
        /// </summary>
        public bool isNoRotation;

        /// <summary>
        /// Handles of the win-highlight loops started by StartSpriteChangeByName, kept so
        /// StopSpriteChange can end them mid-fade.
        /// </summary>
        private List<Coroutine> activeSpriteCoroutines = new List<Coroutine>();
        /// <summary>
        /// One looping glow per Image. This lets HandleGlow ignore a repeated "on" and stop the
        /// right loop on "off".
        /// </summary>
        private Dictionary<Image, Coroutine> activeGlows = new Dictionary<Image, Coroutine>();
        /// <summary>
        /// Loop condition for every ChangeSprite coroutine. Clearing it ends each loop after its
        /// current fade-out.
        /// </summary>
        public bool isWinSpriteChanged;
        /// <summary>
        /// Set true when a bet is sent; cleared again on take and rebet.
        /// </summary>
        [HideInInspector]
        public bool isBetAccepted = false;

        [Header("Result Panel")]
        public Button m_ResultPanel;
        public Button m_ResultClose;
        public GameObject m_ResultObject;

        public string mainMenuScence;

        //--fun extra
        public GameObject TitleStart;
        public GameObject CenterRedStar;

        private void Start()
        {
            // If the connection is already down, this leaves for the main menu before any wiring
            // below matters.
            CheckForInternet();
            // The result panel pieces are optional, so each is null-checked. The buttons below are
            // used without checks and must be assigned.
            if (m_ResultObject != null)
            {
                m_ResultObject.SetActive(false);
            }
            //-----Result

            if (m_ResultPanel != null)
            {
                m_ResultPanel.onClick.AddListener(() =>
                {
                    if (m_ResultObject != null) { m_ResultObject.SetActive(true); }
                });
            }
            if (m_ResultClose != null)
            {
                m_ResultClose.onClick.AddListener(() =>
                {
                    if (m_ResultObject != null) { m_ResultObject.SetActive(false); }
                });
            }
            //result=============

            m_NotEnoughCoins.SetActive(false);

            m_TakeButton.onClick.AddListener(OnTakeButtonClicked);
            m_BetButton.onClick.AddListener(OnBetButtonClicked);

            m_DoubleButton.onClick.AddListener(OnDoubleButtonClicked);
            m_RebetButton.onClick.AddListener(OnRebetButtonClicked);
            m_CloseButton.onClick.AddListener(OnCloseButtonClicked);

            //--------

            m_ClearButton1.onClick.AddListener(OnClearButtonClicked);
            CancelSpecificBet1.onClick.AddListener(CancelSpecificBetClicked);

            m_ClearButton2.onClick.AddListener(OnClearButtonClicked);
            CancelSpecificBet2.onClick.AddListener(CancelSpecificBetClicked);

            m_ClearButton3.onClick.AddListener(OnClearButtonClicked);
            CancelSpecificBet3.onClick.AddListener(CancelSpecificBetClicked);

            // All three clear/cancel pairs share the same two handlers and start hidden.
            m_ClearButton1.gameObject.SetActive(false);
            CancelSpecificBet1.gameObject.SetActive(false);
            m_ClearButton2.gameObject.SetActive(false);
            CancelSpecificBet2.gameObject.SetActive(false);
            m_ClearButton3.gameObject.SetActive(false);
            CancelSpecificBet3.gameObject.SetActive(false);

            ZoomOn.onClick.AddListener(() => ZoomOnClicked());
            ZoomOff.onClick.AddListener(() => ZoomOffClicked());
            // Disables the zoom button that matches the current state, so the only click on offer
            // switches to the other state.
            if (isZoomedOn)
            {
                ZoomOn.interactable = false;
            }
            else
            {
                ZoomOff.interactable = false;
            }

            AssignBetButtonSerialNumbers();

            // Glow objects start hidden and fully transparent, so the first LoopGlow fade begins
            // from invisible.
            BetOkGlow.SetActive(false);
            PrevGlow.SetActive(false);
            TakeGlow.SetActive(false);

            if (BetOkGlow) BetOkGlow.GetComponent<Image>().color = SetAlpha(BetOkGlow.GetComponent<Image>().color, 0);
            if (PrevGlow) PrevGlow.GetComponent<Image>().color = SetAlpha(PrevGlow.GetComponent<Image>().color, 0);
            if (TakeGlow) TakeGlow.GetComponent<Image>().color = SetAlpha(TakeGlow.GetComponent<Image>().color, 0);


            //------fun code
            m_BottomMessageBox.text = "Please Bet to Start Game . Minimum Bet=1";
            m_TakeButton.interactable = false;
            // DeActiveReBet shows Bet and hides Rebet, so a fresh screen always offers Bet first.
            DeActiveReBet();
            GlowTitleStark(true);
            GlowCenterStar(true);

            SoundManager.Instance.PlayWelcomeSound();
        }

        private void Update()
        {
            // Enter tries Bet first and falls back to Rebet. Because ActiveReBet and DeActiveReBet
            // show only one of them at a time, the activeInHierarchy check picks the visible one.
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
            if (Input.GetKeyDown(KeyCode.Space))
            {
                if (m_TakeButton != null && m_TakeButton.interactable && m_TakeButton.gameObject.activeInHierarchy)
                {
                    Debug.LogError("Take Button Clicked KeyBoarddd");
                    OnTakeButtonClicked();
                }

            }

            // Escape leaves only when the Close button is interactable; otherwise it just logs.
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


        }

        #region CheckingInternetConnection

        public void CheckForInternet()
        {
            // Acts only when a NetworkConnectivity instance exists and reports no connection.
            // Unity applies LoadScene after the current frame, so the PlayerPrefs write on the
            // next line still runs.
            if (NetworkConnectivity.Instance != null && !NetworkConnectivity.Instance.IsInternetAvailable())
            {
                OnCloseButtonClicked();
                PlayerPrefs.SetInt("NoInternet", 1);

            }

        }

        #endregion
        /// <summary>
        /// Restores an unclaimed win from ApiHandler on entry. With a positive amount it shows the
        /// amount, opens only Take and marks the win unclaimed, so the next RotateWheel is skipped.
        /// Zero or less leaves Take closed. The PlayerPrefs key records which case applied.
        /// </summary>
        public void CheckPreviousWinnValue()
        {
            if (ApiHandler.Instance.GetWinAmountValue() > 0)
            {
                PlayerPrefs.SetInt("FirstRoundCompletedTripleFun", 1);

                m_TotalWinAmount.text = ApiHandler.Instance.GetWinAmountValue().ToString();
                m_BottomMessageBox.text = "Congratulations!!! You Win.";
                m_TakeButton.interactable = true;
                GlowTake(true);
                SetButtonInteractable(false);
                isWinValueClaimed = false;
            }
            else
            {
                PlayerPrefs.SetInt("FirstRoundCompletedTripleFun", 0);

                m_TakeButton.interactable = false;
                GlowTake(false);
                isWinValueClaimed = true;
            }
        }

        /// <summary>
        /// Collects a shown win and returns the screen to betting. The order matters:
        /// StopBetWinGlow calls DeActiveReBet, so ActiveReBet has to come after it for Rebet to
        /// stay visible.
        /// </summary>
        public void OnTakeButtonClicked()
        {
            ApiHandler.Instance.CloseBooster();

            #region CheckingInternetConnection
            // Runs after CloseBooster, so the booster is closed even when the scene is left for
            // lack of a connection.
            if (NetworkConnectivity.Instance != null && !NetworkConnectivity.Instance.IsInternetAvailable())
            {
                OnCloseButtonClicked();
                PlayerPrefs.SetInt("NoInternet", 1);
                return;
            }
            #endregion

            StopBetWinGlow();
            spineTripleFunController.DisableCenterAnim();

            SoundManager.Instance.PlayTakeButtonSound();
            BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();

            // Counts down from the amount currently displayed, not from ApiHandler's value. For
            // example, a display of "10" animates 10, 7, 4, 3, 2, 1, 0.
            if (float.TryParse(m_TotalWinAmount.text, out float result))
            {
                // Start the count-down animation towards 0 (instead of decreasing instantly)
                AnimateWinAmount(result, true); // 'true' means count down to 0
            }
            else
            {
                // If parsing fails, just set the text directly
                m_TotalWinAmount.text = "0";
            }

            funTripleChanceAnim.SetStartSprite();
            StopBetWinGlow();

            m_BottomMessageBox.text = "You can either make a Bet or Press BETOK Button.";
            GlowTake(false);
            GlowPrev(true);

            ApiHandler.Instance.SetTake();

            // Rebet is offered only if the last RotateWheel actually spun. After a skipped spin
            // the Bet button stays.
            if (!isNoRotation)
            {
                ActiveReBet();
            }

            // Unfreezes the timer and asks ApiHandler for it again only when it was frozen.
            if (ApiHandler.Instance.isTimerFrozen)
            {
                ApiHandler.Instance.isTimerFrozen = false;
                ApiHandler.Instance.GetTimer();
            }

            // SetButtonInteractable does not cover Take, so Take is closed separately after the
            // bet controls reopen.
            SetButtonInteractable(true);
            m_TakeButton.interactable = false;
            isBetAccepted = false;

            isWinValueClaimed = true;

            // The wheel update runs 0.5 s later through Invoke and reads
            // ApiHandler.Instance.latestHistoryData at that moment, not when this request is made.
            ApiHandler.Instance.GetHistory(ApiHandler.Instance.gameId);
            Invoke(nameof(SetWheel), 0.5f);
        }

        private void SetWheel()
        {

            spineTripleFunController.SetInitialAnim(ApiHandler.Instance.latestHistoryData);
        }
        //Toggle Timer Animation
        public void StartTimerEffect()
        {
            // Guarded so repeated calls never start a second toggling loop. StopTimerEffect clears
            // the handle so the effect can start again.
            if (timerCoroutine == null)
            {
                timerCoroutine = StartCoroutine(TimerEffect());
            }
        }
        public void ClearRoulleteValue()
        {
            funTripleChanceAnim.CenterBall.sprite = centerBallTitle;
        }

        public void StopTimerEffect()
        {
            // The default sprite is restored only if the effect was running. The sprite may be
            // left pink when the loop stops.
            if (timerCoroutine != null)
            {
                StopCoroutine(timerCoroutine);
                timerCoroutine = null;
                Timer.sprite = TimerDefault; // Reset to default
            }
        }

        private IEnumerator TimerEffect()
        {
            // Flips between the two sprites every 0.2 s, a full default-pink cycle every 0.4 s,
            // until StopTimerEffect stops it.
            while (true)
            {
                // Toggle between TimerDefault and TimerPink
                Timer.sprite = Timer.sprite == TimerDefault ? TimerPink : TimerDefault;

                // Wait for 0.2 seconds before toggling again
                yield return new WaitForSeconds(0.2f);
            }
        }
        /// <summary>
        /// Both zoom handlers call the same two toggles. funTripleChanceAnim's scale state
        /// therefore stays in step with isZoomedOn only because each button is disabled once its
        /// state is active.
        /// </summary>
        private void ZoomOnClicked()
        {
            isZoomedOn = true;
            ZoomOn.interactable = false;
            ZoomOff.interactable = true;
            funTripleChanceAnim.TogglelLeftScaleImage();
            funTripleChanceAnim.TogglelRightScaleImage();

        }

        private void ZoomOffClicked()
        {
            isZoomedOn = false;
            ZoomOn.interactable = true;
            ZoomOff.interactable = false;
            funTripleChanceAnim.TogglelLeftScaleImage();
            funTripleChanceAnim.TogglelRightScaleImage();
        }
        private void AssignBetButtonSerialNumbers()
        {
            // The serial number is the index in m_BetableButtons. A button without BetAmount is
            // skipped but still uses up its index: if element 2 lacks it, element 3 still gets 3.
            for (int i = 0; i < m_BetableButtons.Length; i++)
            {
                BetAmount betAmount = m_BetableButtons[i].GetComponent<BetAmount>();
                if (betAmount != null)
                {
                    betAmount.SetSerialNumber(i);
                }
            }
        }
        public void CancelSpecificBetClicked()
        {
            BetManager.Instance.CancelSpecificBet();
            // Once no stake remains, the prompt is restored and the BetOk glow stops.
            if (BetManager.Instance.GetTotalBetAmount() <= 0)
            {
                m_BottomMessageBox.text = "Please Bet to Start Game . Minimum Bet -1";
                GlowBetOk(false);
            }
        }

        public void SetTotalBetPlacedValue()
        {
            m_TotalBetPlaced.text = BetManager.Instance.GetTotalBetAmount().ToString();

        }

        public void RotateWheel()
        {
            // The spin plays only once the last win was taken. The zoom scale animation runs only
            // in zoomed mode. isWinAnimCompleted is cleared for the animation that follows.
            if (isWinValueClaimed)
            {
                if (isZoomedOn)
                {
                    funTripleChanceAnim.SetAnimButtonInteractable(true);
                    funTripleChanceAnim.RouletteScaleAnimation();

                }
                isWinAnimCompleted = false;
                spineTripleFunController.PlayTargetAnimation();
                isNoRotation = false;

            }
            else
            {
                // With an unclaimed win the spin is skipped. Bet is shown instead of Rebet, and
                // isNoRotation tells OnTakeButtonClicked to keep it that way.
                Debug.LogError("NO ROTATION FOR THIS TIME!");
                DeActiveReBet();
                isNoRotation = true;
            }
        }

        /// <summary>
        /// Opens the bet table for the first digit, then highlights three buttons named from the
        /// digits. For digits 1, 5, 6 these are Bet_156, Bet_56 and Bet_6.
        /// </summary>
        public void SetPrevWinValueGlow(int digit1, int digit2, int digit3)
        {

            triplesTableController.OpenBetTable(digit1);

            string buttonName1 = $"{digit1}{digit2}{digit3}"; // Example: Bet_156
            string buttonName2 = $"{digit2}{digit3}";        // Example: Bet_56
            string buttonName3 = $"{digit3}";                // Example: Bet_6

            // Call the sprite change function with each button name
            StartSpriteChangeByName("Bet_" + buttonName1);
            StartSpriteChangeByName("Bet_" + buttonName2);
            StartSpriteChangeByName("Bet_" + buttonName3);
        }

        /// <summary>
        /// Same table and three-name highlight as SetPrevWinValueGlow.
        /// </summary>
        public void SetWinValueGlow(int digit1, int digit2, int digit3)
        {
            triplesTableController.OpenBetTable(digit1);

            string buttonName1 = $"{digit1}{digit2}{digit3}"; // Example: Bet_156
            string buttonName2 = $"{digit2}{digit3}";        // Example: Bet_56
            string buttonName3 = $"{digit3}";                // Example: Bet_6

            // Call the sprite change function with each button name

            StartSpriteChangeByName("Bet_" + buttonName1);
            StartSpriteChangeByName("Bet_" + buttonName2);
            StartSpriteChangeByName("Bet_" + buttonName3);
        }


        /// <summary>
        /// Matches names case-insensitively and uses the first match in m_AllGlowBetableButtons. A
        /// missing name only logs a warning and leaves isWinSpriteChanged as it was.
        /// </summary>
        public void StartSpriteChangeByName(string buttonName)
        {
            // Find the button by name
            Button targetButton = m_AllGlowBetableButtons.FirstOrDefault(btn => btn.gameObject.name.Equals(buttonName, StringComparison.OrdinalIgnoreCase));

            if (targetButton != null)
            {
                // Start the sprite change on the button's Image
                var coroutine = StartCoroutine(ChangeSprite(targetButton.GetComponent<Image>()));
                activeSpriteCoroutines.Add(coroutine);
                isWinSpriteChanged = true;
            }
            else
            {
                Debug.LogWarning($"Button with name {buttonName} not found in m_AllGlowBetableButtons.");
            }
        }



        public bool isWinAnimCompleted = true;

        /// <summary>
        /// Pulses the image green, alpha 0 to 1 and back, each half taking 0.25 s. The loop is
        /// checked only between full pulses, so clearing the flag ends it after the current
        /// fade-out unless the coroutine is stopped.
        /// </summary>
        private IEnumerator ChangeSprite(Image buttonImage)
        {
            isWinSpriteChanged = true;
            while (isWinSpriteChanged)
            {
                // Fade in
                yield return StartCoroutine(FadeColor(buttonImage, new Color(50f / 255f, 255f / 255f, 0f / 255f, 0), 0.25f, true));

                // Fade out
                yield return StartCoroutine(FadeColor(buttonImage, new Color(50f / 255f, 255f / 255f, 0f / 255f, 1), 0.25f, false));
            }

        }
        /// <summary>
        /// Only the alpha of targetColor is ignored: fadeIn alone picks 0 to 1 or 1 to 0. On the
        /// last frame the elapsed time reaches the duration and Lerp clamps, so the end alpha is
        /// hit exactly.
        /// </summary>
        private IEnumerator FadeColor(Image image, Color targetColor, float duration, bool fadeIn)
        {
            // Re-enables the image because StopSpriteChange disables it.
            image.enabled = true;
            float time = 0;
            Color startColor = fadeIn ? new Color(targetColor.r, targetColor.g, targetColor.b, 0) : new Color(targetColor.r, targetColor.g, targetColor.b, 1);
            Color endColor = fadeIn ? new Color(targetColor.r, targetColor.g, targetColor.b, 1) : new Color(targetColor.r, targetColor.g, targetColor.b, 0);

            while (time < duration)
            {
                time += Time.deltaTime;
                float alpha = Mathf.Lerp(startColor.a, endColor.a, time / duration);
                image.color = new Color(targetColor.r, targetColor.g, targetColor.b, alpha);
                yield return null;
            }
        }


        /// <summary>
        /// Does nothing unless a win highlight was started, so its DeActiveReBet side effect only
        /// happens after highlights ran.
        /// </summary>
        public void StopBetWinGlow()
        {
            if (isWinSpriteChanged)
            {
                StopSpriteChange();
            }
        }

        /// <summary>
        /// Clears the flag and stops every stored loop right away, mid-fade. It then hides every
        /// button in m_AllGlowBetableButtons, not only the ones that glowed, and resets them to
        /// transparent white. It also calls DeActiveReBet, which shows Bet and hides Rebet.
        /// </summary>
        public void StopSpriteChange()
        {
            DeActiveReBet();
            isWinSpriteChanged = false;
            foreach (Coroutine coroutine in activeSpriteCoroutines)
            {
                if (coroutine != null)
                {
                    StopCoroutine(coroutine);
                }
            }
            activeSpriteCoroutines.Clear();

            // Reset alpha of all buttons
            foreach (Button button in m_AllGlowBetableButtons)
            {
                Image buttonImage = button.GetComponent<Image>();
                if (buttonImage != null)
                {
                    buttonImage.enabled = false;
                    Color color = Color.white;
                    color.a = 0;
                    buttonImage.color = color;
                }
            }
        }



        public void ShowNotEnoughCoins()
        {
            m_BottomMessageBox.text = "Score Insufficient.";
        }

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
        /// Reads the round's win from ApiHandler. Zero clears the player's bets through BetManager.
        /// A positive win opens Take and marks the win unclaimed without locking the bet controls
        /// here. Zero or less reopens the bet controls and closes Take.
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
        /// Switches Bet, Double, Rebet, the first two clear/cancel pairs and every table, bet and
        /// coin button together. Take, Close and the third clear/cancel pair keep their own state.
        /// </summary>
        public void SetButtonInteractable(bool value)
        {
            m_BetButton.interactable = value;
            m_DoubleButton.interactable = value;
            m_RebetButton.interactable = value;

            m_ClearButton1.interactable = value;
            CancelSpecificBet1.interactable = value;
            m_ClearButton2.interactable = value;
            CancelSpecificBet2.interactable = value;

            foreach (Button button in m_TableControllerButtons)
            {
                button.interactable = value;
            }
            foreach (Button button in m_BetableButtons)
            {
                button.interactable = value;
            }
            foreach (Button button in m_CoinsButtons)
            {
                button.interactable = value;
            }

        }
        /// <summary>
        /// Does nothing when the total stake is zero or less.
        /// </summary>
        public void OnBetButtonClicked()
        {
            //Place Bet Api
            if (BetManager.Instance.GetTotalBetAmount() > 0)
            {
                #region CheckingInternetConnection
                if (NetworkConnectivity.Instance != null && !NetworkConnectivity.Instance.IsInternetAvailable())
                {
                    OnCloseButtonClicked();
                    PlayerPrefs.SetInt("NoInternet", 1);
                    return;
                }
                #endregion

                isBetAccepted = true;
                m_BottomMessageBox.text = "Your Bet Has Been Accepted.";
                // Everything is locked first, and then Rebet alone is reopened. Swapping these two
                // steps would leave Rebet closed.
                SetButtonInteractable(false);
                GlowBetOk(false);

                m_RebetButton.interactable = true;


                print("Bet Button Clicked Print the Ticket");
                // StopBetWinGlow comes after the ticket check. If highlights were running, it also
                // switches the visible button back to Bet.
                BetManager.Instance.CheckPlayerPlacedBets();
                StopBetWinGlow();

            }

        }

        public void OnCloseButtonClicked()
        {
            SceneManager.LoadScene(mainMenuScence);

        }
        /// <summary>
        /// Checks funds and reports a shortfall, else doubles every stake.
        /// </summary>
        private void OnDoubleButtonClicked()
        {
            // Equal amounts pass the check. For example, 100 coins against a 100 stake doubles,
            // while 100 against 150 only shows the message.
            if (PlayerData.Instance.GetTotalCoins() < BetManager.Instance.GetTotalBetAmount())
            {
                Debug.Log("Not enough coins Double Wala!");
              Instance.ShowNotEnoughCoins();
                return;
            }
            BetManager.Instance.DoubleBet();
        }

        /// <summary>
        /// Clears the accepted flag, shows Bet, opens table 0, restores bets through BetManager and
        /// makes BetOk glow, prompting the player to confirm.
        /// </summary>
        private void OnRebetButtonClicked()
        {
            isBetAccepted = false;
            DeActiveReBet();

            StopBetWinGlow();
            triplesTableController.OpenBetTable(0);
            BetManager.Instance.Rebet();
            GlowBetOk(true);

            StopBetWinGlow();
            spineTripleFunController.DisableCenterAnim();


        }

        /// <summary>
        /// Stops the BetOk glow before BetManager clears the bets.
        /// </summary>
        private void OnClearButtonClicked()
        {
            GlowBetOk(false);
            BetManager.Instance.ClearAllBetAndReturnCoins();
        }

        public void GlowTitleStark(bool value)
        {
            Image img = TitleStart.GetComponent<Image>();
            HandleGlow(TitleStart, img, value);
        }

        public void GlowCenterStar(bool value)
        {
            Image img = CenterRedStar.GetComponent<Image>();
            HandleGlow(CenterRedStar, img, value);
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
        /// The glow coroutine runs on this component, not on obj, so hiding obj alone would leave
        /// it running. It is stopped explicitly and alpha is zeroed so the next start fades in from
        /// invisible.
        /// </summary>
        private void HandleGlow(GameObject obj, Image img, bool value)
        {
            if (value)
            {
                obj.SetActive(true);
                // A second "on" call for an image that already glows is a no-op. No duplicate loop
                // is started.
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
                img.color = SetAlpha(img.color, 0);
            }
        }

        /// <summary>
        /// An image whose GameObject is named "Strar2" pulses once per second, any other twice per
        /// second. Each half of the cycle is one fade.
        /// </summary>
        private IEnumerator LoopGlow(Image image)
        {
            float duration;
            if (image.gameObject.name == "Strar2")
            {
                duration = 1f;
            }
            else
            {
                duration = 0.5f;
            }

            while (true)
            {
                yield return FadeImageAlpha(image, 0f, 1f, duration / 2);
                yield return FadeImageAlpha(image, 1f, 0f, duration / 2);
            }
        }

        /// <summary>
        /// Keeps the image's RGB as it was when the fade began and varies only alpha. It then snaps
        /// to the target so the next fade starts from an exact value.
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
        /// Color is a struct, so the parameter is a copy, and the changed value must be assigned
        /// back by the caller.
        /// </summary>
        private Color SetAlpha(Color color, float alpha)
        {
            color.a = alpha;
            return color;
        }


        /// <summary>
        /// Shows Rebet in place of Bet, with its glow. DeActiveReBet reverses all three changes.
        /// </summary>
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

        public void ShowMaxBetReached()
        {
            m_BottomMessageBox.text = "Maximum Bet Limit is 5000.";
            // Invoke finds the method by name, so this string must match ResetMessage exactly. The
            // prompt returns after 2 s.
            Invoke("ResetMessage", 2f);
        }

        private void ResetMessage()
        {
            m_BottomMessageBox.text = "Please Bet to Start Game . Minimum Bet -1";
        }

        /// <summary>
        /// Handle of the running win-count animation, so a new one can stop it before both write
        /// the same text.
        /// </summary>
        private Coroutine winAmountCoroutine;
        /// <summary>
        /// Shared by all count animations, so rapid animations together still play at most one tick
        /// per 0.07 s.
        /// </summary>
        private float lastTickSoundTime = 0f;


        // Call this method to start the win amount animation
        public void AnimateWinAmount(float targetAmount, bool countDown = false)
        {
            // Stop any previous coroutine to prevent conflicts
            if (winAmountCoroutine != null)
                StopCoroutine(winAmountCoroutine);

            // Start the coroutine for the win amount animation
            winAmountCoroutine = StartCoroutine(CountWinAmount(targetAmount, countDown));
        }

        // Coroutine to count the win amount over time (either count-up or count-down)
        private IEnumerator CountWinAmount(float targetAmount, bool countDown)
        {
            // Generate the sequence of values using the decay formula (this can now count both ways)
            List<int> decaySequence = GenerateDecaySequence(Mathf.RoundToInt(targetAmount), decayFactor: 2f / 3f, minValue: 1);

            // If counting up, reverse the sequence so it increases
            if (!countDown)
            {
                // Reversing the decay list gives rising steps. For a target of 10 it shows 0, 1,
                // 2, 3, 4, 7, 10.
                decaySequence.Reverse();
            }

            // The starting value matches the first displayed step, so no tick sounds for that step
            // in either direction.
            int previousAmount = countDown ? Mathf.RoundToInt(targetAmount) : 0; // Start the count

            // Loop through the decay sequence and animate the count
            foreach (int amount in decaySequence)
            {
                // Check if the amount has changed, and play the sound if it has
                bool amountChanged = false;
                if (countDown && amount < previousAmount)
                {
                    amountChanged = true;
                }
                else if (!countDown && amount > previousAmount)
                {
                    amountChanged = true;
                }

                // With 0.08 s between steps, the 0.07 s gap normally lets every changed step tick.
                // Only unrelated calls from another animation can silence one.
                if (amountChanged && Time.time - lastTickSoundTime >= 0.07f)
                {
                    SoundManager.Instance.PlayTickSound(); // Play fun sound when value changes
                    lastTickSoundTime = Time.time;
                }

                previousAmount = amount; // Update for next comparison
                m_TotalWinAmount.text = amount.ToString();
                yield return new WaitForSeconds(0.08f); // Adjust the delay if animation is too slow
            }

            // Ensure the final value is exactly correct
            m_TotalWinAmount.text = countDown ? "0" : Mathf.RoundToInt(targetAmount).ToString();
        }

        /// <summary>
        /// Multiplies by the factor until the value drops below minValue, skipping rounded repeats,
        /// and always appends 0. For 10 the values 10, 6.67, 4.44, 2.96, 1.98, 1.32 round to 10, 7,
        /// 4, 3, 2, 1, then 0 is added. A start below minValue, such as 0, yields just [0].
        /// </summary>
        private List<int> GenerateDecaySequence(int startAmount, float decayFactor = 2f / 3f, int minValue = 1)
        {
            List<int> decayList = new List<int>();

            // Apply decay formula repeatedly
            for (float current = startAmount; current >= minValue; current *= decayFactor)
            {
                int roundedValue = Mathf.RoundToInt(current);

                // Add unique values only
                if (decayList.Count == 0 || decayList[decayList.Count - 1] != roundedValue)
                {
                    decayList.Add(roundedValue);
                }
            }

            // Ensure 0 is always at the end of the sequence
            decayList.Add(0);

            return decayList;
        }

    }
}
