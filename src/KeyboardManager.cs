using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Mirrors the login manager's username and password text into the combined inputs and previews
/// while that mode is on.
/// </summary>
public class keyboardManager : MonoBehaviour
{
    // Username keyboard components
    public Button m_userNameKeyboard;
    public GameObject m_UsernameKeyboardPanel;

    // Password keyboard components
    public Button m_passwordKeyboard;
    public GameObject m_PasswordKeyboardPanel;

    // Text tracking
    private string lastUsernameText = "";
    private string lastPasswordText = "";

    // Reference to the login manager
    [Header("Login Manager Reference")]
    public UserLoginManager loginManager;

    void Start()
    {
        // Set up button listeners
        m_userNameKeyboard.onClick.AddListener(ShowUserNameKeyboard);
        m_passwordKeyboard.onClick.AddListener(ShowPasswordKeyboard);

        // By default, show the username keyboard panel
        m_UsernameKeyboardPanel.SetActive(true);
        m_PasswordKeyboardPanel.SetActive(false);

        Debug.Log("KeyboardManager initialized - Username keyboard enabled by default");
    }

    /// <summary>
    /// Polling each frame catches text changes that fire no event.
    /// </summary>
    void Update()
    {
        // Continuously check for text changes
        if (loginManager != null && loginManager.useCombined)
        {
            CheckForTextChanges();
        }
    }

    // Show username keyboard panel and focus on username field when button is clicked
    private void ShowUserNameKeyboard()
    {
        // Make only username keyboard panel visible
        m_UsernameKeyboardPanel.SetActive(true);
        m_PasswordKeyboardPanel.SetActive(false);

        if (loginManager != null)
        {
            // Sync text first
            loginManager.SyncToCombined();

            // Focus the username input field for editing
            if (loginManager.useCombined && loginManager.combinedUsernameInput != null)
            {
                loginManager.combinedUsernameInput.Select();
                loginManager.combinedUsernameInput.ActivateInputField();
                Debug.Log("Combined username input field activated and focused");
            }
        }
    }

    // Show password keyboard panel and focus on password field when button is clicked
    private void ShowPasswordKeyboard()
    {
        // Make only password keyboard panel visible  
        m_PasswordKeyboardPanel.SetActive(true);
        m_UsernameKeyboardPanel.SetActive(false);

        if (loginManager != null)
        {
            // Sync text first
            loginManager.SyncToCombined();

            // Focus the password input field for editing
            if (loginManager.useCombined && loginManager.combinedPasswordInput != null)
            {
                loginManager.combinedPasswordInput.Select();
                loginManager.combinedPasswordInput.ActivateInputField();
                Debug.Log("Combined password input field activated and focused");
            }
        }
    }

    // Call this to hide all keyboards (deactivate the input fields)
    public void HideAllKeyboards()
    {
        m_UsernameKeyboardPanel.SetActive(false);
        m_PasswordKeyboardPanel.SetActive(false);

        // Deactivate the combined input fields
        if (loginManager != null && loginManager.useCombined)
        {
            if (loginManager.combinedUsernameInput != null)
                loginManager.combinedUsernameInput.DeactivateInputField();

            if (loginManager.combinedPasswordInput != null)
                loginManager.combinedPasswordInput.DeactivateInputField();

            // Clear selection
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
        }

        Debug.Log("All keyboards hidden and input fields deactivated");
    }

    // Check for changes in input fields
    private void CheckForTextChanges()
    {
        // Check username text
        if (loginManager.usernameInput != null)
        {
            string currentUsernameText = loginManager.usernameInput.text;
            if (currentUsernameText != lastUsernameText)
            {
                lastUsernameText = currentUsernameText;
                OnUsernameTextChanged(currentUsernameText);
            }
        }

        // Check password text
        if (loginManager.passwordInput != null)
        {
            // For password, we need to handle the special case
            string currentPasswordText = "";

            // In password mode the field shows a mask, so the real text comes from the keyboard
            // manager.
            if (loginManager.m_passwordKeyboardManager != null &&
                loginManager.m_passwordKeyboardManager.isPassword)
            {
                currentPasswordText = loginManager.m_passwordKeyboardManager.GetActualText();
            }
            else
            {
                currentPasswordText = loginManager.passwordInput.text;
            }

            if (currentPasswordText != lastPasswordText)
            {
                lastPasswordText = currentPasswordText;
                OnPasswordTextChanged(currentPasswordText);
            }
        }
    }

    // Handle username text changes
    private void OnUsernameTextChanged(string newText)
    {
        // Skip if already being updated to prevent loops
        if (loginManager.combinedUsernameInput != null && !loginManager.isUpdatingUsername)
        {
            // Update combined input
            loginManager.isUpdatingUsername = true;
            loginManager.combinedUsernameInput.SetTextWithoutNotify(newText);

            // Update final preview
            if (loginManager.finalUsernamePreview != null)
            {
                loginManager.finalUsernamePreview.text = newText;
                loginManager.finalUsernamePreview.ForceMeshUpdate();
            }

            loginManager.isUpdatingUsername = false;
        }
    }

    // Handle password text changes
    private void OnPasswordTextChanged(string newText)
    {
        // Skip if already being updated to prevent loops
        if (loginManager.combinedPasswordInput != null && !loginManager.isUpdatingPassword)
        {
            // Update combined input
            loginManager.isUpdatingPassword = true;
            loginManager.combinedPasswordInput.SetTextWithoutNotify(newText);

            // Update final preview
            if (loginManager.finalPasswordPreview != null)
            {
                // Hidden previews show one asterisk per character, e.g. "abc" gives "***".
                if (loginManager.showPasswordPreview)
                {
                    loginManager.finalPasswordPreview.text = newText;
                }
                else
                {
                    loginManager.finalPasswordPreview.text = new string('*', newText.Length);
                }
                loginManager.finalPasswordPreview.ForceMeshUpdate();
            }

            loginManager.isUpdatingPassword = false;
        }
    }
}
