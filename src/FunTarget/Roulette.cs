/*
 * Spins a 20-slot wheel with 2D physics, then eases it onto the slot of the winning number from
 * ApiHandler and passes the result to the UI. Rotate starts a free spin and SpinThenStop. After
 * three seconds physics is turned off and SmoothRotate turns the wheel onto the target angle. When
 * the turn ends, Win plays the win or lose feedback and refreshes history and the timer, and a
 * second later ResetWheel marks the win animation complete. SetWheelAngle places the wheel on the
 * latest history result with no animation.
 */
using System.Collections;
using TMPro;
using UnityEngine;
namespace FunTarget
{
    public class Roulette : MonoBehaviour
    {
        private Rigidbody2D rbody;
        private bool isSpinning;

        private float RotatePower = -600f;

        public float StopTime = 2f;
        int TargetReward = 1;
        private Coroutine spinCoroutine;
        private Coroutine smoothRotateCoroutine;
        /// <summary>
        /// Slot i holds rewards[i] and rests at angles[i]. The angles fall by 18 degrees from -2,
        /// one step per slot of the full turn, and every odd slot is an empty -1.
        /// </summary>
        private int[] rewards = { 1, -1, 0, -1, 9, -1, 8, -1, 7, -1, 6, -1, 5, -1, 4, -1, 3, -1, 2, -1 };
        private float[] angles = { -2f, -20f, -38f, -56f, -74f, -92f, -110f, -128f, -146f, -164f, -182f, -200f, -218f, -236f, -254f, -272f, -290f, -308f, -326f, -344f };
        private void Start()
        {
            rbody = GetComponent<Rigidbody2D>();
        }
        /// <summary>
        /// Snaps the wheel straight to the latest history reward; an unknown value leaves the
        /// rotation as it is.
        /// </summary>
        public void SetWheelAngle()
        {
            int latestReward = ApiHandler.Instance.latestHistoryReward; // Get latest history reward value

            // Set the wheel at the corresponding angle for the latest reward
            if (latestReward != -1)
            {
                int rewardIndex = GetIndexForReward(latestReward); // Find index of latest reward
                if (rewardIndex != -1)
                {
                    float targetAngle = angles[rewardIndex];
                    transform.eulerAngles = new Vector3(0, 0, targetAngle); // Set the wheel's rotation directly
                }
            }
        }


        #region SpinWheel
        bool showRebet;
        public void Rotate()
        {
            // A call during a spin does nothing; isSpinning is cleared only once the wheel lands
            // or the number is unknown.
            if (!isSpinning)
            {
                // Stop previous spin if still active
                if (spinCoroutine != null)
                {
                    StopCoroutine(spinCoroutine);
                    spinCoroutine = null;
                }

                // Stop previous smooth rotation if still active
                if (smoothRotateCoroutine != null)
                {
                    StopCoroutine(smoothRotateCoroutine);
                    smoothRotateCoroutine = null;
                }
                UIManager.Instance.m_BottomMessageBox.text = "FOR AMUSEMENT ONLY NO CASH VALUE.";
                UIManager.Instance.StopBetWinGlow();
                UIManager.Instance.SetButtonInteractable(false);
                if (BetManager.Instance.GetTotalBetAmount() > 0)
                {
                    // Remembered so the rebet option is offered after the wheel lands, where it is
                    // cleared.
                    showRebet = true;
                }

                SoundManager.Instance.PlayWheelRotateSound();
                UIManager.Instance.FunTargetAnim.StartMiddleAnimation();
                isSpinning = true;
                rbody.simulated = true;
                // Rigidbody2D angular velocity is in degrees per second, so the wheel turns 600
                // degrees a second in the negative direction until physics is switched off.
                rbody.angularVelocity = RotatePower;

                spinCoroutine = StartCoroutine(SpinThenStop());
            }
        }

