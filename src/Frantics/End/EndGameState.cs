/*
 * Runs the end scene as a fixed timed sequence. When the level starts it enters the intro state,
 * and a coroutine moves the camera to the fox for its outro clip, then to the players while the
 * fox walks off. It then shows the localized winner message, makes the player manager celebrate
 * and starts confetti. After a further 13 seconds it shows a restart prompt and sets the flag that
 * lets Update restart the game on a key press, or restarts at once when the flow manager runs the
 * automatic AI flow.
 */
using UnityEngine;
using DG.Tweening;
using System.Linq;
using Frantics.Core;

namespace Frantics.End
{ 
    public class EndGameState : GameStateBase, IEndSceneContextInjector
    {
        public GameObject m_Fox;

        [SerializeField]
        private GameObject m_ConfettiShot;
        [SerializeField]
        private GameObject m_WinnerConfettiPlacement;

        public EndSceneContext EndSceneContext { get; set;}

        private Frantics.Particles.FranticsParticleSystem m_ParticleSystem;

        private bool m_CanRestart;

        protected override void Awake()
        {
            base.Awake();
            // Looks up the EndSceneContext among the parents; WinnerFlow reads its player manager
            // and needs it set.
            this.Inject(gameObject);
        }

        protected override void OnStartLevel()
        {
            base.OnStartLevel();
            ChangeState(EGenericGameStates.INTRO_TO_GAME);
            StartCoroutine(WinnerFlow());
        }

        //////////////////////////////////////////////
        /// GameState Flow

        private System.Collections.IEnumerator WinnerFlow()
        {

            // Camera on fox
            EndCameraController cam = (EndCameraController)SceneContext.CameraController;
            cam.FocusOnFox();

            StartCoroutine(SceneContext.Fox.FoxDramaController.PlayFoxClip("Outro"));

            // Waits while the fox outro plays; the clip coroutine runs on its own and is not
            // awaited.
            yield return new WaitForSeconds(10.12f);

            cam.FocusOnPlayers();

            // Moves the fox to x = 5 over 15 seconds; the half-second turn starts after one
            // second.
            m_Fox.transform.DOMoveX(5f, 15f);
            m_Fox.transform.DOLocalRotate(new Vector3(-180f, -180f, 180f), 0.5f, RotateMode.Fast).SetDelay(1f);
            AudioHelper.PlayAudio(AudioList.Sounds.END_CHEERING);

            yield return new WaitForSeconds(7.0f);

            // Tease winner
            var data = ScoringManager.Instance.GetEndGameWinners(EndSceneContext.PlayerManager.GetPlayerDataList());

            // Winners come back as ids, and each is mapped to its player data before the message
            // is built.
            string winnerMessage = ScoringManager.Instance.GetWonMessage(data.Select(x => this.EndSceneContext.PlayerManager.GetDataForPlayer(x)).ToList());
  
            var hint = new Frantics.UI.HintSetup
            {
                titleText = "END_Title".NapLocalized(),
                hintText = winnerMessage,
                hintPosition = Frantics.UI.HintSetup.HintPosition.TOP_CENTER,
                blurEnabled = false,
                stayOnScreenTime = -1.0f,
                ShouldLocalize = false
            };
            
            GalvoNor.KNEvents.Instance.Raise( new Frantics.UI.UIServerMessageWidget.ShowHintEvent() { m_setup = hint } );
            
            ((EndPlayerManager)EndSceneContext.PlayerManager).Celebrate();

            //Particle setup
            m_ParticleSystem = ParticleHelper.PlayParticleSystem(ParticleList.ParticleSystems.PRT_VOL_CONFETTI_A,
                               m_WinnerConfettiPlacement.transform.position, m_WinnerConfettiPlacement.transform.forward, -1.0f, true);

            // 13 seconds in all pass between the celebration and the restart prompt, so restart
            // becomes possible about 30.12 seconds after the level starts (10.12 + 7 + 13).
            yield return new WaitForSeconds(8.0f);

            yield return new WaitForSeconds(5f);

            //Press "x" to restart message
            var restartHint = new Frantics.UI.HintSetup
            {
                titleText = "END_RestartTitle".NapLocalized(),
                hintText = "END_PressToRestart".NapLocalized(),
                hintPosition = Frantics.UI.HintSetup.HintPosition.TOP_CENTER,
                blurEnabled = false,
                stayOnScreenTime = -1f,
                ShouldLocalize = false
            };
            GalvoNor.KNEvents.Instance.Raise(new Frantics.UI.UIServerMessageWidget.ShowHintEvent() { m_setup = restartHint});

            // From here Update accepts a restart; in the automatic AI flow a restart is requested
            // right away with true instead.
            m_CanRestart = true;
            if(FlowManager.Instance.AutoAIFlow)
            {
                FlowManager.Instance.RestartGame(true);
            }
            yield return null;
        }

        protected override void Update()
        {
           
            base.Update();

            if (Input.GetKeyDown(GalvoNor.PS4ControllerMap.BUTTON_X) || Input.GetKeyDown(KeyCode.Return))
            {
                if (m_CanRestart)
                {
                    // The flag is cleared before restarting, so a second press cannot request
                    // another restart.
                    m_CanRestart = false;
                    FlowManager.Instance.RestartGame(false);
                }
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Only set once WinnerFlow reaches the celebration; if the object is destroyed earlier
            // there is nothing to stop.
            if(m_ParticleSystem != null)
            {
                ParticleHelper.StopParticleSystem(m_ParticleSystem);
            }
        }
    }
}
