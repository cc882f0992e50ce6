/*
 * When a vehicle frame enters the trigger, this spawns copies of the particle templates at the
 * templates' own positions and can also play a sound. Three limits apply: a shared cooldown, a
 * total play cap across all players, and at most one play per player ID. Reset clears these limits
 * and re-enables the collider, and DisableCollider stops further entries. Each spawned copy is
 * destroyed after a delay taken from its particle system.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Frantics.Core;
using GalvoNor;
using LansaRex;
using System.Linq;

namespace Frantics.Hot {
    /// @brief Handles playing of effects on vehicle particles
    [RequireComponent(typeof(Collider2D))]
    public class HotTrackEffectTrigger : MonoBehaviour {

        [SerializeField] List<GameObject> m_ParticleTemplates;
        [SerializeField] int m_PlayCountAllowed = 1;
        [SerializeField] bool m_PlaySound;
        [SerializeField] AudioList.Sounds m_SoundsId;
        [SerializeField] float m_CooldownTime;

        /// <summary>
        /// IDs of players that have already played the effect. Only Reset empties this list.
        /// </summary>
        List<int> m_PlayerIdsTriggered = new List<int>();
        int m_PlayCount;
        float m_NextAllowedTriggerTime;
        Collider2D m_Collider;

        void Awake() {
            m_Collider = GetComponent<Collider2D>();
        }

        public void Reset(){
            m_PlayCount = 0;
            m_NextAllowedTriggerTime = 0;
            m_PlayerIdsTriggered.Clear();
            m_Collider.enabled = true;
        }

        public void DisableCollider(){
            m_Collider.enabled = false;
        }

        void PlayEffect(){
            foreach (var item in m_ParticleTemplates){
                if (item == null)
                    continue;

                GameObject particles = GameObject.Instantiate(item) as GameObject;
                particles.transform.position = item.transform.position;
                particles.gameObject.SetActive(true);
                // The delay comes from the first ParticleSystem found in the copy. The destroy
                // coroutine runs on this component, so deactivating this GameObject stops the
                // pending coroutines and leaves those copies in the scene.
                StartCoroutine(DelayedAction(() => Destroy(particles.gameObject), particles.GetComponentInChildren<ParticleSystem>().GetStartLifetime()));
            }
        }

        /// @brief Triggers action after delay
        IEnumerator DelayedAction(System.Action act, float delay){
            yield return new WaitForSeconds(delay);

            if (act != null)
                act();
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            // The cooldown is checked first. For example, with a cooldown of 2 and a play at time
            // 10, entries up to time 12 are ignored.
            if (Time.time <= m_NextAllowedTriggerTime)
                return;

            // Can only check this if it's a vehicle frame
            var vehicle = other.GetComponent<HotVehicleFrame>();
            // Colliders without a HotVehicleFrame are ignored and do not start the cooldown.
            if (vehicle != null)
            {
                // The cap counts plays across all players, so with the default of 1 only the first
                // vehicle triggers the effect.
                if (m_PlayCount >= m_PlayCountAllowed)
                    return;

                if (m_PlayerIdsTriggered.Contains(vehicle.Player.PlayerID))
                        return;
                else {
                    m_PlayerIdsTriggered.Add(vehicle.Player.PlayerID);
                    PlayEffect();

                    if (m_PlaySound)
                        AudioHelper.PlayAudio(m_SoundsId);

                    m_NextAllowedTriggerTime = Time.time + m_CooldownTime;
                    m_PlayCount++;
                }
            }
        }

    }
}
