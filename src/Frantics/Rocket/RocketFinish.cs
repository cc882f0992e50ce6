/*
 * Records the order in which racing players reach the finish trigger and hands each one a rank. A
 * player's ID is added only on its first entry. The rank is the list count at that moment, so the
 * first finisher gets 1 and the third gets 3. Reset clears the order for a new race.
 */
using Frantics.Hot;
using GalvoNor;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Frantics.Rocket
{
    public class RocketFinish : BaseGameObject
    {
        [SerializeField]
        HotLightBulbController m_LightBulbControl;

        private List<int> m_FinishedPlayerIds = new List<int>();

        public void Reset()
        {
            m_FinishedPlayerIds.Clear();
        }

        private void OnTriggerEnter(Collider other)
        {
            RocketPlayer player = other.GetComponentInParent<RocketPlayer>();
            if (player != null 
                && player.CurrentState == RocketPlayer.EPlayerState.RACE)
            {
                int playerID = player.PlayerID;

                if (!m_FinishedPlayerIds.Contains(playerID))
                {
                    m_FinishedPlayerIds.Add(playerID);
                }

                if (m_LightBulbControl != null)
                {
                    m_LightBulbControl.FlashPlayerColor(player.PlayerData.AvatarColor);
                }

                AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_CELEBRATE, playerID, false);

                // The rank is the current count, not the player's index in the list. A repeat
                // entry by a player still in RACE state reports however many have finished by
                // then.
                int rank = m_FinishedPlayerIds.Count;
                player.ReachedFinish(rank);
            }
        }
    }
}
