/*
 * Spins a center image through its sprite list and settles it on a chosen sprite.
 * StartMiddleAnimation runs a coroutine that shows the next sprite every 0.08 s while
 * isMiddleAnimating is set. StopMiddleAnimation waits 0.12 s, clears the flag and shows the sprite
 * at finalStopIndex. That index is read only when the delay ends, so SetFinalStopIndex may be
 * called before or during the stop delay.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Lucky16Cards
{
    public class FunTargetAnim : MonoBehaviour
    {
        public Image CenterBall; // Middle part of the target
        public Sprite[] CenterBallSprites; // Sprites for middle part
        private float middleChangeInterval = 0.08f; // Time between changes
        private Coroutine middleSpriteChangeCoroutine;
        private bool isMiddleAnimating = false;
        private int finalStopIndex;

        public void SetFinalStopIndex(int index)
        {
            finalStopIndex = index;
        }

        public void StartMiddleAnimation()
        {
            // The flag blocks a second cycling coroutine, and an empty sprite list never starts
            // one.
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
                // The cycling coroutine exits at its next loop check once the flag is cleared.
                StartCoroutine(StopAfterDelay(0.12f));
            }
        }

// Delay coroutine to delay stopping
        private IEnumerator StopAfterDelay(float delay)
        {
            yield return new WaitForSeconds(delay);
            isMiddleAnimating = false;
            SetImageDirectlyByIndex(finalStopIndex);
        }


        private IEnumerator ChangeSpriteContinuously()
        {
            int index = 0;

            while (isMiddleAnimating)
            {
                CenterBall.sprite = CenterBallSprites[index];
                // Wraps around: with 4 sprites the order is 0, 1, 2, 3, 0.
                index = (index + 1) % CenterBallSprites.Length;
                yield return new WaitForSeconds(middleChangeInterval);
            }
        }

        public void SetImageDirectlyByIndex(int index)
        {
            // Add validation for sprite array in middle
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
