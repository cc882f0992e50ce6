/*
 * Asset holding server UI configuration: the game-specific UI prefab, avatar widget setups, round
 * intro options and tutorial animation lists. The three serialized tutorial lists become
 * dictionaries keyed by Identifier. Initialize builds each dictionary that does not exist yet, and
 * later calls do nothing once all three exist. The getters look up a key, logging an error and
 * returning null when it is missing. GetTutorialAnimation builds the general dictionary itself
 * when needed and falls back to the specific one.
 */
using System.Collections.Generic;
using Frantics.UI;
using UnityEngine;

namespace Frantics.UIServer
{
	[CreateAssetMenu(menuName = "Frantics/Server UI Settings")]
	public class UIServerSettings : ScriptableObject
	{
		[Header("Specific UI")]
		public UIServerGameSpecific SpecificUIPrefab;

		[Header("Avatar widgets")]
		public AvatarWidgetMode DefaultWidgetMode;
		public AvatarWidgetSetup ScoreTableSetup;
		public AvatarWidgetSetup FollowSetup;
		public bool ScoreTableDisabled = false;

		[Header("Tutorials")]
		[SerializeField]
		private List<TutorialAnimationSetup> m_TutorialAnimations;
		[SerializeField]
		private TutorialAnimationSetup m_HowToWinTutorial;
		[SerializeField]
		private List<TutorialAnimationSetup> m_ControlTutorial;
		[SerializeField]
		private TutorialAnimationSetup m_SabotageTutorial;
		[SerializeField]
		private List<TutorialAnimationSetup> m_SpecificTutorialAnimations;

		/// <summary>
		/// These are not serialized and are rebuilt from the lists when first needed.
		/// </summary>
		private Dictionary<string, TutorialAnimationSetup> m_TutorialAnimationsDict;
		private Dictionary<string, TutorialAnimationSetup> m_ControlAnimationsDict;

		private Dictionary<string, TutorialAnimationSetup> m_SpecificAnimationsDict;

		public TutorialAnimationSetup HowToWinTutorial
		{
			get
			{
				return m_HowToWinTutorial;
			}
		}

		public TutorialAnimationSetup SabotageTutorial
		{
			get
			{
				return m_SabotageTutorial;
			}
		}

		[Header("Intro Setup")]
		public bool RoundIntroShowAvatar = true;
		public float RoundIntroAvatarDuration = 1.5f;

		public bool RoundIntroShowCountdown = true;
		public int RoundIntroCountdownSeconds = 3;
		public CountdownUI.CountdownStyle RoundIntroCountdownStyle = CountdownUI.CountdownStyle.GO;

		public bool RoundIntroShowRoundNumber = true;
		public bool RoundIntroShowTimeRemaining = true;

		public float RoundIntroWidgetStayTime = 0.8f;

		public bool ScoreTableDuringRound = true;

		public TutorialAnimationSetup GetControlTutorialAnimation(string identifier)
		{
			// m_ControlAnimationsDict is only built by Initialize, so Initialize must run before
			// this lookup.
			if (m_ControlAnimationsDict.ContainsKey(identifier))
			{
				return m_ControlAnimationsDict[identifier];
			}

			D.CoreError("Control Tutorial animation with key: |" + identifier + "| does not exist!");
			return null;
		}

		public TutorialAnimationSetup GetSpecificTutorialAnimation(string identifier)
		{
			if (m_SpecificAnimationsDict.ContainsKey(identifier))
			{
				return m_SpecificAnimationsDict[identifier];
			}

			D.CoreError("specific Tutorial animation with key: |" + identifier + "| does not exist!");
			return null;
		}

		public void Initialize()
		{
			if (m_ControlAnimationsDict == null)
			{
				m_ControlAnimationsDict = new Dictionary<string, TutorialAnimationSetup>();
				foreach (var animation in m_ControlTutorial)
				{
					// Dictionary.Add throws on a duplicate or null Identifier, so identifiers must
					// be unique within each list.
					m_ControlAnimationsDict.Add(animation.Identifier, animation);
				}
			}

			if (m_SpecificAnimationsDict == null)
			{
				m_SpecificAnimationsDict = new Dictionary<string, TutorialAnimationSetup>();
				foreach (var animation in m_SpecificTutorialAnimations)
				{
					m_SpecificAnimationsDict.Add(animation.Identifier, animation);
				}
			}

			if (m_TutorialAnimationsDict == null)
			{
				m_TutorialAnimationsDict = new Dictionary<string, TutorialAnimationSetup>();
				foreach (var animation in m_TutorialAnimations)
				{
					m_TutorialAnimationsDict.Add(animation.Identifier, animation);
				}
			}
		}

		public TutorialAnimationSetup GetTutorialAnimation(string key)
		{
			// Builds only the general dictionary, so this getter works without Initialize unless
			// the key is missing there.
			if (m_TutorialAnimationsDict == null)
			{
				m_TutorialAnimationsDict = new Dictionary<string, TutorialAnimationSetup>();
				foreach (var animation in m_TutorialAnimations)
				{
					m_TutorialAnimationsDict.Add(animation.Identifier, animation);
				}
			}

			// When a key is in both dictionaries, the general entry wins over the specific one.
			if (m_TutorialAnimationsDict.ContainsKey(key))
			{
				return m_TutorialAnimationsDict[key];
			}

			// The specific dictionary is built only by Initialize, so this fallback relies on
			// Initialize having run.
			if (m_SpecificAnimationsDict.ContainsKey((key)))
			{
				return m_SpecificAnimationsDict[key];
			}

			D.CoreError("Tutorial animation with key: " + key + " does not exist!");
			return null;
		}
	}
}
