using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace FunTripleChance
{
    /// <summary>
    /// Second wheel: spins the other way, and its digits run downward as the angle drops.
    /// </summary>
    public class Roulette2 : MonoBehaviour
    {
        Rigidbody2D rbody;
        float RotatePower = -600;
        bool isSpinning = false;
        public float StopTime = 2f;
        int TargetReward = 5;
        public TextMeshProUGUI ResultValue;
        public TextMeshProUGUI ResultValueGlow;
        public float changeInterval = 0.5f;
        private Coroutine glowCoroutine;

        /// <summary>
        /// rewards[i] pairs with angles[i]: digit 9 at -36, digit 1 at -324 (same pose as 36
        /// degrees).
        /// </summary>
        int[] rewards = new int[] { 0, 9, 8, 7, 6, 5, 4, 3, 2, 1 };
        float[] angles = new float[] { 0, -36, -72, -108, -144, -180, -216, -252, -288, -324 };

        void Start()
        {
            rbody = GetComponent<Rigidbody2D>();
        }

        public void SetWheelAngle() // For Scene Load when a win Number is updated
        {
            // -1 means no history value; the wheel is left as it is.
            int latestRewardValue = ApiHandler.Instance.latestHistoryReward2;

            // locate the corresponding index for the reward in the 'rewards' array
            if (latestRewardValue != -1)
            {
                int index = GetIndexForReward(latestRewardValue);
                if (index != -1) // when  rewards val is found in history update in the 'angles'
                {
                    float targetAngle = angles[index];

                    // set the wheel's angle to the corresponding (index)'angle'
                    transform.eulerAngles = new Vector3(0, 0, targetAngle);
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
            // Unlike Roulette1, this wheel does not reset glow, buttons or rebet; those are left
            // to Roulette1.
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
            // Same 3 s free spin as Roulette1, so all three wheels read their numbers at the same
            // point.
            yield return new WaitForSeconds(3);

            TargetReward = ApiHandler.Instance.GetWinningNumberValue2(); // Fetch reward from API

            Debug.LogError("Target Reward After Spin: " + TargetReward);

            int targetIndex = GetIndexForReward(TargetReward); // Find index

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

            // startAngle is in 0 to 360 while the targets are 0 to -324. The wheel turns towards
            // lower angles, so the target is kept within one turn below the start: e.g. start 200
            // with digit 9 stays at -36, start 350 with digit 1 gives -324+360 = 36.
            float startAngle = transform.eulerAngles.z;
            float targetAngle = angles[targetIndex];

            if (targetAngle <= startAngle - 360)
            {
                targetAngle += 360;
            }

            StartCoroutine(SmoothRotate(startAngle, targetAngle, 2f)); // Smooth Transition
        }

        /// <summary>
        /// Not started from this class.
        /// </summary>
        IEnumerator StopAtTarget(int targetIndex)
        {
            yield return new WaitForSeconds(StopTime); // Reduce spinning time

            rbody.simulated = false;
            rbody.angularVelocity = 0; // Immediately stop rotation

            float startAngle = angles[targetIndex];
            float endAngle = transform.eulerAngles.z;

            if (startAngle <= endAngle - 360)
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
            isSpinning = false;
            GetReward();
        }

        int GetIndexForReward(int rewardValue)
        {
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

        /// <summary>
        /// Only shows the digit; scoring and messages are handled in Roulette1.Win.
        /// </summary>
        public void Win(int Score)
        {
            ResultValue.text = Score.ToString();
            ResultValueGlow.text = Score.ToString();
        }

        public int GetWinNumber2()
        {
            return TargetReward;
        }
    }
}
