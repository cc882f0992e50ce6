/*
 * Runs a thrown bomb as a state machine. InitializeParameters builds the five states and starts in
 * HELD, where the bomb follows its owner; ThrowBomb moves to THROWN with the collider off for a
 * short delay, and the first collision while thrown deploys it. A deployed bomb turns physical
 * once it is far enough from its owner and explodes after BombLifeTime, stunning and knocking back
 * FinalPlayers in a vertical capsule, then destroys itself after BombRespawnDelay. The game-ended
 * event disables it, and while it is deployed with mega indicators on it draws its blast range
 * each frame as a fan of sphere casts.
 */
namespace Frantics.Final
{
    using UnityEngine;
    using GalvoNor;
    using Frantics.Avatars;
    using Frantics.PlayerComponents;

    public class FinalBomb : FiniteStateMachine
    {
        [SerializeField, Header("General Bomb Configuration Settings")] private GameObject m_Visuals;
        [SerializeField] private Transform m_RangeIndicator;
        /// <summary>
        /// Offset in the owner's local axes; at its zero default the held bomb sits exactly on the
        /// owner's position.
        /// </summary>
        private Vector3 m_CarryOffset = Vector3.zero;
        /// <summary>
        /// Seconds the collider stays disabled after entering THROWN, before ActivateCollider turns
        /// it back on.
        /// </summary>
        private float m_DelayCollider = 0.3f;
        private ServerPlayer m_Owner;
        /// <summary>
        /// Set by InitializeParameters; OnRenderObject reads Players[0] for the range material, so
        /// the list must be non-empty when mega indicators draw.
        /// </summary>
        private System.Collections.Generic.List<ServerPlayer> Players;

        private Collider m_cachedCollider;
        public Collider cachedCollider
        {
            get
            {
                if (m_cachedCollider == null)
                    m_cachedCollider = GetComponent<Collider>();
                return m_cachedCollider;
            }
        }

        private float m_CurrentExplosionRange;
        private float m_ColliderRadius;
        /// <summary>
        /// Set once the deployed bomb has moved past BombMakePhysicalDistance; it keeps
        /// OnDeployedUpdate from enabling physics again every frame.
        /// </summary>
        private bool m_HasBecomePhysicalAfterDeploy;
        private bool m_ShowRangeIndicator;
        private int m_RangeIndicatorLayerMask;

        private FSMState m_HeldState;
        private FSMState m_DeployedState;
        private FSMState m_ExplodingState;
        private FSMState m_DisabledState;
        private FSMState m_ThrownState;

        public enum EBombState
        {
            HELD,
            DEPLOYED,
            EXPLODING,
            DISABLED,
            THROWN
        }

        protected override void Awake()
        {
            base.Awake();

            // The listener added here is removed in OnDestroy, and the placed-item event is paired
            // with the removal event raised there.
            KNEvents.Instance.AddListener<FinalGameState.GameEndedEvent>(OnGameEnded);

            // Notify game we placed an item
            KNEvents.Instance.Raise(new Final_PlacedItem(gameObject));
        }

        private void OnGameEnded(FinalGameState.GameEndedEvent e)
        {
            ChangeState(EBombState.DISABLED);
        }

        public void InitializeParameters(System.Collections.Generic.List<ServerPlayer> Players)
        {
            this.Players = Players;
            cachedRigidbody.constraints = RigidbodyConstraints.None;
            Initialize();
        }

