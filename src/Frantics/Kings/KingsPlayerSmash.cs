/*
 * Runs a player's bat swing in the Kings mode, from the button press through the hit to the reset.
 * A button press starts the swing animation and sound, and the club collider turns on 0.05 s
 * later. While m_IsSmashing is set, club contacts with other objects record the hit, count stats
 * and push rigidbodies away. FixedUpdate advances m_Timer and turns the collider off at
 * m_SmashHitTime. It ends the swing once the Idle animation returns or m_MaxSmashDuration passes.
 * Deactivation clears the same three state fields at once.
 */
using UnityEngine;
using Frantics.PlayerComponents;

namespace Frantics.Kings {
	public class KingsPlayerSmash : PlayerBaseComponent, IKingsSceneContextInjector {
		[SerializeField] float m_MaxSmashDuration;
		[SerializeField] float m_SmashHitTime;

		bool m_IsSmashing;
		bool b_TimerActive;
		float m_Timer;

		#region Context

		public KingsSceneContext KingsSceneContext { get; set; }

		#endregion

		#region Initialization

		protected override void Awake() {
			base.Awake();

			this.Inject(gameObject);
		}

		protected override void Start() {
			base.Start();
			SceneContext.PlayerManager.AddListenerForButtonDown(gameObject, OnSmashButtonDown);

			EnableClubCollision(false);
		}

		public override void SetActive(bool active) {
			base.SetActive(active);
		}

		protected override void OnSetActive() {
			base.OnSetActive();

			// With no avatar view there is no animation layer or trigger to reset, so the swing
			// state is left alone.
			if (m_AvatarView == null) {
				return;
			}

			// The client's action button follows this component's active state, so players cannot
			// press it while smashing is off.
			m_ServerPlayer.BaseClientState.ActionButtonInteractable = Active;
			if (!Active) {
				m_AvatarView.SetLayerWeight(1, 0.0f);
				m_AvatarView.ResetAnimationTrigger("Hit");
				m_IsSmashing = false;
				b_TimerActive = false;
				EnableClubCollision(false);
			}
		}

		void OnSmashButtonDown(byte buttonId) {
			// Presses are ignored while inactive, during a swing or when the owner is IDLE, so a
			// second press cannot restart m_Timer mid-swing.
			if (!b_Active || m_IsSmashing || m_ServerPlayer.CurrentState == KingsPlayer.EPlayerState.IDLE) {
				return;
			}

			// Invoke resolves the method by its string name, so renaming WaitAndShowBaseballBat
			// stops the club collider from ever turning on.
			Invoke("WaitAndShowBaseballBat", 0.05f);
			
			m_IsSmashing = true;
			m_Timer = 0.0f;
			b_TimerActive = true;

			m_AvatarView.SetLayerWeight(1, 1.0f);
			m_AvatarView.TriggerAnimation("Hit");

			AudioHelper.PlayAudio(AudioList.Sounds.KINGS_BASEBALL_BAT_MISS);
		}

		public void WaitAndShowBaseballBat() {
			// The swing may have been cancelled by deactivation during the 0.05 s delay, so the
			// collider is only enabled if the swing is still running.
			if (!b_Active || !m_IsSmashing) {
				return;
			}

			EnableClubCollision(true);
		}

		void EnableClubCollision(bool enabled) {
			// Assumes the club object has at least one Collider in its children; with none, this
			// throws. The club may be hidden (the tutorial hides it), so inactive ones count.
			Collider bikeColl = ((KingsPlayer)(m_ServerPlayer)).JugglingClub.GetComponentInChildren<Collider>(true);
			bikeColl.enabled = enabled;
		}

