namespace LansaRex.Trophies
{
	/// <summary>
	/// The game's trophies, by their id in the platform's trophy list. The numbered ones are the
	/// list's test entries (TestTrophies); the named ones are unlocked by the minigames.
	/// </summary>
	public enum TrophiesType
	{
		_3 = 3,
		_4 = 4,
		_7 = 7,

		MOONSHINED_THREE_TIMES,
		HUMAN_BALANCE,
		MASTER_BOMBER,
		MONKEY_BIKE_FINISH_A_CIRCLE,
		prison_holders,
		FRANTICSTROPHY_WORLDRECORD,
		IT_WAS_CRACKERS,
		FLAP_ROOKIE,
		CHALLENGE_CHUTOOBOMB,
		KingsOfFrantics,
		TwistingTerror,
		DESIGNER,
		CHAIRS_COMPLETED_ROUND_WITH_SCORE_FOR_EVERYONE,
		HEAVY_KILLOPPONENT,
	}
}
