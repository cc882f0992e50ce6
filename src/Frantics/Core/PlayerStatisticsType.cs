/*
 * Per-player statistic kinds; after the explicit 0 and 1, the rest count upward implicitly, so
 * SABOTAGING_COUNT is 2 and INTERACTIONS_COUNT is 7.
 */
using Frantics;
using Frantics.Core;

using Frantics.Bike;


namespace Frantics.Core
{
    public enum PlayerStatisticsType
    {
        GAME_SPECIFIC_FAVORITE_VALUE = 0,
        GAME_SPECIFIC_SECRET_VALUE = 1,
        SABOTAGING_COUNT,
        GOT_SABOTAGED_COUNT,
        COINS_COLLECTED_COUNT,
        DIED_COUNT,
        POINT_COUNT,
        INTERACTIONS_COUNT
    }
}
