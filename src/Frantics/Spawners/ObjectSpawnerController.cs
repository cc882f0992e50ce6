/*
 * Spawns prefabs during rounds from a list of SpawnInfo configurations, each of which takes
 * positions from its SpawnManagers and either rents objects from a BasePoolManager or instantiates
 * them. Game events drive the rounds. A game start, or a round reset that clears first when
 * m_DeleteSpawnsOnRoundReset is set, calls PrepareRound. PrepareRound puts every info active for
 * the current round and game mode into m_ActiveSpawnInfos and has it spawn its round-start batch.
 * The end of a round intro then calls StartRound to arm interval spawning. Only infos in
 * m_ActiveSpawnInfos are ticked by Update.
 */
namespace Frantics.Spawners
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using Frantics.Core;
	using GalvoNor;
	using UnityEngine;

	/// <summary>
	/// EnableCoroutine reads SceneContext.GameState.CurrentRound and SceneContext.Config.Mode, so
	/// SceneContext must be assigned before the end of the frame in which this component is
	/// enabled.
	/// </summary>
	public class ObjectSpawnerController : ExtendedMonoBehaviour, ISceneContextInjector
	{
		#region Nested Types
		public class ObjectSpawnedEvent : GalvoNor.KNBaseEvent
		{
			public GameObject GameObject;
		}

		/// <summary>
		/// Raised only by DestroyAllSpawnedObjects; objects pruned by GetActiveObjectsCount get no
		/// such event.
		/// </summary>
		public class ObjectRemovedEvent : GalvoNor.KNBaseEvent
		{
			public GameObject GameObject;
		}

		/// <summary>
		/// One spawn configuration plus its runtime state. The expected order is Init, then
		/// IsActive, then PrepareForNewRound (clears and spawns the round-start batch with interval
		/// spawning off), then StartNewRound (arms the timer), then Update every frame.
		/// </summary>
		[Serializable]
		public class SpawnInfo
		{
			#region Fields

			[Delayed]
			public string name = "SpawnInfo";

			[Tooltip("The spawn managers that should be used to determine the spawn position of objects. Every spawn manager will be used on every spawn.")]
			[SerializeField] private List<SpawnManager> m_SpawnManagers;

			[Tooltip("If enabled, only one spawn manager (chosen at random) will spawn an object when requested. If disabled, all spawn managers will spawn at every request.")]
			[SerializeField] private bool m_SpawnOnlyOnOne;

			[Tooltip("The list of objects that can be spawned.")]
			[SerializeField] private List<GameObject> m_ObjectsToSpawn;

			// Scale
			[Tooltip("If enabled, all objects spawned will be scaled by Objects Scale vector.")]
			[SerializeField] private bool m_ScaleObjects;

			[Tooltip("If Scale Objects is enabled, this is the scale that the spawned objects will be assigned.")]
			[SerializeField] private Vector3 m_ObjectsScale = Vector3.one;

			[SerializeField]
			[Tooltip("The number of items that the spawn managers will be initialized to handle. This only influences some spawn managers, i.e. SpawnInCircle and SpawnInLine.")]
			private int m_SpawnersNumberOfItems;

			[SerializeField]
			[Tooltip("List of round numbers in which this Spawn Info should be active.")]
			private List<int> m_RoundNumbers;

			[SerializeField]
			[Tooltip("If this is true, this Spawn Info will continue to be active in any round after the last specified round.")]
			private bool m_RepeatAfterHighestRound;

			[Tooltip("List of game modes in which this Spawn Info should be active. If list is empty or contains the 'NONE' game mode, it'll always be active.")]
			[SerializeField] private List<EGameMode> m_GameModes;

			[SerializeField]
			[Tooltip("If enabled, the enabling of this gameobject will count as a round start and will perform any relevant spawning.")]
			private bool m_EnableCountsAsRoundStart;


			#region Spawning At Round Start

			[SerializeField]
			[Tooltip("Should we spawn at round start?")]
			private bool m_SpawnAtRoundStart;

			[SerializeField]
			[Tooltip("If Spawn At Round Start is enabled, this is the amount of objects that will be spawned by each spawn manager whenever a round starts.")]
			private int m_SpawnAtRoundStartCount;

			#endregion


            #region Spawning At Intervals

			[SerializeField]
			[Tooltip("Should we spawn at certain intervals?")]
			private bool m_SpawnAtInterval;

			[Tooltip("If Spawn At Interval is enabled, this is the amount of objects that will be spawned by each spawn manager at each interval.")]
			[SerializeField] private int m_SpawnAtIntervalCount;

			[SerializeField]
			[Tooltip("If Spawn At Interval is enabled, the first interval will be this amount of seconds.")]
			private float m_InitialInterval;

			[Tooltip("If Spawn At Interval is enabled, every interval after the initial one will be at least this amount of seconds.")]
			[SerializeField] private float m_MinInterval;

			[SerializeField]
			[Tooltip("If Spawn At Interval is enabled, every interval after the initial one will be at most this amount of seconds.")]
			private float m_MaxInterval;

			#endregion


			#region Limits

			[Tooltip("The maximum number of active objects. If the amount of objects spawned by this controller reaches this number, it will not spawn any more objects until some of the currently active objects are destroyed.\nIf negative, there's no limit.")]
			[SerializeField] private int m_MaxActiveObjectsCount = -1;

			[SerializeField]
			[Tooltip("The maximum number of objects to spawn. When this many objects has been spawned from this controller, it will not spawn any more objects until it resets.\nIf negative, there's no limit.")]
			private int m_MaxTotalObjectCount = -1;

			#endregion


			#region Resetting

			[Tooltip("If true, the spawner will stop spawning when the game ends.")]
			[SerializeField] private bool m_StopAtEndOfGame;

			#endregion

			/// <summary>
			/// Objects this info still treats as its own; destroyed, returned or re-rented entries
			/// are pruned lazily by GetActiveObjectsCount.
			/// </summary>
			private List<GameObject> m_ActiveObjects = new List<GameObject>();
			/// <summary>
			/// The pool's rent count of each entry when this spawner rented it; a different count
			/// means it went back to the pool and was rented again, by this spawner or another.
			/// </summary>
			private Dictionary<GameObject, int> m_ActiveRentCounts = new Dictionary<GameObject, int>();

			/// <summary>
			/// Counted against m_MaxTotalObjectCount; zeroed by Init and PrepareForNewRound, never
			/// lowered when objects are removed.
			/// </summary>
			private int m_TotalObjectsSpawned;

			private float m_TimeSinceLastSpawn;
			private float m_NextSpawnTime;

			private Transform m_ObjectsParent;
			private BasePoolManager m_PoolManager;

			/// <summary>
			/// Gates only interval spawning; the round-start batch in PrepareForNewRound is spawned
			/// while this is false.
			/// </summary>
			private bool m_IsSpawning = true;

			/// <summary>
			/// Both override flags are cleared by PrepareForNewRound and StartNewRound, so an
			/// override lasts until the next round is prepared or started.
			/// </summary>
			private bool m_MinIntervalOverridden;
			private float m_OverriddenMinInterval;
			private bool m_MaxIntervalOverridden;
			private float m_OverriddenMaxInterval;
			#endregion

			#region Properties

			public List<SpawnManager> SpawnManagers { get { return this.m_SpawnManagers; } }

			public bool SpawnOnlyOnOne { get { return this.m_SpawnOnlyOnOne; } }

			public List<GameObject> ObjectsToSpawn { get { return this.m_ObjectsToSpawn; } }

			public List<int> RoundNumbers { get { return m_RoundNumbers; } }

			public bool RepeatAfterHighestRound { get { return m_RepeatAfterHighestRound; } }

			public List<EGameMode> GameModes { get { return m_GameModes; } }

			public bool EnableCountsAsRoundStart { get { return m_EnableCountsAsRoundStart; } }

			public bool SpawnAtRoundStart { get { return this.m_SpawnAtRoundStart; } }

			public int SpawnAtRoundStartCount { get { return this.m_SpawnAtRoundStartCount; } }

			public bool SpawnAtInterval { get { return this.m_SpawnAtInterval; } }

			public int SpawnAtIntervalCount { get { return this.m_SpawnAtIntervalCount; } }


			public float InitialInterval { get { return this.m_InitialInterval; } }

			public float MinInterval { get { return m_MinIntervalOverridden ? m_OverriddenMinInterval : m_MinInterval; } }
			public float MaxInterval { get { return m_MaxIntervalOverridden ? m_OverriddenMaxInterval : m_MaxInterval; } }

			#endregion

			#region Public

			/// <summary>
			/// Must run before spawning: it initializes each spawn manager with
			/// m_SpawnersNumberOfItems, stores the parent and pool that SpawnObjects uses, and
			/// zeroes the total count. With a null poolManager, objects are instantiated and
			/// destroyed instead. Objects already in m_ActiveObjects are kept.
			/// </summary>
			public void Init(Transform parent, BasePoolManager poolManager)
			{
				for(var i = 0; i < m_SpawnManagers.Count; i++)
				{
					m_SpawnManagers[i].Init(m_SpawnersNumberOfItems);
				}
				m_IsSpawning = true;

				m_ObjectsParent = parent;
				m_PoolManager = poolManager;

				m_TotalObjectsSpawned = 0;

				if(m_PoolManager != null)
				{
					for(var i = 0; i < m_ObjectsToSpawn.Count; i++)
					{
						m_PoolManager.CreatePoolFromPrefab(m_ObjectsToSpawn[i], 3);
					}
				}
			}

			public void Clean()
			{
				m_RoundNumbers.Sort();
			}

			/// <summary>
			/// Both the round and the game mode must match. An empty round list matches every
			/// round. With m_RepeatAfterHighestRound, rounds at or above the highest listed one
			/// also match: for {1, 3} rounds 1, 3, 4 and on match but 2 does not. An empty mode
			/// list, or one containing NONE, matches every mode.
			/// </summary>
			public bool IsActive(int roundNumber, EGameMode gameMode)
			{
				bool activeRoundNumbers = false;
				if (m_RoundNumbers.Count == 0)
				{
					// Spawninfo not set to any round, so it's always active
					activeRoundNumbers = true;
				}
				else
				{
					if (m_RepeatAfterHighestRound)
					{
						int highestRound = m_RoundNumbers.Max();

						activeRoundNumbers             = m_RoundNumbers.Contains(roundNumber);
						bool outsideSpecifiedRoundList = (roundNumber >= highestRound);
						activeRoundNumbers = activeRoundNumbers || outsideSpecifiedRoundList;
					}
					else
					{
						activeRoundNumbers = m_RoundNumbers.Contains(roundNumber);
					}
				}

				bool activeGameMode = false;
				if (m_GameModes.Count == 0 || m_GameModes.Contains(EGameMode.NONE))
				{
					// Spawninfo not set to any game mode, so it's always active
					activeGameMode = true;
				}
				else
				{
					activeGameMode = m_GameModes.Contains(gameMode);
				}

				bool active = activeRoundNumbers && activeGameMode;

				return active;
			}

			/// <summary>
			/// Zeroes the total count before spawning, so the round-start batch is measured against
			/// a fresh m_MaxTotalObjectCount.
			/// </summary>
			public void PrepareForNewRound()
			{
				DestroyAllSpawnedObjects();

				m_MinIntervalOverridden = false;
				m_MaxIntervalOverridden = false;

				m_IsSpawning = false;
				m_TotalObjectsSpawned = 0;
				if (m_SpawnAtRoundStart)
				{
					SpawnObjects(m_SpawnAtRoundStartCount);
				}
			}

			/// <summary>
			/// The first interval spawn comes once more than m_InitialInterval seconds have passed.
			/// </summary>
			public void StartNewRound()
			{
				m_MinIntervalOverridden = false;
				m_MaxIntervalOverridden = false;

				m_IsSpawning = true;
				if(m_SpawnAtInterval)
				{
					m_NextSpawnTime = m_InitialInterval;
					m_TimeSinceLastSpawn = 0f;
				}
			}

			public void HandleOnEnable()
			{
				if(m_EnableCountsAsRoundStart)
				{
					// Effectively as a normal start of game
					PrepareForNewRound();
				}
			}

			public void DestroyAllSpawnedObjects()
			{
				m_TimeSinceLastSpawn = 0;
				m_NextSpawnTime = 0;

				// Prunes first, so objects already returned to the pool or re-rented elsewhere are
				// neither returned twice nor announced as removed.
				GetActiveObjectsCount();

				foreach(var obj in m_ActiveObjects)
				{
					if(obj != null)
					{
						// Send event from this info that game object is removed
						KNEvents.Instance.Raise(new ObjectRemovedEvent() { GameObject = obj });

						// Pool check
						if (m_PoolManager)
						{
							m_PoolManager.ReturnObject(obj);
						}
						else
						{
							Destroy(obj);
						}
					}
				}

				m_ActiveObjects.Clear();
				m_ActiveRentCounts.Clear();
			}

			/// <summary>
			/// Interval spawning stays off until StartNewRound sets m_IsSpawning again.
			/// </summary>
			public void EndOfGameReached()
			{
				if(m_StopAtEndOfGame)
				{
					DestroyAllSpawnedObjects();
					m_IsSpawning = false;
				}
			}

			/// <summary>
			/// The test is strictly greater than, and the timer restarts at zero, so time past the
			/// threshold is dropped. Example: initial 2, min 3, max 5 gives a first batch just
			/// after 2 s, then batches 3 to 5 s apart.
			/// </summary>
			public void Update(float deltaTime)
			{
				if(m_SpawnAtInterval && m_IsSpawning)
				{
					m_TimeSinceLastSpawn += deltaTime;


					if(m_TimeSinceLastSpawn > m_NextSpawnTime)
					{
						// Spawn amountn of objects
						this.SpawnObjects(m_SpawnAtIntervalCount);

						m_TimeSinceLastSpawn = 0;

						// Set next spawn time
						m_NextSpawnTime = UnityEngine.Random.Range(MinInterval, MaxInterval);
					}
				}
			}	 

			/// <summary>
			/// Affects the next interval drawn in Update; the pending m_NextSpawnTime is unchanged.
			/// </summary>
			public void ChangeMinInterval(float newMinInterval)
			{
				m_OverriddenMinInterval = newMinInterval;
				m_MinIntervalOverridden = true;
			}

			public void ChangeMaxInterval(float newMaxInterval)
			{
				m_OverriddenMaxInterval = newMaxInterval;
				m_MaxIntervalOverridden = true;
			}
			#endregion

			#region Private

			/// <summary>
			/// With m_SpawnOnlyOnOne one manager, picked uniformly, spawns the whole count.
			/// Otherwise each manager spawns spawnCount, so three managers and a count of 2 request
			/// six objects. An empty manager list spawns nothing.
			/// </summary>
			private void SpawnObjects(int spawnCount)
			{
				if(this.m_SpawnOnlyOnOne)
				{
					if (this.m_SpawnManagers.Count > 0)
					{
						var randomSpawnManager = UnityEngine.Random.Range(0, this.m_SpawnManagers.Count);

						this.SpawnObjects(spawnCount, this.m_SpawnManagers[randomSpawnManager]);
					}
				}
				else
				{
					for (var i = 0; i < this.m_SpawnManagers.Count; i++)
					{
						this.SpawnObjects(spawnCount, this.m_SpawnManagers[i]);
					}
				}
			}

			/// <summary>
			/// Stops early at either limit, where a negative limit means none. The active limit
			/// uses m_ActiveObjects, shared by all managers of this info. Example: max active 5,
			/// with 4 active and a request of 3, gives one object.
			/// </summary>
			private void SpawnObjects(int spawnCount, SpawnManager spawnManager)
			{
				if(spawnManager != null)
				{
					for(var i = 0; i < spawnCount; i++)
					{
						// Check count
						if(m_MaxActiveObjectsCount >= 0 && GetActiveObjectsCount() >= m_MaxActiveObjectsCount)
						{
							break;
						}
						if(m_MaxTotalObjectCount >= 0 && m_TotalObjectsSpawned >= m_MaxTotalObjectCount)
						{
							break;
						}

						// Get spawn position
						var spawnPosition = spawnManager.GetNextSpawnPoint();

						var randomIndex = UnityEngine.Random.Range(0, this.m_ObjectsToSpawn.Count);

						// Spawn object at the spawn position
						GameObject spawnedObject = null;

						if(m_PoolManager != null)
						{
							spawnedObject = m_PoolManager.RentObject(m_ObjectsToSpawn[randomIndex], spawnPosition.position, spawnPosition.rotation, m_ObjectsParent);
						}
						else
						{
							spawnedObject = GameObject.Instantiate(m_ObjectsToSpawn[randomIndex], spawnPosition.position, spawnPosition.rotation, m_ObjectsParent);
						}

						if (this.m_ScaleObjects)
						{
							spawnedObject.transform.localScale = m_ObjectsScale;
						}

						// Removing first keeps one entry when the pool hands back an instance
						// still listed; the stored rent count lets GetActiveObjectsCount detect a
						// later re-rent.
						m_ActiveObjects.Remove(spawnedObject);
						m_ActiveObjects.Add(spawnedObject);
						PoolGeneratedObject rented = spawnedObject.GetComponent<PoolGeneratedObject>();
						if (rented != null) m_ActiveRentCounts[spawnedObject] = rented.RentCount;

						m_TotalObjectsSpawned++;

						KNEvents.Instance.Raise(new ObjectSpawnedEvent() { GameObject = spawnedObject });
					}
				}
			}

			/// <summary>
			/// Walks backwards so RemoveAt skips nothing. An entry is dropped when destroyed
			/// (Unity's null check), when reported returned to the pool, or when its RentCount
			/// differs from the one stored at spawn. Stale m_ActiveRentCounts entries stay until
			/// overwritten or cleared.
			/// </summary>
			private int GetActiveObjectsCount()
			{
				for(int i = m_ActiveObjects.Count - 1; i >= 0; i--)
				{
					if(m_ActiveObjects[i] == null)
					{
						m_ActiveObjects.RemoveAt(i);
					}
					else
					{
						PoolGeneratedObject poolObject = m_ActiveObjects[i].GetComponent<PoolGeneratedObject>();
						int rentCount;
						if(poolObject != null && (poolObject.HasObjectBeenReturnedToPool()
							|| (m_ActiveRentCounts.TryGetValue(m_ActiveObjects[i], out rentCount) && rentCount != poolObject.RentCount)))
						{
							m_ActiveObjects.RemoveAt(i);
						}
					}
				}

				return m_ActiveObjects.Count;
			}
			#endregion
		}
		#endregion

		[SerializeField]
		[Tooltip("Should this object spawner use a pool?")]
		private bool m_UsePool;
		/// <summary>
		/// Used only with m_UsePool; when empty, EnableCoroutine creates a new GameObject carrying
		/// a BasePoolManager.
		/// </summary>
		[Tooltip("Reference to the pool manager to use. If none is set, one will be created at runtime.")]
		[SerializeField] private BasePoolManager m_PoolManager;
		[Tooltip("If true, the spawner will internally start a round when enabled.")]
		[SerializeField] private bool m_AutostartRoundOnEnable;

		/// <summary>
		/// Halts only per-frame interval ticking; event-driven round-start spawns still happen.
		/// </summary>
		private bool m_Paused;

		/// <summary>
		/// When false, a reset keeps m_ActiveSpawnInfos, so PrepareRound skips still-active infos
		/// and their objects carry over.
		/// </summary>
		[Tooltip("If true, the spawner delete spawned items between rounds.")]
		[SerializeField] private bool m_DeleteSpawnsOnRoundReset = true;

		[SerializeField]
		private List<SpawnInfo> m_SpawnInfos = new List<SpawnInfo>();

		/// <summary>
		/// Only these infos receive Update, StartNewRound, EndOfGameReached and interval changes;
		/// filled by PrepareRound and EnableCoroutine, emptied by ClearSpawners.
		/// </summary>
		private List<SpawnInfo> m_ActiveSpawnInfos = new List<SpawnInfo>();

		#region Properties

		public ServerSceneContext SceneContext { get; set; }

		#endregion

		protected override void Awake()
		{
			base.Awake();

			this.Inject(gameObject);
		}

		protected override void OnEnable()
		{
			base.OnEnable();

			// Delay enable to let injections occur first
			StartCoroutine(EnableCoroutine());
		}

		/// <summary>
		/// Re-initializes every SpawnInfo, but only infos active now and flagged
		/// EnableCountsAsRoundStart join m_ActiveSpawnInfos here. Listeners are added after the
		/// wait, so game events raised earlier in that frame are missed.
		/// </summary>
		IEnumerator EnableCoroutine()
		{
			yield return new WaitForEndOfFrame();

			// Init
			if(m_UsePool && m_PoolManager == null)
			{
				GameObject newPool = new GameObject(gameObject.name + "_PoolManager");
				m_PoolManager = newPool.AddComponent<BasePoolManager>();
			}
			ClearSpawners();
			for(var i = 0; i < m_SpawnInfos.Count; i++)
			{
				m_SpawnInfos[i].Init(transform, m_UsePool ? m_PoolManager : null);

				D.CoreLog(string.Format("Check {0}", m_SpawnInfos[i].name));
				if (m_SpawnInfos[i].IsActive(SceneContext.GameState.CurrentRound, SceneContext.Config.Mode))
				{
					if(m_SpawnInfos[i].EnableCountsAsRoundStart && !m_ActiveSpawnInfos.Contains(m_SpawnInfos[i]))
					{
						m_ActiveSpawnInfos.Add(m_SpawnInfos[i]);
						m_SpawnInfos[i].HandleOnEnable();
					}
				}
			}

			// Without this, infos added above wait for the next intro-end event before interval
			// spawning.
			if(m_AutostartRoundOnEnable)
			{
				StartRound();
			}

			// Listen
			KNEvents.Instance.AddListener<SceneLoader.StartGameEvent>(OnStartGame);
			KNEvents.Instance.AddListener<GameplayEndIntroToRoundEvent>(OnEndIntroToRound);
			KNEvents.Instance.AddListener<GameplayRoundResetEvent>(OnRoundReset);
			KNEvents.Instance.AddListener<GameplayEnterResultEvent>(OnEnterResult);
		}

		protected override void OnDisable()
		{
			base.OnDisable();

			ClearSpawners();

			KNEvents.Instance.RemoveListener<SceneLoader.StartGameEvent>(OnStartGame);
			KNEvents.Instance.RemoveListener<GameplayEndIntroToRoundEvent>(OnEndIntroToRound);
			KNEvents.Instance.RemoveListener<GameplayRoundResetEvent>(OnRoundReset);
			KNEvents.Instance.RemoveListener<GameplayEnterResultEvent>(OnEnterResult);
		}

		#region Listeners
		/// <summary>
		/// Clearing empties m_ActiveSpawnInfos; otherwise PrepareRound's Contains check would skip
		/// infos already active.
		/// </summary>
		private void OnStartGame(SceneLoader.StartGameEvent e)
		{
			this.ClearSpawners();
			this.PrepareRound();
		}

		private void OnEndIntroToRound(GameplayEndIntroToRoundEvent e)
		{
			// Interval spawning starts only when the intro leads into play, not into a result
			// state.
			if(e.ToState != GameStateBase.EGenericGameStates.ROUND_RESULT && e.ToState != GameStateBase.EGenericGameStates.GAME_RESULT)
			{
				this.StartRound();
			}
		}

		private void OnRoundReset(GameplayRoundResetEvent e)
		{
			if (m_DeleteSpawnsOnRoundReset)
			{
				this.ClearSpawners();
			}
			this.PrepareRound();
		}

		private void OnEnterResult(GameplayEnterResultEvent e)
		{
			for(var i = 0; i < m_ActiveSpawnInfos.Count; i++)
			{
				m_ActiveSpawnInfos[i].EndOfGameReached();
			}
		}
		#endregion

		#region Private
		/// <summary>
		/// Clears objects of every configured info, not only the active ones.
		/// </summary>
		private void ClearSpawners()
		{
			this.m_ActiveSpawnInfos.Clear();

			for(var i = 0; i < this.m_SpawnInfos.Count; i++)
			{
				this.m_SpawnInfos[i].DestroyAllSpawnedObjects();
			}
		}

		/// <summary>
		/// Each newly active info is prepared once; infos already listed are left untouched.
		/// </summary>
		private void PrepareRound()
		{
			for (var i = 0; i < this.m_SpawnInfos.Count; i++)
			{
				if (this.m_SpawnInfos[i].IsActive(SceneContext.GameState.CurrentRound, SceneContext.Config.Mode))
				{
					if (!this.m_ActiveSpawnInfos.Contains(this.m_SpawnInfos[i]))
					{
						this.m_ActiveSpawnInfos.Add(this.m_SpawnInfos[i]);
						this.m_SpawnInfos[i].PrepareForNewRound();
					}
				}
			}
		}

		private void StartRound()
		{
			for (var i = 0; i < this.m_ActiveSpawnInfos.Count; i++)
			{
				this.m_ActiveSpawnInfos[i].StartNewRound();
			}
		}
		#endregion

		/// <summary>
		/// While paused, elapsed time is not accumulated by any info.
		/// </summary>
		private void Update()
		{
			if (!m_Paused)
			{
				for (var i = 0; i < this.m_ActiveSpawnInfos.Count; i++)
				{
					this.m_ActiveSpawnInfos[i].Update(Time.deltaTime);
				}
			}
		}
		
		/// <summary>
		/// Returns the live list, so a caller's changes affect this controller.
		/// </summary>
		public List<SpawnInfo> GetAllSpawnInfos()
		{
			return m_SpawnInfos;
		}

		public void SetPaused(bool paused)
		{
			m_Paused = paused;
		}

		public bool IsPaused()
		{
			return m_Paused;
		}

		/// <summary>
		/// Reaches active infos only; each drops the override at its next PrepareForNewRound or
		/// StartNewRound.
		/// </summary>
		public void ChangeActiveSpawnersMinInterval(float newMinInterval)
		{
			for(var i = 0; i < m_ActiveSpawnInfos.Count; i++)
			{
				m_ActiveSpawnInfos[i].ChangeMinInterval(newMinInterval);
			}
		}

		public void ChangeActiveSpawnersMaxInterval(float newMaxInterval)
		{
			for(var i = 0; i < m_ActiveSpawnInfos.Count; i++)
			{
				m_ActiveSpawnInfos[i].ChangeMaxInterval(newMaxInterval);
			}
		}
	}
}
