/*
 * Runs a paged help overlay where each step has a content and an image CanvasGroup, a dot marks
 * the current step, and step 0 hosts an intro video with its own looping music. Show pauses time,
 * fades in, takes window focus and selects the first step's focusable; selecting a step object
 * calls SetStep, whose coroutine cross-fades the dot and step groups. Update turns X, Enter and
 * Circle into selection changes or a close request. HideInternal unpauses and runs a fade-out that
 * restores the earlier selection, resets state through ForceHide and releases focus.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GalvoNor;
using GalvoNor.Audio;
using LansaRex;
using Frantics.Core;
using DG.Tweening;
using Frantics;
using Frantics.Cust;
using Frantics.PELLERIXGameAnalytics;
using UnityEngine.EventSystems;
using UnityEngine.Video;

namespace Frantics.UIServer
{
	public class UIHelp : SelectableNavigationBase, ICustSceneContextInjector
	{
		public CustSceneContext Cust { get; set; }
		
		public delegate void OnClosed();

		public float ShowHideTimeHelp = 0.1f;
		public float ShowHideTimeSteps = 0.1f;
			
		public CanvasGroup dot;
		public Transform[] DotPositions;

		public CanvasGroup[] StepsContents;
		public CanvasGroup[] StepsImages;

        public GameObject BackButton;

        [SerializeField]
        private CanvasGroup m_CanvasGroup;
		[SerializeField]
		private UIHelpFocusable[] m_SelectableSteps;
		[SerializeField]
		private LansaRex.Video.NNVideoPlayerController m_VideoPlayer;
		[SerializeField]
		private GameObject m_VideoPlayerImage;

        public OnClosed OnClosedEvent;

		public GameObject Header;
        private GameObject m_LastSelection;
		
        /// <summary>
        /// True whenever the panel is not shown. Show sets it false before selecting the first
        /// step, because UIHelpFocusable ignores selections while IsHidden is true.
        /// </summary>
        private bool m_Hidden = true;
		private bool m_bHasBeenShown;
		private int m_CurrentStep = 0;
		private int m_StepsNum;

		private const int	m_HotSpotStepIndex = 2;
		
		private AudioClipHandle		m_VideoAudio;
		private bool				m_VideoAudioStarted = false;
		/// <summary>
		/// Read right after Show pauses time, so it includes this panel's own pause; a higher level
		/// later means something else paused on top.
		/// </summary>
		private int					m_PausedLevelWhenShown = 0;
		
        public bool IsHidden { get { return m_Hidden; } }

		protected override void Awake()
		{
			base.Awake();
			this.Inject(gameObject);
			m_StepsNum = DotPositions.Length;
			m_Hidden = (m_CanvasGroup.alpha == 0.0f);
			
			m_HandleSelection = false;
			
			m_VideoAudio = AudioHelper.GetAudio(AudioList.Sounds.CUST_INTROVIDEO_MUSIC);
			m_VideoAudio.Loop = true;
			
			m_VideoPlayer.OnVideoPlaybackChanged += OnVideoPlaybackChanged;
			m_VideoPlayer.VideoPlayer.loopPointReached += OnVideoFinished;
			
			m_VideoPlayerImage.SetActive(false);
			
			KNEvents.Instance.AddListener<TimeManagerPausedLevelChanged>(OnTimeManagerPausedStateChanged);
		}

		private void OnVideoFinished(VideoPlayer source)
		{
			// Restarts the looping music from its beginning each time the video reaches its loop
			// point.
			m_VideoAudio.Stop();
			m_VideoAudio.Play();
		}
		
		private void OnVideoPlaybackChanged(LansaRex.Video.NNVideoPlayerController ctrl, bool playing)
		{
			// Ducks the regular music to 0 while the video plays and restores it to 1 when it
			// stops. The separate intro music is resumed if it was already started, otherwise it
			// is started once.
			UIOptions.Instance.SetMusicDuckedVolume(playing ? 0 : 1);
			m_VideoPlayer.SetAudioVolume(0, ServerPrefs.Instance.MusicVolume);
			D.UILog("Video playback changed: " + playing);
			if (playing)
			{
				m_VideoPlayerImage.SetActive(true);
				if (m_VideoAudioStarted)
				{
					m_VideoAudio.UnPause();
				}
				else
				{
					m_VideoAudio.Play();
					m_VideoAudioStarted = true;
				}
			}
			else
			{
				m_VideoAudio.Pause();
			}
		}

		private void OnTimeManagerPausedStateChanged(TimeManagerPausedLevelChanged e)
		{
			if (m_CurrentStep == 0 && isActiveAndEnabled && !m_Hidden)
			{
				// if the pause level is the same or lower than when this menu was opened, then allow the video to play
				if (e.PauseLevel <= m_PausedLevelWhenShown)
					m_VideoPlayer.SetBackgrounded(false);
				// otherwise background (pause) the video
				else
					m_VideoPlayer.SetBackgrounded(true);
			}
		}

		public Camera UICamera { set { m_Canvas.worldCamera = value; GetComponent<RectTransform>().StretchToFull(); } }
		public override bool IsVisible{ get {return base.IsVisible && !m_Hidden; } }

		public void Show()
		{
			TimeManager.Instance.SetPaused( true ) ;
			m_PausedLevelWhenShown = TimeManager.Instance.CurrentPauseLevel;
			
			Reset();
			m_CanvasGroup.alpha= 0;
			m_CanvasGroup.DOFade( 1,  ShowHideTimeHelp);
			m_Hidden = false;
			
			WindowFocusManager.Instance.PushFocus(this);
			m_LastSelection = EventSystem.current.currentSelectedGameObject;
			// Selecting the first step's focusable fires its OnSelect, which calls SetStep; step
			// moves in Update also work by changing the selection this way.
			EventSystem.current.SetSelectedGameObject( m_SelectableSteps[ 0 ].gameObject ) ;

			if( m_bHasBeenShown )
                WWSGAHelper.SendMenuScreen(this.GetType().ToString());
			
			m_HandleSelection = true;
		}

        public void HideInternal() 
		{
			TimeManager.Instance.SetPaused( false ) ;
            StartCoroutine(Hide());
            // OnClosedEvent fires right away, before the fade-out coroutine finishes.
            if (OnClosedEvent != null) OnClosedEvent();
		}

        IEnumerator Hide() 
		{
            D.UILog("Hide");
            
			// Alpha is set to 1 so the fade-out starts from fully visible, even if the show fade
			// was still running.
			m_CanvasGroup.alpha = 1;
			
			if( m_LastSelection != null )
			{
				EventSystem.current.SetSelectedGameObject( m_LastSelection ) ;
			}
            
			m_LastSelection = null;
			
			// m_Hidden stays false until this fade completes, so Update still reads input during
			// the fade-out.
			yield return m_CanvasGroup.DOFade(0, ShowHideTimeHelp).WaitForCompletion();
			m_Hidden = true;
			ForceHide();
			gameObject.SetActive(false);
			WindowFocusManager.Instance.PopFocus(this);
			m_LastSelected = null;
			m_HandleSelection = false;
			Cust.CustPlayerManager.UpdateNeededPlayersLimits();
        }

		public void ForceHide()
		{
			m_CanvasGroup.alpha = 0;
			m_Hidden = true;
			foreach (var item in StepsContents)
			{
				item.alpha = 0;
			}
			
			foreach (var item in StepsImages)
			{
				item.alpha = 0;
			}

			m_CurrentStep = 0;
			gameObject.SetActive(false);
			m_HandleSelection = false;	
		}
		
		void Reset()
		{
			foreach (var item in StepsContents)
			{
				item.alpha = 0;
			}
							
			foreach (var item in StepsImages)
			{
				item.alpha = 0;
			}
		}
		
		public override void DisableNavigation()
		{
			base.DisableNavigation();
			
			// Keeps the video backgrounded while navigation is disabled; EnableNavigation releases
			// it.
			m_VideoPlayer.SetBackgrounded(true);
		}
		
		public override void EnableNavigation()
		{
			base.EnableNavigation();
			
			m_VideoPlayer.SetBackgrounded(false);
		}

		public void SetStep(int step)
		{
			D.CoreLog("SetStep - step: " + step);
			StartCoroutine(SetStepCoroutine(step));
		}

		protected void Update()
		{
			if (m_Hidden)
				return;
			
			// X and Enter advance the help, or close it on the last step
			if (WindowFocusManager.GetKeyDownWithoutModifiers(cachedTransform, PS4ControllerMap.BUTTON_X) || 
				WindowFocusManager.GetKeyDown(cachedTransform, KeyCode.Return))
			{
				// if we are on the last step, hide the help
				if (m_CurrentStep == m_StepsNum - 1)
					HideSelf();
				// otherwise move to the next step
				else
					EventSystem.current.SetSelectedGameObject( m_SelectableSteps[ m_CurrentStep + 1 ].gameObject ) ;
			}
			
			// Circle moves back to the previous step
			if (WindowFocusManager.GetKeyDownWithoutModifiers(cachedTransform, PS4ControllerMap.BUTTON_CIRCLE) && m_CurrentStep > 0)
			{
				// Like the forward move, going back selects the neighbouring focusable instead of
				// calling SetStep directly.
				EventSystem.current.SetSelectedGameObject( m_SelectableSteps[ m_CurrentStep - 1 ].gameObject ) ;
			}
				
			// if we're on the hotspot step, the triangle button launches the hotspot menu
			if (m_CurrentStep == m_HotSpotStepIndex && WindowFocusManager.GetKeyDownWithoutModifiers(cachedTransform, PS4ControllerMap.BUTTON_TRIANGLE)
				|| WindowFocusManager.GetKeyDown(cachedTransform, KeyCode.H))
			{
				D.UILog("Starting hotspot from help");
				UIHotspotSetup.Instance.Show(true);
			}
		}

		public void NextStep()
		{
			SetStep(m_CurrentStep + 1);
		}

		public void PreviousStep()
		{
			SetStep(m_CurrentStep - 1);
		}

		IEnumerator SetStepCoroutine(int step)
		{
			// The dot tween is kept so the coroutine can wait for it, while the outgoing step's
			// content and image fade out in parallel over the same duration.
			Tweener dotFadeTween = dot.DOFade( 0, ShowHideTimeSteps ) ;
            StepsContents[m_CurrentStep].DOFade(0, ShowHideTimeSteps);
            StepsImages[m_CurrentStep].DOFade(0, ShowHideTimeSteps);
			
            // Non-negative steps wrap by modulo, so with 4 steps, step 5 becomes 1; negative steps
            // count back from the end, so -1 becomes 3.
            if (step >= 0)
                m_CurrentStep = step % m_StepsNum;

            if (step < 0)
                m_CurrentStep = m_StepsNum - Mathf.Abs(step) % m_StepsNum;

            yield return  dotFadeTween.WaitForCompletion();

            // The back button only shows from the second step onward.
            BackButton.SetActive((m_CurrentStep > 0)? true : false);

            dot.transform.position = DotPositions[m_CurrentStep].transform.position;

			dot.DOFade(1, ShowHideTimeSteps);
            StepsContents[m_CurrentStep].DOFade(1, ShowHideTimeSteps);
            StepsImages[m_CurrentStep].DOFade(1, ShowHideTimeSteps);
			
			// A requested step of 0 resumes the intro video. Any other step rewinds and stops it,
			// stops its music and clears the started flag, so the next playback starts the music
			// afresh.
			if (step == 0)
			{
				m_VideoPlayer.ResumeVideo();
			}
			else
			{
				m_VideoPlayer.ResetVideo();
				m_VideoPlayer.StopVideo();
				m_VideoAudio.Stop();
				m_VideoAudioStarted = false;
				m_VideoPlayerImage.SetActive(false);
			}
			
        }
		
		protected override void OnDestroy()
		{
			base.OnDestroy();
			
			// The value returned by ReleaseHandle replaces the stored handle.
			m_VideoAudio = AudioClipHandle.ReleaseHandle(m_VideoAudio);	
		}

        public void HideSelf()
        {
            Cust.CustServerUI.HideHelp();
        }
	}
}
