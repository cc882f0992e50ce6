/*
 * Server-side player manager for the rocket mode that runs the assemble phase. InitAssemble resets
 * players, sets up race statistics, can give default parts, picks a random starting player and
 * hands the players to the assemble manager. ActivateNextPlayerAssembleTurn then moves the active
 * index one player at a time and gifts a part to each, until enough rounds have passed. Most gifts
 * come from a bag that is refilled in shuffled groups when empty, but the player picked by
 * FindHighScoringPlayer gets a pointy hat boost instead. Gyro axis messages are forwarded to
 * movement updates.
 */
#define FG_ROCKET
using Frantics.PlayerComponents;
using GalvoNor;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Frantics.Rocket
{
	[RequireComponent(typeof(RaceStatisticsTracker))]
	public class RocketPlayerManager : ServerPlayerManager, IRocketSceneContextInjector
	{
		public RocketServerSceneContext Rocket { get; set; }

		/// <summary>
		/// -1 means no assemble has started; the index marks the player whose turn opens each
		/// round.
		/// </summary>
		int		m_AssembleStartPlayerIdx = -1;
		/// <summary>
		/// -1 means no player's turn, so AssembleUpdateClientUI puts every client into the waiting
		/// state.
		/// </summary>
		int		m_AssembleActivePlayerIdx = -1;
		int		m_AssembleRoundIdx = -1;
		/// <summary>
		/// Parts are drawn from the end of the list, so the last part added is handed out first.
		/// </summary>
		List<RocketPartGift>	m_GiftPartsBag = new List<RocketPartGift>();
		RaceStatisticsTracker	m_RaceStats;
		/// <summary>
		/// Stays null until FindHighScoringPlayer runs, and while it is null no one gets the pointy
		/// hat.
		/// </summary>
		ServerPlayer			m_HighScoringPlayer;

		protected override void	Awake()
		{
			base.Awake();
			// Injection line.
			this.Inject(this.gameObject);
			KNEvents.Instance.AddListener<RocketGyroAxisMessageEvent>(OnGyroAxisMessage);
			// RequireComponent guarantees this component exists on the same GameObject.
			m_RaceStats = GetComponent<RaceStatisticsTracker>();
		}

		// HACK: Order of registering movement...
		void	OnGyroAxisMessage(RocketGyroAxisMessageEvent e)
		{
			UpdateMovementForID(e.PlayerGuid, e.Message);
		}

		public void	InitAssemble(bool giveDefaultParts)
		{
			this.ResetPlayers();
			m_RaceStats.Init(this.PlayerCount);
			foreach (RocketPlayer rp in this.Players)
			{
				if (giveDefaultParts)
				{
					// Default parts are fetched again for each player, so no player shares a list
					// with another.
					var defaultParts = Rocket.PartManager.GetDefaultParts();
					rp.ApplyParts(defaultParts);
				}
				rp.ChangeState(RocketPlayer.EPlayerState.ASSEMBLE);
				rp.StartFrameIdleMovement();
			}

            // The integer Random.Range excludes its upper bound, so the start index falls in [0,
            // Count).
            m_AssembleActivePlayerIdx = m_AssembleStartPlayerIdx = UnityEngine.Random.Range(0, this.Players.Count);
			m_AssembleRoundIdx = 0;

			Rocket.AssembleManager.InitAssemble(Players);
		}

		/// <summary>
		/// Returns true when the race should start. For example, with 3 players, start index 1 and
		/// AssembleRoundsCount 1: a first call with false gifts player 1; calls with true then gift
		/// players 2 and 0. The next call wraps back to 1, the round count becomes 1, and it
		/// returns true without gifting.
		/// </summary>
		public bool		ActivateNextPlayerAssembleTurn(bool incrementPlayerIdx)
		{
			bool shouldStartRace = false;
			bool firstPlayerTurn = false;

			if (incrementPlayerIdx)
			{
				// The modulo wraps the index back to 0 after the last player.
				m_AssembleActivePlayerIdx = (m_AssembleActivePlayerIdx + 1) % this.Players.Count;
				firstPlayerTurn = (m_AssembleActivePlayerIdx == m_AssembleStartPlayerIdx);
				m_AssembleRoundIdx += firstPlayerTurn ? 1 : 0;
			}

			// The round limit is checked only when the index has just wrapped to the start player,
			// so a call with incrementPlayerIdx false always gifts.
			if (firstPlayerTurn && m_AssembleRoundIdx >= RocketRules.Instance.AssembleRoundsCount)
			{
				m_AssembleActivePlayerIdx = -1;
				AssembleUpdateClientUI();
				shouldStartRace = true;
			}
			else
			{
				StartActivePlayerGifting();
				AssembleUpdateClientUI();
			}

			return shouldStartRace;
		}

		void	StartActivePlayerGifting()
		{
			// Refill only when empty; if the refill adds nothing, GetPartFromGiftBag indexes -1
			// and throws ArgumentOutOfRangeException.
			if (m_GiftPartsBag.Count == 0)
			{
				FillGiftBag();
			}

			// Players must hold RocketPlayer instances, or this cast throws.
			RocketPlayer player = (RocketPlayer)Players[m_AssembleActivePlayerIdx];
			RocketPartGift gift = null;

			// The high scorer gets a newly made pointy hat, and the bag is not touched.
			if (player == m_HighScoringPlayer)
			{
				gift = GetPointyHatPart();
			}
			else
			{
				gift = GetPartFromGiftBag();
			}
			
			// show UI description
			Rocket.SpecificServerUI.ShowPartDescription(gift, player);

			// REMOVE ID
			if (gift.Part.PartType == RocketPartType.BOOST_ITEM)
			{
				// The loop runs backwards so RemoveAt does not shift entries not yet visited. It
				// removes every bag entry with the same boost item type as the gift, so that type
				// is not handed out again from this bag.
				for (int i=m_GiftPartsBag.Count-1 ; i>=0 ; i--)
				{
					if (m_GiftPartsBag[i].Part.PartType == RocketPartType.BOOST_ITEM)
					{
						RocketBoostItem rbi = (RocketBoostItem)m_GiftPartsBag[i].Part;
						if (rbi.Type == ((RocketBoostItem)gift.Part).Type)
						{
							m_GiftPartsBag.RemoveAt(i);
						}
					}
				}
			}

			// trigger gifting timeline
			StartCoroutine(Rocket.AssembleManager.PresentGiftPart(gift, player));
			AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_THINKING, player.AvatarInfo.AvatarID, false);
		}

		RocketPartGift	GetPartFromGiftBag()
		{
			// Taking from the end makes removal cheap; the bag's order decides who gets what.
			RocketPartGift part = m_GiftPartsBag[m_GiftPartsBag.Count - 1];
			m_GiftPartsBag.RemoveAt(m_GiftPartsBag.Count - 1);
			return part;
		}

		RocketPartGift GetPointyHatPart()
		{
			RocketBoostItem pointyHatBoost = Rocket.PartManager.GetBoostItem(RocketBoostItem.BoostItemType.POINTY_HAT);
			return new RocketPartGift { Part = pointyHatBoost, Position = RocketPartPosition.BOOST_ITEM };
		}

		void	AssembleUpdateClientUI()
		{
			for (int i=0 ; i<this.Players.Count ; i++)
			{
				RocketPlayer player = (RocketPlayer)Players[i];
				// Exactly one player is marked as active, and none is when the index is -1.
				player.ClientState.IsPlayersTurn = (i == m_AssembleActivePlayerIdx);
				if (i == m_AssembleActivePlayerIdx)
				{
					UpdateClientState(player.Guid, Frantics.UIClient.UIClientStates.LOOK_AT_TV);
				}
				else
				{
					UpdateClientState(player.Guid, Frantics.UIClient.UIClientStates.WAIT_FOR_OTHER_PLAYERS);
				}
			}
		}

		public void	FindHighScoringPlayer()
		{
			// Sort by points from high to low, then keep every player tied with the top score and
			// pick one at random. For example, with points 5, 7 and 7, one of the two players on 7
			// is chosen, each with equal odds.
			List<ServerPlayer> playersOrderedByPoints = Players.OrderByDescending(p => p.PlayerData.PointsCount).ToList();

			// FindMultiplePlayersWithHighScore
			List<ServerPlayer> multiplePlayersWithHighScore = playersOrderedByPoints.Where(p => p.PlayerData.PointsCount == playersOrderedByPoints[0].PlayerData.PointsCount).ToList();

			// Get this player for now
			m_HighScoringPlayer = multiplePlayersWithHighScore[UnityEngine.Random.Range(0, multiplePlayersWithHighScore.Count)];
		}

		/// <summary>
		/// Appends every boost item to the current bag. Because draws take from the end, these
		/// boosts come out before the parts already in it. A later FillGiftBag replaces the list
		/// and drops them.
		/// </summary>
		public void	AddBoostToGiftBag(bool excludeDefaultParts = true)
		{
			// fill rest with boost item chances
			List<RocketBoostItem> boosters = Rocket.PartManager.GetAllBoostItems(excludeDefaultParts);
			foreach (RocketBoostItem booster in boosters)
			{
				m_GiftPartsBag.Add(new RocketPartGift { Part=booster, Position=RocketPartPosition.BOOST_ITEM });
			}
		}

		/// <summary>
		/// Replaces the bag with a new list. Each pass adds 1 frame, 1 booster and 2 specials in
		/// random order, and stops once a stack cannot supply a full pass. For example, with 3
		/// frames, 5 boosters and 5 specials, two passes run, leaving 1 special, for 8 parts.
		/// </summary>
		void	FillGiftBag()
		{
			m_GiftPartsBag = new List<RocketPartGift>();

			/// STACKS
			Stack<RocketFrame> frames = new Stack<RocketFrame>(Rocket.PartManager.GetAllFrames(true));
			Stack<RocketBooster> boosters = new Stack<RocketBooster>(Rocket.PartManager.GetAllBoosters(true));
			Stack<RocketSpecial> specials = new Stack<RocketSpecial>(Rocket.PartManager.GetAllSpecials());

			/// FRAMES, BOOSTERS, SPECIALS
			// loop until one stack cannot fill a whole pass
			while (frames.Count > 0 && boosters.Count > 0 && specials.Count > 1)
			{
				// list of part types in order to create
				List<RocketPartPosition> partTypes = new List<RocketPartPosition>(new[]
				{
						RocketPartPosition.FRAME, // frame
						RocketPartPosition.SPECIAL, // special 1
						RocketPartPosition.BOOSTER, // booster
						RocketPartPosition.SPECIAL, // special 2
					});

				// sort part types randomly
				partTypes = partTypes.OrderBy(x => UnityEngine.Random.Range(0.0f, float.MaxValue)).ToList();

				// iterate over part types
				foreach (RocketPartPosition position in partTypes)
				{
					switch (position)
					{
						case RocketPartPosition.FRAME: // Pop Frame
							RocketFrame frame = frames.Pop();
							m_GiftPartsBag.Add(new RocketPartGift { Part = frame, Position = position });
							break;
						case RocketPartPosition.BOOSTER: // Pop Booster
						{
							RocketBooster booster = boosters.Pop();
							m_GiftPartsBag.Add(new RocketPartGift { Part = booster, Position = position });
							break;
						}
						case RocketPartPosition.SPECIAL: // Pop Special
						{
							// A pass starts with at least two specials, so both SPECIAL pops
							// find one on the stack.
							RocketSpecial special = specials.Pop();
							m_GiftPartsBag.Add(new RocketPartGift { Part = special, Position = position });
							break;
						}
					}
				}
			}

			D.GameLog("Filled GiftPartsBag with " + m_GiftPartsBag.Count + " parts!: " + string.Join(", ", m_GiftPartsBag.Select(x => x.Part + "::" + x.Position).ToArray()), null);
		}

		public void	SetPlacement(string guid, byte place, bool finished = true)
		{
			// The client state is looked up by guid and cast to RocketClientState.
			RocketClientState	state = GetClientState<RocketClientState>(guid);

			state.CurrentRacePosition = place;
		}

		public void	EnableAllPlayerWidgets(bool enable)
		{
			for (int i=0 ; i<this.Players.Count ; i++)
			{
				RocketPlayer player = (RocketPlayer)Players[i];
				player.EnableWidget(enable);
			}
		}

		public void	AddToStat(int receivingPlayerID, string giftingPlayerGuid, int addition)
		{
			// Forwards to the tracker that InitAssemble set up with the player count.
			m_RaceStats.AddToStat(receivingPlayerID, giftingPlayerGuid, addition);
		}
	} // class RocketPlayerManager
} // namespace Frantics.Rocket
