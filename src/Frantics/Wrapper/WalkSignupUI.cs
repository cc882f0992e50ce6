/*
 * MonoBehaviour with no members of its own, so it adds no behaviour.
 */
using UnityEngine;

namespace Frantics.Wrapper
{
    public class WalkSignupUI : MonoBehaviour
    {
    }
}
