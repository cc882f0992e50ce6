/*
 * A boost item that always reports its type as SuperLance.
 */
namespace Frantics.Boosts
{
	public class PsychoSuperLanceBoostItem : BoostItem
	{
		public override BoostType ItemType
		{
			get { return BoostType.SuperLance; }
		}
	}
}
