/*
 * Plays a Spine wheel animation named by targetAnimation and, when it is nearly finished, passes
 * the numeric result to the game UI in the same way as the physics wheel. Another script must put
 * the result number, as text, into targetAnimation before PlayTargetAnimation runs; Start clears
 * it, and Win clears it after each result. A coroutine watches the track's progress and calls
 * AnimationComplete, which shows the booster and runs Win with the parsed number. SetInitialAnim
 * poses the wheel on the clip named D plus a number, without the spin flow.
 */
using UnityEngine;
using Spine.Unity;
using System.Collections;
using UnityEngine.UI;
using TMPro;

namespace FunTarget
{
    public class SpineFunTargetControlle : MonoBehaviour
    {
        [Header("Spine Animation")]
        public SkeletonGraphic spineAnimation;

        [Header("Animation Settings")]
        public string targetAnimation = "";


        [Header("Trigger Button")]
        public Button startButton;

        bool showRebet;

        private void Start()
        {
            if (startButton != null)
            {
                // The button starts the spin; while targetAnimation is empty a click only logs a
                // warning.
                startButton.onClick.AddListener(PlayTargetAnimation);
            }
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

            // Set the animation on track 0 with looping set to false
            spineAnimation.AnimationState.SetEmptyAnimation(0, 0);
            // Clearing track 0 first and a mix of 0 make the clip start from its first frame with
            // no blend from the previous pose.
            var trackEntry = spineAnimation.AnimationState.SetAnimation(0, targetAnimation, false);
            trackEntry.MixDuration = 0f; // Optional for smoothness

            // Start Coroutine to Monitor Animation Progress
            spineAnimation.Update(0);
            // Update(0), Apply and UpdateWorldTransform pose the skeleton on the clip's first
            // frame at once, before the next render.
            spineAnimation.AnimationState.Apply(spineAnimation.Skeleton);
            spineAnimation.Skeleton.UpdateWorldTransform(Spine.Skeleton.Physics.None);
            StartCoroutine(StopAnimationAt100Percent(trackEntry));
        }

        private IEnumerator StopAnimationAt100Percent(Spine.TrackEntry trackEntry)
        {
            while (trackEntry != null)
            {
                // Finishing at 99% starts the result handling as the motion stops, not a frame
                // later on IsComplete; a frame that jumps past the end finishes here too.
                float normalizedTime = trackEntry.TrackTime / trackEntry.Animation.Duration;
                if (normalizedTime >= 0.99f)  // Reached 100%
                {
                    UIManager.Instance.FunTargetAnim.StopMiddleAnimation();

                    AnimationComplete(); // **Call It EXACTLY at Stop, Not After Completion**
                    break;
                }
                yield return null;
            }
            // ResetWheel is queued one second after the result is handled; Win queues it as well.
            Invoke("ResetWheel", 1);
        }
        public void ResetWheel()
        {
            UIManager.Instance.isWinAnimCompleted = true;
        }

        public void SetInitialAnim(int rewardNumber)
        {
            if (spineAnimation == null)
            {
                Debug.LogWarning("Spine animation not assigned.");

                return;
            }

            // A reward of 7 selects the clip named D7, which is set without the spin sound, UI
            // changes or result handling.
            string animationName = "D" + rewardNumber.ToString();
            // Set the animation on track 0 with looping set to false
            spineAnimation.AnimationState.SetEmptyAnimation(0, 0);
            var trackEntry = spineAnimation.AnimationState.SetAnimation(0, animationName, false);
            trackEntry.MixDuration = 0f; // Optional for smoothness

            spineAnimation.Update(0);
            spineAnimation.AnimationState.Apply(spineAnimation.Skeleton);
            spineAnimation.Skeleton.UpdateWorldTransform(Spine.Skeleton.Physics.None);

        }
        private void AnimationComplete()
        {
            SoundManager.Instance.StopWheelRotateSound(); // Stop sound immediately
            ApiHandler.Instance.ShowBooster(ApiHandler.Instance.GetBoosterValue());
            // targetAnimation must hold a whole number as text, since int.Parse throws on any
            // other name.
            Win(int.Parse(targetAnimation));
        }


        public void Win(int Score)
        {

            // The rebet option is offered before the -1 check, so it also appears when no number
            // was won.
            if (showRebet)
            {
                UIManager.Instance.ActiveReBet();
                showRebet = false;
            }
            if (Score == -1) // If no win
            {
                Debug.Log("Stopped at a Null Slot (-1), No Win!");
                return;
            }

            if (ApiHandler.Instance.GetWinAmountValue() > 0)
            {
                SoundManager.Instance.PlayWinSound();
                UIManager.Instance.GlowTake(true);
                UIManager.Instance.m_BottomMessageBox.text = "Congratulations!!! You Win.";
            }
            else
            {

                if (BetManager.Instance.GetTotalBetAmount() > 0) SoundManager.Instance.PlayLooseSound();
                // In the exe build a loss plays the lose sound even with no bet (once, as a bet
                // already played it above), and shows "Game Over".
                if (ApiHandler.Instance.isExeBuild)
                {
                    if (BetManager.Instance.GetTotalBetAmount() <= 0) SoundManager.Instance.PlayLooseSound();
                    UIManager.Instance.m_BottomMessageBox.text = "Game Over";
                }
                else
                {
                    UIManager.Instance.m_BottomMessageBox.text = "Please Bet to Start Game . Minimum Bet=5";
                }
            }
            // In the exe build the win value glows only when a bet was placed; other builds always
            // light it.
            if (ApiHandler.Instance.isExeBuild)
            {
                if (BetManager.Instance.GetTotalBetAmount() > 0) UIManager.Instance.SetWinValueGlow();
            }
            else
            {
                UIManager.Instance.SetWinValueGlow();
            }

            Debug.Log(" BetAmount Amount : " + BetManager.Instance.GetTotalBetAmount().ToString());


            Invoke("ResetWheel", 1);
            UIManager.Instance.SetTotalWinAmountValue();
            ApiHandler.Instance.GetHistory(ApiHandler.Instance.gameId);
            UIManager.Instance.isBetAccepted = false;

            if (!ApiHandler.Instance.isTimerFrozen) ApiHandler.Instance.GetTimer();

            // Clearing the name means a new result must be set before the next spin.
            targetAnimation = "";
            UIManager.Instance.StartPinAnimation();
        }


        public int GetWinNumber()
        {
            // int.Parse throws on the empty name left by Start and Win, so this returns a number
            // only between setting targetAnimation and the end of Win.
            return int.Parse(targetAnimation);
        }
    }
}
