/*
 * Four private Vector2 fields, serialized by Unity and so stored per instance.
 */
using UnityEngine;

namespace Frantics.PlayerComponents
{
    public partial class PlayerMovementController
    {
        [SerializeField]
        private Vector2 m_TwoAxisDeadzone, m_GyroAxisPartitions, m_PartitioningDeadzone, m_DeadzoneWhenNormalized;
    }
}
