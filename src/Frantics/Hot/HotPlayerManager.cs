/*
 * Runs the players' side of a Hot round: lanes and gates, moving players to spawn points,
 * placements, and the turn-based assembly phase in which players gift vehicle parts to each other.
 * InitAssembling must run before StartAssembleGifting, which presents a part to the active player.
 * The player's choice arrives as a HotGiftPartRequestEvent, GivePart hands the part over and
 * records stats, and ActivateNextPlayerAssembleTurn rotates turns until enough rounds have passed
 * and the race starts. The turn index, round index, accepted flag and gift bag are state shared by
 * these calls.
 */
namespace Frantics.Hot
{
	using Frantics.Avatars;
	using UnityEngine;
	using Frantics.PlayerComponents;
	using System.Collections.Generic;
	using System.Linq;
    using UIClient;
    using GalvoNor;

    [RequireComponent(typeof(RaceStatisticsTracker))]
    public class HotPlayerManager : ServerPlayerManager, IHotSceneContextInjector
	{
		[SerializeField]
		private HotAssembleVehicleManager m_AssembleManager;
		public HotAssembleVehicleManager AssembleManager
		{
			get
			{
				return m_AssembleManager;
			}
		}

		[SerializeField]
		private Transform m_PlayerLanes3Players, m_PlayerLanes4Players, m_TutorialPlayerLanes3Players, m_TutorialPlayerLanes4Players;
		private Transform m_PlayerLanes, m_TutorialPlayerLanes;
		/// <summary>
		/// Assembly turn state, -1 until InitAssembling: the start index marks where a round
		/// begins, the active index is whose turn it is (set back to -1 when gifting ends), and the
		/// round index counts full passes through all players.
		/// </summary>
		private int m_AssembleStartPlayerIdx = -1, m_AssembleActivePlayerIdx = -1, m_AssembleRoundIdx= -1;
		private bool m_GiftHasBeenAccepted = false; // this is for the turn base system
		
		private RaceStatisticsTracker m_RaceStats;
		
		public HotSceneContext HotSceneContext { get; set; }

		protected override void Awake()
		{
			base.Awake();
			this.Inject(gameObject);
			KNEvents.Instance.AddListener<HotGiftPartRequestEvent>(OnGiftPartRequest);
			m_RaceStats = GetComponent<RaceStatisticsTracker>();
		}

		public override void SpawnPlayerToPosition(string playerGuid)
		{
			// Defaults to the player's own transform, so without a spawn manager the assignment
			// below leaves the player where it is.
			Transform t = GetPlayerFromGuid(playerGuid).gameObject.transform;
			if (m_PlayerSpawnManager != null)
			{
				t = m_PlayerSpawnManager.GetNextSpawnPoint();
			}
			var player = GetPlayerFromGuid(playerGuid);
			player.gameObject.transform.position = t.position;
		}

        public void SkipGifting(HotPlayer fromPlayer)
        {
            var allPlayers = Players.Cast<HotPlayer>();
            foreach (var p in allPlayers) p.ShowHighlight(false);
            // Orders the other players by random float keys, which shuffles them, and gives
            // fromPlayer's part to the first.
            var toPlayer = Players
                .Where(p => p != fromPlayer)
                .OrderBy(p => UnityEngine.Random.Range(0f, float.MaxValue))
                .FirstOrDefault() as HotPlayer;

            StartCoroutine(GivePart(fromPlayer, toPlayer));
            // Set client states
            UpdateClientState(fromPlayer.Guid, UIClientStates.WAIT_FOR_OTHER_PLAYERS);
        }

        public void InitPlayerLanes()
		{
			// All four lane roots are hidden first so only the tutorial set chosen below ends up
			// visible; any count other than 3 uses the four-player sets.
			m_PlayerLanes3Players.gameObject.SetActive(false);
			m_PlayerLanes4Players.gameObject.SetActive(false);
			
			m_TutorialPlayerLanes3Players.gameObject.SetActive(false);
			m_TutorialPlayerLanes4Players.gameObject.SetActive(false);
			m_PlayerLanes = PlayerCount == 3 ? m_PlayerLanes3Players : m_PlayerLanes4Players;
			m_TutorialPlayerLanes = PlayerCount == 3 ? m_TutorialPlayerLanes3Players : m_TutorialPlayerLanes4Players;

			for (int i = 0; i < PlayerCount; i++)
			{
				var player = Players[i];
				// Lanes are picked by PlayerID, not by loop index, so a lane's color follows the
				// player's ID whatever order Players is in.
				var lane = m_PlayerLanes.GetChild(player.PlayerID);
				lane.GetComponent<PlayerColoredRenderer>().SetPlayer(player.PlayerData);

				var tutorialLane = m_TutorialPlayerLanes.GetChild(player.PlayerID);
				tutorialLane.GetComponent<PlayerColoredRenderer>().SetPlayer(player.PlayerData);
			}

			// Only the tutorial lanes are shown here; the race lanes stay hidden until
			// MovePlayersToRace.
			m_TutorialPlayerLanes.gameObject.SetActive(true);
		}

