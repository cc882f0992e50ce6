/*
 * Forces every LODGroup found under this object at Awake to one fixed level, once, on the first
 * frame the object sits farther from the world origin than the threshold; the forced level is
 * never released.
 */
using GalvoNor;
using UnityEngine;

namespace Frantics
{
	public class ForceLODGroup : BaseGameObject
	{
		[SerializeField]
		private bool m_SetGroupByDistanceToCenter;
		[SerializeField]
		private float m_DistanceToCenterThreshold;
		[SerializeField]
		private bool m_IgnoreY;
		[SerializeField]
		private int m_LODIndex;

		private LODGroup[] m_LODGroups;

		private bool m_DidForceLODGroups;
		
		protected override void Awake()
		{
			base.Awake();

			m_LODGroups = cachedGameObject.GetComponentsInChildren<LODGroup>();
		}

		private void Update()
		{
			var position = cachedTransform.position;
			if (m_IgnoreY)
			{
				position.y = 0;
			}

			// The threshold is compared with the squared distance: a threshold of 100 trips beyond
			// 10 units.
			if (m_SetGroupByDistanceToCenter && position.sqrMagnitude > m_DistanceToCenterThreshold)
			{
				SetLODGroupsIndex(m_LODIndex);	
			}
		}

		private void SetLODGroupsIndex(int index)
		{
			if (m_DidForceLODGroups)
			{
				return;
			}
			m_DidForceLODGroups = true;
			for (int i = 0; i < m_LODGroups.Length; i++)
			{
				m_LODGroups[i].ForceLOD(index);
			}
		}
	}
}
