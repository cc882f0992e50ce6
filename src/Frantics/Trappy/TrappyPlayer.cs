using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Frantics.Boosts;
using Frantics.PlayerComponents;
using Frantics.UIClient;
using GalvoNor;
using UnityEngine;

namespace Frantics.Trappy
{
	/// <summary>
	/// A player on the grid. Before the round it hides a mine on a cell of its choice (a random
	/// one when it sends none); in the round each swipe moves it one cell. Walking into another
	/// player pushes that one a cell along (the flag it carries flies PushTileNumber cells) and
	/// blocks it for a moment; a mine or a spike kills, and the mine's owner scores. Walking onto
	/// the flag picks it up, and a heat-seeking missile chasing the player makes it drop the flag
	/// and stand still when it hits.
	/// </summary>
	public class TrappyPlayer : ServerPlayer, ITrappySceneContextInjector
	{
		public enum EPlayerState
		{
			IDLE = 3,
			PLACE_TRAP = 4,
			GAMEPLAY = 5,
			DEAD = 6
		}

		#region Private Vars

		[SerializeField]
		private float m_MoveDuration = 0.2f;
		[SerializeField]
		private ParticleList.ParticleSystems m_DeathParticles = ParticleList.ParticleSystems.PRT_OMNI_EXPLOSION_TOONY;

		private Vector2Int m_FieldPosition = Vector2Int.invalid;
		private bool m_IsMoving;
		private float m_BlockedUntil;

		#endregion

		#region Properties

		public TrappySceneContext Trappy { get; set; }

		public TrappyClientState ClientState
		{
			get { return (TrappyClientState)BaseClientState; }
		}

		public Vector2Int FieldPosition
		{
			get { return m_FieldPosition; }
		}

		/// <summary>
		/// The mines the player still has, shown on the phone.
		/// </summary>
		public int TrapCount
		{
			get { return ClientState.TrapCount; }
			set { ClientState.TrapCount = value; }
		}

		#endregion

		public override BaseClientState CreateSyncState()
		{
			return new TrappyClientState();
		}

		protected override void Awake()
		{
			base.Awake();
			this.Inject(gameObject);

			CreateState(EPlayerState.IDLE, null, null, null);
			CreateState(EPlayerState.PLACE_TRAP, null, OnPlaceTrapEnter, null);
			CreateState(EPlayerState.GAMEPLAY, null, OnGameplayEnter, OnGameplayExit);
			CreateState(EPlayerState.DEAD, null, OnDeadEnter, null);
		}

		protected override void OnPlayerInitialized()
		{
			base.OnPlayerInitialized();

			KNEvents.Instance.AddListener<TrappySwipeMessageMessageEvent>(OnSwipe);
			ChangeState(EPlayerState.IDLE);
		}

		/// <summary>
		/// Back on a spawn point (the player manager has just placed it): alive, visible and
		/// standing on the cell under it.
		/// </summary>
		public override void Reset()
		{
			base.Reset();

			cachedTransform.DOKill();
			m_IsMoving = false;
			m_BlockedUntil = 0f;
			m_VisualParent.gameObject.SetActive(true);
			Vector3 local = cachedTransform.localPosition;
			m_FieldPosition = new Vector2Int(Mathf.FloorToInt(local.x), Mathf.FloorToInt(local.z));
		}

		#region Traps

		/// <summary>
		/// The player's mine goes on the cell it chose; a cell off the grid (the AI sends none)
		/// puts it on a random cell where mines may go.
		/// </summary>
		public void PlaceTrapByPlayer(TrappyTrapPositionMessageEvent e)
		{
			TrappyFieldsManager fields = Trappy.FieldsManager;
			var position = new Vector2Int(e.Message.x, e.Message.y);
			if (position.x >= 0 && position.y >= 0 && position.x < TrappyFieldsManager.FieldsSize.x && position.y < TrappyFieldsManager.FieldsSize.y)
			{
				fields.PlaceTrapByPlayer(Guid, position, e.Message.TrapType);
			}
			else
			{
				fields.PlaceRandomTrapByPlayer(Guid, e.Message.TrapType);
			}

			Trappy.TrappyGameState.LastTrapPlayerGuid = Guid;
			Trappy.TrappyGameState.TrapsLeftCount--;
			ClientState.UIState = UIClientStates.WAIT_FOR_OTHER_PLAYERS;
		}

		public IEnumerator PlayReadyAnimationDelay()
		{
			yield return new WaitForSeconds(Random.Range(0f, 0.5f));
			SetAnimationTrigger("Ready");
		}

		#endregion

		#region Moving

