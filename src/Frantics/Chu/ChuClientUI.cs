/*
 * Runs the Chu controller UI as a state machine with four states. Each state shows its own panel
 * on enter and hides it on exit. In the button state, a press-and-hold fill bar grows toward the
 * synced PullDuration. The bar is reset whenever the button is pressed, released or left, and the
 * press sound handle is released whenever a press ends. The bomb icon, interactability and glow
 * follow the synced client state each frame.
 */
using Frantics.UI;
using Frantics.UIClient;
using GalvoNor;
using GalvoNor.Audio;
using UnityEngine;

namespace Frantics.Chu
{
	public class ChuClientUI : UIClientGameSpecific
	{
        #region Variables

        [Header("Button")]
        [SerializeField] private float m_ButtonOffsetY = -520;

		[SerializeField]
		private GameObject m_TumblingPanel;
		[SerializeField]
		private GameObject m_PulledChutePanel;
		[SerializeField]
		private GameObject m_DeadPanel;

		[SerializeField]
		private GameObject m_ButtonPanel;
		[SerializeField]
		private PressButton m_ButtonPrefab;

		private PressButton m_ButtonWidget;
		private ButtonFillController m_FillController;
		[SerializeField]
		private Sprite m_ButtonImage;
		[SerializeField]
		private GameObject m_BombIcon;
		private float m_ButtonHeldTimer;
		private bool b_ButtonHeld;

		private AudioClipHandle m_PressedAudioSource;
		#endregion

		protected override void Awake()
		{
			base.Awake();

			// Only the button state has an update callback; the other three just toggle panels.
			CreateState(ChuClientState.EClientUIState.BUTTON_STATE, OnUpdateButtonState, OnEnterButtonState, OnExitButtonState);
			CreateState(ChuClientState.EClientUIState.TUMBLING_STATE, null, OnEnterTumblingState, OnExitTumblingState);
			CreateState(ChuClientState.EClientUIState.PULLED_STATE, null, OnEnterPulledState, OnExitPulledState);
			CreateState(ChuClientState.EClientUIState.DEAD_STATE, null, OnEnterDeadState, OnExitDeadState);

			// Every panel starts hidden and is shown only by its state's enter callback.
			m_DeadPanel.SetActive(false);
			m_TumblingPanel.SetActive(false);
			m_PulledChutePanel.SetActive(false);
			m_ButtonPanel.SetActive(false);
			m_BombIcon.SetActive(false);

			// Passing false keeps the prefab's local layout under the panel, and only the Y anchor
			// is overridden afterwards.
			m_ButtonWidget = Instantiate(m_ButtonPrefab, m_ButtonPanel.transform, false);
			Vector2 position = m_ButtonWidget.GetComponent<RectTransform>().anchoredPosition;
			position.y = m_ButtonOffsetY;
			m_ButtonWidget.GetComponent<RectTransform>().anchoredPosition = position;
			m_ButtonWidget.SetTextureForButton(m_ButtonImage);
			m_FillController = m_ButtonWidget.gameObject.GetComponent<ButtonFillController>();
			m_FillController.SetFill(0f);

			KNEvents.Instance.AddListener<OnButtonPressedEvent>(OnButtonPressed);
			KNEvents.Instance.AddListener<OnButtonReleasedEvent>(OnButtonReleased);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			KNEvents.Instance.RemoveListener<OnButtonPressedEvent>(OnButtonPressed);
			KNEvents.Instance.RemoveListener<OnButtonReleasedEvent>(OnButtonReleased);
            GenericUI.ForceShowGyroIndicator = false;
        }

		private void OnButtonPressed(OnButtonPressedEvent e)
		{
			m_FillController.SetFill(0f); 
			m_ButtonHeldTimer = 0f;
			b_ButtonHeld = true;

            if (m_PressedAudioSource != null)
            {
                // Any previous press sound is released before a new one plays, so at most one
                // handle is held at a time.
                m_PressedAudioSource = AudioClipHandle.ReleaseHandle(m_PressedAudioSource);
            }
            m_PressedAudioSource = AudioHelper.PlayAudio(AudioList.Sounds.GEN_CLIENT_EVERYONEREADY);
        }

