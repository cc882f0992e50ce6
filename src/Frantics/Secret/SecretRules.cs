/*
 * Rule asset for the Secret game that holds mission definitions, per-game mission lists, and phone
 * vibration and call-wait values. The static Instance finds these rules through the server scene
 * context or, failing that, the client one, and caches them. GetActiveMissions filters missions by
 * player count and by the current game selection.
 */
using System.Collections.Generic;
using System.Linq;
using GalvoNor;
using UnityEngine;
using Frantics.Core;
using static Frantics.Core.SecretMissionManager;

namespace Frantics.Secret
{
    [CreateAssetMenu( menuName = "Game rules/Secret" )]
    public class SecretRules : GameRules
    {
        [Header( "Missions" )]
        public List<SecretMissionDefinition> Missions;
        // List per game with possible missions
        public List<SecretMissionSpecific> GameSpecificMissions;

        private static SecretRules m_CurrentRules;

        public static SecretRules Instance
        {
            get
            {
                // The lookup runs only while the cache is null, and a server context takes
                // precedence over a client one.
                if( m_CurrentRules == null )
                {
                    var sceneContext = FindObjectOfType<SecretSceneContext>();
                    m_CurrentRules = sceneContext == null ? FindObjectOfType<SecretClientSceneContext>().SecretRules : sceneContext.SecretRules;
                }

                return m_CurrentRules;
            }
        }

        public List<SecretMissionDefinition> GetActiveMissions( int playerCount )
        {
            List<SecretMissionDefinition> ActiveMissions;

            // Example: with 3 players a mission needs both Active and ValidForThreePlayers, while
            // with 4 players Active alone is enough; both paths then go through the selection
            // filter below.
            if( playerCount == 3 )
            {
                ActiveMissions = Missions.Where( m => m.Active && m.ValidForThreePlayers ).ToList();
            }
            else
            {
                ActiveMissions = Missions.Where( m => m.Active ).ToList();
            }

            ActiveMissions = ActiveMissions.Where( m => FlowManager.Instance.GameSelection.SecretAvailableMissions.Contains( m.Type ) ).ToList();

            return ActiveMissions;
        }

        public SecretMissionSpecific GetSpecificMission( string levelName )
        {
            // Returns null when no entry matches levelName.
            return GameSpecificMissions.FirstOrDefault( p => p.GameName == levelName );
        }

        public int CallVibrationDuration = 500;

        public float CallVibrationInterval = 1;

        public int MessageVibrationDuration = 1000;

        [Header( "Fox Call" )]

        public float SecondsToWaitForPhonePickup = 30;
    }
}
