/*
 * Connects the Final level's client to the server: Awake finds the FinalClientSceneContext above
 * this object, then subscribes to three events. State updates go to UpdateState, button presses
 * are sent as ButtonDownMessage, and bids are sent as BidMessage, all on the reliable channel. The
 * scene context casts the generic rules and networking to their Final types once and caches the
 * results.
 */
using Frantics.Core;
using GalvoNor;
using UnityEngine;
using UnityEngine.Networking;
using Frantics.UIClient;
using Frantics.Auction;

namespace Frantics.Final
{
	public class FinalClientManager : BaseClientManager, IFinalClientSceneContextInjector
	{
        /// <summary>
        /// Supplies the Final-specific state object for the base manager to hold and update.
        /// </summary>
        protected override BaseClientState InstantiateClientState()
        {
            return new FinalClientState();
        }

		public FinalClientSceneContext FinalClientSceneContext { get; set; }

		protected override void Awake()
		{
			base.Awake();
			// Runs before the listeners are added, so the context is set when button or bid events
			// arrive.
			this.Inject(gameObject);

			KNEvents.Instance.AddListener<FinalStateUpdateMessageEvent>(OnClientStateUpdated);
            KNEvents.Instance.AddListener<OnButtonPressedEvent>(OnButtonDownEvent);

			KNEvents.Instance.AddListener<FinalEvent_OnPlaceBidEvent>(PlayerPlacedBid);
		}
        
		void OnClientStateUpdated(FinalStateUpdateMessageEvent e)
		{
			// The reader's contents are applied through the base UpdateState, which works on the
			// state made by InstantiateClientState.
			UpdateState(e.NetworkReader);
		}

        void OnButtonDownEvent(OnButtonPressedEvent e)
        {
			FinalClientSceneContext.LevelNetworking.SendToServer(new ButtonDownMessage
			{
				ButtonId = e.ButtonID
			}, NetworkSender.Channel.Reliable);
        }

		void PlayerPlacedBid(FinalEvent_OnPlaceBidEvent onPlaceBidEvent)
		{
			// Sends through Networking, the cached FinalNetworking cast, while button presses use
			// the base LevelNetworking.
			FinalClientSceneContext.Networking.SendToServer(new BidMessage
			{
				BidValue = onPlaceBidEvent.bidValue,
				SelectedStand = onPlaceBidEvent.stand
			}, NetworkSender.Channel.Reliable);
		}
	}

	public class FinalClientSceneContext : ClientSceneContext
	{
		public override string LevelName{get{ return "Final";}}

		FinalRules m_FinalRules;
		public FinalRules FinalRules
		{
			get
			{
				// The cast happens only once a non-null value is cached; if GameRules is null it
				// is tried again on the next access. A non-FinalRules value throws
				// InvalidCastException.
				if (m_FinalRules == null)
				{
					m_FinalRules = (FinalRules)GameRules;
				}
				return m_FinalRules;
			}
		}
		FinalNetworking m_FinalNetworking;
		public FinalNetworking Networking
		{
			get
			{
				if (m_FinalNetworking == null)
				{
					m_FinalNetworking = (FinalNetworking)LevelNetworking;
				}
				return m_FinalNetworking;
			}
		}
	}

	public static class FinalClientSceneContextInjector
	{
		public static void Inject(this IFinalClientSceneContextInjector context, GameObject gameObject)
		{
			// Searches this object and its parents. If nothing is found, the property stays null
			// and only a warning is logged.
			context.FinalClientSceneContext = gameObject.GetComponentInParent<FinalClientSceneContext>();
			if (context.FinalClientSceneContext == null)
			{
				D.GameWarning("Missing " + typeof(FinalSceneContext).Name + " in scene!", null);
				return;
			}
		}
	}
}
