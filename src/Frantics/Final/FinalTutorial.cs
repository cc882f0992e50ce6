/*
 * Tutorial steps for the final scene: coroutines that play control and auction animations, and a
 * how-to-win step that plays a voice-over and shows a centred hint for the clip's length. In Awake
 * it disables itself unless the scene is configured as a tutorial. Otherwise it chooses between
 * the final-game and crown-auction variants from the injected game state's FinalMode.
 */
using GalvoNor.Audio;
using System.Collections;
using UnityEngine;

namespace Frantics.Final
{
    public class FinalTutorial : Frantics.Core.BaseTutorial, IFinalSceneContextInjector
    {
        public FinalSceneContext Final { get; set; }

        private bool m_PlayFinalGame = true;

        protected override void Awake()
        {
            base.Awake();
            this.Inject( this.gameObject );

            if( !SceneContext.Config.IsTutorial )
            {
                this.enabled = false;
                return;
            }

            // Read once in Awake, so later changes to FinalMode do not switch the variant.
            this.m_PlayFinalGame = ( this.Final.SpecificGameState.FinalMode == GameSelection.FinalGameMode.On );
        }

        protected override void SpecificActionAfterCalibration()
        {
            // After calibration players can move, but the action button is turned off.
            this.SetPlayersState( FinalPlayer.EPlayerState.FREE_MOVING );
            this.SetActionButtonEnable( false );
        }

        public IEnumerator MovementTutorial()
        {
            yield return this.PlayControlAnimation( "Movement", -1.0f );
        }

        public IEnumerator ActionButtonTutorial()
        {
            yield return this.PlaySecundaryControlAnimation( "Button", 2.0f );
        }

        public IEnumerator AuctionIntroTutorial()
        {
            string animationName = this.m_PlayFinalGame ? "AuctionIntro" : "AuctionIntroCrowns";

            yield return this.PlaySpecificAnimation( animationName, FinalRules.Instance.TutorialAuctionDuration );
        }


        public IEnumerator AuctionWinTutorial()
        {
            AudioList.Sounds audioToPlay = this.m_PlayFinalGame ? AudioList.Sounds.FINAL_INS_AUCTION_HOWTOWIN : AudioList.Sounds.AUCTION_INS_CROWN_HOWTOWIN;
            AudioClipHandle voiceOver = AudioHelper.PlayAudio( audioToPlay );

            // Falls back to 4 seconds when PlayAudio returns no handle, so the hint is still
            // shown.
            float clipTime = ( voiceOver != null ) ? voiceOver.ClipLength : 4.0f;
            string hintText = this.m_PlayFinalGame ? "FINAL_AUCTION_HOWTOWIN_DESC" : "AUCTION_CROWN_HOWTOWIN_DESC";
            string hintHeader = this.m_PlayFinalGame ? "FINAL_AUCTION_HOWTOWIN_HEADER" : "AUCTION_CROWN_HOWTOWIN_HEADER";

            // The hint lasts as long as the voice-over, and this step does not finish until the
            // ShowHint coroutine completes.
            yield return StartCoroutine( this.ShowHint( hintText, clipTime, UI.HintSetup.HintPosition.CENTER, AudioList.Sounds.NONE, hintHeader ) );
        }
    }
}
