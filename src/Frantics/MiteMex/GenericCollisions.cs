/*
 * Reacts to a rigidbody's collisions by spawning timed effect prefabs, cancelling upward velocity,
 * adding impulse bounces and pushes, ending landings, breaking dashes and reporting these through
 * GalvoNor.KNEvents. OnCollisionEnter takes one of four paths. The other object may carry this
 * component and be a player; carry it, not be a player, and be tagged Ground while this controller
 * is airborne; carry it but be neither; or lack the component, in which case only a dash collision
 * is reported. GenericPhysicsController state (InAir, dash flags, PlayerID, its rigidbody) is read
 * and written on both objects.
 */
using UnityEngine;

namespace Frantics.MiteMex
{
    /// <summary>
    /// RequireComponent guarantees that any object with this component also has a
    /// GenericPhysicsController. That is why the other object's PhysicsController is used without a
    /// null check once GetComponent finds GenericCollisions on it.
    /// </summary>
    [RequireComponent(typeof(Rigidbody), typeof(GenericPhysicsController))]
    public class GenericCollisions : MonoBehaviour
    {
        #region Variables
        [SerializeField] GenericPhysicsController m_PhysicsController;

        /// <summary>
        /// Other instances read this through IsPlayer to choose their player or non-player path
        /// when they hit this object.
        /// </summary>
        [SerializeField] bool b_IsPlayer = true;

        [SerializeField] bool m_ShakeCameraOnCollisionPlayer;
        [SerializeField] bool m_ShakeCameraOnCollisionGround;

        [Header("Collision with other players")]

        [SerializeField] bool b_FallOnPlayerCollision = true;
        [SerializeField] bool m_BreaksDashPlayer = true;

        [SerializeField] float m_ExtraBounceForcePlayer;
        [SerializeField] bool m_LimitBounceForcePlayerActive;
        /// <summary>
        /// Used as per-axis absolute limits when m_LimitBounceForcePlayerActive is set; each Limit
        /// vector below follows the same pattern with its own switch.
        /// </summary>
        [SerializeField] Vector3 m_LimitBounceForcePlayer = Vector3.zero;

        [SerializeField] bool m_ExtraPushPlayerOnlyWithDash;
        [SerializeField] float m_ExtraPushForcePlayer;
        [SerializeField] bool m_LimitPushForcePlayerActive;
        [SerializeField] Vector3 m_LimitPushForcePlayer = Vector3.zero;

        [SerializeField] GameObject m_CollisionEffectPlayer;
        [SerializeField] float m_CollisionEffectPlayerTime = 1.1f;
        [SerializeField] Vector3 m_CollisionEffectPlayerOffset = Vector3.zero;

        /// <summary>
        /// When set, a landing spawns the player effect with its offset and lifetime instead of the
        /// ground effect.
        /// </summary>
        [SerializeField] bool m_UsePlayerEffectForGround = true;

        [Header("Collision with ground")]

        [SerializeField] float m_ExtraBounceForceGround;
        [SerializeField] bool m_LimitBounceForceGroundActive;
        [SerializeField] Vector3 m_LimitBounceForceGround = Vector3.zero;

        [SerializeField] GameObject m_CollisionEffectGround;
        [SerializeField] float m_CollisionEffectGroundTime = 1.1f;
        [SerializeField] Vector3 m_CollisionEffectGroundOffset = Vector3.zero;

        [Header("Default collisions")]

        [SerializeField] bool b_FallOnDefaultCollision = false;
        [SerializeField] bool m_BreaksDashDefault = true;

        [SerializeField] bool m_UsePlayerEffectForDefault = true;
        [SerializeField] float m_ExtraBounceForceDefault;
        [SerializeField] bool m_LimitBounceForceDefaultActive;
        [SerializeField] Vector3 m_LimitBounceForceDefault = Vector3.zero;

        [SerializeField] float m_ExtraPushForceDefault;
        [SerializeField] bool m_ExtraPushDefaultOnlyWithDash;
        [SerializeField] bool m_LimitPushForceDefaultActive;
        [SerializeField] Vector3 m_LimitPushForceDefault = Vector3.zero;

