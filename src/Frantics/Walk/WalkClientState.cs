/*
 * Holds the Walk client's synced state: the enabled minigame ids, the selected game, another
 * player's guid and a tactical key. CopyState and IsEqual extend the base versions with these four
 * values, while serialization adds nothing beyond the base.
 */
using UnityEngine;
using UnityEngine.Networking;

using System.Linq;

using Frantics.UIClient;

using Frantics.Wrapper;


namespace Frantics.Walk
{
    public class WalkClientState : BaseClientState
    {
        public WalkClientState()
        {
            // Seeds the ids from the enabled-games singleton at construction, so a fresh state
            // already lists them before any copy.
            EnabledGamesIds = EnabledGames.Instance.GetEnabledMinigamesIds();
            PlayerDataPanelEnabled = true;
        }

        /// <summary>
        /// Collection of minigames enabled by the host.
        /// </summary>
        public byte[] EnabledGamesIds { get; set; }

        /// <summary>
        /// Id of the game last selected by the player.
        /// </summary>
        public byte SelectedGameId { get; set; }

        public string OtherPlayerGuid { get; set; }

        public string TacticalGameKey { get; set; }

        public override void CopyState(SyncState s)
        {
            base.CopyState(s);

            WalkClientState state = (WalkClientState)s;

            // Plain assignment, so the array reference is shared with the source state rather than
            // duplicated.
            EnabledGamesIds = state.EnabledGamesIds;
            SelectedGameId = state.SelectedGameId;
            OtherPlayerGuid = state.OtherPlayerGuid;
            TacticalGameKey = state.TacticalGameKey;
        }

        public override bool IsEqual(SyncState s)
        {
            WalkClientState state = (WalkClientState)s;

            // A null string or array only matches null on the other side, so null versus "abc"
            // counts as different.
            bool equal = SelectedGameId == state.SelectedGameId;

            // Each later check runs only while everything before it matched, so the first
            // difference ends the comparison of these fields.
            if (equal)
            {
                if (OtherPlayerGuid != null || state.OtherPlayerGuid != null)
                {
                    equal &= OtherPlayerGuid != null && OtherPlayerGuid.Equals(state.OtherPlayerGuid);
                }
            }

            if (equal)
            {
                if (TacticalGameKey != null || state.TacticalGameKey != null)
                {
                    equal &= TacticalGameKey != null && TacticalGameKey.Equals(state.TacticalGameKey);
                }
            }

            if (equal)
            {
                if (EnabledGamesIds != null || state.EnabledGamesIds != null)
                {
                    // SequenceEqual compares contents, so two different arrays that both hold {1,
                    // 2} count as equal.
                    equal &= EnabledGamesIds != null && state.EnabledGamesIds != null && EnabledGamesIds.SequenceEqual(state.EnabledGamesIds);
                }
            }

            // The base comparison runs last and is skipped by && once a Walk field differs.
            return equal && base.IsEqual(s);
        }

        public override void Deserialize(NetworkReader reader)
        {
            base.Deserialize(reader);
        }

        public override void Serialize(NetworkWriter writer)
        {
            base.Serialize(writer);
        }
    }
}
