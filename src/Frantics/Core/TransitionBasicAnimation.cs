/*
 * Plays a full-screen transition animation through its own camera. StartTransition switches the
 * camera and transition object on and fires the "Transition" trigger. It returns once the animator
 * reaches the cover state. EndTransition fires "EndTransition", waits for the end state, then
 * switches both off. The state names set in the inspector are hashed in Start, so both coroutines
 * depend on Start having run.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace Frantics.Core {
	public class TransitionBasicAnimation : GalvoNor.BaseGameObject {
		[SerializeField] Camera m_TransitionCamera = null;
		[SerializeField] GameObject m_TransitionObject = null;
		[SerializeField] Animator m_TransitionAnimator = null;

		[SerializeField] float m_TranisitionEndTime;
		[SerializeField] float m_TranisitionCoveredTime;

		[SerializeField] string m_CoverStateName;
		[SerializeField] string m_EndStateName;

		int m_CoverStateHash = 0;
		int m_IdleStateHash = 0;

		[SerializeField]
		GameObject m_Logo = null;

		[SerializeField]
		Renderer m_BackroundMeshRenderer = null;

		[SerializeField]
		Material m_BackgroundWithoutShadow = null;

		Material m_BackgroundWithShadow = null;

		protected override void Start() {
			base.Start();

			m_TransitionCamera.enabled = false;
			m_TransitionObject.SetActive( false);

			// The "Base Layer." prefix is needed because these hashes are compared with
			// fullPathHash, which includes the layer name.
			m_CoverStateHash = Animator.StringToHash( "Base Layer." + m_CoverStateName);
			m_IdleStateHash = Animator.StringToHash( "Base Layer." + m_EndStateName);

			// Keeps the renderer's starting material so that SetLogoEnabled(true) can restore it
			// after the shadowless material has been swapped in.
			this.m_BackgroundWithShadow = this.m_BackroundMeshRenderer.material;
		}

		void Reset() {
			m_TransitionCamera.enabled = false;
			m_TransitionObject.SetActive( false);

			SetLogoEnabled( true);
		}
			
		public IEnumerator StartTransition( bool hideLogo) {
			Reset();

			gameObject.SetActive( true);

			this.SetLogoEnabled( !hideLogo);

			m_TransitionCamera.enabled = true;
			m_TransitionObject.SetActive( true);

			m_TransitionAnimator.SetTrigger( "Transition");

			AudioHelper.PlayAudio(AudioList.Sounds.GEN_TURNPAGE01);

			// The wait also ends if the animator's object goes inactive, so a deactivated
			// transition does not leave the coroutine waiting.
			while ( m_TransitionAnimator.gameObject.activeInHierarchy && m_TransitionAnimator.GetCurrentAnimatorStateInfo( 0).fullPathHash != m_CoverStateHash) {
				yield return null;
			}

			yield return null;
		}

		private void SetLogoEnabled( bool enabled) {
			this.m_BackroundMeshRenderer.materials = new Material[] {enabled ? this.m_BackgroundWithShadow : this.m_BackgroundWithoutShadow};
			
			this.m_Logo.SetActive( enabled);
		}

		public IEnumerator EndTransition() {
			m_TransitionObject.SetActive( true);
			m_TransitionAnimator.SetTrigger( "EndTransition");
			yield return new WaitForSeconds( 0.25f);

			AudioHelper.PlayAudio(AudioList.Sounds.GEN_TURNPAGE02);

			while ( m_TransitionAnimator.enabled && m_TransitionAnimator.GetCurrentAnimatorStateInfo( 0).fullPathHash != m_IdleStateHash) {
				yield return null;
			}
			m_TransitionCamera.enabled = false;
			m_TransitionObject.SetActive( false);

			yield return null;
		}
	}
}
