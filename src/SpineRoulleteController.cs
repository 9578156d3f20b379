/*
 * Plays the roulette wheel's Spine animation and closes the round. PlayTargetAnimation, wired to
 * startButton, needs targetAnimation set elsewhere; it locks the UI buttons, starts the spin sound
 * and diamond animation, restarts the skeleton from its setup pose, plays the named animation once
 * on track 0 and updates the demo/real messages. When that track completes, OnAnimationComplete
 * stops the spin sound, shows the booster and runs Win, which handles sounds, glows, win totals
 * and history, then clears targetAnimation. SetInitialAnim and SetInitialAnimTake jump straight to
 * a result pose with no completion handling.
 */
using UnityEngine;
using Spine.Unity;
using UnityEngine.UI;
using Spine; // for TrackEntry
using static FunRoulette.UIManager;
using FunRoulette;
using UnityEngine.Rendering;
using System.Collections;

public class SpineRoulleteController : MonoBehaviour
{
    [Header("Spine Animation")]
    public SkeletonGraphic spineAnimation;

    [Header("Animation Settings")]
    public string targetAnimation = "";

    [Header("Trigger Button")]
    public Button startButton;
    /// <summary>
    /// Set when a spin starts with bets placed and used once by Win to show the ReBet button.
    /// </summary>
    private bool showRebet = false;

    void Start()
    {
        if (startButton != null)
        {
            startButton.onClick.AddListener(PlayTargetAnimation);
        }
        // Cleared on start, so any Inspector value is dropped and a spin needs another script to
        // assign a name.
        targetAnimation = ""; // Initialize to avoid null reference
    }

    // Called when the UI button is pressed
    public void PlayTargetAnimation()
    {
        if (string.IsNullOrEmpty(targetAnimation))
        {
            Debug.LogWarning("Target animation name is empty. Cannot play animation.");
            return;
        }

        Debug.LogError("PlayTargetAnimation called with targetAnimation: " + targetAnimation);

              // Show ReBet button only if there are active bets
        if (BetManager.Instance.GetTotalBetAmount() > 0)
        {
            showRebet = true;
        }

        // These run before the spineAnimation check; if it is unassigned the method returns after
        // them and no completion handler is attached.
        UIManager.Instance.SetButtonInteractable(false);
        UIManager.Instance.ResetAllWinGlows();
        UIManager.Instance.StartDiamondAnimation();
        SoundManager.Instance.PlayWheelRotateSound();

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

        // Emptying the track and reapplying the setup pose puts the wheel at rest before the new
        // animation, so the spin does not blend from the previous result.
        spineAnimation.AnimationState.SetEmptyAnimation(0, 0f);
        spineAnimation.Skeleton.SetToSetupPose();
        spineAnimation.AnimationState.Apply(spineAnimation.Skeleton);
        spineAnimation.Skeleton.UpdateWorldTransform(Skeleton.Physics.None);

        TrackEntry trackEntry = spineAnimation.AnimationState.SetAnimation(0, targetAnimation, false);
        trackEntry.MixDuration = 0f;

        // Force the skeleton to update to the first keyframe immediately
        spineAnimation.Update(0f);
        spineAnimation.AnimationState.Apply(spineAnimation.Skeleton);
        spineAnimation.Skeleton.UpdateWorldTransform(Skeleton.Physics.None);

        // The entry does not loop, so completion fires once for this spin.
        trackEntry.Complete += OnAnimationComplete;
        
        BlackMessageBoxCheck();
    }

    /// <summary>
    /// In exe builds a total bet of 0 or less shows the demo texts and any positive total shows the
    /// real-game and amusement texts; other builds always get the amusement notice.
    /// </summary>
    public void BlackMessageBoxCheck(){

        // Check if the current build is an EXE build
        if (ApiHandler.Instance.isExeBuild)
        {
            if(BetManager.Instance.GetTotalBetAmount() <= 0f)
            {
                UIManager.Instance.m_DemoGameMessage.text = "Demo Game";
            }
            else if(BetManager.Instance.GetTotalBetAmount() >= 0f)
            {
                UIManager.Instance.m_DemoGameMessage.text = "Real Game";
            }
        }
        
        if (ApiHandler.Instance.isExeBuild)
        {
           if(BetManager.Instance.GetTotalBetAmount()<=0f)
            {
                UIManager.Instance.m_BottomMessageBox.text = "This is Demo Game.";
                return;
            }
            if(BetManager.Instance.GetTotalBetAmount()>=0f)
            {
                 UIManager.Instance.m_BottomMessageBox.text = "FOR AMUSEMENT ONLY NO CASH VALUE.";
                return;
            }
        }
        else
        {
            UIManager.Instance.m_BottomMessageBox.text = "FOR AMUSEMENT ONLY NO CASH VALUE.";
            return;
        }
    }

