/*
 * Plays a numbered Spine animation for a round's result and then settles the round in the UI.
 * targetAnimation holds the result number as text. The start button, or a direct call, plays the
 * animation of that name from its first frame, and a coroutine watches its progress. Near the end
 * it stops the middle animation, silences the spin sound and calls Win with the parsed number. Win
 * updates sounds, messages, history and the timer, and clears targetAnimation. SetInitialAnim only
 * poses the skeleton on a "D"-prefixed animation, without starting a round.
 */
using Spine;
using Spine.Unity;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Lucky16Cards
{

public class SpineFunTargetControlle : MonoBehaviour
{
    [Header("Spine Animation")]
    public SkeletonGraphic spineAnimation; 

    [Header("Animation Settings")]
    public string targetAnimation = ""; 

    [Header("Trigger Button")]
    public Button startButton;
    private bool showRebet;

    private void Start()
    {
       
        if (startButton != null)
        {
            startButton.onClick.AddListener(PlayTargetAnimation); 
        }
        // Overrides any inspector value, so no round plays until a result number is assigned.
        targetAnimation = "";
    }

    public void PlayTargetAnimation()
    {
        if (string.IsNullOrEmpty(targetAnimation))
        {
            Debug.LogWarning("Target animation name is empty. Cannot play animation.");
            return;
        }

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
        UIManager.Instance.isWinAnimCompleted = false;
        if (BetManager.Instance.GetTotalBetAmount() > 0)
        {
            showRebet = true;
        }
        UIManager.Instance.m_BottomMessageBox.text = "FOR AMUSEMENT ONLY NO CASH VALUE.";  
        UIManager.Instance.StopBetWinGlow();
        UIManager.Instance.StopPinAnimation();
        
        UIManager.Instance.SetButtonInteractable(false);
        UIManager.Instance.FunTargetAnim.StartMiddleAnimation();
        SoundManager.Instance.PlayWheelRotateSound();

        // Emptying the track and then setting the animation with MixDuration 0 starts it at its
        // first frame with no blend from the previous pose.
        spineAnimation.AnimationState.SetEmptyAnimation(0, 0);

        TrackEntry trackEntry = spineAnimation.AnimationState.SetAnimation(0, targetAnimation, false);
        trackEntry.MixDuration = 0f;
        // Update(0), Apply and UpdateWorldTransform pose the skeleton at once, so the first
        // rendered frame already shows the animation's start.
        spineAnimation.Update(0);
        spineAnimation.AnimationState.Apply(spineAnimation.Skeleton);
        spineAnimation.Skeleton.UpdateWorldTransform(Skeleton.Physics.None);

        StartCoroutine(StopAnimationAt100Percent(trackEntry));
    }

    private IEnumerator StopAnimationAt100Percent(TrackEntry trackEntry)
    {
        while (trackEntry != null)
        {
            // Completion is taken at 99% of the animation's duration so the handler fires before
            // the track reports IsComplete; a frame that carries the track past its end fires it
            // too.
            if ((trackEntry.TrackTime / trackEntry.Animation.Duration) >= 0.99f)
            {
                    UIManager.Instance.FunTargetAnim.StopMiddleAnimation();
                    AnimationComplete();
                break;
            }

            yield return null;
        }
    }

    public void SetInitialAnim(int rewardNumber)
    {
        if (spineAnimation == null)
        {
            Debug.LogWarning("Spine animation not assigned.");
            return;
        }
        // Names here carry a D prefix, so 7 gives "D7", whereas PlayTargetAnimation uses the bare
        // number as the animation name.
        string fullAnimationName = "D"+rewardNumber.ToString();
        spineAnimation.AnimationState.SetEmptyAnimation(0, 0);
        spineAnimation.AnimationState.SetAnimation(0, fullAnimationName, false).MixDuration = 0f;
        spineAnimation.Update(0);
        spineAnimation.AnimationState.Apply(spineAnimation.Skeleton);
        spineAnimation.Skeleton.UpdateWorldTransform(Skeleton.Physics.None);
    }

    private void AnimationComplete()
    {
        SoundManager.Instance.StopWheelRotateSound();
        // targetAnimation must be integer text such as "5" or "-1"; int.Parse throws otherwise.
        Win(int.Parse(targetAnimation)); 
    }
    public void Win(int Score)
    {
        if (showRebet)
        {
            UIManager.Instance.ActiveReBet();
            showRebet = false;
        }
        // A score of -1 is the null slot: no win, and the round ends as for any other loss.
        if (Score == -1)
        {
            Debug.Log("Stopped at a Null Slot (-1), No Win!");
        }

        // The outcome shown comes from ApiHandler's win amount, not from Score.
        if (ApiHandler.Instance.GetWinAmountValue() > 0)
        {
            SoundManager.Instance.PlayWinSound();
            UIManager.Instance.GlowTake(true);
            UIManager.Instance.m_BottomMessageBox.text = "Congratulations!!! You Win.";
        }
        else
        {
            if (BetManager.Instance.GetTotalBetAmount() > 0 && !ApiHandler.Instance.isExeBuild)
            {
                SoundManager.Instance.PlayLooseSound();
            }
            if (ApiHandler.Instance.isExeBuild)
            {
                SoundManager.Instance.PlayLooseSound();
                UIManager.Instance.m_BottomMessageBox.text = "Game Over";
            }
            else
            {
                UIManager.Instance.m_BottomMessageBox.text = "Please Bet to Start Game . Minimum Bet=5";
            }
        }
        Debug.Log(" BetAmount Amount : " + BetManager.Instance.GetTotalBetAmount());
        Invoke("ResetWheel", 1);
        UIManager.Instance.SetTotalWinAmountValue();
        ApiHandler.Instance.GetHistory(ApiHandler.Instance.gameId);
        UIManager.Instance.isBetAccepted = false;
        if (!ApiHandler.Instance.isTimerFrozen)
        {
            ApiHandler.Instance.GetTimer();
        }

        // Clearing the name makes PlayTargetAnimation refuse until a new result is set.
        targetAnimation = "";
        UIManager.Instance.StartPinAnimation();
        UIManager.Instance.isWinAnimCompleted = true;
    }

    /// <summary>
    /// Parses targetAnimation, so it works only between assignment and the end of Win.
    /// </summary>
    public int GetWinNumber()
    {
        return int.Parse(targetAnimation);
    }


}
}
