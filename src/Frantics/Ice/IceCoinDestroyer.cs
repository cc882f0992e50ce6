/*
 * Destroys any PickupCoin found on or under an object that enters this object's trigger collider.
 */
namespace Frantics.Ice
{
    using Frantics;
    using Frantics.MiteMex;
    using GalvoNor;
    using UnityEngine;

    public class IceCoinDestroyer : GalvoNor.BaseGameObject
    {
        private void OnTriggerEnter(Collider other)
        {
            PickupCoin coinToBeDestroyed = other.gameObject.GetComponentInChildren<PickupCoin>();
            if (coinToBeDestroyed != null)
            {
                coinToBeDestroyed.DestroyCoin();
            }
        }
    }
}
