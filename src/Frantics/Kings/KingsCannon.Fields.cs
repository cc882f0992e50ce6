/*
 * Two private Vector2 fields, m_ForceRange and m_AngleRange, serialized by Unity.
 */
using UnityEngine;

namespace Frantics.Kings
{
    public partial class KingsCannon
    {
        [SerializeField]
        private Vector2 m_ForceRange, m_AngleRange;
    }
}
