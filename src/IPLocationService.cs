/*
 * Looks up the device's approximate coordinates once by IP address, using a public geolocation
 * service, and caches them for other scripts. Start launches a single web request. Its coroutine
 * sets one flag when the request returns and another when the coordinates are parsed. Callers can
 * pass a callback, which runs at once or waits for the fetch to finish. They can also read the
 * values directly, which gives zeros until the location is ready.
 */
using UnityEngine;
using UnityEngine.Networking;
using System;
using System.Collections;

public class IPLocationService : MonoBehaviour
{
    /// <summary>
    /// JsonUtility fills the public fields whose names match the JSON keys requested in the query
    /// string.
    /// </summary>
    [Serializable]
    private class IPApiData
    {
        public string status;
        public float lat;
        public float lon;

        public string city;
        public string regionName;
        public string country;
    }

    /// <summary>
    /// Becomes true only after a reply with status "success" has been parsed.
    /// </summary>
    private bool isLocationReady = false;
    /// <summary>
    /// Becomes true as soon as the request returns, whether it succeeded or not, so waiting callers
    /// never block forever.
    /// </summary>
    private bool isFetchDone = false;
    private float cachedLatitude;
    private float cachedLongitude;

    void Start()
    {
        StartCoroutine(FetchIPLocation());
    }

    IEnumerator FetchIPLocation()
    {
        using UnityWebRequest request = UnityWebRequest.Get(
            "http://ip-api.com/json/?fields=status,lat,lon,city,regionName,country"
        );
        // Timeout in seconds; after it the request ends with an error result and the failure
        // branch runs.
        request.timeout = 10;

        yield return request.SendWebRequest();
        // Set before the checks below so that every outcome releases WaitForLocation.
        isFetchDone = true;

        if (request.result != UnityWebRequest.Result.Success)
        {
            Debug.LogError($"❌ Location fetch failed: {request.error}");
            yield break;
        }

        try
        {
            IPApiData res = JsonUtility.FromJson<IPApiData>(request.downloadHandler.text);

            // A transport success can still carry a failure status in the body; the cached
            // coordinates then keep their default zeros.
            if (res.status != "success")
            {
                Debug.LogError("❌ Location API returned failure");
                yield break;
            }

            cachedLatitude = res.lat;
            cachedLongitude = res.lon;
            isLocationReady = true;

            Debug.Log(
                $"📍 Location Ready → Lat: {cachedLatitude}, Lon: {cachedLongitude} → {res.city}, {res.regionName}, {res.country}"
            );
        }
        catch (Exception e)
        {
            Debug.LogError("❌ Location parse error: " + e.Message);
        }
    }

    // -------------------- PUBLIC API --------------------

    /// <summary>
    /// Returns latitude & longitude once ready
    /// </summary>
    public void GetLatitudeLongitude(Action<float, float> onResult)
    {
        // Callers asking early wait in a coroutine. If the fetch fails they get (0, 0), as
        // GetLatitude and GetLongitude return then.
        if (isLocationReady)
        {
            onResult?.Invoke(cachedLatitude, cachedLongitude);
        }
        else
        {
            StartCoroutine(WaitForLocation(onResult));
        }
    }

    IEnumerator WaitForLocation(Action<float, float> callback)
    {
        // The fetch coroutine sets isFetchDone and the coordinates without yielding in between, so
        // the callback sees final values, or zeros on failure.
        yield return new WaitUntil(() => isLocationReady || isFetchDone);
        callback?.Invoke(cachedLatitude, cachedLongitude);
    }

    /// <summary>
    /// Direct getter (if already initialized)
    /// </summary>
    public Vector2 GetLatLongDirect()
    {
        // Returns zero coordinates until the fetch has succeeded.
        if (!isLocationReady)
        {
            Debug.LogWarning("⚠️ Location not ready yet!");
            return Vector2.zero;
        }

        return new Vector2(cachedLatitude, cachedLongitude);
    }
    public float GetLatitude()
    {
        if (!isLocationReady)
        {
            Debug.LogWarning("⚠️ Latitude requested before location ready");
            return 0f;
        }
        return cachedLatitude;
    }

    public float GetLongitude()
    {
        if (!isLocationReady)
        {
            Debug.LogWarning("⚠️ Longitude requested before location ready");
            return 0f;
        }
        return cachedLongitude;
    }
}
