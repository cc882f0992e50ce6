/*
 * Base state machine for per-game client UI that keeps the latest BaseClientState. It turns the
 * state's alive and in-game player GUID lists into arrays or PlayerData lists, excluding the local
 * player's GUID. Setting a new state asks GenericUI to refresh its player choice buttons, so
 * GenericUI must be assigned before SetClientState is called.
 */
using System.Collections.Generic;
using System.Linq;
using Frantics.Core;
using GalvoNor;
using UnityEngine;

namespace Frantics.UIClient
{
    public class UIClientGameSpecific : FiniteStateMachine
    {
        protected BaseClientState m_ClientState;
        /// <summary>
        /// Shared empty array used when the state's GUID list is null.
        /// </summary>
        static string[] m_EmptyArray = new string[0];

        public UIClientGeneric GenericUI { get; set; }

        protected override void Awake()
        {
            base.Awake();

            CreateState(UIClientStates.EMPTY);
        }

        public virtual void SetClientState(BaseClientState clientState)
        {
            m_ClientState = clientState;

            GenericUI.RefreshPlayerChoiceButtons();
        }

        /// <summary>
        /// Needs a state set through SetClientState; a null list gives an empty result. For
        /// example, {A, Local, B} returns {A, B}.
        /// </summary>
        public virtual string[] GetAlivePlayerGuids()
        {
            string[] alivePlayerGuids = m_ClientState.AlivePlayerGUIDs != null ? m_ClientState.AlivePlayerGUIDs : m_EmptyArray;
            alivePlayerGuids = alivePlayerGuids.Where(g => PlayerData.LocalData.Guid != g).ToArray();

            return alivePlayerGuids;
        }

        public virtual string[] GetIngamePlayerGuids()
        {
            string[] alivePlayerGuids = m_ClientState.IngamePlayerGUIDs != null ? m_ClientState.IngamePlayerGUIDs : m_EmptyArray;
            alivePlayerGuids = alivePlayerGuids.Where(g => PlayerData.LocalData.Guid != g).ToArray();

            return alivePlayerGuids;
        }

        public List<PlayerData> GetAlivePlayers()
        {
            string[] alivePlayerGuids = GetAlivePlayerGuids();

            // Each GUID is looked up through MyNetworkManager, and the result keeps the order of
            // the GUID array.
            return alivePlayerGuids.Select(g => MyNetworkManager.Instance.GetPlayerData(g)).ToList();
        }

        public List<PlayerData> GetIngamePlayers()
        {
            string[] alivePlayerGuids = GetIngamePlayerGuids();

            return alivePlayerGuids.Select(g => MyNetworkManager.Instance.GetPlayerData(g)).ToList();
        }

        /// <summary>
        /// Returns null in this base; subclasses may override it.
        /// </summary>
        public virtual GameObject GetPlayerChoiceDescriptionObject()
        {
            return null;
        }
    }
}
