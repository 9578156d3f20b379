/*
 * Switches the main display to fullscreen at 1024x768, or to the monitor's own size when either
 * dimension is smaller.
 */
using UnityEngine;

public class ForceFullscreenResolution : MonoBehaviour
{
    private void Awake()
    {
        int requestedWidth = 1024;
        int requestedHeight = 768;

        var mainDisplay = Display.main;
        int systemWidth = mainDisplay.systemWidth;
        int systemHeight = mainDisplay.systemHeight;

        Debug.Log($"🖥 Monitor Reported Size: {systemWidth}x{systemHeight}");
        Debug.Log($"🎯 Requested Fullscreen Resolution: {requestedWidth}x{requestedHeight}");

        // Clamp to monitor size if necessary
        if (systemWidth < requestedWidth || systemHeight < requestedHeight)
        {
            Debug.Log("⚠\uFE0F Monitor smaller than 1024x768. Clamping to fit screen.");
            // Both sizes are replaced together, so a 1280x720 monitor fails the height check and
            // gets 1280x720.
            requestedWidth = systemWidth;
            requestedHeight = systemHeight;
        }

        // Force Unity to set the resolution
        Screen.SetResolution(requestedWidth, requestedHeight, true);

        Debug.Log($"✅ Fullscreen Resolution Applied: {requestedWidth}x{requestedHeight}");
    }
}
