/*
 * Twinkles each star with DOTween by fading its CanvasGroup alpha between minAlpha and maxAlpha,
 * adding a CanvasGroup where one is absent.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ShineStar : MonoBehaviour
{
    public GameObject[] stars;
    public float minAlpha = 0.2f;
    public float maxAlpha = 1f;
    public float duration = 0.8f;

    void Start()
    {
        for (int i = 0; i < stars.Length; i++)
        {
            GameObject star = stars[i];
            CanvasGroup cg = star.GetComponent<CanvasGroup>();

            if (cg == null)
                cg = star.AddComponent<CanvasGroup>();

            // Even-indexed stars start bright and odd ones dim, so neighbours blink out of phase.
            bool startsBright = (i % 2 == 0);
            cg.alpha = startsBright ? maxAlpha : minAlpha;
            AnimateStar(cg, startsBright);
        }
    }

    void AnimateStar(CanvasGroup cg, bool fadingOut)
    {
        float targetAlpha = fadingOut ? minAlpha : maxAlpha;

        cg.DOFade(targetAlpha, duration)
          .SetEase(Ease.InOutSine)
          .OnComplete(() => AnimateStar(cg, !fadingOut));
    }
}
