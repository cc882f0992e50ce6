/*
 * Manages the round's players and routes game events to them. Awake registers the listeners: gyro
 * and button messages go to the player with the matching Guid, a round reset resets every player,
 * and the end of the game timer puts all players into END_OF_ROUND. DonutsExploded asks each
 * player to raise its round points, and MovePlayersToStartPosition respawns each one.
 */
using System;
using UnityEngine;

namespace Frantics.Psycho
{
    public class PsychoPlayerManager : Frantics.PlayerComponents.ServerPlayerManager, IPsychoSceneContextInjector
    {
        public PsychoSceneContext PsychoSceneContext { get; set; }

        [SerializeField]
        private SpawnManager m_ResultSpawner;

        protected override void Awake()
        {
            base.Awake();

            this.Inject(gameObject);

            GalvoNor.KNEvents.Instance.AddListener<Psycho_RoundReset>(OnResetEvent);
            GalvoNor.KNEvents.Instance.AddListener<Psycho_GameTimerFinished>(OnGameTimerFinished);

            GalvoNor.KNEvents.Instance.AddListener<PsychoGyroAxisMessageEvent>(OnGyroAxisMessage);
            GalvoNor.KNEvents.Instance.AddListener<PsychoButtonDownMessageEvent>(OnButtonDown);
        }

        private void OnGyroAxisMessage(PsychoGyroAxisMessageEvent e)
        {
            UpdateMovementForID(e.PlayerGuid, e.Message);
        }

        private void OnResetEvent(Psycho_RoundReset e)
        {
            ResetPlayers();
        }

        private void OnGameTimerFinished(Psycho_GameTimerFinished e)
        {
            ChangeAllPlayerState(PsychoPlayer.EPlayerState.END_OF_ROUND);
        }

        private void OnButtonDown(PsychoButtonDownMessageEvent e)
        {
            // The cast requires every registered player to be a PsychoPlayer.
            PsychoPlayer player = (PsychoPlayer)GetPlayerFromGuid(e.PlayerGuid);

            player.OnButtonPressed();
        }

        public void DonutsExploded()
        {
            // Each player raises its own points event.
            UpdateAllPlayers<PsychoPlayer>((p) =>
            {
                p.AssignPointsForRound();
            });

        }

        public void MovePlayersToStartPosition()
        {
            Players.ForEach((p) =>
            {
                SpawnPlayerToPosition(p.Guid);
            });
        }
    }
}
