/*
 * Cycles the centre image through its sprites every 0.08 s, then settles on a chosen sprite.
 * StartMiddleAnimation starts the cycle only if it is not already running and sprites exist.
 * StopMiddleAnimation waits 0.12 s, clears the running flag and shows the sprite at the index last
 * given to SetFinalStopIndex, so that index should be set before the delay ends. The cycling
 * coroutine exits at its next check after the flag clears, which comes after its wait, so it does
 * not overwrite the final sprite.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


namespace HeadAndTail
{
    public class FunTargetAnim : MonoBehaviour
    {
        public Image CenterBall;
        public Sprite[] CenterBallSprites;

        private Coroutine middleSpriteChangeCoroutine = null;
        private bool isMiddleAnimating = false;
        private float middleChangeInterval = 0.08f;

        private int finalStopIndex;

        public void SetFinalStopIndex(int index)
        {
            finalStopIndex = index;
        }

        public void StartMiddleAnimation()
        {
            if (!isMiddleAnimating && CenterBallSprites.Length > 0)
            {
                isMiddleAnimating = true;
                middleSpriteChangeCoroutine = StartCoroutine(ChangeSpriteContinuously());
            }
        }

        public void StopMiddleAnimation()
        {
            if (isMiddleAnimating)
            {
                StartCoroutine(StopAfterDelay(0.12f));

            }
        }

        IEnumerator StopAfterDelay(float delay)
        {
            yield return new WaitForSeconds(delay);
            isMiddleAnimating = false;
            SetImageDirectlyByIndex(finalStopIndex);
        }

        IEnumerator ChangeSpriteContinuously()
        {
            int index = 0;
            while (isMiddleAnimating)
            {
                CenterBall.sprite = CenterBallSprites[index];
                index = (index + 1) % CenterBallSprites.Length;
                yield return new WaitForSeconds(middleChangeInterval);
            }
        }

        /// <summary>
        /// A null sprite array or an out-of-range index only logs a warning and keeps the current
        /// sprite.
        /// </summary>
        public void SetImageDirectlyByIndex(int index)
        {
            if (CenterBallSprites != null && index >= 0 && index < CenterBallSprites.Length)
            {
                CenterBall.sprite = CenterBallSprites[index];
            }
            else
            {
                Debug.LogWarning($"Invalid sprite index: {index}");
            }
        }
    }
}