        [SerializeField] GameObject m_CollisionEffectDefault;
        [SerializeField] float m_CollisionEffectDefaultTime = 1.1f;
        [SerializeField] Vector3 m_CollisionEffectDefaultOffset = Vector3.zero;

        Rigidbody m_Rigidbody;
        /// <summary>
        /// Uniform scale given to every spawned effect. It stays 0 until SetCollisionEffectScale is
        /// called, so effects spawn at zero scale before then.
        /// </summary>
        float m_CurrentEffectScale;
        #endregion

        #region Getters/Setters
        /// <summary>
        /// Other instances read this through the collided object's GenericCollisions to get its
        /// PlayerID, InAir flag and rigidbody.
        /// </summary>
        public GenericPhysicsController PhysicsController
        {
            get { return m_PhysicsController; }
            set { m_PhysicsController = value; }
        }

        public bool IsPlayer
        {
            get { return b_IsPlayer; }
            set { b_IsPlayer = value; }
        }

        public bool UsePlayerEffectForGround
        {
            get { return m_UsePlayerEffectForGround; }
            set { m_UsePlayerEffectForGround = value; }
        }

        public bool ShakeCameraOnCollisionPlayer
        {
            get { return m_ShakeCameraOnCollisionPlayer; }
            set { m_ShakeCameraOnCollisionPlayer = value; }
        }

        public bool ShakeCameraOnCollisionGround
        {
            get { return m_ShakeCameraOnCollisionGround; }
            set { m_ShakeCameraOnCollisionGround = value; }
        }


        #endregion

        #region Functions
        public void Awake()
        {
            m_Rigidbody = gameObject.GetComponent<Rigidbody>();
            // Replaces whatever was assigned in the inspector with the GenericPhysicsController on
            // this object.
            m_PhysicsController = gameObject.GetComponent<GenericPhysicsController>();
        }

