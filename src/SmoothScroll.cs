/*
 * Moves the assigned ScrollRect vertically by mouse-wheel input scaled by scrollSpeed and frame
 * time, ignoring tiny wheel values.
 */
using UnityEngine;
using UnityEngine.UI;

public class SmoothScroll : MonoBehaviour
{
    public ScrollRect scrollRect;
    public float scrollSpeed = 20f;
    void Update()
    {
        float scroll = Input.GetAxis("Mouse ScrollWheel");
        if (Mathf.Abs(scroll) > 0.01f)
        {
            scrollRect.verticalNormalizedPosition += scroll * scrollSpeed * Time.deltaTime;
        }
    }
}
