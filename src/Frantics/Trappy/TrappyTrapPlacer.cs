/*
 * A per-player marker for the grid cell where a trap is being placed, tinted with the player's
 * avatar colour. Setting Position moves it to that cell's local x/z and keeps its height.
 * StartBlinking records the start time, shows the marker and destroys pickup coins in the cell
 * below it. Hide resets the time to 0 and hides the marker.
 */
using GalvoNor;
using UnityEngine;
using Frantics.PlayerComponents;
using Frantics.MiteMex;

namespace Frantics.Trappy
{
	public class TrappyTrapPlacer : BaseGameObject
	{
		private bool m_IsBlinking = false;
		private Vector2Int m_Position = new Vector2Int(0, 0);
		private ServerPlayer m_Player;
		private float m_BlinkStartTime = 0;

		private Renderer m_Renderer;

		public Vector2Int Position
		{
			get
			{
				return m_Position;
			}
			set
			{
				m_Position = value;
				cachedTransform.localPosition = new Vector3(m_Position.x, cachedTransform.localPosition.y, m_Position.y);
			}
		}

		public float BlinkStartTime
		{
			get
			{
				return m_BlinkStartTime;
			}
		}

		protected override void Awake()
		{
			base.Awake();
			m_Renderer = GetComponentInChildren<Renderer>();
		}

		public void StartBlinking()
		{
			m_BlinkStartTime = Time.time;
			gameObject.SetActive(true);

			// The ray starts at the cell centre, half a cell from the placer's origin corner, 5
			// units up, and runs 10 units down, so it covers 5 units either side of the placer's
			// height.
			Vector3 rayOrigin = cachedTransform.position + new Vector3(0.5f, 0.0f, 0.5f);
			// The mask limits hits to the PlayerTrigger layer; RaycastAll returns every hit along
			// the ray, not just the first.
			RaycastHit[] hit = Physics.RaycastAll(rayOrigin + Vector3.up * 5.0f, Vector3.down, 10, 1 << LayerMask.NameToLayer("PlayerTrigger"));
			
			for(int i = 0; i < hit.Length; i++)
			{
				PickupCoin coin = hit[i].transform.gameObject.GetComponent<PickupCoin>();

				if(coin != null)
				{
					coin.DestroyCoin();
				}
			}

			Debug.DrawLine(rayOrigin + Vector3.up, rayOrigin, hit.Length > 0 ? Color.blue : Color.yellow, 5.0f, false);
		}

		public void Hide()
		{
			// After Hide, BlinkStartTime reads 0.
			m_BlinkStartTime = 0;
			gameObject.SetActive(false);
		}

		public void SetPlayer(ServerPlayer player)
		{
			m_Player = player;

			Color playerColor = m_Player.PlayerData.AvatarColor;
			// Needs m_Renderer from Awake; a prefab instantiated active gets its Awake during
			// Instantiate, before this call.
			MaterialPropertyChanger.Instance.SetColor(m_Renderer, "_Color", playerColor);
		}
	}
}
