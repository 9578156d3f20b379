/*
 * Runs one round's card reveal, from a timed shuffle to settling the result. ShuffleCards reads
 * the winning card from ApiHandler, clears the board and starts ShuffleGameCards, which flips
 * through RandomCards and then shows the matching CardValue sprite. SetAndarBahar then deals dummy
 * pairs to Andar and Bahar, each card after a dealer animation, and ends with the final pair.
 * WinCheck then settles the round. selectedCardName, showRebet and hasAndarBaharDealt carry state
 * across these steps. The shuffle button starts ShuffleGameCards directly, so ShuffleCards' setup
 * does not run on that path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using FunAB;

public class CardShuffle : MonoBehaviour
{
    public Image randomShuffleCard;
    public Image FinalCard;
    public GameObject FinalCardParent;
    /// <summary>
    /// Faces shown while shuffling: element 0 appears first, then the flips cycle through elements
    /// 1 to Count-1.
    /// </summary>
    public List<Sprite> RandomCards;
    /// <summary>
    /// Real cards, matched by sprite name against the card names ApiHandler returns.
    /// </summary>
    public List<Sprite> CardValue;
    public Button shuffleButton;

    public float holdTime = 5f;
    public float shuffleInterval = 0.5f;
    /// <summary>
    /// ShuffleGameCards splits this 75/25: at 5 s the winning card is read after 3.75 s and
    /// flipping goes on for another 1.25 s.
    /// </summary>
    [Header("Shuffle Timing")]
    public float totalShuffleDuration = 5f;
    [Header("Shuffle Count")]
    public int minShuffleCount = 8;
    public int maxShuffleCount = 10;

    /// <summary>
    /// Start and WinCheck reset this to empty between rounds, and GetWinNumber returns it.
    /// </summary>
    private string selectedCardName = "4H";
    private bool isHolding;
    private float timer;
    private int currentIndex;

    public Image character1;             // Character 1 Image
    public Image character2;
    public List<Sprite> characterAnima1;  // Animation frames for character 1
    public List<Sprite> characterAnima2;  // Animation frames for character 2
    public float characterAnimSpeed = 0.2f; // Animation speed per frame
    /// <summary>
    /// Pause before each dealer animation starts.
    /// </summary>
    public float m_OtherCardDifference = 0.3f;
    public Image Andar;
    public Image Bahar;
    /// <summary>
    /// Set in ShuffleCards when bets exist; WinCheck reads it and clears it.
    /// </summary>
    private bool showRebet;
    /// <summary>
    /// Makes sure dealing starts only once per shuffle; ShuffleGameCards clears it.
    /// </summary>
    private bool hasAndarBaharDealt = false;

    void Start()
    {
        selectedCardName = "";
        shuffleButton.onClick.AddListener(() => StartCoroutine(ShuffleGameCards()));

        if (FinalCardParent != null)
        {
            FinalCardParent.SetActive(true);
            // When FinalCardParent is assigned, CardValue must hold at least one sprite.
            FinalCard.sprite = CardValue[0];
            randomShuffleCard.gameObject.SetActive(false);
        }
        character1.gameObject.SetActive(false);
        character2.gameObject.SetActive(false);
        Andar.gameObject.SetActive(false);
        Bahar.gameObject.SetActive(false);
    }
    /// <summary>
    /// Shows a card without animation. An unknown name or an empty list only logs a warning and
    /// keeps the current sprite.
    /// </summary>
    public void SetInitialCard(string card)
    {
        if (CardValue.Count > 0)
        {
            Sprite cardSprite = CardValue.Find(c => c.name == card);
            if (cardSprite != null)
            {
                FinalCard.sprite = cardSprite;
            }
            else
            {
                Debug.LogWarning("Card with name " + card + " not found in CardValue list!");
            }
        }
        else
        {
            Debug.LogWarning("CardValue list is empty!");
        }
    }
    /// <summary>
    /// Returns early if ApiHandler has no winning card yet, after isWinAnimCompleted is already
    /// false; WinCheck sets it back to true.
    /// </summary>
    public void ShuffleCards()
    {
        UIManager.Instance.isWinAnimCompleted = false;
        selectedCardName = ApiHandler.Instance.GetWinningNumberValue();

        if (string.IsNullOrEmpty(selectedCardName))
        {
            Debug.LogWarning("Selected card name is empty. Cannot shuffle cards.");
            return;
        }

        UIManager.Instance.m_BottomMessageBox.text = $"FOR AMUSEMENT ONLY NO CASH VALUE.";
        // Recorded now so WinCheck offers rebet only for rounds that had a bet.
        if (BetManager.Instance.GetTotalBetAmount() > 0)
        {
            showRebet = true;
        }
        UIManager.Instance.SetButtonInteractable(false);
        UIManager.Instance.StopBetWinGlow();
        // Clear sprites BEFORE starting coroutine
        if (Andar != null)
        {
            Andar.sprite = null;
        }
        if (Bahar != null)
        {
            Bahar.sprite = null;
        }
        Andar.gameObject.SetActive(false);
        Bahar.gameObject.SetActive(false);
        character1.gameObject.SetActive(true);
        UIManager.Instance.DeActiveReBet();
        StartCoroutine(ShuffleGameCards());
    }

    IEnumerator ShuffleGameCards()
    {
        hasAndarBaharDealt = false;
        SoundManager.Instance.PlayCardShuffleSound();

        isHolding = true;
        timer = 0f;
        currentIndex = 1;
        bool hasShownFirstCard = false;

        if (FinalCardParent != null)
            FinalCardParent.SetActive(false);

        if (randomShuffleCard != null)
            randomShuffleCard.gameObject.SetActive(true);

        // Both loops count elapsed time in shuffleInterval steps. At 3.75 s and 0.5 s the first
        // loop flips at 0, 0.5 … 3.5, which is 8 flips or 4 s of waiting. The 1.25 s tail flips 3
        // times.
        float revealTime = totalShuffleDuration * 0.75f; // 75%
        float extraShuffle = totalShuffleDuration * 0.25f; // 25%

        float elapsed = 0f;
        while (elapsed < revealTime)
        {
            if (RandomCards.Count > 0)
            {
                // With a single RandomCards entry the face stays on element 0.
                if (!hasShownFirstCard)
                {
                    randomShuffleCard.sprite = RandomCards[0];
                    hasShownFirstCard = true;
                }
                else
                {
                    if (RandomCards.Count > 1)
                    {
                        randomShuffleCard.sprite = RandomCards[currentIndex];
                        currentIndex++;
                        if (currentIndex >= RandomCards.Count)
                        {
                            currentIndex = 1;
                        }
                    }
                }
            }

            elapsed += shuffleInterval;
            yield return new WaitForSeconds(shuffleInterval);
        }
        // Whatever ApiHandler returns at this point replaces the value read in ShuffleCards.
        selectedCardName = ApiHandler.Instance.GetWinningNumberValue();
        Debug.Log("Selected Card Name: " + selectedCardName);
        // Keep switching cards after the selected card arrives until the shuffle duration ends
        float extraElapsed = 0f;
        // Continues from the current currentIndex, so the flip order carries on rather than
        // restarting.
        while (extraElapsed < extraShuffle)
        {
            if (RandomCards.Count > 1)
            {
                randomShuffleCard.sprite = RandomCards[currentIndex];
                currentIndex++;
                if (currentIndex >= RandomCards.Count)
                {
                    currentIndex = 1;
                }
            }

            extraElapsed += shuffleInterval;
            yield return new WaitForSeconds(shuffleInterval);
        }

        SoundManager.Instance.StopCardShuffleSound();

        // Final card show
        isHolding = false;

        if (randomShuffleCard != null)
            randomShuffleCard.gameObject.SetActive(false);

        if (FinalCardParent != null)
            FinalCardParent.SetActive(true);

        // If no sprite matches, FinalCard keeps its previous sprite, and dealing still goes ahead.
        Sprite finalCardSprite = CardValue.Find(card => card.name == selectedCardName);
        if (finalCardSprite != null)
        {
            FinalCard.sprite = finalCardSprite;
        }
        else
        {
            Debug.LogError("Card with name " + selectedCardName + " not found in CardValue list!");
        }

        print("Final Matched Card: " + finalCardSprite);

        // Start Andar Bahar distribution
        SetAndarBahar();
    }
    /// <summary>
    /// A repeated call during the same round does nothing, because the flag stays set until the
    /// next ShuffleGameCards.
    /// </summary>
    public void SetAndarBahar()
    {
        if (hasAndarBaharDealt)
        {
            return;
        }
        hasAndarBaharDealt = true;
        StartCoroutine(SetAndarBaharr());
    }
    IEnumerator SetAndarBaharr()
    {
        Debug.LogError("➡️ SetAndarBaharr Coroutine Started");
        // These early exits, and the ones below, skip WinCheck, so the round's settlement and flag
        // resets do not happen on those paths.
        if (Andar == null || Bahar == null || CardValue.Count == 0)
            yield break;

        List<Sprite> allCards = new List<Sprite>(CardValue);

        Sprite andarFinalCard = CardValue.Find(card => card.name == ApiHandler.Instance.GetAndarCard());
        Sprite baharFinalCard = CardValue.Find(card => card.name == ApiHandler.Instance.GetBaharCard());

        if (andarFinalCard == null || baharFinalCard == null)
        {
            Debug.LogError("⚠️ Final Andar or Bahar card not found in CardValue list.");
            yield break;
        }

        int shuffleCount = Random.Range(minShuffleCount, maxShuffleCount + 1);
        Debug.Log($"🔁 Shuffle Count: {shuffleCount}");

        // The rank is the text between the first and second underscore of the sprite name. A name
        // with no underscore makes index 1 throw.
        string andarRank = andarFinalCard.name.Split('_')[1];
        string baharRank = baharFinalCard.name.Split('_')[1];

        // Removes both final cards and every card ending in either final rank, so no dummy shares
        // a rank with a final card. The same dummy can be drawn repeatedly, even for both sides.
        List<Sprite> dummyCards = allCards.FindAll(card =>
            card != andarFinalCard &&
            card != baharFinalCard &&
            !card.name.EndsWith("_" + andarRank) &&
            !card.name.EndsWith("_" + baharRank));

        if (dummyCards.Count == 0)
        {
            Debug.LogWarning("No dummy cards available after excluding final cards and matching ranks.");
            yield break;
        }

        // Deals shuffleCount minus one dummy pairs, so the final pair completes shuffleCount.
        for (int i = 0; i < shuffleCount - 1; i++)
        {
            Sprite dummyCardAndar = dummyCards[Random.Range(0, dummyCards.Count)];
            Sprite dummyCardBahar = dummyCards[Random.Range(0, dummyCards.Count)];

            // Yielding the started coroutine waits for the whole animation before the card
            // appears.
            yield return StartCoroutine(PlayCharacterAnimForAndar());
            Andar.sprite = dummyCardAndar;
            Andar.gameObject.SetActive(true);
            yield return new WaitForSeconds(0.09f);

            yield return StartCoroutine(PlayCharacterAnimForBahar());
            Bahar.sprite = dummyCardBahar;
            Bahar.gameObject.SetActive(true);
            yield return new WaitForSeconds(0.09f);
        }

        // Final Andar Card

        yield return StartCoroutine(PlayCharacterAnimForAndar());
        Andar.sprite = andarFinalCard;
        Andar.gameObject.SetActive(true);
        Debug.Log("✅ Final ANDAR Card: " + andarFinalCard.name);
        yield return new WaitForSeconds(0.09f);

        // Final Bahar Card
        yield return StartCoroutine(PlayCharacterAnimForBahar());
        Bahar.sprite = baharFinalCard;
        Bahar.gameObject.SetActive(true);
        Debug.Log("✅ Final BAHAR Card: " + baharFinalCard.name);

        // Hide characters
        character1.gameObject.SetActive(false);
        character2.gameObject.SetActive(false);

        WinCheck();
    }

    /// <summary>
    /// Per card, waits m_OtherCardDifference, then shows only character1 and plays every frame. For
    /// example, 0.3 s plus 5 frames at 0.2 s takes 1.3 s.
    /// </summary>
    IEnumerator PlayCharacterAnimForAndar()
    {
        if (character1 == null || characterAnima1.Count == 0)
            yield break;

        yield return new WaitForSeconds(m_OtherCardDifference);
        character1.gameObject.SetActive(true);
        character2.gameObject.SetActive(false);
        SoundManager.Instance.PlayCardDealSound();

        for (int i = 0; i < characterAnima1.Count; i++)
        {
            character1.sprite = characterAnima1[i];
            yield return new WaitForSeconds(characterAnimSpeed);
        }

    }

    /// <summary>
    /// Same timing as the Andar animation, using character2's frames and hiding character1.
    /// </summary>
    IEnumerator PlayCharacterAnimForBahar()
    {
       
        if (character2 == null || characterAnima2.Count == 0)
            yield break;

        yield return new WaitForSeconds(m_OtherCardDifference);
        character1.gameObject.SetActive(false);
        character2.gameObject.SetActive(true);
        SoundManager.Instance.PlayCardDealSound();

        for (int i = 0; i < characterAnima2.Count; i++)
        {
            character2.sprite = characterAnima2[i];
            yield return new WaitForSeconds(characterAnimSpeed);
        }
    }
    public void WinCheck()
    {
        ApiHandler.Instance.ShowBooster(ApiHandler.Instance.GetBoosterValue());        
        if(!ApiHandler.Instance.isTimerFrozen)
            ApiHandler.Instance.GetTimer();

        // ApiHandler's win amount alone decides win or loss.
        if (ApiHandler.Instance.GetWinAmountValue() > 0)
        {
            SoundManager.Instance.PlayWinSound();
            UIManager.Instance.GlowTake(true);
            UIManager.Instance.m_BottomMessageBox.text = "Congratulations!!! You Win.";
        }
        else
        {
            // The exe build shows a minimum of 10 and other builds show 1, because the second
            // assignment overwrites the first.
            UIManager.Instance.m_BottomMessageBox.text = "Please Bet to Start Game . Minimum Bet=10";
            if (!ApiHandler.Instance.isExeBuild)
            {
                UIManager.Instance.m_BottomMessageBox.text = "Please Bet to Start Game . Minimum Bet=1";
            }
            // Together these two checks play the lose sound for any round with a bet, whichever
            // build type is running.
            if (!ApiHandler.Instance.isExeBuild && BetManager.Instance.GetTotalBetAmount() > 0)
            {
                Debug.LogError("Apk Playing lose sound");
                SoundManager.Instance.PlayLooseSound();
            }
            if (ApiHandler.Instance.isExeBuild && BetManager.Instance.GetTotalBetAmount() > 0)
            {
                Debug.LogError("Exe Playing wheel llose sound");
                SoundManager.Instance.PlayLooseSound();
            }

        }
        if (showRebet)
        {
            UIManager.Instance.ActiveReBet();
            showRebet = false;
        }
        // Sets the shuffle length on the CardShuffle that UIManager references back to 5 s for the
        // next round.
        UIManager.Instance.cardShuffle.totalShuffleDuration = 5f;
        UIManager.Instance.SetTotalWinAmountValue();
        ApiHandler.Instance.CheckPreviousWinNumber();

        selectedCardName = "";
        // The history fetch waits 0.1 s in its own coroutine, so the flags below are set first.
        StartCoroutine(WaitForSecondsToUpdateHistory());
        UIManager.Instance.isBetAccepted = false;
        // Marks the round as fully shown, undoing the false set in ShuffleCards.
        UIManager.Instance.isWinAnimCompleted = true;
    }
    private IEnumerator WaitForSecondsToUpdateHistory()
    {
        yield return new WaitForSeconds(0.1f);
        Debug.LogError("Updatinggg Laast History");
        ApiHandler.Instance.GetHistory(ApiHandler.Instance.gameId);
    }

    /// <summary>
    /// Returns an empty string between rounds, because Start and WinCheck clear the field.
    /// </summary>
    public string GetWinNumber()
    {
        return selectedCardName;
    }

}
