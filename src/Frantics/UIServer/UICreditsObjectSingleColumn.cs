/*
 * Displays the line's first data column in a single text field.
 */
using TMPro;

using UnityEngine;

using GalvoNor;

namespace Frantics.UIServer
{
    public class UICreditsObjectSingleColumn : UICreditsObject
    {
        [SerializeField] private TextMeshProUGUI m_Text;

		public override void Init()
		{
			base.Init();

			m_Text.SetNapText(data);
		}
	}
}
