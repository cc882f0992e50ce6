/*
 * Tracks whether a node is untested, open or closed.
 */
using UnityEngine;

namespace GalvoNor.AI
{
    public enum NodeState
    {
        Untested,
        Open,
        Closed
    }
}
