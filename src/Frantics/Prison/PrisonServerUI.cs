/*
 * Drives the server-side hint text for the prison game through a state machine whose states show
 * or hide a top-center hint on enter and exit. Player names are read through the injected
 * PrisonSceneContext, whose PlayerManager is cast to PrisonPlayerManager for the left and right
 * player ids, so Start must inject before any name-showing state is entered. A HoldResultEvent
 * listener stores the outcome and, for a single holder, both ids, which the result state reads on
 * enter. The class also shows crown-count badges that follow each player.
 */
using Frantics.UIClient;
using Frantics.UIServer;
using GalvoNor;
using UnityEngine;

namespace Frantics.Prison
{
	public class PrisonServerUI : UIServerGameSpecific, IPrisonSceneContextInjector
	{
		/// <summary>
		/// Values start at 2 and count up from there, so ShowPreCountdownText is 3 and ResultState
		/// is 6; these are the state ids passed to CreateState.
		/// </summary>
		public enum EServerUIState
		{
			ShowHoldDown = 2,
			ShowPreCountdownText,
			ShowCountdownText,
			ShowSelectedPlayers,
			ResultState
		}

		public PrisonSceneContext PrisonSceneContext { get; set; }

		[SerializeField] private GameObject m_LeftPlayerCrownCounter;
		[SerializeField] private GameObject m_LeftPlayer2CrownsIcon;
		[SerializeField] private GameObject m_LeftPlayer1CrownIcon;

		[SerializeField] private GameObject m_RightPlayerCrownCounter;
		[SerializeField] private GameObject m_RightPlayer2CrownsIcon;
		[SerializeField] private GameObject m_RightPlayer1CrownIcon;

		private UIFollower m_LeftPlayerCrownCounterFollower;
		private UIFollower m_RightPlayerCrownCounterFollower;

		private FSMState m_ShowHoldDownState;
		private FSMState m_ShowPreCountdownTextState;
		private FSMState m_ShowCountdownTextState;
		private FSMState m_ShowSelectedPlayersState;
		private FSMState m_ShowResultState;

		/// <summary>
		/// Last hold outcome from OnHoldResult; before any event arrives it holds the enum's zero
		/// value.
		/// </summary>
		private PrisonPlayerManager.HoldResult m_Result;
		/// <summary>
		/// Ids of the single player who held and the one who dropped; they are only written when
		/// exactly one player held, otherwise they keep earlier values.
		/// </summary>
		private string m_SingleHoldID;
		private string m_SingleDropID;

		protected override void Awake()
		{
			base.Awake();

			// If a counter has no UIFollower, the field stays empty and ShowCrownBadges skips
			// setting that side's follow target.
			this.m_LeftPlayerCrownCounterFollower = this.m_LeftPlayerCrownCounter.GetComponent<UIFollower>();
			this.m_RightPlayerCrownCounterFollower = this.m_RightPlayerCrownCounter.GetComponent<UIFollower>();

			m_ShowHoldDownState = CreateState(EServerUIState.ShowHoldDown, null, OnEnterShowHoldDown, OnExitShowHoldDown);
			m_ShowPreCountdownTextState = CreateState(EServerUIState.ShowPreCountdownText, null, OnEnterShowPreCountdownText, OnExitShowPreCountdownText);
			m_ShowCountdownTextState = CreateState(EServerUIState.ShowCountdownText, null, OnEnterShowCountdownText, OnExitShowCountdownText);
			m_ShowSelectedPlayersState = CreateState(EServerUIState.ShowSelectedPlayers, null, OnEnterShowSelectedPlayers, OnExitShowSelectedPlayers);
			m_ShowResultState = CreateState(EServerUIState.ResultState, null, OnEnterShowResultState, OnExitShowResultState);
			
			// Added in Awake, so a hold result is stored even if it arrives before Start.
			KNEvents.Instance.AddListener<PrisonPlayerManager.HoldResultEvent>(OnHoldResult);
		}

		protected override void Start()
		{		
			base.Start();

			// Fills PrisonSceneContext from this object or a parent; the enter handlers
			// dereference it, so they throw if it is still null.
			this.Inject(this.gameObject);
		}

