/*
 * Passes a player's guid to OnPlayerEnter the first time any of that player's colliders enters
 * this 2D trigger. Guids already seen are stored, so re-entries and a car's extra colliders do not
 * fire again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Frantics.Hot
{
    public class HotTutorialTrigger : MonoBehaviour
    {
        public UnityAction<string> OnPlayerEnter;

        private List<string> m_EnteredPlayerGuids = new List<string>();

        private void OnTriggerEnter2D(Collider2D other)
        {
            var player = other.GetComponentInParent<HotPlayer>();
            if (player != null)
            {
                if (!m_EnteredPlayerGuids.Contains(player.Guid))
                {
                    m_EnteredPlayerGuids.Add(player.Guid);
                    OnPlayerEnter?.Invoke(player.Guid);
                }
            }
        }
    }
}
