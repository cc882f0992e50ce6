/*
 * Base component for one credits line prefab. UICredits.LoadPage copies the tab-separated columns
 * into data, data2, width and height, then calls Init, which subclasses override to display those
 * values.
 */
using TMPro;

using UnityEngine;

using GalvoNor;

namespace Frantics.UIServer
{
	public class UICreditsObjectData
	{
		public string type {get; set;} //the type of this UI credit object, this is to facilitate center, left column, right column etc
		public string data {get; set;}
		public string data2 {get; set;}
		public float width {get; set;}
		public float height {get; set;}
	}

	public class UICreditsObject : BaseGameObject
	{
		[SerializeField] protected string m_Type;
		[SerializeField] protected string m_Data;
		[SerializeField] protected string m_Data2;
		[SerializeField] protected float m_Width;
		[SerializeField] protected float m_Height;

		public string type { get { return m_Type;} set { m_Type = value;}}
		public string data { get { return m_Data;} set { m_Data = value;}}
		public string data2 { get { return m_Data2;} set { m_Data2 = value;}}
		public float width { get { return m_Width;} set { m_Width = value;}}
		public float height { get { return m_Height;} set { m_Height = value;}}

		/// <summary>
		/// Does nothing in the base class; it runs after all four values are set.
		/// </summary>
		public virtual void Init()
		{
		}
	}
}
