/*
 * Drives the interactable state of a set of buttons from the remoteButtonState value in the
 * default Firebase Realtime Database. Start makes every button interactable, awaits the dependency
 * check, and subscribes to value changes only when dependencies are available; OnDestroy removes
 * that subscription. Listener errors, a missing key or failed setup leave the buttons
 * interactable.
 */
using UnityEngine;
using Firebase.Database;
using Firebase.Extensions;
using System.Threading.Tasks;
using UnityEngine.UI;

public class FirebaseController : MonoBehaviour
{
    [Header("Assign the GameObject to control")]
    public Button[] targetObject; // <-- Assign your Buttons from Inspector

    private bool firebaseReady = false;
    private DatabaseReference remoteButtonStateRef;

    /// <summary>
    /// Start is async void, so it returns at the first await and the buttons stay interactable
    /// until the first value arrives.
    /// </summary>
    async void Start()
    {
        SafeButtonEnable();

        await InitializeFirebase();

        if (firebaseReady)
        {
            StartListening();
        }
        else
        {
            Debug.LogError("❌ Firebase not ready! Defaulting object to inactive.");
            SafeButtonEnable();
        }
    }

    private async Task InitializeFirebase()
    {
        var dependencyStatus = await Firebase.FirebaseApp.CheckAndFixDependenciesAsync();

        if (dependencyStatus == Firebase.DependencyStatus.Available)
        {
            firebaseReady = true;
        }
        else
        {
            firebaseReady = false;
        }
    }

    private void StartListening()
    {
        remoteButtonStateRef = FirebaseDatabase.DefaultInstance
            .GetReference("remoteButtonState");
        // ValueChanged fires once with the current value right after subscribing, so the buttons
        // take the stored state at once and then follow each change.
        remoteButtonStateRef.ValueChanged += OnRemoteValueChanged;
    }

    private void OnDestroy()
    {
        // This stays null when setup failed, so there is nothing to detach.
        if (remoteButtonStateRef != null)
        {
            remoteButtonStateRef.ValueChanged -= OnRemoteValueChanged;
        }
    }

    private void OnRemoteValueChanged(object sender, ValueChangedEventArgs args)
    {
        if (args.DatabaseError != null)
        {
            Debug.LogError("❌ Firebase listener error: " + args.DatabaseError.Message);
            SafeButtonEnable();
            return;
        }

        if (!args.Snapshot.Exists)
        {
            Debug.LogWarning("⚠ remoteButtonState key missing! Setting default OFF");
            SafeButtonEnable();
            return;
        }

        int value = int.Parse(args.Snapshot.Value.ToString());

        // ✅ Interpret Admin values:
        // 1 = ON, 0 = OFF
        bool enableController = (value == 1);

        Debug.Log($"📡 remoteButtonState changed: {value} → Button ({enableController})");

        if (targetObject != null)
        {
            foreach (var target in targetObject)
            {
                target.interactable = enableController;
            }
        }
    }

    private void SafeButtonEnable()
    {
        if (targetObject != null)
        {
            foreach (var target in targetObject)
            {
                target.interactable = true;
            }
        }
    }

}
