/*
 * Runs one bomb through a state machine from a resting, unlit state through being held, thrown and
 * deployed to exploding, and then returns it to its pool or destroys it. Awake loads the bomb's
 * configuration and registers one state per EBombState. OnEnable resets owner, upgrades and fuse,
 * then puts the bomb in DEFUSED; SetHeld, ThrowBomb, DeployBomb and Explode move it on from there.
 * While the range indicator is shown, Update rebuilds a fan of triangles from sphere casts around
 * the bomb, or around its owner while held, and OnRenderObject draws it with GL. OnExplodingEnter
 * reuses the same triangles to decide which players, explodables and other bombs the blast
 * reaches.
 */
namespace Frantics.Lock
{
	using System.Collections.Generic;
	using GalvoNor.Audio;
	using UnityEngine;
	using LansaRex.Trophies;
	using ParticleList = global::ParticleList;
	using AudioList    = global::AudioList;
	using D            = global::D;

	/// <summary>
	/// States are registered in Awake against EBombState values, and transitions go through
	/// ChangeState. The held, deployed and thrown update handlers are the only places the fuse
	/// burns down.
	/// </summary>
	public class LockBomb : GalvoNor.FiniteStateMachine, ILockSceneContextInjector
	{
		/// <summary>
		/// HELD, DEPLOYED and THROWN count as armed in IsArmed. OnEnable parks a live bomb in
		/// DEFUSED, and OnDisable moves it to DISABLED.
		/// </summary>
		public enum EBombState
		{
			HELD       , // 0
			DEPLOYED   , // 1
			EXPLODING  , // 2
			DISABLED   , // 3
			PRE_THROWN , // 4
			THROWN     , // 5
			DEFUSED    , // 6
		}

		/* ILockSceneContextInjector */
		public LockSceneContext LockSceneContext { get; set; }

		private Collider[]                m_cachedColliders   ;
		/// <summary>
		/// Filled on first access from every collider under this object and then reused, so
		/// colliders added to the hierarchy later are not included.
		/// </summary>
		public  Collider[]                cachedColliders   { get { if (m_cachedColliders == null) { m_cachedColliders = GetComponentsInChildren<Collider>(); } return m_cachedColliders; } }
		public  float                     ColliderRadius    { get { return m_ColliderRadius; } }
		/// <summary>
		/// Replaced in LoadConfiguration by the LockRules entry whose name matches
		/// m_BombConfigurationName.
		/// </summary>
		private LockBombConfiguration     m_LockBombConfiguration      = new LockBombConfiguration();
		private GalvoNor.FSMState          m_HeldState                  ;
		private GalvoNor.FSMState          m_DeployedState              ;
		private GalvoNor.FSMState          m_ExplodingState             ;
		private GalvoNor.FSMState          m_DisabledState              ;
		private GalvoNor.FSMState          m_ThrownState                ;
		private GalvoNor.FSMState          m_DefusedState               ;
		[Header("General Bomb Configuration Settings")]
		[SerializeField] protected string                  m_BombConfigurationName;
		/// <summary>
		/// Set through SetPlayer and cleared in OnEnable. It is used for the held-state indicator
		/// origin, enemy stats, vibration, avatar audio and ignoring the owner's colliders.
		/// </summary>
		private                    Frantics.PlayerComponents.ServerPlayer m_Owner                 ;
		[SerializeField] protected GameObject              m_Visuals              ;
		[SerializeField] protected Animator                m_Animator             ;
		[SerializeField] protected GameObject              m_FuseEffect           ;
		[SerializeField] protected GameObject              m_LandIndicator        ;
		protected                  Transform               m_LandIndicatorTransform    ;
		[SerializeField] protected GameObject              m_DefaultBombVisuals;
		[SerializeField] protected GameObject              m_FirstCombinationBombVisuals;
		[SerializeField] protected GameObject              m_SecondCombinationBombVisuals;
		private                    Vector3                 m_CarryOffset               ;
		/// <summary>
		/// Starts at BombExplosionRange and is multiplied by RangeScaleForEachCombination on each
		/// Combine. For example, range 3 with scale 1.5 becomes 4.5 and then 6.75.
		/// </summary>
		private                    float                   m_CurrentExplosionRange     ;
		/// <summary>
		/// Number of successful Combine calls since the last reset. Values 1 and 2 select the
		/// combined visuals and the level 2 and level 3 explosion effects.
		/// </summary>
		private                    int                     m_CombinationCount          ;
		private                    float                   m_Explosion                 ;
		/// <summary>
		/// Seconds of fuse left. DecreaseLifetime lowers it, and it triggers Explode once it is
		/// below zero. Explode(float) and Combine also overwrite it.
		/// </summary>
		private                    float                   m_Lifetime                  ;
		/// <summary>
		/// The owner's colliders that currently have collision with this bomb turned off, kept so
		/// exactly those pairs can be turned back on later.
		/// </summary>
		private                    Collider[]              m_IgnoredColliders          ;
		/// <summary>
		/// Becomes true on the first collision or when Update clamps the bomb up to y 0. In the
		/// deployed state the range indicator shows only after this.
		/// </summary>
		private                    bool                    m_HasCollidedAfterEnable    ;
		/// <summary>
		/// One triangle per sphere cast, sized in LoadConfiguration. The vertices are offsets from
		/// the fan origin rather than world positions.
		/// </summary>
		private                    RangeIndicatorTriangle[] m_RangeIndicatorTriangles  ;
		/// <summary>
		/// Rotates which sphere casts are refreshed each frame while the indicator stays visible.
		/// </summary>
		private                    int                     m_RangeIndicatorTriangleIndexOffset;
		/// <summary>
		/// Child transform whose matrix OnRenderObject resets every draw, so the fan is drawn
		/// without the bomb's rotation.
		/// </summary>
		private                    Transform               m_RangeIndicatorFixedTransform;
		/// <summary>
		/// Per-bomb copy of the shared range material, so setting the owner colour does not tint
		/// other bombs.
		/// </summary>
		private                    Material                m_RangeMaterialInstance     ;
		[SerializeField] protected ParticleList.ParticleSystems m_Level1ExplosionParticleSystem   = ParticleList.ParticleSystems.PRT_IMP_LOCKBOMBLEVEL1;
		[SerializeField] protected ParticleList.ParticleSystems m_Level2ExplosionParticleSystem   = ParticleList.ParticleSystems.PRT_IMP_LOCKBOMBLEVEL2;
		[SerializeField] protected ParticleList.ParticleSystems m_Level3ExplosionParticleSystem   = ParticleList.ParticleSystems.PRT_IMP_LOCKBOMBLEVEL3;
		[SerializeField] protected AudioList.Sounds        m_ExplosionSound                = AudioList.Sounds.LOCK_BOMB_EXPLODE;
		private                    AudioClipHandle         m_FuseSound                     ;
		/// <summary>
		/// Time.time of the last environment impact sound, used to space impact sounds at least
		/// BombImpactSoundDelay apart.
		/// </summary>
		private                    float                   m_LastImpactSoundTimeStamp      ;

