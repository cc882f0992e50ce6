/*
 * Drives a customization-scene player that starts inside a crate and is then launched out of it.
 * SpawnBox instantiates the crate prefab from Cust.CustPlayerManager, moves the player inside the
 * crate and subscribes to two crate events. The crate's first collision shows the loading widget,
 * and crate destruction calls Catapult, which hands the player over to physics. OpenCrate hides
 * that widget, restores the avatar widget, plays a shake and explodes the crate door. Cust must be
 * set before SpawnBox or CreateLoadingWidget is called, since both read it.
 */
using UnityEngine;

using GalvoNor;
using Frantics.PlayerComponents;
using System;
using Frantics.UIClient;

namespace Frantics.Cust
{
	public class CustPlayer : ServerPlayer, ICustSceneContextInjector
	{
		public enum EPlayerState
		{
			IDLE = 3
		}

		public string Mood = "Default";
		string m_JumpTriggerType = string.Empty;
		[SerializeField]
		Animator m_LoadingWidgetPrefab;
		Animator m_LoadingWidget;
		FSMState m_IdleState;
		FSMState m_FreeMovingState;
		public float MoodValue;

		public CustCreationBox Box { get { return m_Box; } }
		CustCreationBox m_Box;

		bool m_HasBeenLaunched;

		public CustSceneContext Cust {get; set;}

		public CustClientState ClientState
		{
			// This is an as-cast, so it returns null when the base client state is not a
			// CustClientState.
			get { return BaseClientState as CustClientState; }
		}

		public override BaseClientState CreateSyncState()
		{
			return new CustClientState();
		}


		public void SpawnBox(Vector3 pos, Quaternion rot)
		{
			m_Box = CreateBoxForPlayer(pos, rot);
		}

		protected override void Awake () 
		{
			base.Awake();

			this.Inject(gameObject);

			// Registers the IDLE state with only an enter callback; OnPlayerInitialized switches
			// to it.
			CreateState((System.Enum)EPlayerState.IDLE, null, OnIdleEnter, null);
		}

		protected override void Start () 
		{
			base.Start();
			// A widget scale of 0 keeps the avatar widget hidden while the player is in the crate;
			// OpenCrate restores the scale from the UI widget setup.
			if (AvatarWidget != null)
				AvatarWidget.WidgetScale = 0;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			// The handlers are removed before the crate is destroyed, so its events no longer
			// reference this player.
			if (m_Box != null)
			{
				m_Box.OnBoxCollide -= OnBoxCollide;
				m_Box.OnCrateDestroyed -= Catapult;
				Destroy(m_Box.gameObject);
			}

			// The loading widget is instantiated under the UI avatars panel rather than under the
			// player, so it has to be destroyed explicitly.
			if (m_LoadingWidget)
			{
				Destroy(m_LoadingWidget.gameObject);
			}
		}

		CustCreationBox CreateBoxForPlayer(Vector3 pos, Quaternion rot)
		{
			// The crate is created under the player's current parent, and the player is then
			// reparented to the crate's CharacterAnchor at its local origin.
			UnityEngine.Transform parentTransform = base.transform.parent;
			GameObject boxPrefab = Cust.CustPlayerManager.GetCratePrefab();
			GameObject newBox = Instantiate(boxPrefab, parentTransform);
			CustCreationBox creationBox = newBox.GetComponent<CustCreationBox>();

			creationBox.SetBoxFinalTransform(pos, rot, 2.0f, 7.0f);
	        base.gameObject.transform.SetParent(creationBox.CharacterAnchor);
	        base.gameObject.transform.localPosition = Vector3.zero;
	        base.gameObject.transform.localRotation = Quaternion.identity;

			// Crate destruction is what launches the player, because Catapult is subscribed
			// directly to OnCrateDestroyed.
			creationBox.OnBoxCollide += OnBoxCollide;
			creationBox.OnCrateDestroyed += Catapult;

			return creationBox;
		}

		void OnBoxCollide(Transform box)
		{
	        // Unsubscribes from the crate found on the collided transform, so the widget is shown
	        // only on the first collision; that transform must carry a CustCreationBox.
	        box.GetComponent<CustCreationBox>().OnBoxCollide -= OnBoxCollide;

			if (m_LoadingWidget)
			{
				m_LoadingWidget.SetBool("Show", true);
				UIFollower follower = m_LoadingWidget.GetComponent<UIFollower>();
				// Refreshes the follow offset from the player manager at the moment the widget
				// appears.
				follower.Offset = Cust.CustPlayerManager.GetLoadingWidgetFollowOffset(this);
			}
		}

		protected override void OnPlayerInitialized()
		{
			base.OnPlayerInitialized();

			ChangeState((System.Enum)EPlayerState.IDLE);

			if (AvatarView)
			{
				// Update animation state
				SetAnimationTrigger("Idle");

				// Update renderer visibility
				if (Box != null)
				{
					// The avatar is visible only once the crate door has exploded; with no crate
					// it stays hidden.
					AvatarView.EnableAllRenderers(Box.DoorExploded);
				}
				else
				{
					AvatarView.EnableAllRenderers(false);
				}
			}

			// Clearing the flag stops OnCollisionEnter from playing the landing animation until
			// the next Catapult.
			m_HasBeenLaunched = false;
		}

