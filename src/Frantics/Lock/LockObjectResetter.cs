/*
 * Restores a set of scene objects for each round by cloning them. The listed originals stay hidden
 * as templates, and only one is copied and shown at a time. On each round reset the live copy is
 * destroyed and the next template in the list is copied, wrapping around.
 */
using GalvoNor;
using System.Collections.Generic;
using UnityEngine;

namespace Frantics.Lock
{
	public class LockObjectResetter : BaseGameObject, ILockSceneContextInjector
	{
		[SerializeField]
		private List<GameObject> m_ResetObjects = new List<GameObject>();

		private List<GameObject> m_ObjectCopies = new List<GameObject>();

		private int nextPoolToReset;

        public LockSceneContext LockSceneContext { get; set; }

		protected override void Awake()
		{
			base.Awake();
            this.Inject(gameObject);
            KNEvents.Instance.AddListener<Lock_RoundReset>(OnRoundReset);
			CreateCopies();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			// Unsubscribing here stops the event system from calling into a destroyed resetter.
			KNEvents.Instance.RemoveListener<Lock_RoundReset>(OnRoundReset);
		}

		private void CreateCopies()
		{
			
			// Hide every reset pool and copy only the one that is next to reset
			m_ObjectCopies.Clear();
			for (int i = 0; i < m_ResetObjects.Count; ++i)
			{
				m_ResetObjects[i].SetActive(false);
				if (i == nextPoolToReset) {
					// The copy shares the original's parent, and it starts from the untouched
					// template each time.
					GameObject copy = Instantiate(m_ResetObjects[i], m_ResetObjects[i].transform.parent);
					copy.name = m_ResetObjects[i].name + "_Copy";
					copy.SetActive(true);
					m_ObjectCopies.Add(copy);
				}
				
			}
		}

		private void OnRoundReset(Lock_RoundReset e)
		{
			for (int i = 0; i < m_ObjectCopies.Count; ++i)
			{
				// Unity's null check also skips copies already destroyed elsewhere.
				if (m_ObjectCopies[i] != null)
				{
					Destroy(m_ObjectCopies[i]);
				}
			}
			m_ObjectCopies.Clear();

            // With three entries the index runs 0, 1, 2, 0. At least one entry is needed, because
            // a modulo by zero throws.
            nextPoolToReset = (nextPoolToReset + 1) % m_ResetObjects.Count;

			CreateCopies();
		}
	}
}