        private void OnCollisionEnter(Collision colInfo)
        {
            GenericCollisions _colPlayer = colInfo.collider.gameObject.GetComponent<GenericCollisions>();
            if (_colPlayer != null)
            {
                // The two directions are opposite. With this object at the origin and the other at
                // (2,0,0), _bounceDirection is (1,0,0) and pushes the other object, while
                // _pushDirection is (-1,0,0) and bounces this one.
                Vector3 _bounceDirection = (_colPlayer.transform.position - transform.position).normalized;
                Vector3 _pushDirection = (transform.position - _colPlayer.transform.position).normalized;

                if (_colPlayer.IsPlayer)
                {
                    // Raised on every contact with a player, before any effect or force is
                    // applied.
                    GalvoNor.KNEvents.Instance.Raise(

                        new JumpEvents.OtherPlayerCollision()
                        {
                            m_PlayerID = PhysicsController.PlayerID,
                            m_HittedPlayerID = _colPlayer.PhysicsController.PlayerID,
                            collisionInfo = colInfo
                        }
                    );

                    if (m_CollisionEffectPlayer != null)
                    {
                        GameObject _collisionEffect = Instantiate(m_CollisionEffectPlayer);
                        // The effect is placed at the first contact point plus the offset and
                        // destroyed after the configured time.
                        _collisionEffect.transform.position = colInfo.contacts[0].point + m_CollisionEffectPlayerOffset;
                        _collisionEffect.transform.localScale = Vector3.one * m_CurrentEffectScale;
                        Destroy(_collisionEffect, m_CollisionEffectPlayerTime);
                    }

                    if (b_FallOnPlayerCollision)
                    {
                        // Only upward speed is cancelled, so an object that is already falling
                        // keeps its downward velocity, and horizontal motion is unchanged.
                        if (m_Rigidbody.velocity.y > 0.0f)
                        {
                            Vector3 _velocity = m_Rigidbody.velocity;
                            _velocity.y = 0.0f;
                            m_Rigidbody.velocity = _velocity;
                        }
                    }

                    if (m_ExtraPushForcePlayer > 0.0f)
                    {
                        // && binds tighter than ||. The push therefore applies whenever it is not
                        // restricted to dashes, or when it is restricted and the dash is active.
                        if (m_ExtraPushPlayerOnlyWithDash && PhysicsController.DashDurationActive || !m_ExtraPushPlayerOnlyWithDash)
                        {
                            // The upward tilt depends on this object being in the air: adding
                            // (0,1,0) to (1,0,0) and normalising gives about (0.707,0.707,0). The
                            // impulse goes onto the other object's rigidbody.
                            if (m_PhysicsController.InAir)
                                _bounceDirection = (_bounceDirection + new Vector3(0.0f, 1.0f, 0.0f)).normalized;

                            Vector3 _force = ExtraPlayerPushForceClamp(_bounceDirection * m_ExtraPushForcePlayer);

                            _colPlayer.PhysicsController.PhysicsRigidbody.AddForce(_force, ForceMode.Impulse);
                        }
                    }
                    
                    if (m_ExtraBounceForcePlayer > 0.0f)
                    {
                        // Here the tilt depends on the other object being in the air, and the
                        // impulse goes onto this object's own rigidbody.
                        if (_colPlayer.PhysicsController.InAir)
                            _pushDirection = (_pushDirection + new Vector3(0.0f, 1.0f, 0.0f)).normalized;

                        Vector3 _force = ExtraPlayerBounceForceClamp(_pushDirection * m_ExtraBounceForcePlayer);

                        m_PhysicsController.PhysicsRigidbody.AddForce(_force, ForceMode.Impulse);
                    }
                  

                    // Reported whenever the dash duration is active, whether or not the dash is
                    // broken below.
                    if (PhysicsController.DashDurationActive)
                    {
                        GalvoNor.KNEvents.Instance.Raise(

                            new JumpEvents.DashCollision()
                            {
                                m_PlayerID = PhysicsController.PlayerID,
                                m_HittedPlayerID = _colPlayer.PhysicsController.PlayerID,
                                collisionInfo = colInfo
                            }
                        );
                    }

                    // The dash is broken only when this component allows it and the controller's
                    // DashStopOnCollision also permits it.
                    if (m_BreaksDashPlayer && PhysicsController.DashStopOnCollision)
                    {
                        PhysicsController.DashBreak();
                    }

                }
                else
                {
                    // Runs on any contact with a Ground-tagged non-player, even while grounded; |=
                    // keeps the Rigidbody's existing constraints and adds the Y freeze.
                    if (m_PhysicsController.StayGroundedAfterLand && colInfo.collider.CompareTag("Ground"))
                    { 
                        m_Rigidbody.constraints |= RigidbodyConstraints.FreezePositionY;
                    }
                    // Only a contact while InAir counts as a landing; a Ground contact while
                    // already grounded falls through to the default path below.
                    if (m_PhysicsController.InAir && colInfo.collider.CompareTag("Ground"))
                    {
                        m_PhysicsController.InAir = false;

                        if (m_UsePlayerEffectForGround)
                        {
                            if (m_CollisionEffectPlayer != null)
                            {
                                GameObject _collisionEffect = Instantiate(m_CollisionEffectPlayer);
                                _collisionEffect.transform.position = colInfo.contacts[0].point + m_CollisionEffectPlayerOffset;
                                _collisionEffect.transform.localScale = Vector3.one * m_CurrentEffectScale;
                                Destroy(_collisionEffect, m_CollisionEffectPlayerTime);
                            }
                        }
                        else
                        {
                            if (m_CollisionEffectGround != null)
                            {
                                GameObject _collisionEffect = Instantiate(m_CollisionEffectGround);
                                _collisionEffect.transform.position = colInfo.contacts[0].point + m_CollisionEffectGroundOffset;
                                _collisionEffect.transform.localScale = Vector3.one * m_CurrentEffectScale;
                                Destroy(_collisionEffect, m_CollisionEffectGroundTime);
                            }
                        }

                        if (m_ExtraBounceForceGround > 0.0f)
                        {
                            // The bounce follows the first contact normal. InAir is set back to
                            // true before the impulse, so the controller stays airborne, yet
                            // JumpEnd is still raised below.
                            Vector3 _force = ExtraGroundForceClamp(colInfo.contacts[0].normal * m_ExtraBounceForceGround);
                            m_PhysicsController.InAir = true;
                            m_PhysicsController.PhysicsRigidbody.AddForce(_force, ForceMode.Impulse);
                        }

                        GalvoNor.KNEvents.Instance.Raise(
                            new JumpEvents.JumpEnd()
                            {
                                m_PlayerID = m_PhysicsController.PlayerID
                            }
                        );
                    }
                    else
                    {
                        // Default path: a non-player contact that is not a landing, which includes
                        // Ground contacts while grounded.
                        if (b_FallOnDefaultCollision)
                        {
                            if (m_Rigidbody.velocity.y > 0.0f)
                            {
                                Vector3 _velocity = m_Rigidbody.velocity;
                                _velocity.y = 0.0f;
                                m_Rigidbody.velocity = _velocity;
                            }
                        }

                        // The player effect is the default choice here; otherwise the default
                        // effect is used, each with its own offset and lifetime.
                        if (m_UsePlayerEffectForDefault)
                        {
                            if (m_CollisionEffectPlayer != null)
                            {
                                GameObject _collisionEffect = Instantiate(m_CollisionEffectPlayer);
                                _collisionEffect.transform.position = colInfo.contacts[0].point + m_CollisionEffectPlayerOffset;
                                _collisionEffect.transform.localScale = Vector3.one * m_CurrentEffectScale;
                                Destroy(_collisionEffect, m_CollisionEffectPlayerTime);
                            }
                        }
                        else
                        {
                            if (m_CollisionEffectDefault != null)
                            {
                                GameObject _collisionEffect = Instantiate(m_CollisionEffectDefault);
                                _collisionEffect.transform.position = colInfo.contacts[0].point + m_CollisionEffectDefaultOffset;
                                _collisionEffect.transform.localScale = Vector3.one * m_CurrentEffectScale;
                                Destroy(_collisionEffect, m_CollisionEffectDefaultTime);
                            }
                        }

                        if (m_ExtraPushForceDefault > 0.0f)
                        {
                            // Same dash rule as the player push. The other object has a
                            // GenericPhysicsController through RequireComponent, so the impulse
                            // lands on its rigidbody.
                            if (m_ExtraPushDefaultOnlyWithDash && PhysicsController.DashDurationActive || !m_ExtraPushDefaultOnlyWithDash)
                            {
                                if (m_PhysicsController.InAir)
                                    _bounceDirection = (_bounceDirection + new Vector3(0.0f, 1.0f, 0.0f)).normalized;

                                Vector3 _force = ExtraDefaultPushForceClamp(_bounceDirection * m_ExtraPushForceDefault);

                                _colPlayer.PhysicsController.PhysicsRigidbody.AddForce(_force, ForceMode.Impulse);
                            }
                        }

                        // Bounces this object away from the other one, tilted upward when the
                        // other one is in the air.
                        if (m_ExtraBounceForceDefault > 0.0f)
                        {
                            if (_colPlayer.PhysicsController.InAir)
                                _pushDirection = (_pushDirection + new Vector3(0.0f, 1.0f, 0.0f)).normalized;

                            Vector3 _force = ExtraDefaultBounceForceClamp(_pushDirection * m_ExtraBounceForceDefault);

                            m_PhysicsController.PhysicsRigidbody.AddForce(_force, ForceMode.Impulse);
                        }

                        // Non-player targets are reported with -1 as the hit player ID.
                        if (PhysicsController.DashDurationActive)
                        {
                            GalvoNor.KNEvents.Instance.Raise(

                                new JumpEvents.DashCollision()
                                {
                                    m_PlayerID = PhysicsController.PlayerID,
                                    m_HittedPlayerID = -1,
                                    collisionInfo = colInfo
                                }
                            );
                        }
                        
                        if (m_BreaksDashDefault && PhysicsController.DashStopOnCollision)
                        {
                            PhysicsController.DashBreak();
                        }
                    }
                }
            }
            else
            {
                // Objects without this component only ever produce this dash report; no effect,
                // force or landing handling happens for them.
                if (PhysicsController.DashDurationActive)
                {
                    GalvoNor.KNEvents.Instance.Raise(

                        new JumpEvents.DashCollision()
                        {
                            m_PlayerID = PhysicsController.PlayerID,
                            m_HittedPlayerID = -1,
                            collisionInfo = colInfo
                        }
                    );
                }
            }
            
        }

