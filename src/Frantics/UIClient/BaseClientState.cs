/*
 * Adds per-player values to SyncState: a UI enum, flags, timers, coin and crown counts, and byte
 * and string arrays. They travel through the base reflection serialization. No property here
 * carries IgnoreInSynchronization, so every one is synchronized and indexed by its place in the
 * name-sorted list. CopyState and IsEqual are written by hand and drive the dirty check. A new
 * property must be added to both, or its changes won't mark the state dirty.
 */
using Frantics.Common;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace Frantics.UIClient
{
    public class BaseClientState : SyncState
    {
        /// <summary>
        /// Typed as System.Enum, it takes the base serializer's plain-Enum path and goes on the
        /// wire as one byte.
        /// </summary>
        public System.Enum UIState { get; set; }
        public bool MustPressReady { get; set; }
        public bool GenericTimerEnabled { get; set; }
        public float GenericTimerCooldown { get; set; }
        public bool ActionButtonInteractable { get; set; }
        public bool ActionButtonDoAttract { get; set; }
        public bool ActionLauncherInteractable { get; set; }
        public bool GyroInputEnabled { get; set; }
        public bool PlayerDataPanelEnabled { get; set; }
        public GenericSwipeInput.SwipeDirections SwipeEnabledDirections { get; set; }
        public byte PointEarnedInRound { get; set; }
        public int CoinsCount { get; set; }
        public int CrownsCount { get; set; }
        public bool IsTutorial { get; set; }
        public bool AvatarSelectionValid { get; set; }
        public byte[] ClaimedAvatars { get; set; }
        public string[] IngamePlayerGUIDs { get; set; }
        public string[] AlivePlayerGUIDs { get; set; }
        public bool SabotagesDisabled { get; set; }
        public float SabotageCooldown { get; set; }
        public bool HasCustomized { get; set; }
        /// <summary>
        /// Synchronized like the other properties. SyncStatesManager sets it true for full sends
        /// and false for deltas.
        /// </summary>
        public bool IsFullState { get; set; }

        /// <summary>
        /// These defaults are set after the base constructor has taken its snapshot. A new state
        /// therefore differs from its snapshot and reads as dirty until SetClean.
        /// </summary>
        public BaseClientState()
        {
            UIState = UIClientStates.LOOK_AT_TV;
            MustPressReady = false;
            GenericTimerEnabled = true;
            GenericTimerCooldown = 1.0f;
            ActionButtonInteractable = true;
            ActionButtonDoAttract = true;
            ActionLauncherInteractable = true;
            GyroInputEnabled = true;
            PlayerDataPanelEnabled = true;
            PointEarnedInRound = 0;
            CoinsCount = 0;
            CrownsCount = 0;
            AvatarSelectionValid = false;
            ClaimedAvatars = new byte[0];
            SwipeEnabledDirections = GenericSwipeInput.SwipeDirections.All;
            IngamePlayerGUIDs = new string[0];
            AlivePlayerGUIDs = new string[0];
            SabotagesDisabled = false;
            SabotageCooldown = 0f;
            HasCustomized = false;
            IsFullState = false;
        }

        public int GetIndexFromGUID(string GUID)
        {
            // Array.IndexOf returns -1 for an absent guid, and that -1 is returned after logging.
            // A null OrderedPlayersGuids makes IndexOf throw.
            int result = System.Array.IndexOf(OrderedPlayersGuids, GUID);
            if (result < 0) { D.CoreError("GUID is less than 0!"); }
            return result;
        }

        public override void CopyState(SyncState s)
        {
            // The base copies PlayerIndex and OrderedPlayersGuids. The rest are copied here, with
            // arrays shared by reference.
            base.CopyState(s);
            // The cast throws unless s is a BaseClientState.
            BaseClientState state = (BaseClientState)s;
            UIState = state.UIState;
            MustPressReady = state.MustPressReady;
            GenericTimerEnabled = state.GenericTimerEnabled;
            GenericTimerCooldown = state.GenericTimerCooldown;
            ActionButtonInteractable = state.ActionButtonInteractable;
            ActionButtonDoAttract = state.ActionButtonDoAttract;
            ActionLauncherInteractable = state.ActionLauncherInteractable;
            GyroInputEnabled = state.GyroInputEnabled;
            PlayerDataPanelEnabled = state.PlayerDataPanelEnabled;
            PointEarnedInRound = state.PointEarnedInRound;
            CoinsCount = state.CoinsCount;
            CrownsCount = state.CrownsCount;
            IsTutorial = state.IsTutorial;
            AvatarSelectionValid = state.AvatarSelectionValid;
            SwipeEnabledDirections = state.SwipeEnabledDirections;
            IngamePlayerGUIDs = state.IngamePlayerGUIDs;
            AlivePlayerGUIDs = state.AlivePlayerGUIDs;
            SabotagesDisabled = state.SabotagesDisabled;
            SabotageCooldown = state.SabotageCooldown;
            HasCustomized = state.HasCustomized;
            IsFullState = state.IsFullState;
            ClaimedAvatars = state.ClaimedAvatars;
        }

        public override bool IsEqual(SyncState s)
        {
            BaseClientState state = (BaseClientState)s;
            bool equal = (UIState == state.UIState) &&
                MustPressReady == state.MustPressReady &&
                GenericTimerEnabled == state.GenericTimerEnabled &&
                GenericTimerCooldown == state.GenericTimerCooldown &&
                ActionButtonInteractable == state.ActionButtonInteractable &&
                ActionButtonDoAttract == state.ActionButtonDoAttract &&
                ActionLauncherInteractable == state.ActionLauncherInteractable &&
                GyroInputEnabled == state.GyroInputEnabled &&
                PlayerDataPanelEnabled == state.PlayerDataPanelEnabled &&
                PointEarnedInRound == state.PointEarnedInRound &&
                CoinsCount == state.CoinsCount &&
                CrownsCount == state.CrownsCount &&
                IsTutorial == state.IsTutorial &&
                AvatarSelectionValid == state.AvatarSelectionValid &&
                SwipeEnabledDirections == state.SwipeEnabledDirections &&
                SabotagesDisabled == state.SabotagesDisabled &&
                SabotageCooldown == state.SabotageCooldown &&
                HasCustomized == state.HasCustomized &&
                IsFullState == state.IsFullState;

            // Arrays are compared only when both are non-null, so a null array on either side
            // doesn't make the states differ.
            if (equal && ClaimedAvatars != null && state.ClaimedAvatars != null)
                equal &= ClaimedAvatars.SequenceEqual(state.ClaimedAvatars);

            if (equal && IngamePlayerGUIDs != null && state.IngamePlayerGUIDs != null)
                equal &= IngamePlayerGUIDs.SequenceEqual(state.IngamePlayerGUIDs);

            if (equal && AlivePlayerGUIDs != null && state.AlivePlayerGUIDs != null)
                equal &= AlivePlayerGUIDs.SequenceEqual(state.AlivePlayerGUIDs);

            // The base check for PlayerIndex and the ordered guids runs last, only once the local
            // fields have matched.
            return (equal && base.IsEqual(s));
        }

        public override void Serialize(NetworkWriter writer)
        {
            // Defers to the base, which already writes the properties declared here because it
            // reflects over the runtime type.
            base.Serialize(writer);
        }

        public override void Deserialize(NetworkReader reader)
        {
            base.Deserialize(reader);
        }
    }
}
