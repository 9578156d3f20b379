/*
 * Shows a child object named "GameHover" only while the pointer is over this UI element. Awake
 * looks the child up once among the direct children and starts it hidden. The enter and exit
 * handlers then switch it on and off.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using RainbowRush;

public class GamesHover : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public GamesLoadManager gameLoadManager;

    private GameObject gameHoverObject;

    void Awake()
    {
        // Try to find the child object by name (even if inactive)
        Transform child = transform.Find("GameHover");
        // If the child is missing, the reference stays null and both pointer handlers do nothing.
        if (child != null)
        {
            gameHoverObject = child.gameObject;
            gameHoverObject.SetActive(false);
        }
        else
        {
            Debug.LogWarning("[GamesHover] Child object 'GameHover' not found in " + gameObject.name);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (gameHoverObject != null)
        {
            gameHoverObject.SetActive(true);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (gameHoverObject != null)
        {
            gameHoverObject.SetActive(false);
        }
    }
}
