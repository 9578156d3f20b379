/*
 * Animates two wheels, an outer one for card rank and an inner one for suit, and then settles a
 * round's outcome in the UI. Rotate spins both Rigidbody2D wheels in opposite directions. After
 * StopTime, StopAtTarget freezes the physics and eases each wheel onto the angle its stop key maps
 * to. The second wheel to finish calls Win, which shows the rank, suit and booster sprites, clears
 * the stop keys and updates sounds, messages, history and the timer. isSpinning blocks another
 * spin until Win ends.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Lucky16Cards
{
    
public class Roulette : MonoBehaviour
{
    [Header("Wheel Roullets")]
    public GameObject Out;
    public GameObject In;
    public Sprite[] m_BossterSprites;
    [Header("Win Card Texts")]

    public Image m_CardName; 
    public Image m_CardType; 
    public Image m_BoosterImage; 

    [Header("Card Sprites")]
    public Sprite m_Spade; 
    public Sprite m_Heart; 
    public Sprite m_Club;
    public Sprite m_Diamond; 
    public Sprite m_King; 
    public Sprite m_Queen; 
    public Sprite m_Jack; 
    public Sprite m_Ace; 
    
    [Header("Stopping Points")]
    public string OutterStop; 
    public string InnerStop; 
     /// <summary>
     /// Parsed as an integer in Win; values above 1 pick m_BossterSprites[value - 1].
     /// </summary>
     public string m_BoosterValue; 
    /// <summary>
    /// Degrees per second for the outer wheel; the inner wheel gets the negative, so they turn
    /// opposite ways.
    /// </summary>
    public float RotatePower = 600f;
    public float StopTime = 2f;
    private Rigidbody2D outerBody;
    private Rigidbody2D innerBody;
    /// <summary>
    /// Suit keys C, D, S, H map to inner wheel z angles and rank keys Q, J, A, K to outer ones;
    /// both are filled in Start.
    /// </summary>
    private Dictionary<string, float> innerRewards = new Dictionary<string, float>();
    private Dictionary<string, float> outerRewards = new Dictionary<string, float>();
    private bool isSpinning;
    public Button SpinBtton;
    private bool outerWheelStopped;
    private bool innerWheelStopped;
    /// <summary>
    /// Records whether any bet existed when the spin started; Win reads and clears it.
    /// </summary>
    private bool showRebet;
    private void Start()
    {
        m_CardName.gameObject.SetActive(false);
        m_CardType.gameObject.SetActive(false);
        m_BoosterImage.gameObject.SetActive(false);
        outerBody = Out.GetComponent<Rigidbody2D>();
        innerBody = In.GetComponent<Rigidbody2D>();
        innerRewards["C"] = 0f;
        innerRewards["D"] = -22f;
        innerRewards["S"] = -45f;
        innerRewards["H"] = -67.6f;
        outerRewards["Q"] = 0f;
        outerRewards["J"] = 22f;
        outerRewards["A"] = 44.5f;
        outerRewards["K"] = 67.4f;

        SpinBtton.onClick.AddListener(Rotate);
    }
   
    /// <summary>
    /// Snaps both wheels straight to their keyed angles, with no animation and no Win; an unknown
    /// key leaves that wheel where it is.
    /// </summary>
    public void SetWheelAngle(string firstResultCardName, string firstResultCardType)
        {
            // Set Outer Wheel (Card Value)
            if (outerRewards.ContainsKey(firstResultCardName))
            {
                float predefinedAngle = outerRewards[firstResultCardName];
                Out.transform.eulerAngles = new Vector3(0, 0, predefinedAngle);
            }

            // Set Inner Wheel (Card Suit)
            if (innerRewards.ContainsKey(firstResultCardType))
            {
                float predefinedAngle = innerRewards[firstResultCardType];
                In.transform.eulerAngles = new Vector3(0, 0, predefinedAngle);
            }

            Debug.Log($"Wheel angles set - Outer: {firstResultCardName}, Inner: {firstResultCardType}");
        }


    public void Rotate()
    {
        UIManager.Instance.isWinAnimCompleted = false;
        if (BetManager.Instance.GetTotalBetAmount() > 0)
        {
           showRebet = true;
        }
        UIManager.Instance.m_BottomMessageBox.text = "FOR AMUSEMENT ONLY NO CASH VALUE.";
        UIManager.Instance.StopBetWinGlow();
        UIManager.Instance.StopPinAnimation();
        UIManager.Instance.SetButtonInteractable(false);
        UIManager.Instance.FunTargetAnim.StartMiddleAnimation();
        SoundManager.Instance.PlayWheelRotateSound();

        // Win clears both keys, so another spin needs new keys assigned first.
        if (string.IsNullOrEmpty(OutterStop) || string.IsNullOrEmpty(InnerStop))
        {
            Debug.LogError("Stopping points not set. Cannot rotate the wheels.");
            return;
        }

        if (isSpinning)
        {
            return;
        }
        
        

        outerWheelStopped = false;
        innerWheelStopped = false;
        SoundManager.Instance.PlayWheelRotateSound();

        m_CardName.gameObject.SetActive(false);
        m_CardType.gameObject.SetActive(false);
        m_BoosterImage.gameObject.SetActive(false);
        // Physics drives only the free spin; StopAtTarget switches it off so the tween alone moves
        // the wheels afterwards.
        outerBody.simulated = true;
        innerBody.simulated = true;

        outerBody.angularVelocity = RotatePower;
        innerBody.angularVelocity = -RotatePower;

        isSpinning = true;
        StartCoroutine(StopAtTarget());
    }

    private IEnumerator StopAtTarget()
    {
        yield return new WaitForSeconds(StopTime);

        outerBody.simulated = false;
        innerBody.simulated = false;
        outerBody.angularVelocity = 0f;
        innerBody.angularVelocity = 0f;

        float currentOuterAngle = Out.transform.eulerAngles.z;
        float currentInnerAngle = In.transform.eulerAngles.z;

        float targetOuterAngle = outerRewards.ContainsKey(OutterStop) ? outerRewards[OutterStop] : currentOuterAngle;
        float targetInnerAngle = innerRewards.ContainsKey(InnerStop) ? innerRewards[InnerStop] : currentInnerAngle;

        // An outer target behind the current angle is pushed one turn ahead, so the ease keeps
        // turning the positive way: at 300 with J (22) it becomes 382, travels 82 degrees and ends
        // at 382 % 360 = 22.
        if (targetOuterAngle < currentOuterAngle) targetOuterAngle += 360;
        // The inner wheel spun negatively, so its target must not lie above the current angle;
        // from 200 to S (-45) it eases down 245 degrees.
        if (targetInnerAngle > currentInnerAngle) targetInnerAngle -= 360;

        StartCoroutine(SmoothRotate(Out, currentOuterAngle, targetOuterAngle, 1f));
        StartCoroutine(SmoothRotate(In, currentInnerAngle, targetInnerAngle, 1f));
    }

    private IEnumerator SmoothRotate(GameObject wheel, float startAngle, float targetAngle, float duration)
    {
        float elapsedTime = 0f;

        while (elapsedTime < duration)
        {
            float t = elapsedTime / duration;
            // Cubic ease-out: t 0.5 becomes 1 - 0.5^3 = 0.875, so most travel happens early and
            // the wheel slows into its stop.
            t = 1 - Mathf.Pow(1 - t, 3); 
            float newAngle = Mathf.Lerp(startAngle, targetAngle, t);
            wheel.transform.eulerAngles = new Vector3(0, 0, newAngle);

            elapsedTime += Time.deltaTime;
            yield return null;
        }

        // The loop ends before t reaches 1, so the exact angle is set here; C# % keeps the sign,
        // so -45 stays -45, the same orientation as 315.
        wheel.transform.eulerAngles = new Vector3(0, 0, targetAngle % 360);
        if (wheel == Out)
        {
            outerWheelStopped = true; 
            Debug.Log("Outer wheel stopped at: " + OutterStop);
        }
        else
        {
            innerWheelStopped = true; 
            Debug.Log("Inner wheel stopped at: " + InnerStop);
        }
        // Only the wheel finishing second sees both flags set, so Win runs once per spin; Rotate
        // resets the flags.
        if (outerWheelStopped && innerWheelStopped)
        {
            Win();
        }
    }

    public void Win()
    {
        SoundManager.Instance.StopWheelRotateSound();
        m_CardName.gameObject.SetActive(true);
        m_CardType.gameObject.SetActive(true);
        m_BoosterImage.gameObject.SetActive(true);
        // One lookup serves both wheels: OutterStop uses the rank keys and InnerStop the suit
        // keys.
        Dictionary<string, Sprite> cardSprites = new Dictionary<string, Sprite>
        {
            { "S", m_Spade },
            { "H", m_Heart },
            { "C", m_Club },
            { "D", m_Diamond },
            { "K", m_King },
            { "Q", m_Queen },
            { "J", m_Jack },
            { "A", m_Ace }
        };
        if (cardSprites.ContainsKey(OutterStop))
        {
            m_CardName.sprite = cardSprites[OutterStop]; 
        }
        if (cardSprites.ContainsKey(InnerStop))
        {
            m_CardType.sprite = cardSprites[InnerStop]; 
        }
        // A booster of 1, 0 or non-numeric text hides the image; 3 shows m_BossterSprites[2].
        if (int.TryParse(m_BoosterValue, out int boosterValue)&& boosterValue>1)
        {
            m_BoosterImage.sprite = m_BossterSprites[boosterValue-1];
            m_BoosterImage.gameObject.SetActive(true);
            
        }
        else
        {
            m_BoosterImage.gameObject.SetActive(false); 
        }
        ApiHandler.Instance.ShowBooster(ApiHandler.Instance.GetBoosterValue());
        InnerStop = "";
        OutterStop = "";

        // Rebet is offered when the spin began with a bet; on a win the button enabled here is
        // disabled again below.
        if (showRebet)
        {
            UIManager.Instance.ActiveReBet();
            UIManager.Instance.m_RebetButton.interactable = true;
            showRebet = false;
        }

        if (ApiHandler.Instance.GetWinAmountValue() > 0)
        {
            SoundManager.Instance.PlayWinSound();
            UIManager.Instance.GlowTake(true);
            UIManager.Instance.m_BottomMessageBox.text = "Congratulations!!! You Win.";
            UIManager.Instance.m_RebetButton.interactable = false;
        }
        else
        {
                    // With a bet in a non-exe build the loss sound plays; an exe build plays it
                    // regardless of bet and shows Game Over instead of the bet prompt.
                    if (BetManager.Instance.GetTotalBetAmount() > 0 && !ApiHandler.Instance.isExeBuild)
                    {
                        SoundManager.Instance.PlayLooseSound();
                    }
            if (ApiHandler.Instance.isExeBuild)
            {
                SoundManager.Instance.PlayLooseSound();
                UIManager.Instance.m_BottomMessageBox.text = "Game Over";
            }
            else
            {
                UIManager.Instance.m_BottomMessageBox.text = "Please Bet to Start Game . Minimum Bet=5";
            }
        }
        Debug.Log(" BetAmount Amount : " + BetManager.Instance.GetTotalBetAmount());

        UIManager.Instance.SetTotalWinAmountValue();
        ApiHandler.Instance.GetHistory(ApiHandler.Instance.gameId);
        UIManager.Instance.isBetAccepted = false;
        if (!ApiHandler.Instance.isTimerFrozen)
        {
            ApiHandler.Instance.GetTimer();
        }
        UIManager.Instance.StartPinAnimation();
        // Cleared after all round bookkeeping, so Rotate can start the next spin.
        isSpinning = false; 
        UIManager.Instance.isWinAnimCompleted = true;
    }
}
}
