/*
 * Asset holding the display name, description, price and tutorial animation for each boost type.
 * Each getter searches the array for the first entry of the given type.
 */
using System.Linq;
using UnityEngine;

namespace Frantics.Boosts
{
	[CreateAssetMenu(menuName = "Scriptable objects/Boost info list")]
	public class BoostInfoList : ScriptableObject
	{
		[System.Serializable]
		public struct BoostInfo
		{
			public BoostType BoostType;
			public string DisplayName;
			public string Description;
			public int Price;
			public GameObject TutorialAnimation;
		}

		#region Private And Protected Members

		[SerializeField]
		public BoostInfo[] m_BoostInfos;

		#endregion

		public BoostInfo GetBoostInfo( BoostType boostType )
		{
			// A missing type returns a default BoostInfo, with null strings, price 0 and no
			// animation; the getters below use the same lookup and read one field from it.
			return m_BoostInfos.FirstOrDefault( x => x.BoostType == boostType );
		}

		public string GetBoostName( BoostType boostType )
		{
			return m_BoostInfos.FirstOrDefault(x => x.BoostType == boostType).DisplayName;
		}

		public string GetBoostDescription( BoostType boostType )
		{
			return m_BoostInfos.FirstOrDefault(x => x.BoostType == boostType).Description;
		}

		public int GetBoostPrice( BoostType boostType )
		{
			return m_BoostInfos.FirstOrDefault(x => x.BoostType == boostType).Price;
		}

		public GameObject GetBoostClientTutorialAnimation( BoostType boostType )
		{
			return m_BoostInfos.FirstOrDefault(x => x.BoostType == boostType).TutorialAnimation;
		}

	} // class
}
