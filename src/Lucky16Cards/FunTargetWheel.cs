/*
 * Sets targetObject's RectTransform once at Start to one of two fixed local scales. Screens at
 * least 1200 pixels wide with an aspect below 1.7 count as tablets, and all others as phones. A
 * missing target or RectTransform is logged and leaves the scale unchanged.
 */
using UnityEngine;

namespace Lucky16Cards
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

        private void SetScaleBasedOnDevice()
        {
            float screenAspectRatio = (float)Screen.width / Screen.height;
            bool isTablet = IsTablet(screenAspectRatio);

            RectTransform rt = targetObject.GetComponent<RectTransform>();
            if (rt == null)
            {
                Debug.LogWarning("⚠️ [FunTargetWheel] Assigned object has no RectTransform component!");
                return;
            }

            if (isTablet)
            {
                rt.localScale = tabletScale;
                Debug.LogWarning($"[FunTargetWheel] Device Detected: Tablet → Scale set to {tabletScale}");
            }
            else
            {
                rt.localScale = phoneScale;
                Debug.LogWarning($"[FunTargetWheel] Device Detected: Phone → Scale set to {phoneScale}");
            }
        }

        bool IsTablet(float aspectRatio)
        {
            // 2048x1536 gives 1.33 and counts as a tablet. 2400x1080 gives 2.22, and 1080x2400 is
            // under 1200 wide, so both count as phones.
            return Screen.width >= 1200 && aspectRatio < 1.7f;
        }
    }
}
