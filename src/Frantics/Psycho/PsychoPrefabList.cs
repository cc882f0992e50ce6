/*
 * Holds the four donut prefabs assigned in the inspector and exposes them read-only.
 * PsychoPoolManager builds one pool per prefab in its Awake and later rents by the same prefab, so
 * these references serve as the pool keys. Awake injects the enclosing PsychoSceneContext.
 */
namespace Frantics.Psycho
{
	using static D;
	using GalvoNor;
	using Networking;
	using UnityEngine;

	public class PsychoPrefabList : BaseGameObject, IPsychoSceneContextInjector
	{
		[SerializeField] private PsychoDonut m_RegularDonutPrefab;
		[SerializeField] private PsychoDonut m_TutorialDonutPrefab;
		[SerializeField] private PsychoDonut m_ValuableDonutPrefab;
		[SerializeField] private PsychoDonut m_ExplosiveDonutPrefab;

		public PsychoSceneContext PsychoSceneContext { get; set; }

		public PsychoDonut RegularDonutPrefab { get { return m_RegularDonutPrefab; } }
		public PsychoDonut TutorialDonutPrefab { get { return m_TutorialDonutPrefab; } }
		public PsychoDonut ValuableDonutPrefab { get { return m_ValuableDonutPrefab; } }
		public PsychoDonut ExplosiveDonutPrefab { get { return m_ExplosiveDonutPrefab; } }

		protected override void Awake()
		{
			base.Awake();

			// Dependency Injection
			this.Inject(gameObject);
		}
	}
}