        /// <summary>
        /// The new scale applies only to effects spawned after this call; effects already spawned
        /// keep theirs.
        /// </summary>
        public void SetCollisionEffectScale(float newScale)
        {
            m_CurrentEffectScale = newScale;
        }

        /// <summary>
        /// When limiting is on, each axis is clamped independently to [-limit, +limit], which can
        /// change the direction: (12,3,0) with limit (5,5,5) gives (5,3,0). A zero limit on an axis
        /// zeroes that axis.
        /// </summary>
        private Vector3 ExtraGroundForceClamp(Vector3 force)
        {
            if (!m_LimitBounceForceGroundActive)
                return force;

            return new Vector3(
                Mathf.Clamp(force.x, -m_LimitBounceForceGround.x, m_LimitBounceForceGround.x),
                Mathf.Clamp(force.y, -m_LimitBounceForceGround.y, m_LimitBounceForceGround.y),
                Mathf.Clamp(force.z, -m_LimitBounceForceGround.z, m_LimitBounceForceGround.z)
            );
        }

        /// <summary>
        /// Same per-axis clamp using the player bounce limit; the helpers below differ only in
        /// which switch and limit vector they read.
        /// </summary>
        private Vector3 ExtraPlayerBounceForceClamp(Vector3 force)
        {
            if (!m_LimitBounceForcePlayerActive)
                return force;

            return new Vector3(
                Mathf.Clamp(force.x, -m_LimitBounceForcePlayer.x, m_LimitBounceForcePlayer.x),
                Mathf.Clamp(force.y, -m_LimitBounceForcePlayer.y, m_LimitBounceForcePlayer.y),
                Mathf.Clamp(force.z, -m_LimitBounceForcePlayer.z, m_LimitBounceForcePlayer.z)
            );
        }

