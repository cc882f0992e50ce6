/*
 * Fills the name and password labels from the network manager's hotspot Wi-Fi info when the object
 * starts.
 */
using Frantics.Core;
using GalvoNor;
using TMPro;
using UnityEngine;

namespace LansaRex
{
	public class UINetworkInfo : BaseGameObject
	{
		[SerializeField]
		private TMP_Text					m_NameText;
		[SerializeField]
		private TMP_Text					m_PasswordText;
		
		protected override void Start()
		{
			base.Start();

			UpdateInfo( MyNetworkManager.Instance.CurrentIpAddress, MyNetworkManager.Instance.HotspotInfo) ;
		}

		public void UpdateInfo( string ip, HotspotPS4Plugin.WifiInfo wifiInfo ) 
		{
			bool hasWifiInfo = !string.IsNullOrEmpty( wifiInfo.WifiName );
			// The labels are left untouched when the Wi-Fi name is empty, and either label may be
			// unassigned.
			if( hasWifiInfo)
			{
				if( m_NameText )
				{
					m_NameText.SetNapText( wifiInfo.WifiName ) ;
				}

				if( m_PasswordText)
				{
	               m_PasswordText.SetNapText( wifiInfo.WifiPassword ) ;
				}
			}
		}
	}
}
