/*
 * A final-game player riding a chair. Its action is a jump, and its spring knocks back and stuns
 * players it runs into head-on. At initialization the avatar's own chair section is hidden and the
 * avatar is moved to the seat transform when one is set. The chair object is hidden after the last
 * life and shown again on reset.
 */
using UnityEngine;

namespace Frantics.Final
{
	using Avatars;
    public class FP_Chair_Chair : FinalPlayer
    {
		[SerializeField]
		GameObject m_Char;

		[SerializeField]
		Transform m_CharPosition;

        [SerializeField]
        Animator m_SpringAnimator;

        float m_LastSpringTime;

        protected override string GetTrigger_Idle()
        {
            return "CHAIR_idle";
        }

        protected override string GetTrigger_WalkSkidding()
        {
            return "CHAIR_driving";
        }

        protected override string GetTrigger_FallIdle()
        {
            // Idle animation stands in for falling.
            return "CHAIR_idle"; //there is no falling animation in the chair so we use the idle
        }

        protected override string GetTrigger_JumpStart()
        {
            return "CHAIR_jumpStart";
        }

        protected override string GetTrigger_JumpEnd()
        {
            return "CHAIR_jumpEnd";
        }
        protected override void OnPlayerInitialized()
        {
            base.OnPlayerInitialized();

			AvatarView.SetAnimalSectionVisible(PlayerAvatarView.AnimalSection.Final_Chair, false);

			// Without a seat transform, the avatar keeps its current placement.
			if(m_CharPosition != null)
			{
				AvatarView.gameObject.transform.position = m_CharPosition.position;
				AvatarView.gameObject.transform.rotation = m_CharPosition.rotation;
			}
        }

        protected override void SpecificFinalAction()
        {
            Jump();
            base.SpecificFinalAction();
        }

        protected override void OnCollisionWithOtherPlayerEnter(FinalPlayer otherPlayer)
        {
            base.OnCollisionWithOtherPlayerEnter(otherPlayer);
            Vector3 heading = otherPlayer.cachedTransform.position - cachedTransform.position;
            heading.Normalize();
            // The spring needs the chair not incapacitated, the cooldown elapsed and the other
            // player within ChairSpringMaxAngle of forward. Example: a 1 second cooldown after a
            // spring at time 10 blocks a contact at 10.5 but allows one at 11.2.
            if (!IsIncapacitated && m_LastSpringTime + FinalRules.Instance.ChairSpringCooldown < Time.time && Vector3.Angle(cachedTransform.forward, heading) < FinalRules.Instance.ChairSpringMaxAngle)
            {
                m_SpringAnimator.SetTrigger("SpringUp");
                m_LastSpringTime = Time.time;
                // Flattened only after the angle check, so the push is horizontal even when the
                // players stand at different heights.
                heading.y = 0f;
                heading.Normalize();
                // The stun is applied before the hit impulse.
                otherPlayer.SetStunned();
                otherPlayer.ApplyHit(heading * FinalRules.Instance.ChairSpringForce, otherPlayer.cachedTransform.position, AudioList.Sounds.GEN_HIT);
                AudioHelper.PlayAudio(AudioList.Sounds.GEN_BOING);
			}
        }

        protected override void OnDeadEnter(GalvoNor.FSMState fromState)
        {
            base.OnDeadEnter(fromState);
            // Only after the final life is the chair hidden.
            if(NumberOfLives <= 0)
            {
                m_Char.SetActive(false);
            }
        }

        public override void Reset()
        {
            // Shown again before base.Reset runs.
            m_Char.SetActive(true);
            base.Reset();
        }
    }
}
