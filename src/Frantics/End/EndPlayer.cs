/*
 * Server-side player for the end scene. Awake injects the scene context and builds two states.
 * Initialization registers this player's button handler with the player manager, puts the earned
 * crowns on the avatar and enters free movement, which starts the Waiting animation.
 * CelebrateInfinitely is called by the player manager for winners and plays a celebration sound at
 * random intervals for as long as the coroutine runs. The avatar widget is scaled from the UI
 * setup while enabled and shrunk to zero when disabled.
 */
using UnityEngine;
using System.Collections;
using Frantics.UIClient;


namespace Frantics.End
{ 
    public partial class EndPlayer : Frantics.PlayerComponents.ServerPlayer, IEndSceneContextInjector
    {
        /// <summary>
        /// The explicit values 3 and 4 are the state ids handed to CreateState.
        /// </summary>
        public enum EPlayerState { IDLE = 3, FREE_MOVING = 4 }
        private GalvoNor.FSMState m_IdleState;
        private GalvoNor.FSMState m_FreeMovingState;

        public EndSceneContext EndSceneContext { get; set; }

        protected override void Awake()
        {
            base.Awake();

            this.Inject(gameObject);

            // The idle state has empty enter and update callbacks; free moving has no update
            // callback.
            m_IdleState = CreateState(EPlayerState.IDLE, OnIdleUpdate, OnIdleEnter);

            m_FreeMovingState = CreateState(EPlayerState.FREE_MOVING,null, OnFreeMovingEnter);
        }


        protected override void OnPlayerInitialized()
        {
            base.OnPlayerInitialized();

            SceneContext.PlayerManager.AddListenerForButtonDown(this.Guid, OnPlayerButtonDownEvent);

            AvatarView.GiveCrowns(PlayerData.CrownsCount);

            ChangeState(m_FreeMovingState);
        }

        void OnIdleEnter(GalvoNor.FSMState fromState)
        {
        }

        void OnIdleUpdate()
        {
        }

        void OnFreeMovingEnter(GalvoNor.FSMState fromState)
        {
            // Each avatar gets its own random value from 0 to 1 before the Waiting trigger fires.
            AvatarView.Animator.SetFloat("WaitingOffset", Random.value);
            AvatarView.TriggerAnimation("Waiting");
        }

        public void CelebrateInfinitely()
        {
            StartCoroutine(MakeWinSounds()); 
        }
        
        /// <summary>
        /// Never ends on its own; it stops only when the coroutine is stopped or the object is
        /// disabled or destroyed. With the default range, each sound follows 5 to 8 seconds after
        /// the previous one. Each call to CelebrateInfinitely starts another loop.
        /// </summary>
        private IEnumerator MakeWinSounds()
        {
            while (true)
            {
                yield return new WaitForSeconds(Random.Range(EndRules.Instance.WinSoundRandomDelay.x, EndRules.Instance.WinSoundRandomDelay.y));
                AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_ENDGAMECELEBRATION, AvatarInfo.AvatarID);
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (AvatarWidget != null)
                AvatarWidget.WidgetScale = SceneContext.ServerUI.WidgetSetup.WidgetScale;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            if(AvatarWidget != null)
                AvatarWidget.WidgetScale = 0.0f;
        }

        public EndClientState ClientState
        {
            // Casts the base client state, so it throws if that state is not an EndClientState.
            get { return (EndClientState)base.BaseClientState; }
        }

        public override BaseClientState CreateSyncState()
        {
            return new EndClientState();
        }
    }
}
