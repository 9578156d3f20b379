/*
 * Applies a chosen theme to the keyboard and marks only that theme's entry among this object's
 * children.
 */
using UnityEngine;
using UnityEngine.UI;

public class ThemesChangerForTest : MonoBehaviour
{
    public KeyboardManager keyboardManager;
    public void SelectTheme(int target)
    {
        keyboardManager.currentTheme = target;
        keyboardManager.InitKeyboard();
        for (int i = 0; i < transform.childCount; i++)
        {
            // Each child must have at least five children, and the target must be a valid child
            // index.
            transform.GetChild(i).GetChild(4).gameObject.SetActive(false);
        }
        transform.GetChild(target).GetChild(4).gameObject.SetActive(true);
    }
}
