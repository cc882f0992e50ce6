// Stand-in for Dreamteck Splines' SplineComputer (Dreamteck.Splines): a Catmull-Rom spline through control points
// kept in the component's local space. Percent 0..1 is spread evenly over the segments between points.
using System;
using UnityEngine;

namespace Dreamteck.Splines
{
    /// <summary>
    /// Only Catmull-Rom curves are evaluated here, while the real SplineComputer also offers
    /// Bezier, B-spline and linear spline types chosen through its type property.
    /// </summary>
    public class SplineComputer : MonoBehaviour
    {
        const int ProjectSamplesPerSegment = 16;
        const int ProjectRefineSteps = 20;

        [SerializeField]
        SplinePoint[] m_Points = new SplinePoint[0];

        [SerializeField]
        bool m_Closed;

        /// <summary>True when the last point joins back to the first.</summary>
        public bool isClosed
        {
            get { return m_Closed; }
        }

        /// <summary>Joins the last point back to the first.</summary>
        public void Close()
        {
            m_Closed = true;
        }

        /// <summary>The sample at <paramref name="percent"/> (0..1) of the spline.</summary>
        public SplineResult Evaluate(double percent)
        {
            Vector3 localPosition = EvaluateLocal(percent, out Vector3 localTangent);
            Vector3 direction = transform.TransformDirection(localTangent);
            // The normal is always the component's up axis, and the direction falls back to its
            // forward axis on a zero tangent, whereas Dreamteck's SplineComputer interpolates the
            // normals stored on its spline points.
            return new SplineResult
            {
                position = transform.TransformPoint(localPosition),
                direction = direction.sqrMagnitude > 0f ? direction.normalized : transform.forward,
                normal = transform.up
            };
        }

        /// <summary>The world position at <paramref name="percent"/> (0..1) of the spline.</summary>
        public Vector3 EvaluatePosition(double percent)
        {
            return transform.TransformPoint(EvaluateLocal(percent, out Vector3 tangent));
        }

        /// <summary>The percent (0..1) of the spline point nearest to the world <paramref name="point"/>.</summary>
        public double Project(Vector3 point)
        {
            int segments = SegmentCount;
            if (segments == 0)
            {
                return 0.0;
            }
            Vector3 localPoint = transform.InverseTransformPoint(point);
            int samples = segments * ProjectSamplesPerSegment;
            double step = 1.0 / samples;
            double best = 0.0;
            float bestDistance = float.MaxValue;
            for (int i = 0; i <= samples; i++)
            {
                double percent = i * step;
                float distance = (EvaluateLocal(percent, out Vector3 tangent) - localPoint).sqrMagnitude;
                if (distance < bestDistance)
                {
                    bestDistance = distance;
                    best = percent;
                }
            }
            // Narrow down around the best sample.
            double low = Math.Max(0.0, best - step);
            double high = Math.Min(1.0, best + step);
            for (int i = 0; i < ProjectRefineSteps; i++)
            {
                double a = low + (high - low) / 3.0;
                double b = high - (high - low) / 3.0;
                float distanceA = (EvaluateLocal(a, out Vector3 tangentA) - localPoint).sqrMagnitude;
                float distanceB = (EvaluateLocal(b, out Vector3 tangentB) - localPoint).sqrMagnitude;
                if (distanceA < distanceB)
                {
                    high = b;
                }
                else
                {
                    low = a;
                }
            }
            return (low + high) * 0.5;
        }

        int SegmentCount
        {
            get
            {
                if (m_Points.Length < 2)
                {
                    return 0;
                }
                return m_Closed ? m_Points.Length : m_Points.Length - 1;
            }
        }

        Vector3 PointAt(int index)
        {
            int count = m_Points.Length;
            if (m_Closed)
            {
                return m_Points[((index % count) + count) % count].position;
            }
            return m_Points[Mathf.Clamp(index, 0, count - 1)].position;
        }

        Vector3 EvaluateLocal(double percent, out Vector3 tangent)
        {
            tangent = Vector3.forward;
            if (m_Points.Length == 0)
            {
                return Vector3.zero;
            }
            int segments = SegmentCount;
            if (segments == 0)
            {
                return m_Points[0].position;
            }
            percent = Math.Max(0.0, Math.Min(1.0, percent));
            double scaled = percent * segments;
            int segment = Math.Min((int)Math.Floor(scaled), segments - 1);
            float t = (float)(scaled - segment);
            Vector3 p0 = PointAt(segment - 1);
            Vector3 p1 = PointAt(segment);
            Vector3 p2 = PointAt(segment + 1);
            Vector3 p3 = PointAt(segment + 2);
            float t2 = t * t;
            float t3 = t2 * t;
            tangent = 0.5f * ((p2 - p0) + 2f * (2f * p0 - 5f * p1 + 4f * p2 - p3) * t + 3f * (-p0 + 3f * p1 - 3f * p2 + p3) * t2);
            if (tangent.sqrMagnitude <= 0f)
            {
                tangent = p2 - p1;
            }
            return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (-p0 + 3f * p1 - 3f * p2 + p3) * t3);
        }
    }
}
