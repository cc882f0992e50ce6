/*
 * Pool manager for the Lock scene. In Awake it pre-creates a pool of bomb-hole objects when the
 * scene's server assets supply a prefab. It also keeps its own list of bombs activated during the
 * ROUND state, drops each one when it explodes, and clears the list on round reset. The listeners
 * added in Awake are removed again in OnDestroy.
 */
using System.Collections.Generic;
using GalvoNor;
using UnityEngine;
using Frantics.UI;
using Frantics.Core;

namespace Frantics.Lock
{
    public class LockPoolManager : BasePoolManager
    {
        #region Variables
        /// <summary>
        /// Must be assigned before Awake runs, because Awake reads ServerSpecificAssets through it;
        /// this class does not inject the context itself.
        /// </summary>
        [SerializeField] private LockSceneContext m_LockSceneContext = null;
        /// <summary>
        /// Number of holes created up front when the prefab is present.
        /// </summary>
        [SerializeField] private int m_InitialBombHoleCount = 50;
        private List<LockBomb> m_LockBombs = new List<LockBomb>();
        #endregion // Variables

        #region Getters/Setters

        public LockSceneContext LockSceneContext
        {
            get { return m_LockSceneContext; }
            set { m_LockSceneContext = value; }
        }

        public List<LockBomb> LockBombs
        {
            // Returns the live list, not a copy.
            get { return m_LockBombs; }
        }

        #endregion

        #region Methods
        #region Unity

        protected override void Awake()
        {
            base.Awake();

            // Without a prefab, no hole pool is created here.
            if (((LockServerSpecificAssets)LockSceneContext.ServerSpecificAssets).BombHolePrefab != null)
            {
                CreatePoolFromPrefab(((LockServerSpecificAssets)LockSceneContext.ServerSpecificAssets).BombHolePrefab, m_InitialBombHoleCount);
            }

            KNEvents.Instance.AddListener<Lock_BombActivated>(OnBombActivated);
            KNEvents.Instance.AddListener<Lock_BombExploded>(OnBombExploded);
            KNEvents.Instance.AddListener<Lock_RoundReset>(OnRoundReset);

        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            KNEvents.Instance.RemoveListener<Lock_BombActivated>(OnBombActivated);
            KNEvents.Instance.RemoveListener<Lock_BombExploded>(OnBombExploded);
            KNEvents.Instance.RemoveListener<Lock_RoundReset>(OnRoundReset);
        }
        #endregion // Unity

        private void OnBombActivated(Lock_BombActivated e)
        {
            // Activations outside the ROUND state are ignored, and the Contains check keeps each
            // bomb in the list only once.
            if (m_LockSceneContext.GameState.CurrentState == GameStateBase.EGenericGameStates.ROUND && !m_LockBombs.Contains(e.Bomb))
            {
                m_LockBombs.Add(e.Bomb);
            }
        }

        private void OnBombExploded(Lock_BombExploded e)
        {
            if (m_LockBombs.Contains(e.Bomb))
            {
                m_LockBombs.Remove(e.Bomb);
            }
        }

        private void OnRoundReset(Lock_RoundReset e)
        {
            ClearBombs();
        }

        /// <summary>
        /// Drops references only; the bombs themselves are left untouched.
        /// </summary>
        public void ClearBombs()
        {
            m_LockBombs.Clear();
        }
        #endregion // Methods
    }
}
