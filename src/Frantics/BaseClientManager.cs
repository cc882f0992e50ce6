/*
 * Client-side controller that links game events and network callbacks to the server connection and
 * the client UI. Awake builds the subclass's state object and registers event listeners that stay
 * until OnDestroy, while the disconnect callback is held only between OnEnable and OnDisable.
 * Incoming state packets go through UpdateState, which holds back UI updates after a disconnect
 * until a full state arrives. A disconnect shows the reconnect UI and starts a one-shot automatic
 * reconnect, which is re-armed when initial player data is received again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

using Frantics.Core;
using Frantics.UI;
using Frantics.UIClient;
using GalvoNor;

using Frantics;
using UnityDBG;
using Random = UnityEngine.Random;

namespace Frantics
{
	public abstract class BaseClientManager : GalvoNor.BaseGameObject, IClientSceneContextInjector
	{
		public class ClientDisconnected : KNBaseEvent
		{
		}

		public ClientSceneContext ClientSceneContext
		{
			get;
			set;
		}

		/// <summary>
		/// Called once in Awake; subclasses supply the concrete state type that UpdateState
		/// deserializes into.
		/// </summary>
		abstract protected BaseClientState InstantiateClientState();

		protected override void Awake()
		{
			base.Awake();

			m_ClientState = InstantiateClientState();

			// Context injection runs before any of the listeners below is registered.
			this.Inject( cachedGameObject );

			KNEvents.Instance.AddListener<PlayerChoiceEvent>( OnPlayerChoiceEvent );
			KNEvents.Instance.AddListener<UIClientGeneric.ClientSabotageTimerComplete>( OnSabotageTimerComplete );
			KNEvents.Instance.AddListener<OnCalibrationCompleteEvent>( OnCalibrationComplete );
			KNEvents.Instance.AddListener<OnServerPauseChangedEvent>( OnServerPausedChanged );
			KNEvents.Instance.AddListener<OnServerBackgroundStateChangedEvent>( OnServerBackgroundStateChanged );
			KNEvents.Instance.AddListener<LeaveAfterDisconnect>( OnLeaveAfterDisconnect );

			MyNetworkManager.Instance.OnInitialPlayerDataReceived += OnInitialPlayerDataReceived;
		}

		protected override void Start()
		{
			base.Start();

			// The gyro listener is added only for mini-games that use the gyro, while OnDestroy
			// removes it in every case.
			if( ClientSceneContext.MiniGame.UseGyro )
			{
				KNEvents.Instance.AddListener<GenericGyroEvents.GyroDataUpdated>( OnGyroUpdated );
			}
		}

		private void OnGyroUpdated( GenericGyroEvents.GyroDataUpdated e )
		{
			// Throttles gyro sends: with a minimum interval of 0.05, a send at 1.00 sets the next
			// valid time to 1.05, so an update at 1.03 is dropped and one at 1.06 goes out.
			if( Time.time > m_NextValidGyroSendTime )
			{
				ClientSceneContext.LevelNetworking.SendToServer( e.gyroAxis, NetworkSender.Channel.Unreliable );

				m_NextValidGyroSendTime = Time.time + FranticsSettings.FlowConfig.GyroMinSendInterval;
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();

			// Zero lets the first gyro update after enabling be sent at once.
			m_NextValidGyroSendTime = 0f;

			MyNetworkManager.Instance.OnClientDisconnected += OnDisconnected;
		}

		protected override void OnDisable()
		{
			base.OnDisable();

			// MaxValue makes the throttle check fail, so no gyro data is sent while disabled even
			// though the listener stays registered.
			m_NextValidGyroSendTime = float.MaxValue;

			MyNetworkManager.Instance.OnClientDisconnected -= OnDisconnected;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			MyNetworkManager.Instance.OnInitialPlayerDataReceived -= OnInitialPlayerDataReceived;

			KNEvents.Instance.RemoveListener<PlayerChoiceEvent>( OnPlayerChoiceEvent );
			KNEvents.Instance.RemoveListener<UIClientGeneric.ClientSabotageTimerComplete>( OnSabotageTimerComplete );
			KNEvents.Instance.RemoveListener<OnCalibrationCompleteEvent>( OnCalibrationComplete );
			KNEvents.Instance.RemoveListener<OnServerPauseChangedEvent>( OnServerPausedChanged );
			KNEvents.Instance.RemoveListener<OnServerBackgroundStateChangedEvent>( OnServerBackgroundStateChanged );
			KNEvents.Instance.RemoveListener<LeaveAfterDisconnect>( OnLeaveAfterDisconnect );
			KNEvents.Instance.RemoveListener<GenericGyroEvents.GyroDataUpdated>( OnGyroUpdated );
		}

		protected virtual void Update()
		{
			// Debug shortcuts in the editor or on non-mobile platforms: Shift+D forces a
			// disconnect with GameFullOrNotFound, and Shift+C forces a reconnect.
			if( Application.isEditor || Application.isMobilePlatform == false )
			{
				if( Input.GetKey( KeyCode.LeftShift ) && Input.GetKeyDown( KeyCode.D ) )
				{
					MyNetworkManager.Instance.ForceDisconnect( false, false, MyNetworkManager.DisconnectionReason.GameFullOrNotFound );
				}

				if( Input.GetKey( KeyCode.LeftShift ) && Input.GetKeyDown( KeyCode.C ) )
				{
					MyNetworkManager.Instance.ForceReconnect( false );
				}
			}
		}

		/// <summary>
		/// The reconnect UI and coroutine start only when the context and its UI exist; the
		/// initial-state reset and the ClientDisconnected event happen in every case.
		/// </summary>
		protected virtual void OnDisconnected( MyNetworkManager.DisconnectionReason reason )
		{
			// Sometimes Client Manager goes through OnDisconnect before inject
			if( ClientSceneContext != null )
			{
				if( ClientSceneContext.ClientUI != null )
				{
					ClientSceneContext.ClientUI.ChangeState( UIClientStates.RECONNECT );
					ClientSceneContext.ClientUI.SetConnectionOverlayVisible( true );

					// The handle is kept so OnLeaveAfterDisconnect can stop the pending reconnect.
					m_ReconnectCoroutine = Reconnect();
					StartCoroutine( m_ReconnectCoroutine );
				}
			}

			// Makes the next UpdateState wait for a full state before it touches the UI.
			m_HasReceivedInitialState = false;

			KNEvents.Instance.Raise( new ClientDisconnected() );
		}

		IEnumerator Reconnect()
		{
			// When Quit Client changes the anims too soon
			yield return new WaitForEndOfFrame();

			// Allows one automatic reconnect: m_TriedToReconnect stays true until
			// OnInitialPlayerDataReceived clears it, so a second disconnect before that gets no
			// automatic retry.
			if( m_TriedToReconnect == false && FranticsSettings.FlowConfig.AutoReconnectClient )
			{
				MyNetworkManager.Instance.ForceReconnect( false );
				m_TriedToReconnect = true;
			}
		}

		/// <summary>
		/// Initial player data marks a completed connection, so it re-arms the automatic reconnect
		/// and re-registers the level message handlers.
		/// </summary>
		protected virtual void OnInitialPlayerDataReceived( string guid )
		{
			m_TriedToReconnect = false;

			ClientSceneContext.LevelNetworking.ReregisterMessages();
		}

		protected void UpdateState( NetworkReader reader )
		{
			// The packet is deserialized into the same object even when the UI update below is
			// skipped, so m_ClientState can hold a delta the UI never saw.
			m_ClientState.Deserialize( reader );

			D.NetLog.Invoke( "Updating client state. UI State = " + m_ClientState.UIState + ". Has Received Initial State? " + m_HasReceivedInitialState + ". Is Full State? " + m_ClientState.IsFullState );

			// Example: after a disconnect, a delta packet only updates m_ClientState; the next
			// full packet sets the flag, and from then on deltas reach the UI too.
			if( m_HasReceivedInitialState == false && m_ClientState.IsFullState == false )
			{
				// Stop the UI from being changed in any way until we have received a full state (if we disconnected and then got a delta)
				return;
			}

			m_HasReceivedInitialState = true;

			// The choice buttons are refreshed only after the new state has been applied.
			ClientSceneContext.ClientUI.SetClientState( m_ClientState );

			ClientSceneContext.ClientUI.RefreshPlayerChoiceButtons();
		}


		protected virtual void OnPlayerChoiceEvent( PlayerChoiceEvent e )
		{
			// Only accepted choices are sent; the sabotage type is read from the UI when the
			// message is sent, not taken from the event.
			if( e.Accepted )
			{
				Vibration.Vibrate( 100, true );

				ClientSceneContext.LevelNetworking.SendToServer( new SabotagePlayerChoiceMessage
				{
					TargetPlayerGUID = e.TargetPlayerGuid,
					SabotageType = ClientSceneContext.ClientUI.CurrentSabotageType
				}, NetworkSender.Channel.Reliable );
			}
		}

		protected virtual void OnSabotageTimerComplete( UIClientGeneric.ClientSabotageTimerComplete e )
		{
			// An empty message on the reliable channel tells the server that the sabotage cooldown
			// has finished.
			ClientSceneContext.LevelNetworking.SendToServer( new SabotageCooldownCompleteMessage(), NetworkSender.Channel.Reliable );
		}

		protected virtual void OnCalibrationComplete( OnCalibrationCompleteEvent e )
		{
			ClientSceneContext.LevelNetworking.SendToServer( new GyroCalibrationCompleteMessage(), NetworkSender.Channel.Reliable );
		}

		protected virtual void OnServerPausedChanged( OnServerPauseChangedEvent e )
		{
			D.UILog.Invoke( "OnServerPauseChanged: " + e.Paused );

			// Requires ClientSceneContext and its ClientUI to be set, because neither is checked
			// here.
			ClientSceneContext.ClientUI.SetPauseOverlayVisiable( e.Paused );
		}

		protected virtual void OnServerBackgroundStateChanged( OnServerBackgroundStateChangedEvent e )
		{
			if( ClientSceneContext != null )
			{
				if( ClientSceneContext.ClientUI != null )
				{
					ClientSceneContext.ClientUI.SetServerBackgroundState( e.InBackground );
				}
			}
		}

		void OnLeaveAfterDisconnect( LeaveAfterDisconnect e )
		{
			// Stops a pending automatic reconnect, if there is one, and clears the handle either
			// way.
			if( m_ReconnectCoroutine != null )
			{
				StopCoroutine( m_ReconnectCoroutine );
			}

			m_ReconnectCoroutine = null;
		}

		protected BaseClientState m_ClientState;
		/// <summary>
		/// Set once an automatic reconnect has been issued and cleared by
		/// OnInitialPlayerDataReceived.
		/// </summary>
		private bool m_TriedToReconnect = false;
		private float m_NextValidGyroSendTime;
		private IEnumerator m_ReconnectCoroutine;
		/// <summary>
		/// False after a disconnect until a full state arrives; UpdateState uses it to decide
		/// whether to update the UI.
		/// </summary>
		private bool m_HasReceivedInitialState = false;
	}
}
