/*
 * Runs once at start: if the screen aspect is not 16:9 within float tolerance, the CanvasScaler on
 * this object is set to scale by width; otherwise its settings are left alone. The check is made
 * only in Start.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasScaler))]
public class CanvasScalerAdjuster : MonoBehaviour
{
    private readonly float targetAspectRatio = 16f / 9f;
    private CanvasScaler canvasScaler;

    void Start()
    {
        
        canvasScaler = GetComponent<CanvasScaler>();

        if (canvasScaler == null)
        {
            Debug.LogError("CanvasScaler component not found! Attach this script to a Canvas GameObject with a CanvasScaler.");
            return;
        }

        CheckAndAdjustScreenRatio();
    }

    private void CheckAndAdjustScreenRatio()
    {
        // Example: 2400×1080 gives about 2.22 rather than 1.78, so width matching is applied.
        float screenAspect = (float)Screen.width / Screen.height;

        if (!Mathf.Approximately(screenAspect, targetAspectRatio))
        {
            Debug.Log($"Current Aspect Ratio: {screenAspect:F2} (Width: {Screen.width}, Height: {Screen.height})");
            SetMatchToWidth();
        }
        else
        {
            Debug.Log("Aspect ratio is correct (16:9).");
        }
    }

    private void SetMatchToWidth()
    {
        if (canvasScaler != null)
        {
            canvasScaler.matchWidthOrHeight = 0; // Match width=0, Match height=1
            Debug.Log("CanvasScaler matchWidthOrHeight set to 0 (Width-based scaling).");
        }
    }
}
