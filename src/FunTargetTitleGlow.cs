/*
 * Pulses an Image's alpha from 0 to 1 and back without end, each fade lasting fadeDuration seconds
 * and advanced in Update.
 */
using UnityEngine;
using UnityEngine.UI;

public class FunTargetTitleGlow : MonoBehaviour
{
    public Image targetImage;             // Assign in Inspector
    public float fadeDuration = 1f;       // Duration of one fade cycle
    private float timer = 0f;
    private bool fadingIn = true;

    public GameObject BetButton;

    void Start()
    {
    }

    void Update()
    {
        if (targetImage == null)
            return;

        timer += Time.deltaTime;

        float alpha;

        if (fadingIn)
        {
            // On the last frame timer/fadeDuration can exceed 1; Lerp clamps it, then the timer
            // resets to 0 for the opposite fade and the overshoot is dropped.
            alpha = Mathf.Lerp(0f, 1f, timer / fadeDuration);
            if (timer >= fadeDuration)
            {
                fadingIn = false;
                timer = 0f;
            }
        }
        else
        {
            alpha = Mathf.Lerp(1f, 0f, timer / fadeDuration);
            if (timer >= fadeDuration)
            {
                fadingIn = true;
                timer = 0f;
            }
        }

        Color c = targetImage.color;
        c.a = alpha;
        targetImage.color = c;
    }
}
