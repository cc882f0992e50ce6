/*
 * Scene singleton that answers boost lookups by type by forwarding them to three assigned assets
 * for prefabs, display info and icons. The first instance to wake becomes Instance, and any later
 * one destroys its own GameObject.
 */
using UnityEngine;

namespace Frantics.Boosts
{
	public class BoostItemFactory : GalvoNor.BaseGameObject
	{
		#region Public And Protected Members

		public static BoostItemFactory Instance
		{
			get
			{
				return s_Instance;
			}
		}

		protected override void Awake()
		{
			base.Awake();

			// A duplicate destroys itself and returns before it can replace the existing instance.
			if( s_Instance != null )
			{
				D.CoreWarning.Invoke( "Manager already exists... Deleting..." );
				GameObject.Destroy( gameObject );
				return;
			}

			s_Instance = this;
		}

		public GameObject GetBoostPrefab( BoostType itemType )
		{
			D.CoreLog.Invoke( "Get boost of type '" + itemType + "'. Boost Prefab List = " + ( ( m_BoostItemPrefabs != null ) ? m_BoostItemPrefabs.name : "NULL" ), m_BoostItemPrefabs );
			// An unknown type gets the prefab list's default entry, so the result is null.
			GameObject itemPrefab = m_BoostItemPrefabs.GetBoostPrefab( itemType ).prefab;
			return itemPrefab;
		}

		public BoostInfoList.BoostInfo GetBoostInfo( BoostType itemType )
		{
			return m_BoostItemInfos.GetBoostInfo( itemType );
		}

		public Sprite GetBoostSprite( BoostType itemType )
		{
			return m_BoostItemIconInfos.GetBoostSprite( itemType );
		}

		[SerializeField]
		BoostPrefabList m_BoostItemPrefabs;
		[SerializeField]
		BoostInfoList m_BoostItemInfos;
		[SerializeField]
		BoostInfoIconList m_BoostItemIconInfos;

		#endregion

		#region Private And Protected Members

		static BoostItemFactory s_Instance = null;

		#endregion
	}
}
