/*
 * Slides a server-side announcer banner in and out with DOTween and can show one medal group next
 * to the text. ShowAnnouncer sets the text and the medal, then animates the banner to y = -280.
 * HideAnnouncer animates it back to y = 0. Both return their Sequence so callers can chain or wait
 * on them.
 */
using System.Collections.Generic;
using DG.Tweening;
using GalvoNor;
using TMPro;
using UnityEngine;

namespace Frantics.UIServer
{
    public class UIAnnouncer : BaseGameObject
    {
        public enum EMedal
        {
            None,
            Gold,
            Silver,
            Bronze,
        }

        [SerializeField]
        private RectTransform m_Announcer;
        [SerializeField]
        private TextMeshProUGUI m_AnnouncerText;

        [SerializeField]
        private GameObject m_BronzeMedals;
        [SerializeField]
        private GameObject m_SilverMedals;
        [SerializeField]
        private GameObject m_GoldMedals;

        /// <summary>
        /// Filled in Awake. EMedal.None has no entry, so it maps to no medal object.
        /// </summary>
        private Dictionary<EMedal, GameObject> m_Medals = new Dictionary<EMedal, GameObject>();

        [SerializeField]
        private float m_AnnouncerAnimTime = 0.4f;

        protected override void Awake()
        {
            base.Awake();
            m_Medals.Add(EMedal.Gold, m_GoldMedals);
            m_Medals.Add(EMedal.Silver, m_SilverMedals);
            m_Medals.Add(EMedal.Bronze, m_BronzeMedals);
        }

        public Sequence ShowAnnouncer(string text, EMedal medal = EMedal.None)
        {
            // Medal visibility changes at once, before the slide animation starts.
            EnableMedal(medal);
            Sequence s = DOTween.Sequence();
            m_AnnouncerText.SetNapText(text);
            s.Append(m_Announcer.DOAnchorPosY(-280f, m_AnnouncerAnimTime).SetEase(FranticsCustomEases.OutBouncySmall025()));
            return s;
        }

        public Sequence HideAnnouncer()
        {
            Sequence s = DOTween.Sequence();
            s.Append(m_Announcer.DOAnchorPosY(0f, m_AnnouncerAnimTime).SetEase(FranticsCustomEases.OutBouncySmall025()));
            return s;
        }

        private void EnableMedal(EMedal medal)
        {
            // Every medal group is hidden first, so at most one is visible afterwards. Passing
            // None leaves all of them hidden.
            foreach (var kvp in m_Medals)
            {
                kvp.Value.SetActive(false);
            }
            if (m_Medals.ContainsKey(medal))
                m_Medals[medal].SetActive(true);
        }
    }
}
