// Stand-in for Dreamteck Splines' SplinePoint (Dreamteck.Splines): one control point of a spline (for the scene builder).
using UnityEngine;

namespace Dreamteck.Splines
{
    public struct SplinePoint
    {
        /// <summary>Position in the spline object's local space.</summary>
        public Vector3 position;

        public SplinePoint(Vector3 position)
        {
            this.position = position;
        }
    }
}
