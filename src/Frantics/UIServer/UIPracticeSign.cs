/*
 * Shows a localized practice sign that pops in with a bouncy scale tween and can then slide to a
 * screen corner. Awake sets the label text, and Start looks up the parent canvas so later moves
 * can use its width. ShowSign and TransitionToCorner each save their duration (and scale) into the
 * serialized fields and start a coroutine. That coroutine reads those fields to drive DOTween
 * animations on the sign, its group, frame and badge.
 */
using System.Collections;

using UnityEngine;

using DG.Tweening;

using TMPro;

using LansaRex;

namespace Frantics.UIServer
{
    public class UIPracticeSign : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI m_Text;
        
        [SerializeField] private RectTransform m_Group;
        
        [SerializeField] private RectTransform m_Frame;
        
        [SerializeField] private RectTransform m_Badge;

        [SerializeField] private RectTransform m_CanvasTransform;

        [Header("Show")]
        [SerializeField] private float m_FullScale = 1f;
        
        [SerializeField] private float m_ShowDuration = 2f;

        [SerializeField][Header("Transition")] 
        private PracticeSignLocation m_Location = PracticeSignLocation.LeftCorner;
        
        [SerializeField] private float m_ToCornerDuration = 2f;
        
        [SerializeField] private float m_GroupScale = 0.75f;
        
        [SerializeField] private Vector3 m_CornerPosition = new Vector3(700f, -450,0);
        
        [SerializeField] private Vector3 m_FramePosition = new Vector3(0f, 0f, 0f);
        
        [SerializeField] private Vector3 m_BadgePosition = new Vector3(200, 0, 0);

        public void Start()
        {
            var canvas = this.GetComponentInParent<Canvas>();

            if (canvas != null)
            {
                // When no parent canvas exists, the inspector-assigned value is kept, and the
                // transition falls back to a width estimated from the frame and badge.
                m_CanvasTransform = canvas.GetComponent<RectTransform>();
            }
        }

        public void Awake()
        {
            m_Text.SetNapText("GEN_Practice".NapLocalized().HTMLCapitalized(true));
        }

        #region Show
        [ContextMenu("Show")]
        public void ShowSignEditor()
        {
            // Collapsing to zero first makes the tween grow from nothing; ShowSign alone scales
            // from whatever the current scale is.
            transform.localScale = Vector3.zero;
            ShowSign(m_FullScale, m_ShowDuration);
        }

        public void ShowSign(float fullScale, float showDuration)
        {
            // Saved into the serialized fields, so later editor-menu calls reuse the last values
            // passed in.
            m_ShowDuration = showDuration;
            m_FullScale = fullScale;
            StartCoroutine(OnShowSign());
        }

        private IEnumerator OnShowSign()
        {
            var seq = DOTween.Sequence();
            
            seq.Append(transform.DOScale(m_FullScale, m_ShowDuration).SetEase(FranticsCustomEases.OutBouncy025()));

            yield return seq.WaitForCompletion();
        }
        #endregion
        
        #region Transition
        [ContextMenu("TransitionToCorner")]
        public void TransitionToCornerEditor()
        {
            TransitionToCorner(m_ToCornerDuration);
        }

        public void TransitionToCorner(float toCornerDuration)
        {
            m_ToCornerDuration = toCornerDuration;
            StartCoroutine(OnTransitionToCorner());
        }

        private IEnumerator OnTransitionToCorner()
        {
            // The location's integer value multiplies every offset, so a value of 0 centres
            // everything. With 1, a 400-wide frame and a 100-wide badge give frameOffsetX 200 and
            // badgaOffsetX 100.
            var frameOffsetX = m_Frame.sizeDelta.x / 2f * (int)m_Location;
            var badgaOffsetX = m_Badge.sizeDelta.x * (int)m_Location;

            var canvasOffsetX = (frameOffsetX + badgaOffsetX) * 2;

            if(m_CanvasTransform != null)
            {
                canvasOffsetX = (m_CanvasTransform.sizeDelta.x / 2f) * (int)m_Location;
            }


            m_BadgePosition = new Vector3(frameOffsetX, 0f, 0f);

            // With a 1920-wide canvas and location 1, canvasOffsetX is 960, so the corner x is 960
            // - (200 + 50) = 710.
            m_CornerPosition = new Vector3(canvasOffsetX - (frameOffsetX + (badgaOffsetX / 2f)), -450, 0);
            
            // These tweens all run at the same time, not in sequence; the wait below only holds
            // the coroutine until they finish.
            transform.DOScale(1f, m_ToCornerDuration);
            
            m_Group.DOLocalMove(m_CornerPosition, m_ToCornerDuration);
            
            m_Group.DOScale(m_GroupScale, m_ToCornerDuration);
            
            m_Frame.DOLocalMove(m_FramePosition, m_ToCornerDuration);
            
            m_Badge.DOLocalMove(m_BadgePosition, m_ToCornerDuration);
            
            yield return new WaitForSeconds(m_ToCornerDuration);
        }
        #endregion
    }
}