    public void SetInitialAnim(int rewardNumber)
    {

        if (spineAnimation == null)
        {
            Debug.LogWarning("Spine animation not assigned.");
            return;
        }

        string targetAnimationResult;

        // 37 maps to the animation named D00; other values give D plus the decimal number, for
        // example 5 gives D5.
        if (rewardNumber == 37)
        {
            targetAnimationResult = "D00";
        }
        else
        {
            targetAnimationResult = "D" + rewardNumber;
        }


        Debug.LogError("Setting initial animation to: " + targetAnimationResult);
        spineAnimation.AnimationState.SetEmptyAnimation(0, 0f);
        spineAnimation.Skeleton.SetToSetupPose();
        spineAnimation.AnimationState.Apply(spineAnimation.Skeleton);
        spineAnimation.Skeleton.UpdateWorldTransform(Skeleton.Physics.None);

        TrackEntry trackEntry = spineAnimation.AnimationState.SetAnimation(0, targetAnimationResult, false);
        trackEntry.MixDuration = 0f;

        // Update(0) followed by Apply poses the skeleton at the result's first frame immediately;
        // no completion handler is attached, so Win does not run.
        spineAnimation.Update(0f);
        spineAnimation.AnimationState.Apply(spineAnimation.Skeleton);
        spineAnimation.Skeleton.UpdateWorldTransform(Skeleton.Physics.None);

        
    }

    public void SetInitialAnimTake(string rewardNumber)
    {

        if (spineAnimation == null)
        {
            Debug.LogWarning("Spine animation not assigned.");
            return;
        }

        string targetAnimationResult;

        // Same mapping from a string: "37" gives D00 and "12" gives D12; the text is used as
        // given, so "05" gives D05.
        if (rewardNumber == "37")
        {
            targetAnimationResult = "D00";
        }
        else
        {
            targetAnimationResult = "D" + rewardNumber;
        }


        Debug.LogError("Setting initial animation to: " + targetAnimationResult);
        spineAnimation.AnimationState.SetEmptyAnimation(0, 0f);
        spineAnimation.Skeleton.SetToSetupPose();
        spineAnimation.AnimationState.Apply(spineAnimation.Skeleton);
        spineAnimation.Skeleton.UpdateWorldTransform(Skeleton.Physics.None);

        TrackEntry trackEntry = spineAnimation.AnimationState.SetAnimation(0, targetAnimationResult, false);
        trackEntry.MixDuration = 0f;

        spineAnimation.Update(0f);
        spineAnimation.AnimationState.Apply(spineAnimation.Skeleton);
        spineAnimation.Skeleton.UpdateWorldTransform(Skeleton.Physics.None);

        
    }

    // Called when the animation completes
    private void OnAnimationComplete(TrackEntry trackEntry)
    {
        Debug.Log("Animation finished: " + trackEntry.Animation.Name);
        SoundManager.Instance.StopWheelRotateSound();
        SoundManager.Instance.PlayWheelStopSound();
        ApiHandler.Instance.ShowBooster(ApiHandler.Instance.GetBoosterValue());
        Win();
        // DelayedRestore waits one second after Win, then stops the diamonds and, when zoomed,
        // restores the wheel scale.
        StartCoroutine(DelayedRestore());
    }
    private IEnumerator DelayedRestore()
    {
        yield return new WaitForSeconds(1f);

        UIManager.Instance.StopDiamondAnimation();
        if (UIManager.Instance.isZoomedOn)
        {
            UIManager.Instance.rouletteAnimations.RestoreRouletteScaleAnimation();
        }
        
    }


    public void Win()
    {
        if (showRebet)
        {
            UIManager.Instance.ActiveReBet();
            showRebet = false;
        }

        // The timer is requested again only while it is not frozen.
        if (!ApiHandler.Instance.isTimerFrozen)
        {
            ApiHandler.Instance.GetTimer();
        }

        
            //WIN AMOUNT
        int totalWin = ApiHandler.Instance.GetWinAmountValue();
        // A positive win amount from ApiHandler triggers the win effects; otherwise the lose or
        // no-bet path runs.
        if (totalWin > 0)
        {
            SoundManager.Instance.PlayWinSound();
            UIManager.Instance.GlowTake(true);              // visual UI win glow
            UIManager.Instance.m_BottomMessageBox.text = "Congratulations!!! You Win.";
        }
        else
        {

            if(!ApiHandler.Instance.isExeBuild)
            {
                UIManager.Instance.m_BottomMessageBox.text = "Please Bet to Start Game . Minimum Bet=1";
            }

            //FOR PLAYING APK LOOSE SOUND
            if(!ApiHandler.Instance.isExeBuild && BetManager.Instance.GetTotalBetAmount()>0)
             {
                   Debug.LogError("Apk Playing lose sound");
                SoundManager.Instance.PlayLooseSound();
             }



            //FOR PLAYING EXE,NO BET END SOUND
             if(ApiHandler.Instance.isExeBuild && BetManager.Instance.GetTotalBetAmount()==0)
             {
                   Debug.LogError("Exe Playing wheel end sound");
                SoundManager.Instance.PlayWheelEndSound();
             }
             

            //FOR PLAYING EXE,WITH BET LOSE SOUND
              if(ApiHandler.Instance.isExeBuild && BetManager.Instance.GetTotalBetAmount()>0)
             {
                   Debug.LogError("Exe Playing wheel llose sound");
                SoundManager.Instance.PlayLooseSound();
             }
            
        }

        // These run after wins and losses alike; clearing targetAnimation at the end means the
        // next spin needs a new name.
        SetWinGlow();
        UIManager.Instance.SetTotalWinAmountValue();
        UIManager.Instance.isWinAnimCompleted = true;
        ApiHandler.Instance.GetHistory(ApiHandler.Instance.gameId);
        UIManager.Instance.isBetAccepted = false;
        targetAnimation = "";
    }


    public void SetWinGlow()
    {
        //Set Win Number Glow
        string winningNumber = ApiHandler.Instance.GetWinningNumberValue();
        UIManager.Instance.SetWinGlow(winningNumber);
    }

}
