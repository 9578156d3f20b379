using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace ZeroRoulette
{
    public class UIManager : MonoBehaviour
    {
        public ChipsGrand chipsPrefab;
        public HistoryBase historyPrefab;

        public TextMeshProUGUI m_TotalBetPlaced;
        public TextMeshProUGUI m_TotalWinAmount;
        float winAmount = 0f;
        public TextMeshProUGUI m_BottomMessageBox;
        public TextMeshProUGUI m_TimerText;
        public TextMeshProUGUI m_DemoGameMessage;

        public Button m_RebetButton;
        [SerializeField] public Button m_TakeButton;
        [SerializeField] public Button m_BetButton;
        [SerializeField] private Button m_DoubleButton;
        [SerializeField] private Button m_ClearButton;
        [SerializeField] public Button m_CloseButton;
        public Button[] m_BetableButtons;
        public Button[] m_CoinsButtons;
        [SerializeField] private Button[] m_TableBetableButtons;
        [SerializeField] private Button[] m_TableGlowButtons;
        [SerializeField] private GameObject m_NotEnoughCoins;
        [SerializeField] private Button CancelSpecificBet;

        public bool isZoomedOn = true;
        public bool isTableScaled = false;
        public bool hasScaledTable = false;

        private float m_TitleChangeInterval = 0.2f;

        public static UIManager Instance { get; private set; }
        public GameObject TimerGlow;
        public GameObject BetOkGlow;
        public GameObject CancelGlow;
        public GameObject PrevGlow;
        public GameObject TakeGlow;
        private Coroutine timerBlinkCoroutine;
        private float blinkInterval = 1.0f;
        private int currentIndex;


        private bool isWinValueClaimed = true;
        public bool isWinAnimCompleted = true;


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
        public GameObject Table;


        public Button m_NeighbourBet;
        public Button m_NeighbourBetClose;
        public GameObject m_NeighbourBetObject;

        public Button m_ResultPanel;  
        public Button m_ResultClose; 
        public GameObject m_ResultObject; 

        public bool isDeviceFold;

        #region Setup
        private void Start()
        {
            CheckForInternet();
            m_DemoGameMessage.text = "";

            if (Screen.height >= 900 && Screen.height <= 950)
            {
                isDeviceFold = true;
                Table.GetComponent<RectTransform>().localScale = new Vector3(1.2f, 1, 1);
            }
            else
            {
                isDeviceFold = false;
            }
            m_NeighbourBetObject.SetActive(false);
            m_NeighbourBet.onClick.AddListener(() =>
            {
                m_NeighbourBetObject.SetActive(true);
            });
            m_NeighbourBetClose.onClick.AddListener(() =>
            {
                m_NeighbourBetObject.SetActive(false);
            });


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


            m_BottomMessageBox.text = "Your Minimum Bet is 1";

            BetOkGlow.SetActive(false);
            PrevGlow.SetActive(false);
            TakeGlow.SetActive(false);

            if (BetOkGlow)
                BetOkGlow.GetComponent<Image>().color = SetAlpha(BetOkGlow.GetComponent<Image>().color, 0f);
            if (PrevGlow)
                PrevGlow.GetComponent<Image>().color = SetAlpha(PrevGlow.GetComponent<Image>().color, 0f);
            if (TakeGlow)
                TakeGlow.GetComponent<Image>().color = SetAlpha(TakeGlow.GetComponent<Image>().color, 0f);

            DeActiveReBet();
            m_TakeButton.interactable = false;
            SoundManager.Instance.PlayWelcomeSound();
        }
        #endregion

        #region Button Events

        private void Update()
        {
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

                m_NeighbourBet.gameObject.SetActive(false);

            }
            else
            {
                print("No Previous Win Value Claimed");

                PlayerPrefs.SetInt("FirstRoundCompletedRoulletee", 0);
                m_TakeButton.interactable = false;
                GlowTake(false);

                isWinValueClaimed = true;
                m_NeighbourBet.gameObject.SetActive(true);
            }
            m_RebetButton.interactable = false;
        }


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

        private IEnumerator TimerBlink()
        {
            while (true)
            {
                TimerGlow.SetActive(!TimerGlow.activeSelf);
                yield return new WaitForSeconds(blinkInterval);
            }
        }
        private Dictionary<Image, Coroutine> activeGlows = new Dictionary<Image, Coroutine>();

        public void GlowBetOk(bool value)
        {
            Image image = BetOkGlow.GetComponent<Image>();
            HandleGlow(BetOkGlow, image, value);
        }

        public void GlowCancel(bool value)
        {
            Image image = CancelGlow.GetComponent<Image>();
            HandleGlow(CancelGlow, image, value);
        }
        public void GlowPrev(bool value)
        {
            Image image = PrevGlow.GetComponent<Image>();
            HandleGlow(PrevGlow, image, value);
        }

        public void GlowTake(bool value)
        {
            Image image = TakeGlow.GetComponent<Image>();
            HandleGlow(TakeGlow, image, value);
        }

        private void HandleGlow(GameObject glowObject, Image image, bool value)
        {
            if (value)
            {
                glowObject.SetActive(true);

                if (!activeGlows.ContainsKey(image))
                {
                    Coroutine coroutine = StartCoroutine(LoopGlow(image));
                    activeGlows[image] = coroutine;
                }
            }
            else
            {
                glowObject.SetActive(false);

                if (activeGlows.ContainsKey(image))
                {
                    StopCoroutine(activeGlows[image]);
                    activeGlows.Remove(image);
                }

                image.color = SetAlpha(image.color, 0f);
            }
        }

        private IEnumerator LoopGlow(Image image)
        {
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
            Color color = image.color;

            while (elapsed < duration)
            {
                elapsed += Time.deltaTime;

                float t = elapsed / duration;
                float alpha = Mathf.Lerp(from, to, t);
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

            m_NeighbourBet.gameObject.SetActive(true);
            SoundManager.Instance.PlayTakeButtonSound();

            BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();

            ResetAllWinGlows();


            if (float.TryParse(m_TotalWinAmount.text, out float winAmount))
            {
                AnimateWinAmount(winAmount, countDown: true);
            }
            else
            {
                m_TotalWinAmount.text = "0";
            }

            m_BottomMessageBox.text = "This is Bet Time.";
            GlowTake(false);

            ApiHandler.Instance.SetTake();

            if (ApiHandler.Instance.isTimerFrozen)
            {
                ApiHandler.Instance.isTimerFrozen = false;
                ApiHandler.Instance.GetTimer();
            }

            m_TakeButton.interactable = false;

            isWinValueClaimed = true;
            isBetAccepted = false;

            if (ApiHandler.Instance.currentTime > 10)
            {
                if (!isNoRotation)
                {
                    ActiveReBet();
                }
                Instance.m_RebetButton.interactable = true;
                SetButtonInteractable(true);
            }

            ApiHandler.Instance.GetHistory(ApiHandler.Instance.gameId);
            Invoke(nameof(SetWheel), 0.5f);
        }

        public SpineRoulleteController spineRoulleteController;
        private void SetWheel()
        {
            spineRoulleteController.SetInitialAnimTake(ApiHandler.Instance.latestHistoryData);
        }
        public void SetBackTableScale()
        {
            if (Screen.height >= 900 && Screen.height <= 950)
            {
                Table.GetComponent<RectTransform>().localScale = new Vector3(1.2f, 1, 1);
            }

        }
        void LoopTilteSpriteChange()
        {
            Sequence sequence = DOTween.Sequence();
            sequence.AppendInterval(m_TitleChangeInterval);
            sequence.AppendCallback(() =>
            {
            });
            sequence.SetLoops(-1);
        }
        #endregion

        #region Animation
        private Coroutine animationCoroutine;
        public float animationSpeed = 0.2f;

        /// <summary>
        /// Starts the animation if it is not already running.
        /// </summary>
        public void StartDiamondAnimation()
        {
            if (animationCoroutine != null)
            {
                return;
            }
    #if UNITY_EDITOR
            Debug.Log("Starting animation...");
    #endif
            animationCoroutine = StartCoroutine(AnimateDiamond());
        }

        /// <summary>
        /// Stops the animation if it is running.
        /// </summary>
        public void StopDiamondAnimation()
        {
            if (animationCoroutine != null)
            {
    #if UNITY_EDITOR
                Debug.Log("Stopping animation...");
    #endif
                StopCoroutine(animationCoroutine);
                animationCoroutine = null;
            }
        }

        /// <summary>
        /// Coroutine to handle continuous animation of the diamond image.
        /// </summary>
        private IEnumerator AnimateDiamond()
        {
            while (true)
            {
                yield return new WaitForSeconds(animationSpeed);
            }
        }


        #endregion

        #region Public Functions
        public void CancelSpecificBetClicked()
        {
            BetManager.Instance.CancelSpecificBet();

            if (BetManager.Instance.GetTotalBetAmount() <= 0)
            {
                m_BottomMessageBox.text = "Your Minimum Bet is 1";
                GlowBetOk(false);
            }
        }

        public void SetTotalBetPlacedValue()
        {
            m_TotalBetPlaced.text = BetManager.Instance.GetTotalBetAmount().ToString();
        }

        public bool isNoRotation= false;
        public void RotateWheel()
        {
            if (isWinValueClaimed)
            {
                isWinAnimCompleted = false;
                spineRoulleteController.PlayTargetAnimation();
                isNoRotation = false;

            }
            else
            {
                // no rotate, no zoom or anything..!
                Debug.LogError("NO ROTATION FOR THIS TIME!");
                DeActiveReBet();
                isNoRotation = true;
            }
        }
        [HideInInspector]
        public bool isBetAccepted = false;

        public void ShowNotEnoughCoins()
        {
            m_BottomMessageBox.text = "Score Insufficient.";
        }

        IEnumerator ShowAndHideNotEnoughCoins()
        {
            m_NotEnoughCoins.transform.localScale = Vector3.zero;
            m_NotEnoughCoins.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
            m_NotEnoughCoins.SetActive(true);
            yield return new WaitForSeconds(2.0f);

            m_NotEnoughCoins.transform.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack).OnComplete(() =>
            {
                m_NotEnoughCoins.SetActive(false);
            });
        }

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

        public void SetButtonInteractable(bool value)
        {
            m_BetButton.interactable = value;
            m_DoubleButton.interactable = value;
            m_ClearButton.interactable = value;
            CancelSpecificBet.interactable = value;

            m_NeighbourBet.interactable = value;
            foreach (Button betableButton in m_BetableButtons)
            {
                betableButton.interactable = value;
            }

            foreach (Button coinButton in m_CoinsButtons)
            {
                coinButton.interactable = value;
            }
        }

        #endregion

        #region Button Events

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
                m_NeighbourBet.gameObject.SetActive(false);
                Debug.LogError("BetAccepted....");
                m_BottomMessageBox.text = "Your Bet has been Accepted";
                print("Bet Button Clicked Print the Ticket");

                isBetAccepted = true;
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

        public string mainMenuScence;

        public void OnCloseButtonClicked()
        {
            SceneManager.LoadScene(mainMenuScence);
        }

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
        private void OnRebetButtonClicked()
        {
            isBetAccepted = false;
            DeActiveReBet();
            BetManager.Instance.Rebet();
            ResetAllWinGlows();

            if (BetManager.Instance.GetTotalBetAmount() > 0)
            {
                GlowBetOk(true);
            }
        }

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

        #endregion

        #region Re-Bet Function
        public void ActiveReBet()
        {
            GlowPrev(true);
        }

        public void DeActiveReBet()
        {
            GlowPrev(false);
        }
        readonly string[] buttonPrefixes = { "MBet_", "LBet_" };


        private Dictionary<string, Coroutine> glowCoroutines = new Dictionary<string, Coroutine>();

        public void SetWinGlow(string number)
        {
            foreach (string prefix in buttonPrefixes)
            {
                string btnName = prefix + number;

                foreach (var btn in m_TableGlowButtons)
                {
                    if (btn != null && btn.name.Equals(btnName))
                    {
                        BetAmount betAmount = btn.GetComponent<BetAmount>();
                        if (betAmount != null)
                        {
                            if (glowCoroutines.ContainsKey(btnName))
                            {
                                StopCoroutine(glowCoroutines[btnName]);
                                glowCoroutines.Remove(btnName);
                            }

                            Coroutine glowCoroutine = StartCoroutine(PulseGlow(betAmount));
                            glowCoroutines[btnName] = glowCoroutine;
                        }
                        else
                        {
                            Debug.LogWarning($"Button '{btnName}' does not have a BetAmount component.");
                        }

                        return;
                    }
                }
            }

            Debug.LogWarning($"No button found for number {number} in available prefixes.");
        }

        private IEnumerator PulseGlow(BetAmount betAmount)
        {
            float duration = 0.2f;
            float t = 0f;
            bool fadingIn = true;

            while (true)
            {
                t += Time.deltaTime / duration;

                float alpha = fadingIn ?
                    Mathf.Lerp(0f, 1f, t) :
                    Mathf.Lerp(1f, 0f, t);

                foreach (Image img in betAmount.BetHighligts)
                    img.color = SetAlpha(img.color, alpha);

                if (t >= 1f)
                {
                    fadingIn = !fadingIn;
                    t = 0f;
                }

                yield return null;
            }
        }




        public void ResetAllWinGlows()
        {
            DeActiveReBet();
            List<string> keys = glowCoroutines.Keys.ToList();

            foreach (var key in keys)
            {
                string[] parts = key.Split('_');
                string number = parts[1];

                ResetGlow(number);
            }

            glowCoroutines.Clear();
        }

        public void ResetGlow(string number)
        {
            foreach (string prefix in buttonPrefixes)
            {
                string btnName = prefix + number;

                foreach (var btn in m_TableGlowButtons)
                {
                    if (btn != null && btn.name.Equals(btnName))
                    {
                        BetAmount betAmount = btn.GetComponent<BetAmount>();

                        if (betAmount != null && glowCoroutines.ContainsKey(btnName))
                        {
                            StopCoroutine(glowCoroutines[btnName]);
                            glowCoroutines.Remove(btnName);
                        }

                        if (betAmount != null)
                            foreach (Image img in betAmount.BetHighligts)
                                img.color = SetAlpha(img.color, 0f);

                        return;
                    }
                }
            }
        }

        public void ShowMaxBetReached()
        {
            m_BottomMessageBox.text = "Maximum Bet Limit is 5000.";
            Invoke(nameof(ResetMessage), 2f);
        }

        private void ResetMessage()
        {
            m_BottomMessageBox.text = "Your Minimum Bet is 1";


        }

        #endregion


        #region Animate Win amount

        private Coroutine winAmountCoroutine;

        public void AnimateWinAmount(float targetAmount, bool countDown = false)
        {
            if (winAmountCoroutine != null)
                StopCoroutine(winAmountCoroutine);

            winAmountCoroutine = StartCoroutine(CountWinAmount(targetAmount, countDown));
        }

        private IEnumerator CountWinAmount(float targetAmount, bool countDown)
        {
            List<int> sequence = GenerateDecaySequence(Mathf.RoundToInt(targetAmount));

            if (!countDown) sequence.Reverse();

            int previousAmount = countDown ? Mathf.RoundToInt(targetAmount) : 0;

            foreach (int val in sequence)
            {
                bool valueChanged = false;

                if (countDown && val < previousAmount)
                    valueChanged = true;
                else if (!countDown && val > previousAmount)
                    valueChanged = true;

                if (ApiHandler.Instance.isExeBuild)
                {
                    if (valueChanged && (Time.time - lastTickSoundTime) >= 0.07f)
                    {
                        SoundManager.Instance.PlayTickSound();
                        lastTickSoundTime = Time.time;
                    }
                }
                else
                {
                    if (valueChanged && (Time.time - lastTickSoundTime) >= 0.07f)
                    {
                        SoundManager.Instance.PlayTickSound();
    #if UNITY_EDITOR
                        Debug.Log("Updating amount at: " + Time.time.ToString("F4"));
    #endif
                        lastTickSoundTime = Time.time;
                    }
                }

                previousAmount = val;
                m_TotalWinAmount.text = val.ToString();
                yield return new WaitForSeconds(0.08f);
            }

            m_TotalWinAmount.text = countDown ? "0" : Mathf.RoundToInt(targetAmount).ToString();
        }

        private List<int> GenerateDecaySequence(int startAmount, float decayFactor = 1f / 1.5f, int minValue = 1)
        {
            List<int> values = new List<int>();
            float current = startAmount;

            while (current >= minValue)
            {
                int valInt = Mathf.RoundToInt(current);
                if (values.Count == 0 || values[values.Count - 1] != valInt)
                    values.Add(valInt);

                current *= decayFactor;
            }

            values.Add(0);
            return values;
        }

        #endregion


        float lastTickSoundTime = 0f;
    }
}
