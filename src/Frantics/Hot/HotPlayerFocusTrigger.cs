/*
 * Raises a PlayerEnterFocusTrigger event through KNEvents when a collider carrying a
 * HotVehicleFrame enters this 2D trigger, passing that frame's player cast to HotPlayer; other
 * colliders are ignored.
 */
namespace Frantics.Hot
{
    using UnityEngine;

    using GalvoNor;

    public class HotPlayerFocusTrigger : BaseGameObject
    {
        public class PlayerEnterFocusTrigger : KNBaseEvent
        {
            public HotPlayer player;
        }

        private void OnTriggerEnter2D(Collider2D col)
        {
            HotVehicleFrame playerCar = col.GetComponent<HotVehicleFrame>();
            if (playerCar != null)
            {
                KNEvents.Instance.Raise(new PlayerEnterFocusTrigger { player = (HotPlayer)playerCar.Player });
            }
        }
    }
}
