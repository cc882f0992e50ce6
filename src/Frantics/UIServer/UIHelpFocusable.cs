/*
 * Turns UI selection of this object into a help step change on the parent UIHelp, and is ignored
 * while the help is hidden.
 */
using GalvoNor;
using UnityEngine;
using UnityEngine.EventSystems;
using Frantics.UIServer;

namespace Frantics.UIServer
{
	public class UIHelpFocusable : BaseGameObject, ISelectHandler
	{
		[SerializeField]
		int m_SelectedItem = 0;
		UIHelp m_help;
		protected override void Awake()
		{
			base.Awake();
			m_help = GetComponentInParent<UIHelp>();
		}

		public void OnSelect(BaseEventData eventData)
		{
			if( !m_help.IsHidden )
			{
				D.UILog("Help Item Selected: " + m_SelectedItem);
				// An index equal to the step count marks the close item.
				if( m_SelectedItem == m_help.DotPositions.Length )
				    m_help.HideSelf();
				else
					m_help.SetStep( m_SelectedItem ) ;
            }
		}
	}
}