		private void OnSwipe(TrappySwipeMessageMessageEvent e)
		{
			if (e.PlayerGuid != Guid || !IsAlive || !IsInState(EPlayerState.GAMEPLAY) || m_IsMoving || Time.time < m_BlockedUntil)
			{
				return;
			}

			Vector2 direction = e.Message.Normalized;
			Vector2Int target = m_FieldPosition + direction;
			TrappyFieldsManager fields = Trappy.FieldsManager;
			if (direction == Vector2.zero || !fields.IsFieldFree(target))
			{
				return;
			}

			TrappyPlayer other = fields.GetPlayerOnField(target);
			if (other != null)
			{
				Face(direction);
				SetAnimationTrigger("Push");
				other.GetPushed(direction);
				return;
			}

			MoveTo(target, direction);
		}

		/// <summary>
		/// Pushed along the direction: the flag the player carries flies up to PushTileNumber cells
		/// on, the player slides one cell if it is free, and cannot move for a moment.
		/// </summary>
		private void GetPushed(Vector2 direction)
		{
			if (!IsAlive || !IsInState(EPlayerState.GAMEPLAY) || m_IsMoving)
			{
				return;
			}

			TrappyFieldsManager fields = Trappy.FieldsManager;
			m_BlockedUntil = Time.time + TrappyRules.Instance.BlockingMoveCooldownAfterPush;
			AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_HURT, AvatarInfo.AvatarID);

			if (fields.PlayerWithFlag == this)
			{
				Vector2Int flagDropPosition = m_FieldPosition;
				for (int i = 0; i < TrappyRules.Instance.PushTileNumber && CanEnter(flagDropPosition + direction); i++)
				{
					flagDropPosition = flagDropPosition + direction;
				}
				D.GameLog("Player " + PlayerID + " was pushed and dropped the flag at " + flagDropPosition);
				fields.DropFlag(this, flagDropPosition);
			}

			Vector2Int target = m_FieldPosition + direction;
			if (CanEnter(target))
			{
				MoveTo(target, -direction);
			}
		}

		private bool CanEnter(Vector2Int position)
		{
			return Trappy.FieldsManager.IsFieldFree(position) && !Trappy.FieldsManager.IsPlayerOnField(position);
		}

		private void MoveTo(Vector2Int target, Vector2 facing)
		{
			D.GameLog("Player " + PlayerID + " moves to " + target);
			Trappy.FieldsManager.RefreshPlayerPosition(Guid, m_FieldPosition, target);
			m_FieldPosition = target;
			m_IsMoving = true;
			Face(facing);
			SetAnimationTrigger("Jump");
			cachedTransform.DOLocalMove(new Vector3(target.x + 0.5f, 0f, target.y + 0.5f), m_MoveDuration).OnComplete(OnArrived);
		}

		private void Face(Vector2 direction)
		{
			cachedTransform.localRotation = Quaternion.LookRotation(new Vector3(direction.x, 0f, direction.y));
		}

		/// <summary>
		/// On the new cell: a mine or a spike kills, the flag is picked up, and mines next to the
		/// cell warn the player.
		/// </summary>
		private void OnArrived()
		{
			m_IsMoving = false;
			if (!IsAlive || !IsInState(EPlayerState.GAMEPLAY))
			{
				return;
			}

			TrappyFieldsManager fields = Trappy.FieldsManager;
			string trapOwner;
			if (fields.CheckTrapOnField(m_FieldPosition, out trapOwner))
			{
				OnSteppedOnMine(trapOwner);
				return;
			}
			if (fields.IsSpikeOnField(m_FieldPosition))
			{
				D.GameLog("Player " + PlayerID + " stepped on a spike trap at " + m_FieldPosition);
				ChangeState(EPlayerState.DEAD);
				return;
			}
			if (fields.IsFlagOnField(m_FieldPosition) && fields.PickUpFlag(this))
			{
				D.GameLog("Player " + PlayerID + " picked up the flag at " + m_FieldPosition);
			}
			fields.CheckNearbyTraps(m_FieldPosition, PlayerID);
		}

		/// <summary>
		/// The mine's owner scores for it, unless the player stepped on its own.
		/// </summary>
		private void OnSteppedOnMine(string ownerGuid)
		{
			ServerPlayer owner = Trappy.PlayerManager.GetPlayerFromGuid(ownerGuid);
			D.GameLog("Player " + PlayerID + " stepped on player " + (owner != null ? owner.PlayerID.ToString() : ownerGuid) + "'s mine at " + m_FieldPosition);
			if (owner != null && owner != this)
			{
				KNEvents.Instance.Raise(new OnPlayerGainedPointsEvent
				{
					PlayerIndex = owner.PlayerID,
					Addition = TrappyRules.Instance.PointsForBlowing,
					RoundNumber = SceneContext.GameState.CurrentRound
				});
			}
			ChangeState(EPlayerState.DEAD);
		}

		#endregion

		#region Missile

