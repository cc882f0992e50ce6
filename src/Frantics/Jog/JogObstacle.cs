/*
 * Event payloads for obstacles: HitAnObstacle carries an obstacle, splat prefab, offset and player
 * id; DragonDoorFailed is raised by JogDragonDoor.
 */
using Frantics.Common;
using GalvoNor;
using UnityEngine;

namespace Frantics.Jog
{
    public class HitAnObstacle : KNBaseEvent
    {
        public GameObject Obstacle;
        public GameObject SplatPrefab;
        public Vector3 Offset;
        public bool UsePlayerPosition;
        public int PlayerId;
    }

    public class DragonDoorFailed : KNBaseEvent
    {        
        public GameObject Obstacle;
        public int[] ObstacleLanes;
        public GameObject SplatPrefab;
    }
}
