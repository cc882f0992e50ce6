/*
 * Holds the synced client state for Chu. It adds a pull duration and a bomb-icon flag to the base
 * state, and extends the base copy and equality checks to cover them. Serialization is left
 * entirely to the base class.
 */
using GalvoNor.Audio;
using UnityEngine.Networking;
using Frantics.UIClient;

namespace Frantics.Chu
{
	public class ChuClientState : BaseClientState
	{
		public enum EClientUIState : byte
		{
			/// <summary>
			/// Values start at 22 and each following member counts up by one, ending with
			/// BUTTON_STATE at 27.
			/// </summary>
			CUSTOM_STATE = 22,
			TUMBLING_STATE,		// [23]
			BOMB_STATE,			// [24]
			PULLED_STATE,		// [25]
			DEAD_STATE,         // [26]
			BUTTON_STATE        // [27]
		}

		public float PullDuration { get; set; }
		public bool ShowBombIcon { get; set; }

		public ChuClientState()
		{
			PullDuration = 1f;
			ShowBombIcon = false;
		}

		public override void CopyState(SyncState s)
		{
			base.CopyState(s);
			// The cast throws InvalidCastException if s is not a ChuClientState.
			ChuClientState state = (ChuClientState)s;
			PullDuration = state.PullDuration;
			ShowBombIcon = state.ShowBombIcon;
		}

		public override bool IsEqual(SyncState s)
		{
			ChuClientState state = (ChuClientState)s;
			// Floats are compared exactly, so any change to PullDuration counts as a difference.
			bool result = (PullDuration == state.PullDuration) && (ShowBombIcon == state.ShowBombIcon);
			return result && base.IsEqual(s);
		}

		/// <summary>
		/// PullDuration and ShowBombIcon go over the network with the other public properties
		/// (SyncState's serialization).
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
