/*
 * Holds the rocket game's per-client sync state on top of the base client state: whose turn it is,
 * the current part string with its position byte, and the race position. CopyState and IsEqual
 * extend the base versions with these four values. Both cast the argument to RocketClientState, so
 * any other SyncState type makes the cast throw.
 */
using Frantics.UIClient;
using System;
using UnityEngine.Networking;

namespace Frantics.Rocket
{
    public class RocketClientState : BaseClientState
    {
        public RocketClientState()
        {
            IsPlayersTurn = false;
            CurrentPartString = string.Empty;
            // 255 is the byte maximum. RocketClientUI shows its not-finished text for any race
            // position above 4, so that is what this starting value shows.
            CurrentPartPosition = 255;
            CurrentRacePosition = 255;
        }
        public bool IsPlayersTurn { get; set; }
        public string CurrentPartString { get; set; }
        public byte CurrentPartPosition { get; set; }

        public byte CurrentRacePosition { get; set; }

        public override void CopyState(SyncState s)
        {
            base.CopyState(s);

            RocketClientState old = (RocketClientState)s;
            IsPlayersTurn = old.IsPlayersTurn;
            CurrentPartString = old.CurrentPartString;
            CurrentPartPosition = old.CurrentPartPosition;
            CurrentRacePosition = old.CurrentRacePosition;
        }
        public override bool IsEqual(SyncState s)
        {
            RocketClientState old = (RocketClientState)s;
            bool isEqual = this.IsPlayersTurn == old.IsPlayersTurn
                && this.CurrentPartPosition == old.CurrentPartPosition
                && this.CurrentRacePosition == old.CurrentRacePosition;
            // The part string only counts when both sides are non-null. A null on either side
            // leaves equality to the other fields and the base state.
            if (isEqual && this.CurrentPartString != null && old.CurrentPartString != null)
            {
                isEqual &= this.CurrentPartString.Equals(old.CurrentPartString);
            }
            return isEqual && base.IsEqual(s);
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
