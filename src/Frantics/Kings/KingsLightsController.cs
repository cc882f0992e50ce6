/*
 * Registers for the players-initialized event and, when it fires, compares the player count with
 * the configured spot lights. If there are more players than lights, it logs a game warning. It
 * does nothing else with the lights.
 */
using UnityEngine;
using Frantics.PlayerComponents;
using System.Collections.Generic;
using GalvoNor;

namespace Frantics.Kings
{
    public class KingsLightsController : GalvoNor.BaseGameObject, IKingsSceneContextInjector
    {
        [SerializeField]
        private Light[] m_PlayerSpotLights;

        public KingsSceneContext KingsSceneContext { get; set; }

        protected override void Awake()
        {
            base.Awake();
            this.Inject(gameObject);
            KNEvents.Instance.AddListener< ServerPlayerManager.PlayersInitializedEvent >( OnPlayersInitialized );
        }

        private void OnPlayersInitialized(ServerPlayerManager.PlayersInitializedEvent e)
        {
            List<ServerPlayer> players = KingsSceneContext.PlayerManager.Players;
            if (players.Count > m_PlayerSpotLights.Length)
            {
                D.GameWarning("Not enought spot lights for players !");
                return;
            }
        }
    }
}
