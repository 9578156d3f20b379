/*
 * Fills one row of the deposit list from a JSON object, writing an empty text for any missing
 * field. Any label left unassigned in the Inspector is skipped.
 */
using UnityEngine;
using TMPro;
using Newtonsoft.Json.Linq;
using System;

public class DepositHistoryItem : MonoBehaviour
{
    [Header("Deposit History Item UI")]
    public TMP_Text m_AmountText;
    public TMP_Text m_UtrText;
    public TMP_Text m_StatusText;
    public TMP_Text m_DateText;

    public void SetData(JObject entry)
    {
        if (entry == null) return;

        if (m_AmountText != null)
        {
            m_AmountText.text = entry["amount"]?.ToString() ?? string.Empty;
        }

        if (m_UtrText != null)
        {
            m_UtrText.text = entry["utrno"]?.ToString() ?? string.Empty;
        }

        if (m_StatusText != null)
        {
            m_StatusText.text = entry["status"]?.ToString() ?? string.Empty;
        }

        if (m_DateText != null)
        {
            // A missing or unparseable createdAt gives an empty date text rather than throwing.
            if (DateTime.TryParse(entry["createdAt"]?.ToString(), out DateTime parsedDate))
            {
                // The parsed time is shown in local time on two lines, day-month-year then a
                // 12-hour clock.
                m_DateText.text = parsedDate.ToLocalTime().ToString("dd MMM yyyy\nhh:mm tt");
            }
            else
            {
                m_DateText.text = string.Empty;
            }
        }
    }
}
