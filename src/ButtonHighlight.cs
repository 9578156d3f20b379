using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ButtonHighlight : MonoBehaviour
{
    /// <summary>
    /// buttons[i] lights glows[i], so glows needs at least as many entries as buttons or a click
    /// goes out of range.
    /// </summary>
    public Button[] buttons;  
    public GameObject[] glows;  

    void Start()
    {
        // Ensure all glows are initially off
        foreach (GameObject glow in glows)
        {
            if (glow != null)
                glow.SetActive(false);
        }

        // Add listeners to buttons
        for (int i = 0; i < buttons.Length; i++)
        {
            int index = i; // Store index for correct reference in lambda
            buttons[i].onClick.AddListener(() => OnButtonClicked(index));
        }
    }

    void OnButtonClicked(int index)
    {
        // Each click starts its own coroutine. A quick second click switches off the first glow
        // early.
        StartCoroutine(GlowTemporarily(index));
    }

    IEnumerator GlowTemporarily(int index)
    {
        // Turn off all glows first
        for (int i = 0; i < glows.Length; i++)
        {
            if (glows[i] != null)
                glows[i].SetActive(false);
        }

        // Show the clicked glow
        if (glows[index] != null)
            glows[index].SetActive(true);

        // Scaled time is used here, so with Time.timeScale at 0 the glow stays on.
        yield return new WaitForSeconds(0.1f);

        // Hide the glow effect
        if (glows[index] != null)
            glows[index].SetActive(false);
    }
}
