/*
 * Runs the prison round on the server. It picks the two players with the fewest crowns, tracks
 * whether each is holding their button, and turns that pair of flags into the outcome. Awake
 * subscribes to gyro, button and result-animation events. Button down puts a player into
 * HOLDING_ANVIL and sets that side's flag, while button up moves a holder to WANT_CROWNS and
 * clears the flag. Initialise takes over avatar views from the previous scene and reparents them
 * under the new players. The round expects a fixed order: pair selection,
 * TeleportSelectedPlayersToPosition, SetCurrentStateAsResult, then TriggerResultAnimation. The
 * result step stores the losing holder that the animation step reads.
 */
using Frantics.PlayerComponents;
using GalvoNor;
using UnityEngine;
using System.Linq;
using Frantics.Core;
using Frantics.Networking;
using Frantics.UIServer;
using Frantics.UIClient;
using System.Collections.Generic;
using Frantics.Avatars;

namespace Frantics.Prison
{
    public class PrisonPlayerManager : ServerPlayerManager, IPrisonSceneContextInjector
    {
        /// <summary>
        /// Carries no data; raising it runs OnTriggerResultAnimation, which relies on
        /// SetCurrentStateAsResult having run.
        /// </summary>
        public class TriggerResultAnimation : KNBaseEvent
        {
        }

        public enum HoldResult
        {
            BOTH_PLAYERS_HOLD,
            SINGLE_PLAYER_HOLD,
            NEITHER_HOLD,
        }

        /// <summary>
        /// The two lists together name both players of the pair, split by whether they kept
        /// holding.
        /// </summary>
        public class HoldResultEvent : KNBaseEvent
        {
            public HoldResult result;
            public List<string> playersThatHeld;
            public List<string> playersThatDropped;
        }

        public string LeftPlayerGUID { get { return m_LeftPlayerID; } }
        public string RightPlayerGUID { get { return m_RightPlayerID; } }
        public bool LeftPlayerButtonDown { get { return b_LeftPlayerButtonDown; } }
        public bool RightPlayerButtonDown { get { return b_RightPlayerButtonDown; } }
        /// <summary>
        /// True only while both sides' flags are set; SetCurrentStateAsResult checks this before
        /// either single flag.
        /// </summary>
        public bool BothPlayersButtonDown { get { return b_LeftPlayerButtonDown && b_RightPlayerButtonDown; } }

        string m_LeftPlayerID;
        string m_RightPlayerID;
        /// <summary>
        /// Set only by the single-hold branches of SetCurrentStateAsResult.
        /// OnTriggerResultAnimation treats a non-null value as the losing side and null as the case
        /// where both players celebrate.
        /// </summary>
        string m_LosingPlayerThatHeld;

        [SerializeField]
        Transform m_LeftPlayerPosition;
        [SerializeField]
        Transform m_RightPlayerPosition;

        int m_PlayerInPositionCount;

        bool b_LeftPlayerButtonDown;
        bool b_RightPlayerButtonDown;
        /// <summary>
        /// Set by DisablePlayerInput; both button handlers then ignore messages, so the flags keep
        /// their last values for SetCurrentStateAsResult.
        /// </summary>
        bool m_DisablePlayerInput;

        public PrisonSceneContext PrisonSceneContext { get; set; }

        [SerializeField]
        Transform m_LeftPlayerHandPoint;
        /// <summary>
        /// Returned by GetPlayerHandPoint, each one only to the player on its own side.
        /// </summary>
        [SerializeField]
        Transform m_RightPlayerHandPoint;

        protected override void Awake()
        {
            base.Awake();

            // All four handlers are registered before Inject, as soon as the manager wakes.
            KNEvents.Instance.AddListener<PrisonGyroAxisMessageEvent>(OnGyroAxisMessage);
            KNEvents.Instance.AddListener<PrisonButtonDownMessageEvent>(OnButtonDownMessage);
            KNEvents.Instance.AddListener<PrisonButtonUpMessageEvent>(OnButtonUpMessage);
            KNEvents.Instance.AddListener<TriggerResultAnimation>(OnTriggerResultAnimation);

            this.Inject(gameObject);
        }

        /// <summary>
        /// Keyed by player Guid, taken from the previous scene's handoff in Initialise.
        /// </summary>
        Dictionary<string, PlayerAvatarView> m_WalkAvatars;
        Dictionary<string, global::PlayerAvatarWidget> m_WalkAvatarWidgets;

