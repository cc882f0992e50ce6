/*
 * Carries an attached ice player like a rocket through a timed state machine. Ignite plays a sound
 * and starts a countdown. When the countdown ends, Update makes the player's rigidbody dynamic,
 * launches it upward and disables its collider, then wobbles its rotation at random each frame and
 * re-aims the velocity along the new up axis. When the flight lifetime from IceRules runs out, it
 * plays an explosion, removes vertical speed and destroys itself. AttachPlayer must come before
 * ignition for a player to be moved.
 */
namespace Frantics.Ice
{
    using System;
    using System.Runtime.CompilerServices;
    using GalvoNor;
    using GalvoNor.Audio;
    using UnityEngine;

    public class IceBottleRocket : GalvoNor.BaseGameObject, IIceSceneContextInjector
    {
        [SerializeField]
        private GameObject m_ExplosionPrefab;
        private AudioClipHandle m_ExplodeSound;
        private AudioClipHandle m_IgniteSound;
        [SerializeField]
        private GameObject m_IgnitionPrefab;
        private GameObject m_Explosion;
        private float m_IgniteCountDown;
        private IcePlayer m_Player;
        private float m_CurrentLifeTime;
        /// <summary>
        /// Defaults to Idle, in which Update does nothing until Ignite is called.
        /// </summary>
        private State m_State;

        public IceSceneContext IceSceneContext { get; set; }

        protected override void Awake()
        {
            base.Awake();
            this.Inject(gameObject);
        }

        protected override void OnDestroy()
        {
            if (m_Player != null)
            {
                // The field is cleared before RemoveBottleRocket, so any call back into
                // DetachPlayer from there finds no player and cannot recurse.
                IcePlayer player = m_Player;
                m_Player = null;
                player.RemoveBottleRocket(this);
            }
            m_IgniteSound = AudioClipHandle.ReleaseHandle(m_IgniteSound);
            m_ExplodeSound = AudioClipHandle.ReleaseHandle(m_ExplodeSound);
            if (m_Explosion != null)
            {
                Destroy(m_Explosion);
            }
            base.OnDestroy();
        }

