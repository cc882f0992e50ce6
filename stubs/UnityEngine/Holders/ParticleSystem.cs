// Stand-in for the engine's ParticleSystem (UnityEngine) with its module structs, MinMaxCurve/MinMaxGradient and
// ParticleSystemRenderer: a holder that keeps its settings and its play state; no particles move. As in the engine the
// modules are views on the system, so writes through a copied module struct reach the system. Emit counts particles
// (they live for the start lifetime on the stand-in's time); a system plays until Stop, or until its duration has
// passed when it does not loop.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear = 0,
        StopEmitting = 1
    }

    public enum ParticleSystemCurveMode
    {
        Constant = 0,
        Curve = 1,
        TwoCurves = 2,
        TwoConstants = 3
    }

    public enum ParticleSystemGradientMode
    {
        Color = 0,
        Gradient = 1,
        TwoColors = 2,
        TwoGradients = 3,
        RandomColor = 4
    }

    public enum ParticleSystemRenderMode
    {
        Billboard = 0,
        Stretch = 1,
        HorizontalBillboard = 2,
        VerticalBillboard = 3,
        Mesh = 4,
        None = 5
    }

    public class ParticleSystemRenderer : Renderer
    {
        public ParticleSystemRenderMode renderMode { get; set; }
        public Mesh mesh { get; set; }
    }

    public sealed class ParticleSystem : Component
    {
        #region Value types

        public struct MinMaxCurve
        {
            private ParticleSystemCurveMode m_Mode;
            private float m_ConstantMin;
            private float m_ConstantMax;
            private float m_CurveMultiplier;
            private AnimationCurve m_CurveMin;
            private AnimationCurve m_CurveMax;

            public MinMaxCurve(float constant)
            {
                m_Mode = ParticleSystemCurveMode.Constant;
                m_ConstantMin = 0f;
                m_ConstantMax = constant;
                m_CurveMultiplier = 0f;
                m_CurveMin = null;
                m_CurveMax = null;
            }

            public MinMaxCurve(float min, float max)
                : this(max)
            {
                m_Mode = ParticleSystemCurveMode.TwoConstants;
                m_ConstantMin = min;
            }

            public MinMaxCurve(float multiplier, AnimationCurve curve)
                : this(0f)
            {
                m_Mode = ParticleSystemCurveMode.Curve;
                m_CurveMultiplier = multiplier;
                m_CurveMax = curve;
            }

            public ParticleSystemCurveMode mode { get { return m_Mode; } set { m_Mode = value; } }
            public float constant { get { return m_ConstantMax; } set { m_ConstantMax = value; } }
            public float constantMax { get { return m_ConstantMax; } set { m_ConstantMax = value; } }
            public AnimationCurve curve { get { return m_CurveMax; } set { m_CurveMax = value; } }

            /// <summary>The value at a point of the system's life (0..1), the midpoint between two constants.</summary>
            public float Evaluate(float time)
            {
                switch (m_Mode)
                {
                    case ParticleSystemCurveMode.TwoConstants:
                        return (m_ConstantMin + m_ConstantMax) * 0.5f;
                    case ParticleSystemCurveMode.Curve:
                    case ParticleSystemCurveMode.TwoCurves:
                        // TwoCurves reads only the max curve here, while Unity blends the min and
                        // max curves; m_CurveMin is never set by any constructor in this stub.
                        return m_CurveMax != null ? m_CurveMax.Evaluate(time) * m_CurveMultiplier : 0f;
                    default:
                        return m_ConstantMax;
                }
            }

            public static implicit operator MinMaxCurve(float constant)
            {
                return new MinMaxCurve(constant);
            }
        }

        public struct MinMaxGradient
        {
            private ParticleSystemGradientMode m_Mode;
            private Color m_ColorMin;
            private Color m_ColorMax;

            public MinMaxGradient(Color color)
            {
                m_Mode = ParticleSystemGradientMode.Color;
                m_ColorMin = Color.black;
                m_ColorMax = color;
            }

            public MinMaxGradient(Color min, Color max)
            {
                m_Mode = ParticleSystemGradientMode.TwoColors;
                m_ColorMin = min;
                m_ColorMax = max;
            }

            public ParticleSystemGradientMode mode { get { return m_Mode; } set { m_Mode = value; } }
            public Color color { get { return m_ColorMax; } set { m_ColorMax = value; } }

            public Color Evaluate(float time)
            {
                // Gradient, TwoGradients and RandomColor modes return the single color here; Unity
                // evaluates the gradient at the given time.
                return m_Mode == ParticleSystemGradientMode.TwoColors ? Color.Lerp(m_ColorMin, m_ColorMax, 0.5f) : m_ColorMax;
            }

            public static implicit operator MinMaxGradient(Color color)
            {
                return new MinMaxGradient(color);
            }
        }

        #endregion

        #region Modules (views on the system)

        public struct MainModule
        {
            internal ParticleSystem m_System;

            /// <summary>
            /// Unity refuses to change the duration while the system is playing, but this stub
            /// takes a new value at any time, and Settle uses it at once.
            /// </summary>
            public float duration { get { return m_System.m_Duration; } set { m_System.m_Duration = value; } }
            public bool loop { get { return m_System.m_Loop; } set { m_System.m_Loop = value; } }
            /// <summary>
            /// The delay is only stored: Play starts the duration count at once, while Unity waits
            /// startDelay before emitting.
            /// </summary>
            public MinMaxCurve startDelay { get { return m_System.m_StartDelay; } set { m_System.m_StartDelay = value; } }
            public MinMaxCurve startLifetime { get { return m_System.m_StartLifetime; } set { m_System.m_StartLifetime = value; } }
            public MinMaxGradient startColor { get { return m_System.m_StartColor; } set { m_System.m_StartColor = value; } }
            public bool playOnAwake { get { return m_System.m_PlayOnAwake; } set { m_System.m_PlayOnAwake = value; } }
        }

        public struct EmissionModule
        {
            internal ParticleSystem m_System;

            public bool enabled { get { return m_System.m_EmissionEnabled; } set { m_System.m_EmissionEnabled = value; } }
        }

        public struct ShapeModule
        {
            internal ParticleSystem m_System;

            public bool enabled { get { return m_System.m_ShapeEnabled; } set { m_System.m_ShapeEnabled = value; } }
            public float angle { get { return m_System.m_ShapeAngle; } set { m_System.m_ShapeAngle = value; } }
            public float radius { get { return m_System.m_ShapeRadius; } set { m_System.m_ShapeRadius = value; } }
            public float arc { get { return m_System.m_ShapeArc; } set { m_System.m_ShapeArc = value; } }
            public Vector3 position { get { return m_System.m_ShapePosition; } set { m_System.m_ShapePosition = value; } }
            public Vector3 rotation { get { return m_System.m_ShapeRotation; } set { m_System.m_ShapeRotation = value; } }
            public Vector3 scale { get { return m_System.m_ShapeScale; } set { m_System.m_ShapeScale = value; } }
        }

        #endregion

        #region Settings

        private float m_Duration = 5f;
        private bool m_Loop = true;
        private MinMaxCurve m_StartDelay = 0f;
        private MinMaxCurve m_StartLifetime = 5f;
        private MinMaxCurve m_StartRotation = 0f;
        private MinMaxGradient m_StartColor = Color.white;
        private float m_SimulationSpeed = 1f;
        private bool m_PlayOnAwake = true;
        private int m_MaxParticles = 1000;
        private bool m_UseUnscaledTime;
        private bool m_EmissionEnabled = true;
        private bool m_ShapeEnabled = true;
        private float m_ShapeAngle = 25f;
        private float m_ShapeRadius = 1f;
        private float m_ShapeArc = 360f;
        private Vector3 m_ShapePosition;
        private Vector3 m_ShapeRotation;
        private Vector3 m_ShapeScale = Vector3.one;

        public MainModule main { get { return new MainModule { m_System = this }; } }
        public EmissionModule emission { get { return new EmissionModule { m_System = this }; } }
        public ShapeModule shape { get { return new ShapeModule { m_System = this }; } }

        #endregion

        #region Play state

        private bool m_Playing;
        private bool m_Paused;
        private bool m_Emitting;
        private double m_PlayClock;
        private double m_PausedAt;
        private double m_ManualTime;
        // The time (on the system's clock) at which each emitted particle dies.
        private List<double> m_ParticleDeaths = new List<double>();

        private double Clock
        {
            get
            {
                if (m_Paused)
                {
                    return m_PausedAt;
                }
                return ((m_UseUnscaledTime ? Time.unscaledTime : Time.time) + m_ManualTime) * m_SimulationSpeed;
            }
        }

        private void Settle()
        {
            if (m_Playing && m_Emitting && !m_Loop && !m_Paused && Clock - m_PlayClock >= m_Duration)
            {
                m_Emitting = false;
            }
            double now = Clock;
            m_ParticleDeaths.RemoveAll(death => death <= now);
            if (m_Playing && !m_Emitting && m_ParticleDeaths.Count == 0)
            {
                m_Playing = false;
            }
        }

        public bool isPlaying
        {
            get
            {
                Settle();
                return m_Playing && !m_Paused;
            }
        }

        public bool isStopped
        {
            get
            {
                Settle();
                return !m_Playing && !m_Paused;
            }
        }

        public bool isPaused
        {
            get { return m_Paused; }
        }

        public float time
        {
            get { return m_Playing || m_Paused ? (float)(Clock - m_PlayClock) : 0f; }
            set { m_PlayClock = Clock - value; }
        }

        private IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            if (!withChildren)
            {
                return new[] { this };
            }
            return GetComponentsInChildren<ParticleSystem>(true);
        }

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                if (ps.m_Paused)
                {
                    double pausedFor = ps.m_PausedAt - ps.m_PlayClock;
                    ps.m_Paused = false;
                    ps.m_PlayClock = ps.Clock - pausedFor;
                }
                else if (!ps.m_Playing || !ps.m_Emitting)
                {
                    ps.m_PlayClock = ps.Clock;
                }
                ps.m_Playing = true;
                ps.m_Emitting = true;
            }
        }

        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.m_Paused = false;
                ps.m_Emitting = false;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear)
                {
                    ps.m_ParticleDeaths.Clear();
                }
                ps.Settle();
            }
        }

        public void Pause(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                if (!ps.m_Paused)
                {
                    ps.m_PausedAt = ps.Clock;
                    ps.m_Paused = true;
                }
            }
        }

        public void Clear(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.m_ParticleDeaths.Clear();
            }
        }

        public void Emit(int count)
        {
            // Every particle of one call gets the same lifetime, from Evaluate(0f); with two
            // constants that is their midpoint, for example 2 and 4 give 3. Unity picks a random
            // lifetime in the range for each particle.
            double death = Clock + m_StartLifetime.Evaluate(0f);
            for (int i = 0; i < count && m_ParticleDeaths.Count < m_MaxParticles; i++)
            {
                m_ParticleDeaths.Add(death);
            }
            m_Playing = true;
        }

        public bool IsAlive(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                if (!ps.isStopped)
                {
                    return true;
                }
            }
            return false;
        }

        #endregion
    }
}
