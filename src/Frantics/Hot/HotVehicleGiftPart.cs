namespace Frantics.Hot
{
	/// <summary>
	/// Hot vehicle part with position.
	/// </summary>
	public class HotVehicleGiftPart
	{
		/// <summary>
		/// Pairs a gifted vehicle part with the position it mounts to.
		/// </summary>
		public IHotVehiclePart Part;
		public HotVehiclePartPosition Position;
	}
}
