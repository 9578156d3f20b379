/*
 * Hover feedback for a bet spot: entering shows m_GlowObject and tweens m_Bet's scale up over 0.3
 * seconds with an OutQuad ease, and exiting hides the glow and tweens it back down.
 * ApiHandler.Instance.isExeBuild picks one of two pairs of enter and exit scales.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

namespace FunAB
{
    public class BetHover : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public GameObject m_Bet;
        public GameObject m_GlowObject;
        public void OnPointerEnter(PointerEventData eventData)
        {
            m_GlowObject.SetActive(true);

            if (!ApiHandler.Instance.isExeBuild)
                m_Bet.transform.DOScale(new Vector3(0.8f, 1.15942f, 0.8f), 0.3f).SetEase(Ease.OutQuad);
            else
                m_Bet.transform.DOScale(new Vector3(1f, 1.1f, 0.9f), 0.3f).SetEase(Ease.OutQuad);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            m_GlowObject.SetActive(false);
            if (!ApiHandler.Instance.isExeBuild)
                m_Bet.transform.DOScale(new Vector3(0.69f, 1f, 0.69f), 0.3f).SetEase(Ease.OutQuad);
            else
                m_Bet.transform.DOScale(new Vector3(0.95f, 1.05f, 0.8f), 0.3f).SetEase(Ease.OutQuad);
        }
    }
}