		private                    bool                    m_WasShowingRangeIndicator;
		private                    bool                    m_ShouldShowRangeIndicator = false;
		private                    bool                    m_WasCaughtInAir = false;
		private                    float                   m_ColliderRadius;

		#region ExplosionDelegates

		/// <summary>
		/// Returns true while more than riskFactor seconds of fuse remain. For example, a lifetime
		/// of 2.5 with riskFactor 1 gives true, and a lifetime of 0.5 gives false.
		/// </summary>
		public bool AboutToExplode(float riskFactor) { return m_Lifetime > riskFactor; }

		#endregion

		#region States

		/// <summary>
		/// The scene context has to be injected before LoadConfiguration, because LoadConfiguration
		/// reads LockSceneContext.ServerSpecificAssets. A SphereCollider on this object is required
		/// for ColliderRadius.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			this.Inject(this.gameObject);

			LoadConfiguration();

			m_HeldState           = this.CreateState(EBombState.HELD      , OnHeldUpdate    , OnHeldEnter     , OnHeldExit);
			m_DeployedState       = this.CreateState(EBombState.DEPLOYED  , OnDeployedUpdate, OnDeployedEnter , OnDeployedExit);
			m_ExplodingState      = this.CreateState(EBombState.EXPLODING , OnExplosionUpdate, OnExplodingEnter, OnExplosionExit);
			m_DisabledState       = this.CreateState(EBombState.DISABLED  , OnDisabledUpdate, OnDisabledEnter , OnDisabledExit);
			m_ThrownState         = this.CreateState(EBombState.PRE_THROWN, OnPreThrownUpdate, OnPreThrownEnter ,  OnPreThrownExit);
			m_ThrownState         = this.CreateState(EBombState.THROWN, OnThrownUpdate, OnThrownEnter ,  OnThrownExit);
			m_DefusedState        = this.CreateState(EBombState.DEFUSED , OnDefusedUpdate, OnDefusedEnter , OnDefusedExit);

			// Entering DISABLED raises Lock_BombDisabled and hides the bomb until OnEnable brings
			// it back.
			ChangeState(EBombState.DISABLED);
			m_ColliderRadius = GetComponent<SphereCollider>().radius;

			// Created once per bomb and parented so it is cleaned up with the bomb; OnRenderObject
			// repositions it before each draw.
			m_RangeIndicatorFixedTransform = new GameObject("RangeIndicatorFixedTransform").transform;
			m_RangeIndicatorFixedTransform.parent = cachedTransform;
			m_RangeIndicatorFixedTransform.position = cachedTransform.position;
			m_RangeIndicatorFixedTransform.rotation = Quaternion.identity;
			m_RangeIndicatorFixedTransform.localScale = Vector3.one;
		}

		/// <summary>
		/// Resets per-use state for a bomb that is enabled again, for example when it is taken from
		/// a pool.
		/// </summary>
		protected override void OnEnable()
		{
			base.OnEnable();

			// Has to run before m_Owner is cleared: it turns collision back on with any colliders
			// still recorded from the previous owner.
			SetCollisionWithOwner(true);
			m_Owner                  = null;
			m_HasCollidedAfterEnable = false;
			m_LastImpactSoundTimeStamp = 0;
			m_WasShowingRangeIndicator = false;

			m_WasCaughtInAir = false;

			if (m_LandIndicator != null)
			{
				m_LandIndicator.SetActive(true);
				m_LandIndicatorTransform = m_LandIndicator.transform;
			}
			ResetUpgrades();
			ResetLifetime();

			// DEFUSED turns the visuals, colliders and physics back on and raises
			// Lock_BombActivated.
			ChangeState(EBombState.DEFUSED);
		}

		protected override void OnDisable()
		{
			base.OnDisable();

			ChangeState(EBombState.DISABLED);
		}

		/// <summary>
		/// Scans every configuration, so when several share the name, the last match wins. It then
		/// applies the rigidbody constraint choice and allocates the indicator buffers.
		/// </summary>
		protected void LoadConfiguration()
		{
			//Get the correct configuration
			for (int i=0; i<LockRules.Instance.BombConfigurations.Length; i++)
			{
				if (LockRules.Instance.BombConfigurations[i].ConfigurationName == m_BombConfigurationName)
				{
					m_LockBombConfiguration = LockRules.Instance.BombConfigurations[i]; 
				}
			}

			// Try to get default
			if (m_LockBombConfiguration == null)
			{
				D.GameError("Unable to load bomb configuration with name '" + m_BombConfigurationName + "'. Loading default configuration.");
				if (LockRules.Instance.BombConfigurations.Length > 0)
				{
					m_LockBombConfiguration = LockRules.Instance.BombConfigurations[0]; 
				}
				else
				{
					m_LockBombConfiguration = new LockBombConfiguration();
				}
			}

			// Optionally load configuration into the rigidbody
			if (!m_LockBombConfiguration.FreezeYPosition)
			{
				// When FreezeYPosition is set, the rigidbody keeps whatever constraints it already
				// has.
				cachedRigidbody.constraints = RigidbodyConstraints.None;
			}

			m_CurrentExplosionRange = m_LockBombConfiguration.BombExplosionRange;

			m_RangeMaterialInstance          = new Material(((LockServerSpecificAssets)LockSceneContext.ServerSpecificAssets).RangeMaterial);
			// Struct array, so every triangle starts zeroed until Update fills it.
			m_RangeIndicatorTriangles        = new RangeIndicatorTriangle[m_LockBombConfiguration.AmountMegaSphereCasts];
		}

		#endregion

		#region State Handlers

		/// <summary>
		/// The bomb becomes kinematic and stops colliding with its holder. A fuse sound starts only
		/// when no handle is currently held, so it isn't doubled.
		/// </summary>
		protected virtual void OnHeldEnter(GalvoNor.FSMState fromState)
		{
			m_Visuals.SetActive(true);

			// Relies on m_Owner already being set; SetHeld calls SetPlayer before changing state.
			SetCollisionWithOwner(false);
			cachedRigidbody.isKinematic = true;

			m_ShouldShowRangeIndicator = true;

			if (m_FuseEffect != null)
				m_FuseEffect.SetActive(true);

			if (m_FuseSound==null)
				m_FuseSound = AudioHelper.PlayAudio(AudioList.Sounds.LOCK_BOMB_FUSE);

			if (m_Animator!=null)
				m_Animator.SetTrigger("Ignited");
		}

		/// <summary>
		/// Pins the bomb to the origin of whatever transform it is parented to, while the fuse
		/// keeps burning.
		/// </summary>
		protected virtual void OnHeldUpdate()
		{
			cachedTransform.localPosition = Vector3.zero;
			cachedTransform.localRotation = Quaternion.identity;

			DecreaseLifetime(Time.deltaTime);
		}

		/// <summary>
		/// Restores collision with the holder's colliders, which were recorded in OnHeldEnter.
		/// </summary>
		protected virtual void OnHeldExit(GalvoNor.FSMState toState)
		{
			SetCollisionWithOwner(true);
		}

