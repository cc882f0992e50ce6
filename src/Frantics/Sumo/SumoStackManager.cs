/*
 * Tracks which players are stacked on top of others through one shared instance. m_BottomIDs lists
 * players at the base of a stack, lone players included. m_StackChains maps a bottom player to the
 * players above it, lowest first. AddPlayerToStackChain and MovePlayerToStackChain append players
 * to a chain. RemovePlayerFromStackChain splits a chain so the removed player becomes a new
 * bottom, carrying those above. Most queries search every chain linearly to find a player's
 * bottom.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Frantics.Sumo
{
    public class SumoStackManager : MonoBehaviour
    {
        /// <summary>
        /// Null until some instance's Awake has run.
        /// </summary>
        public static SumoStackManager Instance
        {
            get
            {
                return s_Instance;
            }
        }

        private Dictionary<int, List<int>> m_StackChains = new Dictionary<int, List<int>>();
        private List<int> m_BottomIDs = new List<int>();
        static SumoStackManager s_Instance = null;

        void Awake()
        {
            if (s_Instance != null)
            {
                D.CoreWarning("SumoStackManager already exists.");
                // Only this component is destroyed, not its GameObject.
                Destroy(this);
                return;
            }
            s_Instance = this;
        }

        public void AddPlayerToBottomIDs(int playerID) {
            // No duplicate check; adding an ID twice lists it twice.
            m_BottomIDs.Add(playerID);
        }

        public void RemovePlayerFromBottomIDs(int playerID) {
            if (m_BottomIDs.Contains(playerID))
            {
                m_BottomIDs.Remove(playerID);
            }
            else
            {
                D.CoreError("Player " + playerID + " not in bottomIDs list.");
            }
        }

        public List<int> GetStackableIDs()
        {
            // Returns the live list, so callers that change it change this manager's state.
            return m_BottomIDs;
        }

        public bool IsSomePlayerStacked()
        {
            // ResetStackState empties chains but keeps their keys, so this checks counts rather
            // than whether any keys exist.
            foreach (List<int> chain in m_StackChains.Values)
            {
                if (chain.Count > 0)
                    return true;
            }
            return false;
        }

        public int GetFirstStackedPlayer()
        {
            // Returns the bottom id of some chain whose list is not empty. Returns 0 when
            // there are no such chains.
            foreach (KeyValuePair<int, List<int>> stack in m_StackChains)
            {
                if (stack.Value.Count > 0)
                    return stack.Key;
            }
            return 0;
        }

        //Returns 0-(#players) CP
        public int GetPositionInStack(int playerID)
        {
            // Example: chain 5 -> [7, 9]. For player 9 the bottom is 5, the full chain is [5, 7,
            // 9], and the result is 2. A player in no chain is its own bottom and gets 0.
            int bottomPlayer = GetBottomPlayerInChain(playerID);
            if (bottomPlayer == playerID)
                return 0;
            else
            {
                List<int> fullChain = GetFullStackChain(bottomPlayer);
                int position = 1;
                for (; position < fullChain.Count; position++)
                {
                    if (fullChain[position] == playerID)
                        break;
                }
                return position;
            }
        }

        //For collition with vehicles
        public int GetTopPlayerInChain(int bottomPlayerID)
        {
            if (m_StackChains.ContainsKey(bottomPlayerID) && m_StackChains[bottomPlayerID].Count != 0)
            {
                // The last entry of a chain is the top player.
                return m_StackChains[bottomPlayerID][m_StackChains[bottomPlayerID].Count - 1];
            }
            else
            {
                return bottomPlayerID;
            }
        }

        public int GetBottomPlayerInChain(int playerInStack)
        {
            foreach (KeyValuePair<int, List<int>> stackChain in m_StackChains)
            {
                // Returns the first chain found that contains the player, in dictionary
                // enumeration order.
                if (stackChain.Value.Contains(playerInStack))
                {
                    return stackChain.Key;
                }
            }
            return playerInStack;
        }

        public void MovePlayerToStackChain(int bottomPlayerId, int playerId, bool moveEntireStackChain)
        {
            if (!m_BottomIDs.Contains(bottomPlayerId))
            {
                D.CoreError("Bottom player not part of bottom list");
                // The error is only logged; the bottom player is added and the move goes ahead.
                m_BottomIDs.Add(bottomPlayerId);
            }
            if (!m_StackChains.ContainsKey(bottomPlayerId))
            {
                m_StackChains.Add(bottomPlayerId, new List<int>());
            }

            //If jumping player is in a stack and should pull all the players with it
            if (moveEntireStackChain)
            {
                // Splitting first makes playerId a bottom whose chain holds everyone above it.
                // Example: 1 -> [2, 3], move 2 onto 4. Chain 1 becomes [], and 2 -> [3] is
                // created. [2, 3] is appended to 4's chain, then key 2 and bottom entry 2 are
                // dropped.
                RemovePlayerFromStackChain(playerId);

                List<int> stackChain = GetFullStackChain(playerId);
                for (int i = 0; i < stackChain.Count; i++)
                {
                    m_StackChains[bottomPlayerId].Add(stackChain[i]);
                }
                m_StackChains.Remove(playerId);
                m_BottomIDs.Remove(playerId);
            }
            //If player is alone and should be put ontop of another person
            else
            {
                if (!m_BottomIDs.Contains(playerId))
                {
                    // These checks only log; the player is appended below in every case.
                    D.CoreError("Player id isn't a bottom id.");
                }
                else
                {
                    List<int> stackChain = GetFullStackChain(GetBottomPlayerInChain(playerId));
                    if (stackChain.Count > 1)
                    {
                        D.CoreError("Player id isn't alone in stack");
                    }
                }
                
                m_StackChains[bottomPlayerId].Add(playerId);
                m_BottomIDs.Remove(playerId);
            }
            D.CoreLog($"Player {playerId} moved to chain: {PrintStackChain(bottomPlayerId)}");
        }

        public void AddPlayerToStackChain(int jumpingPlayer, int bottomPlayerID)
        {
            // Unlike MovePlayerToStackChain, this does no checks and will not split the jumping
            // player off an existing chain.
            m_BottomIDs.Remove(jumpingPlayer);
            if (!m_StackChains.ContainsKey(bottomPlayerID))
            {
                m_StackChains.Add(bottomPlayerID, new List<int>());
            }
            m_StackChains[bottomPlayerID].Add(jumpingPlayer);
            string message = $"Player {jumpingPlayer}" + "added to chain: " + PrintStackChain(bottomPlayerID);
            D.CoreLog(message);
        }

        public void RemovePlayerFromStackChain(int playerID)
        {
            int stackChainId = -1;
            int playerToRemoveIndex = -1;

            foreach(var stackChain in m_StackChains)
            {
                if (stackChain.Value.Contains(playerID)){
                    playerToRemoveIndex = stackChain.Value.IndexOf(playerID);
                    stackChainId = stackChain.Key;
                    break;
                }
            }

            //Check if player is stacked
            if(stackChainId == -1)
            {
                D.CoreWarning("Player " + playerID + " not in stack chain.");
                return;
            }

            List<int> newChain = new List<int>();
            // Players above the removed one become its own chain, so they move with it.
            for(int i = playerToRemoveIndex + 1; i < m_StackChains[stackChainId].Count; i++)
            {
                newChain.Add(m_StackChains[stackChainId][i]);
            }

            string message = $"Player {playerID}" + " removed from stack chain: " + PrintStackChain(stackChainId);
            D.CoreLog(message);

            m_BottomIDs.Add(playerID);
            // The indexer replaces any chain already keyed by this player.
            m_StackChains[playerID] = newChain;

            // Cuts the original chain from the removed player's index up. Example: 1 -> [2, 3, 4],
            // remove 3. Index is 1, 3 -> [4] is created, and chain 1 becomes [2].
            while (playerToRemoveIndex < m_StackChains[stackChainId].Count)
            {
                m_StackChains[stackChainId].RemoveAt(playerToRemoveIndex);
            }
        }

        public int GetFirstInChain(int bottomID)
        {
            // Throws if bottomID has no chain or its chain is empty.
            return m_StackChains[bottomID][0];
        }

        public void ResetStackState()
        {
            // Keys stay in the dictionary with empty lists.
            foreach (KeyValuePair<int, List<int>> stackChain in m_StackChains)
            {
                stackChain.Value.Clear();
            }
            m_BottomIDs.Clear();
        }

        /// <summary>
        /// Can be run from the component's context menu in the Unity inspector; it prints only
        /// chains of current bottom IDs.
        /// </summary>
        [ContextMenu("PrintAllStackChains")]
        private void PrintAllStackChains()
        {
            foreach(int bottomID in m_BottomIDs)
            {
                var message = "StackChain for ID " + bottomID + ": " + PrintStackChain(bottomID);
                D.CoreLog(message);
            }
        }

        private string PrintStackChain(int bottomPlayerID)
        {
            // The output is the bottom ID followed by each stacked ID in order, separated by
            // spaces.
            var result = bottomPlayerID.ToString();
            if (m_StackChains.ContainsKey(bottomPlayerID))
            {
                for(int i=0; i < m_StackChains[bottomPlayerID].Count; i++)
                {
                    result += " " + m_StackChains[bottomPlayerID][i];
                }
            }
            return result;
        }

        public List<int> GetFullStackChain(int bottomPlayerID)
        {
            // A new list with the bottom player first, so callers can change it without touching
            // stored chains.
            List<int> full = new List<int>();
            full.Add(bottomPlayerID);

            if (m_StackChains.ContainsKey(bottomPlayerID))
            {
                for (int i = 0; i < m_StackChains[bottomPlayerID].Count; i++)
                {
                    full.Add(m_StackChains[bottomPlayerID][i]);
                }
            }
            return full;
        }
    }
}
