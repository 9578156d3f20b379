/*
 * Shows a username, amount and status in one row and keeps the item id for later lookup. The value
 * "pending" is shortened to "P".
 */
using UnityEngine;
using TMPro;

public class RecieveData : MonoBehaviour
{
    public TextMeshProUGUI usernameText;
    public TextMeshProUGUI amountText;
    public TextMeshProUGUI statusText;
    private string id;

    public void SetData(string username, string amount, string status, string itemId)
    {
        usernameText.text = username;
        amountText.text = amount;
        // The match is exact and case-sensitive, so "Pending" is shown unchanged.
        if(status == "pending")
        {
            statusText.text = "P";
        }
        else
        {
            statusText.text = status;
        }
        id = itemId;
    }

    public void PrintDetails()
    {
        Debug.Log($"Username: {usernameText.text}, Amount: {amountText.text}, Status: {statusText.text}, ID: {id}");
    }

    public string GetId()
    {
        return id;
    }
}
