/*
 * Passes the configured message to D.CoreLog each time the action runs.
 */
using UnityEngine;

namespace Frantics.Triggers {
    public class DebugAction : BaseAction {
        [Header("'Debug' Specific Settings")]
        public string logMessage;

        protected override void PerformAction(Collider other) {
            base.PerformAction(other);

            D.CoreLog(logMessage);
        }
    }
}
