/*
 * Fills one withdraw history row from a JSON object, writing points, UPI ID, status and creation
 * time into whichever text fields are assigned, then logs the entry's fields.
 */
using Newtonsoft.Json.Linq;
using System;
using TMPro;
using UnityEngine;

public class WithdrawHistoryItem : MonoBehaviour
{
    [Header("Withdraw History Item UI")]
    public TMP_Text m_AmountText;      // points
    public TMP_Text m_UtrText;         // upiId
    public TMP_Text m_StatusText;      // status
    public TMP_Text m_DateText;

    public void SetData(JObject entry)
    {
        if (entry == null)
        {
            Debug.LogWarning("Withdraw History Entry is null.");
            return;
        }

        if (m_AmountText != null)
        {
            // An absent key yields null here, so the amount shows 0 while the other text fields
            // show an empty string.
            string amount = entry["points"]?.ToString() ?? "0";
            m_AmountText.text = amount;
        }

        if (m_UtrText != null)
        {
            string upiId = entry["upiId"]?.ToString() ?? string.Empty;
            m_UtrText.text = upiId;
        }

        if (m_StatusText != null)
        {
            string status = entry["status"]?.ToString() ?? string.Empty;
            m_StatusText.text = status;
        }

        if (m_DateText != null)
        {
            string createdAt = entry["createdAt"]?.ToString() ?? string.Empty;
            // TryParse uses the current culture; an absent or unparsable createdAt leaves the date
            // blank.
            if (DateTime.TryParse(createdAt, out DateTime parsedDate))
            {
                // ToLocalTime treats a value without time-zone information as UTC; the format
                // shows two-digit day, short month name and four-digit year, then on a second line
                // the 12-hour time with AM or PM.
                m_DateText.text = parsedDate.ToLocalTime().ToString("dd MMM yyyy\nhh:mm tt");
            }
            else
            {
                m_DateText.text = string.Empty;
                Debug.LogWarning($"Unable to parse createdAt: {createdAt}");
            }
        }

        // These values are read only for the log line below.
        string userId = entry["userId"]?.ToString() ?? string.Empty;
        string adminId = entry["adminId"]?.ToString() ?? string.Empty;
        string username = entry["username"]?.ToString() ?? string.Empty;
        string contactNo = entry["contactNo"]?.ToString() ?? string.Empty;
        string remark = entry["remark"]?.ToString() ?? string.Empty;

        Debug.Log(
            $"Withdraw History Item | " +
            $"UserId: {userId} | AdminId: {adminId} | Username: {username} | " +
            $"Points: {entry["points"]} | " +
            $"UPI: {entry["upiId"]} | " +
            $"Contact: {contactNo} | " +
            $"Status: {entry["status"]} | " +
            $"Remark: {remark}"
        );
    }
}
