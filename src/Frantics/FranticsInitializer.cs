/*
 * Sets up analytics once at startup through a self-creating singleton. Reading Instance with no
 * live instance makes a new GameObject, whose Awake records itself and starts the initialization
 * coroutine. The coroutine initializes WWSGAManager only when the build's analytics info exists
 * and is valid and the PS4 plugin permits sending; otherwise it just logs the skip.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LansaRex.Build;
using LansaRex.Cloud;
using Frantics.Core;
using Frantics.PELLERIXGameAnalytics;
using LansaRex.BelmeLix;
using LansaRex.PS4;
using UnityEngine;

namespace Frantics
{
	public class FranticsInitializer : MonoBehaviour {

		private static FranticsInitializer m_Instance = null;
		public static FranticsInitializer Instance
		{
			get
			{
				if (m_Instance == null)
				{
					m_Instance = new GameObject("FranticsInitializer").AddComponent<FranticsInitializer>();
				}
				return m_Instance;
			}
		}
		
		private WWSGAManager m_Analytics;

		private void Awake()
		{
			m_Instance = this;
			Initialize();
		}

		public void Initialize()
		{
			StartCoroutine(InternalIntializer());
		}

		private IEnumerator InternalIntializer()
		{
			bool canSend = PS4InfoPlugin.CanPS4SendAnalyticsData();
			if (RuntimeBuildSettings.RuntimeInstance.AnalyticsInfo != null && RuntimeBuildSettings.RuntimeInstance.AnalyticsInfo.IsValid && canSend)
			{
				m_Analytics = WWSGAManager.Instance;

				string guid = null;

				// Only clients pass their profile guid; elsewhere null is passed.
				if (NetworkTypeHandler.IsClient)
				{
					guid = LocalProfile.Instance.Guid;
				}

				string env = WWSGAHelper.Environment;
				
				// A new GUID with its dashes removed, leaving 32 hex digits, is stored as the
				// session id for this run.
				WWSGAHelper.UniqueSessionId = Guid.NewGuid().ToString().Replace("-", String.Empty);

				var languages = new List<string>();
				languages.AddRange(NapLoc.Instance.PreferredLocales);
				
				m_Analytics.Initialize(RuntimeBuildSettings.RuntimeInstance.AnalyticsInfo,
					guid,
					!FranticsSettings.FlowConfig.AutomatedClientTest,
					env,
					WWSGAHelper.UniqueSessionId,
					languages,
					Application.isEditor || Application.platform == RuntimePlatform.WindowsPlayer,
					RuntimeBuildSettings.RuntimeInstance.AnalyticsVersion);
				m_Analytics.SetupCallback();		

				D.CoreLog("***FranticsInitializer: Initialized Analytics! ***");
			}
			else
			{
				D.CoreLog("***FranticsInitializer: Skipping analytics! - Can send: " + canSend + " ***");
			}
			
			// All work above runs synchronously inside the StartCoroutine call; this single yield
			// just ends the routine.
			yield return null;
		}
	}
}
