/*
 * Brings dead Flap players back one at a time at a rotating sequence of spawn points. For each one
 * it opens the matching egg animation, waits the respawn delay, places the player and launches
 * them upward. FixedUpdate polls the player manager for the next dead player while the respawner
 * is active, and also while it sits inside the camera's active viewport zone unless it is marked
 * last in the level. The zone flag only changes when UpdateIsInActiveZone is called from outside.
 * Initialize sizes the spawn manager to the player count and caches the main camera.
 */
using System.Collections;
using Frantics.PlayerComponents;
using UnityEngine;

namespace Frantics.Flap
{
    public class FlapRespawner : GalvoNor.BaseGameObject, IFlapSceneContextInjector
    {
        public FlapSceneContext FlapSceneContext { get; set; }

        [SerializeField]
        private SpawnManager m_SpawnManager;
        [SerializeField]
        private Animator[] m_EggAnimators;

        private Camera m_MainCamera;
        private int m_ColorPropertyID;
        private int m_CurrentRespawnPointId;

        private bool m_IsInActiveZone;
        private bool m_IsActive;
        private bool m_IsRespawning;
        private bool m_IsLastInLevel;

        protected override void Awake()
        {
            base.Awake();
            this.Inject(gameObject);
            m_ColorPropertyID = Shader.PropertyToID("_Color");
        }

        public void Initialize()
        {
            m_SpawnManager.Init(FlapSceneContext.PlayerManager.PlayerCount);
            m_MainCamera = Camera.main;
        }

        private void FixedUpdate()
        {
            // A respawner marked last in the level only needs to be active; any other also has to
            // be inside the camera's active zone.
            if (m_IsLastInLevel)
            {
                if (!m_IsActive)
                {
                    return;
                }
            }
            else
            {
                if (!m_IsActive || !m_IsInActiveZone)
                {
                    return;
                }
            }

            // The coroutine sets m_IsRespawning before its first yield, so no second respawn
            // starts until the current one has finished.
            if (!m_IsRespawning)
            {
                var playerManager = FlapSceneContext.PlayerManager as FlapPlayerManager;
                FlapPlayer respawnPlayer = playerManager.GetNextDeadPlayerForRespawn();

                if (respawnPlayer != null)
                {
                    StartCoroutine(RespawnFlow(respawnPlayer));
                }
            }
        }

        IEnumerator RespawnFlow(FlapPlayer respawnPlayer)
        {
            m_IsRespawning = true;
            // m_CurrentRespawnPointId indexes both the egg animator and the spawn point requested
            // from the spawn manager, so the nth egg opens where the nth spawn point is taken.
            m_EggAnimators[m_CurrentRespawnPointId].SetTrigger("Open");

            yield return new WaitForSeconds(FlapRules.Instance.RespawnDelay);

            // If the player was destroyed during the delay, Unity's null check skips placement,
            // but the index still advances and the flag is still cleared.
            if (respawnPlayer != null)
            {
                var respawnPoint = m_SpawnManager.GetNextSpawnPoint(m_CurrentRespawnPointId);

                respawnPlayer.cachedTransform.position = respawnPoint.position;
                respawnPlayer.cachedTransform.rotation = respawnPoint.rotation;

                respawnPlayer.OnRespawned();

                respawnPlayer.cachedRigidbody.AddForce(Vector3.up * FlapRules.Instance.SpawnPlayerImpulse, ForceMode.Impulse);

                // Every other player within SpawnPushOtherPlayersRange of the spawn point gets an
                // upward impulse, clearing space around the arriving player.
                for (int i = 0; i < FlapSceneContext.PlayerManager.PlayerCount; i++)
                {
                    if (FlapSceneContext.PlayerManager.Players[i] != respawnPlayer)
                    {
                        if (Vector3.Distance(FlapSceneContext.PlayerManager.Players[i].cachedTransform.position, respawnPoint.position) < FlapRules.Instance.SpawnPushOtherPlayersRange)
                        {
                            FlapSceneContext.PlayerManager.Players[i].cachedRigidbody.AddForce(Vector3.up * FlapRules.Instance.SpawnOtherPlayersImpulse, ForceMode.Impulse);
                        }
                    }
                }
            }

            // Round robin over the egg animators: with three eggs the ids run 0, 1, 2, 0 and so
            // on.
            m_CurrentRespawnPointId++;

            if (m_CurrentRespawnPointId >= m_EggAnimators.Length)
            {
                m_CurrentRespawnPointId = 0;
            }

            m_IsRespawning = false;
            // Refresh the manager's alive set now that the respawned player is back in play.
            FlapSceneContext.PlayerManager.UpdateAlivePlayers();
        }

        public void SetLastInLevel()
        {
            m_IsLastInLevel = true;
        }

        public void SetActive(bool isActive)
        {
            m_IsActive = isActive;
        }

        public bool IsActive()
        {
            return m_IsActive;
        }

        public void UpdateIsInActiveZone()
        {
            if (m_MainCamera == null)
            {
                m_MainCamera = Camera.main;
            }

            // Viewport coordinates run from 0 to 1 across the visible screen, so the buffer bounds
            // can reach past the view edges or sit inside them. A position outside any one bound
            // marks the respawner out of zone. Example: with MinX at -0.1, a respawner at x =
            // -0.05, just off the left edge, still counts as in zone.
            var viewportPoint = m_MainCamera.WorldToViewportPoint(cachedTransform.position);

            if (viewportPoint.x < FlapRules.Instance.ActiveRespawnersViewportBuffer.MinX)
            {
                m_IsInActiveZone = false;
                return;
            }

            if (viewportPoint.x > FlapRules.Instance.ActiveRespawnersViewportBuffer.MaxX)
            {
                m_IsInActiveZone = false; 
                return;
            }

            if (viewportPoint.y < FlapRules.Instance.ActiveRespawnersViewportBuffer.MinY)
            {
                m_IsInActiveZone = false;
                return;
            }

            if (viewportPoint.y > FlapRules.Instance.ActiveRespawnersViewportBuffer.MaxY)
            {
                m_IsInActiveZone = false;
                return;
            }

            m_IsInActiveZone = true;
        }

        public bool IsInActiveZone()
        {
            return m_IsInActiveZone;
        }
    }
}
