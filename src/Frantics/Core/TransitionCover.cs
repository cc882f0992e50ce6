/*
 * Provides a single scene-wide cover that hides scene changes. ShowCover enables the listed
 * objects and runs the start animation. HideCover runs the end animation and then disables those
 * objects. The flags m_IsCovered and m_IsHiding track these phases, so HideCoverDontWait refuses
 * to hide while already hiding or before the cover is shown. The static Instance is the last
 * TransitionCover to have run Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using GalvoNor;
using Frantics.UIServer;

namespace Frantics.Core {	
	public class TransitionCover : BaseGameObject {
		[SerializeField] UIServerInstructionView m_Instructions = null;
		[SerializeField] TransitionBasicAnimation m_TransitionAnimation = null;

		[SerializeField] GameObject[] m_ObjectsToDisable = null;

		static TransitionCover m_Cover = null;

		bool m_IsHiding = false;
		bool m_IsCovered = false;

		public bool IsTransitionCoverShowing { get { return m_IsCovered || m_IsHiding; } }

		public static TransitionCover Instance { get { return m_Cover; } }

		protected override void Awake() {
			base.Awake();

			m_Instructions.gameObject.SetActive( false);

			m_Cover = this;
		}

		[ContextMenu( "Start")]
		void ShowCoverTest() {
			StartCoroutine( ShowCover( false));
		}

		[ContextMenu( "End")]
		void HideCoverTest() {
			StartCoroutine( HideCover());
		}

		void SetObjectsEnabled( bool enabled) {
			for( int i = 0; i < m_ObjectsToDisable.Length; i++) {
				m_ObjectsToDisable[i].SetActive( enabled);
			}
		}

		// Overloaded version of instructions cover that checks if instructions should play.
		public IEnumerator ShowCover( MiniGame gameInfo, bool instructionsShownAtLeastOnce) {
			// The logo is hidden when the game has instructions. The instructions view is
			// activated either way, but it is filled in only when HasInstructions is true.
			yield return StartCoroutine( ShowCover(gameInfo.HasInstructions));

			if (gameInfo.HasInstructions) {
				m_Instructions.SetInstructions( gameInfo, instructionsShownAtLeastOnce);
			}

			m_Instructions.gameObject.SetActive( true);
			
			AudioHelper.ChangeMusic(gameInfo.MusicAudioID, 0);
			AudioHelper.ChangeAmbient(gameInfo.AmbientAudioID);

			yield return new WaitForSeconds( 0.5f);
		}

		public IEnumerator ShowCover( bool hideLogo) {
			// The flag is set before the animation runs, so IsTransitionCoverShowing is already
			// true while the cover is still animating in.
			m_IsCovered = true;

			SetObjectsEnabled( true);

			yield return StartCoroutine( m_TransitionAnimation.StartTransition( hideLogo));
		}

		public void ContinueFromPause() {
			m_Instructions.ContinueFromPause();
		}

		public void HideCoverDontWait() {
			if ( m_IsHiding || !m_IsCovered) {
				D.CoreWarning("Cover can't hide right now!");
				return;
			}

			StartCoroutine( HideCover());
		}

		IEnumerator HideCover() {
			D.CoreLog("Hiding cover");
			m_IsHiding = true;

			if ( !m_IsCovered) {
				D.CoreWarning("Cover not even visible, you guy!");
				m_IsHiding = false;
				yield break;
			}
			// Cleared before the end animation starts; m_IsHiding keeps IsTransitionCoverShowing
			// true until the cover is fully gone.
			m_IsCovered = false;

			m_Instructions.gameObject.SetActive( false);

			yield return StartCoroutine( m_TransitionAnimation.EndTransition());

			SetObjectsEnabled( false);

			m_IsHiding = false;
			D.CoreLog("Cover hidden!");
		}

		public UIServerInstructionView GetInstructionsView() {
			return m_Instructions;
		}
	}

}//END NAMESPACE
