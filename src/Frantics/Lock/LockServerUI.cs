/*
 * Lock server UI. It adds a CUSTOM state to the base UI state machine, with OnEnterCustomToGame as
 * its enter callback, and injects its LockSceneContext.
 */
using GalvoNor;
using Frantics.UI;
using Frantics.UIServer;

namespace Frantics.Lock
{
    public class LockServerUI : UIServerGameSpecific,
        ILockSceneContextInjector
    {
        public enum EServerUIState
        {
            CUSTOM = 2,
        }

        private FSMState m_CustomState;

        public LockSceneContext LockSceneContext { get; set; }

        protected override void Awake()
        {
            base.Awake();

            m_CustomState = CreateState(EServerUIState.CUSTOM, null, OnEnterCustomToGame);
        }

        protected override void Start()
        {
            base.Start();

            // Injection happens in Start, so LockSceneContext is still null during this object's
            // Awake.
            this.Inject(gameObject);
        }

        private void OnEnterCustomToGame(FSMState fromState)
        {

        }
    }
}
