using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Lucky16Cards
{
    public class HoverHighlight : MonoBehaviour
    {
        [SerializeField] private Button[] m_BetableButtons; // List of buttons that can be bet on
        [SerializeField] private Sprite redSprite; // Red border image
        [SerializeField] private Sprite greenSprite; // Green border image

        void Start()
        {
            // Check if buttons are assigned
            if (m_BetableButtons == null || m_BetableButtons.Length == 0)
            {
                Debug.LogError("No Betable Buttons assigned to HoverHighlight!");
                return;
            }

            // Add hover logic for each button
            foreach (Button btn in m_BetableButtons)
            {
                if (btn == null) continue; // Skip null buttons
                // The effect is added at runtime, so the buttons need no HoverEffect in the scene;
                // running Start twice would add a second one to each button.
                btn.gameObject.AddComponent<HoverEffect>().Initialize(btn, redSprite, greenSprite);
            }
        }

        /// <summary>
        /// Swaps a button's border between red (idle) and green (hovered) while it is interactable.
        /// </summary>
        private class HoverEffect : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
        {
            private Button button;
            private Sprite redSprite;
            private Sprite greenSprite;
            private Image buttonImage;
            private BetAmount betAmountScript; // Reference to BetAmount to check chip amount

            public void Initialize(Button btn, Sprite red, Sprite green)
            {
                button = btn;
                redSprite = red;
                greenSprite = green;
                buttonImage = btn.GetComponent<Image>();
                // BetAmount is optional; without it the button always reverts to red on exit.
                betAmountScript = btn.GetComponent<BetAmount>();

                // Check for Image component
                if (buttonImage == null)
                {
                    Debug.LogError("No Image component found on button: " + gameObject.name);
                    return;
                }

                // Set initial sprite to red
                buttonImage.sprite = redSprite;
            }

            public void OnPointerEnter(PointerEventData eventData)
            {
                if (button != null && button.interactable && buttonImage != null && greenSprite != null)
                {
                    buttonImage.sprite = greenSprite; // Change to green on hover
                }
            }

            public void OnPointerExit(PointerEventData eventData)
            {
                // Non-interactable buttons keep whatever sprite they last had on both enter and
                // exit.
                if (button != null && button.interactable && buttonImage != null && redSprite != null)
                {
                    // Only revert to red if no chips are on the button
                    if (betAmountScript == null || betAmountScript.betAmount <= 0)
                    {
                        buttonImage.sprite = redSprite; // Revert to red on exit
                    }
                }
            }
        }
    }
}
