/*
 * Client-side synchronized state for the Hot level. It extends the base client state with a turn
 * flag, gift and owned-part strings, part and race positions, and progress-button settings.
 * CopyState and IsEqual cast their argument to HotClientState, so they require that type, and both
 * handle every added field. Serialize and Deserialize only call the base, adding nothing of their
 * own to the stream.
 */
using UnityEngine;
using UnityEngine.Networking;
using Frantics.UIClient;

namespace Frantics.Hot
{
    public class HotClientState : BaseClientState
    {
        /// <summary>
        /// byte.MaxValue means no part or race position yet, and -1 means no progress-button
        /// duration.
        /// </summary>
        public HotClientState() : base()
        {
            this.IsPlayersTurn = false;
            this.CurrentGiftPartString = string.Empty;
            this.PartsOwnedString = string.Empty;
            this.CurrentPartPosition = byte.MaxValue;
            this.CurrentRacePosition = byte.MaxValue;
            this.UseProgressButton = false;
            this.ProgressButtonDuration = -1.0f;
            this.DoRefreshProgressButton = false;
        }

        #region Accessors

        public bool IsPlayersTurn { get; set; }

        public string CurrentGiftPartString { get; set; }
        public string PartsOwnedString { get; set; }

        public byte CurrentPartPosition { get; set; }

        public byte CurrentRacePosition { get; set; }

        public bool UseProgressButton { get; set; }

        public float ProgressButtonDuration { get; set; }

        public bool DoRefreshProgressButton { get; set; }

        #endregion

        /// <summary>
        /// Copies the base fields first, then each Hot field. The strings are assigned by
        /// reference, which is harmless because strings are immutable.
        /// </summary>
        public override void CopyState(SyncState s)
        {
            base.CopyState(s);
            HotClientState state = (HotClientState)s;
            this.IsPlayersTurn = state.IsPlayersTurn;
            this.CurrentGiftPartString = state.CurrentGiftPartString;
            this.PartsOwnedString = state.PartsOwnedString;
            this.CurrentPartPosition = state.CurrentPartPosition;
            this.CurrentRacePosition = state.CurrentRacePosition;
            this.UseProgressButton = state.UseProgressButton;
            this.ProgressButtonDuration = state.ProgressButtonDuration;
            this.DoRefreshProgressButton = state.DoRefreshProgressButton;
        }

        public override bool IsEqual(SyncState s)
        {
            HotClientState state = (HotClientState)s;
            // Every scalar field must match, and the float duration is compared exactly.
            bool equals = this.IsPlayersTurn == state.IsPlayersTurn
                && this.CurrentPartPosition == state.CurrentPartPosition
                && this.CurrentRacePosition == state.CurrentRacePosition
                && this.UseProgressButton == state.UseProgressButton
                && this.ProgressButtonDuration == state.ProgressButtonDuration
                && this.DoRefreshProgressButton == state.DoRefreshProgressButton;
            // Each string is compared only when both sides are non-null, so a null on either side
            // counts as equal to any value. An empty string and a non-empty string still differ.
            if (equals && this.CurrentGiftPartString != null && state.CurrentGiftPartString != null)
            {
                equals &= this.CurrentGiftPartString.Equals(state.CurrentGiftPartString);
            }
            if (equals && this.PartsOwnedString != null && state.PartsOwnedString != null)
            {
                equals &= this.PartsOwnedString.Equals(state.PartsOwnedString);
            }
            // The base comparison runs last, and only when the Hot fields already match.
            return equals && base.IsEqual(s);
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
