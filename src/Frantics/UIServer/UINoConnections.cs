/*
 * Shows a pause panel when the last player disconnects and hides it when any player joins.
 * m_ShouldShow records the wanted state, and Update reconciles it with CanBeShown each frame. A
 * show blocked by options, a transition cover, a restart, the customization scene or credits
 * therefore happens once those clear. Show and Hide pause and unpause time and audio only when the
 * panel's active state actually changes.
 */
using System;
using System.Collections.Generic;
using GalvoNor;
using Frantics.Core;

namespace Frantics.UIServer
{
	public class UINoConnections : BaseGameObject
	{
		private static UINoConnections m_Instance = null;
		public static UINoConnections Instance { get { return m_Instance; } }

		[UnityEngine.SerializeField]
		UnityEngine.GameObject m_Panel;
		
		bool						m_ShouldShow = false;
		
		public bool CanBeShown
		{
			get 
			{
				if( UIOptions.Instance != null && UIOptions.Instance.DisableOption )
					return false;
				if( TransitionCover.Instance != null && TransitionCover.Instance.IsTransitionCoverShowing )
					return false;
				if( FlowManager.Instance == null || FlowManager.Instance.RestartInProgress || FlowManager.Instance.GetActiveGame().levelName == EssentialSceneNames.SCENE_CUSTOMIZATION ) // don't show while restarting or ending game
					return false;

				if (UICredits.Instance != null && UICredits.Instance.IsVisible)
					return false;
				return true;
			}
		}
		
		protected override void Awake()
		{
			base.Awake();
			// A second instance destroys its own game object.
			if( m_Instance == null )
				m_Instance = this;
			else
				UnityEngine.Object.Destroy(cachedGameObject);
		}
		
		protected override void Start()
		{
			base.Start();
			
			MyNetworkManager.Instance.OnPlayerAdded += PlayerAdded;
			MyNetworkManager.Instance.OnPlayerDisconnected += PlayerDisconnected;
			
			Hide();
		}
		
		[UnityEngine.ContextMenu("Show")] 
		public void Show()
		{
			if( CanBeShown)
			{			
				if( !m_Panel.activeSelf)
				{
					TimeManager.Instance.SetPaused( true ) ;
					TimeManager.Instance.SetAudioPaused( true ) ;
					m_Panel.SetActive(true);
				}
			}
		}
		
		[UnityEngine.ContextMenu("Hide")] 
		public void Hide()
		{
			if( m_Panel.activeSelf)
			{
				TimeManager.Instance.SetPaused( false ) ;
				TimeManager.Instance.SetAudioPaused( false );
				m_Panel.SetActive(false);
			}
		}
		
		void PlayerAdded(string guid)
		{
			m_ShouldShow = false;
			Hide();
		}
		
		protected virtual void PlayerDisconnected(string guid)
		{
			List<PlayerData> players = new List<PlayerData>( MyNetworkManager.Instance.GetPlayers() );
			// The departing player is removed from a copy, so the count reflects the remaining
			// players whether or not the manager still lists that player.
			players.RemoveAll( p=>p.Guid == guid );
			if( players.Count == 0 )
			{
				m_ShouldShow = true;
				Show();
			}
		}
		
		
		void Update()
		{
			if( m_Panel.activeSelf)
			{
				
				// Hides when players have returned or when another screen now blocks the panel.
				if( !m_ShouldShow || !CanBeShown )
					Hide();
			}
			else if (!m_Panel.activeSelf && m_ShouldShow)
			{
				Show();
			}
		}		
	}
}
