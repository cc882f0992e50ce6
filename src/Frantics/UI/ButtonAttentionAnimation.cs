/*
 * Drives a button's attention animation through Animator parameters. The button flashes until the
 * user presses it, or until ShowFlashing turns the flashing off.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Frantics.UI
{
    [RequireComponent(typeof(Animator))]
    public class ButtonAttentionAnimation :
        MonoBehaviour,
        IPointerDownHandler
    {
        [SerializeField]
        bool m_StartFlashing = false;

        Animator m_Anim;
        /// <summary>
        /// Looks up the Animator on first use and caches it.
        /// </summary>
        Animator Anim
        {
            get {
                if (!m_Anim) {
                    m_Anim = GetComponent<Animator>();
                }
                return m_Anim;
            }
        }

        void Start()
        {
            // Interacted is the inverse of flashing. Each state change sets the Normal trigger
            // along with the bool.
            Anim.SetBool("Interacted", !m_StartFlashing);
            Anim.SetTrigger("Normal");
        }

        public void ShowFlashing(bool show)
        {
            Anim.SetBool("Interacted", !show);
            Anim.SetTrigger("Normal");
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            Anim.SetBool("Interacted", true);
            Anim.SetTrigger("Normal");
        }
    }
}
