using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;

/// <summary>
/// The Splash screen script.
/// </summary>

public class SplashScreen : MonoBehaviour
{
    // Public member fields visible in the Inspector.

    public string loginScreenName;

    // Method called when the script instance is being loaded.

    private void Start()
    {

        // Keeps the device screen from dimming or locking while the app runs.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        Application.targetFrameRate = 60;
        // Standard coroutine method that waits before loading the Login screen.
        StartCoroutine(LoadLoginScene());

    }

    // Coroutine that manages the Login screen load.

    private IEnumerator LoadLoginScene()
    {

        // The login scene opens about four seconds after start: one second waiting here, then
        // three more through the DOTween delayed call.
        yield return new WaitForSeconds(1f);

        DOVirtual.DelayedCall(3f, () =>
        {
            // loginScreenName must match a scene name in the build settings, or the load fails.
            SceneManager.LoadScene(loginScreenName);
        });

    }
}
