/*
 * Adds to GenericGyro one private two-component vector field, m_LastValidInput.
 */
using UnityEngine;

namespace Frantics
{
    public partial class GenericGyro
    {
        private Vector2 m_LastValidInput;
    }
}
