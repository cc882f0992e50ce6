/*
 * Client UI for GTBasic. It registers one custom FSM state in Awake but only finds its scene
 * context in Start, so the context property is still null while Awake runs.
 */
using GalvoNor;

namespace Frantics.GTBasic
{
    public partial class GTBasicClientUI : UIClient.UIClientGameSpecific, IGTBasicClientSceneContextInjector
    {
        public GTBasicClientSceneContext GTBasicClientSceneContext { get; set; }

        FSMState m_CustomState;

        protected override void Awake()
        {
            base.Awake();

            m_CustomState = CreateState(GTBasicClientState.EClientUIState.CUSTOM_STATE, null, OnEnterCustomState, OnExitCustomState);
        }

        protected override void Start()
        {
            base.Start();

            GTBasicClientSceneContextInjector.Inject(this, gameObject);
        }
    }
}
