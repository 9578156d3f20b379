/*
 * Switches an info panel between a game-history tab and a result-details tab, with game history
 * shown first.
 */
using UnityEngine;
using UnityEngine.UI;

namespace HeadAndTail
{
    public class InfoPanel : MonoBehaviour
    {
        [SerializeField] private Button m_GameHistory;
        [SerializeField] private GameObject GameHistory;
        
        [SerializeField] private Button m_ResultDetails;
        [SerializeField] private GameObject ResultDetails;

        private void Start()
        {
            ShowPanel(m_GameHistory, GameHistory);

            m_GameHistory.onClick.AddListener(() => ShowPanel(m_GameHistory, GameHistory));
            m_ResultDetails.onClick.AddListener(() => ShowPanel(m_ResultDetails, ResultDetails));
        }

        /// <summary>
        /// Compares against each tab by reference, so only the chosen panel is active and only its
        /// button shows a background image; both tabs and buttons must be assigned.
        /// </summary>
        private void ShowPanel(Button activeButton, GameObject activePanel)
        {
            GameHistory.SetActive(activePanel == GameHistory);
            ResultDetails.SetActive(activePanel == ResultDetails);

            // Enable the background image only on the active button
            m_GameHistory.GetComponent<Image>().enabled = (activeButton == m_GameHistory);
            m_ResultDetails.GetComponent<Image>().enabled = (activeButton == m_ResultDetails);
        }
    }
}
