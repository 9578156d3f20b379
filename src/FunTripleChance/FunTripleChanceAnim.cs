/*
 * Drives the zoom-in and zoom-out animations of three bet tables and their titles, a roulette
 * zoom, and a looping center-ball sprite animation in a Unity UI, with DOTween doing the tweening.
 * Start records where each table, title and the roulette begin, then wires the buttons. A table
 * button zooms its table only while UIManager.Instance.isZoomedOn is set, and the matching
 * background button zooms it back. Zooming the left or right table hides the roulette and the
 * middle table, and resetting either one brings them back through a delayed ActiveTheWheel call
 * that a later side zoom cancels. Each zoom or reset also shows or hides that table's clear,
 * cancel and timer objects on UIManager through a coroutine that waits 0.15 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace FunTripleChance
{

    /// <summary>
    /// Each table keeps a snapshot of its starting position and scale, taken in Start, which its
    /// Reset method tweens back to. The left and right tables also keep a flag that blocks a second
    /// zoom while one is running.
    /// </summary>
    public class FunTripleChanceAnim : MonoBehaviour
    {
        // Exposed Variables
        [Header("Left Table")]
        public RectTransform LeftBetTable;
        public RectTransform LeftTarget;             // Target position for Left Table
        /// <summary>
        /// World-space position captured in Start. It stays at Vector3.zero if LeftBetTable was
        /// unassigned at that time.
        /// </summary>
        Vector3 LeftTableOriginalPosition;
        Vector3 LeftTableOriginalScale;
        /// <summary>
        /// Duration in seconds shared by every table and title tween, for zooming in and for
        /// zooming back out.
        /// </summary>
        public float moveDuration = 1.0f;
        public Ease moveEase = Ease.OutQuad;
        /// <summary>
        /// Zoomed scale shared by both the left and the right table.
        /// </summary>
        public Vector2 targetScale = new Vector2(1.8f, 1.6f);
        bool isLeftAtTarget = false;
        public Button LeftTableButton;

        [Header("Right Table")]
        public RectTransform RightBetTable;
        public RectTransform RightTarget;            // Target position for Right Table
        Vector3 RightTableOriginalPosition;
        Vector3 RightTableOriginalScale;
        bool isRightAtTarget = false;
        public Button RightTableButton;

        [Header("General Settings")]
        public Image TableBackGround_Left;
        public Image TableBackGround_Right;
        public Image TableBackGround_Middle;
        public Button BackgroundResetButton_Left;
        public Button BackgroundResetButton_Right;
        public Button BackgroundResetButton_Middle;

        [Header("Middle Table")]
        public RectTransform MiddleBetTable;
        public Button MiddleTableButton;
        Vector3 MiddleTableOriginalPosition;
        Vector3 MiddleTableOriginalScale;
        /// <summary>
        /// Zoomed scale of the middle table, which takes the place of targetScale for that table.
        /// </summary>
        public Vector2 middleTargetScale = new Vector2(1.5f, 1.5f);
        /// <summary>
        /// World-space upward shift applied to the middle table's recorded position when it zooms.
        /// For example, a start of (0, 5, 0) with the default 10 gives a target of (0, 15, 0).
        /// </summary>
        public float middleYOffset = 10f;
        bool isMiddleAtTarget = false;

        [Header("Roulette")]
        [SerializeField]
        RectTransform Roulette;
        [SerializeField]
        GameObject RouletteGameObject;
        [SerializeField] float rouletteAnimDuration = 1f;
        [SerializeField]
        Image rouletteBackImage;

        /// <summary>
        /// Holds the roulette's anchoredPosition rather than its world position, so
        /// RestoreRouletteScaleAnimation must tween it back with DOAnchorPos and not DOMove.
        /// </summary>
        Vector3 originalRoulettePosition;
        Vector3 originalRouletteScale;

        [Header("Left Table Title")]
        public RectTransform LeftTableTitle;
        public RectTransform LeftTitleTarget;             // Target position for Left Table
        Vector3 LeftTitleOriginalPosition;
        Vector3 LeftTitleOriginalScale;

        [Header("Middle Table Title")]
        public RectTransform MiddleTableTitle;
        public RectTransform MiddleTitleTarget;           // Target position for Middle Table
        Vector3 MiddleTitleOriginalPosition;
        Vector3 MiddleTitleOriginalScale;

        [Header("Right Table Title")]
        public RectTransform RightTableTitle;
        public RectTransform RightTitleTarget;            // Target position for Right Table
        Vector3 RightTitleOriginalPosition;
        Vector3 RightTitleOriginalScale;

        public TableUIOrderManager tableUIOrderManager;
        /// <summary>
        /// Set for one second from the moment ScaleLeft or ScaleRight starts. While set, repeated
        /// clicks are ignored. The middle table has no such guard.
        /// </summary>
        bool isLeftAnimated = false;
        bool isRightAnimated = false;

        public Image CenterBall; // Image component reference
        public Sprite[] CenterBallSprites; // Array of sprites for animation
        public Sprite StopSprite;
        /// <summary>
        /// Seconds between center-ball frames, so the default plays ten frames per second.
        /// </summary>
        float middleChangeInterval = 0.1f; // Interval between sprite changes
        /// <summary>
        /// Handle to the running sprite loop, kept so StopMiddleAnimation can stop it at once
        /// instead of waiting for the loop to check its flag.
        /// </summary>
        private Coroutine middleSpriteChangeCoroutine;
        private bool isMiddleAnimating = false;

        void Start()
        {
            // Store original position and scale for LeftTable
            if (LeftBetTable != null)
            {
                // Uses world position because ScaleLeft and ResetLeft move the table with DOMove,
                // which works in world space.
                LeftTableOriginalPosition = LeftBetTable.position;
                LeftTableOriginalScale = LeftBetTable.localScale;
            }

            // Store original position and scale for RightTable
            if (RightBetTable != null)
            {
                RightTableOriginalPosition = RightBetTable.position;
                RightTableOriginalScale = RightBetTable.localScale;
            }

            // Store original position and scale for MiddleTable
            if (MiddleBetTable != null)
            {
                MiddleTableOriginalPosition = MiddleBetTable.position;
                MiddleTableOriginalScale = MiddleBetTable.localScale;
            }

            // Store original position and scale for Roulette
            if (Roulette != null)
            {
                // The roulette is moved with anchored-position tweens, so its starting
                // anchoredPosition is recorded instead of a world position.
                originalRoulettePosition = Roulette.anchoredPosition;
                originalRouletteScale = Roulette.localScale;
            }

            // Store original position and scale for LeftTableTitle
            if (LeftTableTitle != null)
            {
                LeftTitleOriginalPosition = LeftTableTitle.position;
                LeftTitleOriginalScale = LeftTableTitle.localScale;
            }

            // Store original position and scale for MiddleTableTitle
            if (MiddleTableTitle != null)
            {
                MiddleTitleOriginalPosition = MiddleTableTitle.position;
                MiddleTitleOriginalScale = MiddleTableTitle.localScale;
            }

            // Store original position and scale for RightTableTitle
            if (RightTableTitle != null)
            {
                RightTitleOriginalPosition = RightTableTitle.position;
                RightTitleOriginalScale = RightTableTitle.localScale;
            }

            // Table clicks do nothing unless the UI is in zoomed mode. When they do act, the
            // bet-win glow and the center animation are stopped before the table zooms.
            MiddleTableButton.onClick.AddListener(() =>
            {
                if (UIManager.Instance.isZoomedOn)
                {
                    UIManager.Instance.StopBetWinGlow();
                    UIManager.Instance.spineTripleFunController.DisableCenterAnim();
                    ScaleMiddle();

                }
            });

            LeftTableButton.onClick.AddListener(() =>
            {
                if (UIManager.Instance.isZoomedOn)
                {
                    UIManager.Instance.StopBetWinGlow();
                    UIManager.Instance.spineTripleFunController.DisableCenterAnim();
                    ScaleLeft();

                }
            });

            RightTableButton.onClick.AddListener(() =>
            {
                if (UIManager.Instance.isZoomedOn)
                {
                    UIManager.Instance.StopBetWinGlow();
                    UIManager.Instance.spineTripleFunController.DisableCenterAnim();
                    ScaleRight();
                }
            });

            // All three zoom backgrounds start hidden. Each Scale method shows its own background,
            // and the matching Reset method hides it again.
            TableBackGround_Left.gameObject.SetActive(false);
            TableBackGround_Right.gameObject.SetActive(false);
            TableBackGround_Middle.gameObject.SetActive(false);

            BackgroundResetButton_Left.onClick.AddListener(() =>
            {
                ResetLeft();
            });
            BackgroundResetButton_Right.onClick.AddListener(() =>
            {
                ResetRight();
            });
            BackgroundResetButton_Middle.onClick.AddListener(() =>
            {
                ResetMiddle();
            });
            // Brings the side buttons' images into line with the current zoom mode at startup. The
            // middle button has no such toggle.
            TogglelLeftScaleImage();
            TogglelRightScaleImage();


        }

        /// <summary>
        /// Turns all three table-zoom buttons on or off together. The background reset buttons are
        /// not affected.
        /// </summary>
        public void SetAnimButtonInteractable(bool value)
        {
            LeftTableButton.interactable = value;
            MiddleTableButton.interactable = value;
            RightTableButton.interactable = value;
        }

        /// <summary>
        /// Zooms the left table onto LeftTarget and its title onto LeftTitleTarget, and hides the
        /// roulette and the middle table while the left table is zoomed.
        /// </summary>
        public void ScaleLeft()
        {
            // Animate LeftTable
            if (LeftBetTable != null && LeftTarget != null)
            {
                if (isLeftAnimated)
                {
                    return;//Don't permit call the function when animation is in progress
                }
                isLeftAnimated = true;
                // A reset made less than 0.15 seconds earlier may still have ActiveTheWheel
                // pending. Cancelling it here stops that call from showing the roulette and middle
                // table again on top of this zoomed table.
                CancelInvoke("ActiveTheWheel");
                RouletteGameObject.SetActive(false);
                MiddleBetTable.gameObject.SetActive(false);

                // Hides the button graphics of both the left and the middle buttons while the left
                // table is zoomed. ResetLeft shows them again.
                LeftTableButton.GetComponent<Button>().image.enabled = false;
                MiddleTableButton.GetComponent<Button>().image.enabled = false;


                // Moves the table to a different parent through tableUIOrderManager before the
                // tween starts, which changes its draw order.
                tableUIOrderManager.MoveLeftTableToDownParent();
                TableBackGround_Left.gameObject.SetActive(true);
                LeftBetTable.DOMove(LeftTarget.position, moveDuration)
                    .SetEase(moveEase);
                LeftBetTable.DOScale(targetScale, moveDuration)
                    .SetEase(moveEase);

                isLeftAtTarget = true;
                // Queues the left clear, cancel and timer objects to appear 0.15 seconds from now.
                SetCancelBets("LeftShow");
            }

            // Animate LeftTableTitle
            if (LeftTableTitle != null && LeftTitleTarget != null)
            {
                LeftTableTitle.DOMove(LeftTitleTarget.position, moveDuration)
                    .SetEase(moveEase);
                // The title's zoomed scale is a fixed vector and does not come from targetScale.
                // ScaleRight uses the same vector.
                LeftTableTitle.DOScale(new Vector3(0.99541653f, 0.818125f, 1f), moveDuration)
                    .SetEase(moveEase);
            }
            // Clears the guard after a fixed one second, whatever moveDuration is set to.
            StartCoroutine(WaitForLeftAnimationToComplete(1f));
        }

        private IEnumerator WaitForLeftAnimationToComplete(float delay)
        {
            yield return new WaitForSeconds(delay);
            // Reset the flag to allow the next call
            isLeftAnimated = false;
        }

        /// <summary>
        /// Returns the left table and its title to the position and scale recorded in Start. Unlike
        /// ScaleLeft it has no guard, so it can begin while the zoom tween is still running, and
        /// the new tweens then run alongside it.
        /// </summary>
        public void ResetLeft()
        {
            // Reset LeftTable
            if (LeftBetTable != null)
            {
                TableBackGround_Left.gameObject.SetActive(false);

                LeftTableButton.GetComponent<Button>().image.enabled = true;
                MiddleTableButton.GetComponent<Button>().image.enabled = true;

                LeftBetTable.DOMove(LeftTableOriginalPosition, moveDuration)
                    .SetEase(moveEase);
                LeftBetTable.DOScale(LeftTableOriginalScale, moveDuration)
                    .SetEase(moveEase);

                isLeftAtTarget = false;
                SetCancelBets("LeftHide");
                // Shows the roulette and middle table again after 0.15 seconds. Because Invoke
                // looks up the method by its string name, renaming ActiveTheWheel breaks this call
                // without any compile error.
                Invoke("ActiveTheWheel", 0.15f);
            }


            // Reset LeftTableTitle
            if (LeftTableTitle != null)
            {
                LeftTableTitle.DOMove(LeftTitleOriginalPosition, moveDuration)
                    .SetEase(moveEase);
                LeftTableTitle.DOScale(LeftTitleOriginalScale, moveDuration)
                    .SetEase(moveEase);
            }
            // Updates the left button image to match the current zoom mode, so the button stays
            // hidden if zoomed mode has been switched off meanwhile.
            TogglelLeftScaleImage();

        }

        /// <summary>
        /// Shows the left button's own Image only in zoomed mode, so it matches the zoomed-mode
        /// check on the click handler.
        /// </summary>
        public void TogglelLeftScaleImage()
        {
            if (UIManager.Instance.isZoomedOn)
            {
                LeftTableButton.GetComponent<Image>().enabled = true;
            }
            else
                LeftTableButton.GetComponent<Image>().enabled = false;
        }

        /// <summary>
        /// Works like ScaleLeft, but for the right table, its title and the right-side bet objects.
        /// </summary>
        public void ScaleRight()
        {
            // Animate RightTable
            if (RightBetTable != null && RightTarget != null)
            {
                if (isRightAnimated)
                {
                    return;//Don't permit call the function when animation is in progress
                }
                isRightAnimated = true;
                CancelInvoke("ActiveTheWheel");
                RouletteGameObject.SetActive(false);
                MiddleBetTable.gameObject.SetActive(false);

                RightTableButton.GetComponent<Button>().image.enabled = false;
                MiddleTableButton.GetComponent<Button>().image.enabled = false;

                // Calls tableUIOrderManager.MoveLeftTableToUpParent, where ScaleLeft calls
                // MoveLeftTableToDownParent.
                tableUIOrderManager.MoveLeftTableToUpParent();
                TableBackGround_Right.gameObject.SetActive(true);
                RightBetTable.DOMove(RightTarget.position, moveDuration)
                    .SetEase(moveEase);
                RightBetTable.DOScale(targetScale, moveDuration)
                    .SetEase(moveEase);

                isRightAtTarget = true;
                SetCancelBets("RightShow");
            }

            // Animate RightTableTitle
            if (RightTableTitle != null && RightTitleTarget != null)
            {
                RightTableTitle.DOMove(RightTitleTarget.position, moveDuration)
                    .SetEase(moveEase);
                RightTableTitle.DOScale(new Vector3(0.99541653f, 0.818125f, 1f), moveDuration)
                    .SetEase(moveEase);
            }
            StartCoroutine(WaitForRightAnimationToComplete(1f));
        }

        private IEnumerator WaitForRightAnimationToComplete(float delay)
        {
            yield return new WaitForSeconds(delay);
            isRightAnimated = false;
        }


        /// <summary>
        /// Works like ResetLeft for the right side, including the delayed ActiveTheWheel.
        /// </summary>
        public void ResetRight()
        {
            // Reset RightTable
            if (RightBetTable != null)
            {
                TableBackGround_Right.gameObject.SetActive(false);

                RightTableButton.GetComponent<Button>().image.enabled = true;
                MiddleTableButton.GetComponent<Button>().image.enabled = true;

                RightBetTable.DOMove(RightTableOriginalPosition, moveDuration)
                    .SetEase(moveEase);
                RightBetTable.DOScale(RightTableOriginalScale, moveDuration)
                    .SetEase(moveEase);

                isRightAtTarget = false;
                SetCancelBets("RightHide");
                Invoke("ActiveTheWheel", 0.15f);
            }

            // Reset RightTableTitle
            if (RightTableTitle != null)
            {
                RightTableTitle.DOMove(RightTitleOriginalPosition, moveDuration)
                    .SetEase(moveEase);
                RightTableTitle.DOScale(RightTitleOriginalScale, moveDuration)
                    .SetEase(moveEase);
            }
            TogglelRightScaleImage();
        }

        /// <summary>
        /// Works like TogglelLeftScaleImage, but for the right table button.
        /// </summary>
        public void TogglelRightScaleImage()
        {
            if (UIManager.Instance.isZoomedOn)
            {
                RightTableButton.GetComponent<Image>().enabled = true;
            }
            else
                RightTableButton.GetComponent<Image>().enabled = false;
        }

        /// <summary>
        /// Runs only through Invoke from ResetLeft and ResetRight, and CancelInvoke in ScaleLeft
        /// and ScaleRight removes it if it is still pending.
        /// </summary>
        void ActiveTheWheel()
        {
            RouletteGameObject.SetActive(true);
            MiddleBetTable.gameObject.SetActive(true);

        }

        /// <summary>
        /// Zooms the middle table in place with a vertical shift. It does not hide the roulette,
        /// does not cancel a pending ActiveTheWheel, and does not check whether a zoom is already
        /// running.
        /// </summary>
        public void ScaleMiddle()
        {
            // Animate MiddleTable
            if (MiddleBetTable != null)
            {
                TableBackGround_Middle.gameObject.SetActive(true);

                MiddleTableButton.GetComponent<Button>().image.enabled = false;

                // The target comes from the recorded start position plus middleYOffset, so calling
                // this again does not push the table any higher.
                Vector3 newTargetPosition = MiddleTableOriginalPosition + new Vector3(0, middleYOffset, 0);
                MiddleBetTable.DOMove(newTargetPosition, moveDuration)
                    .SetEase(moveEase);
                MiddleBetTable.DOScale(middleTargetScale, moveDuration)
                    .SetEase(moveEase);

                isMiddleAtTarget = true;
                SetCancelBets("MiddleShow");
            }

            // Animate MiddleTableTitle
            if (MiddleTableTitle != null && MiddleTitleTarget != null)
            {
                MiddleTableTitle.DOMove(MiddleTitleTarget.position, moveDuration)
                    .SetEase(moveEase);
                // The middle title's zoomed scale is fixed here and does not follow
                // middleTargetScale.
                MiddleTableTitle.DOScale(new Vector3(1.5f, 1.5f, 1f), moveDuration)
                    .SetEase(moveEase);

            }

        }

        /// <summary>
        /// Returns the middle table and its title to their recorded start state. No ActiveTheWheel
        /// is scheduled here, because ScaleMiddle never hides the roulette.
        /// </summary>
        public void ResetMiddle()
        {
            // Reset MiddleTable
            if (MiddleBetTable != null)
            {
                TableBackGround_Middle.gameObject.SetActive(false);
                MiddleTableButton.GetComponent<Button>().image.enabled = true;
                MiddleBetTable.DOMove(MiddleTableOriginalPosition, moveDuration)
                    .SetEase(moveEase);
                MiddleBetTable.DOScale(MiddleTableOriginalScale, moveDuration)
                    .SetEase(moveEase);

                isMiddleAtTarget = false;
                SetCancelBets("MiddleHide");
            }


            // Reset MiddleTableTitle
            if (MiddleTableTitle != null)
            {
                MiddleTableTitle.DOMove(MiddleTitleOriginalPosition, moveDuration)
                    .SetEase(moveEase);
                MiddleTableTitle.DOScale(MiddleTitleOriginalScale, moveDuration)
                    .SetEase(moveEase);
            }
        }

        /// <summary>
        /// The name selects a case in ToggleSideAnimButtons. It must exactly match one of the six
        /// labels there, such as "LeftShow", or nothing happens.
        /// </summary>
        void SetCancelBets(string name)
        {
            StartCoroutine(ToggleSideAnimButtons(name));
        }

        /// <summary>
        /// Waits the same 0.15 seconds that ResetLeft and ResetRight use before ActiveTheWheel.
        /// Each pending call runs on its own, so a quick show followed by a hide applies both, in
        /// that order. The middle cases have no timer object to toggle.
        /// </summary>
        IEnumerator ToggleSideAnimButtons(string name)
        {
            yield return new WaitForSeconds(0.15f);
            switch (name)
            {
                case "LeftShow":
                    UIManager.Instance.m_ClearButton1.gameObject.SetActive(true);
                    UIManager.Instance.m_TimerText_LeftObject.SetActive(true);
                    UIManager.Instance.CancelSpecificBet1.gameObject.SetActive(true);
                    break;
                case "MiddleShow":
                    UIManager.Instance.m_ClearButton3.gameObject.SetActive(true);
                    UIManager.Instance.CancelSpecificBet3.gameObject.SetActive(true);
                    break;
                case "RightShow":
                    UIManager.Instance.m_ClearButton2.gameObject.SetActive(true);
                    UIManager.Instance.m_TimerText_RightObject.SetActive(true);
                    UIManager.Instance.CancelSpecificBet2.gameObject.SetActive(true);
                    break;
                case "LeftHide":
                    UIManager.Instance.m_ClearButton1.gameObject.SetActive(false);
                    UIManager.Instance.m_TimerText_LeftObject.SetActive(false);
                    UIManager.Instance.CancelSpecificBet1.gameObject.SetActive(false);
                    break;
                case "MiddleHide":
                    UIManager.Instance.m_ClearButton3.gameObject.SetActive(false);
                    UIManager.Instance.CancelSpecificBet3.gameObject.SetActive(false);
                    break;
                case "RightHide":
                    UIManager.Instance.m_ClearButton2.gameObject.SetActive(false);
                    UIManager.Instance.m_TimerText_RightObject.SetActive(false);
                    UIManager.Instance.CancelSpecificBet2.gameObject.SetActive(false);
                    break;
            }
        }

        /// <summary>
        /// Zooms the roulette by moving its anchored Y to 10 and scaling it to a fixed size. The
        /// scale starts 0.02 seconds after the move. Calling it twice still lands on the same
        /// values.
        /// </summary>
        public void RouletteScaleAnimation()
        {
            if (rouletteBackImage != null)
            {
                rouletteBackImage.gameObject.SetActive(true);
            }

            Roulette.DOAnchorPosY(10, rouletteAnimDuration).SetEase(Ease.Linear);
            Roulette.DOScale(new Vector3(2.55f, 2.5f, 1.99f), rouletteAnimDuration).SetEase(Ease.Linear).SetDelay(0.02f);
        }

        /// <summary>
        /// Reverses RouletteScaleAnimation using the anchored position and scale recorded in Start,
        /// with the same 0.02-second delay on the scale.
        /// </summary>
        public void RestoreRouletteScaleAnimation()
        {
            Roulette.DOAnchorPos(originalRoulettePosition, rouletteAnimDuration).SetEase(Ease.Linear);
            Roulette.DOScale(originalRouletteScale, rouletteAnimDuration).SetEase(Ease.Linear).SetDelay(0.02f);

            if (rouletteBackImage != null)
            {
                // Hides the back image only once the move tween's duration has passed, so it stays
                // visible while the roulette shrinks. This timer is separate from the tween and
                // still fires if the tween is killed.
                DOVirtual.DelayedCall(rouletteAnimDuration, () =>
                {
                    rouletteBackImage.gameObject.SetActive(false);
                });
            }
        }



        /// <summary>
        /// CenterBall animation api starts here..
        /// </summary>
        public void StartMiddleAnimation()
        {
            // Does nothing if the loop is already running or there are no frames, so it never
            // starts two loops at once.
            if (!isMiddleAnimating && CenterBallSprites.Length > 0)
            {
                isMiddleAnimating = true;
                middleSpriteChangeCoroutine = StartCoroutine(ChangeSpriteContinuously());
            }
        }

        public void StopMiddleAnimation()
        {
            // Calling it again while stopped does nothing, including leaving the sprite unchanged.
            if (isMiddleAnimating)
            {
                isMiddleAnimating = false;
                if (middleSpriteChangeCoroutine != null)
                {
                    StopCoroutine(middleSpriteChangeCoroutine);
                    middleSpriteChangeCoroutine = null;
                }
                // Reset Spin Sprite
                CenterBall.sprite = StopSprite;
            }
        }

        public void SetStopSprite()
        {
            CenterBall.sprite = StopSprite;
        }

        /// <summary>
        /// Needs at least one entry in CenterBallSprites, or indexing element 0 throws.
        /// </summary>
        public void SetStartSprite()
        {
            CenterBall.sprite = CenterBallSprites[0];
        }
        /// <summary>
        /// Cycles through the frames, wrapping with a modulo. For three sprites the index runs 0,
        /// 1, 2, 0, 1 and so on. The flag is only checked after each wait, so StopMiddleAnimation
        /// stops the coroutine directly.
        /// </summary>
        private IEnumerator ChangeSpriteContinuously()
        {
            int spriteIndex = 0;

            while (isMiddleAnimating)
            {
                // Change the sprite
                CenterBall.sprite = CenterBallSprites[spriteIndex];

                // Move to the next sprite
                spriteIndex = (spriteIndex + 1) % CenterBallSprites.Length;

                // Wait 
                yield return new WaitForSeconds(middleChangeInterval);
            }
        }
    }
}
