/*
 * Shows one slide of an end-of-first-time help panel, picked by index, while pausing time and
 * fading the panel in, and closes it on X, Enter or a skip event. Close requests go through
 * Cust.CustServerUI.HideFirstTimeEnd. HideExternal starts the fade-out coroutine, which
 * deactivates the object, releases window focus, clears the help flag and updates player limits.
 * m_Hiding blocks new close requests while that fade runs.
 */
using GalvoNor;
using LansaRex;
using Frantics;
using Frantics.Cust;
using Frantics.Core;
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;

namespace Frantics.UIServer
{
	public class UIFirstTimeEnd : SelectableNavigationBase, ICustSceneContextInjector
	{
		public CustSceneContext Cust { get; set; }

		[SerializeField]
		private CanvasGroup m_CanvasGroup;
		[SerializeField]
		private CanvasGroup[] m_StepsContents;
		[SerializeField]
		private CanvasGroup[] m_StepsImages;
		[SerializeField]
		private float       m_FadeDuration = 0.1f;

		/// <summary>
		/// True from HideExternal until the fade-out coroutine ends; while it is set, or while
		/// alpha is 0, both input paths ignore presses.
		/// </summary>
		private bool m_Hiding;

		protected override void Awake()
		{
			base.Awake ();
			this.Inject(gameObject);
			KNEvents.Instance.AddListener<SkipMessageEvent>(OnSkipButtonPressed);
		}

		private void OnSkipButtonPressed(SkipMessageEvent e)
		{
			//if the help is visible and the skip button is pressed, hide the help.
			if(m_CanvasGroup.alpha == 0 || m_Hiding) return;
			this.Cust.CustServerUI.HideFirstTimeEnd();
		}

		protected void Update()
		{
			if (m_CanvasGroup.alpha == 0 || m_Hiding) return;

			if (WindowFocusManager.GetKeyDownWithoutModifiers(cachedTransform, PS4ControllerMap.BUTTON_X) ||
				WindowFocusManager.GetKeyDown(cachedTransform, KeyCode.Return))
				this.Cust.CustServerUI.HideFirstTimeEnd();			
		}

		public bool ShowSlide(int idx)
		{
			// The index must be valid for both arrays, so with 3 contents and 2 images, index 2 is
			// rejected.
			if(idx < 0 || idx >= m_StepsContents.Length || idx >= m_StepsImages.Length)
			{
				D.CoreError("ShowSlide - idx "+ idx + " not valid!");
				return false;
			}

			for(int i = 0; i < m_StepsContents.Length; i++)
				m_StepsContents[i].alpha = (idx == i) ? 1 : 0;
			
			for(int i = 0; i < m_StepsImages.Length; i++)
				m_StepsImages[i].alpha = (idx == i) ? 1 : 0;

			TimeManager.Instance.SetPaused(true);
			// Alpha is forced to 0 first so the fade always starts from invisible, even if an
			// earlier fade left it partly visible.
			m_CanvasGroup.alpha = 0;
			m_CanvasGroup.DOFade(1, m_FadeDuration);
			WindowFocusManager.Instance.PushFocus(this);
			m_HandleSelection = true;
			m_Hiding = false;
			
			return true;
		}

		public void HideExternal()
		{
			m_Hiding = true;
			TimeManager.Instance.SetPaused(false);
			StartCoroutine(Hide());
		}

		IEnumerator Hide() 
		{
			D.CoreLog("Hide");		
			yield return m_CanvasGroup.DOFade(0, m_FadeDuration).WaitForCompletion();

			gameObject.SetActive(false);
			WindowFocusManager.Instance.PopFocus(this);
			m_LastSelected = null;
			m_HandleSelection = false;
			m_Hiding = false;
			
			((CustGameState)Cust.GameState).ShowingHelpUI=false;
			Cust.CustPlayerManager.UpdateNeededPlayersLimits();
		}
	}
}
