/*
 * Kills any BikePlayer whose collider enters this trigger and ignores every other collider.
 */
using GalvoNor;
using UnityEngine;

namespace Frantics.Bike
{
    public class BikeKillTrigger : BaseGameObject
    {
        private void OnTriggerEnter(Collider other)
        {
            // Only the entering collider's own object is searched, not its parents.
            BikePlayer p = other.gameObject.GetComponent<BikePlayer>();
            if (p != null)
            {
                p.Kill();
            }
        }
    }
}
