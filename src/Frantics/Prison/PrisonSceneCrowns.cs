/*
 * Spawns two crowns at two set positions, each with a puff effect, when a ShowSceneCrowns event is
 * raised, and later hides them with puffs when HideSceneCrowns arrives. Listeners are added in
 * Start, so events raised before then are not seen. Spawned crowns are kept in a list that the
 * hide step walks.
 */
using UnityEngine;
using GalvoNor;
using System.Collections.Generic;

namespace Frantics.Prison
{
	public class PrisonSceneCrowns : BaseGameObject
	{
		public class ShowSceneCrowns : KNBaseEvent {}
		public class HideSceneCrowns : KNBaseEvent {}

		[HeaderAttribute("Prefabs")]
		[SerializeField] private GameObject m_CrownPrefab;
		[SerializeField] private GameObject m_PoofParticlePrefab;

		[SerializeField]
		[HeaderAttribute("Positions")]
		private Transform m_CrownPos1, m_CrownPos2;

		private List<GameObject> m_SpawnedCrowns = new List<GameObject>();
		/// <summary>
		/// Set by the first hide event so that later hide events schedule nothing more; nothing
		/// here resets it.
		/// </summary>
		private bool b_TriggerOnce;

		protected override void Start()
		{
			base.Start();

			KNEvents.Instance.AddListener<ShowSceneCrowns>(OnShowSceneCrowns);
			KNEvents.Instance.AddListener<HideSceneCrowns>(OnHideSceneCrowns);
		}

		private void OnShowSceneCrowns(ShowSceneCrowns e){
			SpawnCrowns();
		}

		private void OnHideSceneCrowns(HideSceneCrowns e){
			if(!b_TriggerOnce){
				b_TriggerOnce = true;
				// Invoke finds PoofCrowns by its name string, so renaming that method stops the
				// hide without a compile error; the delay comes from PrisonRules.
				Invoke("PoofCrowns", PrisonRules.Instance.HideSceneCrownsDelay);
			}
		}

		private void PoofCrowns(){
			foreach(GameObject crown in m_SpawnedCrowns){
				// Crowns are deactivated, not destroyed, and they stay in the list.
				crown.SetActive(false);
				SpawnPoofParticlesAtPosition(crown.transform.position);
			}
		}

		private void SpawnCrowns(){
			GameObject goCrown = GameObject.Instantiate(m_CrownPrefab, this.transform) as GameObject;
			goCrown.transform.position = m_CrownPos1.position;
			goCrown.transform.rotation = m_CrownPos1.rotation;
			m_SpawnedCrowns.Add(goCrown);
			SpawnPoofParticlesAtPosition(m_CrownPos1.transform.position);

			GameObject goCrown2 = GameObject.Instantiate(m_CrownPrefab, this.transform) as GameObject;
			goCrown2.transform.position = m_CrownPos2.position;
			goCrown2.transform.rotation = m_CrownPos2.rotation;
			m_SpawnedCrowns.Add(goCrown2);
			SpawnPoofParticlesAtPosition(m_CrownPos2.transform.position);
		}

		private void SpawnPoofParticlesAtPosition(Vector3 pos){
			GameObject goParticle = GameObject.Instantiate(m_PoofParticlePrefab, this.transform) as GameObject;
			goParticle.transform.position = pos;
			// Each puff object is removed five seconds after it spawns.
			GameObject.Destroy(goParticle.gameObject, 5f);
		}
	}
}
