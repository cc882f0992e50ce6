/*
 * Server-side walk avatar: it sets walking and idle animation parameters and the initial crown
 * display. When its owner presses a button, it plays one of five random emoji animations with a
 * matching sound. Every instance receives every WalkButtonDownMessageEvent and keeps only those
 * with its own Guid. CreateSyncState makes the client state a WalkClientState, which the
 * ClientState cast depends on.
 */
using Frantics.Core;
using Frantics.PlayerComponents;
using Frantics.UIClient;
using GalvoNor;
using UnityEngine;

namespace Frantics.Walk
{
    public class WalkPlayer : ServerPlayer, IWalkSceneContextInjector
    {
        public WalkSceneContext WalkSceneContext { get; set; }

        protected override void Awake()
        {
            base.Awake();

            this.Inject(gameObject);

            KNEvents.Instance.AddListener<WalkButtonDownMessageEvent>(OnPlayerPressButton);
        }

        public void SetInitialVisuals()
        {
            if (AvatarView != null)
            {
                // Each avatar gets its own random WalkOffset between 0 and 1.
                SetAnimationParameter("WalkOffset", UnityEngine.Random.value);
                // give crowns
                AvatarView.GiveCrowns(PlayerData.CrownsCount, false, 1);
            }
        }

        public override void Reset()
        {
            base.Reset();

            // The reset avatar faces world +X, upright.
            transform.rotation = Quaternion.LookRotation(Vector3.right, Vector3.up);
        }

        public void StopWalking()
        {
            SetAnimationParameter("IdleSelector", UnityEngine.Random.value);
            SetAnimationParameter("IdleOffset", UnityEngine.Random.value);
            SetAnimationTrigger("Idle");
        }

        /// <summary>
        /// The press is ignored if it comes from another player, during HandOff, or while the Emoji
        /// layer's current state is already "Emoji".
        /// </summary>
        private void OnPlayerPressButton(WalkButtonDownMessageEvent e)
        {
            if (e.PlayerGuid != Guid)
            {
                return;
            }

            if (WalkSceneContext.WalkGameState.CurrentState == WalkGameState.EGameState.HandOff)
            {
                return;
            }

            int emojiLayerIndex = AvatarView.Animator.GetLayerIndex("Emoji");
            if (AvatarView.Animator.GetCurrentAnimatorStateInfo(emojiLayerIndex).shortNameHash == Animator.StringToHash("Emoji"))
            {
                return;
            }

            AvatarView.SetLayerWeight(emojiLayerIndex, 1);
            // The integer Range excludes its maximum, so selector is 0 to 4, matching the five
            // cases below.
            int selector = UnityEngine.Random.Range(0, 5);
            SetAnimationParameter("EmojiSelector", selector);
            SetAnimationTrigger("Emoji");

            switch (selector)
            {
                case 0:
                    AudioHelper.PlayAudio(AudioList.Sounds.WALK_SLAP);
                    break;
                case 1:
                    AudioHelper.PlayAudio(AudioList.Sounds.WALK_SHAKE);
                    break;
                case 2:
                    AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_CELEBRATE, AvatarInfo.AvatarID);
                    break;
                case 3:
                    AudioHelper.PlayAudio(AudioList.Sounds.WALK_FLAPPYARMS);

                    // The explosion sound and particles play only when RandomExplosions is
                    // enabled, at the visual parent's position.
                    if (FranticsSettings.FlowConfig.RandomExplosions)
                    {
                        AudioHelper.PlayAudio(AudioList.Sounds.GEN_EXPLOSION);
                        ParticleHelper.PlayParticleSystem(ParticleList.ParticleSystems.PRT_IMP_EDGEEXPLOSION, m_VisualParent.transform.position, m_VisualParent.transform.right, -1.0f);
                    }
                    break;
                case 4:
                    AudioHelper.PlayAudio(AudioList.Sounds.WALK_FLAPPYARMS);
                    break;
            }
        }

        public WalkClientState ClientState
        {
            get
            {
                return (WalkClientState)BaseClientState;
            }
        }

        public override BaseClientState CreateSyncState()
        {
            return new WalkClientState();
        }
    }
}
