/*
 * Sets the target's RectTransform scale once at start, choosing a tablet or phone scale from the
 * screen size.
 */
using UnityEngine;

namespace HeadAndTail
{
    public class FunTargetWheel : MonoBehaviour
    {
        [Header("Assign Target GameObject")]
        public GameObject targetObject;

        private readonly Vector3 tabletScale = new Vector3(8.32f, 6.77f, 0f);
        private readonly Vector3 phoneScale = new Vector3(10.49f, 6.7f, 9f);

        void Start()
        {
            if (targetObject == null)
            {
                Debug.LogWarning("⚠️ [FunTargetWheel] Target Object not assigned in Inspector!");
                return;
            }

            SetScaleBasedOnDevice();
        }

        void Update()
        {

        }

        private void SetScaleBasedOnDevice()
        {
            // Screen width and height are integers, so the cast keeps the ratio fractional.
            float aspectRatio = (float)Screen.width / Screen.height;
            bool isTablet = IsTablet(aspectRatio);

            var rectTransform = targetObject.GetComponent<RectTransform>();
            if (rectTransform == null)
            {
                Debug.LogWarning("⚠️ [FunTargetWheel] Assigned object has no RectTransform component!");
                return;
            }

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
        /// Counts as a tablet when the screen is at least 1200 px wide and the aspect ratio is
        /// below 1.7. Example: 2048x1536 gives 1.33 and is a tablet, while 1920x1080 gives 1.78 and
        /// counts as a phone.
        /// </summary>
        private bool IsTablet(float aspectRatio)
        {
            return Screen.width >= 1200 && aspectRatio < 1.7f;
        }
    }
}
