/*
 * Moves the Kings hill platform on and off the stage with DOTween and controls its physics and its
 * collisions with players. Awake records the resting height and lifts the platform by
 * m_HideOffset, so it starts out of view. MoveToStage enables player collisions and drops it back.
 * HideFromStage freezes it, disables collisions and raises it again. Each move ends with a camera
 * shake.
 */
using DG.Tweening;
using Frantics.Core;
using Frantics.PlayerComponents;
using GalvoNor;
using LansaRex.CameraSystem;
using UnityEngine;

namespace Frantics.Kings
{
    public class KingsPlatform : GalvoNor.BaseGameObject, IKingsSceneContextInjector
    {
        [SerializeField]
        GameObject m_Platform;

        [SerializeField]
        Animator m_Animator;

        [SerializeField]
        GameObject m_Drapery;

        private float m_PlatformYPosition;
        /// <summary>
        /// Vertical distance, in world units, between the resting and hidden heights. With the
        /// default of 10, a platform resting at y = 2 starts at y = 12.
        /// </summary>
        private float m_HideOffset = 10;
        public KingsSceneContext KingsSceneContext { get; set; }

        public GameObject Platform { get { return m_Platform; } }


        protected override void Awake()
        {
            base.Awake();
            this.Inject(gameObject);
            m_PlatformYPosition = cachedTransform.position.y;
            cachedTransform.position = new Vector3(cachedTransform.position.x, cachedTransform.position.y + m_HideOffset, cachedTransform.position.z);
            KNEvents.Instance.AddListener<KingsHillTrigger.PlayerEnterToHill>(OnPlayerEnterToPlatform);
            // The drapery only stays visible in tutorial configuration, where UncoverWinMeter
            // later lifts it.
            m_Drapery.SetActive(KingsSceneContext.Config.IsTutorial);
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            KNEvents.Instance.RemoveListener<KingsHillTrigger.PlayerEnterToHill>(OnPlayerEnterToPlatform);
        }
        private void OnPlayerEnterToPlatform(KingsHillTrigger.PlayerEnterToHill e)
        {
            m_Animator.SetTrigger("PlayerEnter");
        }
        [ContextMenu("UncoverWinMeter")]
        public void UncoverWinMeter()
        {
            m_Drapery.GetComponent<Animator>().SetTrigger("Lift");
            // The delay of 2 s lets the Lift animation play before the object is destroyed.
            Destroy(m_Drapery, 2);
        }

        [ContextMenu("MoveToStage")]
        public void MoveToStage()
        {
            EnableCollisionWithPlayers(true);
            DOTween.Sequence().Append(cachedTransform.DOMoveY(m_PlatformYPosition, .45f).SetEase(Ease.Linear))
                              .AppendCallback(OnStageCallback);

            AudioHelper.PlayAudio(AudioList.Sounds.KINGS_PLATFORM_DOWN);
        }

        public void OnStageCallback()
        {
            KNEvents.Instance.Raise(new BaseModularCameraController.ShakeCamera {duration = 0.15f, intensity = 0.8f});
            // In TUTORIAL mode the rigidbody stays kinematic once landed. In any other mode
            // physics is free to move it.
            m_Platform.GetComponent<Rigidbody>().isKinematic = KingsSceneContext.Config.Mode == EGameMode.TUTORIAL ? true : false;
        }

        [ContextMenu("HideFromStage")]
        public void HideFromStage()
        {
            m_Platform.GetComponent<Rigidbody>().isKinematic = true;
            EnableCollisionWithPlayers(false);
            DOTween.Sequence().Append(cachedTransform.DOMoveY(m_PlatformYPosition + m_HideOffset, .35f).SetEase(Ease.Linear))
                              .AppendCallback(OffStageCallback);
        }

        public void OffStageCallback()
        {
            KNEvents.Instance.Raise(new BaseModularCameraController.ShakeCamera {duration = 0.1f, intensity = 0.5f});
        }

        /// <summary>
        /// Freezes physics, then tweens the platform's rotation back to identity over 0.5 s.
        /// </summary>
        public void TiltBack()
        {
            m_Platform.GetComponent<Rigidbody>().isKinematic = true;
            m_Platform.transform.DORotateQuaternion(Quaternion.identity, 0.5f);
        }

        /// <summary>
        /// Pairs every collider under this object with the first collider on each player's root.
        /// Passing false makes physics ignore those pairs. Players who join after the call are not
        /// covered.
        /// </summary>
        public void EnableCollisionWithPlayers(bool enabled)
        {

            Collider[] platformColliders = GetComponentsInChildren<Collider>();
            foreach (ServerPlayer player in KingsSceneContext.PlayerManager.Players)
            {
                foreach (Collider col in platformColliders)
                {
                    Physics.IgnoreCollision(col, player.GetComponent<Collider>(), !enabled);
                }
            }
        }
    }
}
