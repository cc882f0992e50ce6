using System.Collections.Generic;
using UnityEngine;
using GalvoNor;

namespace Frantics.Final
{
    /// <summary>
    /// Keeps the items players have placed in the arena (bombs and the like), from their
    /// Final_PlacedItem event until their Final_RemovePlacedItem event.
    /// </summary>
    public class FinalPlaceableTracker : BaseGameObject
    {
        #region Fields

        private List<GameObject> m_PlacedItems = new List<GameObject>();

        #endregion

        #region Properties

        #endregion

        #region Lifecycle

        protected override void Awake()
        {
            base.Awake();

            KNEvents.Instance.AddListener<Final_PlacedItem>(OnPlacedItem);
            KNEvents.Instance.AddListener<Final_RemovePlacedItem>(OnRemovePlacedItem);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            KNEvents.Instance.RemoveListener<Final_PlacedItem>(OnPlacedItem);
            KNEvents.Instance.RemoveListener<Final_RemovePlacedItem>(OnRemovePlacedItem);
        }

        #endregion

        #region Tracking

        private void OnPlacedItem(Final_PlacedItem e)
        {
            if (e.Item != null && !m_PlacedItems.Contains(e.Item))
            {
                m_PlacedItems.Add(e.Item);
            }
        }

        private void OnRemovePlacedItem(Final_RemovePlacedItem e)
        {
            m_PlacedItems.Remove(e.Item);
        }

        /// <summary>
        /// Destroys every item still in the arena; each one reports its own removal when it goes.
        /// </summary>
        public void DestroyAllPlacedItems()
        {
            // Copied first, since destroyed items remove themselves from the list.
            List<GameObject> items = new List<GameObject>(m_PlacedItems);
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i] != null)
                {
                    Destroy(items[i]);
                }
            }

            // Items already gone from the scene leave only dead references behind.
            m_PlacedItems.RemoveAll(item => item == null);
        }

        #endregion
    }
}