        private void Initialize()
        {
            // Gives m_ExplosionCoroutine an iterator before any state exists, so the StopCoroutine
            // calls in OnExplodingEnter and OnDisabledEnter have one to pass.
            m_ExplosionCoroutine = Explosion();

            m_HeldState = CreateState(EBombState.HELD, OnHeldUpdate, OnHeldEnter);
            m_DeployedState = CreateState(EBombState.DEPLOYED, OnDeployedUpdate, OnDeployedEnter);
            m_ExplodingState = CreateState(EBombState.EXPLODING, null, OnExplodingEnter);
            m_DisabledState = CreateState(EBombState.DISABLED, null, OnDisabledEnter);
            m_ThrownState = CreateState(EBombState.THROWN, OnThrownUpdate, OnThrownEnter, OnThrownExit);

            // Entering HELD runs OnHeldEnter now: visuals on, collider off, and a kinematic body
            // snapped to the owner if SetPlayer came first.
            ChangeState(m_HeldState);

            m_CurrentExplosionRange = FinalRules.Instance.BombExplosionRange;
            // Requires the bomb's collider to be a SphereCollider; any other collider type makes
            // this cast throw.
            m_ColliderRadius = ((SphereCollider)cachedCollider).radius;

            // A layer mask of 0 selects no layers for the sphere casts in OnRenderObject.
            m_RangeIndicatorLayerMask = 0;
        }

        private void OnThrownUpdate()
        {
        }

        private void OnThrownEnter(FSMState fromState)
        {
            D.GameLog("Thrown enter", null);
            cachedCollider.enabled = false;
            StartCoroutine(ActivateCollider());
        }

        private System.Collections.IEnumerator ActivateCollider()
        {
            yield return new WaitForSeconds(m_DelayCollider);
            cachedCollider.enabled = true;
        }

        private void OnThrownExit(FSMState toState)
        {
            D.GameLog("Thrown exit", null);
            // Leaving THROWN clears linear and angular velocity, so a deployed bomb starts at
            // rest.
            cachedRigidbody.velocity = Vector3.zero;
            cachedRigidbody.angularVelocity = Vector3.zero;
        }

        private void OnHeldEnter(FSMState fromState)
        {
            D.GameLog("Held enter ", null);
            m_Visuals.SetActive(true);
            cachedCollider.enabled = false;
            cachedRigidbody.isKinematic = true;
            if (m_Owner != null)
            {
                // Offset along the owner's right, up and forward axes: an offset of (0, 1, 0.5)
                // would put the bomb 1 unit above and 0.5 in front of the owner, whichever way
                // they face.
                cachedTransform.position = m_Owner.cachedTransform.position
                                            + m_Owner.cachedTransform.right * m_CarryOffset.x
                                            + m_Owner.cachedTransform.up * m_CarryOffset.y
                                            + m_Owner.cachedTransform.forward * m_CarryOffset.z;
                cachedTransform.rotation = m_Owner.cachedTransform.rotation;
            }

            if (m_RangeIndicator != null)
            {
                m_RangeIndicator.gameObject.SetActive(false);
            }
            m_ShowRangeIndicator = false;
        }

        private void OnHeldUpdate()
        {
            if (m_Owner != null)
            {
                cachedTransform.position = m_Owner.cachedTransform.position
                                            + m_Owner.cachedTransform.right * m_CarryOffset.x
                                            + m_Owner.cachedTransform.up * m_CarryOffset.y
                                            + m_Owner.cachedTransform.forward * m_CarryOffset.z;
                cachedTransform.rotation = m_Owner.cachedTransform.rotation;
            }
        }

        private void OnDeployedEnter(FSMState fromState)
        {
            D.GameLog("Deploy enter ", null);
            if (m_RangeIndicator != null)
            {
                // With mega indicators the indicator object is left at unit scale and is not
                // activated here, because OnRenderObject draws the range in its local space
                // instead.
                if (FinalRules.Instance.EnableMegaIndicators)
                {
                    m_RangeIndicator.localScale = Vector3.one;
                }
                else
                {
                    m_RangeIndicator.gameObject.SetActive(true);
                    // Scale equals the blast diameter: an explosion range of 3 gives a scale of 6.
                    m_RangeIndicator.localScale = Vector3.one * (m_CurrentExplosionRange) * 2;
                }
            }
            m_ShowRangeIndicator = true;
        }

