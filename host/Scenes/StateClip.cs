using UnityEngine;
using UnityEngine.StandIn;

namespace Host.Scenes
{
    /// <summary>
    /// The engine's animation events of one animator state: while the animator's bool parameter
    /// holds the controller in that state, its clip plays on the animator's clock, and each event of
    /// the clip calls its function on the object by name once the clip's time passes it.
    /// </summary>
    public class StateClip : MonoBehaviour
    {
        public string Parameter;
        public AnimationClip Clip;

        private float m_Time = -1f;

        private void Update()
        {
            Animator animator = GetComponent<Animator>();
            if (!animator.GetBool(Parameter))
            {
                m_Time = -1f;
                return;
            }
            float previous = m_Time;
            float delta = animator.updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
            m_Time = Mathf.Max(m_Time, 0f) + delta * animator.speed;
            foreach (AnimationEvent animationEvent in Clip.events)
            {
                if (animationEvent.time > previous && animationEvent.time <= m_Time)
                {
                    Engine.SendMessage(gameObject, animationEvent.functionName);
                }
            }
        }
    }
}