        /// <summary>
        /// The handoff dictionaries are stored before base.Initialise runs. InitializePlayer
        /// indexes them by Guid and throws KeyNotFoundException for a Guid missing from the
        /// handoff.
        /// </summary>
        public override void Initialise()
        {
            var handoffInfo = FlowManager.Instance.HandOffActiveScene();
            m_WalkAvatars = handoffInfo.AvatarViews;
            m_WalkAvatarWidgets = handoffInfo.AvatarWidgets;

            base.Initialise();
        }

        protected override void InitializePlayer(ServerPlayer player, int playerIndex, PlayerData data, BaseClientState clientState)
        {
            PlayerAvatarView avatarView = m_WalkAvatars[data.Guid];
            global::PlayerAvatarWidget avatarWidget = m_WalkAvatarWidgets[data.Guid];

            // The player takes the carried-over avatar's pose first; reparenting with
            // worldPositionStays true then leaves the avatar exactly where it stood.
            player.transform.position = avatarView.transform.position;
            player.transform.rotation = avatarView.transform.rotation;
            avatarView.transform.SetParent(player.VisualsRoot, true);

            player.Initialize(playerIndex, avatarView, avatarWidget, data.Guid, SceneContext.ServerUI.AvatarsPanel, clientState, true);

            // Called once per initialised player.
            FlowManager.Instance.HandOffCompleted();
        }


        void OnGyroAxisMessage(PrisonGyroAxisMessageEvent e)
        {
            // Gyro input goes straight to UpdateMovementForID with no input-disabled check.
            UpdateMovementForID(e.PlayerGuid, e.Message);
        }

        protected override void RefreshPlayers()
        {
            for (int i = 0; i < PlayerCount; i++)
            {
                // A full client state goes to every player before their widgets are switched to
                // following mode and refreshed.
                SceneContext.GenericServersideClientStateManager.SendFullState(Players[i].Guid);
            }

            SceneContext.ServerUI.SetPreviousWidgetMode(AvatarWidgetMode.FOLLOWING);
            SceneContext.ServerUI.RefreshPlayersWidgets(false, true, false);
        }

        protected override void OnPlayersCreated()
        {
            base.OnPlayersCreated();

            // The pair is chosen as soon as the players exist.
            SelectRandomPair();
        }

        /// <summary>
        /// Both anvils are released first. With a recorded losing holder, only that player plays
        /// the losing animation, since the thief celebrates in JumpWithCrowns. Otherwise both
        /// players play the happy animation and receive one crown each.
        /// </summary>
        void OnTriggerResultAnimation(TriggerResultAnimation e)
        {
            GetPlayerFromGuid<PrisonPlayer>(m_LeftPlayerID).ReleaseAnvil();
            GetPlayerFromGuid<PrisonPlayer>(m_RightPlayerID).ReleaseAnvil();

            if (m_LosingPlayerThatHeld != null)
            {
                GetPlayerFromGuid<PrisonPlayer>(m_LosingPlayerThatHeld).PlayLosingAnim();
            }
            else
            {
                GetPlayerFromGuid<PrisonPlayer>(m_LeftPlayerID).PlayHappyAnim();
                GetPlayerFromGuid<PrisonPlayer>(m_RightPlayerID).PlayHappyAnim();

                ((PrisonPlayer)GetPlayerFromGuid(m_LeftPlayerID)).AvatarView.GiveCrown();
                ((PrisonPlayer)GetPlayerFromGuid(m_RightPlayerID)).AvatarView.GiveCrown();
            }
        }

        protected override void Update()
        {
            base.Update();

            // Holding H acts as if both paired players pressed their buttons. It forces each into
            // HOLDING_ANVIL and sets both flags every frame, whatever m_DisablePlayerInput holds.
            if (Input.GetKey(KeyCode.H))
            {
                if (GetPlayerFromGuid(m_LeftPlayerID).CurrentState != PrisonPlayer.EPlayerState.HOLDING_ANVIL)
                {
                    GetPlayerFromGuid(m_LeftPlayerID).ChangeState(PrisonPlayer.EPlayerState.HOLDING_ANVIL);
                }

                if (GetPlayerFromGuid(m_RightPlayerID).CurrentState != PrisonPlayer.EPlayerState.HOLDING_ANVIL)
                {
                    GetPlayerFromGuid(m_RightPlayerID).ChangeState(PrisonPlayer.EPlayerState.HOLDING_ANVIL);
                }

                b_LeftPlayerButtonDown = true;
                b_RightPlayerButtonDown = true;
            }
        }

