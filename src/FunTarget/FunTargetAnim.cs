/*
 * Animates the centre ball by cycling through CenterBallSprites while a spin runs, then settles it
 * on a chosen sprite. Callers set the stop index with SetFinalStopIndex, start the cycle, and
 * later call StopMiddleAnimation. That call waits 0.12 s before clearing the flag and showing the
 * chosen index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace FunTarget
{
    public class FunTargetAnim : MonoBehaviour
    {
        public Image CenterBall;
        public Sprite[] CenterBallSprites;
        private float middleChangeInterval = 0.08f; // Fast change for the center ball

        private Coroutine middleSpriteChangeCoroutine;
        private bool isMiddleAnimating;

        private int finalStopIndex;

        public void SetFinalStopIndex(int index)
        {
            finalStopIndex = index;
        }

        public void StartMiddleAnimation()
        {
            // The flag blocks a second cycling coroutine while one runs or a stop is pending. An
            // empty sprite array never starts one.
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
                // The flag stays true during the delay, so the cycle keeps running until the final
                // sprite is set.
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

            // The flag is checked after each wait, so once it clears the loop exits without
            // overwriting the final sprite.
            while (isMiddleAnimating)
            {
                // Change the sprite
                CenterBall.sprite = CenterBallSprites[index];

                // Increment index, loop back if needed
                index = (index + 1) % CenterBallSprites.Length;

                // Wait for the set interval
                yield return new WaitForSeconds(middleChangeInterval);
            }
        }

        // 🔹 Set an image directly using its index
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