        private void Update()
        {
            switch (m_State)
            {
                case State.Ignited:
                    // The countdown ticks while positive; the frame it is at zero or below
                    // launches instead.
                    if (m_IgniteCountDown > 0f)
                    {
                        m_IgniteCountDown -= Time.deltaTime;
                    }
                    else
                    {
                        m_State = State.Flying;
                        m_CurrentLifeTime = IceRules.Instance.SabotageBottleRocketLifeTime;
                        if (m_IgnitionPrefab != null)
                        {
                            GameObject O = UnityEngine.Object.Instantiate<GameObject>(m_IgnitionPrefab, transform, false);
                            // The ignition effect is parented to the rocket, so it ends with the
                            // flight lifetime or with the rocket, whichever comes first.
                            UnityEngine.Object.Destroy(O, m_CurrentLifeTime);
                        }
                        if (m_Player != null)
                        {
                            // Kinematic bodies ignore velocity, so this must happen before the
                            // velocity is set.
                            m_Player.cachedRigidbody.isKinematic = false;
                            var _velocity = m_Player.cachedRigidbody.velocity;
                            _velocity.y = IceRules.Instance.SabotageBottleRocketSpeed;
                            // Only the vertical component is replaced before the vector is rotated
                            // by the rocket's local rotation. After AttachPlayer that rotation is
                            // identity, so an attached launch keeps the velocity as built.
                            _velocity = cachedTransform.localRotation * _velocity;
                            m_Player.cachedRigidbody.velocity = _velocity;
                            if (m_Player.Collider != null)
                            {
                                m_Player.Collider.enabled = false;
                            }
                        }
                    }
                    break;

                case State.Flying:
                    if (m_CurrentLifeTime > 0)
                    {
                        // The wobble acts on the player when one is attached, otherwise on the
                        // rocket itself.
                        Transform _entityTransform = cachedTransform;
                        if (m_Player != null)
                        {
                            _entityTransform = m_Player.cachedTransform;
                        }
                        float _fuzzyAngle = IceRules.Instance.SabotageBottleRocketFuzzyAngle;
                        var _X = UnityEngine.Random.Range(-_fuzzyAngle, _fuzzyAngle);
                        var _Z = UnityEngine.Random.Range(-_fuzzyAngle, _fuzzyAngle);
                        // A random tilt of up to the fuzzy angle about X and Z, with no turn about
                        // Y; for example, each can be anywhere within ±10 degrees.
                        var _fuzzRotation = Quaternion.Euler(_X, 0, _Z);
                        if (IceRules.Instance.SabotageBottleRocketFuzzyMultiplied)
                        {
                            // When multiplied, the tilt is relative to the current rotation, so
                            // wobble can build up over frames. Otherwise the target is a small
                            // tilt near identity, which pulls the body back toward upright.
                            _fuzzRotation = _entityTransform.localRotation * _fuzzRotation;
                        }
                        float _applySpeed = IceRules.Instance.SabotageBottleRocketFuzzyApplySpeed;
                        // The lerp factor scales with frame time: at an apply speed of 5 and 0.02
                        // s frames, the rotation moves a tenth of the way each frame.
                        var _applyRotation = Quaternion.Lerp(_entityTransform.localRotation, _fuzzRotation, _applySpeed * Time.deltaTime);
                        _entityTransform.localRotation = _applyRotation;
                        if (m_Player != null)
                        {
                            var _velocity = m_Player.cachedRigidbody.velocity;
                            // Speed is kept but redirected along the rotated up axis, so the
                            // player moves where its body now points.
                            _velocity = _applyRotation * (Vector3.up * _velocity.magnitude);
                            m_Player.cachedRigidbody.velocity = _velocity;
                        }

                        m_CurrentLifeTime -= Time.deltaTime;
                    }
                    else
                    {
                        m_ExplodeSound = AudioHelper.PlayAudio(AudioList.Sounds.ICE_BOTTLE_EXPLODE);
                        m_State = State.Exploded;
                        if (m_Player != null)
                        {
                            var _velocity = m_Player.cachedRigidbody.velocity;
                            // Only the horizontal part of the velocity is kept at the explosion.
                            _velocity.y = 0;
                            m_Player.cachedRigidbody.velocity = _velocity;
                        }
                        if (m_ExplosionPrefab != null)
                        {
                            GameObject explosion = Instantiate(m_ExplosionPrefab, transform.position, Quaternion.identity);
                            // Spawned unparented at the rocket's position, so it outlives the
                            // rocket's destruction below for its own 2 s.
                            Destroy(explosion, 2f);
                        }
                        // OnDestroy then detaches the player and releases both sound handles.
                        Destroy(gameObject);
                    }
                    break;

                case State.Exploded:
                    break;
            }
        }

        public void AttachPlayer(IcePlayer icePlayer)
        {
            // Releases any previous player first, so a rocket is linked to one player at most.
            DetachPlayer();
            m_Player = icePlayer;
            // The player takes on the rocket's orientation, and the rocket resets to identity so
            // that, as a child, it does not add its rotation a second time.
            m_Player.cachedTransform.localRotation = cachedTransform.localRotation;
            cachedTransform.localRotation = Quaternion.identity;
            // Passing false keeps the local values set here instead of the world pose; the
            // IceRules offset then places the rocket on the player.
            cachedTransform.SetParent(icePlayer.cachedTransform, false);
            cachedTransform.localPosition = IceRules.Instance.SabotageBottleRocketOffset;
        }

        public void DetachPlayer()
        {
            if (m_Player != null)
            {
                IcePlayer player = m_Player;
                m_Player = null;
                player.RemoveBottleRocket(this);
            }
            cachedTransform.SetParent(null);
        }

        [ContextMenu("Ignite")]
        public void Ignite()
        {
            m_IgniteSound = AudioHelper.PlayAudio(AudioList.Sounds.ICE_BOTTLE_IGNITE);
            // Calling this again restarts the countdown from the full ignition time, even
            // mid-flight.
            m_IgniteCountDown = IceRules.Instance.SabotageBottleRocketIgnitionTime;
            m_State = State.Ignited;
        }

        [ContextMenu("Reset")]
        public void Reset()
        {
            // Only the state is reset; the countdown, lifetime and player link keep their values.
            // Unity's editor also calls a method with this name when the component is reset in the
            // inspector.
            m_State = State.Idle;
        }

        private enum State
        {
            Idle,
            Ignited,
            Flying,
            Exploded
        }
    }
}
