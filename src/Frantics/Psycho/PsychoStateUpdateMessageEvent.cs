namespace Frantics.Psycho
{
	/// <summary>
	/// Network event raised when a PsychoClientState update arrives for this level; registered in
	/// PsychoNetworking.
	/// </summary>
	public class PsychoStateUpdateMessageEvent : NetworkEvent<PsychoClientState>
	{
	}
}