		public void CreateLoadingWidget()
		{
			// A second call keeps the existing widget and creates no new one.
			if (m_LoadingWidget != null)
			{
				return;
			}

			// AI-controlled players get no loading widget.
			if (this.PlayerData.IsControlledByAI)
			{
				return;
			}

			// The widget is parented to the avatars panel, so it does not move with the player;
			// the UIFollower set up below tracks the player's cached transform on every update
			// instead.
			m_LoadingWidget = Instantiate(
				m_LoadingWidgetPrefab,
				Cust.ServerUI.AvatarsPanel);

			UIFollower follower = m_LoadingWidget.gameObject.GetComponent<UIFollower>();
			if (follower == null)
			{
				follower = m_LoadingWidget.gameObject.AddComponent<UIFollower>();
			}
			follower.RunOnUpdate = true;
			follower.GameObjectToFollow = cachedTransform;
			follower.Offset = Cust.CustPlayerManager.GetLoadingWidgetFollowOffset(this);

			// The widget starts hidden; OnBoxCollide shows it and OpenCrate hides it again.
			m_LoadingWidget.SetBool("Show", false);
		}

		/// <summary>
		/// Releases the player from the crate. It shows the renderers, reparents the player to the
		/// player manager, turns it into a non-kinematic body with gravity, and pushes it backward
		/// and up.
		/// </summary>
		[ContextMenu("Catapult")]
		public void Catapult()
		{
			if (AvatarView)
			{
				AvatarView.EnableAllRenderers(true);
			}

		  base.transform.SetParent(Cust.CustPlayerManager.gameObject.transform);
			GetComponent<Collider>().enabled = true;

			// Velocities are zeroed so that the launch does not add to any leftover motion.
			cachedRigidbody.velocity = Vector3.zero;
			cachedRigidbody.angularVelocity = Vector3.zero;

			cachedRigidbody.mass = 100;
			cachedRigidbody.useGravity = true;
			cachedRigidbody.isKinematic = false;
			cachedRigidbody.interpolation = RigidbodyInterpolation.Interpolate;

			// ForceMode.Force is applied over the physics step: a force of (0, 10000, -10000) on
			// mass 100 gives an acceleration of 100 units/s² along +y and along -z during that
			// step.
			cachedRigidbody.AddForce((-Vector3.forward + Vector3.up) * 10000.0f, ForceMode.Force);
			// Random.Range with int bounds excludes the maximum, so this is a 50/50 pick between
			// the A and B animation sets; OnCollisionEnter reuses the same prefix for the landing.
			m_JumpTriggerType = UnityEngine.Random.Range(0, 2) == 0 ? "A" : "B";

			if (AvatarView)
			{
				AvatarView.TriggerAnimation(m_JumpTriggerType + " Jump");
				AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_GREATJUMP, AvatarInfo.AvatarID, true);
			}

			m_HasBeenLaunched = true;
		}

		/// <summary>
		/// Shake sets this flag and ShakeAnimDone clears it once ShakeDone fires, so ShakeAnimDone
		/// only acts after a shake.
		/// </summary>
		bool m_CanDoRandomShakeAfterPropsAreCustomized;
		[ContextMenu("Shake")]
		public void Shake()
		{
			m_CanDoRandomShakeAfterPropsAreCustomized = true;
			// Both triggers are reset first so that a trigger left over from an earlier shake
			// cannot fire straight away.
			AvatarView.ResetAnimationTrigger("Shake");
			AvatarView.ResetAnimationTrigger("ShakeDone");
			AvatarView.TriggerAnimation("Shake");
			AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_JUMP, AvatarInfo.AvatarID, false);
		}

		public void ShakeAnimDone()
		{
			// Each call after a shake has a 44% chance to fire ShakeDone; on a miss the flag stays
			// set and the next call rolls again.
			if (m_CanDoRandomShakeAfterPropsAreCustomized && UnityEngine.Random.value < .44f)
			{
				AvatarView.TriggerAnimation("ShakeDone");
				m_CanDoRandomShakeAfterPropsAreCustomized = false;
			}
		}

		public void OpenCrate()
		{
			if (m_LoadingWidget)
			{
				m_LoadingWidget.SetBool("Show", false);
			}

			if (AvatarWidget != null)
				AvatarWidget.WidgetScale = SceneContext.ServerUI.WidgetSetup.WidgetScale;

			AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_EXCITED, AvatarInfo.AvatarID, true);
			Shake();
			// m_Box is used without a null check, so SpawnBox must have run before OpenCrate.
			m_Box.ExplodeDoor();
			D.GameLog("Open Crate for " + PlayerData.Guid, null);
		}

		private void OnIdleEnter(FSMState fromState)
		{
		}

		private void OnCollisionEnter(Collision other)
		{
			// Plays the landing animation only after Catapult, and only against objects on the
			// GameplayGround layer; it fires on each such contact until OnPlayerInitialized clears
			// the flag.
			if (m_HasBeenLaunched && LayerMask.NameToLayer("GameplayGround") == other.gameObject.layer)
			{
				AvatarView.TriggerAnimation(m_JumpTriggerType + " Hit Ground");
			}
		}
	}
}
