/*
 * Shows the "my turn" notifier for a time set in ChairRules and then hides it. Each OnEnable
 * restarts the countdown, and Update deactivates the object once the countdown reaches zero. A
 * non-positive rule value leaves the notifier visible until something else disables it.
 */
using UnityEngine;


namespace Frantics.Chair {
	public class ChairMyTurnNotifier : GalvoNor.BaseGameObject, IChairSceneContextInjector {
		private float m_NotifierActiveTimer = 0.0f;

		public ChairSceneContext ChairSceneContext { get; set; }

		protected override void Awake() {
			base.Awake();
			this.Inject( gameObject );
		}

		protected override void OnEnable() {
			base.OnEnable();
			m_NotifierActiveTimer = ChairRules.Instance.NotifierActiveTime;
		}

		protected override void OnDisable() {
			base.OnDisable();
		}

		private void Update() {
			if( m_NotifierActiveTimer > 0.0f ) {
				m_NotifierActiveTimer -= Time.deltaTime;
				if( m_NotifierActiveTimer <= 0.0f ) {
					cachedGameObject.SetActive( false );
				}
			}
		}
	}
}
