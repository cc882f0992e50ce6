/*
 * Picks a random point along a Dreamteck spline, pushes it sideways to the spline's right by a
 * random distance between the two radii, adds a fixed world offset, and faces it along the spline;
 * both overloads share this logic and Reset does nothing.
 */
using UnityEngine;
using Dreamteck.Splines;

namespace Frantics.Spawners
{
    public class SpawnRandomOnSpline : SpawnManager
    {
        [SerializeField]
        private float m_MinSpawnRadius = 0;

        [SerializeField]
        private float m_MaxSpawnRadius = 10;

        [SerializeField]
        private Vector3 m_Offset;

        public SplineComputer Spline;

        public override Transform GetNextSpawnPoint()
        {

            GameObject go = new GameObject();
            Transform t = go.transform;

            float dist = Random.value;
            SplineResult result = Spline.Evaluate(dist);

            float radius = Random.value;
            // Random.value in [0,1] scales the sideways distance between the radii; e.g. min 2,
            // max 10 and a draw of 0.25 give 2 + 0.25*8 = 4 units along result.right.
            t.position = result.position + result.right * (m_MinSpawnRadius + radius * (m_MaxSpawnRadius - m_MinSpawnRadius));
            t.forward = result.direction;
            t.position += m_Offset;

            Destroy(go);

            return t;
        }

        public override Transform GetNextSpawnPoint(int index)
        {
            return GetNextSpawnPoint();
        }

        public override void Reset() { }
    }
}
