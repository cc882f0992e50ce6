using System.Collections.Generic;
using GalvoNor;
using UnityEngine;

namespace Frantics.Bike
{
    //============================================================================
    /// <summary>
    /// A pool of instances of one prefab, kept inactive under this object. RentObject hands out an
    /// active instance (making a new one when none is free) and ReturnAll puts every rented
    /// instance back.
    /// </summary>
    public class ObjectPool : BaseGameObject
    {
        //========================================================================
        #region Editor Interface
        [SerializeField]
        private GameObject m_Prefab;

        /// <summary>
        /// Instances made up front in Awake, so the first rents do not instantiate.
        /// </summary>
        [SerializeField]
        private int m_InitialCount = 10;
        #endregion Editor Interface

        #region Private Variables
        private readonly Stack<GameObject> m_Available = new Stack<GameObject>();
        private readonly List<GameObject> m_Rented = new List<GameObject>();
        #endregion

        #region Unity Native Functions
        protected override void Awake()
        {
            base.Awake();

            for (int i = m_Available.Count + m_Rented.Count; i < m_InitialCount; i++)
            {
                m_Available.Push(CreateInstance());
            }
        }
        #endregion

        #region Public Functions
        /// <summary>
        /// Activates a free instance and returns it; the pool grows by one when all are rented.
        /// The instance keeps its place under the pool, so the caller positions it.
        /// </summary>
        public GameObject RentObject()
        {
            GameObject instance = null;

            // Instances destroyed from outside are skipped rather than handed out.
            while (instance == null && m_Available.Count > 0)
            {
                instance = m_Available.Pop();
            }

            if (instance == null)
            {
                instance = CreateInstance();
            }

            m_Rented.Add(instance);
            instance.SetActive(true);
            return instance;
        }

        /// <summary>
        /// Deactivates every rented instance and makes it free again.
        /// </summary>
        public void ReturnAll()
        {
            for (int i = 0; i < m_Rented.Count; i++)
            {
                GameObject instance = m_Rented[i];
                if (instance != null)
                {
                    instance.SetActive(false);
                    m_Available.Push(instance);
                }
            }

            m_Rented.Clear();
        }
        #endregion

        #region Private Functions
        private GameObject CreateInstance()
        {
            GameObject instance = Instantiate(m_Prefab, cachedTransform);
            instance.SetActive(false);
            return instance;
        }
        #endregion
    }
}
