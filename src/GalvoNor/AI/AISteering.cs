/*
 * Base for steering behaviours. Each read of Force calls CalculateForce again, and WeighedForce
 * scales it by Weight. Subclasses advance timers inside CalculateForce, so every extra read of
 * Force or WeighedForce advances those timers too.
 */
using UnityEngine;

namespace GalvoNor.AI
{
    public abstract class AISteering : BaseGameObject
    {
        [SerializeField]
        private float m_Weight = 1;

        private Vector3 m_Force = Vector3.zero;

        public Vector3 Force
        {
            get
            {
                m_Force = CalculateForce();
                return m_Force;
            }
        }

        public Vector3 WeighedForce
        {
            get { return Force * m_Weight; }
        }

        public float Weight
        {
            get { return m_Weight; }
            set { m_Weight = value; }
        }

        protected override void Start()
        {
            base.Start();
        }

        protected abstract Vector3 CalculateForce();
    }
}