		public void OnCollisionEnter(Collision collision) {
			if (!m_IsSmashing) {
				return;
			}
			float extraForce = 0;

			for (int i = 0; i < collision.contacts.Length; i ++ ) {

				// Only contacts made by this object's own collider tagged HurtOrKillPlayer count
				// as bat hits.
				if (collision.contacts[i].thisCollider.gameObject.CompareTag("HurtOrKillPlayer")) {
					GameObject collidingObject = collision.contacts[i].otherCollider.gameObject;
					// Contacts against the swinger's own object are skipped.
					if (collidingObject == gameObject) {
						continue;
					}

					ServerPlayer serverPlayer;
					if ((serverPlayer = collidingObject.GetComponent<ServerPlayer>()) != null) {
						KingsPlayer kingsPlayer = m_ServerPlayer as KingsPlayer;
						// Gives a 0.1 s debounce per pair: a last hit at t=5.00 makes a contact at
						// 5.08 skip, while one at 5.11 counts again.
						if (Time.time - kingsPlayer.GetLastCollisionTimeStampWithPlayer(serverPlayer) <= 0.1f) {
							continue;
						}

						((KingsPlayer)(serverPlayer)).AddCollisionEntry(kingsPlayer);
						// Each player gets an entry for the other.
						kingsPlayer.AddCollisionEntry(serverPlayer);

						serverPlayer.ChangeState(KingsPlayer.EPlayerState.AIRBORNE);

						//Kings Favorites
						serverPlayer.AddToStat(Core.PlayerStatisticsType.GAME_SPECIFIC_FAVORITE_VALUE, 1);

						//Kings Secrets
						serverPlayer.AddToStat(Core.PlayerStatisticsType.GAME_SPECIFIC_SECRET_VALUE, 1);

						ServerPlayer localPlayer = GetComponent<ServerPlayer>();
						serverPlayer.AddToEnemyStat(localPlayer.PlayerData.Guid, 1);

						AudioHelper.PlayAudio(AudioList.Sounds.KINGS_BASEBALL_BAT_HIT);
						AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_HURT, serverPlayer.PlayerData.AvatarId, false);
					}

					// The push applies to any rigidbody that was hit, whether or not it belongs to
					// a player.
					Rigidbody rb = collidingObject.GetComponent<Rigidbody>();
					if (rb != null) {
						rb.freezeRotation = false;
						Vector3 extraVector = (gameObject.transform.forward + Vector3.up);
						// The direction is away from the surface plus up: a normal of (-1,0,0)
						// gives (1,1,0), which normalises to (0.707,0.707,0), and a power of 15
						// makes it (10.6,10.6,0), inside the clamp.
						Vector3 colliderNormal = ExtraForceClamp(extraVector.normalized * extraForce + ((-collision.contacts[i].normal) + Vector3.up).normalized * KingsSceneContext.KingsRules.JugglingClubForcePower);
						rb.AddForce(colliderNormal, ForceMode.Impulse);
						rb.AddTorque(-collision.contacts[i].normal * KingsSceneContext.KingsRules.JugglingClubTorquePower, ForceMode.Impulse);
					}
				}
			}
		}

		/// <summary>
		/// Caps x and y at ±15 and sets z to zero, so (20,-3,4) becomes (15,-3,0).
		/// </summary>
		Vector3 ExtraForceClamp(Vector3 force) {
			return new Vector3(Mathf.Clamp(force.x, -15.0f, 15.0f), Mathf.Clamp(force.y, -15.0f, 15.0f), 0.0f);
		}

		#endregion

		#region Loop

		public void FixedUpdate() {
			if (!b_Active) {
				return;
			}

			if (b_TimerActive) {
				// Inside FixedUpdate, Time.deltaTime returns the fixed timestep.
				m_Timer += Time.deltaTime;

				// The swing ends after the hit window once the animator is back in Idle, with
				// m_MaxSmashDuration as a hard cap if Idle never comes.
				if ((m_Timer >= m_SmashHitTime && m_AvatarView.IsInAnimation("Idle")) || m_Timer >= m_MaxSmashDuration) {
					m_IsSmashing = false;
					b_TimerActive = false;
					m_AvatarView.SetLayerWeight(1, 0.0f);
					EnableClubCollision(false);
				} else if (m_Timer >= m_SmashHitTime) {
					// After m_SmashHitTime the club stops hitting, but m_IsSmashing stays true, so
					// new presses are still refused until the swing ends.
					EnableClubCollision(false);
				}
			}
		}

		#endregion
	}
}
