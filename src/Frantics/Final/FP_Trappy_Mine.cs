/*
 * Gives a final-game player mines to lay. Attaching any boost re-finds the mine boost item among
 * the children. Update shows that item only after the replay delay since the last mine and while
 * fewer than the maximum mines are active. The action places a mine at the player's position when
 * the item is active and the player is vulnerable, free moving and grounded. MineDestroyed lowers
 * the active count.
 */
using UnityEngine;
using static AudioList;
using static ParticleList;
using Frantics.Boosts;
using Frantics.MiteMex;

namespace Frantics.Final
{
    public class FP_Trappy_Mine : FinalPlayer
    {
        FinalTrappyMineBoostItem m_MineBoostItem;
        float m_LastMineDeployTimeStamp = 0;
        private int m_AmountActiveMines;

        [SerializeField, Header("Mine Stuff")]
        private ParticleSystems m_PlaceMineParticles;

        #region Init

        public override void AttachBoost(BoostItem item, bool resetTimer = true)
        {
            base.AttachBoost(item, resetTimer);

            // Searched again after every attach, including inactive children. The field becomes
            // null if no mine item is found.
            m_MineBoostItem = GetComponentInChildren<FinalTrappyMineBoostItem>( true );
        }
        #endregion Init

        #region Action

        protected override void Update()
        {
            base.Update();
            if(m_MineBoostItem)
            {
                // For example, with a delay of 2 and a maximum of 3, the item shows 2 seconds
                // after the last mine unless 3 mines are still active.
                m_MineBoostItem.gameObject.SetActive(Time.time - m_LastMineDeployTimeStamp > FinalRules.Instance.MineReplayTimeDelay && m_AmountActiveMines < FinalRules.Instance.m_MineMaxSimultaneousAmount);
            }
        }

        protected override void SpecificFinalAction()
        {
#pragma warning disable 0612
            CheckForButtonPressBrakes();
#pragma warning restore 0612

            if (IsInvulnerable)
            {
                return;
            }

            if (CurrentState != FinalPlayer.EPlayerState.FREE_MOVING || m_IsStandingOnGround == false)
            {
                return;
            }

            if (m_MineBoostItem && m_MineBoostItem.gameObject.activeSelf)
            {
                FinalMine newMine = GameObject.Instantiate(((FinalServerSpecificAssets)Final.ServerSpecificAssets).m_MineTemplate, cachedTransform.position, Quaternion.identity);
                newMine.SetVisibility(true);
                newMine.SetOwner(this);

                // The count rises here and falls only through MineDestroyed, so the cap relies on
                // that call.
                ++m_AmountActiveMines;

                m_LastMineDeployTimeStamp = Time.time;
                ParticleHelper.PlayParticleSystem(m_PlaceMineParticles, newMine.transform.position, Vector3.forward);
                AudioHelper.PlayAudio(Sounds.FINAL_LANDMINE);
            }
        }

        public void MineDestroyed()
        {
            --m_AmountActiveMines;
            // Clamping at zero keeps extra destroy calls from pushing the count negative and
            // allowing more than the maximum.
            if(m_AmountActiveMines < 0)
            {
                m_AmountActiveMines = 0;
            }
        }
        #endregion Action
    }
}
