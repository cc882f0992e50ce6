/*
 * Client sync state for Cust that adds two flags to the base state and folds them into copying and
 * comparing.
 */
using Frantics.UIClient;
using UnityEngine.Networking;

namespace Frantics.Cust
{
    public class CustClientState : BaseClientState
    {
        public bool ShakingDisabled { get; set; }
        public bool ShowAcceptButton { get; set; }

        public CustClientState()
        {
            PlayerDataPanelEnabled = false;

            ShakingDisabled = false;
            ShowAcceptButton = false;
        }

        public override void CopyState(SyncState s)
        {
            base.CopyState(s);
            // Casts directly, so passing a state of another type throws an InvalidCastException.
            var currentState = (CustClientState)s;

            ShakingDisabled = currentState.ShakingDisabled;
            ShowAcceptButton = currentState.ShowAcceptButton;
        }
        public override bool IsEqual(SyncState s)
        {
            var currentState = (CustClientState)s;
            var same = ShakingDisabled == currentState.ShakingDisabled &&
                ShowAcceptButton == currentState.ShowAcceptButton;

            // States count as equal only if both Cust flags and all base fields match.
            return same && base.IsEqual(s);
        }
        /// <summary>
        /// The base's serialization carries every public property, ShakingDisabled and
        /// ShowAcceptButton among them.
        /// </summary>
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
