/*
 * Inspector-assigned prefab references for the heavy game's server side: the ball, a practice ball
 * and three stomp variants.
 */
using UnityEngine;

namespace Frantics.Heavy
{
    public class HeavyServerSpecificAssets : Frantics.Core.ServerSpecificAssets
    {
        [Header("Ball")]
        public HeavyBall BallPrefab;
        public GameObject PracticeBallPrefab;
        [Header("Stomping")]
        public HeavyStomp DefaultStompPrefab;
        public HeavyStomp PowerStompPrefab;
        public HeavyStomp LongRangeStompPrefab;
    }
}
