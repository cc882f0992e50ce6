/*
 * A coin that a player collects by touching it, through either a trigger or a collision. When
 * something with a ServerPlayer in its parents touches it, the coin disables its collider, credits
 * that player and clears their objective flag. Collected then plays a sound and a particle effect,
 * hides the coin or a chosen object, and optionally destroys it, handing it to PoolGeneratedObject
 * when that component is present. Setup configures and activates the coin; OnEnable re-enables its
 * collider and can play a drop animation along a curve.
 */
using System.Collections;
using System.Collections.Generic;
using Frantics.PlayerComponents;
using GalvoNor;
using UnityEngine;

namespace Frantics.MiteMex
{
    public class PickupCoin : BaseGameObject
    {
        [SerializeField]
        private ParticleList.ParticleSystems m_ParticleEffect;

        [SerializeField]
        private Transform m_CoinVisual;

        [SerializeField]
        private bool m_DropOnAwake;

        [SerializeField]
        private AnimationCurve m_DropCurve;

        [SerializeField]
        private GameObject m_ObjectToDestroy;

        [SerializeField]
        private bool m_DestroyOnPickup = true;

        /// <summary>
        /// The flags are written before SetActive(true), so OnEnable sees the new m_DropOnAwake
        /// when activation triggers it. If the object is already active, OnEnable does not run
        /// again.
        /// </summary>
        public void Setup(bool dropOnAwake = false, bool destroyOnPickup = true,	bool isKinematic = false,	bool useGravity = false,	float triggerSize = 0.38f)
        {
            m_DropOnAwake = dropOnAwake;
            m_DestroyOnPickup = destroyOnPickup;
            if (cachedRigidbody)
            {
                cachedRigidbody.isKinematic = isKinematic;
                cachedRigidbody.useGravity = useGravity;
            }
            
            if (GetComponent<SphereCollider>() != null)
                GetComponent<SphereCollider>().radius = triggerSize;
            gameObject.SetActive(true);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Pickup disables this collider, so a coin that is reactivated later would otherwise
            // stay untouchable.
            Collider col = GetComponentInChildren<Collider>();
            col.enabled = true;

            if (m_DropOnAwake)
            {
                StartCoroutine(Drop());
            }
        }

        private IEnumerator Drop()
        {
            Vector3 initPos = cachedTransform.position;
            cachedTransform.position = initPos + Vector3.up * m_DropCurve.Evaluate(0);
            // The drop lasts until the last curve key. For keys at 0 and 0.6, the coin rises to
            // Evaluate(t) above its start point for 0.6 s. The curve needs at least one key.
            float dropDuration = m_DropCurve.keys[m_DropCurve.keys.Length - 1].time;
            float startTime = Time.time;
            while (Time.time - startTime < dropDuration)
            {
                cachedTransform.position = initPos + (Vector3.up * m_DropCurve.Evaluate(Time.time - startTime));
                yield return null;
            }
            // Snaps back to the exact start point, because the last frame of the loop can stop
            // short of the curve's end.
            cachedTransform.position = initPos;
        }

        void OnCollisionEnter(Collision collision)
        {
            // Collisions go through the same pickup path, using the other body's collider.
            OnTriggerEnter(collision.collider);
        }
        void OnTriggerEnter(Collider other)
        {
            // GetComponentInParent searches the touching collider's object and its ancestors, so a
            // player's child colliders count.
            ServerPlayer sp = other.GetComponentInParent<ServerPlayer>();
            if (sp != null)
            {
                Collider col = GetComponentInChildren<Collider>();
                // The collider is disabled before crediting the player, so the coin stops
                // receiving new contacts.
                col.enabled = false;
                PlayerPickUp(sp);

                sp.OnObjective = false;

                Collected();
            }
        }

        /// <summary>
        /// Subclasses can override this to give a different reward while keeping the rest of the
        /// pickup flow.
        /// </summary>
        protected virtual void PlayerPickUp(ServerPlayer player)
        {
            player.PickedUpCoin();
        }

        [ContextMenu("Pickup")]
        public void PickedUp()
        {
            Collider col = GetComponentInChildren<Collider>();
            col.enabled = false;
            Collected();
        }

        private void Collected()
        {
            // m_ObjectToDestroy lets the coin hide and remove a larger object, such as a wrapper,
            // instead of itself.
            GameObject gameObjectToDestroy = m_ObjectToDestroy != null ? m_ObjectToDestroy : gameObject;
            AudioHelper.PlayAudio(AudioList.Sounds.GEN_COIN_COLLECTED);
            //disable the object before destroying it for good
            gameObjectToDestroy.SetActive(false);
            ParticleHelper.PlayParticleSystem(m_ParticleEffect, m_CoinVisual.position, Vector3.up);
            // With m_DestroyOnPickup off, the coin stays hidden but alive, so it can be
            // reactivated or removed later with DestroyCoin.
            if (m_DestroyOnPickup)
            {
                DestroyCoin();
            }
        }

        public void DestroyCoin()
        {
            // Collected deactivates the coin before destroying it, so its collider is looked up
            // among inactive objects too.
            Collider col = GetComponentInChildren<Collider>(true);
            col.enabled = false;
            GameObject gameObjectToDestroy = m_ObjectToDestroy != null ? m_ObjectToDestroy : gameObject;
            if(gameObjectToDestroy == null)
            {
                Destroy(cachedGameObject);
                return;
            }
            // When a PoolGeneratedObject is present, it decides whether the object is returned or
            // destroyed; otherwise the object is destroyed after 0.5 s.
            PoolGeneratedObject pgo = gameObjectToDestroy.GetComponent<PoolGeneratedObject>();
            if(pgo != null)
            {
                pgo.ReturnOrDestroy();
            }
            else
            {
                Destroy(gameObjectToDestroy, 0.5f);
            }
        }
    }
}
