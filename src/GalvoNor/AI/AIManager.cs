/*
 * Holds a grid pathfinder, a registry of live AIs and linked flee points. FindPath builds one
 * AIPathNode per map cell, with the map keyed by x and each list indexed by y. It then runs a
 * recursive depth-first search from the start that tries the four neighbours in ascending F order.
 * The search stops as soon as the end cell is reached, and the path is read back through parent
 * links. Node state lives in the pathfinder's fields, so calls on one instance must not overlap.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Frantics.Core;
using UnityEngine;

namespace GalvoNor.AI
{
    /// <summary>
    /// Bundles the start cell, the goal cell and a walkability map, where Map[x][y] is true for a
    /// walkable cell.
    /// </summary>
    public class SearchParameters
    {
        public SearchParameters(Vector2Int startLocation, Vector2Int endLocation,
            Dictionary<int, List<bool>> map)
        {
            StartLocation = startLocation;
            EndLocation = endLocation;
            Map = map;
        }
 
        public Vector2Int StartLocation { get; set; }
        public Vector2Int EndLocation { get; set; }
        public Dictionary<int, List<bool>> Map { get; set; }
    } 
    public class AIGridPathfinder
    {
        private int width;
        private int height;
        private Dictionary<int, List<AIPathNode>> AIPathNodes;
 
        private AIPathNode startAIPathNode;
        private AIPathNode endAIPathNode;
        private SearchParameters searchParameters;
 
        /// <summary>
        /// Builds fresh nodes for each call, so closed and open states from an earlier search do
        /// not carry over. Both locations must exist in the map, or the index lookups throw.
        /// </summary>
        public List<Vector2Int> FindPath(SearchParameters searchParameters)
        {
            this.searchParameters = searchParameters;
            InitializeAIPathNodes(searchParameters.Map);
            startAIPathNode = AIPathNodes[searchParameters.StartLocation.x][searchParameters.StartLocation.y];
            startAIPathNode.State = NodeState.Open;
            endAIPathNode = AIPathNodes[searchParameters.EndLocation.x][searchParameters.EndLocation.y];
            return FindPath();
        }
 
        /// <summary>
        /// Returns the steps from the first move through to the goal, without the start cell, which
        /// has no parent. When the goal is never reached, the list is empty.
        /// </summary>
        public List<Vector2Int> FindPath()
        {
            var path = new List<Vector2Int>();
            bool success = Search(startAIPathNode);
            if (success)
            {
                AIPathNode AIPathNode = endAIPathNode;
                while (AIPathNode.ParentNode != null)
                {
                    path.Add(AIPathNode.Location);
                    AIPathNode = AIPathNode.ParentNode;
                }
 
                path.Reverse();
            }
 
            return path;
        }
 
        /// <summary>
        /// InitializeAIPathNodes reads searchParameters.EndLocation to compute each H, so the field
        /// must be set before this call.
        /// </summary>
        private void InitializeAIPathNodes(Dictionary<int, List<bool>> map) {
            AIPathNodes = new Dictionary<int, List<AIPathNode>>();
            foreach (KeyValuePair<int,List<bool>> line in map) {
                List<AIPathNode> AIPathNodesToAdd = new List<AIPathNode>();
                for (int i = 0; i<line.Value.Count;i++) {
                    AIPathNodesToAdd.Add(new AIPathNode(line.Key,i,line.Value[i],searchParameters.EndLocation));
                }
                AIPathNodes.Add(line.Key,AIPathNodesToAdd);
            }
        }
 
        /// <summary>
        /// Depth-first rather than a global open list: each node's neighbours are tried best-F
        /// first, and recursion continues until one branch reaches the goal. Recursion depth can
        /// grow to the number of walkable cells visited.
        /// </summary>
        private bool Search(AIPathNode currentAIPathNode)
        {
            currentAIPathNode.State = NodeState.Closed;
            var nextAIPathNodes = GetAdjacentWalkableAIPathNodes(currentAIPathNode);
            nextAIPathNodes.Sort((AIPathNode1, AIPathNode2) => AIPathNode1.F.CompareTo(AIPathNode2.F));
            foreach (var nextAIPathNode in nextAIPathNodes)
            {
                // The goal counts as found when it appears as a neighbour.
                // GetAdjacentWalkableAIPathNodes has just set its parent, so the backtrack in
                // FindPath can start from it.
                if (nextAIPathNode.Location == endAIPathNode.Location)
                {
                    return true;
                }
                else
                {
                    if (Search(nextAIPathNode)) // Note: Recurses back into Search(Node)
                        return true;
                }
            }
 
            return false;
        }
 
        private List<AIPathNode> GetAdjacentWalkableAIPathNodes(AIPathNode fromAIPathNode)
        {
            List<AIPathNode> walkableAIPathNodes = new List<AIPathNode>();
            IEnumerable<Vector2Int> nextLocations = GetAdjacentLocations(fromAIPathNode.Location);
            
            foreach(var location in nextLocations)
            {
                var firstKey = location.x;
                var secondKey = location.y;
 
                // Skips cells outside the map: a missing x key, or y outside that column's list.
                if (!AIPathNodes.ContainsKey(firstKey) || AIPathNodes[firstKey].Count <= secondKey || secondKey < 0)
                    continue;
 
                var AIPathNode = AIPathNodes[firstKey][secondKey];
 
                // Ignore non-walkable AIPathNodes
                if (!AIPathNode.IsWalkable)
                    continue;
 
                // Ignore already-closed AIPathNodes
                if (AIPathNode.State == NodeState.Closed)
                    continue;
 
                // Already-open AIPathNodes are only added to the list if their G-value is lower going via this route.
                if (AIPathNode.State == NodeState.Open)
                {
                    // Each step is one orthogonal cell, so this cost is 1 and a re-parent happens
                    // only when the route through fromAIPathNode has a G at least 1 lower.
                    var traversalCost = AIPathNode.GetTraversalCost(AIPathNode.Location, AIPathNode.ParentNode.Location);
                    var gTemp = fromAIPathNode.G + traversalCost;
                    if (gTemp < AIPathNode.G)
                    {
                        AIPathNode.ParentNode = fromAIPathNode;
                        walkableAIPathNodes.Add(AIPathNode);
                    }
                }
                else
                {
                    // If it's untested, set the parent and flag it as 'Open' for consideration
                    AIPathNode.ParentNode = fromAIPathNode;
                    AIPathNode.State = NodeState.Open;
                    walkableAIPathNodes.Add(AIPathNode);
                }
            }
 
            return walkableAIPathNodes;
        }
 
        /// <summary>
        /// Four-way neighbours only, with no diagonals; the order here settles ties in F, because
        /// List.Sort is not stable.
        /// </summary>
        private static IEnumerable<Vector2Int> GetAdjacentLocations(Vector2Int fromLocation)
        {
            return new[]
            {
                new Vector2Int(fromLocation.x - 1, fromLocation.y),
                new Vector2Int(fromLocation.x, fromLocation.y + 1),
                new Vector2Int(fromLocation.x + 1, fromLocation.y),
                new Vector2Int(fromLocation.x, fromLocation.y - 1),
            };
        }
    }
 
    /// <summary>
    /// Keeps a list of AIs with no duplicates and takes its scene context through injection on
    /// Awake.
    /// </summary>
    public class AIManager : MonoBehaviour, ISceneContextInjector
    {
        private List<BaseAI> m_AIList = new List<BaseAI>();
 
        public List<BaseAI> AIs
        {
            get { return m_AIList; }
        }
 
        public void AddAI(BaseAI ai)
        {
            if (!m_AIList.Contains(ai))
            {
                m_AIList.Add(ai);
            }
        }
        public void RemoveAI(BaseAI ai)
        {
            if (m_AIList.Contains(ai))
            {
                m_AIList.Remove(ai);
            }
        }
 
        protected void Awake()
        {
            // Runs the ISceneContextInjector extension on this GameObject, which is expected to
            // fill SceneContext.
            this.Inject(gameObject);
        }
        public ServerSceneContext SceneContext { get; set; }
    }
 
    public class AIFleePoint : MonoBehaviour
    {
        [SerializeField]
        private List<AIFleePoint> m_ConnectedPoints = new List<AIFleePoint>();
 
        /// <summary>
        /// Picks one linked point with the Random list extension.
        /// </summary>
        public AIFleePoint GetRandomConectedPoint()
        {
            return m_ConnectedPoints.Random();
        }
    }
}
