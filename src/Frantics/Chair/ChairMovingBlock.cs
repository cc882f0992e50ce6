/*
 * Moves a kinematic-style block back and forth between its start position and the start plus a
 * fixed offset, at a constant speed. FixedUpdate steps toward the current target with MoveTowards
 * and Rigidbody.MovePosition, and reverses direction once the target is reached. For example, with
 * an offset of (1,0,0), a speed of 1 and a 0.02 fixed step, it moves 0.02 units per step and turns
 * after 50 steps.
 */
using UnityEngine;
using GalvoNor;

namespace Frantics.Chair
{
    [ RequireComponent( typeof( Rigidbody ) ) ]
    public class ChairMovingBlock : BaseGameObject
    {
        [ SerializeField ] private Vector3 m_OffsetMove = new Vector3( 1.0f, 0.0f, 0.0f );
        [ SerializeField ] private float m_MoveSpeed = 1.0f;

        private Vector3 m_StartPosition = Vector3.zero;
        private bool m_MovingForward = true;
        private Rigidbody m_Rigidbody;

        /// <summary>
        /// In the editor, the start is the live transform position, so the gizmos follow the block
        /// as it is dragged. In play mode, the position saved in Awake is used.
        /// </summary>
        private Vector3 StartPosition { get { return Application.isPlaying ? m_StartPosition : transform.position; } }
        private Vector3 EndPosition { get { return StartPosition + m_OffsetMove; } }

        public Rigidbody Rigidbody { get { if( m_Rigidbody == null ) m_Rigidbody = GetComponent<Rigidbody>(); return m_Rigidbody; } }



        protected override void Awake()
        {
            base.Awake();
            m_StartPosition = transform.position;
        }


        private void FixedUpdate()
        {
            Vector3 endPos = m_MovingForward ? EndPosition : StartPosition;
            // MoveTowards never overshoots, so the final step lands exactly on the target and the
            // equality check below succeeds.
            Vector3 pos = Vector3.MoveTowards( transform.position, endPos, m_MoveSpeed * Time.fixedDeltaTime );
            Rigidbody.MovePosition( pos );
            // reached target point
            if( pos == endPos )
            {
                m_MovingForward = !m_MovingForward;
            }
        }


        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.red;
            Gizmos.DrawSphere( StartPosition, 0.2f );
            Gizmos.color = Color.blue;
            Gizmos.DrawSphere( EndPosition, 0.2f );
            Gizmos.color = Color.white;
            Gizmos.DrawLine( StartPosition, EndPosition );
        }
    }
}
