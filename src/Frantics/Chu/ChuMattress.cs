/*
 * Raises a PlayerOnMattress event with the player's Guid when an object carrying ChuPlayer first
 * collides with this one.
 */
using GalvoNor;
using UnityEngine;

namespace Frantics.Chu
{
	public class ChuMattress : MonoBehaviour
	{
		private void OnCollisionEnter(Collision collision)
		{
			ChuPlayer player = collision.gameObject.GetComponent<ChuPlayer>();
			if (player != null)
			{
				KNEvents.Instance.Raise(new PlayerOnMattress
				{
					playerGUID = player.Guid
				});	
			}
		}
	}
	
	
}
