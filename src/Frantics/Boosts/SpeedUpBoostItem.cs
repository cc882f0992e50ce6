/*
 * Speed-up boost that plays an overtaking voice clip for the avatar it attaches to. While
 * unattached, it attaches itself to a player whose collider enters its trigger.
 */
using UnityEngine;
using Frantics.PlayerComponents;

namespace Frantics.Boosts
{
    public class SpeedUpBoostItem : BoostItem
    {
        public override BoostType ItemType { get { return BoostType.SpeedUp; } }

        public override void AttachedToPlayer(ServerPlayer player, bool resetTimer = true)
        {
            base.AttachedToPlayer(player, resetTimer);

            AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_OVERTAKING, player.AvatarInfo.AvatarID);
        }

        private void OnTriggerEnter(Collider other)
        {
            // Once attached, further contacts are ignored, so the boost is not passed on to other
            // players.
            if (!IsAttached)
            {
                if (other.gameObject.layer == LayerMask.NameToLayer("GamePlayer"))
                {
                    // The ServerPlayer is searched upward from the collider, because the
                    // GamePlayer collider may sit on a child object.
                    ServerPlayer player = other.gameObject.GetComponentInParent<ServerPlayer>();
                    if (player != null)
                    {
                        player.AttachBoost(this, true);
                    }
                }
            }
        }
    }
}
