/*
 * Swaps between a default object and a glow object while the pointer hovers over this element.
 * Awake puts the pair in the default state when both are assigned.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class LoginHoverEffects : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [Header("Default & Glow Objects")]
    [SerializeField] private GameObject defaultObj;
    [SerializeField] private GameObject glowObj;

    private void Awake()
    {
        // When either object is unassigned, no initial state is set.
        if (defaultObj == null || glowObj == null)
        {
            return;
        }

        defaultObj.SetActive(true);
        glowObj.SetActive(false);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        defaultObj.SetActive(false);
        glowObj.SetActive(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        defaultObj.SetActive(true);
        glowObj.SetActive(false);
    }
}
