using GalvoNor;
using UnityEngine;

namespace Frantics
{
	/// <summary>
	/// Marks an instance made by a BasePoolManager: it knows its pool and whether it is rented, so
	/// code that would destroy it can send it back instead.
	/// </summary>
	public class PoolGeneratedObject : BaseGameObject
	{
		#region Variables

		private BasePoolManager m_PoolManager;
		private GameObject m_Prefab;
		private bool m_IsInPool = true;
		private int m_RentCount;

		#endregion // Variables

		#region Getters/Setters

		internal BasePoolManager PoolManager
		{
			get { return m_PoolManager; }
		}

		internal GameObject Prefab
		{
			get { return m_Prefab; }
		}

		/// <summary>
		/// How many times the object has been rented; tells one rent from the next.
		/// </summary>
		internal int RentCount
		{
			get { return m_RentCount; }
		}

		#endregion // Getters/Setters

		#region Methods

		internal void Init(BasePoolManager poolManager, GameObject prefab)
		{
			m_PoolManager = poolManager;
			m_Prefab = prefab;
			m_IsInPool = true;
		}

		internal void MarkRented()
		{
			m_IsInPool = false;
			m_RentCount++;
		}

		internal void MarkReturned()
		{
			m_IsInPool = true;
		}

		/// <summary>
		/// Goes back to its pool, or is destroyed when the pool manager is gone.
		/// </summary>
		public void ReturnOrDestroy()
		{
			if (m_PoolManager != null)
			{
				m_PoolManager.ReturnObject(cachedGameObject);
			}
			else
			{
				Destroy(cachedGameObject);
			}
		}

		/// <summary>
		/// True while the object waits in its pool (not rented).
		/// </summary>
		public bool HasObjectBeenReturnedToPool()
		{
			return m_IsInPool;
		}

		#endregion // Methods
	}
}
