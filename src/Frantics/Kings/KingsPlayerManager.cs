/*
 * Extends the shared player manager for the Kings mode. It forwards gyro axis and button events to
 * the base manager by player guid, places players at cannons and toggles the cannons, and sets
 * whether every client's action button or launcher is interactable. Players that leave the bounds
 * are reset and sent through IDLE into FREE_MOVING. At round end every player first goes to IDLE;
 * winners are then parented to the platform and laid out along its x axis by world position, and
 * everyone else goes to LOSE.
 */
using UnityEngine;
using Frantics.PlayerComponents;
using Frantics.Core;
using Frantics.UIClient;
using System.Linq;
using System.Collections.Generic;
using System;
using GalvoNor;

namespace Frantics.Kings
{
    public class KingsPlayerManager : ServerPlayerManager, IKingsSceneContextInjector
    {
        #region DEPENDENCIES //////////////////////////////////////////////////////////////////
        public KingsSceneContext KingsSceneContext { get; set; }
        #endregion ////////////////////////////////////////////////////////////////////////////

        #region VARIABLES /////////////////////////////////////////////////////////////////////
        [SerializeField]
        GameObject[] m_Cannons;
        #endregion ////////////////////////////////////////////////////////////////////////////

        public void MountPlayersToCannon()
        {
            List<ServerPlayer> players = KingsSceneContext.PlayerManager.Players;
            // Player i goes to cannon i, so the cannon array must be at least as long as the
            // player list. Null slots are skipped.
            for(int i = 0; i < players.Count; i++)
            {
                if (m_Cannons[i] != null)
                {
                    players[i].cachedTransform.position = m_Cannons[i].transform.position;
                }
            }
        }

        public void EnableCanons(bool enable)
        {
            for(int i = 0; i < m_Cannons.Length; i++)
            {
                if (m_Cannons[i] != null)
                    m_Cannons[i].SetActive(enable);
            }
        }

        #region LIFECYCLE APIS ////////////////////////////////////////////////////////////////
        protected override void Awake()
        {
            base.Awake();

            this.Inject(gameObject);

            KNEvents.Instance.AddListener<KingsGyroAxisMessageEvent>(OnGyroAxisMessage);
            KNEvents.Instance.AddListener<KingsButtonDownMessageEvent>(OnButtonDownMessage);
        }

        void OnGyroAxisMessage(KingsGyroAxisMessageEvent e)
        {
           UpdateMovementForID(e.PlayerGuid, e.Message);
        }

        void OnButtonDownMessage(KingsButtonDownMessageEvent e)
        {
            SetPlayerButtonDown(e.PlayerGuid, e.Message.ButtonId);
        }

        protected override void OnPlayersInitialized()
        {
            base.OnPlayersInitialized();

            // Removing before adding keeps a single subscription when players are initialized more
            // than once.
            KNEvents.Instance.RemoveListener<PlayerOutOfBoundsEvent>(OnPlayerOutOfBounds);
            KNEvents.Instance.AddListener<PlayerOutOfBoundsEvent>(OnPlayerOutOfBounds);
        }


        protected override void OnPlayersCreated()
        {
            base.OnPlayersCreated();
            ((KingsCameraController)KingsSceneContext.CameraController).PlayersCreated();
        }
        #endregion ////////////////////////////////////////////////////////////////////////////

        public void SetAllActionButtonsEnabled(bool enabled)
        {
            ForAllClientStates<KingsClientState>( (s) => s.ActionButtonInteractable = enabled);
        }

        public void SetAllActionLaunchersEnabled(bool enabled)
        {
            ForAllClientStates<KingsClientState>( (s) => s.ActionLauncherInteractable = enabled );
        }

        private void OnPlayerOutOfBounds(PlayerOutOfBoundsEvent e)
        {
            string playerGuid = GetPlayerFromIndex(e.PlayerIndex).Guid;
            ResetPlayer(playerGuid);
            // Passing through IDLE first runs its enter handler, which clears animation triggers
            // and freezes the body, before FREE_MOVING turns movement back on.
            ChangePlayerState(playerGuid, KingsPlayer.EPlayerState.IDLE);
            ChangePlayerState(playerGuid, KingsPlayer.EPlayerState.FREE_MOVING);
        }

        public void ShowJugglingClub(bool show)
        {
            Players.ForEach((p) => ((KingsPlayer)p).JugglingClub.SetActive(show));
        }

        public override void SwitchPlayersToRoundResult()
        {
            List<PlayerData> winners = ScoringManager.Instance.GetRoundWiners(SceneContext.GameState.CurrentRound);

            ChangeAllPlayerState(KingsPlayer.EPlayerState.IDLE);

            // Winners are sorted by world x, largest first, so index 0 is the rightmost. The list
            // is null when nobody won, and in that case the loop below never reads it.
            List<ServerPlayer> orderedWinners = (winners.Count > 0) ? winners.Select((PlayerData pd) => GetPlayerFromGuid(pd.Guid)).OrderByDescending( (p)=>p.cachedTransform.position.x ).ToList() : null;

            for(int i = 0; i < Players.Count; i++)
            {
                bool isWinner = winners.Exists((PlayerData p) => p.Guid == Players[i].Guid);
                if (isWinner)
                {
                    ChangePlayerState(Players[i].Guid, KingsPlayer.EPlayerState.WIN_ON_PLATFORM);
                    Players[i].cachedRigidbody.isKinematic = true;
                    Players[i].cachedTransform.SetParent(KingsSceneContext.KingsPlatform.Platform.transform, true);
                    // 0.39 is the same height that OnWinOnPlatformUpdate holds winners at.
                    Vector3 newPos = new Vector3(0, 0.39f, 0);
                    int ind = orderedWinners.IndexOf(Players[i]);
                    // Local x is the slot offset plus 1. Two winners get 1 and -1; three get 1, 0
                    // and -1; four get 1.5, 0.5, -0.5 and -1.5; any other count puts every winner
                    // at 0. A higher world x therefore keeps a higher local x.
                    switch (winners.Count)
                    {
                        case 2:
                            newPos.x = ind * -2;
                            break;
                        case 3:
                            newPos.x = ind * -1;
                            break;
                        case 4:
                            newPos.x = (ind * -1) + 0.5f;
                            break;
                        default:
                            newPos.x = -1;
                            break;
                    }

                    newPos.x += 1;
                    Players[i].cachedTransform.localPosition = newPos;
                }
                else
                {
                    ChangePlayerState(Players[i].Guid, KingsPlayer.EPlayerState.LOSE);
                }
            }
        }

    }
}
