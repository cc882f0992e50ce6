/*
 * Resets and prepares the level pieces found under assigned container transforms. Reset restores
 * destructible platforms, deactivates ball level colliders and ball spawners, including inactive
 * ones, and destroys every ball. StartRound reactivates the spawners. EnableTutorialElements
 * switches between a safe tutorial layout and normal play. It toggles the tutorial container and
 * the safe platform, the colliders on destructible platforms, the renderer layers of platforms and
 * jump boards, and platform health.
 */
using UnityEngine;
using GalvoNor;
using GalvoNor.Audio;

namespace Frantics.Bouncy
{
    public class BouncyLevelStageManager : BaseGameObject, IBouncySceneContextInjector
    {
        [SerializeField] private Transform m_DestructibleContainer = null;
        [SerializeField] private Transform m_LevelColliderContainer = null;
        [SerializeField] private Transform m_BallSpawnersContainer = null;
        [SerializeField] private Transform m_BallsContainer = null;
        [SerializeField] private Transform m_TutorialLevelContainer = null;
        [SerializeField] private Transform m_JumpBoardsContainer = null;
        /// <summary>
        /// When safety is disabled the animator gets the "Activate" trigger; when enabled, its
        /// object is simply switched on.
        /// </summary>
        [SerializeField] private Animator safePlatfrom;

        public BouncySceneContext BouncySceneContext { get; set; }

        protected override void Awake()
        {
            base.Awake();

            IBouncySceneContextInjectorExtensions.Inject(this, gameObject);
        }

        public void Reset()
        {
            // Reset destructible platforms back to their original state
            foreach (BouncyDestructiblePlatforms platform in m_DestructibleContainer.GetComponentsInChildren<BouncyDestructiblePlatforms>(true))
            {
                platform.Reset();
            }

            // Disable all ball level collider
            foreach (BouncyBallLevelCOllider item in m_LevelColliderContainer.GetComponentsInChildren<BouncyBallLevelCOllider>(true))
            {
                item.Activate(false);
            }

            // Disable all spawners
            foreach (BouncyBallSpawner spawner in m_BallSpawnersContainer.GetComponentsInChildren<BouncyBallSpawner>(true))
            {
                spawner.Activate(false);
            }

            // Remove all balls
            foreach (Transform ball in m_BallsContainer)
            {
                // Unity destroys the object at the end of the frame, so the children of the balls
                // container can be enumerated while removing them.
                DestroyObject(ball.gameObject);
            }
        }

        public void EnableTutorialElements(bool enableSafety, bool enableDestructiblesHealth = false)
        {
            if(!enableSafety)
            {
                safePlatfrom.SetTrigger("Activate");
            }
            else
            {
                safePlatfrom.gameObject.SetActive(true);
            }
            m_TutorialLevelContainer.gameObject.SetActive(enableSafety);

            foreach (var platform in m_DestructibleContainer.GetComponentsInChildren<BouncyDestructiblePlatforms>(true))
            {
                // Without the true argument only active children are found, so colliders on
                // inactive children keep their current enabled state.
                foreach (var col in platform.GetComponentsInChildren<Collider>())
                {
                    col.enabled = !enableSafety;
                }
                foreach(var renderer in platform.GetComponentsInChildren<Renderer>())
                {
                    // Safety mode puts these renderers on the Default layer; normal play puts them
                    // on GameplayGround.
                    renderer.gameObject.layer = enableSafety ? LayerMask.NameToLayer("Default")
                        : LayerMask.NameToLayer("GameplayGround");
                }
                platform.EnableHealth(enableDestructiblesHealth);
            }
            foreach (Transform board in m_JumpBoardsContainer)
            {
                foreach (var renderer in board.GetComponentsInChildren<Renderer>())
                {
                    renderer.gameObject.layer = enableSafety ? LayerMask.NameToLayer("Default")
                        : LayerMask.NameToLayer("GameplayGround");
                }
            }
        }

        public void StartRound()
        {
            foreach (BouncyBallSpawner spawner in m_BallSpawnersContainer.GetComponentsInChildren<BouncyBallSpawner>(true))
            {
                spawner.Activate(true);
            }
        }
    }
}
