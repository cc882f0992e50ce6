// Stand-in for the engine's VideoPlayer (UnityEngine.Video): prepare/play/pause/stop as states; a playing clip's time advances with the
// stand-in's unscaled time (its own clock, which a pause of the game's time does not hold), and loopPointReached is raised when its length has elapsed (looping starts over, otherwise playback stops). No pictures
// or sound. Audio settings are kept as set.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Video
{
    public enum VideoAudioOutputMode
    {
        None = 0,
        AudioSource = 1,
        Direct = 2,
        APIOnly = 3
    }

    public class VideoPlayer : MonoBehaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        private sealed class Handlers
        {
            public EventHandler PrepareCompleted;
            public EventHandler Started;
            public EventHandler LoopPointReached;
        }

        // Subscribed in code, so not copied by Instantiate (see RuntimeListeners).
        private Handlers EventHandlers
        {
            get { return RuntimeListeners<VideoPlayer, Handlers>.Of(this); }
        }

        public event EventHandler prepareCompleted
        {
            add { EventHandlers.PrepareCompleted += value; }
            remove { EventHandlers.PrepareCompleted -= value; }
        }

        public event EventHandler started
        {
            add { EventHandlers.Started += value; }
            remove { EventHandlers.Started -= value; }
        }

        public event EventHandler loopPointReached
        {
            add { EventHandlers.LoopPointReached += value; }
            remove { EventHandlers.LoopPointReached -= value; }
        }

        [SerializeField]
        private VideoClip m_Clip;

        [SerializeField]
        private string m_Url = string.Empty;

        [SerializeField]
        private bool m_PlayOnAwake = true;

        [SerializeField]
        private bool m_Looping;

        [SerializeField]
        private bool m_SkipOnDrop = true;

        [SerializeField]
        private bool m_WaitForFirstFrame = true;

        [SerializeField]
        private float m_PlaybackSpeed = 1f;

        [SerializeField]
        private VideoAudioOutputMode m_AudioOutputMode = VideoAudioOutputMode.Direct;

        private readonly Dictionary<ushort, float> m_DirectVolumes = new Dictionary<ushort, float>();
        private readonly Dictionary<ushort, AudioSource> m_TargetAudioSources = new Dictionary<ushort, AudioSource>();

        private bool m_IsPrepared;
        private bool m_IsPlaying;
        private bool m_IsPaused;
        private double m_Time;

        public VideoClip clip
        {
            get { return m_Clip; }
            set { m_Clip = value; ResetPlayback(); }
        }

        public string url
        {
            get { return m_Url; }
            set { m_Url = value; ResetPlayback(); }
        }

        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
        public bool isLooping { get { return m_Looping; } set { m_Looping = value; } }
        public bool skipOnDrop { get { return m_SkipOnDrop; } set { m_SkipOnDrop = value; } }
        public bool waitForFirstFrame { get { return m_WaitForFirstFrame; } set { m_WaitForFirstFrame = value; } }
        public VideoAudioOutputMode audioOutputMode { get { return m_AudioOutputMode; } set { m_AudioOutputMode = value; } }

        public bool isPlaying { get { return m_IsPlaying; } }
        public bool isPaused { get { return m_IsPaused; } }

        public bool canSetDirectAudioVolume
        {
            // Always true here; Unity reports whether the platform and video allow direct volume
            // control.
            get { return true; }
        }

        /// <summary>Seconds from the clip's start (0 with no clip).</summary>
        public double length
        {
            get { return m_Clip != null ? m_Clip.length : 0.0; }
        }

        public ulong frameCount
        {
            get { return m_Clip != null ? m_Clip.frameCount : 0UL; }
        }

        public double frameRate
        {
            get { return m_Clip != null ? m_Clip.frameRate : 0.0; }
        }

        public double time
        {
            get { return m_Time; }
            set { m_Time = System.Math.Max(0.0, value); }
        }

        public long frame
        {
            get { return frameRate > 0 ? (long)System.Math.Floor(m_Time * frameRate) : 0L; }
            set { m_Time = frameRate > 0 ? System.Math.Max(0L, value) / frameRate : 0.0; }
        }

        private bool HasSource
        {
            get { return m_Clip != null || !string.IsNullOrEmpty(m_Url); }
        }

        private void Start()
        {
            if (m_PlayOnAwake)
            {
                Play();
            }
        }

        public void Prepare()
        {
            if (m_IsPrepared || !HasSource)
            {
                return;
            }

            // Preparation finishes at once and prepareCompleted runs inside this call; in Unity
            // preparation is asynchronous and the event comes later.
            m_IsPrepared = true;
            EventHandler handler = EventHandlers.PrepareCompleted;
            if (handler != null)
            {
                handler(this);
            }
        }

        /// <summary>Prepares if needed and plays from the current time; nothing happens without a clip or url.</summary>
        public void Play()
        {
            if (!HasSource || m_IsPlaying)
            {
                return;
            }

            Prepare();
            bool wasPaused = m_IsPaused;
            m_IsPlaying = true;
            m_IsPaused = false;
            EventHandler handler = EventHandlers.Started;
            if (!wasPaused && handler != null)
            {
                handler(this);
            }
        }

        public void Pause()
        {
            if (!m_IsPlaying)
            {
                return;
            }

            m_IsPlaying = false;
            m_IsPaused = true;
        }

        /// <summary>Stops and rewinds; the clip must be prepared again.</summary>
        public void Stop()
        {
            ResetPlayback();
        }

        private void ResetPlayback()
        {
            m_IsPlaying = false;
            m_IsPaused = false;
            m_IsPrepared = false;
            m_Time = 0.0;
        }

        private void Update()
        {
            if (!m_IsPlaying)
            {
                return;
            }

            m_Time += Time.unscaledDeltaTime * m_PlaybackSpeed;

            double clipLength = length;
            if (clipLength <= 0.0 || m_Time < clipLength)
            {
                return;
            }

            if (m_Looping)
            {
                m_Time -= clipLength;
            }
            else
            {
                m_Time = clipLength;
                m_IsPlaying = false;
            }

            EventHandler handler = EventHandlers.LoopPointReached;
            if (handler != null)
            {
                handler(this);
            }
        }

        public void SetDirectAudioVolume(ushort trackIndex, float volume)
        {
            m_DirectVolumes[trackIndex] = volume;
        }

        public void SetTargetAudioSource(ushort trackIndex, AudioSource source)
        {
            m_TargetAudioSources[trackIndex] = source;
        }

        public AudioSource GetTargetAudioSource(ushort trackIndex)
        {
            AudioSource source;
            return m_TargetAudioSources.TryGetValue(trackIndex, out source) ? source : null;
        }
    }
}
