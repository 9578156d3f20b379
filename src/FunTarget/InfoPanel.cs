/*
 * Two-tab switcher between game history and result details. Start shows the history tab and wires
 * both buttons. ShowPanel activates only the chosen panel and enables only its button's Image as
 * the tab highlight.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FunTarget
{
    public class InfoPanel : MonoBehaviour
    {
        [SerializeField] Button m_GameHistory;
        [SerializeField] GameObject GameHistory;

        [SerializeField] Button m_ResultDetails;
        [SerializeField] GameObject ResultDetails;

        void Start()
        {
            ShowPanel(m_GameHistory, GameHistory);
            m_GameHistory.onClick.AddListener(() => ShowPanel(m_GameHistory, GameHistory));
            m_ResultDetails.onClick.AddListener(() => ShowPanel(m_ResultDetails, ResultDetails));
        }

        /// <summary>
        /// Each panel is compared with activePanel, so passing any other object hides both panels.
        /// </summary>
        void ShowPanel(Button activeButton, GameObject activePanel)
        {
            GameHistory.SetActive(activePanel == GameHistory);
            ResultDetails.SetActive(activePanel == ResultDetails);

            m_GameHistory.GetComponent<Image>().enabled = (activeButton == m_GameHistory);
            m_ResultDetails.GetComponent<Image>().enabled = (activeButton == m_ResultDetails);
        }
    }
}
