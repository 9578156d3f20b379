/*
 * Hands this scene's timer text and game API handlers to the persistent SocketTimer in Start, so
 * countdowns and currentTime updates reach the loaded scene's objects; with no instance nothing is
 * assigned.
 */
using UnityEngine;
using TMPro;

public class SocketUIBinder : MonoBehaviour
{
    public TextMeshProUGUI timerText;
    public FunTarget.ApiHandler apiHandlerTarget;
    public FunRoulette.ApiHandler apiHandlerRoulette;
    public FunTripleChance.ApiHandler apiHandlerTripleChance;
    public FunAB.ApiHandler apiHandlerFunAB;
    void Start()
    {
        if (SocketTimer.Instance != null)
        {
            SocketTimer.Instance.timerText = timerText;
            SocketTimer.Instance.apiHandlerTarget = apiHandlerTarget;
            SocketTimer.Instance.apiHandlerRoulette = apiHandlerRoulette;
            SocketTimer.Instance.apiHandlerTripleChance = apiHandlerTripleChance;
            SocketTimer.Instance.apiHandlerFunAB = apiHandlerFunAB;

        }
    }
}