		private void OnButtonReleased(OnButtonReleasedEvent e)
		{
			m_FillController.SetFill(0f);
			m_ButtonHeldTimer = 0f;
			b_ButtonHeld = false;

            if (m_PressedAudioSource != null)
            {
                m_PressedAudioSource = AudioClipHandle.ReleaseHandle(m_PressedAudioSource);
            }
        }

		private void OnEnterTumblingState(GalvoNor.FSMState from)
		{
			m_TumblingPanel.SetActive(true);
			m_BombIcon.SetActive(((ChuClientState)m_ClientState).ShowBombIcon);
		}

		private void OnExitTumblingState(GalvoNor.FSMState to)
		{
			m_TumblingPanel.SetActive(false);
			m_BombIcon.SetActive(false);
		}

		private void OnEnterPulledState(GalvoNor.FSMState from)
		{
			m_PulledChutePanel.SetActive(true);
		}

		private void OnExitPulledState(GalvoNor.FSMState to)
		{
			m_PulledChutePanel.SetActive(false);
		}

		private void OnEnterDeadState(GalvoNor.FSMState from)
		{
			m_DeadPanel.SetActive(true);
		}

		private void OnExitDeadState(GalvoNor.FSMState to)
		{
			m_DeadPanel.SetActive(false);
		}

		private void OnEnterButtonState(GalvoNor.FSMState from)
		{
			m_FillController.SetFill(0f);
			m_ButtonHeldTimer = 0f;
			m_ButtonWidget.SetButtonInteractable(m_ClientState.ActionButtonInteractable);
			b_ButtonHeld = false;
			m_ButtonPanel.SetActive(true);
            // The gyro indicator is forced on only in this state; exit and OnDestroy both turn it
            // off.
            GenericUI.ForceShowGyroIndicator = true;
        }

		private void OnUpdateButtonState()
		{
			if (b_ButtonHeld && m_ClientState.ActionButtonInteractable)
			{
				if (!GenericUI.IsPaused)
				{
					// The timer stops while paused but the fill is still redrawn.
					m_ButtonHeldTimer += Time.deltaTime;
				}
				if (((ChuClientState)m_ClientState).PullDuration > 0.0f)
				{
					// Dividing by PullDuration minus 0.1 makes the bar fill early. With
					// PullDuration 1.0, 0.45 s held gives 0.5, and it reaches 1 at 0.9 s.
					m_FillController.SetFill(m_ButtonHeldTimer / (((ChuClientState)m_ClientState).PullDuration - 0.1f));
				}
				else
				{
					// A zero or negative PullDuration shows a full bar at once.
					m_FillController.SetFill(1f);
				}
			}
			else
			{
				m_FillController.SetFill(0f);
			}
			m_BombIcon.SetActive(((ChuClientState)m_ClientState).ShowBombIcon);
			m_ButtonWidget.SetButtonInteractable(m_ClientState.ActionButtonInteractable);
			// Vibrates for 500 and shows the glow whenever the button is interactable and
			// HasShownGlow is still false.
			if (m_ClientState.ActionButtonInteractable && !m_ButtonWidget.HasShownGlow)
			{
				Vibration.Vibrate(500);
				m_ButtonWidget.ShowGlow(true);
			}
		}

		private void OnExitButtonState(GalvoNor.FSMState to)
		{
			m_FillController.SetFill(0f);
			m_ButtonHeldTimer = 0f;
			b_ButtonHeld = false;
			m_ButtonPanel.SetActive(false);
			m_BombIcon.SetActive(false);
            GenericUI.ForceShowGyroIndicator = false;
            // Leaving the state releases the press sound, so it does not carry over into the
            // tumbling, pulled or dead panels.
            if (m_PressedAudioSource != null)
            {
                m_PressedAudioSource = AudioClipHandle.ReleaseHandle(m_PressedAudioSource);
            }
		}
	}
}
