/*
 * Bike client state that adds no data of its own: it serializes only the base fields and starts
 * with the action button interactable.
 */
using Frantics.Core;
using Frantics.UIClient;
using UnityEngine.Networking;

namespace Frantics.Bike
{
	public class BikeClientState : BaseClientState
	{
		public BikeClientState():base()
		{
			ActionButtonInteractable = true;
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
