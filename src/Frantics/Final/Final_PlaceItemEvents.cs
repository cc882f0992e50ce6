/*
 * Two events for the final game, one for a placed object and one for removing it; each takes the
 * object in its constructor.
 */
namespace Frantics.Final
{
    using UnityEngine;
    using GalvoNor;

    public class Final_PlacedItem : KNBaseEvent
    {
        public GameObject Item;

        public Final_PlacedItem(GameObject item)
        {
            this.Item = item;
        }
    }

    public class Final_RemovePlacedItem : KNBaseEvent
    {
        public GameObject Item;

        public Final_RemovePlacedItem(GameObject item)
        {
            this.Item = item;
        }
    }
}