        void OnButtonDownMessage(PrisonButtonDownMessageEvent e)
        {
            if (m_DisablePlayerInput) return;

            string playerGuid = e.PlayerGuid;
            D.GameLog("Player "+playerGuid+" button down.", null);
            // Any player who sends a message is switched, including one outside the pair; only the
            // pair's Guids set a flag below.
            if (GetPlayerFromGuid(playerGuid).CurrentState != PrisonPlayer.EPlayerState.HOLDING_ANVIL)
            {
                GetPlayerFromGuid(playerGuid).ChangeState(PrisonPlayer.EPlayerState.HOLDING_ANVIL);
            }

            if (playerGuid == m_LeftPlayerID)
            {
                b_LeftPlayerButtonDown = true;
            }
            else if (playerGuid == m_RightPlayerID)
            {
                b_RightPlayerButtonDown = true;
            }
        }

        void OnButtonUpMessage(PrisonButtonUpMessageEvent e)
        {
            if (m_DisablePlayerInput) return;

            string playerGuid = e.PlayerGuid;
            D.GameLog("Player " + playerGuid + " button up.", null);
            // Only a player who was holding moves to WANT_CROWNS; for others only the flag update
            // applies.
            if (GetPlayerFromGuid(playerGuid).CurrentState == PrisonPlayer.EPlayerState.HOLDING_ANVIL)
            {
                GetPlayerFromGuid(playerGuid).ChangeState(PrisonPlayer.EPlayerState.WANT_CROWNS);
            }

            if (playerGuid == m_LeftPlayerID)
            {
                b_LeftPlayerButtonDown = false;
            }
            else if (playerGuid == m_RightPlayerID)
            {
                b_RightPlayerButtonDown = false;
            }
        }

        public void DisablePlayerInput()
        {
            m_DisablePlayerInput = true;
        }
        /// <summary>
        /// Players are sorted by crown count ascending, and OrderBy is stable, so ties keep the
        /// Players order. Example: crowns 3, 0 and 1 pick the players with 0 and 1. The two are
        /// then assigned left and right by world x, so the lower x becomes left.
        /// </summary>
        public void SelectRandomPair()
        {
            List<string> PlayerIDs =
                Players.OrderBy(p => p.PlayerData.CrownsCount).Select(v => v.Guid).ToList();

            // With fewer than two players it logs an error and leaves any earlier pair unchanged.
            if (PlayerIDs.Count < 2)
            {
                D.GameError("No players to chose from!", null);
                return;
            }

            string leftPlayer = PlayerIDs[0];
            string rightPlayer = PlayerIDs[1];

            var left = GetPlayerFromGuid(leftPlayer);
            var right = GetPlayerFromGuid(rightPlayer);

            // Example: a first pick at x=2 and a second at x=-1 swap, so the second becomes left.
            if (left.transform.position.x > right.transform.position.x)
            {
                SetPair(rightPlayer, leftPlayer);
            }
            else
            {
                SetPair(leftPlayer, rightPlayer);
            }
        }
        public void SetPair(string leftID, string rightID)
        {
            m_LeftPlayerID = leftID;
            m_RightPlayerID = rightID;

            D.GameLog("Left ID set to " + m_LeftPlayerID + " | Right ID set to " + rightID, null);
        }
        public void HideWaitingPlayers()
        {
            // Only avatar views are deactivated; the player objects stay active.
            this.ForEach<PrisonPlayer>(p => 
            {
                if (p.Guid != m_LeftPlayerID && p.Guid != m_RightPlayerID)
                {
                    p.AvatarView.gameObject.SetActive(false);
                }
            });
        } 
        
        public void HidePlayersCrowns()
        {
            this.ForEach<PrisonPlayer>(p => 
            {
                p.AvatarView.RemoveAllCrowns();
            });
        }

        public ServerPlayer GetLeftPlayer()
        {
            return GetPlayerFromGuid(m_LeftPlayerID);
        }  
        
        public ServerPlayer GetRightPlayer()
        {
            return GetPlayerFromGuid(m_RightPlayerID);
        }

        /// <summary>
        /// Each paired player is moved to its side's anchor and dropped to IDLE, which clears turn
        /// and want-crown triggers.
        /// </summary>
        public void TeleportSelectedPlayersToPosition()
        {
			GetPlayerFromGuid<PrisonPlayer>(m_LeftPlayerID).transform.position = m_LeftPlayerPosition.position;
            GetPlayerFromGuid<PrisonPlayer>(m_LeftPlayerID).transform.rotation = m_LeftPlayerPosition.rotation;
            GetPlayerFromGuid<PrisonPlayer>(m_LeftPlayerID).ChangeState(PrisonPlayer.EPlayerState.IDLE);

            GetPlayerFromGuid<PrisonPlayer>(m_RightPlayerID).transform.position = m_RightPlayerPosition.position;
            GetPlayerFromGuid<PrisonPlayer>(m_RightPlayerID).transform.rotation = m_RightPlayerPosition.rotation;
            GetPlayerFromGuid<PrisonPlayer>(m_RightPlayerID).ChangeState(PrisonPlayer.EPlayerState.IDLE);

            m_PlayerInPositionCount = 2;
        }

