/*
 * Bets on a whole block of numbered bet buttons at once and previews that block on hover.
 * SetRangeFromTriplesIndex turns a table index into the zero-padded from/to strings.
 * UpdateBetButtons walks that range, finds each button named Bet_ plus the padded number in the
 * UIManager glow-button array, places its bet, marks the index as clicked and locks the button
 * names. The pointer handlers use the same from/to strings to show or undo a stake preview on
 * unlocked buttons in range. The lock set is static, so all ArrowBets instances share it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class ArrowBets : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{

    [Header("Range (inclusive)")]
    public string from = "000";  // e.g. "000"
    public string to = "009";    // e.g. "009"

    [Header("Dynamic Range Settings")]
    public bool IsRangeDynamic;
    /// <summary>
    /// Picks the ten-number block inside the hundred chosen by the table index: 3 with index 2
    /// gives start 2*100+3*10 = 230, so 230–239.
    /// </summary>
    [Range(0, 9)] public int rangeDynamicIndex;
    public bool IsBottomDynamic;
    /// <summary>
    /// Offset added to the hundred: 4 with index 1 gives 104–194; with skipByUnitDigit set, only
    /// 104, 114, …, 194 are taken.
    /// </summary>
    [Range(0, 9)] public int bottomDynamicIndex;

    [Header("Filtered Bet Buttons")]
    public List<Button> betButtons = new List<Button>();

    [Header("Filter Settings")]
    public bool skipByUnitDigit = false;

    [Header("UI Elements")]
    public Button updateButton;          // Button to trigger update
    public GameObject highlightArrow;    // Trigger GameObject

    /// <summary>
    /// -1 until SetRangeFromTriplesIndex runs; it is the key used in indexClickStatus.
    /// </summary>
    private int currentIndex = -1;
    /// <summary>
    /// Per table index, whether its range has been bet; a clicked index keeps the arrow shown and
    /// blocks hover previews and resets.
    /// </summary>
    private Dictionary<int, bool> indexClickStatus = new Dictionary<int, bool>();


    public bool isRightTable = false;
    [Header("All Bet Setting")]
    public bool IsAllBet = false;

    private bool isClicked;

    void Start()
    {
        if (isRightTable)
        {
            // Right-table instances begin on index 0, which is 000–009 unless a dynamic mode or
            // IsAllBet changes it.
            SetRangeFromTriplesIndex(0);
        }

        if (updateButton != null)
        {
            updateButton.onClick.AddListener(UpdateBetButtons);
        }
    }

    void AssignTopDynamicRange()
    {
        if (rangeDynamicIndex < 0 || rangeDynamicIndex > 9)
        {
            Debug.LogError("ArrowBets: Invalid rangeDynamicIndex. Must be between 0 and 9.");
            return;
        }

        // No table index is involved here: 5 gives 050–059.
        int start = rangeDynamicIndex * 10;
        int end = start + 9;

        from = start.ToString("D3");
        to = end.ToString("D3");
    }

    void AssignBottomDynamicRange()
    {
        if (bottomDynamicIndex < 0 || bottomDynamicIndex > 9)
        {
            return;
        }

        int start = bottomDynamicIndex;
        // 2 gives 002–092.
        int end = bottomDynamicIndex + 90;

        from = start.ToString("D3");
        to = end.ToString("D3");
    }

    public void UpdateBetButtons()
    {

        if (FunTripleChance.PlayerData.Instance.GetTotalCoins() < FunTripleChance.BetManager.Instance.currentBetAmount)
        {
            Debug.Log("Not enough coins44");
            return;
        }


        isClicked = true;
        // Cleared on every update, so betButtons only holds the buttons matched by the latest
        // call.
        betButtons.Clear();

        if (FunTripleChance.UIManager.Instance == null || FunTripleChance.UIManager.Instance.m_AllGlowBetableButtons == null)
        {
            Debug.LogError("ArrowBets: UIManager.Instance or m_AllGlowBetableButtons is null!");
            return;
        }

        Button[] allButtons = FunTripleChance.UIManager.Instance.m_AllGlowBetableButtons;

        // Both strings must parse; otherwise nothing is bet and the index is not marked.
        if (!int.TryParse(from, out int start) || !int.TryParse(to, out int end))
        {
            Debug.LogError("ArrowBets: 'from' or 'to' is not a valid number!");
            return;
        }

        int padLength = Mathf.Max(from.Length, to.Length);
        // Example: from "005", to "095" with skipByUnitDigit gives firstUnitDigit 5, so the loop
        // keeps 5, 15, …, 95.
        int firstUnitDigit = skipByUnitDigit ? (start % 10) : -1;

        for (int i = start; i <= end; i++)
        {

            if (skipByUnitDigit && i % 10 != firstUnitDigit)
            {
                continue;
            }

            // Padding to the longer string turns 7 into Bet_007 when the length is 3; a number
            // with no button of that name is passed over.
            string paddedI = i.ToString().PadLeft(padLength, '0');
            string buttonName = "Bet_" + paddedI;

            bool found = false;
            // Linear search that stops at the first button with the name; BetButtonClicked places
            // the bet straight away, once per matched number.
            foreach (Button button in allButtons)
            {
                if (button != null && button.name == buttonName)
                {
                    betButtons.Add(button);
                    BetButtonClicked(button);
                    found = true;
                    break;
                }
            }
        }

        // Mark this index as clicked and make arrow GameObject active
        indexClickStatus[currentIndex] = true;
        if (highlightArrow != null)
        {
            highlightArrow.SetActive(true);
        }

        // Preview and reset both skip these names, so hover no longer changes their stake text or
        // highlight.
        foreach (Button button in betButtons)
        {
            if (button != null)
                lockedButtonNames.Add(button.name);
        }
    }


    public void SetRangeFromTriplesIndex(int index)
    {
        // Set first so the click lookup below and later pointer events use the new index.
        currentIndex = index;
        if (IsAllBet)
        {
            AllTableBet(index);
        }
        else
        {

            int start, end;

            if (IsRangeDynamic)
            {
                // Example (index = 0): rangeDynamicIndex = 0 → 000–009; rangeDynamicIndex = 1 → 010–019; ..., rangeDynamicIndex = 9 → 090–099
                start = (index * 100) + (rangeDynamicIndex * 10);
                end = start + 9;
            }
            else if (IsBottomDynamic)
            {
                // Example: bottomDynamicIndex = 0 → 000–090; bottomDynamicIndex = 1 → 001–091; etc.
                start = (index * 100) + bottomDynamicIndex;
                end = start + 90;
            }
            else
            {
                // Default block is the first ten of the hundred: index 4 gives 400–409.
                start = index * 100;
                end = start + 9;
            }

            // D3 pads to three digits; an index above 9 yields a four-digit start such as 1000,
            // and the padding then follows the longer string.
            from = start.ToString("D3");
            to = end.ToString("D3");

        }

        // Reflect current index's clicked state
        bool clicked = indexClickStatus.ContainsKey(index) && indexClickStatus[index];
        if (highlightArrow != null)
        {
            highlightArrow.SetActive(clicked);
        }


    }

    void AllTableBet(int index)
    {
        // Any index outside 0–9 falls back to 000–009 with a warning.
        switch (index)
        {
            case 0: from = "000"; to = "099"; break;
            case 1: from = "100"; to = "199"; break;
            case 2: from = "200"; to = "299"; break;
            case 3: from = "300"; to = "399"; break;
            case 4: from = "400"; to = "499"; break;
            case 5: from = "500"; to = "599"; break;
            case 6: from = "600"; to = "699"; break;
            case 7: from = "700"; to = "799"; break;
            case 8: from = "800"; to = "899"; break;
            case 9: from = "900"; to = "999"; break;
            default:
                Debug.LogWarning("ArrowBets: Invalid index passed to AllTableBet.");
                from = "000";
                to = "009";
                break;
        }
    }



    public void BetButtonClicked(Button btn)
    {
        FunTripleChance.BetAmount betAmount = btn.GetComponent<FunTripleChance.BetAmount>();
        betAmount.OnBetButtonClicked(isAllSound);
    }

    public bool isAllSound = false;

    public void OnPointerEnter(PointerEventData eventData)
    {

         if (FunTripleChance.PlayerData.Instance.GetTotalCoins() < FunTripleChance.BetManager.Instance.currentBetAmount)
        {
            Debug.Log("Not enough coins11");
            return;
        }

        // Check if this index is clicked, if so, skip hover effect
        if ((indexClickStatus.ContainsKey(currentIndex) && indexClickStatus[currentIndex]) || updateButton == null || !updateButton.interactable)
        {
            return;
        }
        PreviewHoverEffect(from, to);

        // Turn on highlight if applicable
        if (highlightArrow != null)
        {
            highlightArrow.SetActive(true);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Check if this index is clicked, if so, skip hover effect
        if (indexClickStatus.ContainsKey(currentIndex) && indexClickStatus[currentIndex])
        {
            return;
        }

        ResetHoverEffect(from, to);


        bool isClicked = indexClickStatus.ContainsKey(currentIndex) && indexClickStatus[currentIndex];
        if (highlightArrow != null && !isClicked)
        {
            highlightArrow.SetActive(false); // leave it ON if already clicked
        }
    }

    private void PreviewHoverEffect(string from, string to)
    {
        if (!int.TryParse(from, out int start) || !int.TryParse(to, out int end))
            return;

        int padLength = Mathf.Max(from.Length, to.Length);
        Button[] allButtons = FunTripleChance.UIManager.Instance.m_AllGlowBetableButtons;
        int firstUnitDigit = skipByUnitDigit ? (start % 10) : -1;

        foreach (Button button in allButtons)
        {
            if (button == null)
                continue;

            // The name without Bet_ must parse and must also re-pad to exactly the same name, so
            // Bet_07 is rejected when the padding is 3.
            if (int.TryParse(button.name.Replace("Bet_", ""), out int number))
            {
                if (number < start || number > end)
                    continue;

                // Skip based on unit digit match if skipByUnitDigit is true
                if (skipByUnitDigit && (number % 10 != firstUnitDigit))
                    continue;

                string paddedName = number.ToString().PadLeft(padLength, '0');
                string expectedButtonName = "Bet_" + paddedName;

                if (button.name != expectedButtonName)
                    continue;

                if (lockedButtonNames.Contains(button.name))
                    continue;

                FunTripleChance.BetAmount betAmount = button.GetComponent<FunTripleChance.BetAmount>();
                if (betAmount != null)
                {
                    float currentbet = FunTripleChance.BetManager.Instance.currentBetAmount;
                    // The preview shows the existing stake plus one currentBetAmount: 20 placed
                    // with a bet of 10 shows 30.
                    betAmount.totalBetPlaced.text = currentbet > 0
                        ? (betAmount.betAmount + currentbet).ToString()
                        : betAmount.betAmount.ToString();
                    betAmount.BetHighLight.SetActive(true);
                    betAmount.MoveBetNumber();
                }
            }
        }
    }


    private void ResetHoverEffect(string from, string to)
    {
        if (!int.TryParse(from, out int start) || !int.TryParse(to, out int end))
            return;

        int padLength = Mathf.Max(from.Length, to.Length);
        Button[] allButtons = FunTripleChance.UIManager.Instance.m_AllGlowBetableButtons;
        int firstUnitDigit = skipByUnitDigit ? (start % 10) : -1;

        foreach (Button button in allButtons)
        {
            if (button == null)
                continue;

            if (int.TryParse(button.name.Replace("Bet_", ""), out int number))
            {
                if (number < start || number > end)
                    continue;


                if (skipByUnitDigit && (number % 10 != firstUnitDigit))
                    continue;

                string paddedName = number.ToString().PadLeft(padLength, '0');
                string expectedButtonName = "Bet_" + paddedName;

                if (button.name != expectedButtonName)
                    continue;

                if (lockedButtonNames.Contains(button.name))
                    continue;

                FunTripleChance.BetAmount betAmount = button.GetComponent<FunTripleChance.BetAmount>();
                if (betAmount != null)
                {
                    // Restores the placed stake, or a blank text if none; the highlight and number
                    // position are reset only when no stake remains, so buttons with real bets
                    // keep their highlight.
                    betAmount.totalBetPlaced.text = betAmount.betAmount > 0
                        ? betAmount.betAmount.ToString()
                        : "";
                    if (betAmount.betAmount <= 0)
                    {
                        betAmount.BetHighLight.SetActive(false);
                        betAmount.ResetBetNumberPosition();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Static, so a button bet through one arrow is excluded from hover on every other ArrowBets
    /// instance.
    /// </summary>
    private static HashSet<string> lockedButtonNames = new HashSet<string>();


}
