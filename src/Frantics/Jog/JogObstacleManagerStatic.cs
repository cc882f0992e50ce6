/*
 * Picks and activates the level used for each Jog round and answers terrain-height and finish-line
 * queries about it. Levels are existing objects switched on and off, not instantiated, and the
 * previous round is always deactivated first. A random pick prefers levels not yet played. With no
 * active round, height queries give 0 and the finish line is null.
 */
using System;
using System.Collections.Generic;
using Frantics.Core;
using UnityEngine;
using System.Linq;
using GalvoNor;

namespace Frantics.Jog
{
    public class JogObstacleManagerStatic : BaseGameObject, IJogSceneContextInjector
    {
        //Manually added references
        public JogSceneContext JogSceneContext { get; set; }

        [SerializeField]
        private JogRound m_TutorialRound;

        private JogRound m_CurrentRound;

        [SerializeField]
        private List<LevelList> m_RoundPrefabs = new List<LevelList>();
        [SerializeField]
        private LevelList m_DebugRoundPrefabs = new LevelList();

        /// <summary>
        /// Remembers every level handed out across rounds so they are not repeated; nothing here
        /// clears it.
        /// </summary>
        private LevelList m_PlayedLevels = new LevelList();

        public Vector3? FinishLinePosition
        {
            get
            {
                if(m_CurrentRound != null)
                {
                    return m_CurrentRound.FinishLinePosition;
                }
                return null;
            }
        }

        protected override void Awake()
        {
            base.Awake();

            // Manually inject.
            this.Inject(gameObject);
        }

        [Serializable]
        private class LevelList
        {
            public List<GameObject> Levels = new List<GameObject>();
        }

        public GameObject GetRandomLevel(int round)
        {
            // With the debug list on, the round index selects one fixed level with no randomness,
            // and an index outside the list gives null.
            if (JogRules.Instance.Debug_UseDebugLevelList)
            {
                if (round < 0 || round >= m_DebugRoundPrefabs.Levels.Count)
                {
                    D.GameError("Debug level list does not contain enough rounds.");
                    return null;
                }

                return m_DebugRoundPrefabs.Levels[round];
            }

            LevelList levelList = null;
            
            // Each round index has its own list of candidate levels; an index with no list, or an
            // empty list, is logged and gives null.
            if (round < 0 || round >= m_RoundPrefabs.Count)
            {
                D.GameError("Rounds list does not contain enough rounds.");
                return null;
            }
            
            levelList = m_RoundPrefabs[round];

            if (levelList.Levels.Count <= 0)
            {
                D.GameError("Current round contains no levels.");
                return null;
            }

            // Only unplayed candidates are drawn. With [A, B, C] and A played, the pick is B or C;
            // once all three are played, the full list is used again.
            List<GameObject> NotPlayedLevels = levelList.Levels.Where(l => !m_PlayedLevels.Levels.Contains(l)).ToList();
            if (NotPlayedLevels.Count <= 0)
            {
                NotPlayedLevels = levelList.Levels;
            }


            int index = UnityEngine.Random.Range(0, NotPlayedLevels.Count);
            GameObject levelObject = NotPlayedLevels[index];

            // Levels from the fallback draw are already recorded, so this check stops duplicates.
            if (!m_PlayedLevels.Levels.Contains(levelObject))
            {
                m_PlayedLevels.Levels.Add(levelObject);
            }

           
            return levelObject;
        }

        public void CreateLevelElements(int round)
        {

            // Deactivates the old level first, so even when no new level is found the previous one
            // stays hidden and the current round is left null.
            if (m_CurrentRound != null)
            {
                m_CurrentRound.gameObject.SetActive(false);
                m_CurrentRound = null;
            }

            GameObject levelObject = GetRandomLevel(round);
            if (levelObject == null)
            {
                D.GameError("No level found for round " + round);
                return;
            }
            // Assumes the level object carries a JogRound component.
            m_CurrentRound = levelObject.GetComponent<JogRound>();
            m_CurrentRound.gameObject.SetActive(true);
        }

        public void CreateTutorialLevel()
        {
            if (m_CurrentRound != null)
            {
                m_CurrentRound.gameObject.SetActive(false);
                m_CurrentRound = null;
            }

            // The tutorial round replaces any active level, in the same way CreateLevelElements
            // does.
            m_CurrentRound = m_TutorialRound;
            m_CurrentRound.gameObject.SetActive(true);
        }

        public float GetHeightAtLocation(int lane, Vector3 position)
        {
            float height = 0f;
            if(m_CurrentRound != null)
            {
                // The sample is passed to the active round's own height lookup for this lane and
                // position.
                height = m_CurrentRound.GetHeightAtLocation(lane, position);
            }
            return height;
        }
    }
}
