/*
 * Throws a spring at a player standing on the trap. Awake turns off both colliders and the
 * component, and a StartGameEvent for this level re-enables it. OnEnable then arms the detection
 * trigger and, in InvokeRepeating mode, schedules ActivateTrap. Trigger callbacks track the one
 * player in range, and in OnTriggerEnter mode Update fires when that player's capsule centre is
 * level with the trap. A firing tweens the spring object to the player and back, pushes the player
 * halfway through, plays a sound, and a game result stops and hides everything.
 */
using Frantics.Kings;
using UnityEngine;
using GalvoNor;
using System.Collections;
using Frantics.PlayerComponents;
using DG.Tweening;

[RequireComponent(typeof(Animator))]
public class KingsSpringTrap : BaseGameObject, IKingsSceneContextInjector {

	#region Pattern

	public enum ActivatePattern {
		InvokeRepeating, OnTriggerEnter
	}
	#endregion

	#region Member Vars

	/// <summary>
	/// It sets both the outward tween time and, halved, the delay before the push.
	/// </summary>
	[SerializeField] private float m_Durration;

	[Header("Invoke Repeat")]
	[SerializeField] private float m_FirstActivateTime = 5.0f;
	[SerializeField] private float m_ActivateRepeatingTime = 5.0f;
	[Header("On Trigger")]
	[SerializeField] private float m_ActivateTimeDelay = 0.2f;

	[Header("Model references")]
	[SerializeField] private GameObject m_SpringTrapObject;

	[Header("Configuration")]
	[SerializeField] private ActivatePattern m_ActivatePattern;
	private ServerPlayer m_PlayerActivateTrap = null;

	#endregion

	#region Properties

	public ActivatePattern ActivateType { get { return m_ActivatePattern; } }

	#endregion

	#region Context

	public KingsSceneContext KingsSceneContext { get; set; }

	#endregion Context

	#region Monobehaviour

	protected override void Awake() {
		base.Awake();

		this.Inject(gameObject);

		// The root box collider detects players and the spring object's box collider does the
		// hitting; both stay off until the level starts.
		GetComponent<BoxCollider>().enabled = false;
		m_SpringTrapObject.GetComponent<BoxCollider>().enabled = false;

		KNEvents.Instance.AddListener<Frantics.Core.SceneLoader.StartGameEvent>(OnStartLevel);

		// Starting disabled holds back Update and the OnEnable arming until OnStartLevel sets
		// enabled, which then runs OnEnable.
		enabled = false;
	}

	private void OnStartLevel(Frantics.Core.SceneLoader.StartGameEvent e) {
				// Start events for other levels are ignored.
				if (e.LevelId != KingsSceneContext.LevelId) {
					return;
				}

				enabled = true;
			}

	protected override void Start() {
		base.Start();

		KNEvents.Instance.AddListener<GameplayResultEvent>(OnGameResult);
	}

	protected override void OnEnable() {
		base.OnEnable();

		// Each enable resets both colliders before re-arming the trigger according to the pattern.
		GetComponent<BoxCollider>().enabled = false;
		m_SpringTrapObject.GetComponent<BoxCollider>().enabled = false;

		switch (m_ActivatePattern) {
			case ActivatePattern.InvokeRepeating:
				// Fires every m_ActivateRepeatingTime seconds after a first delay; the trigger
				// collider records the player in range, and a firing with no player is skipped.
				GetComponent<BoxCollider>().enabled = true;
				InvokeRepeating("ActivateTrap", m_FirstActivateTime, m_ActivateRepeatingTime);
				break;
			case ActivatePattern.OnTriggerEnter:
				GetComponent<BoxCollider>().enabled = true;
				break;
		}


	}

	protected override void OnDisable() {
		base.OnDisable();

		// After CancelInvoke, re-enabling restarts the schedule from m_FirstActivateTime.
		CancelInvoke();
	}

	/// <summary>
	/// On game result deactivate the spring
	/// </summary>
	/// <param name="e">E.</param>
	private void OnGameResult(GameplayResultEvent e) {
		// The schedule is stopped, spring collision turned off and the spring hidden, so no later
		// activation can push a player.
		CancelInvoke();

		DeactivateTrap();

		m_SpringTrapObject.SetActive(false);
	}

	/// <summary>
	/// Remembers the player that entered the trigger.
	/// </summary>
	/// <param name="other">Other.</param>
	public void OnTriggerEnter(Collider other) {
		// Unity sends trigger messages to disabled scripts too, so this check keeps the trap from
		// recording players before the level starts.
		if (!enabled) {
			return;
		}

		m_PlayerActivateTrap = null;

		// The latest collider to enter replaces the record, and a collider without a ServerPlayer
		// clears it.
		m_PlayerActivateTrap = other.GetComponent<ServerPlayer>();
	}

