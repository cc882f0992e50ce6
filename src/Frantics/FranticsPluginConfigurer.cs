/*
 * Configures shared plugins when the scene starts. In Awake it picks the server or client bundle
 * folders under StreamingAssets from the network type, loads localization and sprite atlas
 * bundles, records the font bundle path and applies localization debug flags. Off mobile it turns
 * on DOTween safe mode. On Android, Start hooks network events so the wifi lock is taken once
 * initial player data arrives and released on disconnect.
 */
using System.IO;
using DG.Tweening;
using Frantics.Core;
using GalvoNor;
using LansaRex.Android;
using LansaRex.BelmeLix;
using UnityEngine;

namespace Frantics
{
	public class FranticsPluginConfigurer : BaseGameObject 
	{
		private AndroidNetworkBinder m_AndroidNetBinder; // Used to lock the wifi connection on Android

		protected override void Awake() 
		{
			base.Awake();
			bool isServer = !NetworkTypeHandler.IsClient;
			// For example, a server reads StreamingAssets/Bundles/ImageServer.
			var pathToBundles = Path.Combine(Application.streamingAssetsPath, isServer ? "Bundles/ImageServer" : "Bundles/ImageClient"); 
			NapLoc.Instance.LoadAssetBundles(pathToBundles);
			NapLoc.Instance.DebugMode = FranticsSettings.FlowConfig.LocalizationDebug;
			NapLoc.Instance.DebugLongTextMode = FranticsSettings.FlowConfig.LocalizationLongTextDebug;
			
			if(!Application.isMobilePlatform)
			{
				DOTween.useSafeMode = true;
			}

			AtlasLoader.Instance.LoadSpriteAtlasFromBundle(Path.Combine(Application.streamingAssetsPath, isServer ? "Bundles/SpriteAtlasServer" : "Bundles/SpriteAtlasClient"));
			
			FontManager.AssetBundlePath = Path.Combine(Application.streamingAssetsPath, isServer ? "Bundles/FontAtlasServer" : "Bundles/FontAtlasClient");
		}

		protected override void Start()
		{
			base.Start();
			if (Application.platform == RuntimePlatform.Android)
			{
				MyNetworkManager.Instance.OnClientDisconnected += OnAndroidDisconnected;
				MyNetworkManager.Instance.OnInitialPlayerDataReceived += OnAndroidConnected;
				// This may find no binder; both handlers check for null and then do nothing.
				m_AndroidNetBinder = FindObjectOfType<AndroidNetworkBinder>();
			}
		}

		private void OnAndroidDisconnected(MyNetworkManager.DisconnectionReason reason)
		{
			if(m_AndroidNetBinder != null)
			{
				D.NetLog("Unlocking WIFI");
				m_AndroidNetBinder.SetWifiLock(false);
			}
		}

		private void OnAndroidConnected(string guid)
		{
			if(m_AndroidNetBinder != null)
			{
				D.NetLog("Locking WIFI to enabled");
				m_AndroidNetBinder.SetWifiLock(true);
			}
		}
	}
}
