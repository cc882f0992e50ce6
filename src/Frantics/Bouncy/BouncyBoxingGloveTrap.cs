/*
 * A trap that pushes a glove rigidbody from its rest position by m_MoveOffset over m_PunchDuration
 * when activated and puts it back at rest when deactivated. The rest position is captured in
 * Awake, and the punch coroutine handle keeps one punch running at a time.
 */
using System.Collections;
using UnityEngine;

namespace Frantics.Bouncy
{
    public class BouncyBoxingGloveTrap : BouncyTrap
    {
        [SerializeField]
        private Rigidbody m_GloveBody;
        [SerializeField]
        private Vector3 m_MoveOffset = Vector3.right;
        [SerializeField]
        private float m_PunchDuration = 0.1f;

        private Vector3 m_DefaultGlovePos;
        private Coroutine m_PunchRoutine;

        private void Awake()
        {
            // Captured before any punch, so later moves and resets are relative to the glove's
            // starting position.
            m_DefaultGlovePos = m_GloveBody.position;
            D.GameLog("m_DefaultGlovePos set to: " + m_DefaultGlovePos);
        }

        public override void SetActive(bool active)
        {
            base.SetActive(active);
            D.GameLog("BoxingGlove SetActive: " + active + ", m_DefaultGlovePos: " + m_DefaultGlovePos);

            if (active)
            {
                // A second activation during a punch does nothing; the handle is cleared when the
                // punch finishes, so a later activation can punch again.
                if (m_PunchRoutine == null)
                {
                    m_PunchRoutine = StartCoroutine(AnimatePunch());
                }
            }
            else
            {
                // Entire position should reset here
                m_GloveBody.position = m_DefaultGlovePos;
            }
        }

        private IEnumerator AnimatePunch()
        {
            var endPos = m_DefaultGlovePos + m_MoveOffset;
            D.GameLog("AnimatePunch - start: " + m_DefaultGlovePos + ", end: " + endPos);

            var endTime = Time.time + m_PunchDuration;
            while (Time.time < endTime)
            {
                // Create a value that goes from 0 to 1 over the duration
                var t = 1 - ((endTime - Time.time) / m_PunchDuration);
                var newPos = Vector3.Lerp(m_DefaultGlovePos, endPos, t);
                // MovePosition moves the body through the physics step rather than setting its
                // position directly, as deactivation does.
                m_GloveBody.MovePosition(newPos);
                D.GameLog("m_GloveBody.position: " + m_GloveBody.position + ", newPos: " + newPos);
                yield return null;
            }
            m_PunchRoutine = null;
        }
    }
}
