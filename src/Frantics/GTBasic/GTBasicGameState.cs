/*
 * Server game-state machine for GTBasic. Awake binds the server scene context and registers a
 * coroutine state, and entering that state puts every player into free movement.
 */
using Frantics.Core;
using GalvoNor;
using System.Collections;

namespace Frantics.GTBasic
{
    public class GTBasicGameState : GameStateBase, IGTBasicSceneContextInjector
    {
        public enum EGTBasicGameState : byte
        {
            CUSTOM_STATE = 9
        }

        public GTBasicServerSceneContext GTBasicSceneContext { get; set; }
        protected override void Awake()
        {
            base.Awake();
            this.Inject(gameObject);

            // Use CreateCoroutineState for enter/exit state that require sequenced actions 
            CreateCoroutineState(EGTBasicGameState.CUSTOM_STATE, null, OnEnterCustomState, null);
        }

        protected override void OnStartLevel()
        {
            base.OnStartLevel();
        }

        IEnumerator OnEnterCustomState(FSMState fromState)
        {
            // Enter handler for the custom state. It switches all players through the player
            // manager, then yields null once before finishing.
            m_PlayerManager.ChangeAllPlayerState(GTBasicPlayer.EPlayerState.FREE_MOVING);
            yield return null;
        }
    }
}