        private void OnDeployedUpdate()
        {
            if (m_Owner != null && !m_HasBecomePhysicalAfterDeploy)
            {
                // Compares squared distances to skip a square root: a make-physical distance of
                // 1.5 gives 2.25, so a bomb 2 units away (4 > 2.25) switches on its collider and
                // dynamic physics.
                float physicalDistanceSqr = FinalRules.Instance.BombMakePhysicalDistance * FinalRules.Instance.BombMakePhysicalDistance;
                float distanceSqr = (cachedTransform.position - m_Owner.cachedTransform.position).sqrMagnitude;
                if (distanceSqr > physicalDistanceSqr)
                {
                    cachedCollider.enabled = true;
                    cachedRigidbody.isKinematic = false;
                    m_HasBecomePhysicalAfterDeploy = true;
                }
            }
            if (m_RangeIndicator != null)
            {
                // Resets the indicator to world alignment every frame so it stays flat once the
                // bomb body can roll. OnRenderObject relies on this too, since its vertices are
                // world-axis offsets from the bomb.
                m_RangeIndicator.rotation = Quaternion.identity;
            }

            // Once the time in the current state passes BombLifeTime, Explode moves to EXPLODING,
            // which has no update callback, so this check stops running.
            if (CurrentStateTime > FinalRules.Instance.BombLifeTime)
            {
                Explode();
            }
        }

        private void OnExplodingEnter(FSMState fromState)
        {
            Hide();
            // Stops any earlier run and starts a fresh iterator, because a started C# iterator
            // cannot be rewound.
            StopCoroutine(m_ExplosionCoroutine);
            m_ExplosionCoroutine = Explosion();
            StartCoroutine(m_ExplosionCoroutine);
        }
        private System.Collections.IEnumerator m_ExplosionCoroutine;
        private System.Collections.IEnumerator Explosion()
        {
            AudioHelper.PlayAudio(AudioList.Sounds.LOCK_BOMB_EXPLODE);
            ParticleHelper.PlayParticleSystem(ParticleList.ParticleSystems.PRT_IMP_LOCKBOMBLEVEL1, cachedTransform.position, Vector3.up, 3, false);

            KNEvents.Instance.Raise(new LansaRex.CameraSystem.BaseModularCameraController.ShakeCamera()
            {
                duration = FinalRules.Instance.CameraShakeExplosionDuration,
                intensity = FinalRules.Instance.CameraShakeExplosionStrength
            });

            // A capsule from the bomb up BombHeightExplosionRange, with radius
            // m_CurrentExplosionRange; its rounded ends also reach m_CurrentExplosionRange below
            // the bomb and above the top point.
            var hitColliders = Physics.OverlapCapsule(
                cachedTransform.position,
                cachedTransform.position + (Vector3.up * FinalRules.Instance.BombHeightExplosionRange),
                m_CurrentExplosionRange
            );

            for (int i = 0; i < hitColliders.Length; i++)
            {
                int index = i;
                FinalPlayer player = hitColliders[index].GetComponent<FinalPlayer>();
                if (player != null)
                {
                    // Lock-bomb players are skipped, so they take no stun or knockback from bombs.
                    if (player is FP_Lock_Bomb)
                    {
                        continue;
                    }
                    // Knockback points away from the bomb and is tilted up. A player straight
                    // along +x with BombUpwardsCoef 0.5 gets (1, 0.5, 0), normalized to about
                    // (0.894, 0.447, 0), then scaled by BombExplosionForce.
                    Vector3 direction = player.transform.position - transform.position;
                    float distance = direction.magnitude;
                    direction.Normalize();
                    float upwardsCoef = FinalRules.Instance.BombUpwardsCoef;
                    direction.y += upwardsCoef;
                    direction.Normalize();

                    player.SetStunned();
                    player.ApplyHit(direction * FinalRules.Instance.BombExplosionForce, AudioList.Sounds.GEN_HIT);
                }
            }


            // The object stays hidden until this delay ends; if OnDisabledEnter stops the
            // coroutine first, Destroy is not reached.
            yield return new WaitForSeconds(FinalRules.Instance.BombRespawnDelay);
            Destroy(gameObject);
        }

