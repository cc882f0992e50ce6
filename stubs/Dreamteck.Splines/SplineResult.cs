// Stand-in for Dreamteck Splines' SplineResult (Dreamteck.Splines): a sample of a spline at a percent.
using UnityEngine;

namespace Dreamteck.Splines
{
    public class SplineResult
    {
        /// <summary>World position.</summary>
        public Vector3 position;
        /// <summary>World direction of travel (unit length).</summary>
        public Vector3 direction;
        /// <summary>World up of the sample (the spline object's up).</summary>
        public Vector3 normal;

        /// <summary>World right of the direction, across the up.</summary>
        public Vector3 right
        {
            get { return Vector3.Cross(normal, direction).normalized; }
        }
    }
}
