/*
 * Tags an assemble part prefab with its part type and subtype, and reports the grab point's local
 * offset, or zero with a warning when no grab point is assigned.
 */
using GalvoNor;
using UnityEngine;

namespace Frantics.Rocket
{
    public class RocketAssemblePart : BaseGameObject
    {
        public RocketPartType PartType;
        public int SubType;
        public Transform GrabPosition;

        public Vector3 GetGrabOffset()
        {
            if (!GrabPosition)
            {
                D.GameWarning($"GrabPosition on prefab {gameObject} missing!!!");
                return Vector3.zero;
            }
            return GrabPosition.localPosition;
        }
    }
}
