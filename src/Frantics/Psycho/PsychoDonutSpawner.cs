using System.Collections.Generic;
using GalvoNor;
using UnityEngine;

namespace Frantics.Psycho
{
	/// <summary>
	/// Rents the donuts of a round (or of the practice) from the PsychoPoolManager and puts them in
	/// the arena: regular donuts, the valuable (green) donuts when the rules enable them, and the
	/// explosive donuts. Spawn points are used in a shuffled order; without spawn points the
	/// donuts land at random spots inside the spawn area around the spawner. The tutorial spawner
	/// fills the arena with practice donuts on its own when the level is played as a tutorial.
	/// </summary>
	public class PsychoDonutSpawner : BaseGameObject, IPsychoSceneContextInjector
	{
		#region Variables

		[SerializeField]
		private bool m_IsTutorialSpawner = false;

		[SerializeField]
		private Transform[] m_SpawnPoints = new Transform[0];

		/// <summary>
		/// Half extents (x, z) of the area used when no spawn points are set.
		/// </summary>
		[SerializeField]
		private Vector2 m_SpawnArea = new Vector2(15f, 8f);

		[SerializeField]
		private float m_SpawnHeight = 0.5f;

		[SerializeField]
		private int m_RegularDonutCount = 8;

		[SerializeField]
		private int m_ValuableDonutCount = 1;

		[SerializeField]
		private int m_ExplosiveDonutCount = 1;

		private List<PsychoDonut> m_SpawnedDonuts = new List<PsychoDonut>();
		private List<Vector3> m_FreePositions = new List<Vector3>();

		#endregion // Variables

		#region Getters/Setters

		public PsychoSceneContext PsychoSceneContext { get; set; }

		/// <summary>
		/// The donuts rented by this spawner and not yet returned, in spawn order.
		/// </summary>
		public List<PsychoDonut> SpawnedDonuts
		{
			get
			{
				m_SpawnedDonuts.RemoveAll(d => d == null || !d.cachedGameObject.activeSelf);
				return m_SpawnedDonuts;
			}
		}

		#endregion // Getters/Setters

		#region Init

		protected override void Awake()
		{
			base.Awake();

			// Dependency Injection
			this.Inject(gameObject);
		}

		protected override void Start()
		{
			base.Start();

			if (m_IsTutorialSpawner && PsychoSceneContext.Config.IsTutorial)
			{
				SpawnDonuts();
			}
		}

		#endregion // Init

		#region Spawn

		/// <summary>
		/// Puts a fresh set of donuts in the arena; donuts of an earlier set are removed first.
		/// </summary>
		public void SpawnDonuts()
		{
			RemoveDonuts();

			FillFreePositions();

			PsychoPoolManager pool = PsychoSceneContext.PoolManager;

			for (int i = 0; i < m_RegularDonutCount; i++)
			{
				Vector3 position = NextPosition();
				PsychoDonut donut = m_IsTutorialSpawner
					? pool.RentTutorialDonut(position, RandomYaw(), PsychoSceneContext.cachedTransform)
					: pool.RentRegularDonut(position, RandomYaw(), PsychoSceneContext.cachedTransform);
				AddDonut(donut);
			}

			if (PsychoRules.Instance.EnableGreenDonut)
			{
				for (int i = 0; i < m_ValuableDonutCount; i++)
				{
					AddDonut(pool.RentValuableDonut(NextPosition(), RandomYaw(), PsychoSceneContext.cachedTransform));
				}
			}

			for (int i = 0; i < m_ExplosiveDonutCount; i++)
			{
				AddDonut(pool.RentExplosiveDonut(NextPosition(), RandomYaw(), PsychoSceneContext.cachedTransform));
			}
		}

		/// <summary>
		/// Sends every donut of this spawner back to the pool, loose or carried.
		/// </summary>
		public void RemoveDonuts()
		{
			List<PsychoDonut> donuts = new List<PsychoDonut>(SpawnedDonuts);
			m_SpawnedDonuts.Clear();

			for (int i = 0; i < donuts.Count; i++)
			{
				donuts[i].ReturnToPool();
			}
		}

		/// <summary>
		/// Reveals or hides every explosive donut of this spawner.
		/// </summary>
		public void SetExplosiveDonutsRevealed(bool revealed)
		{
			List<PsychoDonut> donuts = SpawnedDonuts;
			for (int i = 0; i < donuts.Count; i++)
			{
				if (donuts[i].IsExplosive && donuts[i].IsRevealed != revealed)
				{
					donuts[i].SetRevealed(revealed);
				}
			}
		}

		private void AddDonut(PsychoDonut donut)
		{
			donut.OnSpawned();
			m_SpawnedDonuts.Add(donut);
		}

		private void FillFreePositions()
		{
			m_FreePositions.Clear();

			for (int i = 0; i < m_SpawnPoints.Length; i++)
			{
				if (m_SpawnPoints[i] != null)
				{
					m_FreePositions.Add(m_SpawnPoints[i].position);
				}
			}

			// Shuffled so every round lays the donuts out differently.
			for (int i = m_FreePositions.Count - 1; i > 0; i--)
			{
				int j = Random.Range(0, i + 1);
				Vector3 tmp = m_FreePositions[i];
				m_FreePositions[i] = m_FreePositions[j];
				m_FreePositions[j] = tmp;
			}
		}

		/// <summary>
		/// The next unused spawn point, or a random spot in the spawn area once they are used up.
		/// </summary>
		private Vector3 NextPosition()
		{
			if (m_FreePositions.Count > 0)
			{
				Vector3 point = m_FreePositions[m_FreePositions.Count - 1];
				m_FreePositions.RemoveAt(m_FreePositions.Count - 1);
				return point;
			}

			Vector3 center = cachedTransform.position;
			return new Vector3(
				center.x + Random.Range(-m_SpawnArea.x, m_SpawnArea.x),
				center.y + m_SpawnHeight,
				center.z + Random.Range(-m_SpawnArea.y, m_SpawnArea.y));
		}

		private Quaternion RandomYaw()
		{
			return Quaternion.Euler(0f, Random.Range(0f, 360f), 0f);
		}

		#endregion // Spawn
	}
}
