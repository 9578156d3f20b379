using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// On-screen keyboard of the Android login. Each key types the character it is named after into the
/// label this keyboard serves. With isPassword the real text is kept here and the label shows a mask.
/// </summary>
public class KeyboardManager : MonoBehaviour
{
    [Header("Label this keyboard types into")]
    public TextMeshProUGUI targetText;
    public bool isPassword;

    [Header("Keys")]
    public Button[] keys;
    public Button backspaceKey;
    public Button clearKey;

    [Header("Themes")]
    public int currentTheme;
    public Sprite[] themeKeySprites;

    private string actualText = "";

    void Start()
    {
        InitKeyboard();
    }

    /// <summary>
    /// Wires every key and gives it the sprite of the current theme.
    /// </summary>
    public void InitKeyboard()
    {
        foreach (Button key in keys)
        {
            string value = key.name;
            SetupKey(key, () => TypeKey(value));
        }
        SetupKey(backspaceKey, Backspace);
        SetupKey(clearKey, () => SetActualText(""));
    }

    private void SetupKey(Button key, UnityEngine.Events.UnityAction action)
    {
        if (key == null) return;
        key.onClick.RemoveAllListeners();
        key.onClick.AddListener(action);
        if (currentTheme >= 0 && currentTheme < themeKeySprites.Length && key.image != null)
        {
            key.image.sprite = themeKeySprites[currentTheme];
        }
    }

    public void TypeKey(string value)
    {
        SetActualText(GetActualText() + value);
    }

    public void Backspace()
    {
        string text = GetActualText();
        if (text.Length > 0)
        {
            SetActualText(text.Substring(0, text.Length - 1));
        }
    }

    /// <summary>
    /// The text typed so far. A label that was set from outside, such as cleared on logout, is taken
    /// as the new text.
    /// </summary>
    public string GetActualText()
    {
        if (targetText != null && targetText.text.Length != actualText.Length)
        {
            actualText = targetText.text;
        }
        return actualText;
    }

    public void SetActualText(string text)
    {
        actualText = text ?? "";
        if (targetText != null)
        {
            targetText.text = isPassword ? new string('*', actualText.Length) : actualText;
        }
    }
}
