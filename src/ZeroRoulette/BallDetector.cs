/*
 * Checks at start that the ball has a Rigidbody and a Collider and logs their physics flags, then
 * logs a warning each time it enters a trigger that is not tagged "AnchorRoullete". The stay and
 * exit handlers do nothing.
 */
using UnityEngine;

namespace ZeroRoulette
{
    public class BallDetector : MonoBehaviour
    {
        void Start()
        {
            Rigidbody rb = GetComponent<Rigidbody>();
            if (rb == null)
            {
                Debug.LogError($"[BallDetector] ❌ Missing Rigidbody on ball!");
            }
            else
            {
                Debug.LogError($"[BallDetector] ✅ Rigidbody found | IsKinematic: {rb.isKinematic}, UseGravity: {rb.useGravity}");
            }

            // The Collider is checked whether or not the Rigidbody was found, so both problems are
            // reported in one run.
            Collider col = GetComponent<Collider>();
            if (col == null)
            {
                Debug.LogError($"[BallDetector] ❌ Missing Collider on ball!");
                return;
            }

            Debug.LogError($"[BallDetector] ✅ Collider found | IsTrigger: {col.isTrigger}");
        }

        void OnTriggerEnter(Collider other)
        {
            string hitObject = other.gameObject.name;
            string hitTag = other.gameObject.tag;

            // CompareTag matches the exact tag string, so any other spelling or case counts as not
            // tagged.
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
}
