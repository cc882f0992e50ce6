// Stand-in for the engine's AnimationCurve and Keyframe (UnityEngine): keys with tangents, evaluated by Hermite interpolation
// as the engine does; outside the keys the curve holds its first/last value. Its state is its fields, so in JSON:
// {"m_Curve":[{"m_Time":0,"m_Value":1,"m_InTangent":0,"m_OutTangent":0}, ...]}.
using System;
using Newtonsoft.Json;

namespace UnityEngine
{
    [Serializable]
    [JsonObject(MemberSerialization.Fields)]
    public struct Keyframe
    {
        /// <summary>
        /// Unity's Keyframe also carries weightedMode, inWeight and outWeight; this stub has no
        /// weights, so Evaluate always uses plain Hermite tangents where Unity can use weighted
        /// ones.
        /// </summary>
        float m_Time;
        float m_Value;
        float m_InTangent;
        float m_OutTangent;

        public Keyframe(float time, float value)
        {
            m_Time = time;
            m_Value = value;
            m_InTangent = 0;
            m_OutTangent = 0;
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            m_Time = time;
            m_Value = value;
            m_InTangent = inTangent;
            m_OutTangent = outTangent;
        }

        public float time { get { return m_Time; } set { m_Time = value; } }
        public float value { get { return m_Value; } set { m_Value = value; } }
        public float inTangent { get { return m_InTangent; } set { m_InTangent = value; } }
        public float outTangent { get { return m_OutTangent; } set { m_OutTangent = value; } }
    }

    [Serializable]
    [JsonObject(MemberSerialization.Fields)]
    public class AnimationCurve
    {
        /// <summary>
        /// Unity's AnimationCurve also has preWrapMode, postWrapMode, AddKey, MoveKey, RemoveKey
        /// and SmoothTangents; none exist here, so keys change only through the constructor or the
        /// keys setter.
        /// </summary>
        Keyframe[] m_Curve = new Keyframe[0];

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public AnimationCurve()
        {
        }

        /// <summary>A copy of the keys, sorted by time (setting replaces them all).</summary>
        public Keyframe[] keys
        {
            get { return (Keyframe[])Curve.Clone(); }
            set
            {
                Keyframe[] copy = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
                Array.Sort(copy, (a, b) => a.time.CompareTo(b.time));
                m_Curve = copy;
            }
        }

        public int length { get { return Curve.Length; } }

        public Keyframe this[int index] { get { return Curve[index]; } }

        Keyframe[] Curve { get { return m_Curve ?? (m_Curve = new Keyframe[0]); } }

        public float Evaluate(float time)
        {
            Keyframe[] curve = Curve;
            int count = curve.Length;
            if (count == 0) return 0f;
            if (count == 1 || time <= curve[0].time) return curve[0].value;
            if (time >= curve[count - 1].time) return curve[count - 1].value;

            int hi = 1;
            while (hi < count - 1 && curve[hi].time < time) hi++;
            Keyframe lhs = curve[hi - 1];
            Keyframe rhs = curve[hi];

            float dx = rhs.time - lhs.time;
            if (dx <= 0f) return rhs.value;
            float m1 = lhs.outTangent;
            float m2 = rhs.inTangent;
            if (float.IsInfinity(m1) || float.IsInfinity(m2)) return lhs.value;

            float t = (time - lhs.time) / dx;
            float t2 = t * t;
            float t3 = t2 * t;
            float h00 = 2f * t3 - 3f * t2 + 1f;
            float h10 = t3 - 2f * t2 + t;
            float h01 = -2f * t3 + 3f * t2;
            float h11 = t3 - t2;
            return h00 * lhs.value + h10 * dx * m1 + h01 * rhs.value + h11 * dx * m2;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd)
            {
                return new AnimationCurve(new Keyframe(timeStart, valueStart));
            }
            float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0.0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0.0f));
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd)
            {
                return new AnimationCurve(new Keyframe(timeStart, valueStart));
            }
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0.0f, 0.0f), new Keyframe(timeEnd, valueEnd, 0.0f, 0.0f));
        }
    }
}
