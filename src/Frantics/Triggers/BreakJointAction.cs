/*
 * Trigger action that destroys the assigned Joint when it runs. Revert only calls the base and
 * does not restore the joint.
 */
using UnityEngine;

namespace Frantics.Triggers {
    public class BreakJointAction : BaseAction {
        public static string path { get { return "Physics/"; } }

        [Header("'Break Joint' Specific Settings")]
        public Joint joint;

        protected override void PerformAction(Collider other) {
            base.PerformAction(other);

            Destroy(joint);
        }

        protected override void Revert(Collider other) {
            base.Revert(other);
        }
    }
}
