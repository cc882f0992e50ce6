/*
 * Lock client UI: Awake registers a custom FSM state with empty enter and exit hooks and
 * subscribes to bomb warnings, each of which plays a buzz sound. The scene context is injected in
 * Start, so it is not yet set during Awake.
 */
using GalvoNor;
using UnityEngine;
using Frantics.UIClient;

namespace Frantics.Lock
{
    public class LockClientUI : UIClientGameSpecific, ILockClientSceneContextInjector
    {
        private FSMState m_CustomState;

        public LockClientSceneContext LockClientSceneContext { get; set; }

        protected override void Awake()
        {
            base.Awake();
            m_CustomState = CreateState(LockClientState.EClientUIState.CUSTOM_STATE, null, OnEnterCustomState, OnExitCustomState);

            KNEvents.Instance.AddListener<LockBombWarningMessageEvent>(OnLockBombWarning);
        }

        private void OnLockBombWarning(LockBombWarningMessageEvent e)
        {
            AudioHelper.PlayAudio(AudioList.Sounds.PSUCHO_CLIENT_BUZZ);
        }

        protected override void Start()
        {
            base.Start();
            LockClientSceneContextInjector.Inject(this, gameObject);
        }

        private void OnEnterCustomState(FSMState fromState)
        {
        }

        private void OnExitCustomState(FSMState toState)
        {
        }
    }
}
