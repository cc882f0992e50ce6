/*
 * Serves as the Kings server scene context, with typed, lazily cached access to the level's rules,
 * win meter, hill trigger, tutorial and platform. Components implementing
 * IKingsSceneContextInjector call Inject in Awake to find this context up their hierarchy.
 */
using Frantics.Core;
using Frantics.Kings;
using UnityEngine;

namespace Frantics.Kings {
	public class KingsSceneContext : ServerSceneContext {

		private KingsRules m_KingsRules;
		private KingsWinMeter m_KingsWinMeter;
		private KingsHillTrigger m_KingsHillTrigger;
		private KingsTutorial m_KingsTutorial;
		private KingsPlatform m_KingsPlatform;
		private KingsTutorial m_SpecificTutorial;

		public override string LevelName {
			get {
				return "Kings";
			}
		}

		public KingsRules KingsRules {
			get {
				if (m_KingsRules == null) {
					// The cast throws if the scene's GameRules asset is not a KingsRules.
					m_KingsRules = (KingsRules)GameRules;
				}
				return m_KingsRules;
			}
		}

		public KingsWinMeter KingsWinMeter {
			get {
				if (m_KingsWinMeter == null) {
					// A failed lookup leaves the field null, so the child search runs again on
					// every get until a component is found.
					m_KingsWinMeter = this.GetComponentInChildren<KingsWinMeter>();
				}
				return m_KingsWinMeter;
			}
		}

		public KingsHillTrigger KingsHillTrigger {
			get {
				if (m_KingsHillTrigger == null) {
					m_KingsHillTrigger = this.GetComponentInChildren<KingsHillTrigger>();
				}
				return m_KingsHillTrigger;
			}
		}

		public KingsTutorial KingsTutorial {
			get {
				if (m_KingsTutorial == null) {
					m_KingsTutorial = this.GetComponentInChildren<KingsTutorial>();
				}
				return m_KingsTutorial;
			}
		}

		public KingsPlatform KingsPlatform {
			get {
				if (m_KingsPlatform == null) {
					m_KingsPlatform = this.GetComponentInChildren<KingsPlatform>();
				}
				return m_KingsPlatform;
			}
		}
		public KingsTutorial SpecificTutorial {
			get {
				if (m_SpecificTutorial == null) {
					// This casts the base Tutorial reference, while KingsTutorial above searches
					// the children, so the two can return different objects.
					m_SpecificTutorial = (KingsTutorial)Tutorial;
				}
				return m_SpecificTutorial;
			}
		}
	}

	public static class IKingsSceneContextInjectorExtensions {
		public static void Inject(this IKingsSceneContextInjector context, GameObject gameObject) {
			// Passing true also searches inactive parents. If nothing is found, only a warning is
			// logged and the caller keeps a null context.
			context.KingsSceneContext = gameObject.GetComponentInParent<KingsSceneContext>(true);

			if (context.KingsSceneContext == null) {
				D.GameWarning("Missing " + typeof(KingsSceneContext).Name + " in scene!");
				return;
			}
		}
	}
}
