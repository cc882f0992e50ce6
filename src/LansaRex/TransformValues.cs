/*
 * A named snapshot of a position, rotation and scale.
 */
using UnityEngine;
namespace LansaRex
{
    public struct TransformValues
    {
        public string Name;
        public Vector3 Position;
        public Quaternion Rotation;
        public Vector3 Scale;
    }
}
