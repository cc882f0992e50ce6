/*
 * Asset that maps boost types to their icon sprites.
 */
using System.Linq;
using UnityEngine;

namespace Frantics.Boosts
{
	[CreateAssetMenu( menuName = "Scriptable objects/Boost info icon list" )]
	public class BoostInfoIconList : ScriptableObject
	{
		[System.Serializable]
		public struct BoostIconInfo
		{
			public BoostType BoostType;
			public Sprite Sprite;
		}

		#region Private And Protected Members

		[SerializeField]
		public BoostIconInfo[] m_BoostIconInfos;

		#endregion

		public Sprite GetBoostSprite( BoostType boostType )
		{
			// FirstOrDefault on a struct array returns a default entry when no type matches, which
			// gives a null sprite; if a type appears twice, the first entry wins.
			return m_BoostIconInfos.FirstOrDefault( x => x.BoostType == boostType ).Sprite;
		}
	} // class
}
