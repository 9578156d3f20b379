using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Swaps one Image between a default and a glow sprite on pointer enter and exit.
/// </summary>
public class HoverMenu : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [Header("Target Image")]
    [SerializeField]
    private Image targetImage;   // The image you want to swap

    [Header("Sprites")]
    [SerializeField]
    private Sprite defaultSprite;
    [SerializeField]
    private Sprite glowSprite;

    /// <summary>
    /// Each swap is skipped if its sprite is unassigned, leaving the current sprite in place.
    /// </summary>
    private void Awake()
    {
        // Set default sprite when the game starts
        if (targetImage != null && defaultSprite != null)
        {
            targetImage.sprite = defaultSprite;
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Change to glow sprite when hovering
        if (targetImage != null && glowSprite != null)
        {
            targetImage.sprite = glowSprite;
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Reset to default sprite when mouse/finger exits
        if (targetImage != null && defaultSprite != null)
        {
            targetImage.sprite = defaultSprite;
        }
    }
}
