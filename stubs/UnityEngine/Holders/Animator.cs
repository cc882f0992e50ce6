// Stand-in for the engine's Animator (UnityEngine) and its records (AnimatorStateInfo, AnimatorClipInfo,
// AnimatorControllerParameter, StateMachineBehaviour): a holder that keeps its parameters and, per layer, the state last
// played. Nothing is simulated: no transitions run, triggers stay set until reset. A state's normalized time grows with
// the animator's time (scaled or unscaled as updateMode says, times speed, plus manual Update steps) over its clip's
// length (1 s when the controller has no clip of the state's name). The events of the clip a state plays are called, as
// the engine does after Update, on the scripts of the animator's object when its time passes theirs (UnityEngine.StandIn.Engine).
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType
    {
        Float = 1,
        Int = 3,
        Bool = 4,
        Trigger = 9
    }

    public enum AnimatorUpdateMode
    {
        Normal = 0,
        AnimatePhysics = 1,
        UnscaledTime = 2
    }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }
        public int nameHash { get { return Animator.StringToHash(name); } }
        public AnimatorControllerParameterType type { get; set; }
        public float defaultFloat { get; set; }
        public int defaultInt { get; set; }
        public bool defaultBool { get; set; }
    }

    public struct AnimatorStateInfo
    {
        internal int m_FullPath;
        internal int m_ShortName;
        internal float m_NormalizedTime;
        internal float m_Length;
        internal float m_Speed;
        internal bool m_Loop;

        public int fullPathHash { get { return m_FullPath; } }
        public int shortNameHash { get { return m_ShortName; } }
        public int nameHash { get { return m_FullPath; } }
        public float normalizedTime { get { return m_NormalizedTime; } }
        public float length { get { return m_Length; } }
        public float speed { get { return m_Speed; } }
        public bool loop { get { return m_Loop; } }

        /// <summary>Matches the state's full path ("Layer.State") or its short name.</summary>
        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return hash == m_FullPath || hash == m_ShortName;
        }
    }

    public struct AnimatorClipInfo
    {
        internal AnimationClip m_Clip;
        internal float m_Weight;

        public AnimationClip clip { get { return m_Clip; } }
        public float weight { get { return m_Weight; } }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    public class Animator : Behaviour
    {
        private const string BaseLayer = "Base Layer";

        // Names seen by StringToHash, so a hash can be turned back into its name.
        private static readonly Dictionary<int, string> s_Names = new Dictionary<int, string>();
        private static uint[] s_CrcTable;

        // A layer's current state: its names, when it began on the animator clock, and where it began.
        private sealed class LayerState
        {
            public string Name;
            public string ShortName;
            public int FullPathHash;
            public int ShortNameHash;
            public double StartClock;
            public float StartNormalized;
            public float EventsCalledTo;
        }

        // The animators whose current states play clips with events.
        private static readonly List<Animator> s_WithEvents = new List<Animator>();

        private List<string> m_LayerNames = new List<string> { BaseLayer };
        private List<float> m_LayerWeights = new List<float> { 1f };
        private Dictionary<int, LayerState> m_States = new Dictionary<int, LayerState>();
        private List<AnimatorControllerParameter> m_Parameters = new List<AnimatorControllerParameter>();
        private Dictionary<int, object> m_Values = new Dictionary<int, object>();
        private Dictionary<string, AnimationClip> m_StateClips = new Dictionary<string, AnimationClip>();
        private double m_ManualTime;
        private float m_Speed = 1f;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }

        public float speed
        {
            get { return m_Speed; }
            set
            {
                // The current states keep their progress when the speed changes.
                foreach (KeyValuePair<int, LayerState> pair in m_States)
                {
                    pair.Value.StartNormalized = NormalizedTime(pair.Key, pair.Value);
                    pair.Value.StartClock = Clock;
                }
                m_Speed = value;
            }
        }

        #region Hashes

        /// <summary>The engine's name hash (CRC-32 of the UTF-8 name): stable across runs.</summary>
        public static int StringToHash(string name)
        {
            if (name == null)
            {
                name = "";
            }
            if (s_CrcTable == null)
            {
                uint[] table = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++)
                    {
                        c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    }
                    table[n] = c;
                }
                s_CrcTable = table;
            }
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name))
            {
                crc = s_CrcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            }
            int hash = (int)(crc ^ 0xFFFFFFFFu);
            s_Names[hash] = name;
            return hash;
        }

        private static string NameOf(int hash)
        {
            string name;
            return s_Names.TryGetValue(hash, out name) ? name : null;
        }

        #endregion

        #region Parameters

        public AnimatorControllerParameter[] parameters
        {
            // Only parameters set through this class's Set methods are listed; Unity lists the
            // parameters its controller defines.
            get { return m_Parameters.ToArray(); }
        }

        public int parameterCount
        {
            get { return m_Parameters.Count; }
        }

        private void Set(int id, AnimatorControllerParameterType type, object value)
        {
            // A parameter that has never been set is created here by its first Set; Unity changes
            // only parameters the controller defines and warns about any other name.
            if (!m_Values.ContainsKey(id))
            {
                m_Parameters.Add(new AnimatorControllerParameter { name = NameOf(id) ?? id.ToString(), type = type });
            }
            m_Values[id] = value;
        }

        private T Get<T>(int id, T fallback)
        {
            object value;
            return m_Values.TryGetValue(id, out value) && value is T t ? t : fallback;
        }

        public void SetBool(string name, bool value) { Set(StringToHash(name), AnimatorControllerParameterType.Bool, value); }
        public void SetBool(int id, bool value) { Set(id, AnimatorControllerParameterType.Bool, value); }
        public bool GetBool(string name) { return Get(StringToHash(name), false); }
        public bool GetBool(int id) { return Get(id, false); }

        public void SetFloat(string name, float value) { Set(StringToHash(name), AnimatorControllerParameterType.Float, value); }
        public void SetFloat(int id, float value) { Set(id, AnimatorControllerParameterType.Float, value); }
        /// <summary>
        /// dampTime and deltaTime are ignored and the value is set at once; Unity moves the
        /// parameter toward it over dampTime.
        /// </summary>
        public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(name, value); }
        public void SetFloat(int id, float value, float dampTime, float deltaTime) { SetFloat(id, value); }
        public float GetFloat(string name) { return Get(StringToHash(name), 0f); }
        public float GetFloat(int id) { return Get(id, 0f); }

        public void SetInteger(string name, int value) { Set(StringToHash(name), AnimatorControllerParameterType.Int, value); }
        public void SetInteger(int id, int value) { Set(id, AnimatorControllerParameterType.Int, value); }
        public int GetInteger(string name) { return Get(StringToHash(name), 0); }
        public int GetInteger(int id) { return Get(id, 0); }

        public void SetTrigger(string name) { Set(StringToHash(name), AnimatorControllerParameterType.Trigger, true); }
        public void SetTrigger(int id) { Set(id, AnimatorControllerParameterType.Trigger, true); }
        public void ResetTrigger(string name) { Set(StringToHash(name), AnimatorControllerParameterType.Trigger, false); }
        public void ResetTrigger(int id) { Set(id, AnimatorControllerParameterType.Trigger, false); }

        #endregion

        #region Layers

        /// <summary>Layer 0 is "Base Layer"; other names get the next index when first asked for.</summary>
        public int GetLayerIndex(string layerName)
        {
            // An unknown name gets a new layer here; Unity returns -1 for a layer name the
            // controller does not have.
            int index = m_LayerNames.IndexOf(layerName);
            if (index < 0)
            {
                m_LayerNames.Add(layerName);
                m_LayerWeights.Add(0f);
                index = m_LayerNames.Count - 1;
            }
            return index;
        }

        public string GetLayerName(int layerIndex)
        {
            return layerIndex >= 0 && layerIndex < m_LayerNames.Count ? m_LayerNames[layerIndex] : "";
        }

        public void SetLayerWeight(int layerIndex, float weight)
        {
            if (layerIndex >= 0 && layerIndex < m_LayerWeights.Count)
            {
                // The weight is stored but changes nothing in this stub; in Unity it blends the
                // layer's animation.
                m_LayerWeights[layerIndex] = weight;
            }
        }

        #endregion

        #region States

        private double Clock
        {
            // AnimatePhysics counts as Normal here and follows Time.time; Unity steps such an
            // animator in the physics loop.
            get { return (updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledTime : Time.time) + m_ManualTime; }
        }

        private float StateLength(LayerState state)
        {
            AnimationClip clip = ClipOf(state);
            return clip != null && clip.length > 0f ? clip.length : 1f;
        }

        private float NormalizedTime(int layer, LayerState state)
        {
            return state.StartNormalized + (float)((Clock - state.StartClock) * m_Speed / StateLength(state));
        }

        private AnimationClip ClipOf(LayerState state)
        {
            if (state == null || state.ShortName == null)
            {
                return null;
            }
            AnimationClip clip;
            if (!m_StateClips.TryGetValue(state.ShortName, out clip))
            {
                if (runtimeAnimatorController != null)
                {
                    foreach (AnimationClip c in runtimeAnimatorController.animationClips)
                    {
                        if (c != null && c.name == state.ShortName)
                        {
                            clip = c;
                            break;
                        }
                    }
                }
                if (clip == null)
                {
                    clip = new AnimationClip();
                    clip.name = state.ShortName;
                }
                m_StateClips[state.ShortName] = clip;
            }
            return clip;
        }

        private void Enter(int layer, string name, int hash, float normalizedTime)
        {
            if (layer < 0)
            {
                // A layer of -1 always means layer 0 here; Unity plays the first state with the
                // given name or hash on any layer.
                layer = 0;
            }
            while (m_LayerNames.Count <= layer)
            {
                m_LayerNames.Add("Layer " + m_LayerNames.Count);
                m_LayerWeights.Add(0f);
            }
            LayerState state = new LayerState();
            if (name != null)
            {
                int dot = name.LastIndexOf('.');
                state.ShortName = dot >= 0 ? name.Substring(dot + 1) : name;
                state.Name = dot >= 0 ? name : m_LayerNames[layer] + "." + name;
                state.FullPathHash = StringToHash(state.Name);
                state.ShortNameHash = StringToHash(state.ShortName);
            }
            else
            {
                state.FullPathHash = hash;
                state.ShortNameHash = hash;
            }
            state.StartClock = Clock;
            state.StartNormalized = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
            state.EventsCalledTo = state.StartNormalized - 1e-6f;
            // The new state is current at once, so GetCurrentAnimatorStateInfo reports it before
            // any update; in Unity the change shows only after the animator's next update.
            m_States[layer] = state;
            AnimationClip clip = ClipOf(state);
            if (clip != null && clip.events.Length > 0 && !s_WithEvents.Contains(this))
            {
                s_WithEvents.Add(this);
            }
        }

        /// <summary>Called by the engine loop after Update: each animation event whose time the playing states passed since the last call.</summary>
        internal static void CallEvents()
        {
            s_WithEvents.RemoveAll(a => a == null);
            foreach (Animator animator in s_WithEvents.ToArray())
            {
                if (animator.isActiveAndEnabled)
                {
                    animator.CallOwnEvents();
                }
            }
        }

        private void CallOwnEvents()
        {
            foreach (KeyValuePair<int, LayerState> pair in new List<KeyValuePair<int, LayerState>>(m_States))
            {
                LayerState state = pair.Value;
                AnimationClip clip = ClipOf(state);
                float from = state.EventsCalledTo;
                float to = NormalizedTime(pair.Key, state);
                state.EventsCalledTo = to;
                foreach (AnimationEvent e in clip != null ? clip.events : new AnimationEvent[0])
                {
                    // Once per pass of the clip over the event's time; a clip that does not loop passes once.
                    float at = e.time / StateLength(state);
                    int last = clip.isLooping ? (int)Math.Floor(to - at) : Math.Min(0, (int)Math.Floor(to - at));
                    for (int pass = Math.Max(0, (int)Math.Floor(from - at) + 1); pass <= last; pass++)
                    {
                        foreach (MonoBehaviour script in GetComponents<MonoBehaviour>())
                        {
                            // Only the function name is passed on, not the event's parameter;
                            // Unity hands a function that takes one the event's parameter.
                            StandIn.Messages.Call(script, e.functionName);
                        }
                    }
                }
            }
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Enter(layer, stateName, 0, normalizedTime);
        }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Enter(layer, NameOf(stateNameHash), stateNameHash, normalizedTime);
        }

        /// <summary>No blending here: the state is entered at once.</summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
        {
            // normalizedTransitionDuration is ignored; Unity blends from the old state over that
            // part of the new one.
            Enter(layer, stateName, 0, normalizedTimeOffset);
        }

        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
        {
            Enter(layer, NameOf(stateHashName), stateHashName, normalizedTimeOffset);
        }

        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f)
        {
            // fixedTimeOffset is ignored and the state starts at normalized time 0; Unity starts
            // it that many seconds into the state.
            Enter(layer, stateName, 0, float.NegativeInfinity);
        }

        public void CrossFadeInFixedTime(int stateHashName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f)
        {
            Enter(layer, NameOf(stateHashName), stateHashName, float.NegativeInfinity);
        }

        /// <summary>Any state can be played here, so every state is taken to exist.</summary>
        public bool HasState(int layerIndex, int stateID)
        {
            return true;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimatorStateInfo info = new AnimatorStateInfo();
            info.m_Speed = m_Speed;
            info.m_Length = 1f;
            LayerState state;
            if (m_States.TryGetValue(layerIndex, out state))
            {
                info.m_FullPath = state.FullPathHash;
                info.m_ShortName = state.ShortNameHash;
                info.m_Length = StateLength(state);
                info.m_NormalizedTime = NormalizedTime(layerIndex, state);
                AnimationClip clip = ClipOf(state);
                info.m_Loop = clip != null && clip.isLooping;
            }
            return info;
        }

        public bool IsInTransition(int layerIndex)
        {
            // Always false, since states change at once here; Unity returns true while a
            // transition on the layer runs.
            return false;
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            LayerState state;
            if (!m_States.TryGetValue(layerIndex, out state) || state.ShortName == null)
            {
                return new AnimatorClipInfo[0];
            }
            return new[] { new AnimatorClipInfo { m_Clip = ClipOf(state), m_Weight = 1f } };
        }

        #endregion

        #region Control

        /// <summary>Steps the animator's clock by deltaTime (times nothing: speed applies when states read it).</summary>
        public void Update(float deltaTime)
        {
            m_ManualTime += deltaTime;
        }

        public void StopPlayback()
        {
        }

        /// <summary>The controller's state machine behaviours: none are attached here.</summary>
        public T[] GetBehaviours<T>() where T : StateMachineBehaviour
        {
            return new T[0];
        }

        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            return null;
        }

        #endregion
    }
}
