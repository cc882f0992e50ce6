// Stand-in for the engine's Random (UnityEngine): a xorshift128 generator seeded as the engine seeds it, so a run with
// the same seed draws the same numbers. Starts from seed 0 unless InitState is called.
using System;

namespace UnityEngine
{
    public static class Random
    {
        struct State
        {
            public uint s0;
            public uint s1;
            public uint s2;
            public uint s3;
        }

        static readonly object s_Lock = new object();
        /// <summary>
        /// Every run here starts from seed 0, so the same numbers come each run unless InitState is
        /// called. Unity instead seeds its generator with a different value at startup.
        /// </summary>
        static State s_State = Seeded(0);
        static int s_Seed;

        static State Seeded(int seed)
        {
            State st;
            st.s0 = (uint)seed;
            st.s1 = st.s0 * 1812433253u + 1u;
            st.s2 = st.s1 * 1812433253u + 1u;
            st.s3 = st.s2 * 1812433253u + 1u;
            return st;
        }

        public static void InitState(int seed)
        {
            lock (s_Lock)
            {
                s_Seed = seed;
                s_State = Seeded(seed);
            }
        }

        public static int seed
        {
            get { return s_Seed; }
            set { InitState(value); }
        }

        static uint NextUInt()
        {
            // The lock lets any thread draw numbers in this stub, while Unity throws when its
            // Random is used off the main thread.
            lock (s_Lock)
            {
                uint t = s_State.s0;
                t ^= t << 11;
                t ^= t >> 8;
                s_State.s0 = s_State.s1;
                s_State.s1 = s_State.s2;
                s_State.s2 = s_State.s3;
                s_State.s3 = s_State.s3 ^ (s_State.s3 >> 19) ^ t;
                return s_State.s3;
            }
        }

        /// <summary>A float in [0, 1], both ends included.</summary>
        static float NextFloat() { return (NextUInt() & 0x7FFFFFu) / 8388607f; }

        public static float value { get { return NextFloat(); } }

        /// <summary>Inclusive of both ends.</summary>
        public static float Range(float minInclusive, float maxInclusive)
        {
            float t = NextFloat();
            return minInclusive + (maxInclusive - minInclusive) * t;
        }

        /// <summary>The max is excluded; with max below min the range runs the other way, as in the engine.</summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive)
            {
                return (int)(minInclusive + (long)(NextUInt() % (uint)((long)maxExclusive - minInclusive)));
            }
            if (minInclusive > maxExclusive)
            {
                return (int)(minInclusive - (long)(NextUInt() % (uint)((long)minInclusive - maxExclusive)));
            }
            return minInclusive;
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f);
                float a = Range(0f, 2f * Mathf.PI);
                float r = Mathf.Sqrt(1f - z * z);
                return new Vector3(r * Mathf.Cos(a), r * Mathf.Sin(a), z);
            }
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 dir = onUnitSphere;
                float radius = (float)Math.Pow(NextFloat(), 1.0 / 3.0);
                return dir * radius;
            }
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                float a = Range(0f, 2f * Mathf.PI);
                float radius = Mathf.Sqrt(NextFloat());
                return new Vector2(radius * Mathf.Cos(a), radius * Mathf.Sin(a));
            }
        }

        /// <summary>A uniformly distributed rotation.</summary>
        public static Quaternion rotation
        {
            get
            {
                float u1 = NextFloat(), u2 = NextFloat(), u3 = NextFloat();
                float a = Mathf.Sqrt(1f - u1), b = Mathf.Sqrt(u1);
                float t2 = 2f * Mathf.PI * u2, t3 = 2f * Mathf.PI * u3;
                return Quaternion.Normalize(new Quaternion(a * Mathf.Sin(t2), a * Mathf.Cos(t2), b * Mathf.Sin(t3), b * Mathf.Cos(t3)));
            }
        }

        public static Color ColorHSV() { return ColorHSV(0f, 1f, 0f, 1f, 0f, 1f, 1f, 1f); }
        public static Color ColorHSV(float hueMin, float hueMax) { return ColorHSV(hueMin, hueMax, 0f, 1f, 0f, 1f, 1f, 1f); }
        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax)
        {
            return ColorHSV(hueMin, hueMax, saturationMin, saturationMax, 0f, 1f, 1f, 1f);
        }
        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax)
        {
            return ColorHSV(hueMin, hueMax, saturationMin, saturationMax, valueMin, valueMax, 1f, 1f);
        }
        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax, float alphaMin, float alphaMax)
        {
            float h = Mathf.Lerp(hueMin, hueMax, value);
            float s = Mathf.Lerp(saturationMin, saturationMax, value);
            float v = Mathf.Lerp(valueMin, valueMax, value);
            Color result = Color.HSVToRGB(h, s, v, true);
            result.a = Mathf.Lerp(alphaMin, alphaMax, value);
            return result;
        }
    }
}
