/*
 * Hooks the assigned button so that clicking it loads the scene named MainMenu.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class TestClose : MonoBehaviour
{
    public Button closeButton;

    void Start()
    {
        if (closeButton != null)
        {
            closeButton.onClick.AddListener(OnCloseButtonClicked);
            return;
        }
        Debug.LogWarning("Close Button not assigned in Inspector!");
    }

    void OnCloseButtonClicked()
    {
        SceneManager.LoadScene("MainMenu");
    }
}