        private IEnumerator SpinThenStop()
        {
            yield return new WaitForSeconds(3);

            // Fetch winning number AFTER spinning, ensuring correct timing
            TargetReward = ApiHandler.Instance.GetWinningNumberValue();
            print("Target Reward After Spin: " + TargetReward);
            // A TargetReward of -1 matches slot 1, so the wheel still lands at -20 degrees and Win
            // then returns early.
            int rewardIndex = GetIndexForReward(TargetReward);

            // An unknown number stops the wheel where it is, with its sound and middle animation,
            // but with no reward and no reset of the UI.
            if (rewardIndex == -1)
            {
                Debug.LogError($"Invalid Reward Value: {TargetReward}");
                SoundManager.Instance.StopWheelRotateSound();
                UIManager.Instance.FunTargetAnim.StopMiddleAnimation();
                isSpinning = false;
                rbody.angularVelocity = 0;
                rbody.simulated = false;
                spinCoroutine = null;
                yield break;
            }
            rbody.simulated = false;
            rbody.angularVelocity = 0;


            // Get current and target angles
            float startAngle = transform.eulerAngles.z;
            // eulerAngles.z lies from 0 to under 360. A start of 100 and a slot angle of -74 give
            // a target of -434, a 534-degree turn in the spin's negative direction.
            float targetAngle = angles[rewardIndex];

            // Ensure forward rotation
            targetAngle -= 360;
            if (targetAngle > startAngle)
            {
                targetAngle -= 360;
            }

            // Smoothly Rotate to Target Angle Over 2 Seconds
            smoothRotateCoroutine = StartCoroutine(SmoothRotate(startAngle, targetAngle, 2f));
        }

        private IEnumerator SmoothRotate(float startAngle, float targetAngle, float duration)
        {
            UIManager.Instance.FunTargetAnim.StopMiddleAnimation();
            float elapsedTime = 0f;

            while (elapsedTime < duration)
            {
                float t = elapsedTime / duration;
                // Cubic ease-out: at half the time, t 0.5 becomes 0.875, so most of the turn
                // happens early and the wheel slows into the slot.
                t = 1 - Mathf.Pow(1 - t, 3); // Ease-out effect
                float currentAngle = Mathf.Lerp(startAngle, targetAngle, t);

                transform.eulerAngles = new Vector3(0, 0, currentAngle);
                elapsedTime += Time.deltaTime;
                yield return null;
            }
            SoundManager.Instance.StopWheelRotateSound();
            // The C# remainder keeps the sign of the dividend, so -434 % 360 gives -74, the exact
            // slot angle.
            transform.eulerAngles = new Vector3(0, 0, targetAngle % 360); // Ensure exact final angle

            if (showRebet)
            {
                UIManager.Instance.ActiveReBet();
                showRebet = false;
            }

            isSpinning = false;
            spinCoroutine = null;
            smoothRotateCoroutine = null;

            // The spin flags are cleared before Win runs, so Rotate already accepts a new spin
            // while the result is shown.
            GetReward();
            UIManager.Instance.SetWinValueGlow();
        }




        // Helper method to get the index of the reward
        private int GetIndexForReward(int rewardValue)
        {
            for (int i = 0; i < rewards.Length; i++)
            {
                if (rewards[i] == rewardValue)
                {
                    return i;
                }
            }
            return -1;
        }

        #endregion
        #region Get Reward

        public void GetReward()
        {
            Win(TargetReward);
        }
        public void Win(int Score)
        {
            // -1 returns before any feedback, history refresh, timer request or reset.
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
                UIManager.Instance.m_BottomMessageBox.text = "Please Bet to Start Game . Minimum Bet=5";
                if (BetManager.Instance.GetTotalBetAmount() > 0) SoundManager.Instance.PlayLooseSound();

            }

            // ResetWheel runs one second later and sets UIManager.isWinAnimCompleted.
            Invoke("ResetWheel", 1);
            UIManager.Instance.SetTotalWinAmountValue();
            ApiHandler.Instance.GetHistory(ApiHandler.Instance.gameId);
            UIManager.Instance.isBetAccepted = false;

            // The timer is requested again only when ApiHandler has not frozen it.
            if (!ApiHandler.Instance.isTimerFrozen) ApiHandler.Instance.GetTimer();
        }
        public void ResetWheel()
        {
            UIManager.Instance.isWinAnimCompleted = true;
        }

        /// <summary>
        /// Returns the last number fetched in SpinThenStop, or 1 before any spin.
        /// </summary>
        public int GetWinNumber()
        {
            return TargetReward;
        }

        #endregion
    }
}