        private void Hide()
        {
            cachedCollider.enabled = false;
            m_Visuals.SetActive(false);
            cachedRigidbody.isKinematic = true;
            if (m_RangeIndicator != null)
            {
                m_RangeIndicator.gameObject.SetActive(false);
            }
            m_ShowRangeIndicator = false;
        }

        private void OnDisabledEnter(FSMState fromState)
        {
            Hide();
            StopCoroutine(m_ExplosionCoroutine);
        }

        private void OnCollisionEnter(Collision collision)
        {
            D.GameLog("Collision Bomb " + collision.gameObject.name, null);
            // Both bombs are told to explode, but Explode only acts on a bomb in DEPLOYED, so a
            // held or thrown bomb is unaffected.
            if (FinalRules.Instance.BombExplodesOnImpactWithBomb)
            {
                FinalBomb bomb = collision.gameObject.GetComponent<FinalBomb>();
                if (bomb != null)
                {
                    bomb.Explode();
                    Explode();
                }
            }
            // The first contact while THROWN ends the flight: velocities are cleared and
            // DeployBomb moves to DEPLOYED, and the exit from THROWN clears them again.
            if (CurrentState == m_ThrownState)
            {
                D.GameLog("Collision Bomb during thrown state", null);
                cachedRigidbody.velocity = Vector3.zero;
                cachedRigidbody.angularVelocity = Vector3.zero;
                DeployBomb();
            }
            AudioHelper.PlayAudio(AudioList.Sounds.FINAL_BOMBLAND);
        }

        public void SetPlayer(ServerPlayer player)
        {
            m_Owner = player;
            var coloredRenderers = cachedGameObject.GetComponentsInChildren<PlayerColoredRenderer>(true);
            for (int i = 0; i < coloredRenderers.Length; ++i)
            {
                coloredRenderers[i].SetPlayer(player.PlayerData);
            }
        }

        public void ThrowBomb()
        {
            D.GameLog("Thrown Bomb", null);
            ChangeState(EBombState.THROWN);
            AudioHelper.PlayAudio(AudioList.Sounds.FINAL_BOMBTHROW);
        }

        public bool DeployBomb()
        {
            D.GameLog("Try to deploy Bomb", null);
            if (CanDeploy())
            {
                D.GameLog("Deploy Bomb", null);
                ChangeState(m_DeployedState);
                return true;
            }
            return false;
        }

        public bool CanDeploy()
        {
            // Only HELD and THROWN can deploy; in any other state DeployBomb returns false without
            // changing state.
            return (CurrentState == m_HeldState) || (CurrentState == m_ThrownState);
        }

        public void Explode()
        {
            if (CurrentState == m_DeployedState)
            {
                ChangeState(m_ExplodingState);
            }
        }

        public void Disable()
        {
            if (CurrentState != m_DisabledState)
            {
                ChangeState(m_DisabledState);
            }
        }