		public void OpenGates(bool open)
		{
			// Chooses the root from PlayerCount instead of m_PlayerLanes, so it does not depend on
			// InitPlayerLanes, and it animates every child lane, including lanes no player uses.
			var allLanes = PlayerCount == 3 ? m_PlayerLanes3Players : m_PlayerLanes4Players;
			for (int i = 0; i < allLanes.childCount; i++)
			{
				var animator = allLanes.GetChild(i).GetComponentInChildren<Animator>();
				var trigger = open ? "Open" : "Idle";
				animator.SetTrigger(trigger);
			}
        }

        /// <summary>
        /// Stores a player's race position in its HotClientState; while finished is true the UI
        /// state also moves to REACHED_FINISH, and progress button refreshes are turned off either
        /// way.
        /// </summary>
        public void SetPlacement(string guid, byte place, bool finished = true)
		{
			var playerClient = GetClientState<HotClientState>(guid);
            if (finished) playerClient.UIState = HotUIClientStates.REACHED_FINISH;
			playerClient.CurrentRacePosition = place;
			playerClient.DoRefreshProgressButton = false;
		}

		public void MovePlayersToRace(SpawnManager spawn)
		{
			// Init gets the player count before any spawn point is requested; each player then
			// takes the next point in Players order.
			spawn.Init(Players.Count);
			for (int i = 0; i < Players.Count; i++)
			{
				var player = Players[i] as HotPlayer;
				Transform t = spawn.GetNextSpawnPoint();
				player.DriveToPoint(t);
			}
			m_PlayerLanes.gameObject.SetActive(true);
		}

		public void InitAssembling(bool giveDefaultParts)
		{
			m_RaceStats.Init(PlayerCount);

			m_GiftHasBeenAccepted = false;
			foreach (HotPlayer player in Players)
            {
                if (giveDefaultParts)
                {
                    var parts = HotSceneContext.PartManager.GetDefaultParts();
                    player.ApplyAssembleParts(parts);
                }
				player.ChangeState(HotPlayer.EPlayerState.ASSEMBLE);
			}
			// The first gifter is random, and both indices start equal so
			// ActivateNextPlayerAssembleTurn can tell when the turn comes back to that player.
			m_AssembleActivePlayerIdx = m_AssembleStartPlayerIdx = UnityEngine.Random.Range(0, Players.Count);
			m_AssembleRoundIdx = 0;

			m_AssembleManager.InitAssemblePlatform(Players);
			m_PlayerLanes.gameObject.SetActive(false);
		}

		public void StartAssembleGifting()
		{
            // When CurrentRound is 2 or more, one of the top scorers is chosen to receive the
            // pointy hat on their turn.
            if (HotSceneContext.GameState.CurrentRound >= 2)
            {
                FindHighScoringPlayer();

            }
			ActivateNextPlayerAssembleTurn(false);

		}

		private void StartActivePlayerGifting()
		{
            // The bag is refilled only when it runs out, so its contents carry across turns and
            // rounds.
            if (m_GiftPartsBag.Count == 0) FillGiftBag();

			HotPlayer activePlayer = Players[m_AssembleActivePlayerIdx] as HotPlayer;
            HotVehicleGiftPart partToAdd = null;
            // The high scorer gets a pointy hat boost item instead of a bag part, so the bag keeps
            // its parts for the others.
            if (activePlayer == m_HighScoringPlayer)
            {
                // Assign pointy hat
                partToAdd = GetPointyHatPart();
                
            }
            else
            {
                // Select random part
                partToAdd = GetPartFromGiftBag();
            }
			SceneContext.Fox.FocusEyesOn(activePlayer.AvatarView.HeadBone.gameObject);
            // Present part
            StartCoroutine(m_AssembleManager.PresentGiftPart(partToAdd, activePlayer));
            // UI stuff
            HotSceneContext.SpecificServerUI.ShowPartDescription(partToAdd, activePlayer);
			AudioHelper.PlayAvatarAudio(global::AudioList.Sounds.CHS_DUMMY_THINKING, activePlayer.AvatarInfo.AvatarID, false);
        }
        private HotVehicleGiftPart GetPartFromGiftBag()
        {
            // Takes the last entry, which FillGiftBag added most recently; the bag must not be
            // empty here.
            var part = m_GiftPartsBag[m_GiftPartsBag.Count - 1];
            m_GiftPartsBag.RemoveAt(m_GiftPartsBag.Count - 1);
            return part;
        }
        private HotVehicleGiftPart GetPointyHatPart()
        {
            var boost = HotSceneContext.PartManager.GetBoostItem(HotVehicleBoostItem.BoostItemType.POINTY_HAT);
            return new HotVehicleGiftPart() { Part = boost, Position = HotVehiclePartPosition.BOOST_ITEM };
        }

