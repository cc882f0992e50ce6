/*
 * Sets up one playable level and gives the rest of the game its cameras, spawn managers and target
 * points, and places and tracks mines. The scene context is injected in Awake, and OnEnable needs
 * it for the player count and camera calls, so a level must be enabled only after Awake has run.
 * OnEnable prepares both spawn managers, turns on the minimap camera, optionally moves to the
 * start camera and subscribes to MineExploded. PlaceMine adds each mine to m_PlacedMines. The
 * MineExploded handler removes mines from that list, and ClearMines on disable destroys whatever
 * is left.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

using LansaRex.CameraSystem;

using Frantics;


namespace Frantics.Chair {
	public class ChairLevel : GalvoNor.BaseGameObject, IChairSceneContextInjector {
		[SerializeField] protected SpawnManager m_WaitingPlayersSpawnManager;
		[SerializeField] protected SpawnManager m_PlayerSpawnManager;
		[SerializeField] private int m_NumberOfTurns = 3;
		[SerializeField] private bool m_LoadCameraOnEnable = true;
		
		[SerializeField] private Transform m_LevelGroundHeight;
		[SerializeField] private BaseCameraModule m_LevelCamera;
		[SerializeField] private BaseCameraModule m_StartCamera;
		[SerializeField] private BaseCameraModule m_EndCamera;
		[SerializeField] private BaseCameraModule m_AimFarCamera;
		[SerializeField] private BaseCameraModule m_AimNearCamera;
		[SerializeField] private BaseCameraModule m_StaticCamera;
		[SerializeField] private Transform m_AimCameraChangePoint;
		[SerializeField] private List<Transform> m_AIDestinationPoints = new List<Transform>();
		[SerializeField] private GameObject m_BullsEyePoint;
		[SerializeField] private GameObject m_CameraFocusPoint;

		[SerializeField] private Camera m_MinimapCamera;
		
		[SerializeField] private GameObject m_MinePlacementBarrier;

		public ChairSceneContext ChairSceneContext { get; set; }

		public SpawnManager WaitingPlayersSpawnManager { get { return m_WaitingPlayersSpawnManager; } }
		public SpawnManager PlayerSpawnManager { get { return m_PlayerSpawnManager; } }
		public int NumberOfTurns { get { return m_NumberOfTurns; } }
		public BaseCameraModule LevelCamera { get { return m_LevelCamera; } }
		public BaseCameraModule StartCamera { get { return m_StartCamera; } }
		public BaseCameraModule EndCamera { get { return m_EndCamera; } }
		public BaseCameraModule AimFarCamera { get { return m_AimFarCamera; } }
		public BaseCameraModule AimNearCamera { get { return m_AimNearCamera; } }
		public BaseCameraModule StaticCamera { get { return m_StaticCamera; } }
		public Camera MinimapCamera { get { return m_MinimapCamera; } }

		/// <summary>
		/// When no ground transform is assigned, this logs the problem and returns 0 rather than
		/// throwing, so callers get a height of zero.
		/// </summary>
		public float LevelGroundHeight {
			get {
				if( m_LevelGroundHeight == null ) {
					D.GameLog( "Ground height transform is not set.", null );
					return 0.0f;
				}

				return m_LevelGroundHeight.position.y;
			}
		}

		/// <summary>
		/// Write-only, and it assumes the barrier object is assigned. The level manager shows the
		/// barrier for normal levels and hides it for the tutorial.
		/// </summary>
		public bool IsMinePlacementBarrierVisible {
			set { m_MinePlacementBarrier.SetActive( value ); }
		}

		
		/// <summary>
		/// Holds the mines spawned by PlaceMine that have not exploded yet. OnMineExploded removes
		/// entries and ClearMines empties the list.
		/// </summary>
		private List<ChairMine> m_PlacedMines = new List<ChairMine>();


		protected override void Awake() {
			base.Awake();
			this.Inject( gameObject );
		}

		protected override void OnEnable() {
			base.OnEnable();
			if (m_WaitingPlayersSpawnManager != null)
			{
				// Both spawn managers are sized to the current player count and then reset, so
				// re-enabling a level starts its spawn points fresh.
				m_WaitingPlayersSpawnManager.Init(ChairSceneContext.PlayerManager.PlayerCount);
				m_WaitingPlayersSpawnManager.Reset();
			}

			if ( m_PlayerSpawnManager != null ) {
				m_PlayerSpawnManager.Init( ChairSceneContext.PlayerManager.PlayerCount );
				m_PlayerSpawnManager.Reset();
			}

			m_MinimapCamera.gameObject.SetActive( true );
			
			// When the start camera is unassigned, ActivateStartCamera falls back to the main
			// level camera.
			if( m_LoadCameraOnEnable == true ) {
				ActivateStartCamera();
			}

			GalvoNor.KNEvents.Instance.AddListener<MineExploded>( OnMineExploded );
		}

		protected override void OnDisable() {
			base.OnDisable();
			ClearMines();
		}

		public void ActivateMainCamera() {
			if( m_LevelCamera != null ) {
				// Each camera switch blends over the interpolation time and curve from ChairRules
				// and turns blur off.
				ChairSceneContext.CameraController.LoadModule( m_LevelCamera, ChairRules.Instance.CameraInterpolationTime, ChairRules.Instance.CameraInterpolationCurve );
				ChairSceneContext.CameraEffectsController.BlurEnabled = false;
			}
		}

		public void ActivateStartCamera()
		{
			if (m_StartCamera != null)
			{
				ChairSceneContext.CameraController.LoadModule(m_StartCamera, ChairRules.Instance.CameraInterpolationTime, ChairRules.Instance.CameraInterpolationCurve);
				ChairSceneContext.CameraEffectsController.BlurEnabled = false;
			}
			else
			{
				ActivateMainCamera();
			}
		}

		public void ActivateEndCamera()
		{
			// Unlike the other camera switches, this has no fallback: with no end camera the view
			// stays as it is.
			if (m_EndCamera != null)
			{
				ChairSceneContext.CameraController.LoadModule(m_EndCamera, ChairRules.Instance.CameraInterpolationTime, ChairRules.Instance.CameraInterpolationCurve);
				ChairSceneContext.CameraEffectsController.FocusOnTarget(m_CameraFocusPoint.transform, -1.0f);
				ChairSceneContext.CameraEffectsController.BlurEnabled = false;
			}
		}

		/// <summary>
		/// Destroy is deferred to the end of the frame, so the mines' OnDestroy events arrive after
		/// the list is cleared, and OnMineExploded's Contains check then ignores them.
		/// </summary>
		public void ClearMines() {
			for( int i = 0; i < m_PlacedMines.Count; i++ ) {
				Destroy( m_PlacedMines[ i ].gameObject );
				m_PlacedMines[ i ] = null;
			}
			m_PlacedMines.Clear();
		}

		private void OnMineExploded( MineExploded e ) {
			// The Contains guard lets the handler take events for mines this level does not hold,
			// such as ones already removed.
			if( m_PlacedMines.Contains( e.Mine ) == true ) {
				m_PlacedMines.Remove( e.Mine );
			}
		}


		/// <summary>
		/// Turns a minimap click into a world position relative to the minimap camera, scaling by
		/// its orthographic size and widening x by the texture aspect. For example, with size 10, a
		/// 200x100 texture (ratio 2) and a click of (0.25, -0.5), x moves by 10*0.25*2*2 = 10 and z
		/// by 10*-0.5*2 = -10.
		/// </summary>
		public void PlaceMine( Vector2 clickPos ) {
			float ratio = ( float )m_MinimapCamera.targetTexture.width / ( float )m_MinimapCamera.targetTexture.height;
			Vector3 mineStartPos = m_MinimapCamera.transform.position;
			mineStartPos.z += m_MinimapCamera.orthographicSize * clickPos.y * 2.0f;
			mineStartPos.x += m_MinimapCamera.orthographicSize * clickPos.x * 2.0f * ratio;

			RaycastHit hitInfo;
			// The ray goes 100 units straight down, hits only the GameplayGround layer and ignores
			// triggers. On a miss the collider is null and the mine keeps the camera's height.
			Physics.Raycast( mineStartPos, Vector3.down, out hitInfo, 100.0f, LayerMask.GetMask( "GameplayGround" ), QueryTriggerInteraction.Ignore );

			if( hitInfo.collider ) {
				mineStartPos.y = hitInfo.point.y;
			}
			
			ChairMine mine = Instantiate( ( ( ChairServerSpecificAssets )ChairSceneContext.ServerSpecificAssets ).ChairMinePrefab, mineStartPos, Quaternion.identity );
			m_PlacedMines.Add( mine );
		}


		/// <summary>
		/// Points past the change point in z get the near camera unchanged. Otherwise the far
		/// camera is first moved to the given x, keeping its y and z, so it follows sideways.
		/// </summary>
		public BaseCameraModule GetAimCameraForPosition( float xPosition, float zComparePosition ) {
			if( zComparePosition > m_AimCameraChangePoint.position.z ) {
				return m_AimNearCamera;
			}
			else {
				m_AimFarCamera.transform.position = new Vector3( xPosition, m_AimFarCamera.transform.position.y, m_AimFarCamera.transform.position.z );
				return m_AimFarCamera;
			}
		}

		/// <summary>
		/// From the second swipe on (count above 1), AI aims straight at the bullseye. Otherwise it
		/// picks a random destination point, using the bullseye if the pick is null.
		/// </summary>
		public Vector3 AIDestinationPoint( int swipeCount ) {
			if( swipeCount > 1 ) {
				return m_BullsEyePoint.transform.position;
			}

			Transform aiTargetTransform = m_AIDestinationPoints.Random();
			if( aiTargetTransform != null ) {
				return aiTargetTransform.position;
			}

			return m_BullsEyePoint.transform.position;
		}

		public GameObject GetBullsEyePoint() {
			return m_BullsEyePoint;
		}

		public GameObject GetCameraFocusPoint() {
			return m_CameraFocusPoint;
		}
	}
}