		/// <summary>
		/// Detaches the bomb into the scene root and gives control back to physics, as the deployed
		/// bomb moves freely.
		/// </summary>
		protected virtual void OnDeployedEnter(GalvoNor.FSMState fromState)
		{
			D.GameLog("Deploy enter ");

			cachedTransform.parent = LockSceneContext.cachedTransform;

			m_ShouldShowRangeIndicator = true;

			m_Visuals.SetActive(true);
			foreach (Collider coll in cachedColliders)
			{
				coll.enabled = true;
			}
			cachedRigidbody.isKinematic = false;

			// Overrides the earlier true: a deployed bomb shows its range only once it has landed
			// or collided.
			m_ShouldShowRangeIndicator = m_HasCollidedAfterEnable;

			if (m_FuseEffect != null)
				m_FuseEffect.SetActive(true);

			if (m_FuseSound==null)
				m_FuseSound = AudioHelper.PlayAudio(AudioList.Sounds.LOCK_BOMB_FUSE);

			if (m_Animator!=null)
				m_Animator.SetTrigger("Ignited");
		}

		protected virtual void OnDeployedUpdate()
		{
			System.Collections.Generic.List<Frantics.PlayerComponents.ServerPlayer> players = LockSceneContext.PlayerManager.Players;
			m_ShouldShowRangeIndicator = m_HasCollidedAfterEnable;

			DecreaseLifetime(Time.deltaTime);
		}

		protected virtual void OnDeployedExit(GalvoNor.FSMState toState)
		{

		}

		/// <summary>
		/// Resolves the blast once, on entering the state. It works out the effect level and the
		/// owner's own death, then sorts everything in range by distance and handles players,
		/// explodables, bombs and plain rigidbodies in turn.
		/// </summary>
		protected virtual void OnExplodingEnter(GalvoNor.FSMState fromState)
		{
			cachedTransform.parent = LockSceneContext.cachedTransform;
			Vector3 explosionPosition = new Vector3(cachedTransform.position.x, m_LockBombConfiguration.ExplosionHeight, cachedTransform.position.z);

			// Hide disables this bomb's colliders, so the overlap query below does not report
			// them.
			Hide();

			// Play explosion audio
			AudioHelper.PlayAudio(m_ExplosionSound);

			// Play the explosion particle effect
			ParticleList.ParticleSystems psTrigger = m_Level1ExplosionParticleSystem;
			// A combination count of 0, or any value other than 1 or 2, keeps the level 1 effect.
			if (m_CombinationCount == 1)
				psTrigger = m_Level2ExplosionParticleSystem;
			if (m_CombinationCount == 2)
				psTrigger = m_Level3ExplosionParticleSystem;
			
			ParticleHelper.PlayParticleSystem(psTrigger,
				explosionPosition,
				Vector3.up, 3, false, null, false);

			// Vibrate the local player if it's their bomb
			if (fromState == LockBomb.EBombState.HELD && m_Owner != null)
				LockSceneContext.LevelNetworking.SendToClient(new Frantics.Core.VibrateMessage()
					{
						Pattern = null, 
						Duration = Vibration.EVibrationDurations.SHORT
					},
					m_Owner.PlayerData.Guid,
					NetworkSender.Channel.Reliable); 

			// If this was held by a player, kill the player
			if (fromState == LockBomb.EBombState.HELD && m_Owner != null)
				((LockPlayer)m_Owner).HitByBombExplosion(m_LockBombConfiguration.BombKillsPlayers);
			
			// Find all colliders in range of the explosion
			Collider[] hitColliders = Physics.OverlapSphere(explosionPosition, m_CurrentExplosionRange + 1);
			// Nearest first, measured from each collider's transform position to the explosion
			// point. This order decides which bombs are armed or exploded before farther ones are
			// reached.
			System.Array.Sort( hitColliders, 
				(coll1, coll2) => Vector3.SqrMagnitude(coll1.transform.position - explosionPosition)
					.CompareTo(Vector3.SqrMagnitude(coll2.transform.position - explosionPosition)));

			// Objects with several colliders appear more than once in hitColliders. These lists
			// make sure each object is tested and affected only once.
			List<Frantics.PlayerComponents.ServerPlayer> processedPlayers = new List<Frantics.PlayerComponents.ServerPlayer>();
			List<LockExplodable> processedExplodables = new List<LockExplodable>();
			List<LockBomb> processedBombs = new List<LockBomb>();
			List<Rigidbody> processedRigidbodies = new List<Rigidbody>();

			// GetComponent checks only the collider's own GameObject. A collider is treated as a
			// player, an explodable, a bomb or a plain rigidbody, in that order of precedence.
			for(int i = 0; i < hitColliders.Length; i++)
			{
				Frantics.PlayerComponents.ServerPlayer player;
				LockExplodable explodable;
				LockBomb bomb;

				// If this collided with a player
				if ((player = hitColliders[i].GetComponent<Frantics.PlayerComponents.ServerPlayer>()) != null)
				{
					// Check if not already processed
					if (!processedPlayers.Contains(player))
					{
						// When the bomb blew up in a hand, the fan is placed at the holder's
						// position, matching where Update cast it. The player is marked processed
						// even when missed, so its other colliders are not tested again.
						if (IsObjectInsideRangeIndicator(player.cachedTransform.position, ((ILockPlayerBombable)player).GetColliderRadius(), fromState == LockBomb.EBombState.HELD))
						{
							if (m_Owner != null)
								player.AddToEnemyStat(m_Owner.PlayerData.Guid, 1);
							((ILockPlayerBombable)player).HitByBombExplosion(m_LockBombConfiguration.BombKillsPlayers);
						}
						processedPlayers.Add(player);
					}
				}
				// If this explodable
				else if ((explodable = hitColliders[i].GetComponent<LockExplodable>()) != null)
				{
					// Check if not already processed
					if (!processedExplodables.Contains(explodable))
					{
						// GetSize is passed as the radius, so the four edge points of the object
						// are tested as well as its centre.
						if (IsObjectInsideRangeIndicator(explodable.cachedTransform.position, explodable.GetSize(), fromState == LockBomb.EBombState.HELD))
						{
							explodable.Explode();
						}
						processedExplodables.Add(explodable);
					}
				}
				// If this was a bomb 
				else if ((bomb = hitColliders[i].GetComponent<LockBomb>()) != null)
				{
					// Skips this bomb itself and any bomb already handled through another of its
					// colliders.
					if (bomb != this && !processedBombs.Contains(bomb))
					{
						if (IsObjectInsideRangeIndicator(bomb.cachedTransform.position, bomb.ColliderRadius, fromState == LockBomb.EBombState.HELD))
						{
							// Unlit bombs follow m_UnarmedBombReaction. ARM hands them this bomb's
							// owner, if there is one, and deploys them; EXPLODE schedules them
							// through Explode(float).
							if (bomb.IsInState(EBombState.DEFUSED))
							{
								if (LockRules.Instance.m_UnarmedBombReaction == BombExplosionReactions.ARM)
								{
									if(m_Owner != null)
									bomb.SetPlayer(m_Owner);
									bomb.DeployBomb();
								}
								else if (LockRules.Instance.m_UnarmedBombReaction == BombExplosionReactions.EXPLODE)
								{
									bomb.Explode(LockRules.Instance.BombExplosionDelay);
								}
							}
							else
							{
								if (LockRules.Instance.m_ArmedBombReaction == BombExplosionReactions.EXPLODE)
								{
									// A bomb that entered DEPLOYED less than 0.1 s ago is left
									// alone, for example one just armed by an earlier collider in
									// this same loop.
									if (!bomb.IsInState(EBombState.DEPLOYED) || bomb.CurrentState.stateTime >= 0.1)
									{
										bomb.Explode(LockRules.Instance.BombExplosionDelay);
									}
								}
							}
						}
						processedBombs.Add(bomb);
					}
				}
				// If this was a generic rigidbody
				else 
				{
					// Plain rigidbodies are pushed without the range-fan test; AddExplosionForce
					// fades the push out to m_CurrentExplosionRange.
					Rigidbody rb = hitColliders[i].GetComponent<Rigidbody>();
					if (rb != null && rb != cachedRigidbody && !processedRigidbodies.Contains(rb))
					{
						rb.AddExplosionForce(m_LockBombConfiguration.BombExplosionForce, explosionPosition, m_CurrentExplosionRange);
						processedRigidbodies.Add(rb);
					}
				}
			}

			// Notify of explosion
			GalvoNor.KNEvents.Instance.Raise(new Lock_BombExploded {Bomb = this});
		}

