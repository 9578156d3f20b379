/*
 * Checks at startup that the ball has a Rigidbody and a Collider and writes what it finds to
 * Unity's error log, including the kinematic, gravity and trigger flags. After that it logs a
 * warning for each trigger it enters that lacks the AnchorRoullete tag.
 */
using UnityEngine;

public class BallDetector : MonoBehaviour
{
    void Start()
    {
        Rigidbody rb = GetComponent<Rigidbody>();
        if (rb == null)
        {
            Debug.LogError("[BallDetector] ❌ Missing Rigidbody on ball!");
        }
        else
        {
            Debug.LogError($"[BallDetector] ✅ Rigidbody found | IsKinematic: {rb.isKinematic}, UseGravity: {rb.useGravity}");
        }

        Collider col = GetComponent<Collider>();
        if (col == null)
        {
            Debug.LogError("[BallDetector] ❌ Missing Collider on ball!");
        }
        else
        {
            Debug.LogError($"[BallDetector] ✅ Collider found | IsTrigger: {col.isTrigger}");
        }
    }

    void OnTriggerEnter(Collider other)
    {
        string objectName = other.gameObject.name;
        string objectTag = other.gameObject.tag;

        // Unity sends trigger messages only when one collider is a trigger and at least one side
        // has a Rigidbody, which is why Start reports both.
        if (!other.CompareTag("AnchorRoullete"))
        {
            Debug.LogError($"[BallDetector] ⚠️ This object is not tagged as AnchorRoullete");
        }
    }

    void OnTriggerStay(Collider other)
    {
    }

    void OnTriggerExit(Collider other)
    {
    }
}
