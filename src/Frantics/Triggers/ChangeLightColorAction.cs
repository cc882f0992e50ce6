/*
 * Sets a Light's color when the action runs and restores the color recorded in Awake when it is
 * reverted.
 */
using UnityEngine;

namespace Frantics.Triggers {
    public class ChangeLightColorAction : BaseAction {
        [Header("'Change Light Color' Specific Settings")]
        public Light targetObject;
        public Color changeToColor;

        private Color originalColor;

        protected override void Awake() {
            base.Awake();

            // Recorded once at startup, so Revert always returns to this initial color, not the
            // color set before the last action.
            originalColor = targetObject.GetComponent<Light>().color;
        }

        protected override void PerformAction(Collider other) {
            base.PerformAction(other);

            targetObject.GetComponent<Light>().color = changeToColor;
        }

        protected override void Revert(Collider other) {
            base.Revert(other);

            targetObject.GetComponent<Light>().color = originalColor;
        }
    }
}
