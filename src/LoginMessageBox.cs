using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using TMPro;

/// <summary>
/// A ticker/marquee that slides its message across the viewport and restarts it.
///
/// SETUP:
/// 1. Put this script on a container GameObject — the pill/bar that holds the message.
/// 2. Add a child TextMeshPro text and drag it into "Message Text" above.
///    On Awake its horizontal anchors and pivot are moved to the left edge;
///    the vertical anchor and pivot are kept.
///
/// PATH (the text travels to the left in a straight line, then restarts):
/// 3. Start Point: the text's left edge is placed at that marker's X.
///    End Point: once the text's right edge passes that marker, it restarts from
///    Start Point.
///    - Leave either empty to fall back to the right/left edge of the Viewport.
///
/// On Start the message is fetched from the API and shown as "title : description".
/// Call SetMessage("...") to change the text; it restarts from Start Point.
/// </summary>
public class LoginMessageBox : MonoBehaviour
{
    private ApiConfig apiConfig;
    public string m_BaseUrl;
    private string messageUrl = "/message";

    [Header("References")]
    [Tooltip("The TextMeshPro text that scrolls.")]
    public TextMeshProUGUI messageText;

    [Tooltip("Masked area (RectMask2D). Only used as a fallback if Start Point or End Point is empty.")]
    public RectTransform viewport;

    [Header("Message")]
    [TextArea]
    public string defaultMessage = "Welcome to Starlight Casino! Good luck and enjoy the games!";

    [Header("Path")]
    [Tooltip("The text starts here (its left edge is placed at this object's X).")]
    public Transform startPoint;

    [Tooltip("Once the text's right edge passes this object's X, it restarts from Start Point.")]
    public Transform endPoint;

    [Header("Marquee")]
    [Tooltip("Scroll speed in pixels per second.")]
    public float scrollSpeed = 150f;

    [System.Serializable]
    private class MessageData
    {
        public string title;
        public string description;
        public string updatedAt;
    }

     [System.Serializable]
    private class MessageResponse
    {
        public bool success;
        public MessageData data;
    }

    private readonly Vector3[] corners = new Vector3[4];
    private RectTransform textRect;

    private float textWidth;
    private bool hasMessage;

    private void Awake()
    {
        // The asset must be named "ApiConfig" in a Resources folder. If it is missing, m_BaseUrl
        // keeps its Inspector value.
        apiConfig = Resources.Load<ApiConfig>("ApiConfig");
        if (apiConfig == null)
        {
            Debug.LogError("ApiConfig not found in Resources");
        }
        else
        {
            m_BaseUrl = apiConfig.baseUrl;
            Debug.Log("Base URL set to: " + m_BaseUrl);
        }

        textRect = messageText.rectTransform;
        if (viewport == null)
        {
            viewport = textRect.parent as RectTransform;
        }

        // No wrapping and no clipping, so preferredWidth is the full single-line width that sets
        // how far the text travels.
        messageText.textWrappingMode = TextWrappingModes.NoWrap;
        messageText.overflowMode = TextOverflowModes.Overflow;

        // X is driven by this script. Y follows the text object's anchor.
        textRect.anchorMin = new Vector2(0f, textRect.anchorMin.y);
        textRect.anchorMax = new Vector2(0f, textRect.anchorMax.y);
        textRect.pivot = new Vector2(0f, textRect.pivot.y);
    }

    private void Start()
    {
        // A message set before Start is kept, not replaced by the default. The fetch still runs
        // and replaces it on success.
        if (!hasMessage)
        {
            SetMessage(defaultMessage);
        }
        StartCoroutine(FetchMessage());
    }

    private void Update()
    {
        // textWidth stays zero until SetMessage has measured some text, so nothing scrolls before
        // that.
        if (textWidth <= 0f)
        {
            return;
        }
        
        Vector2 pos = textRect.anchoredPosition;
        // Unscaled time keeps the ticker moving while Time.timeScale is 0.
        pos.x -= scrollSpeed * Time.unscaledDeltaTime;

        // The text's right end is at pos.x + textWidth. Once that has passed the
        // end X, send it back to the start.
        if (pos.x <= GetEndX() - textWidth)
        {
            pos.x = GetStartX();
        }

        textRect.anchoredPosition = pos;
    }

    /// <summary>X position of the text's left edge when it sits at the Start Point marker
    /// (or at the viewport's right edge).</summary>
    private float GetStartX()
    {
        // Corner 3 is the viewport's bottom-right, which gives its right edge.
        return startPoint != null ? PointX(startPoint.position) : EdgeX(3);
    }

    /// <summary>X where scrolling ends - once the text's right edge passes here, it restarts.</summary>
    private float GetEndX()
    {
        // Corner 0 is the viewport's bottom-left, which gives its left edge.
        return endPoint != null ? PointX(endPoint.position) : EdgeX(0);
    }

    /// <summary>A world position as the text's parent-local X (the anchoredPosition axis).</summary>
    private float PointX(Vector3 worldPos)
    {
        RectTransform parent = (RectTransform)textRect.parent;
        // Example: the parent is 400 wide with a centre pivot, so xMin is -200. A local x of 100
        // becomes 300.
        return parent.InverseTransformPoint(worldPos).x - parent.rect.xMin;
    }

    private float EdgeX(int corner)
    {
        viewport.GetWorldCorners(corners); // bottom-left, top-left, top-right, bottom-right
        return PointX(corners[corner]);
    }

    private IEnumerator FetchMessage()
    {
        using (UnityWebRequest request = UnityWebRequest.Get(m_BaseUrl + messageUrl))
        {
            yield return request.SendWebRequest();

            if (request.result != UnityWebRequest.Result.Success)
            {
                Debug.LogWarning("LoginMessageBox: " + request.error);
                yield break;
            }

            Debug.Log("Request URL: " + request.url);
            Debug.Log("LoginMessageBox: " + request.downloadHandler.text);

            // JsonUtility fills only [Serializable] classes whose field names match the JSON keys.
            MessageResponse response = JsonUtility.FromJson<MessageResponse>(request.downloadHandler.text);

            // On any failure the current text stays as it is.
            if (response == null || !response.success || response.data == null)
            {
                yield break;
            }

            // A missing title or description joins as empty text, so the result always contains "
            // : " and never falls back to the default.
            SetMessage(response.data.title + " : " + response.data.description);
        }
    }

    public void SetMessage(string message)
    {
        if (string.IsNullOrWhiteSpace(message))
        {
            
            message = defaultMessage;
        }

        hasMessage = true;
        messageText.text = message;
        // The mesh is rebuilt now so preferredWidth reflects the new text in this same frame.
        messageText.ForceMeshUpdate();
        textWidth = messageText.preferredWidth;

        textRect.sizeDelta = new Vector2(textWidth, textRect.sizeDelta.y);
        // Every change restarts the text from the start X, and its vertical position is kept.
        textRect.anchoredPosition = new Vector2(GetStartX(), textRect.anchoredPosition.y);
    }
}
