/*
 * Asset of build-wide settings, read from Resources at Rules/RuntimeBuildSettings. It offers a
 * cached runtime copy and an uncached editor accessor.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LansaRex.Build
{
	[System.Serializable]
	[CreateAssetMenu(menuName = "Frantics/Runtime build settings")]
	public class RuntimeBuildSettings : ScriptableObject
	{
		public int AnalyticsVersion;
		public AnalyticsInfo AnalyticsInfo;

		public string[] BroadcastDiscoveryTitleIDs;

		public List<string> IncludedLanguages = new List<string>();

		public int BuildNumber;

		public string MainVersionNumber = "01.00";
		public string AppVersion = "1.0";

		public string SKU;

		public bool UsesPS4Trophies = true;

		public bool SharePlayEnabled = true;

		public bool IsDevelopment = true;

		private static RuntimeBuildSettings m_Instance = null;

		public static RuntimeBuildSettings RuntimeInstance
		{
			get
			{
				if (m_Instance == null)
				{
					// The asset is loaded and copied with Instantiate once, then cached, so
					// changes made through RuntimeInstance do not alter the asset.
					m_Instance = Instantiate(Resources.Load<RuntimeBuildSettings>("Rules/RuntimeBuildSettings"));
				}
				return m_Instance;
			}
		}

		public List<string> GetIncludedLanguages()
		{
			// Returns the live list, so callers that modify it change these settings.
			return this.IncludedLanguages;	
		}

		public bool IsJapanBuild()
		{
			// Exact, case-sensitive comparison with "JP". A null SKU gives false.
			return this.SKU == "JP";
		}

		public static RuntimeBuildSettings EditorInstance
		{
			// Returns the asset itself, uncached, on every access, unlike RuntimeInstance.
			get { return Resources.Load<RuntimeBuildSettings>("Rules/RuntimeBuildSettings"); }
		}

	}
}