        public void OnRenderObject()
        {
            // Draws only while deployed, with mega indicators enabled and an indicator transform
            // assigned.
            if (!m_ShowRangeIndicator || (!FinalRules.Instance.EnableMegaIndicators) || (!m_RangeIndicator))
                return;

            var ServerSpecificAsset = ((FinalServerSpecificAssets)Players[0].SceneContext.ServerSpecificAssets);
            ServerSpecificAsset.RangeMaterial.SetPass(0);

            GL.PushMatrix();

            // Vertices below are in the indicator's local space, which OnDeployedEnter keeps at
            // unit scale and OnDeployedUpdate at identity rotation.
            GL.MultMatrix(m_RangeIndicator.transform.localToWorldMatrix);

            GL.Begin(GL.TRIANGLES);
            GL.Color(Color.white);

            int amountCasts = FinalRules.Instance.AmountMegaSphereCasts;
            float sphereRadius = FinalRules.Instance.SphereCastRadius;
            float visualY = FinalRules.Instance.MegaIndicatorY;
            float sphereCastStart = FinalRules.Instance.MegaIndicatorSphereCastY;
            float raycastDistance = m_CurrentExplosionRange;

            // Raycast origin will be the bomb pos so the explosion radius is visualized properly, increased heigh from the ground basically
            Vector3 namePosition = cachedTransform.position + new Vector3(0, sphereCastStart, 0);

            // First iteration  before the loop, we know the first one will be 0 radians since it is the start of the circle
            RaycastHit previousRaycastHit;
            // Angles step by 2π / amountCasts: with 8 casts, triangle i spans i·45° to (i+1)·45°,
            // and the last one ends at 360°, closing the fan on this first edge.
            float previousRadian = 2 * Mathf.PI / amountCasts * 0;
            Vector3 previousDirection = new Vector3(Mathf.Cos(previousRadian) * raycastDistance, 0, Mathf.Sin(previousRadian) * raycastDistance);
            // Each edge cast is made once and carried into the next triangle as its previous edge,
            // so a frame costs amountCasts + 1 sphere casts.
            bool previousDidHitSomething = Physics.SphereCast(namePosition, sphereRadius, previousDirection, out previousRaycastHit, raycastDistance, m_RangeIndicatorLayerMask);

            for (int i = 0; i < amountCasts; i++)
            {
                // Set the start of the current triangle
                GL.Vertex3(0, visualY, 0);

                RaycastHit currentRaycastHit;

                // Calculate new end position
                var currentRadian = 2 * Mathf.PI / amountCasts * (i + 1);
                var currentDirection = new Vector3(Mathf.Cos(currentRadian) * raycastDistance, 0, Mathf.Sin(currentRadian) * raycastDistance);
                bool currentDidHitSomething = Physics.SphereCast(namePosition, sphereRadius, currentDirection, out currentRaycastHit, raycastDistance, m_RangeIndicatorLayerMask);

                // A hit shortens the edge to the hit point, stored as an offset from the bomb, so
                // obstacles cut into the drawn range.
                if (currentDidHitSomething)
                {
                    // Because were gonna go from 0,0 where we draw the lines, just use the hit position directly, it will always be along the circle
                    var hitPos = currentRaycastHit.point - cachedTransform.position;
                    GL.Vertex3(hitPos.x, visualY, hitPos.z);
                }
                else
                {
                    // Without a hit, the edge sits on the full circle at distance
                    // m_CurrentExplosionRange.
                    var hitPos = currentDirection;
                    GL.Vertex3(hitPos.x, visualY, hitPos.z);
                }

                if (previousDidHitSomething)
                {
                    var hitPos = previousRaycastHit.point - cachedTransform.position;
                    GL.Vertex3(hitPos.x, visualY, hitPos.z);
                }
                else
                {
                    var hitPos = previousDirection;
                    GL.Vertex3(hitPos.x, visualY, hitPos.z);
                }

                previousDidHitSomething = currentDidHitSomething;
                previousRadian = currentRadian;
                previousDirection = currentDirection;
                previousRaycastHit = currentRaycastHit;
            }
            GL.End();
            GL.PopMatrix();
        }

        protected override void OnDestroy()
        {
            // Undoes Awake: drops the game-ended listener and raises the removal event paired with
            // the placed-item event.
            base.OnDestroy();

            KNEvents.Instance.RemoveListener<FinalGameState.GameEndedEvent>(OnGameEnded);

            // Notify game we removed an item
            KNEvents.Instance.Raise(new Final_RemovePlacedItem(gameObject));
        }
    }
}
