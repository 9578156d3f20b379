/*
 * Fills one row of a game-history list from an InfoPanel.GameHistoryItem, writing its fields into
 * text labels and showing the result card as a rank sprite and a suit sprite taken from
 * GameHistoryHandler.Instance. SetData has to run before the row can be selected, because it is
 * what wires the select button to OnSelectClicked. One static field is shared by every row to
 * track which row is selected, so clicking a row turns the previously selected row's background
 * white and its own background green.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Lucky16Cards
{
public class GameHistoryData : MonoBehaviour
{
    [Header("Text Fields")]
    public TextMeshProUGUI ticketIdText;
    public TextMeshProUGUI gameIdText;
    public TextMeshProUGUI playedText;
    public TextMeshProUGUI wonText;
    public TextMeshProUGUI endText;
    public TextMeshProUGUI statusText;
    public TextMeshProUGUI drawTimeText;
    public TextMeshProUGUI ticketTimeText;

    [Header("Card UI")]
    public Image cardNameImage;
    public Image cardTypeImage;

    [Header("Selection")]
    public Button selectButton;
    public Image buttonBackground;

    /// <summary>
    /// Shared by all instances and null until the first click, so only one row is highlighted at a
    /// time.
    /// </summary>
    static public GameHistoryData currentlySelected = null;
    public string currentTicketId;
    public string GetTicketId()
    {
        return currentTicketId;
    }
    public void SetData(InfoPanel.GameHistoryItem data)
    {
        currentTicketId = data.ticketId;
        ticketIdText.text = data.ticketId;
        gameIdText.text = data.gameId;
        playedText.text = data.played.ToString();
        wonText.text = data.won.ToString();
        endText.text = data.end.ToString();
        statusText.text = data.statusName.ToString();
        string ticketTime = data.tickettime;
        string drawTime = data.drawtime; // "15:50:30"

        string datePart = "";

        // The date is everything before the first space of tickettime. For "d t", datePart is "d"
        // and the draw label reads "d " plus drawtime. With no space, or a space at index 0,
        // datePart stays empty and only drawtime is shown.
        if (!string.IsNullOrEmpty(ticketTime))
        {
            int spaceIndex = ticketTime.IndexOf(' ');
            if (spaceIndex > 0)
            {
                datePart = ticketTime.Substring(0, spaceIndex);
            }
        }

        // Only assign datePart if it's valid
        string finalText = !string.IsNullOrEmpty(datePart)
            ? datePart + " " + drawTime
            : drawTime;

        drawTimeText.text = finalText;

        ticketTimeText.text = data.tickettime;

        SetCardSprites(data.result);
        // Clearing first keeps repeated SetData calls on the same row from stacking handlers, so
        // one click runs OnSelectClicked once.
        selectButton.onClick.RemoveAllListeners();
        selectButton.onClick.AddListener(OnSelectClicked);
    }
    private void OnSelectClicked()
    {
        // Deselect previously selected
        if (GameHistoryData.currentlySelected != null && GameHistoryData.currentlySelected != this)
        {
            GameHistoryData.currentlySelected.SetSelected(false);
        }

        // Select this one
        SetSelected(true);
        GameHistoryData.currentlySelected = this;

        Debug.Log("Selected Ticket ID: " + currentTicketId);
    }
    private void SetSelected(bool isSelected)
    {
        // The background colour is the only visual sign of selection.
        buttonBackground.color = isSelected ? Color.green : Color.white;
    }
    private void SetCardSprites(string result)
    {
        // Clearing both sprites first means a short, null or unsupported result leaves the images
        // empty rather than showing a previous card.
        cardNameImage.sprite = null;
        cardTypeImage.sprite = null;

        if (string.IsNullOrEmpty(result) || result.Length < 2)
        {
            Debug.LogWarning($"Invalid or null card result: {result}");
            return;
        }

        // Only the first two characters are read, and any further characters are ignored. For
        // "KC", rank 'K' gives the king sprite and suit 'C' gives the clubs sprite.
        char rank = result[0];  // e.g. 'K'
        char suit = result[1];  // e.g. 'C'

        // Only A, J, Q and K have sprites, so any other rank character leaves the name image
        // empty.
        switch (rank)
        {
            case 'A':
                cardNameImage.sprite = GameHistoryHandler.Instance.spriteAce;
                break;
            case 'J':
                cardNameImage.sprite = GameHistoryHandler.Instance.spriteJack;
                break;
            case 'Q':
                cardNameImage.sprite = GameHistoryHandler.Instance.spriteQueen;
                break;
            case 'K':
                cardNameImage.sprite = GameHistoryHandler.Instance.spriteKing;
                break;
            default:
                Debug.LogWarning($"Unsupported card name: {rank}");
                cardNameImage.sprite = null;
                break;
        }

        switch (suit)
        {
            case 'S':
                cardTypeImage.sprite = GameHistoryHandler.Instance.spriteSpades;
                break;
            case 'H':
                cardTypeImage.sprite = GameHistoryHandler.Instance.spriteHearts;
                break;
            case 'D':
                cardTypeImage.sprite = GameHistoryHandler.Instance.spriteDiamonds;
                break;
            case 'C':
                cardTypeImage.sprite = GameHistoryHandler.Instance.spriteClubs;
                break;
            default:
                Debug.LogWarning($"Unsupported card type: {suit}");
                cardTypeImage.sprite = null;
                break;
        }
    }
}
}
