/*
 * Lets a signed-in player change their password. The button handler validates the three fields and
 * the stored "UserId", then starts a coroutine that posts them as JSON and shows the server's
 * answer in the message box. The button stays non-interactable while that request is in flight,
 * and the close button swaps this panel back to the login panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Networking;
using System.Text;
using Newtonsoft.Json;

namespace RainbowRush
{
    public class ChangePasswordManager : MonoBehaviour
    {
        public TMP_InputField m_OldPassword;
        public TMP_InputField m_NewPassword;
        public TMP_InputField m_ConfirmPassword;
        public Button m_ChangePasswordButton;
        public TextMeshProUGUI m_MessageBox;
        public Button m_Close;
        public GameObject m_ChangePasswordPanel;  // 🔹 REFERENCE TO ChangePassword Panel
        public GameObject m_LoginPanel;           // 🔹 REFERENCE TO Login Panel

        /// <summary>
        /// Endpoint that ChangePassword posts to; it is fixed here rather than read from
        /// configuration.
        /// </summary>
        private string changePasswordApiUrl = "https://api.example/rainbow-rush/Grand_chance/Insert_api/change_password.php";

        private void Start()
        {
            // Listeners are attached in Start, so both buttons must be assigned in the inspector
            // or this line throws a NullReferenceException.
            m_ChangePasswordButton.onClick.AddListener(OnChangePasswordButtonClicked);
            m_Close.onClick.AddListener(OnCloseButtonClicked);
        }

        //  Close Button → Back to Login Panel
        private void OnCloseButtonClicked()
        {
            m_LoginPanel.SetActive(true);
            m_ChangePasswordPanel.SetActive(false);
        }

        //  Change Password Logic
        private void OnChangePasswordButtonClicked()
        {
            // Checks run in order and stop at the first failure, so only one message shows; an
            // empty field is reported before a mismatch.
            if (string.IsNullOrEmpty(m_OldPassword.text) ||
                string.IsNullOrEmpty(m_NewPassword.text) ||
                string.IsNullOrEmpty(m_ConfirmPassword.text))
            {
                ShowMessage("All fields are required.", Color.red);
                return;
            }

            if (m_NewPassword.text != m_ConfirmPassword.text)
            {
                ShowMessage("New Password and Confirm Password do not match.", Color.red);
                return;
            }

            // Without a stored "UserId" key there is no id to send, so the request is never
            // started.
            if (!PlayerPrefs.HasKey("UserId"))
            {
                ShowMessage("User not logged in.", Color.red);
                return;
            }

            string userId = PlayerPrefs.GetString("UserId");
            StartCoroutine(ChangePassword(userId, m_OldPassword.text, m_NewPassword.text, m_ConfirmPassword.text));
        }

        //  Call Change Password API
        private IEnumerator ChangePassword(string userId, string oldPass, string newPass, string confirmPass)
        {
            // Disabling the button first means further clicks do nothing until the final
            // SetChangePasswordState; this status text keeps whatever colour the box last had.
            SetChangePasswordState(false, "Changing password...");

            // Prepare JSON body
            string jsonData = JsonConvert.SerializeObject(new Dictionary<string, string>
            {
                { "user_id", userId },
                { "old_pass", oldPass },
                { "new_pass", newPass },
                { "confirm_pass", confirmPass }
            });

            // Encode JSON data to byte array
            byte[] jsonBytes = System.Text.Encoding.UTF8.GetBytes(jsonData);

            // Manually create UnityWebRequest
            using UnityWebRequest request = new UnityWebRequest(changePasswordApiUrl, "POST");

            // A raw upload handler sends the exact JSON bytes under the JSON content type, rather
            // than form fields.
            request.uploadHandler = new UploadHandlerRaw(jsonBytes);
            request.downloadHandler = new DownloadHandlerBuffer();
            request.SetRequestHeader("Content-Type", "application/json");

            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                string jsonResponse = request.downloadHandler.text;
                Debug.Log($"Change Password Response: {jsonResponse}");

                // JsonUtility fills the response by field name. An invalid body is logged and
                // leaves response null, and a reply without "status" leaves it false; both cases
                // take the failure branch.
                ChangePasswordResponse response = null;
                try
                {
                    response = JsonUtility.FromJson<ChangePasswordResponse>(jsonResponse);
                }
                catch (Exception e)
                {
                    Debug.LogError($"Change Password parse error: {e.Message}");
                }

                if (response != null && response.status)
                {
                    ShowMessage("Password updated successfully.", Color.green);
                    Debug.Log($"Message Box Updated: {m_MessageBox.text}");
                }

                else
                {
                    // With a null response the null-conditional yields nothing, so the text is
                    // just "Failed: ".
                    ShowMessage($"Failed: {response?.message}", Color.red);
                }
            }
            else
            {
                ShowMessage($"Error: {request.error}", Color.red);
            }

            // Passing the box's current text re-enables the button without replacing the message
            // or the colour set above.
            SetChangePasswordState(true, m_MessageBox.text);
        }

        private void SetChangePasswordState(bool enable, string message)
        {
            m_ChangePasswordButton.interactable = enable;
            m_MessageBox.text = message;
            m_MessageBox.gameObject.SetActive(true);
        }

        private void ShowMessage(string message, Color color)
        {
            if (m_MessageBox != null)
            {
                m_MessageBox.text = message;
                m_MessageBox.color = color;
                m_MessageBox.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Field names must equal the JSON keys "message" and "status", because JsonUtility maps
        /// public fields of a [Serializable] class by name.
        /// </summary>
        [System.Serializable]
        public class ChangePasswordResponse
        {
            public string message;
            public bool status;
        }
    }
}
