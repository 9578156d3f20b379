/*
 * Sets the target RectTransform's scale once at start to one of two presets, chosen by screen
 * width and aspect ratio. A missing target or RectTransform only logs a warning.
 */
using UnityEngine;
namespace FunTarget
{
    public class FunTargetWheel : MonoBehaviour
    {
        [Header("Assign Target GameObject")]
        public GameObject targetObject;

        // Scale presets
        private readonly Vector3 tabletScale = new Vector3(8.32f, 6.77f, 0f);
        private readonly Vector3 phoneScale = new Vector3(10.49f, 6.7f, 9f);

        void Start()
        {
            if (targetObject == null)
            {
                Debug.LogWarning("⚠️ [FunTargetWheel] Target Object not assigned in Inspector!");
                return;
            }

            

            // Set scale based on device type
            SetScaleBasedOnDevice();
        }
        void Update()
        {

        }

        private void SetScaleBasedOnDevice()
        {
            // Aspect is width over height, so portrait screens give values below 1 and always pass
            // the ratio test, leaving the width test to decide. Example: 2048x1536 gives 1.33 and
            // counts as a tablet, 2400x1080 gives 2.22 and counts as a phone, and 1080x2400 fails
            // the 1200 width test and counts as a phone.
            float aspectRatio = (float)Screen.width / Screen.height;
            // Detect tablet vs phone using aspect ratio and resolution
            bool isTablet = IsTablet(aspectRatio);

            RectTransform rectTransform = targetObject.GetComponent<RectTransform>();
            if (rectTransform == null)
            {
                Debug.LogWarning("⚠️ [FunTargetWheel] Assigned object has no RectTransform component!");
                return;
            }

            // Apply scale
            if (isTablet)
            {
                rectTransform.localScale = tabletScale;
                Debug.LogWarning($"[FunTargetWheel] Device Detected: Tablet → Scale set to {tabletScale}");
            }
            else
            {
                rectTransform.localScale = phoneScale;
                Debug.LogWarning($"[FunTargetWheel] Device Detected: Phone → Scale set to {phoneScale}");
            }
        }

        /// <summary>
        /// Basic tablet detection.
        /// </summary>
        private bool IsTablet(float aspectRatio)
        {
            // Typical tablet ratios: 4:3, 16:10, 9:16 (portrait)
            // Typical phone/foldable ratios: 18.5:9, 20:9, 21:9, 9:16
            return Screen.width >= 1200 && aspectRatio < 1.7f;
        }
    }
}
