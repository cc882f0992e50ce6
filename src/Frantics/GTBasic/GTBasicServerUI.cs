/*
 * Server UI for GTBasic. Awake registers one custom FSM state with an empty enter handler, and
 * Start binds the server scene context, so the context is null while Awake runs.
 */
using Frantics.UIServer;
using GalvoNor;

namespace Frantics.GTBasic
{
    public class GTBasicServerUI : UIServerGameSpecific, IGTBasicSceneContextInjector
    {
        public enum EServerUIState
        {
            CUSTOM = 2
        }

        public GTBasicServerSceneContext GTBasicSceneContext { get; set; }

        private FSMState m_CustomState;

        protected override void Awake()
        {
            base.Awake();

            m_CustomState = CreateState(EServerUIState.CUSTOM, null, OnEnterCustomToGame);
        }

        protected override void Start()
        {
            base.Start();

            this.Inject(gameObject);
        }

        void OnEnterCustomToGame(FSMState fromState)
        {

        }
    }
}
