/*
 * Auction results, where each array lines up entry by entry with PlayerWinnersIndex.
 */
namespace Frantics.Final
{
	public class Final_GameplayResultEvent : GameplayResultEvent
	{
		public int[] WinnersBid;
		public int[] WinnersStand;
		public bool[] GotItemDueToWinningBid;
	}
}
