/*
 * Sets every listed body's isKinematic to setTrue when fired and to the opposite on revert,
 * without recording the earlier state.
 */
using UnityEngine;

namespace Frantics.Triggers
{
    public class RigidbodyKinematicAction : BaseAction
    {
        #region Public

        public static string path { get { return "Rigidbody/"; } }

        [Header("'Rigidbody Kinematic' Specific Settings")]
        public bool setTrue = true;

        public Rigidbody[] rigidbodies = null;

        #endregion Public



        #region Events

        protected override void PerformAction(Collider other)
        {
            base.PerformAction(other);

            for(int i = 0; i < rigidbodies.Length; i++)
            {
                rigidbodies[i].isKinematic = setTrue;
                // A body that has just become non-kinematic is woken so it starts simulating at
                // once rather than staying asleep.
                if (!setTrue)
                {
                    rigidbodies[i].WakeUp();
                }
            }
        }

        protected override void Revert(Collider other)
        {
            base.Revert(other);

            for (int i = 0; i < rigidbodies.Length; i++)
            {
                rigidbodies[i].isKinematic = !setTrue;
                // In this case revert turns kinematic off, so the body is woken for the same
                // reason.
                if (setTrue)
                {
                    rigidbodies[i].WakeUp();
                }
            }
        }

        #endregion Events
    }
}
