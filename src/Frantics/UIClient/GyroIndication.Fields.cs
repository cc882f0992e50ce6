/*
 * One unserialized Vector2 field, and two private Vector2 fields that Unity serializes.
 */
using UnityEngine;

namespace Frantics.UIClient
{
    public partial class GyroIndication
    {
        Vector2 m_gyroInput;
        [SerializeField]
        Vector2 scaleRange, alphaRange;
    }
}
