/*
 * Animates a UI coin flip toward a chosen face and then settles the round. StartAnimation, from
 * the button or from other code, runs SpinCoroutine. It picks the face (preset or random), counts
 * the half turns needed from the face now shown and plays them at a slowing speed, swapping
 * sprites edge-on. After the last turn it shows the booster through ApiHandler and calls Win. Win
 * picks sound and message from the win amount and bet total, refreshes totals and history, and
 * restarts the timer and pin animation. isShowingHead carries the visible face from one spin to
 * the next.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace HeadAndTail
{
    public class HeadAndTailAnim : MonoBehaviour
    {
        [Header("UI References")]
        [SerializeField] private Image coinImage;
        [SerializeField] private Button spinButton;
        
        [Header("Sprites")]
        [SerializeField] private Sprite headSprite;
        [SerializeField] private Sprite tailSprite;
        
        [Header("Result Settings")]
        [SerializeField] private bool usePresetResult = true; // Set true to control result from inspector
        [SerializeField] public bool presetLandOnHead = true;       // Inspector toggle: true = HEAD, false = TAIL
        
        [Header("Animation Settings")]
        [SerializeField] private int totalRounds = 5;
        [SerializeField] private float spinSpeed = 720f;
        /// <summary>
        /// Maps spin progress from 0 to 1 onto a speed multiplier; the default falls from 1 to 0,
        /// so the half turns slow down toward the end.
        /// </summary>
        [SerializeField] private AnimationCurve speedCurve = AnimationCurve.EaseInOut(0, 1, 1, 0);
        
        private RectTransform coinRect;
        private bool isSpinning;
        private bool showRebet;
        /// <summary>
        /// The face currently displayed; every half turn toggles it, so the parity of the half-turn
        /// count decides the final face.
        /// </summary>
        private bool isShowingHead = true; 

        private void Awake()
        {
            if (coinImage != null)
            {
                coinRect = coinImage.GetComponent<RectTransform>();
                coinImage.sprite = headSprite;
            }

            if (spinButton != null)
            {
                spinButton.onClick.AddListener(StartAnimation);
            }
        }

        public void StartAnimation()
        {
            if (!isSpinning)
            {
                Debug.Log("Starting Coin Flip Animation..." + presetLandOnHead);
                Debug.LogError("Preset Result: Land on " + (presetLandOnHead ? "HEAD" : "TAIL"));
                SoundManager.Instance.PlayFlipCoinAnimSound();
                // The bet total is checked before the spin, and Win later offers rebet from this
                // flag alone.
                if (BetManager.Instance.GetTotalBetAmount()>0)
                {
                    showRebet= true;
                }
                // StartCoroutine runs SpinCoroutine up to its first yield at once, so isSpinning,
                // the disabled button and the chosen face are all set before this returns, and a
                // second click in the same frame is refused.
                StartCoroutine(SpinCoroutine());
            }
        }
        
        /// <summary>
        /// Affects the next spin, not one already running, because the face is read once, when
        /// SpinCoroutine starts.
        /// </summary>
        public void SetResult(bool landOnHead)
        {
            usePresetResult = true;
            presetLandOnHead = landOnHead;
        }

        private IEnumerator SpinCoroutine()
        {
            isSpinning = true;
            spinButton.interactable = false;

            // Determine result: if preset enabled, use it; otherwise random
            bool landOnHead = usePresetResult ? presetLandOnHead : Random.value > 0.5f;
            
            // Calculate total flips based on result and current position
            int totalHalfFlips;
            // An odd count of half turns changes the face and an even count keeps it. With
            // totalRounds 5, head to head or tail to tail takes 10 half turns, while head to tail
            // or tail to head takes 11.
            if (landOnHead && !isShowingHead)
            {
                totalHalfFlips = (totalRounds * 2) + 1; // Need extra flip to switch from TAIL to HEAD
            }
            else if (landOnHead && isShowingHead)
            {
                totalHalfFlips = (totalRounds * 2); // Stay on HEAD
            }
            else if (!landOnHead && isShowingHead)
            {
                totalHalfFlips = (totalRounds * 2) + 1; // Need extra flip to switch from HEAD to TAIL
            }
            else
            {
                totalHalfFlips = (totalRounds * 2); // Stay on TAIL
            }
            
            // Reset rotation to start
            Vector3 rot = coinRect.localEulerAngles;
            rot.y = 0;
            coinRect.localEulerAngles = rot;

            // Start with current sprite
            coinImage.sprite = isShowingHead ? headSprite : tailSprite;
            
            for (int flip = 0; flip < totalHalfFlips; flip++)
            {
                float progress = (float)flip / totalHalfFlips;
                float speedMultiplier = speedCurve.Evaluate(progress);
                // Speed is fixed for each half turn. With spinSpeed 720, a multiplier of 0.5 gives
                // 360°/s. A multiplier near 0 is raised to 0.15, giving 108°/s. The 90°/s floor
                // only matters when spinSpeed is below 600.
                float currentSpeed = Mathf.Max(spinSpeed * Mathf.Max(speedMultiplier, 0.15f), 90f); // Ensure minimum 90°/s
                
                // First half (0 to 90 degrees)
                float angle = 0f;
                while (angle < 90f)
                {
                    float delta = currentSpeed * Time.deltaTime ;
                    // Clamping to 90 ends the loop exactly edge-on, where the sprite swap below
                    // cannot be seen.
                    angle = Mathf.Min(angle + delta, 90f);
                    
                    rot = coinRect.localEulerAngles;
                    rot.y = angle;
                    coinRect.localEulerAngles = rot;
                    
                    yield return null;
                }
                
                // Switch sprite at 90 degrees
                isShowingHead = !isShowingHead;
                coinImage.sprite = isShowingHead ? headSprite : tailSprite;
                
                // Second half (270 to 360 degrees)
                angle = 270f;
                while (angle < 360f)
                {
                    float delta = currentSpeed * Time.deltaTime;
                    angle = Mathf.Min(angle + delta, 360f);
                    
                    rot = coinRect.localEulerAngles;
                    rot.y = angle;
                    coinRect.localEulerAngles = rot;
                    
                    yield return null;
                }
                
                // Reset for next flip (no sprite change needed - already set at 90°)
                rot = coinRect.localEulerAngles;
                rot.y = 0;
                coinRect.localEulerAngles = rot;
            }
            
            // Final rotation should align with the correct sprite
            rot = coinRect.localEulerAngles;
            rot.y = 0;
            coinRect.localEulerAngles = rot;
            
            Debug.Log("Result: " + (isShowingHead ? "HEAD" : "TAIL"));
            
            isSpinning = false;
            spinButton.interactable = true;
            // Reached only after the final half turn, so the booster and the round result appear
            // once the coin rests on its face.
            ApiHandler.Instance.ShowBooster(ApiHandler.Instance.GetBoosterValue());
            Win();
        }

        /// <summary>
        /// Sets only the sprite, from a case-insensitive "head" or "tail"; any other string leaves
        /// it unchanged. isShowingHead is not updated, and SpinCoroutine redraws the coin from
        /// isShowingHead when the next spin starts.
        /// </summary>
        public void SetInitialAnim(string result)
        {
            if (result.Equals("head", System.StringComparison.OrdinalIgnoreCase))
            {
                coinImage.sprite = headSprite;
            }
            else if (result.Equals("tail", System.StringComparison.OrdinalIgnoreCase))
            {
                coinImage.sprite = tailSprite;
            }
        }

        /// <summary>
        /// Settles the round in a fixed order: rebet first, then win or loss feedback, then shared
        /// cleanup. A positive win amount disables the rebet button even if it was enabled just
        /// above.
        /// </summary>
        public void Win()
        {
            if (showRebet)
            {
                UIManager.Instance.ActiveReBet();
                UIManager.Instance.m_RebetButton.interactable = true;
                showRebet= false;
            }
            if (ApiHandler.Instance.GetWinAmountValue() > 0)
            {
                SoundManager.Instance.PlayWinSound();
                UIManager.Instance.GlowTake(true);
                UIManager.Instance.m_BottomMessageBox.text = "Congratulations!!! You Win.";
                UIManager.Instance.m_RebetButton.interactable = false;
            }
            else
            {
                if (BetManager.Instance.GetTotalBetAmount()>0)
                {
                    SoundManager.Instance.PlayLooseSound();
                }
                if (ApiHandler.Instance.isExeBuild)
                {
                    // Sounds here only when no bet played it above.
                    if (BetManager.Instance.GetTotalBetAmount() <= 0) SoundManager.Instance.PlayLooseSound();
                    UIManager.Instance.m_BottomMessageBox.text = "Game Over";
                    UIManager.Instance.m_TailBetGlow.SetActive(false);
                    UIManager.Instance.m_HeadBetGlow.SetActive(false);
                }
                else
                {
                    UIManager.Instance.m_BottomMessageBox.text = "Please Bet to Start Game . Minimum Bet=5";
                }
            }
            // Clearing this flag lets SoundManager.PlayTimerSound play its clip again.
            UIManager.Instance.isWinAnimStarted = false;
            Debug.Log(" BetAmount Amount : " + BetManager.Instance.GetTotalBetAmount().ToString());
            UIManager.Instance.SetTotalWinAmountValue();
            ApiHandler.Instance.GetHistory(ApiHandler.Instance.gameId);
            UIManager.Instance.isBetAccepted = false;
            
            // Resume timer calls after win animation
            if (!ApiHandler.Instance.isTimerFrozen)
            {
                ApiHandler.Instance.GetTimer();
            }
            UIManager.Instance.StartPinAnimation();
        }

        private void OnDestroy()
        {
            if (spinButton != null)
            {
                spinButton.onClick.RemoveListener(StartAnimation);
            }
        }
    }
}
