/*
 * Final screen of the customisation flow. It only exposes the layout flags that the screen manager
 * reads, and it toggles its GameObject when enabled.
 */
using Frantics.Core;
using Frantics.UIClient;
using UnityEngine;

namespace Frantics.Cust
{
	public class CustFinishScreen : MonoBehaviour, ICustClientScreen
	{
		#region Properties

		[SerializeField]
		private bool m_IsNavigatable;
		
		[SerializeField]
		private bool m_ShowAvatarWidget;

		[SerializeField]
		private RectTransform m_WidgetPosition;

		public int ScreenIdx { get; set; }
		public CustScreenManager ScreenManager { get; set; }

		public bool IsNavigatable { get { return m_IsNavigatable; } }
		public bool ShowAvatarWidget { get { return m_ShowAvatarWidget; } }
		public RectTransform WidgetPosition { get { return m_WidgetPosition; } }
#endregion

#region Unity Functions

		private void OnEnable()
		{

		}
		
		private void OnDisable()
		{

		}
		#endregion

		/// <summary>
		/// Unlike the other screens, enabling this one leaves the avatar widget unchanged.
		/// </summary>
		public void EnableScreen(bool enable)
		{
			this.gameObject.SetActive(enable);
		}
	}
}
