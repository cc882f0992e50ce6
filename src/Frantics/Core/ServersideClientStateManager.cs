/*
 * Keeps each player's client UI state, stored by the SyncStatesManager base and keyed by player
 * guid, in step with server events and gameplay commands. On Awake it subscribes to player data
 * updates and copies coin and crown counts into that player's state, and OnDestroy unsubscribes.
 * Setter methods toggle action button and launcher flags for one player or for everyone. All of
 * them go through UpdateClient or UpdateAllClients, which apply a lambda to each state read as the
 * requested type.
 */
using System.Linq;
using U = UnityEngine;
using GalvoNor;
using Frantics.UIClient;

namespace Frantics.Core
{
    /// <summary>
    /// Manages the state of the ClientSideState for all client side controlers(One per player).
    /// Specific per game controller can use this controller as a base.
    /// Basically stores each player's individual screen UI stuff, like buttons and titles. Doesn't really control the UI itself.
    /// </summary>
    public class ServersideClientStateManager : SyncStatesManager
    {
        protected override void Awake()
        {
            base.Awake();

            KNEvents.Instance.AddListener<OnPlayerDataUpdated>( OnPlayerDataUpdated);
        }

        private void OnDestroy()
        {
            KNEvents.Instance.RemoveListener<OnPlayerDataUpdated>( OnPlayerDataUpdated);
        }

        private void OnPlayerDataUpdated( OnPlayerDataUpdated e) {
			// The HasState check skips players that have no state yet; UpdateClient does no such
			// check itself.
			if ( HasState( e.Guid)) {
				UpdateClient<BaseClientState>( e.Guid, s => {
					s.CoinsCount = e.Data.CoinsCount;
				});
				
				UpdateClient<BaseClientState>( e.Guid, s => {
					s.CrownsCount = e.Data.CrownsCount;
				});
			}
        }

        public void SetAllActionButtonEnabled(bool enabled)
        {
            UpdateAllClients<BaseClientState>(s => s.ActionButtonInteractable = enabled);
        }

        public void SetActionButtonEnabled(string guid, bool enabled)
        {
            UpdateClient<BaseClientState>(guid, s => s.ActionButtonInteractable = enabled);
        }

        public void SetAllActionButtonDoAttract(bool enabled)
        {
            UpdateAllClients<BaseClientState>(s => s.ActionButtonDoAttract = enabled);
        }

        public void SetActionButtonDoAttract(string guid, bool enabled)
        {
            UpdateClient<BaseClientState>(guid, s => s.ActionButtonDoAttract = enabled);
        }


        public void SetAllActionLauncherEnabled(bool enabled)
        {
            UpdateAllClients<BaseClientState>(s => s.ActionLauncherInteractable = enabled);
        }

        public void SetActionLauncherEnabled(string guid, bool enabled)
        {
            UpdateClient<BaseClientState>(guid, s => s.ActionLauncherInteractable = enabled);
        }

        #region CommonHelperFunctions

        public void UpdateAllClients<T>(System.Action<T> action) where T : BaseClientState
        {
            // ToList takes a snapshot of the state pairs first, so the actions run over a fixed
            // list.
            GetAllStates<T>().ToList().ForEach(item => action( item.Value) );
        }

        public void UpdateClient<T>(string guid, System.Action<T> action) where T : BaseClientState
        {
            action( GetState<T>( guid));
        }

        #endregion

        #region CommonlyUsedPresetFunctions

        /// <summary>
        /// Normally called from the base clientstate, when We want to update ALL states.
        /// </summary>
        public void UpdateAllClientStatesUI( System.Enum newUIState)
        {
			// Format "D" gives the enum's underlying number as text, e.g. a value of 3 logs "byte
			// val: 3"; values outside 0 to 255 make byte.Parse throw.
			D.CoreLog( "UpdateAllClientStatesUI - newUIState: " + newUIState
						+ ", byte val: " + byte.Parse( newUIState.ToString( "D"))
						+ ", GetAllStates<BaseClientState>(): " + GetAllStates<BaseClientState>().Count + "");

            GetAllStates<BaseClientState>().ToList().ForEach(item => UpdateClientState( item.Key, newUIState));
        }

        public void UpdateClientState( string guid, System.Enum newUIState) {
			// No HasState check is done here, so the guid must already have a state.
			GetState<BaseClientState>( guid).UIState = newUIState;
        }
        #endregion
    }
}
