using System.Collections;
using UnityEngine;
using UnityEngine.Android;
using UnityEngine.Networking;

/// <summary>
/// Asks for fine location permission, then reads one GPS fix and logs it.
/// </summary>
public class PlayerLocation : MonoBehaviour
{
    void Start()
    {
        // Android-এ location permission চাওয়া
        StartCoroutine(RequestLocationPermission());
    }

    public void GetPlayerLocation()
    {
        StartCoroutine(RequestLocationPermission());
    }

    // Permission চাওয়ার কোড
    IEnumerator RequestLocationPermission()
    {
        if (!Permission.HasUserAuthorizedPermission(Permission.FineLocation))
        {
            Debug.Log("Requesting location permission...");
            Permission.RequestUserPermission(Permission.FineLocation);

            // Permission চূড়ান্ত না হয়ে হয়ে পর্যন্ত অপেক্ষা (max 30 সেকেন্ড)
            int maxWait = 30;
            while (!Permission.HasUserAuthorizedPermission(Permission.FineLocation) && maxWait > 0)
            {
                yield return new WaitForSeconds(1);
                maxWait--;
            }

            if (!Permission.HasUserAuthorizedPermission(Permission.FineLocation))
            {
                Debug.LogError("Location permission denied.");
                yield break;
            }
        }

        Debug.Log("Location permission granted!");
        StartCoroutine(GetGPSLocation()); // GPS কোআর্ডিনেট অর্জন করা হবে
    }

    // GPS কোআর্ডিনেট পাওয়ার কোড
    IEnumerator GetGPSLocation()
    {
        if (!Input.location.isEnabledByUser)
        {
            Debug.LogError("Location services are disabled.");
            yield break;
        }

        Input.location.Start();  // GPS Tracking শুরু

        // GPS চালানোর সময় অপেক্ষা (max 10 সেকেন্ড)
        int maxWait = 10;
        // Allows up to 10 one-second waits for the service to finish initializing.
        while (Input.location.status == LocationServiceStatus.Initializing && maxWait > 0)
        {
            yield return new WaitForSeconds(1);
            maxWait--;
        }

        // A timeout leaves the status at Initializing, which counts as a failure like Failed.
        if (Input.location.status != LocationServiceStatus.Running)
        {
            Debug.LogError("Failed to obtain location.");
            Input.location.Stop();
            yield break;
        }

        // GPS ডাটা পাওয়া
        float latitude = Input.location.lastData.latitude;
        float longitude = Input.location.lastData.longitude;

        Debug.Log($"Latitude: {latitude}, Longitude: {longitude}");

        // GPS এর ব্যবহার শেষ হলে বন্ধ করা
        Input.location.Stop();
    }

    // Helper method to extract values from JSON
    string ExtractValue(string json, string start, string end)
    {
        int startIndex = json.IndexOf(start);
        if (startIndex == -1) return "Unknown";

        startIndex += start.Length;
        int endIndex = json.IndexOf(end, startIndex);

        // An end marker that is not found makes the index -1, and Substring throws.
        return json.Substring(startIndex, endIndex - startIndex);
    }
}
