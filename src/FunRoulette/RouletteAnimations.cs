/*
 * Animates the wheel and the table with DOTween for a zoom mode whose state lives in shared
 * UIManager flags. The zoom button flips isZoomedOn and shows or hides the ScaleTable button's
 * image. The ScaleTable button then alternates between scaling the wheel and table up and
 * restoring them, using the baseline scale and position recorded in Start. The scale and restore
 * methods only log while zoom is off.
 */
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace FunRoulette
{
    public class RouletteAnimations : MonoBehaviour
    {
        [SerializeField] private float rouletteAnimDuration = 1.0f;
        [SerializeField] private float tablemoveDuration = 0.5f;
        [SerializeField] private Button ZoomButton;
        [SerializeField] private TextMeshProUGUI ZoomButtonText;
        [SerializeField] private Image rouletteBackImage;
        [SerializeField] private GameObject CancelBet;
        [SerializeField] private GameObject Target1;
        [SerializeField] private GameObject CancelSpecificBet;
        [SerializeField] private GameObject Target2;
        [SerializeField] private GameObject BetOkButton;
        [SerializeField] private GameObject Target4;
        [SerializeField] private GameObject ZoomButtonObject;
        [SerializeField] private GameObject Target5;
        [SerializeField] private GameObject TakeButton;
        [SerializeField] private GameObject Table;
        private Vector3 originalRoulettePosition;
        private Vector3 originalRouletteScale;
        private Vector3 originalTablePosition;
        private Vector3 originalTableScale;
        /// <summary>
        /// World positions recorded in Start, keyed by object, for RestoreGameObjectPosition to
        /// tween back to.
        /// </summary>
        private Dictionary<GameObject, Vector3> originalPositions = new Dictionary<GameObject, Vector3>();
        public Button ScaleTable;
        public float tableScaleValue = 1.07f;
        [Header("Assign the target object to scale")]
        public Transform RoulletetargetObject;

        /// <summary>
        /// Baseline of the wheel object; each scale is computed from it, so repeated calls do not
        /// compound.
        /// </summary>
        private Vector3 originalScale;
       
        private Vector3 originalLocalPosition;



        

        void Start()
        {
            // Save original positions
            UIManager.Instance.SetBackTableScale();
            if (Table != null)
            {
                // The table's starting local scale is the target that
                // RestoreRouletteScaleAnimation and RestoreTableScaleAnimation tween back to.
                originalTablePosition = Table.transform.localPosition;
                originalTableScale = Table.transform.localScale;
            }
            // Null references are skipped, so only assigned objects get a saved position.
            SaveOriginalPosition(CancelBet);
            SaveOriginalPosition(CancelSpecificBet);
            SaveOriginalPosition(BetOkButton);
            SaveOriginalPosition(ZoomButtonObject);
            if (rouletteBackImage != null)
                rouletteBackImage.gameObject.SetActive(false); // start hidden

            ZoomButton.onClick.AddListener(OnZoomButtonClicked);
            ScaleTable.onClick.AddListener(TableScaleAnimations);

            originalScale = RoulletetargetObject.localScale;
            originalLocalPosition = RoulletetargetObject.localPosition;
            if (RoulletetargetObject != null)
            {
                originalScale = RoulletetargetObject.localScale;
                originalLocalPosition = RoulletetargetObject.localPosition;
            }
            // Sets the ScaleTable image to match the zoom state UIManager already holds when this
            // object starts.
            ToggleTableScaleImage();

        }
        public void ToggleTableScaleImage()
        {
            // The image is enabled only while zoom is on, the only state in which the scale and
            // restore methods act.
            if (UIManager.Instance.isZoomedOn)
            {
                ScaleTable.GetComponent<Image>().enabled = true;
            }
            else
            {
                ScaleTable.GetComponent<Image>().enabled = false;
            }
        }

        void OnZoomButtonClicked()
        {
            // If zooming out and the table was scaled, restore it while zoom is still on, since
            // the restore does nothing with zoom off.
            if (UIManager.Instance.isZoomedOn && UIManager.Instance.isTableScaled)
            {
                RestoreRouletteScaleAnimation();
            }
            UIManager.Instance.isZoomedOn = !UIManager.Instance.isZoomedOn;
            // Update the button text to reflect the new state
            ZoomButtonText.text = UIManager.Instance.isZoomedOn ? "Wheel Zoom: ON" : "Wheel Zoom: OFF";
            // Runs after the flag flip so the image follows the new zoom state.
            ToggleTableScaleImage();
        }
        void SaveOriginalPosition(GameObject obj)
        {
            if (obj != null)
            {
                originalPositions[obj] = obj.transform.position;
            }
        }
        public void RouletteScaleAnimation()
        {
            // Runs only with zoom on and the wheel not yet scaled; otherwise it logs which of the
            // two conditions blocked it.
            if (UIManager.Instance.isZoomedOn && !UIManager.Instance.isRouletteScaled)
            {
                // isTableScaled is set here too, so the ScaleTable button's next press restores
                // the wheel and the table.
                UIManager.Instance.isTableScaled = true;

                // The wheel grows to 1.3 times its baseline and moves 50 units down in local
                // space, both over rouletteAnimDuration; a baseline scale of 1 ends at 1.3.
                RoulletetargetObject.DOScale(originalScale * 1.3f, rouletteAnimDuration)
                .SetEase(Ease.InOutSine);
                RoulletetargetObject.DOLocalMove(originalLocalPosition + new Vector3(0, -50, 0), rouletteAnimDuration)
                 .SetEase(Ease.InOutSine);

                // The float overload sets a uniform absolute scale, not a multiple of
                // originalTableScale, so the table ends at tableScaleValue (1.07 by default) on
                // every axis.
                Table.transform.DOScale(tableScaleValue, tablemoveDuration).SetEase(Ease.InOutSine);
                UIManager.Instance.isRouletteScaled = true;

                UIManager.Instance.SetBackTableScale();
            }
            else if (!UIManager.Instance.isZoomedOn)
                Debug.Log("Button is OFF. Enable it to move the Roulette object.");
            else
                Debug.Log("The Roulette object has already been moved up.");

        }

        public void RestoreRouletteScaleAnimation()
        {
            if (UIManager.Instance.isZoomedOn)
            {
                // Clearing both flags lets the next TableScaleAnimations or RouletteScaleAnimation
                // call scale again.
                UIManager.Instance.isTableScaled = false;

                RoulletetargetObject.DOScale(originalScale, rouletteAnimDuration)
                 .SetEase(Ease.InOutSine);
                RoulletetargetObject.DOLocalMove(originalLocalPosition, rouletteAnimDuration)
                    .SetEase(Ease.InOutSine);

                Table.transform.DOScale(originalTableScale, tablemoveDuration).SetEase(Ease.InOutSine);

                UIManager.Instance.SetBackTableScale();

                UIManager.Instance.isRouletteScaled = false;


            }
            else
                Debug.Log("Button is OFF. Enable it to move the Roulette object.");
        }

        public void TableScaleAnimations()
        {

            if (UIManager.Instance.isZoomedOn)
            {
                // Undoes RouletteScaleAnimation whole: wheel, table and both flags, so the next
                // press scales again.
                if (UIManager.Instance.isTableScaled)
                {
                    RestoreRouletteScaleAnimation();
                }
                else
                {
                    RouletteScaleAnimation();
                }

            }
            else
                Debug.Log("Button is OFF. Enable it to move the Roulette object.");
        }
        void MoveGameObject(GameObject obj, GameObject target)
        {
            if (obj != null)
            {
                // Tweens to the target's world position at the moment of the call; later moves of
                // the target are not followed.
                obj.transform.DOMove(target.transform.position, rouletteAnimDuration).SetEase(Ease.InOutSine);
            }
        }

        public void RestoreTableScaleAnimation()
        {
            // Unlike RestoreRouletteScaleAnimation, this leaves the wheel and isRouletteScaled as
            // they are, so RouletteScaleAnimation keeps refusing until the wheel is restored.
            if (UIManager.Instance.isZoomedOn)
            {
                UIManager.Instance.isTableScaled = false;

                Table.transform.DOScale(originalTableScale, tablemoveDuration).SetEase(Ease.InOutSine);
            }
            else
                Debug.Log("Button is OFF. Enable it to move the Table object.");
        }

        void RestoreGameObjectPosition(GameObject obj)
        {
            // Objects that had no saved position in Start are ignored.
            if (obj != null && originalPositions.ContainsKey(obj))
            {
                obj.transform.DOMove(originalPositions[obj], rouletteAnimDuration).SetEase(Ease.InOutSine);
            }
        }



        public void ScaleUp()
        {
            // Scales to 1.2 times the baseline, and OutBack overshoots briefly past that size
            // before settling. ScaleBack returns to the baseline.
            RoulletetargetObject.DOScale(originalScale * 1.2f, rouletteAnimDuration)
                .SetEase(Ease.OutBack);
        }

        public void ScaleBack()
        {
            RoulletetargetObject.DOScale(originalScale, rouletteAnimDuration)
                .SetEase(Ease.InOutSine);
        }

    }
}
