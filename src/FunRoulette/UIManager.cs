/*
 * Runs the roulette screen's interface. Start wires the bet, rebet, double, clear, take, cancel
 * and close buttons, and Update maps the Enter, Space and Escape keys onto the same handlers.
 * Round state lives in isWinValueClaimed, isBetAccepted and isNoRotation. A positive win from
 * ApiHandler locks betting until the take handler counts the win down and turns betting back on,
 * and RotateWheel spins only once that win is claimed. Pulsing glows are coroutines kept in two
 * dictionaries, so each one can be stopped and its alpha reset. Bet totals come from BetManager,
 * coins from PlayerData, and win values, timer and history from ApiHandler.
 */
using DG.Tweening;
using FunRoulette;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace FunRoulette
{
    public class UIManager : MonoBehaviour
    {
        // Game Objects
        public RouletteAnimations rouletteAnimations;
        public ChipsGrand chipsPrefab;
        public HistoryBase historyPrefab;
        public TextMeshProUGUI m_TotalBetPlaced;
        public TextMeshProUGUI m_TotalWinAmount;
        /// <summary>
        /// Holds the last win fetched by SetTotalWinAmountValue. The take handler does not read it;
        /// it parses the displayed text instead.
        /// </summary>
        private float winAmount;
        public TextMeshProUGUI m_BottomMessageBox;
        public TextMeshProUGUI m_TimerText;
        public TextMeshProUGUI m_DemoGameMessage;

        public Button m_RebetButton;
        [SerializeField] public Button m_TakeButton;
        [SerializeField] public Button m_BetButton;
        [SerializeField] private Button m_DoubleButton;
        [SerializeField] private Button m_ClearButton;
        [SerializeField] public Button m_CloseButton;
        /// <summary>
        /// While true, RotateWheel zooms the roulette and OnBetButtonClicked restores the table
        /// scale.
        /// </summary>
        public bool isZoomedOn = true;    // Track current zoom state

        [SerializeField] private Button[] m_TableBetableButtons;
        /// <summary>
        /// SetWinGlow and ResetGlow search these buttons by exact name, such as "MBet_17", so
        /// renaming a button in the scene breaks its win glow.
        /// </summary>
        [SerializeField] private Button[] m_TableGlowButtons;
        [SerializeField] private GameObject m_NotEnoughCoins;
        [SerializeField] private Button CancelSpecificBet;

        // Iamges
        public Image Title;
        public Sprite TitleSpritesShine;
        public Sprite TitleSpritesDefalut;
        public Sprite[] TitleSprites;
        public Image Diamond;
        public Sprite DefaultDiamond;
        public Sprite[] DiamondSprites;

        // scalling flag
        public bool isTableScaled = false;
        public bool isRouletteScaled = false;
        public bool hasScaledTable = false; // Flag to track if table has been scaled

        public Button[] m_BetableButtons;
        public Button[] m_CoinsButtons;

        // glow
        public GameObject TimerGlow;
        public GameObject BetOkGlow;
        public GameObject CancelGlow;
        public GameObject PrevGlow;
        public GameObject TakeGlow;
        /// <summary>
        /// A non-null value means the timer is blinking. StartTimerBlink checks it so it never
        /// starts a second loop.
        /// </summary>
        private Coroutine timerBlinkCoroutine;
        /// <summary>
        /// Index of the next title sprite. It wraps through the modulo in LoopTilteSpriteChange.
        /// </summary>
        private int currentIndex = 0;
        private float blinkInterval = 0.3f; // Time between blink state changes    

        // text timing
        private float m_TitleChangeInterval = 0.2f;

        // flags
        private bool isWinValueClaimed = true;
        public bool isWinAnimCompleted = true;
        public GameObject Table;
        /// <summary>
        /// Order matters. SetWinGlow and ResetGlow try MBet_ first and stop at the first name
        /// match, so an LBet_ button is reached only when no MBet_ button carries that number.
        /// </summary>
        private readonly string[] buttonPrefixes = { "MBet_", "LBet_" };

        public Button m_ResultPanel;
        public Button m_ResultClose;
        public GameObject m_ResultObject;

        // glow for getting wins
        private Dictionary<Image, Coroutine> activeGlows = new Dictionary<Image, Coroutine>();
        /// <summary>
        /// Keyed by the full button name, such as "MBet_17". ResetAllWinGlows splits the key on '_'
        /// to get the number back.
        /// </summary>
        private Dictionary<string, Coroutine> glowCoroutines = new Dictionary<string, Coroutine>();
        public bool isDeviceFold = false;
        // scaling animations
        private Coroutine animationCoroutine; // Coroutine reference
        public float animationSpeed = 0.2f; // Speed of animation

        public SpineRoulleteController spineRoulleteController;

        // No Rotation 
        public bool isNoRotation = false;

        public static UIManager Instance { get; private set; }
        /// <summary>
        /// Keeps one instance: the first Awake claims Instance, and any later copy destroys its own
        /// GameObject.
        /// </summary>
        private void Awake()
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

        private void Start()
        {
            // CheckForInternet does not end Start, so the setup below still runs even when it has
            // asked for the menu scene.
            CheckForInternet();

            m_DemoGameMessage.text = "";
            // Heights from 900 to 950 inclusive count as a fold device. For example, a height of
            // 920 stretches the table to (1.2, 1, 1). SetBackTableScale applies the same rule
            // again later.
            if (Screen.height >= 900 && Screen.height <= 950)
            {
                isDeviceFold = true;
                Table.GetComponent<RectTransform>().localScale = new Vector3(1.2f, 1.0f, 1.0f);
            }
            else
            {
                isDeviceFold = false;
            }
            // The title loop uses a modulo by the array length, so it starts only when there is at
            // least one sprite.
            if (TitleSprites.Length != 0)
            {
                LoopTilteSpriteChange();
            }
            if (m_ResultObject != null) m_ResultObject.SetActive(false);

            if (m_ResultPanel != null)
            {
                m_ResultPanel.onClick.AddListener(() =>
                {
                    if (m_ResultObject != null) m_ResultObject.SetActive(true);
                });
            }

            // Subscribe Result panel Close button
            if (m_ResultClose != null)
            {
                m_ResultClose.onClick.AddListener(() =>
                {
                    if (m_ResultObject != null) m_ResultObject.SetActive(false);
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
            m_BottomMessageBox.text = "Please Bet to Start Game . Minimum Bet=1";
            // The glows start hidden and fully transparent, so the first fade from HandleGlow
            // begins at alpha 0.
            BetOkGlow.SetActive(false);
            PrevGlow.SetActive(false);
            TakeGlow.SetActive(false);
            if (BetOkGlow)
            {
                Image image = BetOkGlow.GetComponent<Image>();
                image.color = SetAlpha(image.color, 0f);
            }

            if (PrevGlow)
            {
                Image image = PrevGlow.GetComponent<Image>();
                image.color = SetAlpha(image.color, 0f);
            }

            if (TakeGlow)
            {
                Image image = TakeGlow.GetComponent<Image>();
                image.color = SetAlpha(image.color, 0f);
            }
            // Glow buttons setter
            DeActiveReBet();

            // Take stays disabled until CheckPreviousWinnValue or SetTotalWinAmountValue finds a
            // positive win.
            m_TakeButton.interactable = false;

            SoundManager.Instance.PlayWelcomeSound();
        }

        private void Update()
        {
            // Enter fires Bet when that button is usable and visible, otherwise Rebet. ActiveReBet
            // and DeActiveReBet keep only one of the two shown.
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
            // Space claims the win only when Take is interactable and visible, the same as a click
            // would require.
            if (Input.GetKeyDown(KeyCode.Space) && m_TakeButton != null && m_TakeButton.interactable && m_TakeButton.gameObject.activeInHierarchy)
            {
                Debug.LogError("Take Button Clicked KeyBoarddd");
                OnTakeButtonClicked();
            }
            // Escape leaves for the main menu only while the close button is interactable.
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
        /// The check is skipped when no NetworkConnectivity instance exists. When offline, it loads
        /// the menu scene and stores NoInternet = 1.
        /// </summary>
        public void CheckForInternet()
        {
            if (NetworkConnectivity.Instance!=null)
            {
                if (!NetworkConnectivity.Instance.IsInternetAvailable())
                {
                    OnCloseButtonClicked();
                    PlayerPrefs.SetInt("NoInternet", 1);
                    return;
                }
                
            }       
        }
        /// <summary>
        /// Restores a win that was never claimed. A positive value is shown, Take is enabled,
        /// betting is locked and the win is marked unclaimed. The FirstRoundCompletedRoulletee
        /// preference is set to 1 or 0 to match.
        /// </summary>
        public void CheckPreviousWinnValue()
        {
            if (ApiHandler.Instance.GetWinAmountValue() > 0)
            {
                print("Previous Win Value");
                m_TotalWinAmount.text = ApiHandler.Instance.GetWinAmountValue().ToString();
                PlayerPrefs.SetInt("FirstRoundCompletedRoulletee", 1);
                m_BottomMessageBox.text = "Congratulations!!! You Win.";
                m_TakeButton.interactable = true;
                GlowTake(true);
                SetButtonInteractable(false);
                isWinValueClaimed = false;
            }
            else
            {
                print("No Previous Win Value Claimed");
                PlayerPrefs.SetInt("FirstRoundCompletedRoulletee", 0);
                m_TakeButton.interactable = false;
                GlowTake(false);
                isWinValueClaimed = true;
                
            }
        }
       
        /// <summary>
        /// Calling this while already blinking does nothing.
        /// </summary>
        public void StartTimerBlink()
        {
            if (timerBlinkCoroutine == null)
            {
                timerBlinkCoroutine = StartCoroutine(TimerBlink());
            }
        }

        public void StopTimerBlink()
        {
            if (timerBlinkCoroutine != null)
            {
                StopCoroutine(timerBlinkCoroutine);
                timerBlinkCoroutine = null;
                TimerGlow.SetActive(false);
            }
        }

        /// <summary>
        /// Toggles every 0.3 s, so one on-off cycle takes 0.6 s. It runs until StopTimerBlink stops
        /// it and hides the glow.
        /// </summary>
        private IEnumerator TimerBlink()
        {
            while (true)
            {
                TimerGlow.SetActive(!TimerGlow.activeSelf);
                yield return new WaitForSeconds(blinkInterval);
            }
        }

        /// <summary>
        /// The four Glow methods each take the Image from their glow object and hand both to
        /// HandleGlow.
        /// </summary>
        public void GlowBetOk(bool value)
        {
            Image img = BetOkGlow.GetComponent<Image>();
            HandleGlow(BetOkGlow, img, value);
        }

        public void GlowCancel(bool value)
        {
            Image img = CancelGlow.GetComponent<Image>();
            HandleGlow(CancelGlow, img, value);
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
        /// Turning a glow on activates it and starts one loop. Turning it off stops the loop and
        /// forces alpha to 0, so a later start fades in from transparent, not from wherever the
        /// last fade stopped.
        /// </summary>
        private void HandleGlow(GameObject obj, Image img, bool value)
        {
            if (value)
            {
                obj.SetActive(true);
                if (!activeGlows.ContainsKey(img))
                {
                    Coroutine co = StartCoroutine(LoopGlow(img));
                    activeGlows[img] = co;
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

                // Reset alpha to 0
                img.color = SetAlpha(img.color, 0f);
            }
        }

        private IEnumerator LoopGlow(Image image)
        {
            // Each fade gets half of this, 0.25 s, so one full in-and-out pulse takes 0.5 s.
            float duration = 0.5f; // Half cycle duration

            while (true)
            {
                // Fade In
                yield return FadeImageAlpha(image, 0f, 1f, duration / 2f);
                // Fade Out
                yield return FadeImageAlpha(image, 1f, 0f, duration / 2f);
            }
        }

        /// <summary>
        /// The colour is read once and only its alpha changes. On the last frame elapsed/duration
        /// can go past 1, which Mathf.Lerp clamps, and the final assignment lands exactly on the
        /// target.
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

            // Ensure final alpha
            image.color = SetAlpha(color, to);
        }

        /// <summary>
        /// Color is a struct, so this changes a copy. Callers must assign the result back to
        /// image.color.
        /// </summary>
        private Color SetAlpha(Color color, float alpha)
        {
            color.a = alpha;
            return color;
        }
      
        /// <summary>
        /// Claims a win in this order: close the booster, check the network, drop bets without
        /// refunding, clear win glows, count the shown win down, tell the API, switch to Rebet
        /// unless the last spin was skipped, resume a frozen timer, re-enable betting, and refresh
        /// history.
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
            if (!ApiHandler.Instance.isExeBuild)
            {
                SoundManager.Instance.PlayTakeButtonSound();
            }
            // this is for double click prevention
            BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
            ResetAllWinGlows();
            // The amount comes from the displayed text, not from winAmount. Text that is not a
            // number resets the display to "0" with no count animation.
            if (float.TryParse(m_TotalWinAmount.text, out float parsedWinAmount))
            {
                AnimateWinAmount(parsedWinAmount, true);
                
            }
            else
            {
                m_TotalWinAmount.text = "0";
            }
            m_BottomMessageBox.text = "You can either make a Bet or Press BETOK Button.";
            GlowTake(false);
            GlowPrev(true);
            ApiHandler.Instance.SetTake();
            if (!isNoRotation)
            {
                ActiveReBet();
            }
           
            // While a win is pending the API timer may be frozen. Claiming the win unfreezes it
            // and asks for the timer again.
            if (ApiHandler.Instance.isTimerFrozen)
            {
                ApiHandler.Instance.isTimerFrozen = false;
                ApiHandler.Instance.GetTimer();
            }
            SetButtonInteractable(true);
            m_TakeButton.interactable = false;
            isWinValueClaimed = true;
            isBetAccepted = false;
            ApiHandler.Instance.GetHistory(ApiHandler.Instance.gameId);
            // Invoke calls the method by its name string, so renaming SetWheel stops this call
            // without any compile error.
            Invoke("SetWheel", 0.5f);
        }
        void SetWheel()
        {
            // Passes the latest history from ApiHandler to the wheel controller to set its
            // starting animation.
            spineRoulleteController.SetInitialAnimTake(ApiHandler.Instance.latestHistoryData);
        }

        public void SetBackTableScale()
        {
            if (Screen.height >= 900 && Screen.height <= 950)
            {
                Table.GetComponent<RectTransform>().localScale = new Vector3(1.2f, 1.0f, 1.0f);
            }
        }
        /// <summary>
        /// The sequence is endless and linked to this object, so leaving the scene kills it, and
        /// it runs only when TitleSprites is not empty, since the modulo needs a non-zero length.
        /// </summary>
        private void LoopTilteSpriteChange()
        {
            // ON TIME TICK CHANGE THE SPRITES
            Sequence titleSequence = DOTween.Sequence()
          .AppendInterval(m_TitleChangeInterval)
          .AppendCallback(() =>
          {
              // Shows the current sprite, then moves on. For example, with 4 sprites the index
              // runs 0, 1, 2, 3, 0.
              Title.sprite = TitleSprites[currentIndex];
              // Cycle through the trail images
              currentIndex = (currentIndex + 1) % TitleSprites.Length;
          })
          .SetLoops(-1) // Infinite loop for continuous animation
          .SetLink(gameObject);
        }

        /// <summary>
        /// Only one diamond loop runs at a time; a second call does nothing.
        /// </summary>
        public void StartDiamondAnimation()
        {
            if (animationCoroutine != null)
            {
                return;
            }
            animationCoroutine = StartCoroutine(AnimateDiamond());
        }

        public void StopDiamondAnimation()
        {
            if (animationCoroutine != null)
            {
                StopCoroutine(animationCoroutine);
                animationCoroutine = null;
            }
            // Ensure final sprite is DefaultDiamond
            Diamond.sprite = DefaultDiamond;
        }

        /// <summary>
        /// Changes the sprite every animationSpeed seconds (0.2 s by default). DiamondSprites must
        /// not be empty, because index 0 is read on the first pass.
        /// </summary>
        private IEnumerator AnimateDiamond()
        {
            int index = 0; // Track sprite index

            while (true)
            {
                Diamond.sprite = DiamondSprites[index];

                // Move to next sprite index
                index = (index + 1) % DiamondSprites.Length;

                yield return new WaitForSeconds(animationSpeed);
            }
        }
        /// <summary>
        /// Removes one bet through BetManager. When the total falls to zero, the prompt returns and
        /// the BetOk glow stops.
        /// </summary>
        public void CancelSpecificBetClicked()
        {
            BetManager.Instance.CancelSpecificBet();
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

        /// <summary>
        /// Set true when a bet is accepted. The take and rebet handlers set it back to false.
        /// </summary>
        [HideInInspector]public bool isBetAccepted = false;

        /// <summary>
        /// Spins only once the win is claimed: it first restores a scaled table, then zooms the
        /// roulette when zoom is on, then plays the spin. Otherwise it hides Rebet and sets
        /// isNoRotation.
        /// </summary>
        public void RotateWheel()
        {
            if (isWinValueClaimed)
            {
                if (isZoomedOn && isTableScaled)
                {
                    rouletteAnimations.RestoreTableScaleAnimation();
                }
                if (isZoomedOn)
                {
                    rouletteAnimations.RouletteScaleAnimation();
                }
                isWinAnimCompleted = false;
                spineRoulleteController.PlayTargetAnimation();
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
            // Only changes the bottom message; the popup coroutine below is not started here.
            m_BottomMessageBox.text = "Score Insufficient.";
        }
        /// <summary>
        /// The popup grows from zero with OutBack over 0.5 s, stays for 2 s, then shrinks over 0.5
        /// s. It is deactivated only when the shrink tween completes.
        /// </summary>
        private IEnumerator ShowAndHideNotEnoughCoins()
        {
            m_NotEnoughCoins.transform.localScale = Vector3.zero; // Start with zero scale
            m_NotEnoughCoins.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack); // Scale up with smooth effect

            m_NotEnoughCoins.SetActive(true);

            yield return new WaitForSeconds(2f); // Wait for 2 seconds

            m_NotEnoughCoins.transform.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack).OnComplete(() =>
            {
                m_NotEnoughCoins.SetActive(false); // Hide after animation completes
            });
        }


        /// <summary>
        /// Shared by every count animation. It spaces tick sounds at least 0.07 s apart.
        /// </summary>
        private float lastTickSoundTime = 0f;
        /// <summary>
        /// Name of the scene loaded by OnCloseButtonClicked. Escape, Close and every offline check
        /// lead there.
        /// </summary>
        public string mainMenuScence = "";
        public void SetTotalWinAmountValue()
        {
            // A zero win drops the placed bets without refund and re-enables betting. A positive
            // win enables Take and marks the win unclaimed, but leaves betting as it was.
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
        /// Switches every betting control together, including the chip buttons and the table-scale
        /// button. Take and Close are handled separately.
        /// </summary>
        public void SetButtonInteractable(bool value)
        {
            m_BetButton.interactable = value;
            m_DoubleButton.interactable = value;
            m_RebetButton.interactable = value;
            m_ClearButton.interactable = value;
            CancelSpecificBet.interactable = value;
            rouletteAnimations.ScaleTable.interactable = value;
            foreach (var btn in m_BetableButtons)
            {
                btn.interactable = value;
            }

            foreach (var btn in m_CoinsButtons)
            {
                btn.interactable = value;
            }
        }
        /// <summary>
        /// Does nothing when the total is zero. Otherwise it checks the network, restores the table
        /// zoom, locks betting, clears glows and hands the placed bets to
        /// BetManager.CheckPlayerPlacedBets.
        /// </summary>
        public void OnBetButtonClicked()
        {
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
                Debug.LogError("BetAccepted....");
                m_BottomMessageBox.text = "Your Bet Has Been Accepted.";
                print("Bet Button Clicked Print the Ticket");
                if (isZoomedOn)
                {
                    rouletteAnimations.RestoreTableScaleAnimation();
                }
                isBetAccepted = true;
                m_RebetButton.interactable = true;
                SetButtonInteractable(false);
                GlowBetOk(false);
                if (ApiHandler.Instance.isExeBuild)
                {
                    StopCancelGlow();
                }
                ResetAllWinGlows();
                BetManager.Instance.CheckPlayerPlacedBets();
            }
        }

        public void OnCloseButtonClicked()
        {
            SceneManager.LoadScene(mainMenuScence);
        }
        /// <summary>
        /// Compares the player's coins with the current bet total. For example, coins 150 and a
        /// total of 200 are refused with the insufficient-score message.
        /// </summary>
        private void OnDoubleButtonClicked()
        {
            if (PlayerData.Instance.GetTotalCoins() < BetManager.Instance.GetTotalBetAmount())
            {
                Debug.Log("Not enough coins Double Wala!");
                ShowNotEnoughCoins();
                return;
            }
            BetManager.Instance.DoubleBet();
        }
        /// <summary>
        /// Brings back the Bet button, replays bets through BetManager and clears win glows. BetOk
        /// glows only when the new total is at least 5.
        /// </summary>
        private void OnRebetButtonClicked()
        {
            isBetAccepted = false;
            DeActiveReBet();
            BetManager.Instance.Rebet();
            ResetAllWinGlows();
            if (BetManager.Instance.GetTotalBetAmount() >= 5)
            {
                GlowBetOk(true);
            }
        }
        /// <summary>
        /// Clears every bet with a refund and hides the BetOk glow object.
        /// </summary>
        private void OnClearButtonClicked()
        {
            if (ApiHandler.Instance.isExeBuild)
            {
                StopCancelGlow();
            }
            
            BetOkGlow.SetActive(false);
            BetManager.Instance.ClearAllBetAndReturnCoins();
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
        /// Swaps the Bet button for Rebet and starts the Prev glow.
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
        /// <summary>
        /// Set WinGlow and PulseGlow functionalities
        /// </summary>
        public void SetWinGlow(string number)
        {
            // For number "17", tries "MBet_17" on every glow button, then "LBet_17". If that
            // button's pulse is already running, it is restarted.
            Debug.LogError("SetWinGlow called with number: " + number);

            foreach (string prefix in buttonPrefixes)
            {
                string buttonName = prefix + number;

                foreach (Button btn in m_TableGlowButtons)
                {
                    if (btn != null && btn.name.Equals(buttonName))
                    {
                        BetAmount betAmount = btn.GetComponent<BetAmount>();
                        if (betAmount != null)
                        {
                            if (glowCoroutines.ContainsKey(buttonName))
                            {
                                StopCoroutine(glowCoroutines[buttonName]);
                                glowCoroutines.Remove(buttonName);
                            }

                            Coroutine glowCoroutine = StartCoroutine(PulseGlow(betAmount));
                            glowCoroutines[buttonName] = glowCoroutine;
                        }
                        else
                        {
                            Debug.LogWarning("Button '" + buttonName + "' does not have a BetAmount component.");
                        }
                        // Returns on the first name match even when the button has no BetAmount,
                        // so that match ends the search before the LBet_ prefix is tried.
                        return;
                    }
                }
            }

            Debug.LogWarning("No button found for number " + number + " in available prefixes.");
        }

        /// <summary>
        /// t grows by deltaTime/0.2, so each direction lasts 0.2 s and one pulse 0.4 s. When t
        /// overshoots, say to 1.05, Lerp clamps it, then t resets to 0 and the direction flips.
        /// Alpha goes to every image in BetHighligts.
        /// </summary>
        private IEnumerator PulseGlow(BetAmount betAmount)
        {
            float duration = 0.2f;
            float t = 0f;
            bool fadingIn = true;

            while (true)
            {
                t += Time.deltaTime / duration;

                float alpha = fadingIn ? Mathf.Lerp(0f, 1f, t) : Mathf.Lerp(1f, 0f, t);

                foreach (Image img in betAmount.BetHighligts)
                {
                    Color color = img.color;
                    color.a = alpha;
                    img.color = color;
                }

                if (t >= 1f)
                {
                    fadingIn = !fadingIn;
                    t = 0f;
                }

                yield return null;
            }
        }
        
        /// <summary>
        /// Also calls DeActiveReBet, so clearing glows brings the Bet button back. The keys are
        /// copied to a list first because ResetGlow removes entries during the loop. For example,
        /// "MBet_17" splits into "MBet" and "17".
        /// </summary>
        public void ResetAllWinGlows()
        {
            DeActiveReBet();
            // Get all running glow keys and stop by reusing ResetGlow()
            foreach (string key in glowCoroutines.Keys.ToList())
            {
                string[] parts = key.Split('_');
                if (parts.Length >= 2)
                {
                    string number = parts[1];
                    ResetGlow(number);
                }
            }

            // Clears any entries that ResetGlow could not remove because no button matched their
            // name.
            glowCoroutines.Clear();
        }

        
        /// <summary>
        /// Searches the same way as SetWinGlow, stops that button's pulse and sets every
        /// highlight's alpha to 0.
        /// </summary>
        public void ResetGlow(string number)
        {
            foreach (string prefix in buttonPrefixes)
            {
                string buttonName = prefix + number;

                foreach (Button btn in m_TableGlowButtons)
                {
                    if (btn != null && btn.name.Equals(buttonName))
                    {
                        BetAmount betAmount = btn.GetComponent<BetAmount>();
                        if (betAmount != null)
                        {
                            // Stop coroutine if running
                            if (glowCoroutines.ContainsKey(buttonName))
                            {
                                StopCoroutine(glowCoroutines[buttonName]);
                                glowCoroutines.Remove(buttonName);
                            }

                            // Reset all images to alpha 0
                            foreach (Image img in betAmount.BetHighligts)
                            {
                                Color color = img.color;
                                color.a = 0f;
                                img.color = color;
                            }
                        }
                        return;
                    }
                }
            }
        }


        public void ShowMaxBetReached()
        {
            m_BottomMessageBox.text = "Maximum Bet Limit is 5000.";
            // After 2 s, ResetMessage puts the default prompt back. Invoke finds it by name
            // string.
            Invoke("ResetMessage", 2);
        }
        private void ResetMessage()
        {
            m_BottomMessageBox.text = "Please Bet to Start Game . Minimum Bet -1";
        }
        /// <summary>
        /// AnimateWinAmount stops the previous count first, so two counts never write the win text
        /// at once.
        /// </summary>
        private Coroutine winAmountCoroutine;
        public void AnimateWinAmount(float targetAmount, bool countDown = false)
        {
            if (winAmountCoroutine != null)
            {
                StopCoroutine(winAmountCoroutine);
            }
            winAmountCoroutine = StartCoroutine(CountWinAmount(targetAmount, countDown));
        }
        private IEnumerator CountWinAmount(float targetAmount, bool countDown)
        {
            // For a target of 10 the sequence is 10, 7, 4, 3, 2, 1, 0. A count-down shows it as
            // is, and a count-up reverses it to run from 0 to 10. Each step waits 0.08 s, so these
            // 7 steps take about 0.56 s.
            List<int> decayValues = GenerateDecaySequence(Mathf.RoundToInt(targetAmount));
            if (!countDown)
            {
                decayValues.Reverse();
            }

            int previousAmount = countDown ? Mathf.RoundToInt(targetAmount) : 0;

            foreach (int value in decayValues)
            {
                bool shouldTick = false;

                // A tick plays only when the value moves in the counting direction. The first
                // count-down value equals the starting amount, so it makes no sound.
                if (countDown && value < previousAmount)
                    shouldTick = true;
                else if (!countDown && value > previousAmount)
                    shouldTick = true;

                if (ApiHandler.Instance.isExeBuild)
                {
                    if (shouldTick && Time.time - lastTickSoundTime >= 0.07f)
                    {
                        SoundManager.Instance.PlayTickSound();
                        lastTickSoundTime = Time.time;
                    }
                }
                else
                {
                    if (shouldTick && Time.time - lastTickSoundTime >= 0.07f)
                    {
                        SoundManager.Instance.PlayTickSound();
                        lastTickSoundTime = Time.time;
                    }
                }

                previousAmount = value;

                m_TotalWinAmount.text = value.ToString();
                yield return new WaitForSeconds(0.08f);
            }

            // The final text is set directly to "0" or to the rounded target, whatever the
            // sequence last showed.
            m_TotalWinAmount.text = countDown ? "0" : Mathf.RoundToInt(targetAmount).ToString();

            // In this build the take sound plays at the end of the count. In other builds the take
            // handler plays it on the click.
            if (ApiHandler.Instance.isExeBuild)
            {
                SoundManager.Instance.PlayTakeButtonSound();
            }
        }



        /// <summary>
        /// Starts at startAmount and multiplies by about 2/3 each step, rounding each value and
        /// skipping any equal to the previous one, until it drops below minValue. A trailing 0 is
        /// then added. A start below minValue, such as 0, gives just [0].
        /// </summary>
        private List<int> GenerateDecaySequence(int startAmount, float decayFactor = 0.6666667f, int minValue = 1)
        {
            List<int> sequence = new List<int>();

            for (float i = startAmount; i >= minValue; i *= decayFactor)
            {
                int value = Mathf.RoundToInt(i);
                if (sequence.Count == 0 || sequence[sequence.Count - 1] != value)
                {
                    sequence.Add(value);
                }
            }

            sequence.Add(0);
            return sequence;
        }
    }

}
