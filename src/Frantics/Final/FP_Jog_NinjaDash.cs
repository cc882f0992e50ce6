/*
 * Gives a final-game player a forward dash on its action that stuns players it hits mid-dash. A
 * dash disables the movement controller, raises a DashForward event carrying the player ID, and
 * starts the meteor corona effect. A coroutine then waits the physics controller's dash duration,
 * stops the effect and re-enables movement. Death stops that coroutine, and reset idles the effect
 * and shows the ninja belt again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static AudioList;
using LansaRex;
using GalvoNor;
using Frantics.MiteMex;
using static Frantics.MiteMex.JumpEvents;
using Frantics.Avatars;

namespace Frantics.Final
{
    public class FP_Jog_NinjaDash : FinalPlayer
    {
        [SerializeField, Header("Ninja Dash")]
        private PRT_Dir_MeteorCorona m_MeteorCorona;
        [SerializeField]
        private AvatarItemAttacher m_NinjaBelt;

        /// <summary>
        /// Handle to the pending effect-off coroutine, kept so a new dash or a death can stop it.
        /// </summary>
        IEnumerator m_TurnOffDashEffectCR;

        protected override void Awake()
        {
            base.Awake();

            // A corona speed of 0 keeps the dash effect idle until the first dash.
            m_MeteorCorona.Speed = 0;
        }

        protected override void OnPlayerInitialized()
        {
            base.OnPlayerInitialized();

            AttachItem(m_NinjaBelt);
            m_NinjaBelt.GetComponent<PlayerColoredRenderer>().SetPlayer(PlayerData);
        }

        protected override void SpecificFinalAction()
        {
            // Presses are ignored while a dash is running or cooling down.
            if ((m_PhysicsController.DashDurationActive == true) || (m_PhysicsController.DashCooldownActive == true))
            {
                return;
            }

            m_PlayerMovementController.SetActive(false);
            KNEvents.Instance.Raise(new DashForward()
            {
                m_PlayerID = PlayerID
            });
            m_MeteorCorona.Speed = 1;
            AudioHelper.PlayAudio(Sounds.FINAL_DASH);

            // Stopping the earlier coroutine prevents it from re-enabling movement partway through
            // the new dash.
            if(m_TurnOffDashEffectCR != null)
            {
                StopCoroutine(m_TurnOffDashEffectCR);
            }
            m_TurnOffDashEffectCR = TurnOffDashEffect(m_PhysicsController.DashDurationTime);
            StartCoroutine(m_TurnOffDashEffectCR);
        }

        protected override void OnCollisionWithOtherPlayerEnter(FinalPlayer otherPlayer)
        {
            base.OnCollisionWithOtherPlayerEnter(otherPlayer);

            if (m_PhysicsController.DashDurationActive)
            {
                Vector3 dir = otherPlayer.cachedTransform.position - cachedTransform.position;
                // Flattening the direction makes the bump push only horizontally.
                dir.y = 0;
                dir.Normalize();

                Vector3 jumpForce = dir * FinalRules.Instance.JogDashBumpForce;
                otherPlayer.SetStunned();
                otherPlayer.ApplyHit(jumpForce, otherPlayer.cachedTransform.position, Sounds.GEN_HIT);
            }
        }

        private IEnumerator TurnOffDashEffect(float duration)
        {
            yield return new WaitForSeconds(duration);

            m_MeteorCorona.Speed = 0;
            m_PlayerMovementController.SetActive(true);
        }

        /// <summary>
        /// The empty override means leaving the ground runs none of the base handler.
        /// </summary>
        protected override void OnLeavingGround(Collision colInfo)
        {
            //prevent dashes from being cancelled by leaving the ground.
        }

        protected override void OnDeadEnter(FSMState fromState)
        {
            base.OnDeadEnter(fromState);

            // Hide belt, if dead
            if (NumberOfLives <= 0)
            {
                m_NinjaBelt.cachedGameObject.SetActive(false);
            }

            // Once stopped, the coroutine's effect-off and movement re-enable do not run after
            // death. Reset sets the corona speed back to 0.
            if (m_TurnOffDashEffectCR != null)
            {
                StopCoroutine(m_TurnOffDashEffectCR);
            }
        }

        public override void Reset()
        {
            m_MeteorCorona.Speed = 0;
            m_NinjaBelt.cachedGameObject.SetActive(true);
            
            base.Reset();
        }
    }
}
