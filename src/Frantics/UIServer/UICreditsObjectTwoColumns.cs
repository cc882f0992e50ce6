/*
 * Fills two text fields, one with the data column and one with data2, which is empty when its
 * column is missing.
 */
using TMPro;

using UnityEngine;
using GalvoNor;

namespace Frantics.UIServer
{
    public class UICreditsObjectTwoColumns : UICreditsObject
    {
        [SerializeField] private TextMeshProUGUI m_Text;
		[SerializeField] private TextMeshProUGUI m_Text2;

		public override void Init()
		{
			base.Init();

			m_Text.SetNapText(data);
			m_Text2.SetNapText(data2);
		}
	}
}