	public void OnTriggerExit(Collider other) {
		ServerPlayer player = other.GetComponent<ServerPlayer>();

		// Only the recorded player leaving clears it, so other objects exiting do not cancel a
		// pending activation.
		if (player != null && player == m_PlayerActivateTrap) {
			m_PlayerActivateTrap = null;
		}
	}

	/// <summary>
	/// Activates the trap.
	/// </summary>
	[ContextMenu("ActivateTrap")]
	private void ActivateTrap() {
		// A firing with no player in range does nothing, which matters in InvokeRepeating mode
		// where firings come on a timer.
		if (!enabled || m_PlayerActivateTrap == null) {
			return;
		}

		EnableSpringCollision(true);

		Vector3 playerPosition = m_PlayerActivateTrap.cachedTransform.TransformPoint(m_PlayerActivateTrap.GetComponent<CapsuleCollider>().center);

		// The spring moves elastically to the player over m_Durration, loses collision, pauses 0.1
		// s, then returns to local (0, 0.17, 0) over 0.2 s.
		DOTween.Sequence()
			.Append(m_SpringTrapObject.transform.DOMove(playerPosition, m_Durration, false).SetEase(Ease.OutElastic))
			.AppendCallback(DisableSpringCollision)
			.AppendInterval(0.1f)
			.Append(m_SpringTrapObject.transform.DOLocalMove(new Vector3(0, 0.17f, 0.0f), 0.2f, false));
			

		StartCoroutine(ApplyExtraForce(m_PlayerActivateTrap));

		// The sound is delayed 1.05 s in repeating mode and plays at once in trigger mode.
		StartCoroutine(PlayTrapSound(m_ActivatePattern == ActivatePattern.InvokeRepeating ? 1.05f : 0.0f));
	}

	IEnumerator ApplyExtraForce(ServerPlayer player) {
		yield return new WaitForSeconds(m_Durration * 0.5f);
		Vector3 playerPosition = player.cachedTransform.TransformPoint(player.GetComponent<CapsuleCollider>().center);
		Vector3 direction = playerPosition - transform.position;
		// Vertical offset is cut to 10% before normalising, so the push is mostly sideways:
		// (1,2,0) becomes (1,0.2,0), then about (0.98,0.196,0).
		direction.y *= 0.1f;

		direction.Normalize();
		// Power falls from SpringPower to 0.75 of it as the spring–player distance goes from 0 to
		// 1.8. Lerp clamps, so at distance 0.9 with SpringPower 1 the power is 0.875, and beyond
		// 1.8 it stays at 0.75.
		float power = Mathf.Lerp(KingsRules.Instance.SpringPower, KingsRules.Instance.SpringPower * 0.75f, Vector3.Distance(playerPosition, m_SpringTrapObject.transform.position) / 1.8f);
		player.cachedRigidbody.AddForce(direction * power, ForceMode.Impulse);
	}

	private void Update() {
		if (m_PlayerActivateTrap == null || m_ActivatePattern != ActivatePattern.OnTriggerEnter) {
			return;
		}

		// The trap fires when the player's capsule centre is within 0.5 of the trap vertically,
		// then clears the record so one entry gives one activation.
		if (Mathf.Abs(m_PlayerActivateTrap.cachedTransform.TransformPoint(m_PlayerActivateTrap.GetComponent<CapsuleCollider>().center).y - transform.position.y) < 0.5f) {
			ActivateTrap();
			m_PlayerActivateTrap = null;
		}
	}

	#endregion

	#region SpringControl

	public void EnableSpringCollision(bool enabled) {
		m_SpringTrapObject.GetComponent<BoxCollider>().enabled = enabled;
	}
	/// <summary>
	/// A parameterless wrapper is needed because the DOTween sequence callback takes no arguments.
	/// </summary>
	public void DisableSpringCollision() {
		EnableSpringCollision(false);
	}

	#endregion SpringControl

	#region Delays

	/// <summary>
	/// Waits and plays the trap sound.
	/// </summary>
	/// <param name="delay">Delay.</param>
	private IEnumerator PlayTrapSound(float delay) {
		yield return new WaitForSeconds(delay);

		AudioHelper.PlayAudio(AudioList.Sounds.KINGS_SPRING_TRAP);
	}

	#endregion

	#region GameResult Event

	/// <summary>
	/// Deactivates the trap.
	/// Disable spring collision
	/// </summary>
	private void DeactivateTrap() {
		m_SpringTrapObject.GetComponent<BoxCollider>().enabled = false;
	}

	#endregion
}
