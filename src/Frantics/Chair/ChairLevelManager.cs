/*
 * Owns the tutorial level and the numbered levels and keeps at most one of them active. Awake
 * hides every active ChairLevel in the scene, so a level's OnEnable setup runs only when
 * LoadTutorialLevel or LoadLevel turns it on. Each load first turns off the current level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Frantics.Chair {
	public class ChairLevelManager : GalvoNor.BaseGameObject, IChairSceneContextInjector {
		[SerializeField] private ChairLevel m_TutorialLevel;
		[SerializeField] private List<ChairLevel> m_Levels = new List<ChairLevel>();

		public ChairSceneContext ChairSceneContext { get; set; }

		/// <summary>
		/// This logs an error when no level is loaded but still returns null, so callers must
		/// handle null.
		/// </summary>
		public ChairLevel CurrentLevel {
			get {
				if( m_CurrentLevel == null ) {
					D.GameError( "No level set.", null );
				}

				return m_CurrentLevel;
			}
		}

		public float LevelGroundHeight {
			get {
				if( m_CurrentLevel == null ) {
					D.GameError( "No level set.", null );
					return 0.0f;
				}

				return m_CurrentLevel.LevelGroundHeight;
			}
		}

		public SpawnManager PlayerSpawnManager {
			get {
				if( m_CurrentLevel == null ) {
					D.GameError( "No level set.", null );
					return null;
				}

				return m_CurrentLevel.PlayerSpawnManager;
			}
		}

		private ChairLevel m_CurrentLevel;


		protected override void Awake() {
			base.Awake();
			this.Inject( gameObject );
			// FindObjectsOfType returns only active objects, so levels that are already inactive
			// stay as they are.
			var levels = FindObjectsOfType<ChairLevel>();
			foreach (var level in levels)
			{
				level.gameObject.SetActive( false );
			}
		}

		public void LoadTutorialLevel() {
			if( m_CurrentLevel != null ) {
				m_CurrentLevel.gameObject.SetActive( false );
				m_CurrentLevel = null;
			}
			m_CurrentLevel = m_TutorialLevel;
			m_CurrentLevel.IsMinePlacementBarrierVisible = false;
			m_CurrentLevel.gameObject.SetActive( true );

		}

		/// <summary>
		/// The old level is turned off before the index is checked. An invalid index, such as -1 or
		/// the level count, therefore leaves no level loaded.
		/// </summary>
		public void LoadLevel( int level ) {
			if( m_CurrentLevel != null ) {
				m_CurrentLevel.gameObject.SetActive( false );
				m_CurrentLevel = null;
			}

			if( level < 0 || level >= m_Levels.Count ) {
				D.GameError( "Invalid level id passed to ChairLevelManager: " + level, null );
				return;
			}

			m_CurrentLevel = m_Levels[ level ];
			m_CurrentLevel.IsMinePlacementBarrierVisible = true;
			m_CurrentLevel.gameObject.SetActive( true );
		}
	}
}
