/*
 * Drives a timed bat swing for a player in the final game. A button press starts the upper-body
 * Hit animation, and a delayed Invoke turns on the child club collider; FixedUpdate later turns
 * the collider off and ends the swing. SetActive gates every step, and switching it off clears any
 * swing in progress. Start disables the club and calls SetActive(true), which tints the bat with
 * the player's avatar colour and enables the action button.
 */
using Frantics.PlayerComponents;
using UnityEngine;
using Frantics.Core;


namespace Frantics.Boosts
{
    public class FinalKingsBaseballBatBoostItem : BoostItem
    {
        [SerializeField] GameObject m_BaseballBat;
        /// <summary>
        /// True from an accepted press until FixedUpdate or SetActive(false) ends the swing; while
        /// true, new presses are ignored.
        /// </summary>
        bool m_IsSmashing;

        /// <summary>
        /// Upper bound in seconds on a swing, used when the avatar does not get back to Idle.
        /// </summary>
        [SerializeField] 
        float m_MaxSmashDuration; 
        
        bool b_TimerActive = false;
        float m_SmashTimer;


        /// <summary>
        /// x is the delay before the club collider turns on, y the time after which it turns off;
        /// the defaults give a hit window from 0.05 s to 0.15 s.
        /// </summary>
        [SerializeField]
        private Collider m_ChildClubCollider;
        [SerializeField]
        private Vector2 m_HitTimeRange;

        protected bool b_Active;

        /// <summary>
        /// Sets the default window for newly created components; a serialized value on the
        /// component replaces it.
        /// </summary>
        public FinalKingsBaseballBatBoostItem()
        {
            m_HitTimeRange = new Vector2(0.05f, 0.15f);
        }

        public override BoostType ItemType
        {
            get
            {
                return BoostType.Kings_BaseballBat_FinalGame;
            }
        }

        public bool Active
        {
            get { return b_Active; }
        }

        protected override void Start()
        {
            base.Start();
            EnableClubCollision(false);
            // b_Active starts false, so this call gets past the early return and applies the tint
            // and button state.
            SetActive(true);
        }
        
        public virtual void SetActive(bool active)
        {
            // Repeated calls with the same value do nothing, so the tint and reset steps run only
            // on a change.
            if (b_Active == active)
                return;

            b_Active = active;
            
            // Without an avatar view the flag still changes, but the tint, button state and reset
            // below are skipped.
            if(m_ServerPlayer.AvatarView == null)
            {
                return;
            }

            MaterialPropertyChanger.Instance.SetColor(this.GetComponentInChildren<MeshRenderer>(), "_Tint", m_ServerPlayer.PlayerData.AvatarColor);

            m_ServerPlayer.BaseClientState.ActionButtonInteractable = Active;

            if (!Active)
            {
                m_ServerPlayer.AvatarView.SetLayerWeight(1, 0f);
                m_ServerPlayer.AvatarView.ResetAnimationTrigger("Hit");
                m_IsSmashing = false;
                b_TimerActive = false;
                EnableClubCollision(false);
            }
        }

        public void SmashButtonDown()
        {
            if (!b_Active || m_IsSmashing)
            {
                return;
            }

            // Invoke looks the method up by name, so renaming WaitAndShowBaseballBat stops the
            // collider from ever turning on.
            Invoke("WaitAndShowBaseballBat", m_HitTimeRange.x);

            m_IsSmashing = true;
            m_SmashTimer = 0f;
            b_TimerActive = true;

            if (m_ServerPlayer != null)
            {
                int smashLayerIndex = m_ServerPlayer.AvatarView.Animator.GetLayerIndex("UpperBody");
                m_ServerPlayer.AvatarView.SetLayerWeight(smashLayerIndex, 1.0f);
                m_ServerPlayer.AvatarView.TriggerAnimation("Hit");
            }

            // The miss sound plays on every accepted press.
            AudioHelper.PlayAudio(AudioList.Sounds.KINGS_BASEBALL_BAT_MISS);
        }

        public void WaitAndShowBaseballBat()
        {
            // The item may have been switched off during the Invoke delay; this check keeps the
            // collider off in that case.
            if (!b_Active || !m_IsSmashing)
            {
                return;
            }

            EnableClubCollision(true);
        }

        void EnableClubCollision(bool enabled)
        {
            if (m_ChildClubCollider != null)
            {
                m_ChildClubCollider.enabled = enabled;
                
            }

            if (m_ChildClubCollider == null)
            {
                Debug.LogError("Final baseball bat child collider is missing");
            }
        }
        
        /// <summary>
        /// Inside FixedUpdate, Time.deltaTime gives the fixed step, so the timer advances by one
        /// step per call.
        /// </summary>
        public void FixedUpdate()
        {
            if (!b_Active)
                return;

            if (!m_ServerPlayer || !m_ServerPlayer.AvatarView)
                return;

            if (b_TimerActive)
            {
                //Update swing timer
                m_SmashTimer += Time.deltaTime;

                // The swing ends once the hit window has passed and the avatar is back in Idle, or
                // at m_MaxSmashDuration whatever the animation. Example with defaults: at 0.15 s,
                // if the avatar is not yet Idle, only the collider turns off in the branch below,
                // and the swing waits for Idle or the maximum.
                if ((m_SmashTimer >= m_HitTimeRange.y && m_ServerPlayer.AvatarView.IsInAnimation("Idle")) || m_SmashTimer >= m_MaxSmashDuration) 
                {
                    m_IsSmashing = false;
                    b_TimerActive = false;
                    EnableClubCollision(false);
                    int smashLayerIndex = m_ServerPlayer.AvatarView.Animator.GetLayerIndex("UpperBody");
                    m_ServerPlayer.AvatarView.SetLayerWeight(smashLayerIndex, 0f);
                }
                else if (m_SmashTimer >= m_HitTimeRange.y)
                {
                    //We just finished the smash. Deactivate the club collider
                    EnableClubCollision(false);
                }
            }
        }
    }
}
