/*
 * Drives a roulette wheel's Spine animation and the UI around each spin. PlayTargetAnimation only
 * starts a spin after other code has set targetAnimation, because Start and Win both clear it. A
 * spin disables buttons, starts the rotate sound, resets the skeleton to its setup pose and plays
 * the named clip once. When that clip completes, OnAnimationComplete stops the sound, shows the
 * booster and calls Win, which chooses message, sounds and glow from the win amount, build type
 * and total bet. SetInitialAnim and SetInitialAnimTake pose the wheel on a result clip without any
 * of this completion handling.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;

namespace ZeroRoulette
{
    public class SpineRoulleteController : MonoBehaviour {
        [Header("Spine Animation")]
        public SkeletonGraphic spineAnimation; // Reference to the Spine SkeletonGraphic
    
        [Header("Trigger Button")]
        public Button startButton; // Optional UI button to trigger animation
    
        [Header("Animation Settings")]
        public string targetAnimation="";
        /// <summary>
        /// Set at spin start when the total bet is above zero and cleared in Win after the rebet
        /// button is activated, so rebet only reappears after a spin that carried a bet.
        /// </summary>
        bool showRebet = false;
        // Start is called before the first frame update
        void Start() {
            // Add listeners to buttons if assigned
            if (startButton != null)
                startButton.onClick.AddListener(PlayTargetAnimation);
            // This discards any name entered in the Inspector, so a spin can only start once the
            // clip name is assigned at runtime.
            targetAnimation = "";
        }
    
        public void PlayTargetAnimation() {
            // This check runs before any sound or UI change, so an empty name leaves the buttons
            // and wheel untouched, and the identical check further down is never reached with an
            // empty name.
            if(string.IsNullOrEmpty(targetAnimation))
            {
                UnityEngine.Debug.LogWarning("Target animation name is empty. Cannot play animation.");
                return;
            }
            SoundManager.Instance.PlayWheelRotateSound();

            if (BetManager.Instance.GetTotalBetAmount() > 0)
            {
                showRebet = true;
            }
            UIManager.Instance.SetButtonInteractable(false);
            UIManager.Instance.ResetAllWinGlows();
            UIManager.Instance.StartDiamondAnimation();
            
            if (spineAnimation == null)
            {
                UnityEngine.Debug.LogWarning("Spine animation not assigned.");
                return;
            }
    
            if (string.IsNullOrEmpty(targetAnimation))
            {
                UnityEngine.Debug.LogWarning("Target animation name is empty.");
                return;
            }
    
            // Clear any pending animations and force setup pose
            spineAnimation.AnimationState.SetEmptyAnimation(0, 0f);
            // Emptying track 0 with zero mix and resetting to the setup pose keeps bones posed by
            // the previous result clip from carrying into the new spin.
            spineAnimation.Skeleton.SetToSetupPose();
            spineAnimation.AnimationState.Apply(spineAnimation.Skeleton);
            spineAnimation.Skeleton.UpdateWorldTransform(Skeleton.Physics.None);
    
    
            // Set up the new animation with zero mix duration for immediate application
            var entry = spineAnimation.AnimationState.SetAnimation(0, targetAnimation, false);
            // A zero mix duration makes the clip replace the pose at once instead of crossfading
            // from the empty animation.
            entry.MixDuration = 0;
            
            // Force immediate application of the animation
            spineAnimation.Update(0);
            // Update(0) advances no time but applies the clip's first frame now, so the wheel
            // shows the start pose this frame rather than the next.
            spineAnimation.AnimationState.Apply(spineAnimation.Skeleton);
            spineAnimation.Skeleton.UpdateWorldTransform(Skeleton.Physics.None);
            
            // Add completion listener
            entry.Complete += OnAnimationComplete;
            // Reads the bet total as the spin starts, so the message reflects the bet placed for
            // this spin.
            BlackMessageBoxCheck();
        }
        
        /// <summary>
        /// Shows one of three messages: a non-exe build always gets the no-cash notice, while an
        /// exe build shows the amusement text for a total of zero or less and the real-game text
        /// for any positive total.
        /// </summary>
        public void BlackMessageBoxCheck()
        {
            if(ApiHandler.Instance.isExeBuild)
            {
                if(BetManager.Instance.GetTotalBetAmount() <= 0)
                {
                    UIManager.Instance.m_BottomMessageBox.text = "FOR AMUSEMENT ONLY!";
                }
                else if(BetManager.Instance.GetTotalBetAmount() >= 0)
                {
                    UIManager.Instance.m_BottomMessageBox.text = "REAL GAME!!!";
                }
            }
            else{
                UIManager.Instance.m_BottomMessageBox.text = "FOR AMUSEMENT ONLY NO CASH VALUE.";
            }
        }
        /// <summary>
        /// Builds the clip name as "D" plus the number, except that 37 maps to "D00"; for example,
        /// 5 gives "D5". No Complete handler is attached, so no sound, win handling or UI change
        /// follows.
        /// </summary>
        public void SetInitialAnim(int rewardNumber) {
            
            if (spineAnimation == null)
            {
                UnityEngine.Debug.LogWarning("Spine animation not assigned.");
                return;
            }
    
            string targetanim;
            if (rewardNumber == 37)
                targetanim = "D00";
            else
                targetanim = "D" + rewardNumber;
            UnityEngine.Debug.LogError("Setting initial animation to: " + targetanim);
            // Clear any pending animations and force setup pose
            spineAnimation.AnimationState.SetEmptyAnimation(0, 0f);
            spineAnimation.Skeleton.SetToSetupPose();
            spineAnimation.AnimationState.Apply(spineAnimation.Skeleton);
            spineAnimation.Skeleton.UpdateWorldTransform(Skeleton.Physics.None);
    
    
            var entry = spineAnimation.AnimationState.SetAnimation(0, targetanim, false);
            entry.MixDuration = 0;
            
            // Force immediate application of the animation
            spineAnimation.Update(0);
            spineAnimation.AnimationState.Apply(spineAnimation.Skeleton);
            spineAnimation.Skeleton.UpdateWorldTransform(Skeleton.Physics.None);
        }
    
    
        /// <summary>
        /// Same mapping, but the number arrives as text, so only the exact string "37" becomes
        /// "D00", and "07" would give "D07".
        /// </summary>
        public void SetInitialAnimTake(string rewardNumber) {
           
            
            if (spineAnimation == null)
            {
                UnityEngine.Debug.LogWarning("Spine animation not assigned.");
                return;
            }
    
            string targetanim;
            if (rewardNumber == "37")
                targetanim = "D00";
            else
                targetanim =  "D" + rewardNumber;
            
            // Clear any pending animations and force setup pose
            spineAnimation.AnimationState.SetEmptyAnimation(0, 0f);
            spineAnimation.Skeleton.SetToSetupPose();
            spineAnimation.AnimationState.Apply(spineAnimation.Skeleton);
            spineAnimation.Skeleton.UpdateWorldTransform(Skeleton.Physics.None);
            
            var entry = spineAnimation.AnimationState.SetAnimation(0, targetanim, false);
            entry.MixDuration = 0;
            
            // Force immediate application of the animation
            spineAnimation.Update(0);
            spineAnimation.AnimationState.Apply(spineAnimation.Skeleton);
            spineAnimation.Skeleton.UpdateWorldTransform(Skeleton.Physics.None);
        }
        // This method is called when an animation completes
        private void OnAnimationComplete(TrackEntry trackEntry) {

            SoundManager.Instance.StopWheelRotateSound();
            SoundManager.Instance.PlayWheelStopSound();
            ApiHandler.Instance.ShowBooster(ApiHandler.Instance.GetBoosterValue());
            Win();
            // WaitForSeconds uses scaled time, so the diamond animation keeps running for about
            // one second after the result is shown.
            StartCoroutine(DelayedRestore());
        }
        private IEnumerator DelayedRestore()
        {
            yield return new WaitForSeconds(1f);
            UIManager.Instance.StopDiamondAnimation();
        }
        public void Win()
        {
            if (showRebet)
            {
                UIManager.Instance.ActiveReBet();
                UIManager.Instance.m_RebetButton.interactable = true;
                showRebet = false;
            }
            
            // The timer is only requested while it is not frozen.
            if (!ApiHandler.Instance.isTimerFrozen){ApiHandler.Instance.GetTimer();}
            if(ApiHandler.Instance.GetWinAmountValue() > 0)
            {
                SoundManager.Instance.PlayWinSound();
                UIManager.Instance.GlowTake(true);
                UIManager.Instance.m_BottomMessageBox.text = "Congratulation!!! you Win.";
                // A win overrides the rebet button enabled just above and leaves it
                // non-interactable.
                UIManager.Instance.m_RebetButton.interactable = false;
            }
            else
            {
                // An exe build always gets the game-over text. The three checks below split on
                // build and bet, and each one shows the neighbour bet. A non-exe build with no bet
                // gets no message, sound or neighbour bet here.
                if (ApiHandler.Instance.isExeBuild)
                {
                    UIManager.Instance.m_BottomMessageBox.text = "Game Over Press Prev Bet Button or Make bet.";
                }
                if(!ApiHandler.Instance.isExeBuild && BetManager.Instance.GetTotalBetAmount() > 0)
                {
                    UnityEngine.Debug.LogError("Apk Playing lose sound");
                    SoundManager.Instance.PlayLooseSound();
                    UIManager.Instance.m_NeighbourBet.gameObject.SetActive(true);
                }
                if(ApiHandler.Instance.isExeBuild && BetManager.Instance.GetTotalBetAmount() == 0)
                {
                    UIManager.Instance.m_NeighbourBet.gameObject.SetActive(true);
                    SoundManager.Instance.PlayWheelEndSound();
                }
                if(ApiHandler.Instance.isExeBuild && BetManager.Instance.GetTotalBetAmount() > 0)
                {
                    SoundManager.Instance.PlayLooseSound();
                    UIManager.Instance.m_NeighbourBet.gameObject.SetActive(true);
                }
                
            }
            // The glow, total win, completion flag and history request run for both wins and
            // losses.
            SetWinGlow();
            UIManager.Instance.SetTotalWinAmountValue();
            UIManager.Instance.isWinAnimCompleted = true;
            ApiHandler.Instance.GetHistory(ApiHandler.Instance.gameId);
            
            UIManager.Instance.isBetAccepted = false;
            // The next PlayTargetAnimation call then logs a warning and does nothing until a new
            // clip name is assigned.
            targetAnimation = "";
        }
        public void SetWinGlow()
        {
            // The winning number string is passed unchanged as the key for the glow lookup.
            string targetKey = ApiHandler.Instance.GetWinningNumberValue();
            UIManager.Instance.SetWinGlow(targetKey);
        }
    }
}
