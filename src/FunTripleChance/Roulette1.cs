/*
 * Drives the first result wheel. A spin starts with a physics push; after a fixed delay the
 * winning digit is read from ApiHandler and the wheel is eased onto that digit's angle. When it
 * settles, Win shows the digit, plays win or lose feedback through UIManager and SoundManager,
 * requests the round timer again unless it is frozen, and a second later asks for fresh history.
 * The rewards and angles arrays are parallel, so digit d sits at 36 times d degrees. isSpinning
 * makes Rotate ignore calls until the easing ends or the digit is rejected.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace FunTripleChance
{
    public class Roulette1 : MonoBehaviour
    {
        Rigidbody2D rbody;
        /// <summary>
        /// Angular velocity for the free spin, in degrees per second; a positive value turns the
        /// wheel toward higher z angles, the same way the easing moves.
        /// </summary>
        float RotatePower = 600;
        bool isSpinning = false;
        public float StopTime = 2f;
        /// <summary>
        /// Holds the digit from the last spin; it changes only after the 3-second delay in
        /// SpinThenStop, and Win and GetWinNumber1 read it.
        /// </summary>
        int TargetReward = 5;
        public TextMeshProUGUI ResultValue;
        public TextMeshProUGUI ResultValueGlow;
        public Image CenterWinGlow;
        public Sprite[] CenterWinGlowSprites;
        public float changeInterval = 0.5f;
        private Coroutine glowCoroutine;
        /// <summary>
        /// Set only when bets were placed at spin time, so the re-bet option appears once the wheel
        /// stops, and then cleared.
        /// </summary>
        private bool showRebet = false;

        //For indexing rewards values
        int[] rewards = new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 };
        /// <summary>
        /// Index-aligned with rewards: the slot for rewards[i] lies at angles[i], with the ten
        /// slots 36 degrees apart.
        /// </summary>
        float[] angles = new float[] { 0, 36, 72, 108, 144, 180, 216, 252, 288, 324 };

        void Start()
        {
            rbody = GetComponent<Rigidbody2D>();
            CenterWinGlow.gameObject.SetActive(false);
        }

        public void SetWheelAngle() // For Scene Load when a win Number is updated
        {
            // A value of -1 is skipped, leaving the wheel at its current angle.
            int latestRewardValue = ApiHandler.Instance.latestHistoryReward1;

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

        public void StartWinGlowEffect()
        {
            CenterWinGlow.gameObject.SetActive(true);

            // The null check keeps a second call from starting a second sprite cycle;
            // StopWinGlowEffect clears the handle so the next win can start one again.
            if (glowCoroutine == null)
            {
                glowCoroutine = StartCoroutine(GlowEffect());
            }
        }

        public void StopWinGlowEffect()
        {
            CenterWinGlow.gameObject.SetActive(false);

            if (glowCoroutine != null)
            {
                StopCoroutine(glowCoroutine);
                glowCoroutine = null;
            }
        }

        private IEnumerator GlowEffect()
        {
            int index = 0;

            while (true)
            {
                // With no sprites the loop only waits and the image stays as it is; the modulo
                // wraps the index, so with 4 frames it runs 0, 1, 2, 3, 0.
                if (CenterWinGlowSprites.Length > 0)
                {
                    CenterWinGlow.sprite = CenterWinGlowSprites[index];
                    index = (index + 1) % CenterWinGlowSprites.Length; // Cycle through frames
                }
                yield return new WaitForSeconds(changeInterval);
            }
        }

        public void Rotate()
        {
            // Calls during a spin are ignored; the flag stays set from here until SmoothRotate
            // finishes or SpinThenStop rejects the digit.
            if (!isSpinning)
            {
                ResultValue.text = "";
                ResultValueGlow.text = "";
                StopWinGlowEffect();
                UIManager.Instance.StopBetWinGlow();
                UIManager.Instance.ClearRoulleteValue();
                UIManager.Instance.SetButtonInteractable(false);
                UIManager.Instance.m_BottomMessageBox.text = "FOR AMUSEMENT ONLY NO CASH VALUE.";
                // The bet total is read now, at spin time, so SmoothRotate can offer re-bet after
                // the stop.
                if (BetManager.Instance.GetTotalBetAmount() > 0)
                {
                    showRebet = true;
                }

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
            // The wheel turns freely under physics for 3 seconds before the result is read, so the
            // API value has to be in place by then.
            yield return new WaitForSeconds(3);

            TargetReward = ApiHandler.Instance.GetWinningNumberValue1(); // Fetch reward from API

            Debug.LogError("Target Reward After Spin: " + TargetReward);

            int targetIndex = GetIndexForReward(TargetReward); // Find index

            // A digit outside 0 to 9 halts the wheel where it is and skips Win, so this spin shows
            // no result and plays no sound.
            if (targetIndex == -1)
            {
                Debug.LogError($"Invalid Reward Value: {TargetReward}");
                isSpinning = false;
                rbody.angularVelocity = 0;
                rbody.simulated = false;
                yield break;
            }

            // Physics is switched off before easing so the rigidbody no longer moves the wheel
            // while eulerAngles is written directly.
            rbody.simulated = false;
            rbody.angularVelocity = 0;

            float startAngle = transform.eulerAngles.z;
            float targetAngle = angles[targetIndex];

            // eulerAngles.z lies in 0 to 360, so adding 360 keeps the turn forward: going from 300
            // to digit 2 (72), the wheel eases from 300 to 432, less than one full turn.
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
                // Cubic ease-out: at half the duration t becomes 1 minus 0.5 cubed, or 0.875, so
                // most of the travel happens early and the wheel creeps into place.
                float t = elapsedTime / duration;

                // Custom Easing: Slow down gently, not abruptly
                t = 1f - Mathf.Pow(1f - t, 3);

                float newAngle = Mathf.Lerp(startAngle, targetAngle, t);
                transform.eulerAngles = new Vector3(0, 0, newAngle);

                elapsedTime += Time.deltaTime;
                yield return null; // Wait for next frame
            }


            // The spin sound ends when the easing ends, not when physics was switched off.
            SoundManager.Instance.StopWheelRotateSound();
            // Ensure final position is exactly at targetAngle (no random shifts)
            transform.eulerAngles = new Vector3(0, 0, targetAngle % 360);

            if(showRebet)
            {
                UIManager.Instance.ActiveReBet();
                showRebet = false;
            }

            StartWinGlowEffect();
            if (UIManager.Instance.isZoomedOn)
            {
                UIManager.Instance.funTripleChanceAnim.RestoreRouletteScaleAnimation();
            }
            isSpinning = false;
            // Win receives the digit fetched in SpinThenStop, not a value read again now.
            GetReward();
        }

        /// <summary>
        /// Linear search over the ten digits; it returns -1 for any value not among them, and
        /// callers treat that as no match.
        /// </summary>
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

        public void Win(int Score)
        {
            // Winner Fetch API
            if (!ApiHandler.Instance.isTimerFrozen)
            { 
                // The timer is requested again only when ApiHandler has not frozen it.
                ApiHandler.Instance.GetTimer();
            }

            ResultValue.text = Score.ToString();
            ResultValueGlow.text = Score.ToString();

            UIManager.Instance.funTripleChanceAnim.StopMiddleAnimation();

            // The win amount from ApiHandler, not the digit shown, decides between the win and
            // lose feedback.
            if (ApiHandler.Instance.GetWinAmountValue() > 0)
            {
                SoundManager.Instance.PlayWinSound();
                UIManager.Instance.GlowTake(true);
                UIManager.Instance.m_BottomMessageBox.text = "Congratulations!!! You Win.";
            }
            else
            {
                UIManager.Instance.m_BottomMessageBox.text = "Please Bet to Start Game . Minimum Bet=5";
                if (BetManager.Instance.GetTotalBetAmount() > 0) // no sound for skip turn
                {
                    SoundManager.Instance.PlayLooseSound();
                }
            }

            UIManager.Instance.isWinAnimCompleted = true;
            UIManager.Instance.SetTotalWinAmountValue(); // Set Win amount
            // History is fetched one second after the result shows, on its own coroutine, so Win
            // returns at once.
            StartCoroutine(WaitForSecondsToUpdateHistory());

            UIManager.Instance.isBetAccepted = false;
        }

        IEnumerator WaitForSecondsToUpdateHistory()
        {
            yield return new WaitForSeconds(1);
            ApiHandler.Instance.GetHistory(ApiHandler.Instance.gameId); // Fetch new Game Play History
        }

        /// <summary>
        /// Returns the last fetched digit, or 5 before any spin.
        /// </summary>
        public int GetWinNumber1()
        {
            return TargetReward;
        }
    }
}
