/*
 * Runs the third result wheel with the same spin, delay and easing flow as the first wheel, but
 * reads its digit and its start-up history value from the third set of ApiHandler values. A
 * physics push spins it; after 3 seconds the digit is looked up in the parallel rewards and angles
 * arrays and the wheel eases forward onto it. Win only writes the digit into the two labels, with
 * no sound, glow or bet handling of its own.
 */
using System.Collections;
using TMPro;
using UnityEngine;

namespace FunTripleChance
{
    public class Roulette3 : MonoBehaviour
    {
        Rigidbody2D rbody;
        float RotatePower = 600;
        bool isSpinning = false;
        public float StopTime = 2f;
        int TargetReward = 5;
        public TextMeshProUGUI ResultValue;
        public TextMeshProUGUI ResultValueGlow;
        public float changeInterval = 0.5f;
        private Coroutine glowCoroutine;

        //For indexing rewards values
        int[] rewards = new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 };
        /// <summary>
        /// Parallel to rewards: digit d sits at 36 times d degrees.
        /// </summary>
        float[] angles = new float[] { 0, 36, 72, 108, 144, 180, 216, 252, 288, 324 };

        void Start()
        {
            rbody = GetComponent<Rigidbody2D>();
        }

        public void SetWheelAngle()
        {
            // A value of -1 means there is no history value, so the wheel stays where it is.
            int latestRewardValue = ApiHandler.Instance.latestHistoryReward3;

            // locate the corresponding index for the reward in the 'rewards' array
            if (latestRewardValue != -1)
            {
                int index = GetIndexForReward(latestRewardValue);
                if (index != -1) // when  rewards val is found in history update in the 'angles'
                {
                    float targetAngle = angles[index];

                    // set the wheel's angle to the corresponding (index)'angle'
                    transform.eulerAngles = new Vector3(0, 0, targetAngle);
                    print($"Wheel initialized to history reward {latestRewardValue} at angle {targetAngle}");
                }
            }
        }

        public void SetResultValue(string result) // For Scene Load when a win Number is updated
        {
            ResultValue.text = result;
            ResultValueGlow.text = result;
        }

        public void Rotate()
        {
            // Calls made while a spin is running are ignored; isSpinning clears only at the end of
            // SmoothRotate or when the digit is rejected.
            if (!isSpinning)
            {
                ResultValue.text = "";
                ResultValueGlow.text = "";
                UIManager.Instance.ClearRoulleteValue();
                SoundManager.Instance.PlayWheelRotateSound();
                UIManager.Instance.funTripleChanceAnim.StartMiddleAnimation();
                isSpinning = true;
                rbody.simulated = true;
                rbody.angularVelocity = RotatePower;
                StartCoroutine(SpinThenStop());
            }
        }

        IEnumerator SpinThenStop()
        {
            // A fixed 3-second free spin runs before the result is read.
            yield return new WaitForSeconds(3);

            TargetReward = ApiHandler.Instance.GetWinningNumberValue3(); // Fetch reward from API

            Debug.LogError("Target Reward After Spin: " + TargetReward);

            int targetIndex = GetIndexForReward(TargetReward); // Find index

            // A digit outside 0 to 9 stops the wheel in place, and no result is written.
            if (targetIndex == -1)
            {
                Debug.LogError($"Invalid Reward Value: {TargetReward}");
                isSpinning = false;
                rbody.angularVelocity = 0;
                rbody.simulated = false;
                yield break;
            }

            rbody.simulated = false;
            rbody.angularVelocity = 0;

            float startAngle = transform.eulerAngles.z;
            float targetAngle = angles[targetIndex];

            // Keeps the motion forward and within one turn: going from 350 to digit 1 (36), the
            // target becomes 396, a 46-degree ease.
            if (targetAngle < startAngle)
            {
                targetAngle += 360;
            }

            StartCoroutine(SmoothRotate(startAngle, targetAngle, 2f)); // Smooth Transition
        }

        IEnumerator StopAtTarget(int targetIndex)
        {
            yield return new WaitForSeconds(StopTime); // Reduce spinning time

            rbody.simulated = false;
            rbody.angularVelocity = 0; // Immediately stop rotation

            float startAngle = angles[targetIndex];
            float endAngle = transform.eulerAngles.z;

            if (startAngle < endAngle)
            {
                startAngle += 360;
            }

            StartCoroutine(SmoothRotate(endAngle, startAngle, 1f)); // Always reach exactly the reward zone
        }

        IEnumerator SmoothRotate(float startAngle, float targetAngle, float duration)
        {
            float elapsedTime = 0f;

            while (elapsedTime < duration)
            {
                // Cubic ease-out over the duration; at a quarter of the time, the wheel has
                // covered 1 minus 0.75 cubed, about 58 percent of the way.
                float t = elapsedTime / duration;

                // Custom Easing: Slow down gently, not abruptly
                t = 1f - Mathf.Pow(1f - t, 3);

                float newAngle = Mathf.Lerp(startAngle, targetAngle, t);
                transform.eulerAngles = new Vector3(0, 0, newAngle);

                elapsedTime += Time.deltaTime;
                yield return null; // Wait for next frame
            }

            // Ensure final position is exactly at targetAngle (no random shifts)
            transform.eulerAngles = new Vector3(0, 0, targetAngle % 360);
            // The final angle has already been wrapped with % 360, so a target of 396 lands at 36,
            // the digit's own angle.
            isSpinning = false;
            GetReward();
        }

        int GetIndexForReward(int rewardValue)
        {
            // Returns the first index whose digit matches, or -1 if none does.
            for (int i = 0; i < rewards.Length; i++)
            {
                if (rewards[i] == rewardValue)
                {
                    return i;
                }
            }
            return -1; // Return -1 if reward value is not found
        }

        public void GetReward()
        {
            Win(TargetReward);
        }

        public void Win(int Score)
        {
            ResultValue.text = Score.ToString();
            ResultValueGlow.text = Score.ToString();
        }

        /// <summary>
        /// Returns the last digit fetched, or 5 before the first spin.
        /// </summary>
        public int GetWinNumber3()
        {
            return TargetReward;
        }
    }
}
