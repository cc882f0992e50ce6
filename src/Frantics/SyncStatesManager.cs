/*
 * Holds one sync state per player guid and pushes it to that player's client over the reliable
 * channel. Adding a state sends a full copy at once. After that, Update sends a changes-only
 * message for each state that differs from its snapshot, then refreshes the snapshot. Each stored
 * state is cast to BaseClientState, so only that type or its subclasses may be added.
 */
using Frantics.Core;
using Frantics.UIClient;
using GalvoNor;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Frantics
{
    public abstract class SyncStatesManager : ExtendedMonoBehaviour, Frantics.Core.ISceneContextInjector
    {
        LevelNetworking m_Networking;
        private Dictionary<string, SyncState> m_States = new Dictionary<string, SyncState>();
        public ServerSceneContext SceneContext { get; set; }

        protected override void Awake()
        {
            base.Awake();

            this.Inject(gameObject);

            // SceneContext must be set by this point, or reading LevelNetworking throws.
            m_Networking = SceneContext.LevelNetworking;
        }

        protected void Update()
        {
            foreach (SyncState state in m_States.Values)
            {
                if (state.isDirty())
                {
                    state.SerializeChangesOnly(true);
                    ((BaseClientState)state).IsFullState = false;
                    m_Networking.SendToClient(state, state.PlayerGuid, NetworkSender.Channel.Reliable);
                    // The snapshot is taken after sending, so the next frame compares against what
                    // was just sent.
                    state.SetClean();
                }
            }
        }

        public T GetState<T>(string guid) where T : SyncState
        {
            // A missing guid throws KeyNotFoundException, and the wrong T throws
            // InvalidCastException.
            return (T)m_States[guid];
        }

        public Dictionary<string, T> GetAllStates<T>() where T : SyncState
        {
            return m_States.ToDictionary(item => item.Key, item => (T)item.Value);
        }

        public bool HasState(string playerGuid)
        {
            return m_States.ContainsKey(playerGuid);
        }

        public void SendFullState(string playerGuid)
        {
            SyncState state = m_States[playerGuid];
            ((BaseClientState)state).IsFullState = true;
            // Full mode writes every synchronized property, whatever the snapshot holds.
            state.SerializeChangesOnly(false);
            m_Networking.SendToClient(state, state.PlayerGuid, NetworkSender.Channel.Reliable);
            state.SetClean();
            D.NetLog("SendFullState - guid: " + playerGuid + ", UIState: " + (state != null ? ((BaseClientState)state).UIState.ToString() : "NULL") + ", Full State? " + ((BaseClientState)state).IsFullState);
        }

        public virtual void AddState(string playerGuid, SyncState state)
        {
            // The guid is set before the duplicate check, so a rejected state still gets it.
            state.PlayerGuid = playerGuid;

            if (m_States.ContainsKey(state.PlayerGuid))
            {
                D.CoreError("State with playerIndex " + state.PlayerIndex + " is already present!");
                // On a duplicate, the existing state is kept and no full state is sent.
                return;
            }
            m_States[state.PlayerGuid] = state;
            SendFullState(playerGuid);
        }

        public virtual void RemoveState(string playerGuid)
        {
            if(m_States.ContainsKey(playerGuid)) { m_States.Remove(playerGuid); }
        }
    }
}
