/*
 * Spawns sticky dynamite pickups at random points inside a box placed relative to this object,
 * while a round is active. StartRound clears leftovers and starts the Round coroutine. Round waits
 * out a start delay, then loops: it picks a point outside a sphere around the box centre,
 * instantiates and initialises the prefab, and tracks it. It then waits while the tracked count is
 * at the cap, and after that waits a random interval. DynamiteExploded removes an entry, which
 * frees the cap. EndRound destroys any survivors with a puff effect and stops the coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Frantics.Boosts;
using Frantics.PlayerComponents;

namespace Frantics.Bouncy
{
    /// <summary>
    /// Manages bouncy dynamites, spawning them at random intervals.
    /// </summary>
    public class BouncyDynamiteManager : MonoBehaviour, IBouncySceneContextInjector
    {
        [Header("Asset references")]
        [SerializeField] private GameObject m_DynamitePrefab = null;
        /// <summary>
        /// Passed unchanged to every spawned dynamite's Init, together with the size and duration
        /// values below.
        /// </summary>
        [SerializeField] private AvatarItemAttacher.AttacherConfig m_DynamiteAttachConfig = null;

        [Header("Configuration")]
        [SerializeField] private Vector3 m_LeftLowerFrontCorner = -Vector3.right;
        [SerializeField] private Vector3 m_RightUpperBackCorner = Vector3.right;
        /// <summary>
        /// Radius around the box centre in which spawn points are rejected and resampled.
        /// </summary>
        [SerializeField] private float m_MinDistFromCenter = 2.0f;
        [SerializeField] private float m_StartRoundDelayDuration = 8.0f;
        [SerializeField] private float m_MinInvervalDuration = 4.0f;
        [SerializeField] private float m_MaxInvervalDuration = 8.0f;
        /// <summary>
        /// Round spawns nothing new while the tracked count is at or above this value. At 1, the
        /// next dynamite appears only after the previous one is removed. At 0 or below, the wait
        /// after the first spawn never ends.
        /// </summary>
        [SerializeField] private int m_MaxSimultanousPickups = 1;
        [SerializeField] private float m_DynamiteColliderSize = 0.4f;
        [SerializeField] private float m_DynamiteVisualsSize = 2.5f;
        [SerializeField] private float m_DynamiteDuration = 5.5f;
        [SerializeField] private float m_DynamiteHandOffMinDuration = 0.5f;
        
        public BouncySceneContext BouncySceneContext { get; set; }

        private bool m_RoundActive = false;
        /// <summary>
        /// Entries leave only through DynamiteExploded or Clear. The list's count is what gates
        /// spawning in Round.
        /// </summary>
        private List<StickyDynamiteBoostItem> m_Dynamites = new List<StickyDynamiteBoostItem>();

        private bool m_FirstTime = true;

        public void Awake()
        {
            IBouncySceneContextInjectorExtensions.Inject(this, gameObject);
        }

        public void StartRound()
        {
            // Prevents a second Round coroutine from running alongside the first.
            if (m_RoundActive)
                return;

            Clear();

            m_RoundActive = true;       
            StartCoroutine(Round());
        }

        public void EndRound()
        {
            Clear();

            m_RoundActive = false;
            // Stops Round and also any other coroutine started on this behaviour.
            StopAllCoroutines();
        }

        private void Clear()
        {
            foreach (StickyDynamiteBoostItem dynamite in m_Dynamites)
            {
                // Unity's overloaded bool is false for destroyed objects, so entries already
                // destroyed elsewhere are skipped rather than touched.
                if (dynamite)
                {
                    ParticleHelper.PlayParticleSystem(new Particles.ParticleManager.PlayConfig()
                    {
                        Name = ParticleList.Get(ParticleList.ParticleSystems.PRT_IMP_WHITEPUFF_LARGE),
                        Scale = new Vector3(0.5f, 0.5f, 0.5f),
                        Position = dynamite.transform.position,
                        NormalVector = dynamite.transform.up
                    });
                    Destroy(dynamite.gameObject);
                }
            }
            m_Dynamites.Clear();
        }

        private IEnumerator Round()
        {
            yield return new WaitForSeconds(m_StartRoundDelayDuration);

            while (m_RoundActive)
            {
                // Midpoint of the two corners. For example, corners (-1,0,0) and (1,0,0) give the
                // object's own position.
                Vector3 centerPos = transform.position + new Vector3(m_RightUpperBackCorner.x + m_LeftLowerFrontCorner.x, m_RightUpperBackCorner.y + m_LeftLowerFrontCorner.y, m_RightUpperBackCorner.z + m_LeftLowerFrontCorner.z) / 2.0f;
                Vector3 spawnPos = transform.position + new Vector3(Random.Range(m_LeftLowerFrontCorner.x, m_RightUpperBackCorner.x), Random.Range(m_LeftLowerFrontCorner.y, m_RightUpperBackCorner.y), Random.Range(m_LeftLowerFrontCorner.z, m_RightUpperBackCorner.z));
                int tries = 0;
                // Post-increment allows up to 1000 resamples. If none lands outside the radius,
                // the last sample is used even though it lies inside. With the default corners
                // (-1,0,0) and (1,0,0) and radius 2, no point in the box is more than 1 from the
                // centre, so every spawn takes 1000 retries and then spawns inside the sphere.
                while (Vector3.Distance(centerPos, spawnPos) < m_MinDistFromCenter && tries++ < 1000)
                {
                    spawnPos = transform.position + new Vector3(Random.Range(m_LeftLowerFrontCorner.x, m_RightUpperBackCorner.x), Random.Range(m_LeftLowerFrontCorner.y, m_RightUpperBackCorner.y), Random.Range(m_LeftLowerFrontCorner.z, m_RightUpperBackCorner.z));
                }

                GameObject dynamiteGO = Instantiate(m_DynamitePrefab, spawnPos, Quaternion.identity);
                // The prefab must carry a StickyDynamiteBoostItem, or Init below throws.
                StickyDynamiteBoostItem dynamite = dynamiteGO.GetComponent<StickyDynamiteBoostItem>();

                dynamite.Init(m_DynamiteColliderSize, m_DynamiteVisualsSize, m_DynamiteDuration, m_DynamiteHandOffMinDuration, m_DynamiteAttachConfig);
                m_Dynamites.Add(dynamite);

                // m_FirstTime is never reset, so the interrupt sound plays at most once per
                // manager lifetime. It plays only when the context and game state exist and the
                // level is not a tutorial.
                if(BouncySceneContext != null && BouncySceneContext.GameState != null && !BouncySceneContext.Config.IsTutorial && m_FirstTime)
                {
                    AudioHelper.PlayAudio(AudioList.Sounds.BOUNCY_FOX_INTERRUPT);
                    m_FirstTime = false;
                }
                
                // Checked once per frame until DynamiteExploded or Clear brings the count under
                // the cap.
                while (m_Dynamites.Count >= m_MaxSimultanousPickups)
                {
                    yield return null;
                }

                float spawnDelay = Random.Range(m_MinInvervalDuration, m_MaxInvervalDuration);

                yield return new WaitForSeconds(spawnDelay);
            }
        }

        /// <summary>
        /// List.Remove does nothing for an item not in the list, so repeated or unknown calls are
        /// harmless to the count.
        /// </summary>
        public void DynamiteExploded(StickyDynamiteBoostItem dynamite)
        {
            m_Dynamites.Remove(dynamite);
        }

        private void OnDrawGizmosSelected()
        {
            // The Abs on each axis lets the gizmo draw correctly even if a corner is set with
            // swapped components. It shows the spawn box in green and the rejection sphere in red.
            Vector3 center = transform.position + new Vector3(m_RightUpperBackCorner.x + m_LeftLowerFrontCorner.x, m_RightUpperBackCorner.y + m_LeftLowerFrontCorner.y, m_RightUpperBackCorner.z + m_LeftLowerFrontCorner.z) / 2.0f;
            Vector3 size = new Vector3(Mathf.Abs(m_RightUpperBackCorner.x - m_LeftLowerFrontCorner.x), Mathf.Abs(m_RightUpperBackCorner.y - m_LeftLowerFrontCorner.y), Mathf.Abs(m_RightUpperBackCorner.z - m_LeftLowerFrontCorner.z));
                           
            Gizmos.color = new Color(0, 1, 0, 0.5f);
            Gizmos.DrawCube(center, size);

            Gizmos.color = new Color(1, 0, 0, 0.5f);
            Gizmos.DrawSphere(center, m_MinDistFromCenter);
        }
    }
}
