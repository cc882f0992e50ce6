/*
 * Gives a final-game player a bomb it places or throws on its action. Update shows the bomb boost
 * item only after the bomb lifetime plus the respawn delay have passed since the last deploy. The
 * action spawns a bomb only while that item is active, so the item's active state acts as the
 * cooldown. Depending on FinalRules, the bomb is thrown with an impulse from above the player or
 * deployed at its feet. Reset destroys the last spawned bomb.
 */
using UnityEngine;
using static ParticleList;
using LansaRex;
using Frantics.MiteMex;
using Frantics.Boosts;

namespace Frantics.Final
{
    public class FP_Lock_Bomb : FinalPlayer
    {
        /// <summary>
        /// Looked up again on each read and may be null, hence the checks before use.
        /// </summary>
        private FinalLockBombBoostItem PlaceBombBoostItem { get { return (FinalLockBombBoostItem)FindBoost( BoostType.Lock_PlaceBomb_FinalGame ); } }
        private int m_AmountActiveBombs;
        [SerializeField, Header("PlaceBomb Stuff")]
        private ParticleSystems m_PlaceBombParticles;

        float m_LastBombDeployTimeStamp = 0;

        FinalBomb m_Bomb;

        protected override void Update()
        {
            base.Update();

            if (PlaceBombBoostItem)
            {
                // For example, a respawn delay of 3 and a lifetime of 5 allow at most one bomb per
                // 8 seconds. Because the timestamp starts at 0, the first bomb also waits until
                // Time.time passes 8.
                if (Time.time - m_LastBombDeployTimeStamp > FinalRules.Instance.BombRespawnDelay + FinalRules.Instance.BombLifeTime)
                {
                    PlaceBombBoostItem.gameObject.SetActive(true);
                }
                else
                {
                    PlaceBombBoostItem.gameObject.SetActive(false);
                }
            }
        }

        #region Action
        protected override void SpecificFinalAction()
        {
#pragma warning disable 0612
            CheckForButtonPressBrakes();
#pragma warning restore 0612

            if (IsInvulnerable)
            {
                return;
            }

            if (PlaceBombBoostItem && PlaceBombBoostItem.gameObject.activeSelf)
            {
                // Deactivating the item at once blocks a second bomb until Update finds the
                // cooldown over.
                PlaceBombBoostItem.gameObject.SetActive(false);

                // Thrown bombs spawn 0.7 above the pivot. Deployed bombs spawn at the pivot.
                m_Bomb = GameObject.Instantiate(((FinalServerSpecificAssets)Final.ServerSpecificAssets).m_BombTemplate, FinalRules.Instance.BombIsThrown? cachedTransform.position + Vector3.up * 0.7f : cachedTransform.position, Quaternion.identity);
                m_Bomb.InitializeParameters(SceneContext.PlayerManager.Players);
                m_Bomb.SetPlayer(this);

                if (FinalRules.Instance.BombIsThrown)
                {
                    // Making the rigidbody non-kinematic and locking its rotation lets the impulse
                    // move the bomb without spinning it.
                    m_Bomb.cachedRigidbody.isKinematic = false;
                    m_Bomb.cachedRigidbody.constraints = RigidbodyConstraints.FreezeRotation;
                    m_Bomb.cachedRigidbody.AddForce((transform.forward * FinalRules.Instance.BombThrownForce) + (Vector3.up * FinalRules.Instance.BombThrownUpwardsModifier), ForceMode.Impulse);
                    m_Bomb.ThrowBomb();
                }
                else
                {
                    m_Bomb.DeployBomb();
                }


                ParticleHelper.PlayParticleSystem(m_PlaceBombParticles, m_Bomb.transform.position, Vector3.forward);

                ++m_AmountActiveBombs;
                m_LastBombDeployTimeStamp = Time.time;
            }
        }

        #endregion Action

        public override void Reset()
        {
            base.Reset();
            // Only the most recently spawned bomb is tracked, so only that bomb is destroyed here.
            if (m_Bomb)
            {
                GameObject.Destroy(m_Bomb.cachedGameObject);
            }
        }

        public void BombDestroyed()
        {
            --m_AmountActiveBombs;
        }
    }
}
