using UnityEngine.Networking;
using Frantics.UIClient;

namespace Frantics.Psycho
{
	/// <summary>
	/// Per-player phone state synced from the server; adds how many explosive donuts sit on the
	/// player's lance.
	/// </summary>
	public class PsychoClientState : BaseClientState
	{
		public PsychoClientState() : base()
		{
			ExplosiveDonutCount = 0;
		}

		public int ExplosiveDonutCount { get; set; }

		public override void CopyState(SyncState s)
		{
			base.CopyState(s);
			PsychoClientState state = (PsychoClientState)s;
			ExplosiveDonutCount = state.ExplosiveDonutCount;
		}

		public override bool IsEqual(SyncState s)
		{
			PsychoClientState state = (PsychoClientState)s;
			return ExplosiveDonutCount == state.ExplosiveDonutCount && base.IsEqual(s);
		}

		/// <summary>
		/// Only base fields are read and written here; the count travels with the public
		/// properties that the base serializer sends.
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
