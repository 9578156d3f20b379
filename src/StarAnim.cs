/*
 * Makes each assigned star pulse in size with DOTween, looping between scaleMin and scaleMax with
 * no end.
 */
using UnityEngine;
using DG.Tweening;

public class StarAnim : MonoBehaviour
{
    public GameObject[] stars; // Assign your stars in inspector
    public float scaleMin = 0.9f;
    public float scaleMax = 1.1f;
    public float speed = 1f; // Speed of scaling (higher = faster)

    void Start()
    {
        foreach (GameObject star in stars)
        {
            if (star != null)
            {
                // Starts at scaleMin so the first tween grows.
                star.transform.localScale = Vector3.one * scaleMin;

                AnimateStar(star);
            }
        }
    }

    void AnimateStar(GameObject star)
    {
        // One way takes 1/speed seconds: speed 2 gives 0.5 s to grow and 0.5 s to shrink under the
        // yoyo loop.
        float duration = 1f / speed; // SPEED control

        star.transform.DOScale(scaleMax, duration)
            .SetEase(Ease.InOutSine)
            .SetLoops(-1, LoopType.Yoyo); // Smooth forever
    }
}
