using UnityEngine;
using UnityEngine.StandIn;

namespace Host.Scenes
{
    /// <summary>
    /// The engine's animation events on one object: the animator beside it plays its controller's
    /// first clip from when the object is enabled, looping, at the animator's speed (in unscaled
    /// time when its update mode says so); each event the clip passes is sent to the object by its
    /// function name, with its string parameter, as the engine does.
    /// </summary>
    public class AnimationEvents : MonoBehaviour
    {
        private Animator m_Animator;
        private float m_Time;

        private void OnEnable()
        {
            m_Animator = GetComponent<Animator>();
            m_Time = 0f;
        }

        private void Update()
        {
            if (m_Animator == null || !m_Animator.isActiveAndEnabled || m_Animator.runtimeAnimatorController == null
                || m_Animator.runtimeAnimatorController.animationClips.Length == 0)
            {
                return;
            }

            AnimationClip clip = m_Animator.runtimeAnimatorController.animationClips[0];
            float from = m_Time;
            m_Time += (m_Animator.updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * m_Animator.speed;
            for (float loop = Mathf.Floor(from / clip.length) * clip.length; loop <= m_Time; loop += clip.length)
            {
                foreach (AnimationEvent animationEvent in clip.events)
                {
                    float time = loop + animationEvent.time;
                    if (time > from && time <= m_Time)
                    {
                        Engine.SendMessage(gameObject, animationEvent.functionName, animationEvent.stringParameter);
                    }
                }
            }
        }
    }
}