        /// <summary>
        /// Reads the button flags once and sends the outcome three ways: a HoldResultEvent, a
        /// per-player client UI state, and TakeCrown on each player. Both holding gives each one
        /// crown. If only one holds, the one who let go gets two crowns and jumps, and the holder
        /// gets nothing and splats. If neither holds, both get nothing and splat.
        /// </summary>
        public void SetCurrentStateAsResult()
        {
            if (BothPlayersButtonDown)
            {
                HoldResult holdResult = HoldResult.BOTH_PLAYERS_HOLD;

                KNEvents.Instance.Raise(new HoldResultEvent()
                {
                    result = holdResult,
                    playersThatHeld = new List<string>(new string[] { m_LeftPlayerID, m_RightPlayerID }),
                    playersThatDropped = new List<string>()
                });

                UpdateClientState(m_LeftPlayerID, PrisonUIClientStates.WON_1CROWN);
                UpdateClientState(m_RightPlayerID, PrisonUIClientStates.WON_1CROWN);
            }
            else if (b_LeftPlayerButtonDown)
            {
                HoldResult holdResult = HoldResult.SINGLE_PLAYER_HOLD;

                KNEvents.Instance.Raise(new HoldResultEvent()
                {
                    result = holdResult,
                    playersThatHeld = new List<string>(new string[] { m_LeftPlayerID }),
                    playersThatDropped = new List<string>(new string[] { m_RightPlayerID })
                });

                UpdateClientState(m_LeftPlayerID, PrisonUIClientStates.WON_NOTHING);
                UpdateClientState(m_RightPlayerID, PrisonUIClientStates.WON_2CROWNS);

                ((PrisonPlayer)GetPlayerFromGuid(m_RightPlayerID)).TakeCrown(true);
                ((PrisonPlayer)GetPlayerFromGuid(m_LeftPlayerID)).TakeCrown(false);

                // Recorded so OnTriggerResultAnimation plays the losing animation for the left
                // player alone.
                m_LosingPlayerThatHeld = m_LeftPlayerID;
            }
            else if (b_RightPlayerButtonDown)
            {
                HoldResult holdResult = HoldResult.SINGLE_PLAYER_HOLD;
                
                KNEvents.Instance.Raise(new HoldResultEvent()
                {
                    result = holdResult,
                    playersThatHeld = new List<string>(new string[] { m_RightPlayerID }),
                    playersThatDropped = new List<string>(new string[] { m_LeftPlayerID })
                });

                UpdateClientState(m_RightPlayerID, PrisonUIClientStates.WON_NOTHING);
                UpdateClientState(m_LeftPlayerID, PrisonUIClientStates.WON_2CROWNS);

                ((PrisonPlayer)GetPlayerFromGuid(m_LeftPlayerID)).TakeCrown(true);
                ((PrisonPlayer)GetPlayerFromGuid(m_RightPlayerID)).TakeCrown(false);

                m_LosingPlayerThatHeld = m_RightPlayerID;
            }
            else
            {
                // Both splat here, and m_LosingPlayerThatHeld is left as it was.
                HoldResult holdResult = HoldResult.NEITHER_HOLD;

                KNEvents.Instance.Raise(new HoldResultEvent()
                {
                    result = holdResult,
                    playersThatHeld = new List<string>(),
                    playersThatDropped = new List<string>(new string[] { m_LeftPlayerID, m_RightPlayerID })
                });
                
                UpdateClientState(m_RightPlayerID, PrisonUIClientStates.WON_NOTHING);
                UpdateClientState(m_LeftPlayerID, PrisonUIClientStates.WON_NOTHING);

                ((PrisonPlayer)GetPlayerFromGuid(m_RightPlayerID)).TakeCrown(false);
                ((PrisonPlayer)GetPlayerFromGuid(m_LeftPlayerID)).TakeCrown(false);
            }
        }

        /// <summary>
        /// The array is ordered [left hand, right hand], with only the caller's side filled; a Guid
        /// outside the pair gets null.
        /// </summary>
        public Transform[] GetPlayerHandPoint(string playerGuid)
        {
            if (playerGuid == m_RightPlayerID)
            {
                return new Transform[] { null, m_RightPlayerHandPoint };
            }
            else if (playerGuid == m_LeftPlayerID)
            {
                return new Transform[] { m_LeftPlayerHandPoint, null };
            }

            return null;
        }
    }
}
