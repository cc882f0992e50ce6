/*
 * Lists boost kinds as explicit byte values with gaps between groups, so every value must stay
 * within 0 to 255 and the numbers themselves carry meaning.
 */
namespace Frantics.Boosts
{
    /// <summary>
    /// Because the values are explicit and non-contiguous, casting an unlisted byte such as 20
    /// yields an unnamed BoostType for which Enum.IsDefined returns false, so code converting raw
    /// bytes should check for that.
    /// </summary>
    public enum BoostType : byte
    {
        /// <summary>
        /// Default value
        /// </summary>
        CoinMagnet = 0,
        Anvil = 1,
        FuseCutter = 2,
        QuickParachute = 3,
        DoubleScore = 4,
        Crown = 5,
        DoubleCrown = 6,
        DynamiteMagnet = 7,
        Kings_BaseballBat_FinalGame = 8,
        Dynamite = 9,
        TinFoilHat = 10,
        SpeedUp = 11,
        Moonshine = 12,
        ShrinkRay = 13,
        BottleRocket = 14,
        PowerStomp = 15,
        LargeStomp = 16,
        GoalKeeper = 17,
        Jog_Dash_FinalGame = 18,
        Hot_TractorWheel_FinalGame = 19,
        HoverChair = 21,
        SpringChair = 22,
        SpeedSkates = 23,
        Lock_PlaceBomb_FinalGame = 30,
        Heavy_StompSkates_FinalGame = 31,
        Psycho_Lance_FinalGame = 32,
        Flap_Jetpack_FinalGame = 33,
        Trappy_Mine_FinalGame = 34,
        Chu_Dynamite_FinalGame = 36,
        BouncyBall_Ball_FinalGame = 37,
        Rocket_Finger_FinalGame = 38,
        Chair_Chair_FinalGame = 39,
        Bike_Gun_FinalGame = 40,
        Ice_FreezeRay_FinalGame = 41,
        Crown_1_FinalGame = 42,
        Crown_2_FinalGame = 43,
        Crown_3_FinalGame = 44,
        HeatSeekingTarget = 100,
        Banana = 120,
        SpeedUnicycle = 130,
        ExtraDonutBomb = 131,
        SuperLance = 132,
        Earthquake = 140,
        FuseCutter_Chu = 200,
        FuseCutter_Chair = 201,
        FuseCutter_Psycho = 202,
        /// <summary>
        /// Frozen and Undefined take the two highest byte values, keeping them apart from every
        /// regular boost number.
        /// </summary>
        Frozen = 254,
        Undefined = 255 // 0xFF
    }
}
