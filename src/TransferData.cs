/*
 * Fills a transfer row with a username, amount and status, and shortens "pending" to "P". It
 * stores the item id for GetId and logs with a transfer prefix.
 */
using UnityEngine;
using TMPro;

public class TransferData : MonoBehaviour
{
    public TextMeshProUGUI usernameText;
    public TextMeshProUGUI amountText;
    public TextMeshProUGUI statusText;
    private string id;

    public void SetData(string username, string amount, string status, string itemId)
    {
        usernameText.text = username;
        amountText.text = amount;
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
        Debug.Log($"[Transferable] Username: {usernameText.text}, Amount: {amountText.text}, Status: {statusText.text}, ID: {id}");
    }

    public string GetId()
    {
        return id;
    }
}
