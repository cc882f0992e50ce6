/*
 * Swings a door open on request or, when a player hits it closed, raises a hit event and, if that
 * player has lives left, knocks it loose as a physics body; m_Opened makes either path happen
 * once.
 */
using UnityEngine;
using GalvoNor;
using DG.Tweening;

namespace Frantics.Jog {
	public class JogOpeningDoor : BaseGameObject {
		private bool m_Opened;
		private Vector3 m_EndRot = new Vector3(0, -90f, 0);

		[SerializeField]
		private GameObject m_SplatPrefab;

		public Vector3 CollisionForce {
			get;
			set;
		}

		protected override void Start() {
			base.Start();
			//check if door is left open in editor
			if (Mathf.DeltaAngle(0f, cachedTransform.localRotation.eulerAngles.y) < -45f) {
				m_Opened = true;
				this.enabled = false;
			}
		}

		public void OpenDoor (float duration=0.3f) {
			if (!m_Opened) {
				m_Opened = true;
				cachedTransform.DOLocalRotate(m_EndRot, duration);
			}
		}

		void OnTriggerEnter (Collider c) {
			if (m_Opened) {
				return;
			}
			JogPlayer p = c.GetComponent<JogPlayer>();
			if (p != null) {
				KNEvents.Instance.Raise(new HitAnObstacle() {
					Obstacle = cachedGameObject,
					PlayerId = p.PlayerID,
					SplatPrefab = m_SplatPrefab,
					UsePlayerPosition = false,
					Offset = Vector3.zero
				});
				// The hit is raised first, so a player with no lives still registers it but the
				// door stays shut.
				if(p.GetLives() > 0) {
					m_Opened = true;
					// Leaving trigger and kinematic mode lets the impulse move the door and
					// gravity drop it.
					GetComponent<Collider>().isTrigger = false;
					cachedRigidbody.isKinematic = false;
					cachedRigidbody.useGravity = true;
					cachedRigidbody.AddForce(CollisionForce, ForceMode.Impulse);
					cachedRigidbody.AddTorque(Random.onUnitSphere * 360f, ForceMode.Impulse);
					gameObject.layer = LayerMask.NameToLayer("GroundOnlyCollision");
				}
			}
		}
	}
}
