/*
 * Runs Flap's practice round only when the config marks a tutorial; otherwise it disables itself
 * in Awake. SetupTutorial moves players to the playpen spawn points, loads the tutorial camera and
 * sets FlapSceneContext.TutorialSettings. The death-box and path-follow code use that flag to
 * choose their settings. StartTutorial's coroutine plays the control prompts and enables the
 * action button. It then releases the button for every player, restores panic and returns to the
 * tracking camera. Finally it clears TutorialSettings and raises PracticeRoundEndEvent.
 */
using System.Collections;
using Frantics.Core;
using GalvoNor;
using UnityEngine;

namespace Frantics.Flap
{
  public class FlapTutorial : BaseTutorial, IFlapSceneContextInjector
  {
    [SerializeField]
    private SpawnManager m_PlaypenSpawnManager;

    public FlapSceneContext FlapSceneContext { get; set; }

    public override bool CanPlaySabotageTutorial
    {
      get
      {
        // Returns false when the scene context or player manager is missing; otherwise the player
        // manager is cast to FlapPlayerManager.
        return ( SceneContext != null && SceneContext.PlayerManager != null ) ? ((FlapPlayerManager)SceneContext.PlayerManager).CanShowSabotageTutorial : false;
      }
    }

    protected override void Awake()
    {
      base.Awake();

      this.Inject(gameObject);

      if( !SceneContext.Config.IsTutorial )
      {
        // Setting enabled to false only stops Unity's per-frame callbacks; the public methods can
        // still be called.
        enabled = false;
        return;
      }
    }

    public void SetupTutorial()
    {
      MovePlayersToPlaypenPositions();
      FlapCameraController cameraController = FlapSceneContext.CameraController as FlapCameraController;
      cameraController.LoadTutorialCamera();

      FlapSceneContext.TutorialSettings = true;
    }

    public override void StartTutorial()
    {
      StartCoroutine( InitialTutorialCoroutine() );
      SetActionButtonEnable( false );
    }

    public void MovePlayersToPlaypenPositions()
    {
      // Init receives the player count before one spawn point is taken for each player, in player
      // order.
      m_PlaypenSpawnManager.Init( FlapSceneContext.PlayerManager.PlayerCount );

      for( int i = 0; i < FlapSceneContext.PlayerManager.PlayerCount; i++ )
      {
        Transform sp = m_PlaypenSpawnManager.GetNextSpawnPoint();

        FlapSceneContext.PlayerManager.Players[ i ].cachedTransform.position = sp.position;
        FlapSceneContext.PlayerManager.Players[ i ].cachedTransform.rotation = sp.rotation;

        ( FlapSceneContext.PlayerManager.Players[ i ] as FlapPlayer ).DisablePanicInTutorial();
      }
    }

    protected override void SpecificActionAfterCalibration()
    {
      // All players start flying with the action-button UI, but the button stays disabled until
      // the coroutine's callback enables it.
      FlapSceneContext.PlayerManager.ChangeAllPlayerState( FlapPlayer.EPlayerState.FLYING );
      FlapSceneContext.PlayerManager.UpdateAllClientStatesUI( UIClient.UIClientStates.ACTION_BUTTON );

      SetActionButtonEnable( false );
    }

    private IEnumerator InitialTutorialCoroutine()
    {
      yield return PlayControlAnimation( "GyroSide" );
      // Each wait length comes from FlapRules.
      yield return new WaitForPlatypusRealtime( FlapRules.Instance.MovementPracticeTime );

      yield return PlaySecundaryControlAnimation( "FlapJetpack", FlapRules.Instance.SecundaryControlHoldTime, () => 
      { 
        SetActionButtonEnable( true ); 
      } );

      yield return new WaitForPlatypusRealtime( FlapRules.Instance.ButtonPracticeTime );

      for( int i = 0; i < FlapSceneContext.PlayerManager.PlayerCount; i++ )
      {
        // A button-up message is raised for every player, so each one receives a release of the
        // action button before the practice round ends.
        KNEvents.Instance.Raise( new FlapButtonUpMessageEvent()
        {
          PlayerGuid = FlapSceneContext.PlayerManager.Players[ i ].Guid,
          Message = new ButtonUpMessage() { ButtonId = 1 } // the action button, the id FlapAI sends
        } );
      }

      for( int i = 0; i < FlapSceneContext.PlayerManager.PlayerCount; i++ )
      {
        ( FlapSceneContext.PlayerManager.Players[ i ] as FlapPlayer ).EnablePanicInTutorial();
      }

      FlapCameraController cameraController = FlapSceneContext.CameraController as FlapCameraController;
      cameraController.LoadTrackingCamera();

      // Cleared before PracticeRoundEndEvent, so anything reacting to that event already reads the
      // non-tutorial settings.
      FlapSceneContext.TutorialSettings = false;

      KNEvents.Instance.Raise( new PracticeRoundEndEvent() );
      yield return null;
    }
  }
}