		/// <summary>
		/// Twice the signed area of the triangle p1, p2, p3; its sign tells which side of the line
		/// through p2 and p3 the point p1 is on.
		/// </summary>
		private float SignPoint(Vector2 p1, Vector2 p2, Vector2 p3)
		{
			return (p1.x - p3.x) * (p2.y - p3.y) - (p2.x - p3.x) * (p1.y - p3.y);
		}

		/// <summary>
		/// The point is inside when all three edge tests agree, whichever way the triangle winds.
		/// For example, with pt (0.2,0.2) and vertices (0,0), (1,0), (0,1), the three values are
		/// 0.2, 0.6 and 0.2, none is negative, so the result is true.
		/// </summary>
		private bool IsInsideTriangle(Vector2 pt, Vector2 v1, Vector2 v2, Vector2 v3)
		{
			bool b1 = SignPoint(pt, v1, v2) < 0.0f;
			bool b2 = SignPoint(pt, v2, v3) < 0.0f;
			bool b3 = SignPoint(pt, v3, v1) < 0.0f;

			return ((b1 == b2) && (b2 == b3));
		}

		// the bomb check assumes the player's/check's position is checked because they still stand in the circle when they are outside of the megacasts but stand under the bomb
		private bool IsPointInsideRangeIndicator(Vector3 position, bool checkFromOwnerPosition)
		{
			// Works on the x and z plane only, with height ignored. Each triangle's offsets are
			// added to the bomb position, or to the owner position when checkFromOwnerPosition is
			// set, which needs m_Owner to be non-null.
			for (int i=0; i<m_RangeIndicatorTriangles.Length; i++)
			{
				RangeIndicatorTriangle triangle = m_RangeIndicatorTriangles[i];

				Vector3 cachedPosition = cachedTransform.position;
				if (checkFromOwnerPosition)
				{
					cachedPosition = m_Owner.cachedTransform.position;
				}

				Vector2 pt = new Vector2(position.x, position.z);
				Vector2 v1 = new Vector2(cachedPosition.x + triangle.Vertex1.x, cachedPosition.z + triangle.Vertex1.z);
				Vector2 v2 = new Vector2(cachedPosition.x + triangle.Vertex2.x, cachedPosition.z + triangle.Vertex2.z);
				Vector2 v3 = new Vector2(cachedPosition.x + triangle.Vertex3.x, cachedPosition.z + triangle.Vertex3.z);

				if (IsInsideTriangle(pt, v1, v2, v3))
				{
					return true;
				}
			}


			return false;
		}

