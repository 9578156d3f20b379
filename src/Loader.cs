using UnityEngine;

/// <summary>
/// Spinner turning clockwise at rotationSpeed degrees per second, independent of frame rate.
/// </summary>
public class Loader : MonoBehaviour
{
    // Speed of rotation (degrees per second)
    [Header("Speed of rotation (degrees per second)")]
    public float rotationSpeed = 180f;

    void Update()
    {
        // Rotate on Z axis
        transform.Rotate(0, 0, -rotationSpeed * Time.deltaTime);
    }
}
