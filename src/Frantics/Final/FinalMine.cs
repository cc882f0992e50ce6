using System.Collections;
using UnityEngine;
using GalvoNor;

namespace Frantics.Final
{
    /// <summary>
    /// Mine laid by FP_Trappy_Mine. The first other player to touch it is stunned and thrown away
    /// from it; the mine then tells its owner it is gone and removes itself after
    /// MineDestroyTimeDelay. A reset of the players or the end of the game clears it at once.
    /// </summary>
    public class FinalMine : BaseGameObject
    {
        #region Fields

        [SerializeField] private GameObject m_Visuals;

        private FP_Trappy_Mine m_Owner;
        private bool m_HasExploded;
        private bool m_OwnerNotified;

        #endregion

        #region Properties

        public FP_Trappy_Mine Owner
        {
            get { return m_Owner; }
        }

        #endregion

        #region Lifecycle

        protected override void Awake()
        {
            base.Awake();

            KNEvents.Instance.AddListener<FinalAboutToResetPlayers>(OnAboutToResetPlayers);
            KNEvents.Instance.AddListener<FinalGameState.GameEndedEvent>(OnGameEnded);

            // Notify game we placed an item
            KNEvents.Instance.Raise(new Final_PlacedItem(gameObject));
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            KNEvents.Instance.RemoveListener<FinalAboutToResetPlayers>(OnAboutToResetPlayers);
            KNEvents.Instance.RemoveListener<FinalGameState.GameEndedEvent>(OnGameEnded);

            // A mine cleared without exploding still frees its owner's slot.
            NotifyOwner();

            // Notify game we removed an item
            KNEvents.Instance.Raise(new Final_RemovePlacedItem(gameObject));
        }

        #endregion

        #region Setup

        public void SetVisibility(bool visible)
        {
            if (m_Visuals != null)
            {
                m_Visuals.SetActive(visible);
            }
        }

        public void SetOwner(FP_Trappy_Mine owner)
        {
            m_Owner = owner;
        }

        #endregion

        #region Explosion

        private void OnTriggerEnter(Collider other)
        {
            if (m_HasExploded)
            {
                return;
            }

            FinalPlayer player = other.GetComponent<FinalPlayer>();

            // The mine is laid under its owner's feet, so the owner never sets it off.
            if (player == null || player == m_Owner || player.CurrentState != FinalPlayer.EPlayerState.FREE_MOVING)
            {
                return;
            }

            Explode(player);
        }

        private void Explode(FinalPlayer player)
        {
            m_HasExploded = true;

            ParticleHelper.PlayParticleSystem(FinalRules.Instance.MineParticlesHit, cachedTransform.position, Vector3.up);
            AudioHelper.PlayAudio(AudioList.Sounds.GEN_EXPLOSION);

            // Away from the mine on the ground plane, with a random sideways part, then lifted; the
            // direction is normalised so MineExplosionForce alone sets the strength.
            Vector3 away = player.cachedTransform.position - cachedTransform.position;
            away.y = 0f;
            if (away.sqrMagnitude < 0.0001f)
            {
                Vector2 p = Random.insideUnitCircle.normalized;
                away = new Vector3(p.x, 0f, p.y);
            }
            away.Normalize();

            Vector2 randomAddition = Random.insideUnitCircle * FinalRules.Instance.MineRandomHorForceAddition;
            Vector3 dir = new Vector3(
                away.x * FinalRules.Instance.MineHorForceMultiplier + randomAddition.x,
                FinalRules.Instance.MineVerForceMultiplier,
                away.z * FinalRules.Instance.MineHorForceMultiplier + randomAddition.y);
            dir.Normalize();

            player.SetStunned();
            player.ApplyHit(dir * FinalRules.Instance.MineExplosionForce, AudioList.Sounds.GEN_HIT, ParticleList.ParticleSystems.NONE, true);
            AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_EXPLODEDELIMINATION, player.AvatarInfo.AvatarID);

            KNEvents.Instance.Raise(new LansaRex.CameraSystem.BaseModularCameraController.ShakeCamera()
            {
                duration = FinalRules.Instance.CameraShakeExplosionDuration,
                intensity = FinalRules.Instance.CameraShakeExplosionStrength,
            });

            SetVisibility(false);
            NotifyOwner();

            StartCoroutine(DestroyDelayed(FinalRules.Instance.MineDestroyTimeDelay));
        }

        private IEnumerator DestroyDelayed(float delay)
        {
            yield return new WaitForSeconds(delay);
            Destroy(cachedGameObject);
        }

        private void NotifyOwner()
        {
            if (m_OwnerNotified)
            {
                return;
            }

            m_OwnerNotified = true;
            if (m_Owner != null)
            {
                m_Owner.MineDestroyed();
            }
        }

        #endregion

        #region Clearing

        private void OnAboutToResetPlayers(FinalAboutToResetPlayers e)
        {
            Destroy(cachedGameObject);
        }

        private void OnGameEnded(FinalGameState.GameEndedEvent e)
        {
            Destroy(cachedGameObject);
        }

        #endregion
    }
}
