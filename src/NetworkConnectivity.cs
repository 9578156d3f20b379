/*
 * Keeps a single object that survives scene loads and tracks whether the internet can be reached.
 * It checks once at Start and again every ten seconds. Each check first tests device reachability,
 * then sends a HEAD request to a public web address. Other scripts read the latest result through
 * the static Instance.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class NetworkConnectivity : MonoBehaviour
{
    public static NetworkConnectivity Instance { get; private set; }

    private bool isInternetAvailable = false;

    private void Awake()
    {
        // Singleton logic
        if (Instance != null && Instance != this)
        {
            Debug.Log("[NetworkConnectivity] Duplicate instance found, destroying.");
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);

        Debug.Log("[NetworkConnectivity] Instance initialized.");
    }

    void Start()
    {
        Debug.Log("[NetworkConnectivity] Starting internet checks...");
        StartCoroutine(CheckInternetConnection());
        // The first repeat comes after a 10 second delay, because Start has already run one check.
        InvokeRepeating(nameof(RefreshInternet), 10f, 10f);
    }

    void RefreshInternet()
    {
        StartCoroutine(CheckInternetConnection());
    }

    IEnumerator CheckInternetConnection()
    {
        // Check network reachability
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            isInternetAvailable = false;
            Debug.LogWarning("[NetworkConnectivity] ❌ No network reachable.");
            yield break;
        }

        // Check actual internet using a lightweight request
        using UnityWebRequest request = UnityWebRequest.Head("https://www.google.com");
        request.timeout = 5;

        yield return request.SendWebRequest();

        if (request.result == UnityWebRequest.Result.Success)
        {
            isInternetAvailable = true;
        }
        else
        {
            isInternetAvailable = false;
            Debug.LogWarning("[NetworkConnectivity] ❌ Internet check FAILED. Error: " + request.error);

        }
    }

    // ✅ Public method for other scripts
    public bool IsInternetAvailable()
    {
        // Returns false until the first check succeeds, and otherwise the result of the latest
        // finished check.
        return isInternetAvailable;
    }
}
