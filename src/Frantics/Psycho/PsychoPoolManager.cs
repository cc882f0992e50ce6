namespace Frantics.Psycho
{
	using static D;
	using Frantics.Core;
	using Networking;
	using GalvoNor;
	using UnityEngine;

	/// <summary>
	/// Keeps one pool per donut prefab, so each kind of donut is rented from and returned to its
	/// own pool.
	/// </summary>
	public class PsychoPoolManager : BasePoolManager, IPsychoSceneContextInjector
	{
		/// <summary>
		/// These sizes are only the starting counts for each pool.
		/// </summary>
		[SerializeField] private int m_InitialRegularDonutPoolSize = 10;
		[SerializeField] private int m_InitialTutorialDonutPoolSize = 5;
		[SerializeField] private int m_InitialValuableDonutPoolSize = 2;
		[SerializeField] private int m_InitialExplsoiveDonutPoolSize = 2;

		public PsychoSceneContext PsychoSceneContext { get; set; }

		protected override void Awake()
		{
			base.Awake();

			// Dependency Injection
			this.Inject(gameObject);

			// Pools are created here, after injection, because the prefab lookups go through the
			// injected scene context; if injection fails that context is null and these lines
			// throw.
			CreatePoolFromPrefab(PsychoSceneContext.PrefabList.RegularDonutPrefab.gameObject, m_InitialRegularDonutPoolSize);
			CreatePoolFromPrefab(PsychoSceneContext.PrefabList.TutorialDonutPrefab.gameObject, m_InitialTutorialDonutPoolSize);
			CreatePoolFromPrefab(PsychoSceneContext.PrefabList.ValuableDonutPrefab.gameObject, m_InitialValuableDonutPoolSize);
			CreatePoolFromPrefab(PsychoSceneContext.PrefabList.ExplosiveDonutPrefab.gameObject, m_InitialExplsoiveDonutPoolSize);
		}
		/// <summary>
		/// Rent a donut from the pool.
		/// </summary>
		/// <returns>The rented donut.</returns>
		public PsychoDonut RentRegularDonut(Vector3 position, Quaternion rotation, Transform parent)
		{
			// The prefab is the pool key, so it must be the same prefab that was passed to
			// CreatePoolFromPrefab in Awake.
			var rentedDonut = RentObject(PsychoSceneContext.PrefabList.RegularDonutPrefab.gameObject, position, rotation, parent);

			// Retrieve donut component.
			return rentedDonut.GetComponent<PsychoDonut>();
		}

		/// <summary>
		/// Rent a donut from the pool.
		/// </summary>
		/// <returns>The rented donut.</returns>
		public PsychoDonut RentTutorialDonut(Vector3 position, Quaternion rotation, Transform parent)
		{
			var rentedDonut = RentObject(PsychoSceneContext.PrefabList.TutorialDonutPrefab.gameObject, position, rotation, parent);

			// Retrieve donut component.
			return rentedDonut.GetComponent<PsychoDonut>();
		}

		/// <summary>
		/// Rent a donut from the pool.
		/// </summary>
		/// <returns>The rented donut.</returns>
		public PsychoDonut RentValuableDonut(Vector3 position, Quaternion rotation, Transform parent)
		{
			var rentedDonut = RentObject(PsychoSceneContext.PrefabList.ValuableDonutPrefab.gameObject, position, rotation, parent);

			// Retrieve donut component.
			return rentedDonut.GetComponent<PsychoDonut>();
		}

		/// <summary>
		/// Rent a donut from the pool.
		/// </summary>
		/// <returns>The rented donut.</returns>
		public PsychoDonut RentExplosiveDonut(Vector3 position, Quaternion rotation, Transform parent)
		{
			var rentedDonut = RentObject(PsychoSceneContext.PrefabList.ExplosiveDonutPrefab.gameObject, position, rotation, parent);

			// Retrieve donut component.
			return rentedDonut.GetComponent<PsychoDonut>();
		}

		/// <summary>
		/// Returns a donut to the pool.
		/// </summary>
		/// <param name="donutInstance">Donut instance.</param>
		public void ReturnDonut(PsychoDonut donutInstance)
		{
			// The donut goes back by its game object, which selects the pool that it was rented
			// from.
			ReturnObject(donutInstance.cachedGameObject);
		}
	}
}