		private void AssembleUpdateClientUI()
		{
			// When the active index is -1 after the last round, no player matches, so every player
			// waits and receives parts info.
			for (int i = 0; i < Players.Count; i++)
			{
				HotPlayer player = Players[i] as HotPlayer;
				player.ClientState.IsPlayersTurn = i == m_AssembleActivePlayerIdx;

				// Set client states
				if (i == m_AssembleActivePlayerIdx)
                {
                    UpdateClientState(player.Guid, UIClientStates.LOOK_AT_TV);
                }
                else
                {
                    UpdateClientState(player.Guid, UIClientStates.WAIT_FOR_OTHER_PLAYERS);
                    player.SendPartsInfo();
                }
            }
		}

		private System.Collections.IEnumerator GivePart(HotPlayer fromPlayer, HotPlayer toPlayer)
		{
            HotSceneContext.ServerUI.CancelActionTimeout();
			AudioHelper.PlayAvatarAudio(global::AudioList.Sounds.CHS_DUMMY_EVILGRIN, fromPlayer.AvatarInfo.AvatarID, false);
			var giftPart = fromPlayer.GiftPart;
			var giftPartPosition = fromPlayer.GiftPartPosition;
			fromPlayer.AddGiftToPlayer(toPlayer);
			
			HotSceneContext.SpecificServerUI.HidePartDescription();

			// Waits for the part to reach toPlayer; stats and the two HotRules delays follow, and
			// the next turn starts only after all of them.
			yield return StartCoroutine(m_AssembleManager.MoveGiftPartToPlayer(toPlayer));
            SceneContext.Fox.FoxAnimator.SetTrigger("LookUp_Bathtub");
            // The gift is counted both in the race statistics and on the receiver, keyed by the
            // giver's Guid.
            m_RaceStats.AddToStat(toPlayer.PlayerID, fromPlayer.PlayerData.Guid, 1);
            toPlayer.AddToEnemyStat(fromPlayer.PlayerData.Guid, 1);
			yield return new WaitForSeconds(HotRules.Instance.DelayBetweenPartAppliedAndReturningAvatar);
			AudioHelper.PlayAudio(global::AudioList.Sounds.HOT_CHEER);
			AudioHelper.PlayAvatarAudio(global::AudioList.Sounds.CHS_DUMMY_SURPRISED, toPlayer.AvatarInfo.AvatarID, false);
			(SceneContext as HotSceneContext).SpecificServerUI.HidePlayerGifting();
			SceneContext.Fox.StopFocusEyes();
			yield return new WaitForSeconds(HotRules.Instance.DelayBetweenReturningAvatarAndNextRound);
			ActivateNextPlayerAssembleTurn();
		}

        public void OnGiftPartRequest(HotGiftPartRequestEvent e)
        {
            // After an accept, further requests are dropped until the next turn resets the flag,
            // so a repeated accept cannot start a second GivePart.
            if (m_GiftHasBeenAccepted) return;
            var allPlayers = Players.Cast<HotPlayer>();

            foreach (var p in allPlayers) p.ShowHighlight(false);
            HotPlayer clientPlayer = GetPlayerFromGuid(e.PlayerGuid) as HotPlayer;
            HotPlayer targetPlayer = GetPlayerFromGuid(e.Message.TargetPlayerGuid) as HotPlayer;
            // A request that is not accepted only previews the choice: the target is highlighted
            // and the part hovers over it.
            if (e.Message.Accepted)
            {
                StartCoroutine(GivePart(clientPlayer, targetPlayer));
                // Set client states
                UpdateClientState(e.PlayerGuid, UIClientStates.WAIT_FOR_OTHER_PLAYERS);
                m_GiftHasBeenAccepted = true;
            }
            else
            {
                targetPlayer.ShowHighlight(true);
                m_AssembleManager.HoverGiftPartOverPlayer(targetPlayer);
                AudioHelper.PlayAudio(global::AudioList.Sounds.HOT_HIGHLIGHT_SELECTION);
            }
        }

        public void EnableAllPlayerWidgets(bool enable)
        {
            foreach (HotPlayer player in Players)
                player.EnableWidget(enable);
        }


