/*
 * Runs the server side of an auction scene as a four-state machine: intro, betting, result, and
 * return to the minigame. Awake registers the states, reads the previous minigame's context (when
 * there is one) for round, elapsed time and background, and subscribes to the result and fox-talk
 * events. OnStartLevel picks the item rules, activates one pedestal layout, chooses and spawns the
 * items, and then enters the intro. Betting hands the items to the player manager, and a gameplay
 * result event moves the machine to RESULT. There, DelayResult charges each winner, gives out
 * crowns or boosts, and catapults the winners to their stands. After the outro it releases
 * OnResultStateUpdate to leave for BACK_TO_MINIGAME.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Frantics.Boosts;
using Frantics.Core;
using static Frantics.Core.GameRules;
using Frantics.PlayerComponents;
using Frantics.TheFox;
using Frantics.UI;
using Frantics.UIClient;
using Frantics.UIServer;
using Frantics.Wrapper;
using GalvoNor;
using GalvoNor.Audio;
using LansaRex;
using LansaRex.Trophies;
using UnityEngine;

namespace Frantics.Auction
{
	public class AuctionGameState : GameStateBase, IAuctionSceneContextInjector
	{
      /// <summary>
      /// States are registered in Awake and normally run in declared order: the intro enters
      /// BETTING, the result event enters RESULT, and OnResultStateUpdate enters BACK_TO_MINIGAME.
      /// </summary>
      public enum EAuctionStates
      {
         INTRO_TO_AUCTION = 9,
         BETTING = 10,
         RESULT = 11,
         BACK_TO_MINIGAME = 12

      }

		/// <summary>
		/// One entry per visible item count. OnStartLevel uses the entry at index min(count, 4) -
		/// 1, and AuctionSigns is indexed by stand number.
		/// </summary>
		[Serializable]
		public class PedestalConfig
		{
			public GameObject MainGameObject;
			public SpawnManager BoostSpawnManager;
			public TMPro.TextMeshProUGUI[] AuctionSigns;
		}

		[SerializeField]
		private BoostPrefabList m_BoostPrefabList;
		[SerializeField]
		protected GameObject m_Visuals;
        [SerializeField]
        protected GameObject m_Pillows;
		[SerializeField]
		private PedestalConfig[] m_PedestalConfig;
		[SerializeField]
		private AuctionBackgroundSelector m_Background;
		/// <summary>
		/// Set in OnStartLevel before SpawnBoosts runs. SpawnBoosts and
		/// CreateBoostInstanceFromPrefab both read it, so neither may run earlier.
		/// </summary>
		private PedestalConfig m_CurrentPedestalConfig;

		/// <summary>
		/// Stored by OnResultGameplay. DelayResult reads its three arrays as parallel: entry k of
		/// PlayerWinnersIndex, WinnersStand and WinnersBid describe the same winner.
		/// </summary>
		private Auction_GameplayResultEvent m_AutionResultEvent;
		private string m_LastMinigameName;
		private Frantics.Core.ServerSceneContext m_LastMinigameContext;
		protected Transform	m_BoostsParent;
		/// <summary>
		/// Caps both the layout choice and the stands that get a sign and a crash position. With 6
		/// items, layout index 3 is used and only stands 0 to 3 get signs.
		/// </summary>
		public const int MAX_AMOUNT_VISIBLE_ITEMS = 4;
		protected AuctionItemsRules m_AuctionItemsRules;
		/// <summary>
		/// Stays 1 unless a previous minigame context supplies its round. It selects the
		/// round-based auction rules.
		/// </summary>
		[SerializeField]
		protected int LastRound = 1;
		/// <summary>
		/// Game time from the previous minigame, used when that game's rules pick a timed auction.
		/// </summary>
		protected float LastTime = 1;
		[SerializeField]
		private float m_HintDuration = 5.5f;
		private List<BoostType> m_BoostsInAuction = new List<BoostType>();
		/// <summary>
		/// Maps stand index to the index of the player who won it. It is filled in DelayResult and
		/// drives the catapult, coin-widget and trophy steps.
		/// </summary>
		private Dictionary<int, int> m_BoostsWinners = new Dictionary<int, int>();
		/// <summary>
		/// Maps item index to the spawn point it was placed at. Adding the same index twice throws.
		/// </summary>
		private Dictionary<int, Transform> m_BoostsPositions = new Dictionary<int, Transform>();
		/// <summary>
		/// Maps stand index to the parent of that stand's sign, which is the catapult target. It
		/// only exists for stands 0 to 3.
		/// </summary>
		private Dictionary<int, Transform> m_CrashPositions = new Dictionary<int, Transform>();
		/// <summary>
		/// Once waitForFinalSpeech is cleared, OnResultStateUpdate leaves RESULT only after
		/// stateTime exceeds this value.
		/// </summary>
		private float m_FinalSpeechLength = 1;
		/// <summary>
		/// Holds OnResultStateUpdate in place until DelayResult has finished its whole sequence.
		/// </summary>
		private bool waitForFinalSpeech = true;
		/// <summary>
		/// Distinct fox voice lines for the items in this auction. PlayItemInfos removes each one
		/// as it plays, so each line plays at most once.
		/// </summary>
		private List<AudioList.Sounds> m_BoostFoxVOs = new List<AudioList.Sounds>();

      public AuctionSceneContext AuctionSceneContext { get; set; }
		protected string m_auctionTutorialAnimation = "UsePhone";
		public AuctionItemsRules CurrentAuctionRules {get{return m_AuctionItemsRules;}}

		/// <summary>
		/// Raised to make the seated fox play its talk animation for lenght seconds. DelayResult
		/// raises it with 0 to return the fox to sitting.
		/// </summary>
		public class AuctionTalkSittingFox : KNBaseEvent {
			public float lenght;
		};

		protected override void Awake()
		{
			base.Awake();

			this.Inject(gameObject);

			// Pillows stay hidden unless AssignAuctionItemsRules finds no previous minigame
			// context.
			if(m_Pillows != null)
			{
				m_Pillows.SetActive(false);				
			}

			// create state
			CreateCoroutineState( EAuctionStates.INTRO_TO_AUCTION, null,OnIntroToAuctionStateEnter, null);
			// Intro and betting run as coroutines. RESULT uses an update callback so it can poll
			// for the end of the final speech.
			CreateCoroutineState( EAuctionStates.BETTING, null, OnBettingStateEnter, OnBettingStateExit );
			CreateState( EAuctionStates.RESULT, OnResultStateUpdate,OnResultStateEnter );
			CreateState( EAuctionStates.BACK_TO_MINIGAME, null,OnBackToMinigameStateEnter, null );

			// Null when the auction was not entered from a minigame. In that case LastRound stays
			// 1 and the rules come from AuctionSceneContext instead.
			m_LastMinigameContext = FlowManager.Instance.LastMinigameContext;
			
			LastRound = 1;

			if(m_LastMinigameContext != null)
			{
				LastRound = m_LastMinigameContext.GameState.CurrentRound;
				LastTime = m_LastMinigameContext.GameState.GameTimePassed;
				m_LastMinigameName = EnabledGames.Instance.GetMinigame(m_LastMinigameContext.LevelId).levelName;
				if(m_Background)
				{
					m_Background.SetBackground(EnabledGames.Instance.GetMinigame(m_LastMinigameContext.LevelId).levelName);
				}
			}

			// OnResultGameplay is the only place in this class that moves the machine into RESULT.
			KNEvents.Instance.AddListener<Auction_GameplayResultEvent>( OnResultGameplay );
			KNEvents.Instance.AddListener<AuctionTalkSittingFox>( OnFoxSpeakingSitting );

			// always hide this until it becomes activated
			for(int i = 0; i < m_PedestalConfig.Length; ++i)
			{
				// Every layout starts hidden, and OnStartLevel activates exactly one of them.
				m_PedestalConfig[i].MainGameObject.SetActive(false);				
			}
		}

		protected override void Start () 
		{
			base.Start ();
			SceneContext.Fox.FoxDramaController.TriggerMainLayer ( "Sitting", FoxState.Sitting);					
		}

		protected override void OnStartLevel () 
		{
			base.OnStartLevel ();

			// Must run first, because the layout index and the item list below both come from
			// these rules.
			AssignAuctionItemsRules();
			
			// auction room selection
			m_CurrentPedestalConfig = m_PedestalConfig[Mathf.Min(m_AuctionItemsRules.ItemsCountInAuction, MAX_AMOUNT_VISIBLE_ITEMS) - 1];
			// Example: 2 items selects m_PedestalConfig[1], and 7 items selects
			// m_PedestalConfig[3]. A count of 0 would give index -1, so the rules must request at
			// least one item.
			m_CurrentPedestalConfig.MainGameObject.SetActive(true);
			
			m_BoostsInAuction = m_AuctionItemsRules.Items;

			// handle minigames with level-items mapping and item pack history
			var levelNameToItemMap = m_AuctionItemsRules.LevelNamesToItemMap;
			// The newest history entries are walked first, keeping mapped items that are in the
			// pool, unique, and within the count. The shuffled pool then fills any remaining
			// slots. Example with count 3, where the newest games map to Y then X and the pool is
			// X, Y, Z, W: Y and X are kept, then one of Z or W is added.
			if(m_AuctionItemsRules.PickItemsBasedOnHistory)
			{
				var history = FlowManager.Instance.GetGamesPlayedHistory();
				var itemsInHistory = new List<BoostType>();
				
				for (int i = history.Count - 1; i >= 0; --i)
				{
					var item = GetBoostTypeFromLevelName(history[i], levelNameToItemMap);
					if (m_BoostsInAuction.Contains(item) && !itemsInHistory.Contains(item) && itemsInHistory.Count < m_AuctionItemsRules.ItemsCountInAuction)
					{
						itemsInHistory.Add(item);
					}
				}
				
				m_BoostsInAuction.Shuffle();
				for (int i = 0; i < m_BoostsInAuction.Count; ++i)
				{
					var item = m_BoostsInAuction[i];
					if (!itemsInHistory.Contains(item) && itemsInHistory.Count < m_AuctionItemsRules.ItemsCountInAuction)
					{
						itemsInHistory.Add(item);
					}
				}
				
				// The final shuffle means stand order does not follow history order.
				itemsInHistory.Shuffle();
				m_BoostsInAuction = itemsInHistory;
			}
			else if(m_BoostsInAuction.Count > m_AuctionItemsRules.ItemsCountInAuction)
			{//if we have more boosts than the auction asks for, we randomize them and take the requested count.
				m_BoostsInAuction.Shuffle();
				m_BoostsInAuction = new List<BoostType>(m_BoostsInAuction.Take(m_AuctionItemsRules.ItemsCountInAuction));
			}

			// evaluate
			SpawnBoosts();


			// Entered only after the items are spawned, so the intro plays with the pedestals
			// already filled.
			ChangeState(EAuctionStates.INTRO_TO_AUCTION);


			// debug the coins we get
			if( AuctionRules.Instance.DBG_AddCoins )
			{
				// Debug switch that gives every player 100 extra coins.
				foreach(ServerPlayer player in m_PlayerManager.Players)
				{
					player.PlayerData.CoinsCount += 100;
				}
			}
		}

		/// <summary>
		/// When coming from a minigame, a ROUND auction mode uses the round, and any other mode
		/// uses elapsed time. Without a minigame, the pillows are shown and round rules are used
		/// with LastRound left at 1.
		/// </summary>
		protected virtual void AssignAuctionItemsRules()
		{
			if(m_LastMinigameContext != null)
			{
				m_AuctionItemsRules = m_LastMinigameContext.GameRules.AuctionMode == GameRules.EAuctionMode.ROUND
					? m_LastMinigameContext.GameRules.GetRulesForRoundAuction(m_LastMinigameContext.Config.Mode, LastRound)
						: m_LastMinigameContext.GameRules.GetRulesForTimedAuction(m_LastMinigameContext.Config.Mode, LastTime);
				
			}else{
				if(m_Pillows != null)
				{
					m_Pillows.SetActive(true);
				}
				m_AuctionItemsRules = AuctionSceneContext.GameRules.GetRulesForRoundAuction(AuctionSceneContext.Config.Mode, LastRound);
			}
		}

		/// <summary>
		/// Returns the previous minigame's context when there is one, otherwise the auction scene's
		/// own context.
		/// </summary>
		private ServerSceneContext CurrentAuctionContext
		{
			get 
			{
				if(m_LastMinigameContext != null)
				{
					return m_LastMinigameContext;
				}
				return AuctionSceneContext;
			}
		}

		/// <summary>
		/// For each item: records its fox line once (skipping NONE), spawns it, and for stands
		/// below 4 stores the crash position and writes the localized upper-case name on the sign.
		/// </summary>
		protected virtual void SpawnBoosts()
		{
			for(int i = 0; i < m_AuctionItemsRules.ItemsCountInAuction; i++)
			{
				var boostPrefab = m_BoostPrefabList.GetBoostPrefab(m_BoostsInAuction[i]);

				var boostInfo = BoostItemFactory.Instance.GetBoostInfo(m_BoostsInAuction[i]);
				if (boostPrefab.foxVO != AudioList.Sounds.NONE && !m_BoostFoxVOs.Contains(boostPrefab.foxVO))
				{
					m_BoostFoxVOs.Add(boostPrefab.foxVO);
				}

				CreateBoostInstanceFromPrefab(i);
				if ( i < MAX_AMOUNT_VISIBLE_ITEMS ) 
				{
					m_CrashPositions[i] = m_CurrentPedestalConfig.AuctionSigns[i].transform.parent;
					m_CurrentPedestalConfig.AuctionSigns[i].SetNapText(boostInfo.DisplayName.NapLocalizedUpper());
				}
			
			}
		}

		/// <summary>
		/// Spawn points are taken in call order from the layout's BoostSpawnManager. The order
		/// SpawnBoosts calls this method therefore decides which point each item gets.
		/// </summary>
		protected virtual GameObject CreateBoostInstanceFromPrefab(int index)
		{
			var boostPrefab = m_BoostPrefabList.GetBoostPrefab(m_BoostsInAuction[index]);

			var boost = Instantiate(boostPrefab.prefab) as GameObject;
			var transform = m_CurrentPedestalConfig.BoostSpawnManager.GetNextSpawnPoint();

			m_BoostsPositions.Add(index, transform);

			boost.transform.position = transform.position;
			boost.transform.rotation = transform.rotation;

			boost.transform.parent = m_BoostsParent;
			return boost;
		}

		/// <summary>
		/// Linear search where the first matching LevelName wins. The comparison is exact and
		/// case-sensitive. A null map or no match gives Undefined.
		/// </summary>
		private BoostType GetBoostTypeFromLevelName(string levelName, List<LevelNameToItem> LevelNamesToItemMap)
		{
			if(LevelNamesToItemMap == null) { return BoostType.Undefined; }
			
			foreach (var levelNameMap in LevelNamesToItemMap)
			{
				if(levelNameMap.LevelName.Equals(levelName)) { return levelNameMap.Item; }
			}
			
			return BoostType.Undefined;
		}

		/// <summary>
		/// Runs alongside the intro clip and calls the ZoomedOnFox hook 2 seconds into it.
		/// </summary>
		private IEnumerator ZoomedOnFoxCR()
		{
			yield return new WaitForSeconds(2f);
			ZoomedOnFox();			
		}
		
		/// <summary>
		/// Empty hook for subclasses, called by ZoomedOnFoxCR.
		/// </summary>
		protected virtual void ZoomedOnFox()
		{

		}

		/// <summary>
		/// Waits a random delay between the x and y of FoxVOAboutItemsDelay, then plays one random
		/// unplayed line and starts a fresh copy of itself before breaking. The loop body therefore
		/// runs once per coroutine. The chain stops when no lines remain or the state has reached
		/// RESULT or BACK_TO_MINIGAME.
		/// </summary>
		IEnumerator PlayItemInfos() 
		{			
			while(true) {
				yield return new WaitForSeconds(UnityEngine.Random.Range(AuctionRules.Instance.FoxVOAboutItemsDelay.x, AuctionRules.Instance.FoxVOAboutItemsDelay.y));
				if (m_BoostFoxVOs.Count == 0) { break; }
				if (CurrentState == EAuctionStates.RESULT || CurrentState == EAuctionStates.BACK_TO_MINIGAME) { break; }

				var nextVO = m_BoostFoxVOs.Random();
				m_BoostFoxVOs.Remove(nextVO);
				yield return StartCoroutine(SceneContext.Fox.FoxDramaController.PlayFoxClip("ItemsIntro", nextVO));
				
				StartCoroutine(PlayItemInfos());
				break;
			}
		}
		
		private void OnFoxSpeakingSitting (AuctionTalkSittingFox e)
		{
			StartCoroutine(FoxTalk(e.lenght));
		}
		
		/// <summary>
		/// Polls at fixed-update steps only while the animator is both outside "Sitting Fox" and in
		/// a transition. It then sets the talk trigger, waits for length seconds, and swaps back to
		/// the sitting trigger.
		/// </summary>
		private IEnumerator FoxTalk ( float length ) { 
			
			Animator foxAnimator = SceneContext.Fox.FoxAnimator;
			while (foxAnimator.GetCurrentAnimatorStateInfo(0).fullPathHash != Animator.StringToHash("Sitting Fox")
			       && foxAnimator.IsInTransition(0))
			{
				yield return new WaitForFixedUpdate();
			}

			if(foxAnimator != null && foxAnimator.gameObject.activeInHierarchy)
				foxAnimator.SetTrigger("AUCTION_talk");
						
			yield return new WaitForSeconds(length);

			if(foxAnimator != null && foxAnimator.gameObject.activeInHierarchy)
			{
				foxAnimator.ResetTrigger("AUCTION_talk");
				foxAnimator.SetTrigger("AUCTION_sitting");
			}
			yield return null;
		}

		/// <summary>
		/// The event is stored before the state change because DelayResult, started from the RESULT
		/// entry, reads it.
		/// </summary>
		private void OnResultGameplay(Auction_GameplayResultEvent e)
		{
			m_AutionResultEvent = e;
			ChangeState(EAuctionStates.RESULT);
		}

		// INTRO_TO_AUCTION
		protected virtual IEnumerator OnIntroToAuctionStateEnter(FSMState fromState)
		{
			D.GameLog("OnIntroToAuctionStateEnter - fromState: " + (fromState != null ? fromState.name : "NULL"), null);

			// Widgets are hidden, players are woken, and clients are told to watch the shared
			// screen before any fox speech starts.
			SceneContext.ServerUI.AnimateChangeWidgetsMode(AvatarWidgetMode.HIDDEN);

			m_PlayerManager.ChangeAllPlayerState(AuctionPlayer.EPlayerState.WAKE_UP);
			SceneContext.GenericServersideClientStateManager.UpdateAllClientStatesUI( UIClientStates.LOOK_AT_TV );
			
			// Without fast play: fox camera, intro clip, main camera, a 1-second pause, then the
			// rules' item line if one is set.
			if(!ServerPrefs.Instance.FastPlay)
			{
				AuctionSceneContext.SpecificCameraController.SwitchToFoxCamera();
				StartCoroutine(ZoomedOnFoxCR());
				yield return StartCoroutine(SceneContext.Fox.FoxDramaController.PlayFoxClip("Intro"));
				AuctionSceneContext.SpecificCameraController.SwitchToMainCamera();
				yield return new WaitForSeconds(1f);
				
				if (m_AuctionItemsRules.ItemsFoxVO != AudioList.Sounds.NONE)
				{
					yield return StartCoroutine(SceneContext.Fox.FoxDramaController.PlayFoxClip("ItemsIntro", m_AuctionItemsRules.ItemsFoxVO));
					yield return new WaitForSeconds(0.2f);
				}
			} else if(AuctionSceneContext.LevelName == EssentialSceneNames.SCENE_INTERMEZZO_CROWNAUCTION) {
				// In fast play, only the crown auction scene still plays a short intro, using a
				// random exclamation.
				yield return StartCoroutine((SceneContext.Fox.FoxDramaController).PlayFoxClip("Intro", (AudioList.Sounds)(SceneContext.Fox.FoxDramaController).GetRandomExclamation()));
				AuctionSceneContext.SpecificCameraController.SwitchToMainCamera();
			}
			
			// A non-empty previous minigame name means an in-game auction. Otherwise the crown
			// auction hint keys and sound are used.
			var ingameAuction = !string.IsNullOrEmpty(m_LastMinigameName);
			if (ShouldShowAuctionInstruction())
			{
				KNEvents.Instance.Raise( new UIServerMessageWidget.ShowHintEvent(){ m_setup = new HintSetup() { titleText = ingameAuction ? "AUCTION_HOWTOWIN_HEADER" : "AUCTION_CROWN_HOWTOWIN_HEADER",
                                                                                           hintText = ingameAuction ? "AUCTION_HOWTOWIN_DESC" : "AUCTION_CROWN_HOWTOWIN_DESC", 
														   hintPosition = HintSetup.HintPosition.CENTER}} );
				yield return new WaitForSeconds(0.3f);
				var hintSound = AudioHelper.PlayAudio(ingameAuction ? AudioList.Sounds.AUCTION_INS_HOWTOWIN : AudioList.Sounds.AUCTION_INS_CROWN_HOWTOWIN);
				// The hint stays up for the length of its sound, or 1 second if no sound object
				// came back.
				yield return new WaitForSeconds(hintSound != null ? hintSound.ClipLength : 1.0f);
				HideHint();
				OnHintHidden();
			}

			ChangeState( EAuctionStates.BETTING );
		}

		/// <summary>
		/// ALWAYS gives true. ONLY_FIRST_PACK gives true until OnHintHidden sets the pack flag.
		/// NEVER gives false. Any other mode falls back to true.
		/// </summary>
		protected virtual bool ShouldShowAuctionInstruction()
		{
			switch (ServerPrefs.Instance.TutorialMode)
			{
				case ServerPrefs.TUTORIAL_MODE_ALWAYS:
					return true;
					
				case ServerPrefs.TUTORIAL_MODE_ONLY_FIRST_PACK:
					return !FlowManager.Instance.HasPlayedAuctionTutorialInCurrentPack;
					
				case ServerPrefs.TUTORIAL_MODE_NEVER:
					return false;
					
				default:
					return true;
			}
		}

		protected virtual void OnHintHidden()
		{
			FlowManager.Instance.HasPlayedAuctionTutorialInCurrentPack = true;
		}
		
		/// <summary>
		/// ShowAuctionControlTutorial is set after the control tutorial has been shown, so a true
		/// value suppresses it. Otherwise it shows in ALWAYS mode, or in ONLY_FIRST_PACK mode while
		/// this level's play count is 0. OnBackToMinigameStateEnter raises that count.
		/// </summary>
		private bool ShouldShowAuctionTutorial
		{
			get
			{
				if(ServerPrefs.Instance.ShowAuctionControlTutorial)
				{
					return false;
				}

				D.GameLog(string.Format("ShouldShowAuctionTutorial - tutmode: {0}, playCount: {1}",
				                        ServerPrefs.Instance.TutorialMode,
				                        ServerPrefs.Instance.GetMinigamePlayCount(AuctionSceneContext.LevelName).PlayCount), null);
				return ServerPrefs.Instance.TutorialMode == ServerPrefs.TUTORIAL_MODE_ALWAYS ||
					(ServerPrefs.Instance.TutorialMode == ServerPrefs.TUTORIAL_MODE_ONLY_FIRST_PACK && ServerPrefs.Instance.GetMinigamePlayCount(AuctionSceneContext.LevelName).PlayCount == 0);
			}
		}

		// BETTING
		protected virtual IEnumerator OnBettingStateEnter(FSMState fromState)
		{
			D.GameLog("OnBettingStateEnter - fromState: " + (fromState != null ? fromState.name : "NULL"), null);

			if(ShouldShowAuctionTutorial)
			{
				// The control tutorial animation plays for a fixed 7.5 seconds before betting
				// begins.
				AuctionSceneContext.ServerUI.DisplayTutorialAnimation(m_auctionTutorialAnimation);

				yield return new WaitForSeconds(7.5f);
				AuctionSceneContext.ServerUI.HideAnyTutorialAnimation(false);

				ServerPrefs.Instance.ShowAuctionControlTutorial = true;
			}

			UISubtitles.Instance.SetSubtitlePos (SubtitlePosition.UP);
			SceneContext.ServerUI.AnimateChangeWidgetsMode(AvatarWidgetMode.FOLLOWING);
			// The item voice-line chain starts with betting and stops by itself once RESULT is
			// reached.
			StartCoroutine(PlayItemInfos());

			((AuctionPlayerManager)AuctionSceneContext.PlayerManager).BeginAuctions( m_BoostsInAuction );
			// If the UI timeout expires, ForceEndAuction is called. OnBettingStateExit cancels the
			// timeout so it cannot fire after betting ends.
			m_UIServer.StartActionTimeout(((AuctionPlayerManager)m_PlayerManager).ForceEndAuction);
		}

		private void OnBettingStateExit(FSMState toState)
		{
			m_UIServer.CancelActionTimeout();
			SceneContext.ServerUI.AnimateChangeWidgetsMode(AvatarWidgetMode.HIDDEN);
		}

		// RESULT
		private void OnResultStateEnter(FSMState fromState)
		{
			D.GameLog("OnResultStateEnter - fromState: " + (fromState != null ? fromState.name : "NULL"), null);

			SceneContext.ServerUI.AnimateChangeWidgetsMode(AvatarWidgetMode.HIDDEN);

			// The intro hint could still be showing if betting ended early, so it is hidden here
			// as well.
			HideHint();
			StartCoroutine(DelayResult());
		}

		private void OnResultStateUpdate()
		{
			if (waitForFinalSpeech) { return; }
			// Because waitForFinalSpeech is checked first, this comparison only matters after
			// DelayResult has completed.
			if (stateTime > m_FinalSpeechLength)
			{
				ChangeState(EAuctionStates.BACK_TO_MINIGAME);
			}
		}

		private IEnumerator DelayResult()
		{
			yield return new WaitForSeconds(0.5f);
			
			// Main
			var players = m_PlayerManager.Players;
			// Each player is looked up in PlayerWinnersIndex, and -1 means they lost. Example:
			// indices [2,0], stands [1,3], bids [5,8]. Player 0 pays 8 for stand 3, player 2 pays
			// 5 for stand 1, and player 1 loses.
			for(int i = 0; i < players.Count; ++i)
			{
				var serverPlayerIndex = Array.FindIndex( m_AutionResultEvent.PlayerWinnersIndex, element => element == i );
				var playerData = m_PlayerManager.GetPlayerFromIndex(i).PlayerData;
				if( serverPlayerIndex >= 0)
				{
					// Players who won pay their bid
					playerData.CoinsCount -= m_AutionResultEvent.WinnersBid[serverPlayerIndex];
					if (m_BoostsInAuction[m_AutionResultEvent.WinnersStand[serverPlayerIndex]] == BoostType.Crown)
					{
						playerData.CrownsCount += 1;
					}
					else if (m_BoostsInAuction[m_AutionResultEvent.WinnersStand[serverPlayerIndex]] == BoostType.DoubleCrown)
					{
						playerData.CrownsCount += 2;
					}
					else
					{
						// Existing boosts are cleared first, so a player who wins a boost holds
						// only that boost afterwards.
						playerData.ClearBoosts();
						playerData.AddBoost( m_BoostsInAuction[m_AutionResultEvent.WinnersStand[serverPlayerIndex]] );
					}

					// Dictionary.Add throws on a repeated key, so no two winners may share a
					// stand.
					m_BoostsWinners.Add(m_AutionResultEvent.WinnersStand[serverPlayerIndex], i);
					D.GameLog("DelayResult - player: " + i + " wins stand " + m_AutionResultEvent.WinnersStand[serverPlayerIndex] + " (" + m_BoostsInAuction[m_AutionResultEvent.WinnersStand[serverPlayerIndex]] + ") for " + m_AutionResultEvent.WinnersBid[serverPlayerIndex] + ", coins left: " + playerData.CoinsCount, null);

					m_PlayerManager.UpdateClientState(playerData.Guid, AuctionUIClientStates.WIN);
				}
				else
				{
					m_PlayerManager.UpdateClientState(m_PlayerManager.GetPlayerFromIndex(i).Guid, AuctionUIClientStates.LOSE);
				}

			}

			//Loop
			int boostIndex = 0;
			// Winners are catapulted in stand order, 0.4 seconds apart. In the example above,
			// stand 1 goes at 0 seconds and stand 3 at 0.4 seconds.
			for(int i = 0; i < m_BoostsInAuction.Count; i++)
			{
				if(m_BoostsWinners.ContainsKey(i))
				{
					float delay = boostIndex * 0.4f;
					((AuctionPlayerManager)m_PlayerManager).CatapultPlayer(m_BoostsWinners[i], m_CrashPositions[i], delay);
					boostIndex++;
				}
			}

			yield return new WaitForSeconds(3.0f);

			AuctionSceneContext.SpecificCameraController.SwitchToPillarCamera();
			yield return new WaitForSeconds(0.5f);

			foreach(var player in m_PlayerManager.Players)
			{
				var AuctionPlayer = (AuctionPlayer)player;
				AuctionPlayer.ShowAvatarWidget(false, true);
				AuctionPlayer.SetWidgetOffset(AuctionSceneContext.SpecificPlayerManager.GetAvatarWidgetOffset());
			}
			yield return new WaitForSeconds(0.25f);

			AuctionPlayer localPlayer;
			int playerStandMagicNumber, winningAmount;
			for(int i = 0; i < m_BoostsInAuction.Count; i++)
			{
				if(m_BoostsWinners.ContainsKey(i))
				{
					// The bid is found again by looking up the stand in WinnersStand. An index
					// outside WinnersBid is logged, and that widget is skipped.
					playerStandMagicNumber = Array.FindIndex(m_AutionResultEvent.WinnersStand, element => element == i );
					localPlayer = (AuctionPlayer)m_PlayerManager.GetPlayerFromIndex(m_BoostsWinners[i]);
					if( playerStandMagicNumber < 0 || playerStandMagicNumber >= m_AutionResultEvent.WinnersBid.Length)
					{
						D.CoreError("playerStandMagicNumber " + playerStandMagicNumber + " not valid - m_AutionResultEvent.WinnersBid.Length: " + m_AutionResultEvent.WinnersBid.Length, null);
					}else
					{
						winningAmount =  m_AutionResultEvent.WinnersBid[playerStandMagicNumber];
						localPlayer.ShowCoinsSpentWidget(winningAmount);
						yield return new WaitForSeconds(0.35f);
					}
				}
			}

			yield return new WaitForSeconds(3.0f);
			
			for(int i = 0; i < m_BoostsInAuction.Count; i++)
			{
				if(m_BoostsWinners.ContainsKey(i))
				{
					localPlayer = (AuctionPlayer)m_PlayerManager.GetPlayerFromIndex(m_BoostsWinners[i]);
					localPlayer.HideCoinsSpentWidget();
				}
			}
			SceneContext.ServerUI.AnimateChangeWidgetsMode(AvatarWidgetMode.HIDDEN);

			// The trophy is unlocked only when every stand was won and at least one player is not
			// AI-controlled.
			if (m_BoostsWinners.Count == m_BoostsInAuction.Count)
			{
				if (players.Any(p => !p.PlayerData.IsControlledByAI))
				{
					TrophyManager.Instance.UnlockFranticsTrophy(TrophiesType.HUMAN_BALANCE);
				}
			}

			UISubtitles.Instance.SetSubtitlePos (SubtitlePosition.DOWN);

			if (!ServerPrefs.Instance.FastPlay)
			{		
        AuctionSceneContext.SpecificCameraController.SwitchToFoxCamera();
        yield return new WaitForSeconds(0.75f);

        yield return StartCoroutine(SceneContext.Fox.FoxDramaController.PlayFoxClip ("Outro"));

        yield return new WaitForSeconds(1f);
      }
			// Clearing the flag lets OnResultStateUpdate leave RESULT. The event with length 0
			// sends the fox straight back to sitting.
			waitForFinalSpeech = false;
			KNEvents.Instance.Raise( new AuctionTalkSittingFox() {lenght = 0} );
		}

		// BACK_TO_MIINIGAME
		protected virtual void OnBackToMinigameStateEnter(FSMState fromState)
		{
			D.GameLog("OnBackToMinigameStateEnter - fromState: " + (fromState != null ? fromState.name : "NULL"), null);
			
			// Raises the play count that ShouldShowAuctionTutorial checks in later visits.
			ServerPrefs.Instance.AddMinigamePlayCount(AuctionSceneContext.LevelName);

      // With no previous minigame, the level is completed directly. Otherwise the scene is
      // unloaded behind a transition cover.
      if(string.IsNullOrEmpty( m_LastMinigameName )) 
      {
        DisableGameObjects();
        FlowManager.Instance.CompleteLevel(SceneContext.LevelName, null, false);
      } else 
      {
        StartCoroutine(TransitionBackToGame());
      }
		}

    protected void DisableGameObjects()
    {
		// Camera.main is captured first because once its enabled flag is cleared, Camera.main no
		// longer returns it, and its GameObject could not be deactivated.
		Camera camera = Camera.main; //The camera belong to Auction-scene
		Camera.main.enabled = false;
      ((AuctionPlayerManager)m_PlayerManager).HidePlayers();
		camera.gameObject.SetActive(false);
		m_Visuals.SetActive(false);
    }

		private IEnumerator TransitionBackToGame()
		{
			// The cover is awaited first, so the scene objects are disabled and unloaded behind
			// it.
			yield return StartCoroutine(TransitionCover.Instance.ShowCover(false));
      DisableGameObjects();

      FlowManager.Instance.UnloadInminigameAuction(GetSceneName());
		}

		/// <summary>
		/// Subclasses can override this to name the scene that TransitionBackToGame unloads.
		/// </summary>
		protected virtual string GetSceneName()
		{	
			return EssentialSceneNames.SCENE_AUCTION;
		}

		/// <summary>
		/// Called after the intro hint and on entering RESULT.
		/// </summary>
		public void HideHint(){
			KNEvents.Instance.Raise( new UIServerMessageWidget.HideHintEvent() );
		}

		public void IntroAnimationComplete()
		{
			
		}
	}
}
