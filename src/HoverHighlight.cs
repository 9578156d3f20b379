using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Attaches a hover sprite swap to each assigned bet button at start.
/// </summary>
public class HoverHighlight : MonoBehaviour
{
    [SerializeField] private Button[] m_BetableButtons; // Assign buttons in Inspector
    [SerializeField] private Sprite redSprite;
    [SerializeField] private Sprite greenSprite;

    void Start()
    {
        if (m_BetableButtons == null || m_BetableButtons.Length == 0)
        {
            Debug.LogError("No Betable Buttons assigned to HoverHighlight!");
            return;
        }

        foreach (Button btn in m_BetableButtons)
        {
            if (btn == null)
                continue; // Skip null buttons

            // Add hover effect to each assigned button
            HoverEffect hoverEffect = btn.gameObject.AddComponent<HoverEffect>();
            hoverEffect.Initialize(btn, redSprite, greenSprite);
        }
    }

    /// <summary>
    /// Shows green while hovered and goes back to red on exit unless the button holds a bet, so bet
    /// buttons stay green.
    /// </summary>
    private class HoverEffect : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        private Button button;
        private Sprite redSprite;
        private Sprite greenSprite;
        private Image buttonImage;
        private FunTarget.BetAmount betAmountScript;

        public void Initialize(Button btn, Sprite red, Sprite green)
        {
            button = btn;
            redSprite = red;
            greenSprite = green;

            // Get the Image component
            buttonImage = btn.GetComponent<Image>();
            // Get the BetAmount script
            betAmountScript = btn.GetComponent<FunTarget.BetAmount>();

            if (buttonImage == null)
            {
                Debug.LogError("No Image component found on button: " + gameObject.name);
                return;
            }

            // Ensure initial sprite is set
            buttonImage.sprite = redSprite;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // Only apply hover effect if button is active (interactable)
            if (button != null && button.interactable && buttonImage != null && greenSprite != null)
            {
                buttonImage.sprite = greenSprite;
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            // Only apply hover effect if button is active (interactable)
            if (button != null && button.interactable && buttonImage != null && redSprite != null)
            {
                // Only revert to redSprite if there's no bet (betAmount <= 0)
                if (betAmountScript == null || betAmountScript.betAmount <= 0f)
                {
                    buttonImage.sprite = redSprite;
                }
            }
        }
    }
}