		private void OnEnterShowHoldDown(FSMState from)
		{
			// The cast requires the manager to be a PrisonPlayerManager, otherwise this line
			// throws.
			string formattedLeftPlayerName = UIServerHelper.GetFormattedPlayerName(PrisonSceneContext.PlayerManager.GetDataForPlayer( ((PrisonPlayerManager)PrisonSceneContext.PlayerManager).LeftPlayerGUID ), true);
			string formattedRightPlayerName = UIServerHelper.GetFormattedPlayerName(PrisonSceneContext.PlayerManager.GetDataForPlayer( ((PrisonPlayerManager)PrisonSceneContext.PlayerManager).RightPlayerGUID ), true);
			
			// NapLocalized fills in the two names here, and the hint below turns ShouldLocalize
			// off for the finished text.
			string message = PrisonRules.Instance.PreHoldText.NapLocalized(formattedLeftPlayerName, formattedRightPlayerName);
			
			// The very long stay time keeps the hint up until the matching exit handler calls
			// HideHint.
			GenericUI.MessageWidget.ShowHint(new Frantics.UI.HintSetup()
			                       {
										hintText = message,
										stayOnScreenTime = 9999999,
										hintPosition = Frantics.UI.HintSetup.HintPosition.TOP_CENTER,
										blurEnabled = false,
										ShouldLocalize = false
									});
		}

		private void OnExitShowHoldDown(FSMState to)
		{
			GenericUI.MessageWidget.HideHint();
		}

		/// <summary>
		/// Same as the hold-down hint but with ShowSelectedPlayersText.
		/// </summary>
		private void OnEnterShowSelectedPlayers(FSMState to)
		{
			string formattedLeftPlayerName = UIServerHelper.GetFormattedPlayerName(PrisonSceneContext.PlayerManager.GetDataForPlayer( ((PrisonPlayerManager)PrisonSceneContext.PlayerManager).LeftPlayerGUID ), true);
			string formattedRightPlayerName = UIServerHelper.GetFormattedPlayerName(PrisonSceneContext.PlayerManager.GetDataForPlayer( ((PrisonPlayerManager)PrisonSceneContext.PlayerManager).RightPlayerGUID ), true);
			
			string message = PrisonRules.Instance.ShowSelectedPlayersText.NapLocalized(formattedLeftPlayerName, formattedRightPlayerName);
			
			GenericUI.MessageWidget.ShowHint(new Frantics.UI.HintSetup()
			                       {
										hintText = message,
										stayOnScreenTime = 9999999,
										hintPosition = Frantics.UI.HintSetup.HintPosition.TOP_CENTER,
										blurEnabled = false,
										ShouldLocalize = false
									});
		}
		
		private void OnExitShowSelectedPlayers(FSMState from)
		{
			GenericUI.MessageWidget.HideHint();
		}

		private void OnEnterShowPreCountdownText(FSMState from)
		{
			// PreCountdownText is passed as it is, with ShouldLocalize left at its default.
			GenericUI.MessageWidget.ShowHint(new Frantics.UI.HintSetup()
			                       {
										hintText = PrisonRules.Instance.PreCountdownText,
										stayOnScreenTime = 9999999,
										hintPosition = Frantics.UI.HintSetup.HintPosition.TOP_CENTER,
										blurEnabled = false
									});
		}

		private void OnExitShowPreCountdownText(FSMState to)
		{
			GenericUI.MessageWidget.HideHint();
		}

		private void OnEnterShowCountdownText(FSMState from)
		{

		}

		/// <summary>
		/// Enter shows nothing, but leaving this state still clears whatever hint is up.
		/// </summary>
		private void OnExitShowCountdownText(FSMState to)
		{
			GenericUI.MessageWidget.HideHint();
		}

		private void OnEnterShowResultState(FSMState from)
		{
			// Picks the hint from the result stored by OnHoldResult; any other result shows no
			// hint.
			switch(m_Result)
			{
				case PrisonPlayerManager.HoldResult.BOTH_PLAYERS_HOLD:
				{
					GenericUI.MessageWidget.ShowHint(new Frantics.UI.HintSetup()
					{
						hintText = PrisonRules.Instance.BothHoldText,
						stayOnScreenTime = 9999999,
						hintPosition = Frantics.UI.HintSetup.HintPosition.TOP_CENTER
					});
					break;
				}
				case PrisonPlayerManager.HoldResult.NEITHER_HOLD:
				{
					GenericUI.MessageWidget.ShowHint(new Frantics.UI.HintSetup()
					{
						hintText = PrisonRules.Instance.NeitherHoldText,
						stayOnScreenTime = 9999999,
						hintPosition = Frantics.UI.HintSetup.HintPosition.TOP_CENTER
					});
					break;
				}
				// The betrayal message names the player who let go and the one who held on, read
				// from the ids stored when exactly one player held.
				case PrisonPlayerManager.HoldResult.SINGLE_PLAYER_HOLD:
				{
					// The dropper's name fills BetrayalText's first slot and the holder's name the
					// second.
					string message = PrisonRules.Instance.BetrayalText.NapLocalized( UIServerHelper.GetFormattedPlayerName(PrisonSceneContext.PlayerManager.GetDataForPlayer(m_SingleDropID), true), UIServerHelper.GetFormattedPlayerName(PrisonSceneContext.PlayerManager.GetDataForPlayer(m_SingleHoldID), true));
					GenericUI.MessageWidget.ShowHint(new Frantics.UI.HintSetup()
					{
						hintText = message,
						stayOnScreenTime = 9999999,
						hintPosition = Frantics.UI.HintSetup.HintPosition.TOP_CENTER,
						ShouldLocalize = false
					});
					break;
				}
				default:
				{
					break;
				}
			}
		}
		
