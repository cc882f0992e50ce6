/*
 * A trap that forwards activation to every BouncyTrap on its object and its children. It does not
 * set its own m_IsActive, so its IsActive keeps the serialized value.
 */
using UnityEngine;

namespace Frantics.Bouncy
{
    public class BouncyTrapContainer : BouncyTrap
    {
        public override void SetActive(bool active)
        {
            BouncyTrap[] bouncyTraps = GetComponentsInChildren<BouncyTrap>();
            foreach (BouncyTrap bouncyTrap in bouncyTraps)
            {
                // GetComponentsInChildren also returns this component, so it is skipped to avoid
                // calling back into itself.
                if (bouncyTrap == this)
                    continue;
                bouncyTrap.SetActive(active);
            }
        }
    }
}