        /// <summary>
        /// Advances the turn with wraparound and counts a round on each return to the starting
        /// player. Example with 4 players, start index 2 and AssembleRoundsCount 2: turns go
        /// 2,3,0,1, the return to 2 makes the round 1, then 2,3,0,1 again and the next return makes
        /// it 2, which ends gifting.
        /// </summary>
        private void ActivateNextPlayerAssembleTurn(bool incrementPlayerIdx = true)
		{
			m_GiftHasBeenAccepted = false;
			bool finishNextRound = false;
            
            if (incrementPlayerIdx)
            {
                m_AssembleActivePlayerIdx = (m_AssembleActivePlayerIdx + 1) % Players.Count;
                finishNextRound = m_AssembleActivePlayerIdx == m_AssembleStartPlayerIdx;
                m_AssembleRoundIdx += finishNextRound ? 1 : 0;
            }

			// finishNextRound is true only on the increment that wraps to the start, so the first
			// call with false never ends gifting.
			if (finishNextRound && m_AssembleRoundIdx >= HotRules.Instance.AssembleRoundsCount)
			{
				// Last round reached
				m_AssembleActivePlayerIdx = -1; // Reset this index to indicate the gifting is done
				AssembleUpdateClientUI();
				(SceneContext.GameState as HotGameState).StartRace();
			}
			else
			{
				StartActivePlayerGifting();
				AssembleUpdateClientUI();
			}
		}

        /// <summary>
        /// Set by FindHighScoringPlayer and compared with the active player in
        /// StartActivePlayerGifting; the shown code never clears it.
        /// </summary>
        private ServerPlayer m_HighScoringPlayer = null;
        public void FindHighScoringPlayer()
        {
            // Collects every player tied for the most points and picks one at random. Example:
            // points 5, 7, 7 and 3 leave the two players with 7, and Random.Range(0, 2) picks
            // index 0 or 1 because the upper bound is exclusive.
            var playersOrderedByPoints = Players.OrderByDescending(p => p.PlayerData.PointsCount).ToList();
            var playersHighestPoints = playersOrderedByPoints.Where(p => p.PlayerData.PointsCount == playersOrderedByPoints[0].PlayerData.PointsCount).ToList();
            m_HighScoringPlayer = playersHighestPoints[UnityEngine.Random.Range(0, playersHighestPoints.Count)];
        }

        List<HotVehicleGiftPart> m_GiftPartsBag = new List<HotVehicleGiftPart>();
        private void FillGiftBag()
        {
            m_GiftPartsBag = new List<HotVehicleGiftPart>();
            // Wheels are fetched twice into separate stacks because each set takes one drive wheel
            // and one support wheel.
            var frames = new Stack<HotVehicleFrame>(HotSceneContext.PartManager.GetAllFrames(true));
            var engines = new Stack<HotVehicleEngine>(HotSceneContext.PartManager.GetAllEngines(true));
            var wheels0 = new Stack<HotVehicleWheel>(HotSceneContext.PartManager.GetAllWheels(true));
            var wheels1 = new Stack<HotVehicleWheel>(HotSceneContext.PartManager.GetAllWheels(true));

            // Each pass adds a frame, an engine and two wheels, so the bag gets four parts per
            // pass until any stack empties. Example: 3 frames, 5 engines and 4 wheels give 3
            // passes and 12 parts.
            while (frames.Count > 0 && engines.Count > 0 && wheels0.Count > 0 && wheels1.Count > 0)
            {
                List<HotVehiclePartPosition> posList = new List<HotVehiclePartPosition> {
                    HotVehiclePartPosition.SUPPORT_WHEELS,
                    HotVehiclePartPosition.DRIVE_WHEELS,
                    HotVehiclePartPosition.ENGINE,
                    HotVehiclePartPosition.FRAME };
                // Random float keys shuffle the four positions, so the parts of one set do not
                // always come out in the same order.
                posList = posList.OrderBy(x => Random.Range(0f, float.MaxValue)).ToList();

                foreach(var pos in posList)
                {
                    switch (pos)
                    {
                        case HotVehiclePartPosition.FRAME:
                            var frame = frames.Pop();
                            m_GiftPartsBag.Add(new HotVehicleGiftPart { Part = frame, Position = pos });
                            break;
                        case HotVehiclePartPosition.ENGINE:
                            var engine = engines.Pop();
                            m_GiftPartsBag.Add(new HotVehicleGiftPart { Part = engine, Position = pos });
                            break;
                        case HotVehiclePartPosition.DRIVE_WHEELS:
                            var wheel1 = wheels0.Pop();
                            m_GiftPartsBag.Add(new HotVehicleGiftPart { Part = wheel1, Position = pos });
                            break;
                        case HotVehiclePartPosition.SUPPORT_WHEELS:
                            var wheel2 = wheels1.Pop();
                            m_GiftPartsBag.Add(new HotVehicleGiftPart { Part = wheel2, Position = pos });
                            break;
                    }
                }
            }

            D.GameLog("Filled GiftPartsBag with " + m_GiftPartsBag.Count + " parts!: " + 
                    string.Join(", ", m_GiftPartsBag.Select(x => x.Part + "::" + x.Position).ToArray()), null);
        }
	}
}
