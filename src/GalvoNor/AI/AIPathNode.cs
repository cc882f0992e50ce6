/*
 * A grid cell for the pathfinder. It caches H as the straight-line distance to the goal. G is
 * recomputed from the parent each time ParentNode is set, and F = G + H orders the search.
 */
using UnityEngine;
 
namespace GalvoNor.AI
{
    public class AIPathNode
    {
        private AIPathNode parentNode;
     
        public AIPathNode(int x, int y, bool isWalkable, Vector2Int endLocation)
        {
            Location = new Vector2Int(x, y);
            State = NodeState.Untested;
            IsWalkable = isWalkable;
            // For example, a cell (2, 3) with goal (5, 7) gets H = sqrt(9 + 16) = 5.
            H = GetTraversalCost(Location, endLocation);
            G = 0;
        }
     
        public Vector2Int Location { get; private set; }
        public bool IsWalkable { get; set; }
        public float G { get; private set; }
        public float H { get; private set; }
        public NodeState State { get; set; }
     
        public float F {
            get { return G + H; }
        }
        public AIPathNode ParentNode
        {
            get { return parentNode; }
            // The new parent is dereferenced here, so ParentNode cannot be set to null. G becomes
            // the parent's G plus the step length, which is 1 for an orthogonal neighbour.
            set
            {
                parentNode = value;
                G = parentNode.G + GetTraversalCost(Location, parentNode.Location);
            }
        }
     
        public override string ToString()
        {
            return string.Format("{0}, {1}: {2}", Location.x, Location.y, State);
        }
     
        internal static float GetTraversalCost(Vector2Int location, Vector2Int otherLocation)
        {
            return (otherLocation - location).magnitude;
        }
    }
}
