// Stand-in for the engine's Mathf (UnityEngine): the float helpers, computed as the engine does.
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        /// <summary>
        /// Unity's Mathf also has Tan, Asin, Exp, Ceil, InverseLerp, SmoothStep and
        /// NegativeInfinity; this stub defines none of them.
        /// </summary>
        public const float PI = (float)Math.PI;
        public const float Infinity = float.PositiveInfinity;
        public const float Deg2Rad = PI * 2f / 360f;
        public const float Rad2Deg = 1f / Deg2Rad;
        /// <summary>
        /// The stub always uses float.Epsilon, while Unity uses it only where denormals are kept
        /// and switches to the smallest normal float on platforms that flush denormals to zero;
        /// Approximately below inherits that value.
        /// </summary>
        public static readonly float Epsilon = float.Epsilon;

        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Cos(float f) { return (float)Math.Cos(f); }
        public static float Acos(float f) { return (float)Math.Acos(f); }
        public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
        public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
        public static float Abs(float f) { return Math.Abs(f); }
        public static int Abs(int value) { return Math.Abs(value); }
        public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
        public static float Log(float f, float p) { return (float)Math.Log(f, p); }
        public static float Log(float f) { return (float)Math.Log(f); }
        public static float Log10(float f) { return (float)Math.Log10(f); }
        public static float Floor(float f) { return (float)Math.Floor(f); }
        public static float Round(float f) { return (float)Math.Round(f); }
        public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
        public static int FloorToInt(float f) { return (int)Math.Floor(f); }
        public static int RoundToInt(float f) { return (int)Math.Round(f); }
        public static float Sign(float f) { return f >= 0f ? 1f : -1f; }

        public static float Min(float a, float b) { return a < b ? a : b; }
        public static float Min(params float[] values)
        {
            int len = values.Length;
            if (len == 0) return 0;
            float m = values[0];
            for (int i = 1; i < len; i++) if (values[i] < m) m = values[i];
            return m;
        }
        public static int Min(int a, int b) { return a < b ? a : b; }
        public static int Min(params int[] values)
        {
            int len = values.Length;
            if (len == 0) return 0;
            int m = values[0];
            for (int i = 1; i < len; i++) if (values[i] < m) m = values[i];
            return m;
        }
        public static float Max(float a, float b) { return a > b ? a : b; }
        public static float Max(params float[] values)
        {
            int len = values.Length;
            if (len == 0) return 0;
            float m = values[0];
            for (int i = 1; i < len; i++) if (values[i] > m) m = values[i];
            return m;
        }
        public static int Max(int a, int b) { return a > b ? a : b; }
        public static int Max(params int[] values)
        {
            int len = values.Length;
            if (len == 0) return 0;
            int m = values[0];
            for (int i = 1; i < len; i++) if (values[i] > m) m = values[i];
            return m;
        }

        public static float Clamp(float value, float min, float max)
        {
            if (value < min) value = min;
            else if (value > max) value = max;
            return value;
        }
        public static int Clamp(int value, int min, int max)
        {
            if (value < min) value = min;
            else if (value > max) value = max;
            return value;
        }
        public static float Clamp01(float value)
        {
            if (value < 0f) return 0f;
            if (value > 1f) return 1f;
            return value;
        }

        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
        /// <summary>
        /// LerpUnclamped is private here, only for PerlinNoise, whereas Unity exposes
        /// Mathf.LerpUnclamped publicly.
        /// </summary>
        static float LerpUnclamped(float a, float b, float t) { return a + (b - a) * t; }
        public static float LerpAngle(float a, float b, float t)
        {
            float delta = Repeat(b - a, 360);
            if (delta > 180) delta -= 360;
            return a + delta * Clamp01(t);
        }
        public static float MoveTowards(float current, float target, float maxDelta)
        {
            if (Abs(target - current) <= maxDelta) return target;
            return current + Sign(target - current) * maxDelta;
        }
        public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime, float maxSpeed, float deltaTime)
        {
            smoothTime = Max(0.0001F, smoothTime);
            float omega = 2F / smoothTime;
            float x = omega * deltaTime;
            float exp = 1F / (1F + x + 0.48F * x * x + 0.235F * x * x * x);
            float change = current - target;
            float originalTo = target;
            float maxChange = maxSpeed * smoothTime;
            change = Clamp(change, -maxChange, maxChange);
            target = current - change;
            float temp = (currentVelocity + omega * change) * deltaTime;
            currentVelocity = (currentVelocity - omega * temp) * exp;
            float output = target + (change + temp) * exp;
            if (originalTo - current > 0.0F == output > originalTo)
            {
                output = originalTo;
                currentVelocity = (output - originalTo) / deltaTime;
            }
            return output;
        }
        public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime, float maxSpeed)
        {
            return SmoothDamp(current, target, ref currentVelocity, smoothTime, maxSpeed, Time.deltaTime);
        }
        public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime)
        {
            return SmoothDamp(current, target, ref currentVelocity, smoothTime, Infinity, Time.deltaTime);
        }
        public static float Repeat(float t, float length) { return Clamp(t - Floor(t / length) * length, 0.0f, length); }
        public static float PingPong(float t, float length)
        {
            t = Repeat(t, length * 2F);
            return length - Abs(t - length);
        }
        public static float DeltaAngle(float current, float target)
        {
            float delta = Repeat(target - current, 360.0F);
            if (delta > 180.0F) delta -= 360.0F;
            return delta;
        }
        public static bool Approximately(float a, float b)
        {
            return Abs(b - a) < Max(0.000001f * Max(Abs(a), Abs(b)), Epsilon * 8);
        }
        /// <summary>Gradient noise in [0,1] (classic Perlin: permutation table, fade curve, gradients), 0.5 at whole coordinates' zero crossings.</summary>
        public static float PerlinNoise(float x, float y)
        {
            int xi = (int)Math.Floor(x) & 255;
            int yi = (int)Math.Floor(y) & 255;
            float xf = x - (float)Math.Floor(x);
            float yf = y - (float)Math.Floor(y);
            float u = Fade(xf);
            float v = Fade(yf);
            int aa = s_Perm[s_Perm[xi] + yi];
            int ab = s_Perm[s_Perm[xi] + yi + 1];
            int ba = s_Perm[s_Perm[xi + 1] + yi];
            int bb = s_Perm[s_Perm[xi + 1] + yi + 1];
            float x1 = LerpUnclamped(Grad(aa, xf, yf), Grad(ba, xf - 1, yf), u);
            float x2 = LerpUnclamped(Grad(ab, xf, yf - 1), Grad(bb, xf - 1, yf - 1), u);
            float n = LerpUnclamped(x1, x2, v);
            return Clamp01((n + 1f) * 0.5f);
        }

        static float Fade(float t) { return t * t * t * (t * (t * 6 - 15) + 10); }
        static float Grad(int hash, float x, float y)
        {
            switch (hash & 7)
            {
                case 0: return x + y;
                case 1: return -x + y;
                case 2: return x - y;
                case 3: return -x - y;
                case 4: return x;
                case 5: return -x;
                case 6: return y;
                default: return -y;
            }
        }

        static readonly int[] s_Perm = BuildPermutation();
        static int[] BuildPermutation()
        {
            int[] p = new int[512];
            int[] basePerm = new int[256];
            for (int i = 0; i < 256; i++) basePerm[i] = i;
            uint state = 0x9E3779B9u;
            for (int i = 255; i > 0; i--)
            {
                state ^= state << 13; state ^= state >> 17; state ^= state << 5;
                int j = (int)(state % (uint)(i + 1));
                int tmp = basePerm[i]; basePerm[i] = basePerm[j]; basePerm[j] = tmp;
            }
            for (int i = 0; i < 512; i++) p[i] = basePerm[i & 255];
            return p;
        }

        /// <summary>IEEE 754 half-precision encoding of a float, as ushort.</summary>
        public static ushort FloatToHalf(float val)
        {
            uint bits = (uint)BitConverter.SingleToInt32Bits(val);
            uint sign = (bits >> 16) & 0x8000u;
            int exp = (int)((bits >> 23) & 0xFF) - 127 + 15;
            uint mant = bits & 0x7FFFFFu;
            if (((bits >> 23) & 0xFF) == 0xFF)
            {
                return (ushort)(sign | 0x7C00u | (mant != 0 ? 0x200u : 0u));
            }
            if (exp >= 31)
            {
                return (ushort)(sign | 0x7C00u);
            }
            if (exp <= 0)
            {
                if (exp < -10) return (ushort)sign;
                mant |= 0x800000u;
                int shift = 14 - exp;
                uint half = mant >> shift;
                uint rem = mant & ((1u << shift) - 1);
                uint mid = 1u << (shift - 1);
                if (rem > mid || (rem == mid && (half & 1u) != 0)) half++;
                return (ushort)(sign | half);
            }
            uint h = sign | ((uint)exp << 10) | (mant >> 13);
            uint r = mant & 0x1FFFu;
            if (r > 0x1000u || (r == 0x1000u && (h & 1u) != 0)) h++;
            return (ushort)h;
        }

        /// <summary>Decodes an IEEE 754 half-precision value.</summary>
        public static float HalfToFloat(ushort val)
        {
            int sign = (val >> 15) & 1;
            int exp = (val >> 10) & 0x1F;
            int mant = val & 0x3FF;
            float result;
            if (exp == 0) result = mant * (float)Math.Pow(2, -24);
            else if (exp == 31) result = mant == 0 ? float.PositiveInfinity : float.NaN;
            else result = (1f + mant / 1024f) * (float)Math.Pow(2, exp - 15);
            return sign == 1 ? -result : result;
        }
    }
}
