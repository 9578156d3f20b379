/*
 * Sets the keyboard type of each assigned TextMeshPro input field to the value cast from -1, once
 * at startup; empty array slots are skipped.
 */
using UnityEngine;
using TMPro;

public class DisableKeyboardManager : MonoBehaviour
{
    [SerializeField] TMP_InputField[] inputFields;

    void Start()
    {
        // Disable on-screen keyboard for each assigned TMP_InputField
        foreach (var inputField in inputFields)
        {
            if (inputField != null)
            {
                inputField.keyboardType = (TouchScreenKeyboardType)(-1);
            }
        }
    }
}
