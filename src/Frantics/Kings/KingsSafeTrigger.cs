using UnityEngine;
using Frantics.Kings;
using GalvoNor;

namespace Frantics.Kings {

	/// <summary>
	/// This handles if we are to issue a alert event
	/// if the player who enters an invalid boundry.
	/// </summary>
	public class KingsSafeTrigger : BaseGameObject, IKingsSceneContextInjector {

		#region Context

		/// <summary>
		/// Filled by Inject in Awake; Update needs it to be non-null.
		/// </summary>
		public KingsSceneContext KingsSceneContext { get; set; }
		#endregion Context
		#region Monobehaviour

		/// <summary>
		/// Cache all components here.
		/// </summary>
		protected override void Awake() {
			base.Awake();
			this.Inject(gameObject);
			m_Collider = GetComponent<BoxCollider>();
		}

		/// <summary>
		/// Issue an event for every player outside the bounds.
		/// </summary>
		private void Update() {
			foreach (Frantics.PlayerComponents.ServerPlayer player in KingsSceneContext.PlayerManager.Players) {
				// Inside the box is the normal case; only players outside it count.
				if (m_Collider.bounds.Contains(player.cachedTransform.position)) {
						continue;
				}
				// A player in the winning state is never reported even when outside the box.
				if (player.CurrentState == KingsPlayer.EPlayerState.WIN_ON_PLATFORM) {
					continue;
				}

				D.GameWarning("Player " + player.PlayerData.Avatar.name + " out of box isKinematic = " + player.cachedRigidbody.isKinematic);
				// Raised again every frame for as long as the player stays outside, so listeners
				// must tolerate repeated events.
				KNEvents.Instance.Raise(
					new PlayerOutOfBoundsEvent() {
						PlayerIndex = player.PlayerID
					}
				);
			}
		}
		#endregion Monobehaviour
		#region Member Vars

		private BoxCollider m_Collider;
		#endregion Member Vars
	}
}
