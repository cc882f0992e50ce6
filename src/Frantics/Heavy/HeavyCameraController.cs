/*
 * Chooses which camera module the Heavy scene shows and keeps relative-tracking modules supplied
 * with the balls and players to frame. Module switches go through LoadModule with a duration: 0 at
 * start and on round reset, and m_SwitchToMainModuleDuration for the main and round cameras.
 * HeavyRules decides between the single-ball and multiple-balls main modules. Tracked objects are
 * rebuilt when players are initialized and on every switch to a main or round camera.
 */
using LansaRex.CameraSystem;
using Frantics.Core;
using UnityEngine;
using GalvoNor;

namespace Frantics.Heavy
{
    public class HeavyCameraController : BaseGameCameraController, IHeavySceneContextInjector
    {
        public HeavySceneContext HeavySceneContext { get; set; }

        [SerializeField]
        private BaseCameraModule m_FoxModule;
        [SerializeField]
        private BaseCameraModule m_SingleBallMainModule;
        [SerializeField]
        private BaseCameraModule m_MultipleBallsMainModule;
        [SerializeField]
        private BaseCameraModule m_IntroModule;
        [SerializeField]
        private float m_SwitchToMainModuleDuration = 5;

        protected override void Awake()
        {
            base.Awake();
            this.Inject( cachedGameObject );
            // Listeners are added in Awake and removed in OnDestroy, so a destroyed controller no
            // longer receives round resets or player initialization.
            KNEvents.Instance.AddListener<Heavy_RoundResetEvent>( OnRoundReset );
            KNEvents.Instance.AddListener<Heavy_PlayersInitialized>( OnPlayersInitialized );
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            KNEvents.Instance.RemoveListener<Heavy_RoundResetEvent>( OnRoundReset );
            KNEvents.Instance.RemoveListener<Heavy_PlayersInitialized>( OnPlayersInitialized );
        }

        protected override void Start()
        {
            base.Start();

			//We always skip the fox cam in the tutorial.
			if ( !HeavySceneContext.Config.IsTutorial )
			{
				LoadModule( m_FoxModule, 0 );
			}
        }

        public void ActivateFoxCamera()
        {
            LoadModule( m_FoxModule, 1 );
        }

        public void ActivateIntroCamera( float duration = 1 )
        {
            LoadModule( m_IntroModule, duration );
        }

        public void SwitchToDefaultMainModule()
        {
            if( HeavyRules.Instance.SingleBall )
            {
                // Exactly one of the two main modules is left enabled, matching the ball mode.
                m_SingleBallMainModule.enabled = true;
                m_MultipleBallsMainModule.enabled = false;

                SetTrackedObjectsOnCamera( m_SingleBallMainModule as RelativeTrackingCameraModule );
                LoadModule( m_SingleBallMainModule, m_SwitchToMainModuleDuration );
            }
            else
            {
                m_SingleBallMainModule.enabled = false;
                m_MultipleBallsMainModule.enabled = true;

                SetTrackedObjectsOnCamera( m_MultipleBallsMainModule as RelativeTrackingCameraModule );
                LoadModule( m_MultipleBallsMainModule, m_SwitchToMainModuleDuration );
            }
        }

        public void SetRoundCamera( BaseCameraModule roundCamera )
        {
            m_SingleBallMainModule.enabled = false;
            m_MultipleBallsMainModule.enabled = false;

            // Both main modules are disabled, and the given module receives tracked objects before
            // it loads. A module that is not a RelativeTrackingCameraModule loads without any
            // tracking setup.
            SetTrackedObjectsOnCamera( roundCamera as RelativeTrackingCameraModule );
            LoadModule( roundCamera, m_SwitchToMainModuleDuration );
        }

        private void OnRoundReset( Heavy_RoundResetEvent e )
        {
            LoadModule( m_IntroModule, 0 );
        }

        private void OnPlayersInitialized( Heavy_PlayersInitialized e )
        {
            // Only the tracking lists are refreshed here; the module currently shown stays the
            // same.
            if( HeavyRules.Instance.SingleBall )
            {
                SetTrackedObjectsOnCamera( m_SingleBallMainModule as RelativeTrackingCameraModule );
            }
            else
            {
                SetTrackedObjectsOnCamera( m_MultipleBallsMainModule as RelativeTrackingCameraModule );
            }
        }

        private void SetTrackedObjectsOnCamera( RelativeTrackingCameraModule cameraModule )
        {
            // The as casts at the call sites give null for modules of another type, and this
            // method returns on null.
            if( null == cameraModule ) { return; }
            // Clearing first means repeated calls do not add the same objects twice.
            cameraModule.RemoveAllTrackedObjects();

            if( HeavyRules.Instance.TrackBalls )
            {
                if( HeavyRules.Instance.SingleBall )
                {
                    // With a single shared ball, only the first player's connected ball is
                    // tracked, so at least one player must exist.
                    cameraModule.AddTrackedObject( ( (HeavyPlayer)HeavySceneContext.PlayerManager.Players[0] ).GetConnectedBall().cachedGameObject, 1 );
                }
                else
                {
                    for( int i = 0; i < HeavySceneContext.PlayerManager.PlayerCount; ++i )
                    {
                        cameraModule.AddTrackedObject( ( (HeavyPlayer)HeavySceneContext.PlayerManager.Players[i] ).GetConnectedBall().cachedGameObject, 1 );
                    }
                }
            }

            // Balls and players can be tracked at the same time, each added with the value 1.
            if( HeavyRules.Instance.TrackPlayers )
            {
                for( int i = 0; i < HeavySceneContext.PlayerManager.PlayerCount; ++i )
                {
                    cameraModule.AddTrackedObject( HeavySceneContext.PlayerManager.Players[i].cachedGameObject, 1 );
                }
            }
        }
    }
}
