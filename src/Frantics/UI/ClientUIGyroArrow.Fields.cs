/*
 * One private Vector2 field, m_LastVector, for ClientUIGyroArrow.
 */
using UnityEngine;

namespace Frantics.UI
{
    public partial class ClientUIGyroArrow
    {
        private Vector2 m_LastVector;
    }
}
