// Stand-in for the engine's animation assets and the legacy Animation component (UnityEngine: AnimationClip,
// AnimationEvent, RuntimeAnimatorController, AnimatorOverrideController, Animation, AnimationState, WrapMode): holders.
// A legacy Animation plays nothing; it counts as playing from Play until its clip's length has passed on the
// stand-in's time (for ever when the clip loops), or until Stop.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Clamp = 1,
        Loop = 2,
        PingPong = 4,
        ClampForever = 8
    }

    public sealed class AnimationEvent
    {
        /// <summary>
        /// Unity's AnimationEvent also has float, int and object parameters; this stub keeps only
        /// these three fields.
        /// </summary>
        public string functionName { get; set; } = "";
        public string stringParameter { get; set; } = "";
        public float time { get; set; }
    }

    public class Motion : Object
    {
        public bool isLooping
        {
            get { return IsLooping; }
        }

        internal virtual bool IsLooping
        {
            get { return false; }
        }
    }

    public sealed class AnimationClip : Motion
    {
        [SerializeField]
        private float m_Length = 1f;
        [SerializeField]
        private float m_FrameRate = 60f;
        [SerializeField]
        private WrapMode m_WrapMode;
        private List<AnimationEvent> m_Events = new List<AnimationEvent>();

        public AnimationClip()
        {
        }

        public float length
        {
            get { return m_Length; }
        }

        public float frameRate
        {
            get { return m_FrameRate; }
            set { m_FrameRate = value; }
        }

        public WrapMode wrapMode
        {
            get { return m_WrapMode; }
            set { m_WrapMode = value; }
        }

        public bool legacy { get; set; }

        internal override bool IsLooping
        {
            get { return m_WrapMode == WrapMode.Loop || m_WrapMode == WrapMode.PingPong; }
        }

        public AnimationEvent[] events
        {
            get { return m_Events.ToArray(); }
            set { m_Events = new List<AnimationEvent>(value ?? new AnimationEvent[0]); }
        }
    }

    public class RuntimeAnimatorController : Object
    {
        [SerializeField]
        private AnimationClip[] m_AnimationClips = new AnimationClip[0];

        public virtual AnimationClip[] animationClips
        {
            get { return (AnimationClip[])m_AnimationClips.Clone(); }
        }
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        private Dictionary<string, AnimationClip> m_Overrides = new Dictionary<string, AnimationClip>();

        public AnimatorOverrideController()
        {
        }

        public AnimatorOverrideController(RuntimeAnimatorController controller)
        {
            runtimeAnimatorController = controller;
        }

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        /// <summary>The base controller's clips, each replaced by its override when there is one.</summary>
        public override AnimationClip[] animationClips
        {
            get
            {
                AnimationClip[] clips = runtimeAnimatorController != null ? runtimeAnimatorController.animationClips : base.animationClips;
                for (int i = 0; i < clips.Length; i++)
                {
                    AnimationClip replacement;
                    if (clips[i] != null && m_Overrides.TryGetValue(clips[i].name, out replacement) && replacement != null)
                    {
                        clips[i] = replacement;
                    }
                }
                return clips;
            }
        }

        public AnimationClip this[string name]
        {
            get
            {
                AnimationClip clip;
                return m_Overrides.TryGetValue(name, out clip) ? clip : null;
            }
            set { m_Overrides[name] = value; }
        }

        public AnimationClip this[AnimationClip clip]
        {
            get { return this[clip.name]; }
            set { this[clip.name] = value; }
        }

        public int overridesCount
        {
            get { return m_Overrides.Count; }
        }
    }

    public sealed class AnimationState
    {
        internal Animation m_Owner;

        public string name { get; set; }
        public AnimationClip clip { get; internal set; }
        public float speed { get; set; } = 1f;
        public float weight { get; set; } = 1f;
        public bool enabled { get; set; }
        public WrapMode wrapMode { get; set; }

        public float length
        {
            get { return clip != null ? clip.length : 0f; }
        }

        public float time
        {
            // time and normalizedTime are read-only here and count only for the current playing
            // state; Unity lets both be set.
            get { return m_Owner != null && m_Owner.IsCurrent(this) ? m_Owner.Elapsed * speed : 0f; }
        }

        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
        }
    }

    public sealed class Animation : Behaviour
    {
        [SerializeField]
        private AnimationClip m_Clip;
        private Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();
        private AnimationState m_Current;
        private double m_StartTime;
        private bool m_Playing;

        public AnimationClip clip
        {
            get { return m_Clip; }
            set { m_Clip = value; }
        }

        public WrapMode wrapMode { get; set; }

        internal float Elapsed
        {
            get { return (float)(Time.time - m_StartTime); }
        }

        internal bool IsCurrent(AnimationState state)
        {
            return m_Playing && m_Current == state;
        }

        public AnimationState this[string name]
        {
            get
            {
                AnimationState state;
                // Only the component's default clip gets a state by name here; Unity also finds
                // the other clips in the component's animation list and those added with AddClip.
                return m_States.TryGetValue(name, out state) ? state : StateFor(name == (m_Clip != null ? m_Clip.name : null) ? m_Clip : null, name);
            }
        }

        private AnimationState StateFor(AnimationClip clip, string name)
        {
            if (clip == null)
            {
                return null;
            }
            AnimationState state;
            if (!m_States.TryGetValue(name, out state))
            {
                state = new AnimationState { name = name, clip = clip, wrapMode = clip.wrapMode, m_Owner = this };
                m_States[name] = state;
            }
            return state;
        }

        public AnimationClip GetClip(string name)
        {
            AnimationState state = this[name];
            return state != null ? state.clip : null;
        }

        /// <summary>True from Play until the clip's length has passed (a looping clip plays until Stop).</summary>
        public bool isPlaying
        {
            get
            {
                if (!m_Playing || m_Current == null)
                {
                    return false;
                }
                WrapMode mode = m_Current.wrapMode != WrapMode.Default ? m_Current.wrapMode : wrapMode;
                if (mode == WrapMode.Loop || mode == WrapMode.PingPong || mode == WrapMode.ClampForever)
                {
                    return true;
                }
                return m_Current.time < m_Current.length;
            }
        }

        public bool IsPlaying(string name)
        {
            return isPlaying && m_Current != null && m_Current.name == name;
        }

        public bool Play()
        {
            return m_Clip != null && Play(m_Clip.name);
        }

        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null)
            {
                return false;
            }
            m_Current = state;
            // Play always restarts the clock here, even for the clip already playing; Unity does
            // not rewind an animation that is already playing.
            m_StartTime = Time.time;
            m_Playing = true;
            return true;
        }

        public bool Play(PlayMode mode)
        {
            return Play();
        }

        public void CrossFade(string animation, float fadeLength = 0.3f)
        {
            // fadeLength is ignored and the clip starts at once; Unity blends into it over
            // fadeLength seconds.
            Play(animation);
        }

        public void Stop()
        {
            m_Playing = false;
        }

        public void Stop(string name)
        {
            if (m_Current != null && m_Current.name == name)
            {
                m_Playing = false;
            }
        }

        /// <summary>Back to the start of the current clip.</summary>
        public void Rewind()
        {
            m_StartTime = Time.time;
        }
    }

    public enum PlayMode
    {
        StopSameLayer = 0,
        StopAll = 4
    }
}
