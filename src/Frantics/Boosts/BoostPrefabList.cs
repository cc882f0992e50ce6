/*
 * Asset that maps each boost type to a prefab and a voice-over sound, searched in order by type.
 */
using UnityEngine;

namespace Frantics.Boosts
{
	[CreateAssetMenu( menuName = "Scriptable objects/Boost prefab list" )]
	public class BoostPrefabList : ScriptableObject
	{
		[System.Serializable]
		public struct BoostPrefab
		{
			public BoostType id;
			public GameObject prefab;
			public AudioList.Sounds foxVO;
		}

		#region Private And Protected Members

		[SerializeField]
		BoostPrefab[] m_BoostPrefabs;

		#endregion
		
		public BoostPrefab GetBoostPrefab( BoostType boostId ) 
		{
			// The first entry with a matching id wins.
			for( int i = 0; i < m_BoostPrefabs.Length; ++i )
			{
				if( m_BoostPrefabs[i].id == boostId )
				{
					return m_BoostPrefabs[i];
				}
			}

			// When nothing matches, a default entry with a null prefab is returned.
			return new BoostPrefab();
		}
	}
}
