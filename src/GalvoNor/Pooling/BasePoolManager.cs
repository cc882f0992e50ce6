using System.Collections;
using System.Collections.Generic;
using Frantics;
using UnityEngine;

namespace GalvoNor
{
	/// <summary>
	/// Keeps one pool of instances per prefab (the prefab is the key). Pooled instances wait
	/// inactive under this object; a rented one is placed, parented and activated, and goes back
	/// inactive when it is returned. Every instance carries a PoolGeneratedObject that knows its
	/// pool, so it can return itself.
	/// </summary>
	public class BasePoolManager : BaseGameObject
	{
		#region Types

		private class Pool
		{
			public GameObject Prefab;
			public readonly Stack<GameObject> Available = new Stack<GameObject>();
			public readonly List<GameObject> Rented = new List<GameObject>();
		}

		#endregion // Types

		#region Variables

		private readonly Dictionary<GameObject, Pool> m_Pools = new Dictionary<GameObject, Pool>();

		#endregion // Variables

		#region Methods

		/// <summary>
		/// Makes the pool for the prefab hold at least initialCount instances (an existing pool is
		/// only topped up).
		/// </summary>
		public void CreatePoolFromPrefab(GameObject prefab, int initialCount)
		{
			if (prefab == null)
			{
				D.CoreError(name + ": CreatePoolFromPrefab without a prefab", this);
				return;
			}

			Pool pool = GetOrCreatePool(prefab);
			int count = pool.Available.Count + pool.Rented.Count;
			for (int i = count; i < initialCount; i++)
			{
				pool.Available.Push(CreateInstance(pool));
			}
		}

		/// <summary>
		/// Rents an instance of the prefab at the prefab's own position and rotation, under this
		/// object. A lifetime of 0 or more returns it to the pool after that many seconds; a negative
		/// one keeps it until it is returned.
		/// </summary>
		public GameObject RentObject(GameObject prefab, float lifetime)
		{
			if (prefab == null)
			{
				D.CoreError(name + ": RentObject without a prefab", this);
				return null;
			}
			return RentObject(prefab, prefab.transform.position, prefab.transform.rotation, cachedTransform, lifetime);
		}

		/// <summary>
		/// Rents an instance of the prefab (its pool is created when missing, and grows when
		/// empty), places it at the world position and rotation under the parent and activates it.
		/// A lifetime of 0 or more returns it to the pool after that many seconds.
		/// </summary>
		public GameObject RentObject(GameObject prefab, Vector3 position, Quaternion rotation, Transform parent, float lifetime = -1f)
		{
			if (prefab == null)
			{
				D.CoreError(name + ": RentObject without a prefab", this);
				return null;
			}

			Pool pool = GetOrCreatePool(prefab);

			GameObject instance = null;
			while (instance == null && pool.Available.Count > 0)
			{
				// Instances destroyed by someone else while they waited are skipped.
				instance = pool.Available.Pop();
			}
			if (instance == null)
			{
				instance = CreateInstance(pool);
			}

			PoolGeneratedObject pooled = instance.GetComponent<PoolGeneratedObject>();
			pooled.MarkRented();
			pool.Rented.Add(instance);

			Transform instanceTransform = instance.transform;
			instanceTransform.SetParent(parent);
			instanceTransform.position = position;
			instanceTransform.rotation = rotation;
			instance.SetActive(true);

			if (lifetime >= 0f)
			{
				StartCoroutine(ReturnAfter(pooled, pooled.RentCount, lifetime));
			}

			return instance;
		}

		/// <summary>
		/// Puts a rented instance back into its pool: deactivated and parented under this object.
		/// An object from no pool of this manager is destroyed; one already returned is left alone.
		/// </summary>
		public void ReturnObject(GameObject instance)
		{
			if (instance == null)
			{
				return;
			}

			PoolGeneratedObject pooled = instance.GetComponent<PoolGeneratedObject>();
			Pool pool;
			if (pooled == null || pooled.PoolManager != this || !m_Pools.TryGetValue(pooled.Prefab, out pool))
			{
				D.CoreWarning(name + ": " + instance.name + " is not from this pool manager, it is destroyed", this);
				Destroy(instance);
				return;
			}

			if (pooled.HasObjectBeenReturnedToPool())
			{
				return;
			}

			pool.Rented.Remove(instance);
			pooled.MarkReturned();
			instance.SetActive(false);
			instance.transform.SetParent(cachedTransform);
			pool.Available.Push(instance);
		}

		/// <summary>
		/// Returns every rented instance of every pool.
		/// </summary>
		public void PullBackAllRentedObjects()
		{
			foreach (Pool pool in m_Pools.Values)
			{
				GameObject[] rented = pool.Rented.ToArray();
				for (int i = 0; i < rented.Length; i++)
				{
					if (rented[i] == null)
					{
						pool.Rented.Remove(rented[i]);
					}
					else
					{
						ReturnObject(rented[i]);
					}
				}
			}
		}

		private Pool GetOrCreatePool(GameObject prefab)
		{
			Pool pool;
			if (!m_Pools.TryGetValue(prefab, out pool))
			{
				pool = new Pool { Prefab = prefab };
				m_Pools.Add(prefab, pool);
			}
			return pool;
		}

		private GameObject CreateInstance(Pool pool)
		{
			GameObject instance = Instantiate(pool.Prefab, cachedTransform);
			instance.name = pool.Prefab.name;

			PoolGeneratedObject pooled = instance.GetComponent<PoolGeneratedObject>();
			if (pooled == null)
			{
				pooled = instance.AddComponent<PoolGeneratedObject>();
			}
			pooled.Init(this, pool.Prefab);

			instance.SetActive(false);
			return instance;
		}

		private IEnumerator ReturnAfter(PoolGeneratedObject pooled, int rentCount, float lifetime)
		{
			yield return new WaitForSeconds(lifetime);

			// Only the rent that started this wait is returned; the object may have been returned
			// and rented again meanwhile.
			if (pooled != null && pooled.RentCount == rentCount && !pooled.HasObjectBeenReturnedToPool())
			{
				ReturnObject(pooled.gameObject);
			}
		}

		#endregion // Methods
	}
}
