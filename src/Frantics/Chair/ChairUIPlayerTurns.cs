/*
 * Shows the player's remaining turns as text, rewritten every frame from Player.TurnsLeft.
 */
using LansaRex;
using TMPro;

namespace Frantics.Chair
{
	public class ChairUIPlayerTurns : GalvoNor.BaseGameObject
	{
		public ChairPlayer Player;
		private TextMeshProUGUI m_TextMesh;

		protected override void Start()
		{
			base.Start();
			m_TextMesh = GetComponent<TextMeshProUGUI>();
		}

		private void Update()
		{
			m_TextMesh.SetNapText("" + Player.TurnsLeft);
		}
	}
}
