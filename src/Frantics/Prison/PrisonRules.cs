/*
 * Inspector asset of tunables for the prison round: delays in seconds, server text templates with
 * {LeftPlayer}, {RightPlayer}, {DropPlayer} and {HoldPlayer} placeholders, and an AI greed chance.
 * Instance finds the rules through the server scene context, or the client scene context when no
 * server one exists. It then caches whatever it found in a static field.
 */
using UnityEngine;
using Frantics.Core;

namespace Frantics.Prison
{
    [CreateAssetMenu(menuName = "Game rules/Prison")]
    public class PrisonRules : GameRules
    {
        public float FoxIntroVOMetersAdvance = 5;

        [Header("Time Delays")]
        public float StartDelay = 3;
        public float BothHoldTime = 3;
        public float CountdownDelay = 5;
        public float CountdownDuration = 10;
        public float FocusOnFoxDuringCountdownDelay = 5;
        public float CheckDelayAfterCountdown = .6f;
        public float HideSceneCrownsDelay = .2f;
        public float CrownSpawnInHandDelay = .7f;
        public float AnvilReleaseDelay = .5f;
        public float AnvilHideDelay = 3;
        public float ResultDuration = 5;
        public float ReturnToWrapperDelay = 7;

        [Header("Server Text")]
        public string ShowSelectedPlayersText = "{LeftPlayer} and {RightPlayer}, can you trust the other?";
        public string PreHoldText = "{LeftPlayer} and {RightPlayer}, hold the button!";
        public string PreCountdownText = "Keep on holding to share the crowns. Let go to steal both.";
        public string CountdownText = "Can you really trust them?";
        [Tooltip("{DropPlayer} and {HoldPlayer} will be replaced by player names.")]
        public string BetrayalText = "{DropPlayer} stole {HoldPlayer}'s crown!";
        public string BothHoldText = "Both players get 1 crown!";
        public string NeitherHoldText = "Both players get nothing!";

        [Header("AI")]
        [Tooltip("Chance of Not Holding Anvil")]
        [Range(0f, 1f)]
        public float AIGreedFactor = .75f;

        private static PrisonRules m_CurrentRules;

        public static PrisonRules Instance
        {
            get
            {
                // The lookup runs only while the cache is null. If neither context type is in the
                // scene, the second FindObjectOfType returns null and reading PrisonRules from it
                // throws NullReferenceException.
                if (m_CurrentRules == null)
                {
					var sceneContext = GameObject.FindObjectOfType<PrisonSceneContext>();
					m_CurrentRules = (sceneContext == null) ? 
					    GameObject.FindObjectOfType<PrisonClientSceneContext>().PrisonRules 
					    : sceneContext.PrisonRules;
					
                }
                return m_CurrentRules;
            }
        }


    }
}
