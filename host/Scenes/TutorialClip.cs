using UnityEngine;
using UnityEngine.StandIn;

namespace Host.Scenes
{
    /// <summary>
    /// The clip of a tutorial animation item (its art is absent): once the item is shown (its
    /// animator's "Show" is set), the clip's events call the item's methods by name at their times,
    /// as the engine's animation events would. The clip runs on unscaled time at the animator's
    /// speed, so an item that pauses its animator pauses its clip.
    /// </summary>
    public class TutorialClip : MonoBehaviour
    {
        public string[] Functions = new string[0];
        public float[] Times = new float[0];

        private Animator m_Animator;
        private float m_Time = -1f;
        private int m_Next;

        private void Update()
        {
            if (m_Animator == null)
            {
                m_Animator = GetComponent<Animator>();
            }
            if (m_Time < 0f && m_Animator.GetBool("Show"))
            {
                m_Time = 0f;
            }
            if (m_Time < 0f)
            {
                return;
            }
            m_Time += Time.unscaledDeltaTime * m_Animator.speed;
            while (m_Next < Functions.Length && Times[m_Next] <= m_Time)
            {
                Engine.SendMessage(gameObject, Functions[m_Next++]);
            }
        }
    }
}
