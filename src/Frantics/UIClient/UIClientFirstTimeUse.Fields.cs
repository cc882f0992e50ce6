/*
 * Two private Vector2 fields, m_TouchStartPosition and m_MovingTransformTouchStartAnchorPosition.
 */
using UnityEngine;

namespace Frantics.UIClient
{
    public partial class UIClientFirstTimeUse
    {
        private Vector2 m_TouchStartPosition, m_MovingTransformTouchStartAnchorPosition;
    }
}
