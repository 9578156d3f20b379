/*
 * Runs one spin of the wheel UI. PlayTargetAnimation plays the Spine animation whose name is the
 * result code in targetAnimation. When that animation completes, the code's digits are shown, the
 * centre sprites start cycling, and Win wraps up the round through the UI, sound, bet and API
 * singletons. targetAnimation is cleared at Start and after each round, so another script must set
 * it before a spin can play. SetInitialAnim shows a result pose at once, without playing through
 * the spin.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using UnityEngine.UI;
using TMPro;
using Spine;
using FunTripleChance;

public class SpineTripleFunController : MonoBehaviour
{
    [Header("Spine Animation")]
    public SkeletonGraphic spineAnimation;

    [Header("Animation Settings")]
    public string targetAnimation = "0";

    [Header("Trigger Button")]
    public Button startButton;

    public GameObject m_MiddleAnimParent;
    public TextMeshProUGUI m_ResultNumber, m_ResultOnWheelNumber1, m_ResultOnWheelNumber2, m_ResultOnWheelNumber3;

    public Image m_MiddleAnim;
    public Sprite[] m_MiddleSprite;

    public Image m_MiddleCircleGlow;
    public Sprite[] m_MiddleCircleGlowSprite;

    /// <summary>
    /// Set at spin start when bets are on the table, and cleared by Win after it offers the rebet.
    /// </summary>
    bool showRebet;
    /// <summary>
    /// Handle to the running sprite loop, so the next completed spin can stop it before starting a
    /// new one.
    /// </summary>
    Coroutine middleSpritesCoroutine;

    void Start()
    {
        if (startButton != null)
        {
            startButton.onClick.AddListener(PlayTargetAnimation);
        }

        m_MiddleAnimParent.SetActive(false);
        // Cleared so that the start button does nothing until a result code is assigned.
        targetAnimation = "";
    }

    public void PlayTargetAnimation()
    {
        if (string.IsNullOrEmpty(targetAnimation))
        {
            Debug.LogWarning("Target animation name is empty. Cannot play animation.");
            return;
        }

        m_ResultOnWheelNumber1.text = "";
        m_ResultOnWheelNumber2.text = "";
        m_ResultOnWheelNumber3.text = "";
        m_ResultNumber.text = "";
        m_MiddleAnimParent.SetActive(false);

        SoundManager.Instance.PlayWheelRotateSound();

        if (BetManager.Instance.GetTotalBetAmount() > 0)
        {
            showRebet = true;
        }
        UIManager.Instance.SetButtonInteractable(false);

        if (spineAnimation == null)
        {
            Debug.LogWarning("Spine animation not assigned.");
            return;
        }

        if (string.IsNullOrEmpty(targetAnimation))
        {
            Debug.LogWarning("Target animation name is empty.");
            return;
        }

        UIManager.Instance.m_BottomMessageBox.text = "FOR AMUSEMENT ONLY NO CASH VALUE.";

        // Plays on track 0 without looping, so Complete fires once when the spin ends.
        TrackEntry trackEntry = spineAnimation.AnimationState.SetAnimation(0, targetAnimation, false);

        // Removing the handler before adding it keeps it from being attached twice to the same
        // entry.
        trackEntry.Complete -= OnAnimationComplete;
        trackEntry.Complete += OnAnimationComplete;
    }
    /// <summary>
    /// Runs until stopped; every completed spin stops the previous loop before starting it again.
    /// </summary>
    IEnumerator CycleMiddleSprites()
    {
        int spriteIndex = 0;

        while (true)
        {
            if (m_MiddleSprite.Length > 0)
            {
                m_MiddleAnim.sprite = m_MiddleSprite[spriteIndex];
                // The index advances before the glow sprite is chosen, so the glow uses the next
                // index; with three middle sprites, the first tick shows middle 0 and glow 1.
                spriteIndex = (spriteIndex + 1) % m_MiddleSprite.Length;
            }

            if (m_MiddleCircleGlowSprite.Length > 0)
            {
                m_MiddleCircleGlow.sprite = m_MiddleCircleGlowSprite[spriteIndex];
            }

            // Each frame of the cycle lasts 0.3 seconds.
            yield return new WaitForSeconds(0.3f);
        }
    }
    public void DisableCenterAnim()
    {
        m_MiddleAnimParent.SetActive(false);
    }

    public void SetInitialAnim(string rewardCode)
    {
        // Ensure animation reference exists
        if (spineAnimation == null)
        {
            Debug.LogWarning("Spine animation not assigned.");
            return;
        }

        // Adding the char to the string gives the animation name, for example "D" and "472" make
        // "D472".
        string initialAnim = 'D' + rewardCode;

        Debug.LogError("Setting initial animation to: " + initialAnim);

        // Force immediate application without mix
        spineAnimation.AnimationState.SetAnimation(0, initialAnim, false);
        // Setting the entry again with a mix duration of zero removes any blend from the previous
        // animation.
        spineAnimation.AnimationState.SetAnimation(0, initialAnim, false).MixDuration = 0f;
        // Updating, applying and recomputing the world transform now makes the new pose visible
        // this frame, not after the next Update.
        spineAnimation.Update(0f);
        spineAnimation.AnimationState.Apply(spineAnimation.Skeleton);
        spineAnimation.Skeleton.UpdateWorldTransform(Skeleton.Physics.None);

    }



    void OnAnimationComplete(TrackEntry trackEntry)
    {
        m_MiddleAnimParent.SetActive(true);
        m_ResultNumber.text = targetAnimation;

        string code = targetAnimation;

        // Each of the first three characters is parsed as a single digit, and a missing position
        // counts as 0; for "472" the digits are 4, 7 and 2.
        int firstDigit = code.Length > 0 ? int.Parse(code[0].ToString()) : 0;
        int secondDigit = code.Length > 1 ? int.Parse(code[1].ToString()) : 0;
        int thirdDigit = code.Length > 2 ? int.Parse(code[2].ToString()) : 0;

                // The wheel labels show the digits in reverse order, so "472" shows 2, 7 and 4.
                m_ResultOnWheelNumber1.text = thirdDigit.ToString();
        m_ResultOnWheelNumber2.text = secondDigit.ToString();
        m_ResultOnWheelNumber3.text = firstDigit.ToString();

        UIManager.Instance.SetWinValueGlow(firstDigit, secondDigit, thirdDigit);

        if (middleSpritesCoroutine != null) StopCoroutine(middleSpritesCoroutine);
        middleSpritesCoroutine = StartCoroutine(CycleMiddleSprites());
        Debug.LogError("Animation finished: " + trackEntry.Animation.Name);
        // Restores the zoomed roulette scale one second after the spin ends.
        StartCoroutine(DelayedRestore());
                ApiHandler.Instance.ShowBooster(ApiHandler.Instance.GetBoosterValue());
        Win();
    }

    IEnumerator DelayedRestore()
    {
        yield return new WaitForSeconds(1f); // wait 1 second

        if (UIManager.Instance.isZoomedOn)
        {
            UIManager.Instance.funTripleChanceAnim.RestoreRouletteScaleAnimation();
        }
    }

   public void Win()
    {

        // The rebet offer is shown at most once for each spin that had bets.
        if (showRebet)
        {
            UIManager.Instance.ActiveReBet();
            showRebet = false;
        }
        if (!ApiHandler.Instance.isTimerFrozen)
        {
            ApiHandler.Instance.GetTimer();
        }

        if (ApiHandler.Instance.GetWinAmountValue() > 0)
        {
            SoundManager.Instance.PlayWinSound();
            UIManager.Instance.GlowTake(true);

            UIManager.Instance.m_BottomMessageBox.text = "Congratulations!!! You Win.";
        }
        else
        {
            UIManager.Instance.m_BottomMessageBox.text = ("Please Bet to Start Game . Minimum Bet=1");

            // The loss sound plays only when a bet was placed; with no bet, only the prompt is
            // shown.
            if (BetManager.Instance.GetTotalBetAmount() > 0)
            {
                SoundManager.Instance.PlayLooseSound();
            }
        }
        UIManager.Instance.isWinAnimCompleted = true;
        UIManager.Instance.SetTotalWinAmountValue();
        ApiHandler.Instance.GetHistory(ApiHandler.Instance.gameId);
        UIManager.Instance.isBetAccepted = false;
        // Clearing the code means the next spin needs a new result code.
        targetAnimation = "";

    }

}