		/// <summary>
		/// The result hint is left on screen when this state is exited.
		/// </summary>
		private void OnExitShowResultState(FSMState to)
		{
			
		}
		
		

		private void OnHoldResult(PrisonPlayerManager.HoldResultEvent e)
		{
			m_Result = e.result;

			// Ids are stored only when exactly one player held, taking the first entry of each
			// list, so playersThatDropped must then have at least one entry.
			if(e.playersThatHeld.Count == 1)
			{
				m_SingleHoldID = e.playersThatHeld[0];
				m_SingleDropID = e.playersThatDropped[0];
			}
		}


		/// <summary>
		/// Swaps the {LeftPlayer} and {RightPlayer} tokens for raw PlayerName values, without the
		/// formatting used elsewhere, and logs the original message with both names.
		/// </summary>
		private string ReplaceLeftAndRightPlayerInString(string message)
		{
			string ret = message;
			ret = ret.Replace("{LeftPlayer}", PrisonSceneContext.PlayerManager.GetDataForPlayer(((PrisonPlayerManager)PrisonSceneContext.PlayerManager).LeftPlayerGUID).PlayerName);
			ret = ret.Replace("{RightPlayer}", PrisonSceneContext.PlayerManager.GetDataForPlayer(((PrisonPlayerManager)PrisonSceneContext.PlayerManager).RightPlayerGUID).PlayerName);

			D.GameLog("Insert player names in message = '" + message + "'. Left Player = " + PrisonSceneContext.PlayerManager.GetDataForPlayer(((PrisonPlayerManager)PrisonSceneContext.PlayerManager).LeftPlayerGUID).PlayerName + ". Right Player = " + PrisonSceneContext.PlayerManager.GetDataForPlayer(((PrisonPlayerManager)PrisonSceneContext.PlayerManager).RightPlayerGUID).PlayerName);

			return ret;
		}
		
		public void HideCrownBadges()
		{
			this.m_LeftPlayerCrownCounter.SetActive(false);
			this.m_RightPlayerCrownCounter.SetActive(false);
		}

		/// <summary>
		/// Each side's counter shows only for a count above 0, with the one-crown icon at exactly 1
		/// and the two-crown icon at exactly 2; a count of 3 shows the counter with neither icon,
		/// and 0 hides it.
		/// </summary>
		public void ShowCrownBadges(Transform leftPlayerTransform, Transform rightPlayerTransform, int leftPlayerCrownCount, int rightPlayerCrownCount)
		{
			if(this.m_LeftPlayerCrownCounterFollower)
			{
				this.m_LeftPlayerCrownCounterFollower.GameObjectToFollow = leftPlayerTransform;
			}

			if(this.m_RightPlayerCrownCounterFollower)
			{
				this.m_RightPlayerCrownCounterFollower.GameObjectToFollow = rightPlayerTransform;
			}

			this.m_LeftPlayerCrownCounter.SetActive(leftPlayerCrownCount > 0);
			this.m_LeftPlayer1CrownIcon.SetActive(leftPlayerCrownCount == 1);
			this.m_LeftPlayer2CrownsIcon.SetActive(leftPlayerCrownCount == 2);

			this.m_RightPlayerCrownCounter.SetActive(rightPlayerCrownCount > 0);
			this.m_RightPlayer1CrownIcon.SetActive(rightPlayerCrownCount == 1);
			this.m_RightPlayer2CrownsIcon.SetActive(rightPlayerCrownCount == 2);
		}
	}
}