		// the bomb check assumes the player's/check's position is checked because they still stand in the circle when they are outside of the megacasts but stand under the bomb
		private bool IsObjectInsideRangeIndicator(Vector3 center, float radius, bool checkFromOwnerPosition)
		{
			if (IsPointInsideRangeIndicator(center, checkFromOwnerPosition))
			{
				return true;
			}
			if (IsPointInsideRangeIndicator(center + (Vector3.forward * radius), checkFromOwnerPosition))
			{
				return true;
			}
			if (IsPointInsideRangeIndicator(center + (Vector3.back * radius), checkFromOwnerPosition))
			{
				return true;
			}
			if (IsPointInsideRangeIndicator(center + (Vector3.left * radius), checkFromOwnerPosition))
			{
				return true;
			}
			if (IsPointInsideRangeIndicator(center + (Vector3.right * radius), checkFromOwnerPosition))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Stays in EXPLODING for BombReturnDelay seconds, letting effects play, before removing
		/// the object.
		/// </summary>
		protected virtual void OnExplosionUpdate()
		{
			if (CurrentStateTime > m_LockBombConfiguration.BombReturnDelay)
			{
				Remove();
			}
		}

		/// <summary>
		/// Resets the fuse blend so a reused bomb's animator starts from an unburnt look.
		/// </summary>
		protected virtual void OnExplosionExit(GalvoNor.FSMState toState)
		{
			if (m_Animator!=null)
			{
				m_Animator.SetFloat("Blend", 0);
			}
		}

		/// <summary>
		/// Raises Lock_BombDisabled before hiding, for listeners tracking active bombs.
		/// </summary>
		protected virtual void OnDisabledEnter(GalvoNor.FSMState fromState)
		{
			GalvoNor.KNEvents.Instance.Raise(new Lock_BombDisabled {Bomb = this});

			Hide();
		}

		protected virtual void OnDisabledUpdate()
		{

		}

		protected virtual void OnDisabledExit(GalvoNor.FSMState toState)
		{

		}

		/// <summary>
		/// Turns off collision with the owner's colliders.
		/// </summary>
		protected virtual void OnPreThrownEnter(GalvoNor.FSMState fromState)
		{
			SetCollisionWithOwner(false);
		}

		protected virtual void OnPreThrownUpdate()
		{

		}

		protected virtual void OnPreThrownExit(GalvoNor.FSMState toState)
		{

		}

		/// <summary>
		/// Enables physics and colliders so the impulse from ThrowBomb takes effect. Collision with
		/// the thrower stays off until the state exits.
		/// </summary>
		protected virtual void OnThrownEnter(GalvoNor.FSMState fromState)
		{
			m_ShouldShowRangeIndicator = true;
			cachedTransform.parent = LockSceneContext.cachedTransform;

			foreach (Collider coll in cachedColliders)
			{
				coll.enabled = true;
			}
			cachedRigidbody.isKinematic = false;

			SetCollisionWithOwner(false);
			if (m_FuseEffect != null)
				m_FuseEffect.SetActive(true);

			if (m_Animator!=null)
				m_Animator.SetTrigger("Ignited");
		}

		/// <summary>
		/// The bomb turns into DEPLOYED after 0.8 s in flight even without a collision. An earlier
		/// non-player collision deploys it sooner through OnCollisionEnter.
		/// </summary>
		protected virtual void OnThrownUpdate()
		{
			DecreaseLifetime(Time.deltaTime);

			if (CurrentStateTime > 0.8f)
			{
				ChangeState(EBombState.DEPLOYED);
			}
		}

		protected virtual void OnThrownExit(GalvoNor.FSMState toState)
		{
			SetCollisionWithOwner(true);
		}

		/// <summary>
		/// Puts a live bomb at rest: the fuse effect and sound stop, the indicator is hidden, and
		/// the bomb becomes a visible physics object again.
		/// </summary>
		protected virtual void OnDefusedEnter(GalvoNor.FSMState fromState)
		{
			if (m_FuseEffect != null)
				m_FuseEffect.SetActive(false);

			// Stores whatever ReleaseHandle returns, so the null checks in OnHeldEnter and
			// OnDeployedEnter decide whether to start a new fuse sound.
			m_FuseSound = AudioClipHandle.ReleaseHandle(m_FuseSound);

			cachedTransform.parent = LockSceneContext.cachedTransform;

			m_ShouldShowRangeIndicator = false;

			m_Visuals.SetActive(true);
			foreach (Collider coll in cachedColliders)
			{
				coll.enabled = true;
			}
			cachedRigidbody.isKinematic = false;

			if (m_Animator!=null)
				m_Animator.SetTrigger("Defused");

			// Notify of defusing
			GalvoNor.KNEvents.Instance.Raise(new Lock_BombActivated {Bomb = this});
		}

		protected virtual void OnDefusedUpdate()
		{

		}

		protected virtual void OnDefusedExit(GalvoNor.FSMState toState)
		{

		}
		#endregion

		/// <summary>
		/// Makes the bomb invisible and inert without deactivating its GameObject, so the state
		/// machine keeps updating.
		/// </summary>
		private void Hide()
		{
			if (m_Animator!=null)
				m_Animator.SetTrigger("Defused");

			if (m_FuseEffect != null)
				m_FuseEffect.SetActive(false);

			m_FuseSound = AudioClipHandle.ReleaseHandle(m_FuseSound);

			foreach (Collider coll in cachedColliders)
			{
				coll.enabled = false;
			}
			m_Visuals.SetActive(false);
			cachedRigidbody.isKinematic = true;

			m_ShouldShowRangeIndicator = false;
		}

		/// <summary>
		/// Pooled instances are handed back through their PoolGeneratedObject; all others are
		/// destroyed.
		/// </summary>
		private void Remove()
		{
			// If we're a pool generated object, return to the pool instead
			PoolGeneratedObject pgo = GetComponent<PoolGeneratedObject>();
			if (pgo != null)
			{
				pgo.ReturnOrDestroy();
			}
			else
			{
				GameObject.Destroy(cachedGameObject);
			}
		}

		/// <summary>
		/// Handles impact audio, pickups while held, optional bomb-to-bomb detonation and landing
		/// of thrown bombs, then marks the bomb as landed.
		/// </summary>
		protected virtual void OnCollisionEnter(Collision collision)
		{
			// Planted bomb audio
			if (collision.gameObject.layer != LayerMask.NameToLayer("GamePlayer"))
			{
				// Compares squared speeds, so there is no square root. For example, a threshold of
				// 2 needs a relative speed above 2, a squared magnitude above 4, as well as the
				// delay having passed.
				if (collision.relativeVelocity.sqrMagnitude > LockRules.Instance.BombImpactSoundVelocityThreshold * LockRules.Instance.BombImpactSoundVelocityThreshold &&
					Time.time - m_LastImpactSoundTimeStamp > LockRules.Instance.BombImpactSoundDelay)
				{
					AudioHelper.PlayAudio(AudioList.Sounds.LOCK_BOMB_ENVIRONMENT_HIT);
					m_LastImpactSoundTimeStamp = Time.time;
				}
			}

			// A held bomb that touches another bomb passes it to the holder's PickupBomb, and
			// touching coins collects them for the holder.
			if (CurrentState == LockBomb.EBombState.HELD)
			{
				// Pickup new bombs
				LockBomb bomb = collision.gameObject.GetComponent<LockBomb>();
				if (bomb != null)
				{
					((LockPlayer)m_Owner).PickupBomb(bomb);
				}

				// Pickup coins (to not block them)
				Frantics.MiteMex.PickupCoin coin = collision.gameObject.GetComponentInChildren<Frantics.MiteMex.PickupCoin>();
				if (coin != null)
				{
					m_Owner.PickedUpCoin();
					coin.PickedUp();
				}
			}

			// Each bomb's Explode still checks CanExplode, and the other bomb's own
			// OnCollisionEnter runs this check too.
			if (m_LockBombConfiguration.BombExplodesOnImpactWithBomb)
			{
				{
					LockBomb bomb = collision.gameObject.GetComponent<LockBomb>();
					if (bomb != null)
					{
						bomb.Explode();
						Explode();
					}
				}
			}

			// A thrown bomb deploys on its first contact with anything that is not a LockPlayer.
			if (CurrentState == EBombState.THROWN)
			{
				LockPlayer player = collision.gameObject.GetComponent<LockPlayer>();
				if (player == null)
				{
					D.GameLog("Collision Bomb during thrown state");
					DeployBomb();
				}
			}

			// Any collision, including with players, counts as having landed: it enables the
			// deployed range indicator and hides the landing marker.
			m_HasCollidedAfterEnable = true;
			if (m_LandIndicator != null)
			{
				m_LandIndicator.SetActive(false);
			}

		}

		#region Helper Methods
		/// <summary>
		/// Restores collision with any previous owner before the new owner is stored.
		/// </summary>
		public void SetPlayer(Frantics.PlayerComponents.ServerPlayer player)
		{
			SetCollisionWithOwner(true);
			m_Owner = player;
		}

		/// <summary>
		/// Disabling records the owner's colliders and ignores every pair with this bomb's
		/// colliders. Enabling undoes exactly the recorded pairs and clears the record, so it does
		/// nothing when nothing was recorded. With no owner, disabling ignores nothing.
		/// </summary>
		private void SetCollisionWithOwner(bool collisionEnabled)
		{
			if (!collisionEnabled)
			{
				// disable collision with owner player colliders
				if (m_Owner != null)
				{
					m_IgnoredColliders = ((LockPlayer)m_Owner).cachedColliders;
					for (int i=0; i<m_IgnoredColliders.Length; i++)
					{
						if (m_IgnoredColliders[i] != null)
						{
							for (int r=0; r<cachedColliders.Length; r++)
							{
								if (cachedColliders[r] != null)
								{
									Physics.IgnoreCollision(cachedColliders[r], m_IgnoredColliders[i], true);
								}
							}
						}
					}
				}
			}
			else
			{
				// enable collision with owner player colliders
				if (m_IgnoredColliders != null)
				{
					for (int i=0; i<m_IgnoredColliders.Length; i++)
					{
						if (m_IgnoredColliders[i] != null)
						{
							for (int r=0; r<cachedColliders.Length; r++)
							{
								if (cachedColliders[r] != null)
								{
									Physics.IgnoreCollision(cachedColliders[r], m_IgnoredColliders[i], false);
								}
							}
						}
					}
				}
				m_IgnoredColliders = null;
			}
		}

		/// <summary>
		/// The trophy is checked from the caught-in-air flag set by SetHeld, and the flag is then
		/// cleared.
		/// </summary>
		public void ThrowBomb(Vector3 throwForce)
		{
			if (m_WasCaughtInAir && m_Owner != null && !m_Owner.PlayerData.IsControlledByAI)
			{
				TrophyManager.Instance.UnlockFranticsTrophy(TrophiesType.MASTER_BOMBER);
			}
			m_WasCaughtInAir = false;

			// The state changes first so OnThrownEnter makes the rigidbody non-kinematic; an
			// impulse on a kinematic body would be lost.
			ChangeState(EBombState.THROWN);
			cachedRigidbody.AddForce(throwForce, ForceMode.Impulse);
		}

		/// <summary>
		/// Returns true only when this call moved the bomb into DEPLOYED.
		/// </summary>
		public bool DeployBomb()
		{
			if (!IsInState(EBombState.DEPLOYED))
			{
				ChangeState(EBombState.DEPLOYED);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Kicking needs both the configuration flag and a deployed bomb.
		/// </summary>
		public bool CanBeKicked()
		{
			return m_LockBombConfiguration.CanBeKicked && CurrentState == EBombState.DEPLOYED;
		}

		/// <summary>
		/// A held or exploding bomb cannot be picked up again.
		/// </summary>
		public bool CanBePickedUp()
		{
			return m_LockBombConfiguration.CanBePickedUp && (CurrentState == EBombState.DEPLOYED || CurrentState == EBombState.THROWN || CurrentState == EBombState.DEFUSED);
		}

		/// <summary>
		/// Only the held bomb can absorb another; see Combine.
		/// </summary>
		public bool CanCombine()
		{
			return CurrentState == EBombState.HELD;
		}

		/// <summary>
		/// Because &amp;&amp; binds tighter than ||, the game-state test applies only to DEPLOYED.
		/// DEFUSED and HELD bombs can explode in any game state, a THROWN bomb cannot, and every
		/// case also needs y below BombMaxExplosionHeight.
		/// </summary>
		public bool CanExplode()
		{
			if(((LockSceneContext.GameState.CurrentState == Frantics.Core.GameStateBase.EGenericGameStates.PRACTICE
				|| LockSceneContext.GameState.CurrentState == Frantics.Core.GameStateBase.EGenericGameStates.ROUND) && CurrentState == EBombState.DEPLOYED
				|| CurrentState == EBombState.DEFUSED
				|| CurrentState == EBombState.HELD)
					&& cachedTransform.position.y < LockRules.Instance.BombMaxExplosionHeight)
			{
				return true;
			}
			return false;
		}

		public bool IsArmed()
		{
			return CurrentState == EBombState.DEPLOYED || CurrentState == EBombState.HELD || CurrentState == EBombState.THROWN;
		}

		/// <summary>
		/// Uses the default ForceMode.Force, unlike the impulse in ThrowBomb.
		/// </summary>
		public void KickBomb(Vector3 kickForce)
		{
			if (CanBeKicked())
			{
				cachedRigidbody.AddForce(kickForce);
			}
		}

		/// <summary>
		/// A positive delay only overwrites the fuse, so the explosion happens when the state's
		/// lifetime countdown passes zero.
		/// </summary>
		public void Explode(float explosionDelay)
		{
			if (explosionDelay<=0)
			{
				Explode();
			}
			else
			{
				m_Lifetime = explosionDelay; 
			}
		}

		/// <summary>
		/// Switching to EXPLODING runs OnExplodingEnter, which resolves the whole blast.
		/// </summary>
		public void Explode()
		{
			if (CanExplode())
			{
				ChangeState(m_ExplodingState);
			}
		}

		/// <summary>
		/// Returns range and visuals to the uncombined bomb; null visuals are skipped.
		/// </summary>
		protected void ResetUpgrades()
		{
			m_CombinationCount = 0;
			m_CurrentExplosionRange = m_LockBombConfiguration.BombExplosionRange;
			if (m_DefaultBombVisuals != null)
				m_DefaultBombVisuals.SetActive(true);
			if (m_FirstCombinationBombVisuals != null)
				m_FirstCombinationBombVisuals.SetActive(false);
			if (m_SecondCombinationBombVisuals != null)
				m_SecondCombinationBombVisuals.SetActive(false);
		}

		public float GetCurrentExplosionRange()
		{
			return m_CurrentExplosionRange;
		}

		/// <summary>
		/// Resets upgrades, enters DISABLED if not already there, and then removes the object.
		/// </summary>
		public void Disable()
		{
			ResetUpgrades();
			if (CurrentState != m_DisabledState)
			{
				ChangeState(m_DisabledState);
			}
			Remove();
		}

		public void Defuse()
		{
			ChangeState(EBombState.DEFUSED);
		}

		/// <summary>
		/// Only a held bomb under MaxCombinationCount absorbs otherBomb. It grows its range, keeps
		/// the shorter fuse and removes the other bomb. For example, fuses of 3.2 and 1.5 leave
		/// 1.5.
		/// </summary>
		public bool Combine(LockBomb otherBomb)
		{
			if (CanCombine() && m_CombinationCount < m_LockBombConfiguration.MaxCombinationCount)
			{
				m_CombinationCount++;
				m_CurrentExplosionRange *= m_LockBombConfiguration.RangeScaleForEachCombination;
				m_Lifetime = Mathf.Min(GetLifetimeLeft(), otherBomb.GetLifetimeLeft());
				otherBomb.Disable();

				if (m_CombinationCount == 1)
				{
					if (LockSceneContext.Config.IsTutorial && LockSceneContext.GameState.CurrentState == Frantics.Core.GameStateBase.EGenericGameStates.ROUND)
					{
						StartCoroutine(LockSceneContext.SpecificTutorial.MergeBombTutorial());
					}

					m_DefaultBombVisuals.SetActive(false);
					m_FirstCombinationBombVisuals.SetActive(true);
					m_SecondCombinationBombVisuals.SetActive(false);
				}
				if (m_CombinationCount == 2)
				{
					m_DefaultBombVisuals.SetActive(false);
					m_FirstCombinationBombVisuals.SetActive(false);
					m_SecondCombinationBombVisuals.SetActive(true);
					// Relies on m_Owner being set, which SetHeld does before a bomb can be held.
					AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_EVILGRIN, m_Owner.AvatarInfo.AvatarID, false);
				}

				ParticleHelper.PlayParticleSystem(ParticleList.ParticleSystems.PRT_IMP_DENSEPOOF_SMALL,
					cachedTransform.position,
					Vector3.up, 3, false, null, false);

				return true;
			}
			return false;
		}

		/// <summary>
		/// The caught-in-air flag is read before the state changes, while CurrentState still shows
		/// THROWN.
		/// </summary>
		public void SetHeld(LockPlayer holdingPlayer)
		{
			D.GameLog("Set Held");
			m_WasCaughtInAir = CurrentState == LockBomb.EBombState.THROWN;
			SetPlayer(holdingPlayer);
			ChangeState(m_HeldState);
		}

		public bool IsDeployed()
		{
			return CurrentState == m_DeployedState;
		}

		#endregion

		#region Lifetime

		/// <summary>
		/// Blend rises from 0 to 1 as the fuse burns; for example, 1.5 s left of 6 gives 0.75. Once
		/// the fuse is below zero, it explodes only if no PreventExplosionLayerMask surface lies
		/// within 2 units below, and otherwise it tries again each frame.
		/// </summary>
		protected void DecreaseLifetime(float secondsDecrease)
		{
			m_Lifetime -= secondsDecrease;
			if (m_Animator!=null)
			{
				m_Animator.SetFloat("Blend", 1 - Mathf.Clamp01(m_Lifetime/m_LockBombConfiguration.BombLifeTime));
			}
			if (m_Lifetime < 0 && !Physics.Raycast(cachedTransform.position, Vector3.down, 2f, (int)m_LockBombConfiguration.PreventExplosionLayerMask))
				Explode();
		}

		protected void ResetLifetime()
		{
			m_Lifetime = m_LockBombConfiguration.BombLifeTime;
		}

		public float GetLifetimeLeft()
		{
			return m_Lifetime;
		}

		#endregion

		#region Indicators

		/// <summary>
		/// Copies the active bomb list so removing itself leaves the manager's list untouched. It
		/// reports whether any other armed bomb's current range covers this bomb's position,
		/// comparing squared distances.
		/// </summary>
		protected bool IsInRangeOfOtherBombs()
		{
			List<LockBomb> bombs = new List<LockBomb>(((LockPlayerManager)LockSceneContext.PlayerManager).GetActiveBombs());
			if (bombs.Contains(this))
			{
				bombs.Remove(this);
			}
			for (int i=0; i<bombs.Count; i++)
			{
				if (bombs[i].IsArmed())
				{
					float otherRange = bombs[i].GetCurrentExplosionRange();
					if ((cachedTransform.position - bombs[i].cachedTransform.position).sqrMagnitude < otherRange * otherRange)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// base.Update runs first so state updates happen before the landing marker and indicator
		/// are refreshed.
		/// </summary>
		protected override void Update()
		{
			base.Update();

			if (m_LandIndicatorTransform != null && m_LandIndicator.activeInHierarchy)
			{
				m_LandIndicatorTransform.position = new Vector3(cachedTransform.position.x, m_LockBombConfiguration.LandIndicatorOffsetFromGround, cachedTransform.position.z);
			}

			// Anything below y 0 is put back at 0 and treated as landed: its colliders are enabled
			// and the landing marker is hidden.
			if (cachedTransform.position.y < 0f)
			{
				cachedTransform.position = new Vector3(cachedTransform.position.x, 0f, cachedTransform.position.z);
				m_HasCollidedAfterEnable = true;

				foreach (Collider coll in cachedColliders)
				{
					coll.enabled = true;
				}

				if (m_LandIndicator != null)
				{
					m_LandIndicator.SetActive(false);
				}
			}

			if (m_LockBombConfiguration.DrawIndicatorsUsingGL)
			{
				// Clearing the flag makes the next visible frame recast every direction instead of
				// using stale cached hits.
				if (!m_ShouldShowRangeIndicator ||
					!m_LockBombConfiguration.EnableMegaIndicators)
				{
					m_WasShowingRangeIndicator = false;
					return;
				}

				int amountOfSphereCasts = m_LockBombConfiguration.AmountMegaSphereCasts;
				float sphereCastRadius = m_LockBombConfiguration.SphereCastRadius;
				float explosionHeight = m_LockBombConfiguration.ExplosionHeight;
				float indicatorCenter = m_LockBombConfiguration.MegaIndicatorSphereCastY;
				float fullRange = m_CurrentExplosionRange + m_LockBombConfiguration.MegaIndicatorAdditionalDistance;
				Vector3 sphereCastOrigin = new Vector3(cachedTransform.position.x, indicatorCenter, cachedTransform.position.z);
				// While held, the fan is cast around the holder, matching the
				// checkFromOwnerPosition tests in OnExplodingEnter.
				if (CurrentState == EBombState.HELD || (CurrentState == EBombState.PRE_THROWN && m_Owner != null))
				{
					sphereCastOrigin = new Vector3(m_Owner.cachedTransform.position.x, indicatorCenter, m_Owner.cachedTransform.position.z);
				}

				// first value handling without GC
				RaycastHit hit;
				// Casts the edge at angle 0 once before the loop so the first triangle has a
				// previous edge. With 8 casts the step is 45°: iteration i casts at (i+1)×45° and
				// spans from i×45° to there, and the last one ends at 360°.
				float firstAngle = (((Mathf.PI * 2) / amountOfSphereCasts) * 0);
				Vector3 firstWorldDirection = new Vector3(Mathf.Cos(firstAngle) * fullRange, 0, Mathf.Sin(firstAngle) * (fullRange));
				bool lastRayCastHitSomething = Physics.SphereCast(sphereCastOrigin, sphereCastRadius, firstWorldDirection, out hit, fullRange, (int)m_LockBombConfiguration.ExplosionBlockerLayerMask);
				Vector3 lastRayCastHitPoint = hit.point;

				// local values allocated once
				Vector3 rayCastPoint;

				for (int iterator = 0; iterator < amountOfSphereCasts; iterator++)
				{
					// set first vertex (this is the source point, so it's always filled using the local position
					Vector3 modifiedCenter = new Vector3(0, explosionHeight, 0);
					// The fan centre sits at explosion height at the origin of the fan's local
					// space.
					m_RangeIndicatorTriangles[iterator].Vertex1 = modifiedCenter;

					bool lastRayCastHitSomethingCopy = m_RangeIndicatorTriangles[iterator].LastRayCastHitSomething;
					Vector3 lastRayCastHitPointCopy = m_RangeIndicatorTriangles[iterator].LastRayCastHitPoint;

					float angle = (((Mathf.PI * 2) / amountOfSphereCasts) * (iterator + 1));
					Vector3 worldDirection = new Vector3(Mathf.Cos(angle) * fullRange, 0, Mathf.Sin(angle) * (fullRange));

					/* Create the second vertex */ 
					rayCastPoint = Vector3.zero;
					// When the indicator was already showing, only directions whose index plus
					// offset divides evenly by SphereCastsEachFrameFactor are recast; the others
					// reuse their cached hit. For example, factor 3 at offset 0 recasts indices 0,
					// 3 and 6.
					if (!m_WasShowingRangeIndicator || (iterator + m_RangeIndicatorTriangleIndexOffset) % m_LockBombConfiguration.SphereCastsEachFrameFactor == 0) // Save CPU power as sphere casting is expensive
					{
						RaycastHit currentHit;
						lastRayCastHitSomethingCopy = Physics.SphereCast(sphereCastOrigin, sphereCastRadius, worldDirection, out currentHit, fullRange, (int)m_LockBombConfiguration.ExplosionBlockerLayerMask);
						lastRayCastHitPointCopy = currentHit.point;
					}

					if (lastRayCastHitSomethingCopy) // if we collided with something
					{
						// The hit point is made relative to the cast origin and put at explosion
						// height, so the rim stops at the blocker.
						Vector3 scourDirection = lastRayCastHitPointCopy - sphereCastOrigin; // Center at zero
						rayCastPoint = new Vector3(scourDirection.x, explosionHeight, scourDirection.z);

						m_RangeIndicatorTriangles[iterator].LastRayCastHitSomething = true;
						m_RangeIndicatorTriangles[iterator].LastRayCastHitPoint     = lastRayCastHitPointCopy;
					}
					else // if we didn't collide with something, we should fill it with the total radius of the indicator
					{
						// With nothing blocking, the rim goes out to the full range in that
						// direction.
						rayCastPoint = new Vector3(worldDirection.x, explosionHeight, worldDirection.z);

						m_RangeIndicatorTriangles[iterator].LastRayCastHitSomething = false;
						m_RangeIndicatorTriangles[iterator].LastRayCastHitPoint     = Vector3.zero;
					}

					m_RangeIndicatorTriangles[iterator].Vertex2 = rayCastPoint;

					// set third vertex (scour) using the last world direction
					if (lastRayCastHitSomething) // scour
					{
						// The previous edge's result becomes this triangle's third vertex, so
						// adjacent triangles share an edge.
						Vector3 scourDirection = lastRayCastHitPoint - sphereCastOrigin; // Center at zero
						m_RangeIndicatorTriangles[iterator].Vertex3 = new Vector3(scourDirection.x, explosionHeight, scourDirection.z);
					}
					else // if no scour was found, use the total range
					{
						m_RangeIndicatorTriangles[iterator].Vertex3 = new Vector3(firstWorldDirection.x, explosionHeight, firstWorldDirection.z);
					}


					// Carries this edge forward as the previous edge for the next triangle.
					lastRayCastHitSomething = lastRayCastHitSomethingCopy;
					firstAngle = angle;
					firstWorldDirection = worldDirection;
					lastRayCastHitPoint = lastRayCastHitPointCopy; 
				}

				// The offset cycles from 0 up to the factor and then back to 0.
				m_RangeIndicatorTriangleIndexOffset++;
				if (m_RangeIndicatorTriangleIndexOffset > m_LockBombConfiguration.SphereCastsEachFrameFactor)
				{
					m_RangeIndicatorTriangleIndexOffset = 0;
				}

				// From now on the staggered recast schedule applies until the indicator is hidden.
				m_WasShowingRangeIndicator = true;
			}
		}

		/// <summary>
		/// Unity calls this after a camera renders. It draws the fan in immediate-mode GL using
		/// pass 0 of the range material, tinted with the owner's avatar colour, or white without an
		/// owner.
		/// </summary>
		public void OnRenderObject()
		{
			if (m_LockBombConfiguration.DrawIndicatorsUsingGL)
			{
				if (!m_ShouldShowRangeIndicator ||
					!m_LockBombConfiguration.EnableMegaIndicators)
				{
					return;
				}

				if (m_Owner != null)
				{
					m_RangeMaterialInstance.SetColor("_RColor", m_Owner.PlayerData.AvatarColor);
				}
				else
				{
					m_RangeMaterialInstance.SetColor("_RColor", Color.white);
				}

				m_RangeMaterialInstance.SetPass(0);

				// Drawn at ground level; the vertices themselves carry explosionHeight as their y.
				Vector3 indicatorPosition = new Vector3(cachedTransform.position.x, 0, cachedTransform.position.z);
				if (CurrentState == EBombState.HELD || (CurrentState == EBombState.PRE_THROWN && m_Owner != null))
				{
					indicatorPosition = new Vector3(m_Owner.cachedTransform.position.x, 0, m_Owner.cachedTransform.position.z);
				}

				GL.PushMatrix();
				// Identity rotation and unit scale keep the fan aligned with the world axes used
				// by the sphere casts, whatever the bomb's rotation.
				m_RangeIndicatorFixedTransform.position = indicatorPosition;
				m_RangeIndicatorFixedTransform.rotation = Quaternion.identity;
				m_RangeIndicatorFixedTransform.localScale = Vector3.one;
				GL.MultMatrix(m_RangeIndicatorFixedTransform.localToWorldMatrix);
				GL.Begin(GL.TRIANGLES);
				GL.Color(Color.white);

				for (int iterator = 0; iterator < m_RangeIndicatorTriangles.Length; iterator++)
				{
					// first vertex in the center
					GL.TexCoord(new Vector3(0.5f, 0, 0));
					// The centre vertex gets texture coordinate (0.5, 0) and the two rim vertices
					// get (0, 1) and (1, 1).
					GL.Vertex3(m_RangeIndicatorTriangles[iterator].Vertex1.x, m_RangeIndicatorTriangles[iterator].Vertex1.y, m_RangeIndicatorTriangles[iterator].Vertex1.z);

					// second vertex is either the ray hit point, or the radius of the indicator
					GL.TexCoord(new Vector3(0, 1, 0));
					GL.Vertex3(m_RangeIndicatorTriangles[iterator].Vertex2.x, m_RangeIndicatorTriangles[iterator].Vertex2.y, m_RangeIndicatorTriangles[iterator].Vertex2.z);

					GL.TexCoord(new Vector3(1, 1, 0));
					GL.Vertex3(m_RangeIndicatorTriangles[iterator].Vertex3.x, m_RangeIndicatorTriangles[iterator].Vertex3.y, m_RangeIndicatorTriangles[iterator].Vertex3.z);
				}

				GL.End();
				GL.PopMatrix();
			}


		}

		/// <summary>
		/// Vertices are offsets from the fan origin. The cached hit fields let a direction skip
		/// recasting on frames when its turn has not come.
		/// </summary>
		[System.Serializable]
		public struct RangeIndicatorTriangle
		{
			public Vector3 Vertex1;
			public Vector3 Vertex2;
			public Vector3 Vertex3;
			public bool LastRayCastHitSomething;
			public Vector3 LastRayCastHitPoint;
		}

		#endregion

	}
}
