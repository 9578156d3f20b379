/*
 * Drives the table screen of a card betting round: it binds the on-screen and keyboard controls,
 * shows bet totals, win amounts and status messages, and runs the pulsing glows, the timer alert
 * and the title animation. Bet state comes from BetManager, and win amounts and timer state come
 * from ApiHandler; this class turns them into button states and text. A win sets isWinValueClaimed
 * to false, which keeps the Take button live, blocks the next card shuffle in RotateCard and
 * suppresses the Rebet swap. Pressing Take clears that flag again. The glows are looping
 * coroutines: the BET OK, Prev and Take glows are tracked per Image in a dictionary, and the
 * single win-cell glow is kept in its own fields.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace FunAB
{
    public class UIManager : MonoBehaviour
    {
        /// <summary>
        /// Singleton handle set in Awake; other code reaches this screen through it.
        /// </summary>
        public static UIManager Instance { get; private set; }
        public CardShuffle cardShuffle;
        public ChipsGrand chipsPrefab;
        public HistoryBase historyPrefab;
        public TextMeshProUGUI m_TotalBetPlaced;
        public TextMeshProUGUI m_TotalWinAmount;
        /// <summary>
        /// Set to true in Start; nothing else in this class writes it.
        /// </summary>
        public bool isWinAnimCompleted;
        /// <summary>
        /// Last win value read from ApiHandler in SetTotalWinAmountValue, and then written into
        /// m_TotalWinAmount.
        /// </summary>
        private float winAmount = 0f;
        public TextMeshProUGUI m_BottomMessageBox;
        public TextMeshProUGUI m_TimerText;
        public TextMeshProUGUI m_TimerZeroText;
        public Image m_TimerFill;
        /// <summary>
        /// Timer colours captured in Start, before any alert, so ResetAlertTimer can restore the
        /// look the scene was authored with.
        /// </summary>
        private Color originalTextColor;
        private Color originalFillColor;
        /// <summary>
        /// The running red/white fill pulse; it is kept so that a second alert replaces the first
        /// pulse instead of running alongside it.
        /// </summary>
        private Coroutine animationCoroutine;
        [SerializeField] public Button m_TakeButton;
        [SerializeField] public Button m_BetButton;
        [SerializeField] private Button m_DoubleButton;
        [SerializeField] public Button m_CloseButton;
        public Button[] m_BetableButtons;
        public Button[] m_CoinsButtons;

        [SerializeField] private GameObject m_NotEnoughCoins;

        public Button m_ClearButton;
        public Button CancelSpecificBet;
        public Button m_RebetButton;

        public GameObject BetOkGlow; 
        public GameObject PrevGlow;
        public GameObject TakeGlow;

        [Header("Card Sprites")]
        public Sprite Card1;
        public Sprite Card2;
        public Sprite Card3;
        public Sprite Card4;
        public Sprite Card5;
        public Sprite Card6;
        public Sprite Card7;
        public Sprite Card8;
        public Sprite Card9;
        public Sprite Card10;
        public Sprite Card11;
        public Sprite Card12;
        public Sprite Card13;
        public GameObject Fun;
        public GameObject Ab;

        public Button m_AndarButton;
        public Button m_BaharButton;
        public List<BetAmount> allBetAmounts;

        public Button m_ResultPanel;
        public Button m_ResultClose;
        public GameObject m_ResultObject;

        public bool isNoRotation;
        /// <summary>
        /// One looping fade per Image for the BET OK, Prev and Take glows; the key check in
        /// HandleGlow keeps repeated "on" calls from stacking extra coroutines on the same Image.
        /// </summary>
        private Dictionary<Image, Coroutine> activeGlows = new Dictionary<Image, Coroutine>();

        /// <summary>
        /// Win-cell glows, indexed 0 to 23 by FilterWinGlow.
        /// </summary>
        public GameObject[] glowObjects;

        /// <summary>
        /// The win-cell glow currently lit, remembered so StopBetWinGlow can restore its alpha
        /// before hiding it.
        /// </summary>
        private GameObject activeGlow;

        private Coroutine glowCoroutine;

        [HideInInspector] public bool isBetAccepted = false;


        public string mainMenuScence ;

        private Coroutine winAmountCoroutine;
        /// <summary>
        /// Shared across count animations, so ticks stay at least 0.07 s apart even when one
        /// animation replaces another.
        /// </summary>
        private float lastTickSoundTime = 0f;


        /// <summary>
        /// True when there is no unpaid win. RotateCard only shuffles when this is true, and
        /// OnTakeButtonClicked sets it back to true.
        /// </summary>
        private bool isWinValueClaimed = true;
        /// <summary>
        /// The first UIManager to wake becomes Instance.
        /// </summary>
        void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                Destroy(gameObject); // Prevent duplicates when switching scenes
            }
        }
        void Start()
        {
            isWinAnimCompleted = true;
            // Runs before any listener is bound, so with no connection the main menu scene is
            // loaded right away.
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
 
            // Starts with the coin warning, Clear and single-bet cancel hidden; they appear only
            // through other code.
            m_NotEnoughCoins.SetActive(false);
            m_ClearButton.gameObject.SetActive(false);
            CancelSpecificBet.gameObject.SetActive(false);

            m_TakeButton.onClick.AddListener(OnTakeButtonClicked);
            m_BetButton.onClick.AddListener(OnBetButtonClicked);
            m_DoubleButton.onClick.AddListener(OnDoubleButtonClicked);
            m_RebetButton.onClick.AddListener(OnRebetButtonClicked);
            m_ClearButton.onClick.AddListener(OnClearButtonClicked);
            m_CloseButton.onClick.AddListener(OnCloseButtonClicked);
            CancelSpecificBet.onClick.AddListener(CancelSpecificBetClicked);
            TitleAnimate();

            // Read after the buttons are bound but before any alert can recolour the timer.
            originalTextColor = m_TimerText.color;
            originalFillColor = m_TimerFill.color;


            BetOkGlow.SetActive(false);
            PrevGlow.SetActive(false);
            TakeGlow.SetActive(false);

            // Glows start hidden with alpha 0, so the first fade-in of each starts from nothing
            // instead of flashing at full alpha.
            if (BetOkGlow)
                BetOkGlow.GetComponent<Image>().color = SetAlpha(BetOkGlow.GetComponent<Image>().color, 0f);
            if (PrevGlow)
                PrevGlow.GetComponent<Image>().color = SetAlpha(PrevGlow.GetComponent<Image>().color, 0f);
            if (TakeGlow)
                TakeGlow.GetComponent<Image>().color = SetAlpha(TakeGlow.GetComponent<Image>().color, 0f);

            m_BottomMessageBox.text = "Please Bet to Start Game . Minimum Bet=10";


            // Shows Bet and hides Rebet for the first round, and turns off the Prev glow.
            DeActiveReBet();

            m_TakeButton.interactable = false;

            SoundManager.Instance.PlayWelcomeSound();
        }
        /// <summary>
        /// Keyboard shortcuts only act when the matching button is non-null, interactable and
        /// active in the hierarchy, so they follow the same rules as clicking. Enter fires Bet if
        /// it qualifies and otherwise Rebet, never both on one press.
        /// </summary>
        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)) // Enter or KeypadEnter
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


            // Escape leaves for the main menu only while the Close button is interactable.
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
        /// <summary>
        /// Does nothing when there is no NetworkConnectivity instance. SceneManager.LoadScene
        /// finishes loading only after the current frame, so the "NoInternet" flag is still written
        /// before the scene changes.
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
        /// Restores a win left unpaid from before. A positive ApiHandler win shows the amount,
        /// enables only Take among the controls set here, and marks the win unclaimed. Zero or less
        /// resets the "FirstRoundCompletedFunAB" preference to 0 and leaves Take disabled.
        /// </summary>
        public void CheckPreviousWinnValue()
        {
            if (ApiHandler.Instance.GetWinAmountValue() > 0)
            {
                print("Previous Win Value");
                m_TotalWinAmount.text = ApiHandler.Instance.GetWinAmountValue().ToString();
                m_BottomMessageBox.text = "Congratulations!!! You Win.";
                PlayerPrefs.SetInt("FirstRoundCompletedFunAB", 1);

                m_TakeButton.interactable = true;

                GlowTake(true);

                SetButtonInteractable(false);

                isWinValueClaimed = false;
            }
            else
            {
                print("No Previous Win Value Claimed");
                PlayerPrefs.SetInt("FirstRoundCompletedFunAB", 0);
                m_TakeButton.interactable = false;

                GlowTake(false);

                isWinValueClaimed = true;
            }
        }

        /// <summary>
        /// Pays out the shown win and returns the table to betting. The booster is closed even
        /// before the connectivity check. The win text counts down to 0, and bets are cleared
        /// without refunding coins. After that, ApiHandler is told of the take, and a frozen timer
        /// is unfrozen and requested again. Betting controls are re-enabled last, and Take is
        /// disabled again.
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

            SoundManager.Instance.PlayTakeButtonSound();

            BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();

            // A text that fails to parse, such as an empty string, skips the countdown and just
            // shows "0".
            if (float.TryParse(m_TotalWinAmount.text, out float currentAmount))
            {
                AnimateWinAmount(currentAmount, true);
            }
            else
            {
                m_TotalWinAmount.text = "0";
            }

            StopBetWinGlow();
            m_BottomMessageBox.text = "You can either make a Bet or Press BETOK Button.";
            GlowTake(false);
            GlowPrev(true);

            ApiHandler.Instance.SetTake();
            // When the last RotateCard skipped the shuffle, the Bet button stays visible instead
            // of swapping to Rebet.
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
            isWinValueClaimed = true;
            isBetAccepted = false;
        }

        /// <summary>
        /// An unclaimed win blocks the shuffle. In that case the Rebet button is hidden and
        /// isNoRotation is set, which OnTakeButtonClicked later reads.
        /// </summary>
        public void RotateCard()
        {
            if (isWinValueClaimed)
            {
                cardShuffle.ShuffleCards();
                isNoRotation = false;
                Debug.LogError("ROTATION FOR THIS TIME!");

            }
            else
            {
                Debug.LogError("NO ROTATION FOR THIS TIME!");
                DeActiveReBet();
                isNoRotation = true;
            }
        }

        /// <summary>
        /// Turns all three timer parts red and starts a fresh fill pulse. Any earlier pulse is
        /// stopped first, so only one coroutine writes the fill colour.
        /// </summary>
        public void SetAlertTimer()
        {
            m_TimerText.color = Color.red;
            m_TimerFill.color = Color.red;
            m_TimerZeroText.color = Color.red;
            if (animationCoroutine != null)
            {
                StopCoroutine(animationCoroutine);
            }
            animationCoroutine = StartCoroutine(AnimateFillColor());
        }

        /// <summary>
        /// Endless loop: the fill fades red to white over 0.3 s, then back over 0.3 s, about 0.6 s
        /// a cycle. It stops only when ResetAlertTimer or SetAlertTimer stops it. Color.Lerp clamps
        /// its factor, so a long frame cannot overshoot the end colour.
        /// </summary>
        IEnumerator AnimateFillColor()
        {
            float duration = 0.3f;
            Color startColor = Color.red;
            Color endColor = Color.white;

            while (true)
            {
                float elapsed = 0f;
                while (elapsed < duration)
                {
                    elapsed += Time.deltaTime;
                    m_TimerFill.color = Color.Lerp(startColor, endColor, elapsed / duration);
                    yield return null;
                }

                elapsed = 0f;
                while (elapsed < duration)
                {
                    elapsed += Time.deltaTime;
                    m_TimerFill.color = Color.Lerp(endColor, startColor, elapsed / duration);
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Restores the colours captured in Start and ends the pulse. The null check lets this be
        /// called when no alert is running.
        /// </summary>
        public void ResetAlertTimer()
        {
            m_TimerText.color = originalTextColor;
            m_TimerFill.color = originalFillColor;
            m_TimerZeroText.color = originalTextColor;
            if (animationCoroutine != null)
            {
                StopCoroutine(animationCoroutine);
                animationCoroutine = null;
            }
        }
        /// <summary>
        /// Four 0.7 s scale steps, pulsing the first title object and then the second, make a 2.8 s
        /// cycle that repeats for the life of the tween.
        /// </summary>
        void TitleAnimate()
        {
            DOTween.Sequence()
              .Append(Fun.transform.DOScale(1.15f, 0.7f))
              .Append(Fun.transform.DOScale(1f, 0.7f))
              .Append(Ab.transform.DOScale(1.15f, 0.7f))
              .Append(Ab.transform.DOScale(1f, 0.7f))
              .SetLoops(-1); // -1 = infinite loop
        }

        /// <summary>
        /// The message is checked after the cancel, so it reflects the total left once this bet
        /// is removed.
        /// </summary>
        public void CancelSpecificBetClicked()
        {
            BetManager.Instance.CancelSpecificBet();

            // A total below 5 after the cancel, including 0 once the last chip is gone, also turns
            // off the BET OK glow so it stops asking for confirmation.
            if (BetManager.Instance.GetTotalBetAmount() < 5)
            {
                m_BottomMessageBox.text = "Please Bet to Start Game . Minimum Bet -5";
                GlowBetOk(false);
            }
        }

        public void SetTotalBetPlacedValue()
        {
            m_TotalBetPlaced.text = BetManager.Instance.GetTotalBetAmount().ToString();
        }
        public void ShowNotEnoughCoins()
        {
            m_BottomMessageBox.text = "Score Insufficient.";
        }

        /// <summary>
        /// Pops the warning in over 0.5 s with an overshooting ease, holds it about 2 s, then
        /// shrinks it over 0.5 s. It is deactivated only when the shrink completes, so it stays
        /// visible while it scales down.
        /// </summary>
        IEnumerator ShowAndHideNotEnoughCoins()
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
        /// Applies the round result from ApiHandler. A win of 0 discards the placed bets without
        /// refunding coins and re-enables betting. A positive win lights Take and marks the win
        /// unclaimed, and leaves the other controls as they are. The amount is shown in either
        /// case.
        /// </summary>
        public void SetTotalWinAmountValue()
        {
            winAmount = ApiHandler.Instance.GetWinAmountValue();

            if(winAmount == 0)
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
        /// Maps a result string to a glow index: "1" to "13" go to 0 to 12, and the remaining
        /// eleven strings go to 13 to 23 in the order listed. Any other string only logs a warning
        /// and lights nothing.
        /// </summary>
        public void FilterWinGlow(string value)
        {
            switch (value)
            {
                case "1": SetWinValueGlow(0); break;
                case "2": SetWinValueGlow(1); break;
                case "3": SetWinValueGlow(2); break;
                case "4": SetWinValueGlow(3); break;
                case "5": SetWinValueGlow(4); break;
                case "6": SetWinValueGlow(5); break;
                case "7": SetWinValueGlow(6); break;
                case "8": SetWinValueGlow(7); break;
                case "9": SetWinValueGlow(8); break;
                case "10": SetWinValueGlow(9); break;
                case "11": SetWinValueGlow(10); break;
                case "12": SetWinValueGlow(11); break;
                case "13": SetWinValueGlow(12); break;
                case "l": SetWinValueGlow(13); break;
                case "c": SetWinValueGlow(14); break;
                case "k": SetWinValueGlow(15); break;
                case "f": SetWinValueGlow(16); break;
                case "c-l": SetWinValueGlow(17); break;
                case "k-f": SetWinValueGlow(18); break;
                case "1-2-3-4-5-6": SetWinValueGlow(19); break;
                case "7Special": SetWinValueGlow(20); break;
                case "8-9-10-11-12-13": SetWinValueGlow(21); break;
                case "under": SetWinValueGlow(22); break;
                case "bahar": SetWinValueGlow(23); break;


                default:
                    Debug.LogWarning("Unknown glow value: " + value);
                    break;
            }
        }


        /// <summary>
        /// Indexes glowObjects directly, so the array must hold at least 24 entries for every index
        /// FilterWinGlow can pass. The pulse starts only if the object has an Image.
        /// </summary>
        public void SetWinValueGlow(int value)
        {
            print("Winning Number For Glowww: " + value);

            activeGlow = glowObjects[value];
            activeGlow.SetActive(true);

            Image image = activeGlow.GetComponent<Image>();
            if (image != null)
            {
                glowCoroutine = StartCoroutine(LoopBetGlow(image));
            }
        }

        /// <summary>
        /// Hides every win glow and ends the tracked pulse. The last lit glow has its alpha reset
        /// to 1, so a glow frozen mid-fade does not come back dim the next time it is shown.
        /// </summary>
        public void StopBetWinGlow()
        {
            foreach (var g in glowObjects)
                g.SetActive(false);

            // Stop coroutine if it exists
            if (glowCoroutine != null)
            {
                StopCoroutine(glowCoroutine);
                glowCoroutine = null;
            }

            // Reset alpha of last glow object to full (to prevent stuck fade)
            if (activeGlow != null)
            {
                Image img = activeGlow.GetComponent<Image>();
                if (img != null)
                {
                    Color c = img.color;
                    c.a = 1f; // Reset alpha to fully visible
                    img.color = c;
                }

                activeGlow.SetActive(false);
                activeGlow = null;
            }
        }

        /// <summary>
        /// Fades alpha 0 to 1 over 0.3 s and back, keeping the Image's current RGB. Alpha is
        /// computed before time advances, so each half starts exactly at its start value.
        /// </summary>
        IEnumerator LoopBetGlow(Image img)
        {
            float duration = 0.3f;

            while (true)
            {
                float time = 0;
                while (time < duration)
                {
                    float a = Mathf.Lerp(0f, 1f, time / duration);
                    Color c = img.color;
                    c.a = a;
                    img.color = c;
                    time += Time.deltaTime;
                    yield return null;
                }

                time = 0;
                while (time < duration)
                {
                    float a = Mathf.Lerp(1f, 0f, time / duration);
                    Color c = img.color;
                    c.a = a;
                    img.color = c;
                    time += Time.deltaTime;
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Switches every betting control at once, including both button arrays. Take and Close are
        /// not touched; callers set Take separately, often right after this call.
        /// </summary>
        public void SetButtonInteractable(bool value)
        {
            m_BetButton.interactable = value;
            m_DoubleButton.interactable = value;
            m_RebetButton.interactable = value;
            m_ClearButton.interactable = value;
            CancelSpecificBet.interactable = value;
            foreach (var button in m_BetableButtons)
            {
                button.interactable = value;
            }

            foreach (var button in m_CoinsButtons)
            {
                button.interactable = value;
            }
        }
        /// <summary>
        /// Only a total of 5 or more is accepted; anything less does nothing and gives no message.
        /// The character is shown and Clear hidden before the connectivity check, so those two
        /// changes happen even when the scene is then left.
        /// </summary>
        public void OnBetButtonClicked()
        {
            if (BetManager.Instance.GetTotalBetAmount() > 4)
            {
                cardShuffle.character1.gameObject.SetActive(true);
                m_ClearButton.gameObject.SetActive(false);
                if (NetworkConnectivity.Instance != null && !NetworkConnectivity.Instance.IsInternetAvailable())
                {
                    OnCloseButtonClicked();
                    PlayerPrefs.SetInt("NoInternet", 1);
                    return;
                }
                Debug.LogError("BetAccepted");
                StopBetWinGlow();
                isBetAccepted = true;
                m_BottomMessageBox.text = "Your Bet Has Been Accepted.";
                SetButtonInteractable(false);
                GlowBetOk(false);


                // Rebet is turned back on after the blanket disable, so it stays usable once the
                // bet is accepted.
                m_RebetButton.interactable = true;

                print("Bet Button Clicked Print the Ticket");
                BetManager.Instance.CheckPlayerPlacedBets();
            }
        }
        public void OnCloseButtonClicked()
        {
            SceneManager.LoadScene(mainMenuScence);
        }
        /// <summary>
        /// Doubling adds the current total again, so the coins must cover at least that total. For
        /// example, a 50 total with 40 coins shows "Score Insufficient." and places nothing.
        /// </summary>
        private void OnDoubleButtonClicked()
        {
            if (PlayerData.Instance.GetTotalCoins() < BetManager.Instance.GetTotalBetAmount())
            {
                Debug.Log("Not enough coins Double Wala!");
                Instance.ShowNotEnoughCoins();
                return;
            }
            BetManager.Instance.DoubleBet();
        }
        /// <summary>
        /// Clears the accepted flag before re-placing the previous bets, then swaps back to the Bet
        /// button and lights BET OK to ask for confirmation.
        /// </summary>
        private void OnRebetButtonClicked()
        {
            isBetAccepted = false;
            DeActiveReBet();
            BetManager.Instance.Rebet();
            GlowBetOk(true);
        }
        private void OnClearButtonClicked()
        {
            GlowBetOk(false);
            // Andar and Bahar are made clickable again before the bets are cleared and their coins
            // returned.
            m_AndarButton.interactable = true;
            m_BaharButton.interactable = true;
            BetManager.Instance.ClearAllBetAndReturnCoins();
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
        /// Turning a glow on is idempotent per Image: a second "on" call keeps the one running
        /// loop. Turning it off stops and forgets the loop and forces alpha to 0, so the next fade
        /// starts from invisible.
        /// </summary>
        private void HandleGlow(GameObject obj, Image img, bool value)
        {
            if (value)
            {
                obj.SetActive(true);
                if (!activeGlows.ContainsKey(img))
                {
                    var coroutine = StartCoroutine(LoopGlow(img));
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

                // Ensure alpha = 0 when off
                img.color = SetAlpha(img.color, 0f);
            }
        }


        /// <summary>
        /// One cycle is 0.5 s: a 0.25 s fade in, then a 0.25 s fade out, repeated until HandleGlow
        /// stops it.
        /// </summary>
        IEnumerator LoopGlow(Image image)
        {
            float duration = 0.5f;
            while (true)
            {
                yield return FadeImageAlpha(image, 0f, 1f, duration / 2f);
                yield return FadeImageAlpha(image, 1f, 0f, duration / 2f);
            }
        }

        /// <summary>
        /// The colour is sampled once at the start, so only alpha changes during the fade. The
        /// final assignment sets the exact end value, including when duration is zero or less and
        /// the loop never runs.
        /// </summary>
        IEnumerator FadeImageAlpha(Image image, float from, float to, float duration)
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

        Color SetAlpha(Color color, float alpha)
        {
            color.a = alpha;
            return color;
        }
        /// <summary>
        /// Bet and Rebet are swapped so only one is shown at a time, and the Prev glow follows the
        /// Rebet button.
        /// </summary>
        public void ActiveReBet()
        {
            print("Active ReBet");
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
            m_BottomMessageBox.text = "Maximum Bet Limit is 10000.";
            // Each call schedules its own reset after 2 s. A message set by other code in that
            // window is overwritten back to the default prompt.
            Invoke(nameof(ResetMessage), 2f);
        }

        private void ResetMessage()
        {
            m_BottomMessageBox.text = "Please Bet to Start Game . Minimum Bet -5";
        }

        /// <summary>
        /// Each sprite is the first entry in cardShuffle.CardValue whose name equals the given
        /// string exactly. When no sprite matches, an error is logged and that card's image and
        /// visibility are left as they were.
        /// </summary>
        public void SetCards(string andarCardValue, string baharCardValue)
        {
            print("SetCards: " + andarCardValue + " " + baharCardValue);

            Sprite foundAndarCard = cardShuffle.CardValue.Find(card => card.name == andarCardValue);
            if (foundAndarCard != null)
            {
                cardShuffle.Andar.gameObject.SetActive(true);
                cardShuffle.Andar.sprite = foundAndarCard;
            }
            else
            {
                Debug.LogError($"❌ Andar card sprite not found for value: {andarCardValue}");
            }

            Sprite foundBaharCard = cardShuffle.CardValue.Find(card => card.name == baharCardValue);
            if (foundBaharCard != null)
            {
                cardShuffle.Bahar.gameObject.SetActive(true);
                cardShuffle.Bahar.sprite = foundBaharCard;
            }
            else
            {
                Debug.LogError($"❌ Bahar card sprite not found for value: {baharCardValue}");
            }
        }
        /// <summary>
        /// Only one count runs at a time. Starting a new one stops the old one mid-way, and the new
        /// one then writes the text from its own first value.
        /// </summary>
        public void AnimateWinAmount(float targetAmount, bool countDown = false)
        {
            // Stop any running coroutine
            if (winAmountCoroutine != null)
            {
                StopCoroutine(winAmountCoroutine);
            }

            // Start new coroutine
            winAmountCoroutine = StartCoroutine(CountWinAmount(targetAmount, countDown));
        }
        /// <summary>
        /// Steps through a decaying sequence with 0.08 s between steps. Counting down from 100
        /// shows 100, 67, 44, 30, 20, 13, 9, 6, 4, 3, 2, 1, 0, which takes about 1 s. Counting up
        /// plays the same sequence reversed, from 0 to 100.
        /// </summary>
        private IEnumerator CountWinAmount(float targetAmount, bool countDown)
        {
            List<int> sequence = GenerateDecaySequence(Mathf.RoundToInt(targetAmount), decayFactor: 0.6666667f, minValue: 1);
            if (!countDown)
                sequence.Reverse(); // Count up instead of down

            // The start value equals the first shown value in either direction, so the first step
            // never ticks.
            int previousAmount = countDown ? Mathf.RoundToInt(targetAmount) : 0;

            foreach (int value in sequence)
            {
                bool valueChanged = false;
                if (countDown && value < previousAmount) valueChanged = true;
                else if (!countDown && value > previousAmount) valueChanged = true;

                // The 0.07 s gap is shorter than the 0.08 s step, so normally each changed value
                // ticks once.
                if (valueChanged && Time.time - lastTickSoundTime >= 0.07f)
                {
                    SoundManager.Instance.PlayTickSound();
                    lastTickSoundTime = Time.time;
                }

                previousAmount = value;

                m_TotalWinAmount.text = value.ToString();
                yield return new WaitForSeconds(0.08f);
            }

            // Sets the final text directly, so it ends at 0 or the rounded target even if the
            // sequence ends elsewhere.
            m_TotalWinAmount.text = countDown ? "0" : Mathf.RoundToInt(targetAmount).ToString();
        }

        /// <summary>
        /// Multiplies by the decay factor and records each rounded value while the running value is
        /// at least minValue, skipping a repeat of the previous value. A start of 1 gives [1, 0],
        /// and a start of 0 or less gives just [0], because of the trailing 0.
        /// </summary>
        private List<int> GenerateDecaySequence(int startAmount, float decayFactor = 0.6666667f, int minValue = 1)
        {
            List<int> sequence = new List<int>();
            float current = startAmount;

            while (current >= minValue)
            {
                int rounded = Mathf.RoundToInt(current);

                // Only add if it differs from the previous value
                if (sequence.Count == 0 || sequence[sequence.Count - 1] != rounded)
                {
                    sequence.Add(rounded);
                }

                current *= decayFactor;
            }

            // Ensure zero is added at the end
            sequence.Add(0);

            return sequence;
        }
    }
}
