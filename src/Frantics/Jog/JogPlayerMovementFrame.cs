/*
 * Moves its transform forward every frame while moving. The speed rises from StartMovementSpeed to
 * MaxMovementSpeed along SpeedCurve over TimeToMaxSpeed seconds. SlowdownToAStop scales this speed
 * by StopSpeedCurve until it reaches zero. JogPlayerManager parents the players to this frame, so
 * they travel with it.
 */
using GalvoNor;
using UnityEngine;

namespace Frantics.Jog
{
    public class JogPlayerMovementFrame : BaseGameObject, IJogSceneContextInjector
    {
        public JogSceneContext JogSceneContext { get; set; }

        private float m_Timer;
        private float m_SlowdownStartTime;
        private float m_SlowdownTime = 1f;

        private bool m_Slowdown = false;
        private bool b_Move;

        protected override void Awake()
        {
            base.Awake();

            this.Inject(gameObject);
        }

        [ContextMenu("ToggleMoving")]
        private void DebugToggleMoving()
        {
            Move(!b_Move);
        }

        /// <summary>
        /// Restarting resets the timer, so the speed starts again from StartMovementSpeed and any
        /// slowdown is cancelled.
        /// </summary>
        public void Move(bool move)
        {
            m_Slowdown = false;
            b_Move = move;
            m_Timer = 0;
        }

        public void SlowdownToAStop(float time)
        {
            // A time of zero or less stops at once, which also avoids dividing by zero in Update.
            if (time <= 0f)
            {
                Move(false);
            }
            else
            {
                m_Slowdown = true;
                m_SlowdownStartTime = m_Timer;
                m_SlowdownTime = time;
            }
        }

        private void Update()
        {
            if (b_Move)
            {
                m_Timer += Time.deltaTime;

                // With the field defaults (10, 30, 30s) and the symmetric ease curve, 15 seconds
                // gives a factor of 0.5 and a speed of 20.
                var factor = JogRules.Instance.SpeedCurve.Evaluate(Mathf.Clamp01(m_Timer / JogRules.Instance.TimeToMaxSpeed));

                var speed =
                    JogRules.Instance.StartMovementSpeed +
                    (JogRules.Instance.MaxMovementSpeed - JogRules.Instance.StartMovementSpeed) * factor;

                if (m_Slowdown)
                {
                    // The default StopSpeedCurve falls from 1 to 0, so after time seconds the
                    // speed reaches 0 and moving stops.
                    speed *= JogRules.Instance.StopSpeedCurve.Evaluate(Mathf.Clamp01((m_Timer - m_SlowdownStartTime) / m_SlowdownTime));

                    if (speed <= 0)
                    {
                        b_Move = false;
                    }
                }
                cachedTransform.position += cachedTransform.forward * speed * Time.deltaTime;
            }
        }
    }
}
