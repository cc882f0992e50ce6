/*
 * A condition whose fulfilled state is flipped by calling Toggle, reported through the cached
 * collider.
 */
using UnityEngine;

namespace Frantics.Triggers
{
    public class ToggleCondition : BaseCondition
    {
        public bool toggled = false;

        protected override void Start()
        {
            base.Start();

            // Applies the initial toggled state set in the inspector, once base setup has run.
            if (toggled)
            {
                SetConditionFulfilled(true, cachedCollider);
            }
        }

        public void Toggle()
        {
            // Each call inverts the state and reports fulfilled or unfulfilled to match.
            toggled = !toggled;

            if (toggled)
            {
                SetConditionFulfilled(true, cachedCollider);
            }
            else
            {
                SetConditionUnfulfilled(cachedCollider);
            }
        }
    }
}
