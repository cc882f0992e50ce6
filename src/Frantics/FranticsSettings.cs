/*
 * Gives static access to the flow configuration: the first read loads the Rules/Frantics asset
 * from Resources and keeps an instantiated copy, so changes made at runtime land on the copy.
 */
using System;
using UnityEngine;

namespace Frantics
{
	[Serializable]
	[CreateAssetMenu(menuName = "Frantics/Settings")]
	public class FranticsSettings : ScriptableObject 
	{
		[SerializeField]
		private FlowConfig m_FlowConfig;

		private static FranticsSettings m_Instance = null;
		private static FranticsSettings Instance
		{
			get
			{
				if (m_Instance == null)
				{
					m_Instance = Instantiate(Resources.Load<FranticsSettings>("Rules/Frantics"));
				}
				
				return m_Instance;
			}
		}

		public static FlowConfig FlowConfig {
			get
			{
				return Instance.m_FlowConfig;
			}
		}
	}
}
