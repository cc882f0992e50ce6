/*
 * Client state for Flap that adds a respawn UI state id and starts with the action launcher not
 * interactable. Serialization stays entirely with the base.
 */
using Frantics.UIClient;
using UnityEngine;
using UnityEngine.Networking;

namespace Frantics.Flap
{
	public class FlapClientState : BaseClientState
	{
		public enum EClientUIState : byte
		{
			RESPAWN_STATE = 22
		}

		public FlapClientState() : base()
		{
			ActionLauncherInteractable = false;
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
