/*
 * Extends the generic AI manager with inspector-assigned Lock data: a top and a bottom fallback
 * point and a list of flee points, each exposed through a getter-only property.
 */
using GalvoNor.AI;
using System.Collections.Generic;
using UnityEngine;

namespace Frantics.Lock
{
    public class LockAIManager : AIManager
    {
        [SerializeField]
        private Transform m_AITopPoint;
        [SerializeField]
        private Transform m_AIBottomPoint;

        [SerializeField]
        private List<AIFleePoint> m_FleePoints = new List<AIFleePoint>();
        public List<AIFleePoint> FleePoints { get { return m_FleePoints; } }
        public Transform AITopPoint { get { return m_AITopPoint; } }
        public Transform AIBottomPoint { get { return m_AIBottomPoint; } }

    }

}