        private Vector3 ExtraPlayerPushForceClamp(Vector3 force)
        {
            if (!m_LimitPushForcePlayerActive)
                return force;

            return new Vector3(
                Mathf.Clamp(force.x, -m_LimitPushForcePlayer.x, m_LimitPushForcePlayer.x),
                Mathf.Clamp(force.y, -m_LimitPushForcePlayer.y, m_LimitPushForcePlayer.y),
                Mathf.Clamp(force.z, -m_LimitPushForcePlayer.z, m_LimitPushForcePlayer.z)
            );
        }

        private Vector3 ExtraDefaultBounceForceClamp(Vector3 force)
        {
            if (!m_LimitBounceForceDefaultActive)
                return force;

            return new Vector3(
                Mathf.Clamp(force.x, -m_LimitBounceForceDefault.x, m_LimitBounceForceDefault.x),
                Mathf.Clamp(force.y, -m_LimitBounceForceDefault.y, m_LimitBounceForceDefault.y),
                Mathf.Clamp(force.z, -m_LimitBounceForceDefault.z, m_LimitBounceForceDefault.z)
            );
        }

        private Vector3 ExtraDefaultPushForceClamp(Vector3 force)
        {
            if (!m_LimitPushForceDefaultActive)
                return force;

            return new Vector3(
                Mathf.Clamp(force.x, -m_LimitPushForceDefault.x, m_LimitPushForceDefault.x),
                Mathf.Clamp(force.y, -m_LimitPushForceDefault.y, m_LimitPushForceDefault.y),
                Mathf.Clamp(force.z, -m_LimitPushForceDefault.z, m_LimitPushForceDefault.z)
            );
        }

        private Vector3 ExtraForceClamp(Vector3 force)
        {
            return new Vector3(
                force.x,
                Mathf.Clamp(force.y, 0.0f, 15.0f),
                force.z
            );
        }
        #endregion
    }
}