		/// <summary>
		/// A heat-seeking target sabotage sends a missile after the player.
		/// </summary>
		public override void AttachBoost(BoostItem boost, bool resetTimer = true)
		{
			base.AttachBoost(boost, resetTimer);

			if (boost.ItemType == BoostType.HeatSeekingTarget)
			{
				TrappyHeatSeekingMissile missile = Trappy.TrappyGameState.SpawnHeatSeekingMissile(this);
				((HeatSeekingTargetBoostItem)boost).AddMissile(missile.gameObject);
			}
		}

		/// <summary>
		/// A missile reaching the player blows up on it: the flag drops where the player stands
		/// and the player cannot move for RocketBlockingInputTime.
		/// </summary>
		private void OnTriggerEnter(Collider other)
		{
			TrappyHeatSeekingMissile missile = other.GetComponentInParent<TrappyHeatSeekingMissile>();
			if (missile == null || !IsAlive || !IsInState(EPlayerState.GAMEPLAY))
			{
				return;
			}

			D.GameLog("Player " + PlayerID + " was hit by a missile");
			missile.Explode();
			m_BlockedUntil = Time.time + TrappyRules.Instance.RocketBlockingInputTime;
			if (Trappy.FieldsManager.PlayerWithFlag == this)
			{
				Trappy.FieldsManager.DropFlag(this, m_FieldPosition);
			}
		}

		#endregion

		#region FSM Callbacks

		/// <summary>
		/// The phone shows the grid's minimap: its size, the players, the flag, the obstacles and
		/// the spikes, each as (x, y) byte pairs.
		/// </summary>
		private void OnPlaceTrapEnter(FSMState fromState)
		{
			TrappyFieldsManager fields = Trappy.FieldsManager;
			TrappyClientState state = ClientState;
			state.FieldsSizeX = (byte)TrappyFieldsManager.FieldsSize.x;
			state.FieldsSizeY = (byte)TrappyFieldsManager.FieldsSize.y;
			state.PlayersPosition = ToBytes(fields.GetAllPlayersPosition());
			state.BallonPosition = ToBytes(new List<Vector2Int> { fields.PlayerWithFlag != null ? fields.PlayerWithFlag.FieldPosition : fields.SoupPosition });
			state.ObstaclesPosition = ToBytes(fields.GetAllItemsPosition(FieldType.OBSTACLE));
			state.SpikesPosition = ToBytes(fields.GetAllItemsPosition(FieldType.SPIKE_TRAP));
			state.UIState = TrappyUIClientStates.PLACE_TRAPS;
		}

		private static byte[] ToBytes(List<Vector2Int> positions)
		{
			var bytes = new List<byte>();
			foreach (Vector2Int position in positions)
			{
				if (position.x >= 0 && position.y >= 0)
				{
					bytes.Add((byte)position.x);
					bytes.Add((byte)position.y);
				}
			}
			return bytes.ToArray();
		}

		/// <summary>
		/// The phone shows the swipe pad; a player blown up earlier in the round stays dead.
		/// </summary>
		private void OnGameplayEnter(FSMState fromState)
		{
			if (!IsAlive)
			{
				return;
			}
			ClientState.SwipeEnabledDirections = Common.GenericSwipeInput.SwipeDirections.All;
			ClientState.UIState = UIClientStates.ACTION_SWIPE;
		}

		private void OnGameplayExit(FSMState toState)
		{
			if (IsAlive && !EPlayerState.GAMEPLAY.Equals(toState.name) && !EPlayerState.DEAD.Equals(toState.name))
			{
				D.GameLog("Player " + PlayerID + " survived the round" + (Trappy.FieldsManager.PlayerWithFlag == this ? " with the flag" : string.Empty));
			}
		}

		/// <summary>
		/// Blown up: the flag drops on the cell, the player leaves the grid and its phone shows the
		/// dead screen (sabotages from there); the player manager counts the survivors.
		/// </summary>
		private void OnDeadEnter(FSMState fromState)
		{
			TrappyFieldsManager fields = Trappy.FieldsManager;
			if (fields.PlayerWithFlag == this)
			{
				fields.DropFlag(this, m_FieldPosition);
			}
			fields.RefreshPlayerPosition(Guid, m_FieldPosition, Vector2Int.invalid);

			IsAlive = false;
			Died();
			ParticleHelper.PlayParticleSystem(m_DeathParticles, cachedTransform.position, Vector3.up);
			AudioHelper.PlayAudio(AudioList.Sounds.GEN_EXPLOSION);
			m_VisualParent.gameObject.SetActive(false);
			ClientState.UIState = UIClientStates.DEAD;
			KNEvents.Instance.Raise(new Trappy_PlayerKilled());

			Trappy.SpecificPlayerManager.PlayerDieNotify();
		}

		#endregion
	}
}
