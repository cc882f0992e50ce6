// Stand-in for the engine's audio (UnityEngine: AudioSource, AudioClip, AudioListener, AudioRolloffMode): holders that
// keep what is set; no sound is made. A source counts as playing from Play until Stop, or until its clip's length has
// passed (divided by the pitch) on the stand-in's clock; a looping source plays until Stop.
using System;

namespace UnityEngine
{
    public enum AudioRolloffMode
    {
        Logarithmic = 0,
        Linear = 1,
        Custom = 2
    }

    public sealed class AudioClip : Object
    {
        private int m_Samples;
        private int m_Channels = 1;
        private int m_Frequency = 44100;
        private float[] m_Data;

        // For the stand-in's readers (Resources).
        private AudioClip()
        {
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.m_Samples = Math.Max(0, lengthSamples);
            clip.m_Channels = Math.Max(1, channels);
            clip.m_Frequency = Math.Max(1, frequency);
            return clip;
        }

        public int samples { get { return m_Samples; } }
        public int channels { get { return m_Channels; } }
        public int frequency { get { return m_Frequency; } }
        public float length { get { return (float)m_Samples / m_Frequency; } }

        private float[] Data
        {
            get
            {
                int n = m_Samples * m_Channels;
                if (m_Data == null || m_Data.Length != n)
                {
                    m_Data = new float[n];
                }
                return m_Data;
            }
        }

        /// <summary>Fills data with the samples from offsetSamples on (wrapping round, as the engine does).</summary>
        public bool GetData(float[] data, int offsetSamples)
        {
            // Nothing in this stub writes samples, so GetData only ever yields zeros, where Unity
            // returns the clip's actual audio data.
            float[] source = Data;
            if (source.Length == 0)
            {
                return false;
            }
            int start = offsetSamples * m_Channels;
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = source[(start + i) % source.Length];
            }
            return true;
        }
    }

    public sealed class AudioSource : Behaviour
    {
        private AudioClip m_Clip;
        private bool m_Playing;
        private bool m_Paused;
        // Where the clip was (in seconds) when the clock read m_StartClock; playback runs on from there at pitch speed.
        private double m_StartClock;
        private float m_StartPosition;
        private float m_PausedPosition;
        private float m_Pitch = 1f;

        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public int priority { get; set; } = 128;
        public float spatialBlend { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public float spread { get; set; }
        public AudioRolloffMode rolloffMode { get; set; }

        private static double Clock
        {
            get { return Time.realtimeSinceStartup; }
        }

        public AudioClip clip
        {
            get { return m_Clip; }
            set
            {
                if (!ReferenceEquals(m_Clip, value))
                {
                    m_Clip = value;
                    Stop();
                }
            }
        }

        public float pitch
        {
            get { return m_Pitch; }
            set
            {
                float position = time;
                m_Pitch = value;
                Restart(position);
            }
        }

        private void Restart(float position)
        {
            m_StartPosition = position;
            m_StartClock = Clock;
        }

        private float Length
        {
            get { return m_Clip != null ? m_Clip.length : 0f; }
        }

        // The playback position had the source never stopped (not wrapped).
        private float RawPosition
        {
            get { return m_StartPosition + (float)((Clock - m_StartClock) * m_Pitch); }
        }

        public bool isPlaying
        {
            get
            {
                if (!m_Playing || m_Paused || m_Clip == null)
                {
                    return false;
                }
                if (!loop && (RawPosition >= Length || RawPosition < 0f && m_Pitch < 0f))
                {
                    m_Playing = false;
                    return false;
                }
                return true;
            }
        }

        /// <summary>The playback position in seconds.</summary>
        public float time
        {
            get
            {
                if (m_Paused)
                {
                    return m_PausedPosition;
                }
                if (!m_Playing || Length <= 0f)
                {
                    return m_StartPosition;
                }
                float position = RawPosition;
                return loop ? ((position % Length) + Length) % Length : Mathf.Clamp(position, 0f, Length);
            }
            set
            {
                float position = Mathf.Clamp(value, 0f, Length);
                if (m_Paused)
                {
                    m_PausedPosition = position;
                }
                Restart(position);
            }
        }

        public void Play()
        {
            m_Paused = false;
            m_Playing = true;
            Restart(0f);
        }

        public void Play(ulong delay)
        {
            // The delay is ignored and playback starts at once, unlike Unity, which holds playback
            // back by that many samples.
            Play();
        }

        public void PlayDelayed(float delay)
        {
            m_Paused = false;
            m_Playing = true;
            m_StartPosition = 0f;
            m_StartClock = Clock + delay;
        }

        /// <summary>One-shots do not change the source's own clip or state.</summary>
        public void PlayOneShot(AudioClip clip)
        {
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
        }

        public void Stop()
        {
            m_Playing = false;
            m_Paused = false;
            m_StartPosition = 0f;
        }

        public void Pause()
        {
            if (isPlaying)
            {
                m_PausedPosition = time;
                m_Paused = true;
            }
        }

        public void UnPause()
        {
            if (m_Paused)
            {
                m_Paused = false;
                Restart(m_PausedPosition);
            }
        }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}
