/*
 * Tracks whether the app has been paused by the operating system and broadcasts each change as an
 * AppRunningInBackgroundChanged event. Instance creates a persistent GameObject carrying the
 * component when none exists, and Awake lets a copy placed in the scene take the slot if it is
 * empty. Both pause and focus changes make the network manager check its client connections.
 */
using Frantics;
using Frantics.Core;
using Frantics.PELLERIXGameAnalytics;
using UnityEngine;
using UnityEngine.Networking;

namespace LansaRex
{
	public class AppRunningInBackground : GalvoNor.BaseGameObject
	{
		protected override void Awake()
		{
			base.Awake();

			if( instance == null )
			{
				instance = this;
			}
		}

		[ContextMenu( "Set In Background" )]
		private void SetInBackground()
		{
			GalvoNor.KNEvents.Instance.Raise( new AppRunningInBackgroundChanged
			{
				AppRunningInBackground = true
			} );
		}

		[ContextMenu( "Set In Foreground" )]
		private void SetInForeground()
		{
			GalvoNor.KNEvents.Instance.Raise( new AppRunningInBackgroundChanged
			{
				AppRunningInBackground = false
			} );
		}

		public static AppRunningInBackground Instance
		{
			get
			{
				if( instance == null )
				{
					GameObject managerGo = new GameObject( "AppRunningInBackground" );
					instance = managerGo.AddComponent<AppRunningInBackground>();
					DontDestroyOnLoad( managerGo );
				}

				return instance;
			}
		}

		public bool IsInBackground
		{
			get
			{
				return m_AppRunningInBackground;
			}
		}

		private void OnApplicationFocus( bool hasFocus )
		{
			MyNetworkManager.Instance.CheckClientConnections();
		}

		private void OnApplicationPause( bool isPaused )
		{
			// The state is recorded before the event is raised and the analytics notice is sent.
			m_AppRunningInBackground = isPaused;

			GalvoNor.KNEvents.Instance.Raise( new AppRunningInBackgroundChanged
			{
				AppRunningInBackground = m_AppRunningInBackground
			} );

			WWSGAHelper.SendDeviceBackgrounded( m_AppRunningInBackground );

			MyNetworkManager.Instance.CheckClientConnections();
		}

		private static AppRunningInBackground instance = null;

		private bool m_AppRunningInBackground = false;
	}
}
