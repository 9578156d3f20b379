/*
 * Runs a tab bar over parallel arrays of buttons, tables and highlights, where one index selects a
 * button, its table and its highlight. Start checks that the array lengths match, wires each
 * button to its index, and selects index 0. A click shows only the matching table and highlight,
 * fades the previous button, shows the current one, and tells every ArrowBets the new index.
 * previousIndex links one selection to the next.
 */
using UnityEngine;
using UnityEngine.UI;

public class TriplesTableController : MonoBehaviour
{
    public Button[] betButton;
    public GameObject[] betTable;
    public GameObject[] betHighLights; // Refernce to high light of each table

    // Reference to the ArrowBets script(s)
    public ArrowBets[] arrowBetsArray;

    private int previousIndex = -1;

    void Start()
    {
        // Arrays of different lengths would break the index pairing, so the component turns itself
        // off and wires no buttons.
        if (betButton.Length != betTable.Length || betTable.Length != betHighLights.Length)
        {
            Debug.LogError("TriplesTableController: The number of buttons, gameObjects, and highlights must be the same.");
            enabled = false;
            return;
        }

        for (int i = 0; i < betButton.Length; i++)
        {
            // A copy is made per loop pass so that each listener captures its own index rather
            // than the loop variable's final value.
            int index = i;

            betButton[i].onClick.AddListener(() => OnButtonClicked(index));
        }

        EnableDefault(0);
    }

    private void OnButtonClicked(int index)
    {
        // Toggle visibility
        for (int j = 0; j < betTable.Length; j++)
        {
            // Exactly one table and one highlight stay active; all others are hidden.
            bool enable = j == index;
            betTable[j].SetActive(enable);
            betHighLights[j].SetActive(enable);
        }

        // Reset alpha for previous button
        if (previousIndex != -1 && previousIndex != index)
        {
            // The previous button fades to alpha 0; it is skipped when the same button is clicked
            // again, so that button stays visible.
            SetButtonColor(previousIndex, 0f);
        }

        // Set alpha for current button
        SetButtonColor(index, 1f);
        previousIndex = index;

        // Notify the ArrowBets script with the index
        foreach (var arrowBets in arrowBetsArray)
        {
            if (arrowBets != null)
            {
                arrowBets.SetRangeFromTriplesIndex(index);
            }
        }
    }
    /// <summary>
    /// Selects a table the same way as a click, but does not notify the ArrowBets scripts.
    /// </summary>
    public void EnableDefault(int indexToEnable)
    {
        for (int j = 0; j < betTable.Length; j++)
        {
            bool enable = j == indexToEnable;
            betTable[j].SetActive(enable);
            betHighLights[j].SetActive(enable);
        }

        if (previousIndex != -1 && previousIndex != indexToEnable)
        {
            SetButtonColor(previousIndex, 0f);
        }

        // Set visually as selected
        SetButtonColor(indexToEnable, 1f);
        previousIndex = indexToEnable;
    }

    private void SetButtonColor(int index, float alpha)
    {
        Image img = betButton[index].GetComponent<Image>();
        if (img != null)
        {
            // Your custom colors
            string colorHexEven = "#F601A7"; // even index
            string colorHexOdd = "#0009D4";  // odd index

            Color color;
            // Even indices use the first color string and odd indices the second; for index 3 the
            // odd color is used, then alpha replaces its opacity.
            if (ColorUtility.TryParseHtmlString((index % 2 == 0) ? colorHexEven : colorHexOdd, out color))
            {
                color.a = alpha;
                img.color = color;
            }
        }
    }

    public void OpenBetTable(int index)
    {
        // Only OpenBetTable checks the range; OnButtonClicked indexes the arrays directly.
        if (index < 0 || index >= betButton.Length)
        {
            Debug.LogWarning("TriplesTableController: Invalid index passed to OpenBetTable.");
            return;
        }

        OnButtonClicked(index); // Reuse existing logic
    }

}
