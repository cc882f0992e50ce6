/*
 * Destroys its own game object m_Lifespan seconds after Start, through a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Frantics.Flap
{
	public class FlapEffect : GalvoNor.BaseGameObject
	{
		[SerializeField]
		private float m_Lifespan;

		protected override void Start()
		{
			base.Start();
			StartCoroutine(DestroyAfterDelay());
		}

		private IEnumerator DestroyAfterDelay()
		{
			yield return new WaitForSeconds(m_Lifespan);
			Destroy(gameObject);
		}
	}
}
