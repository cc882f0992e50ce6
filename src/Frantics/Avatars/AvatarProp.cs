/*
 * A MonoBehaviour with no members of its own.
 */
using UnityEngine;

namespace Frantics.Avatars {
    public class AvatarProp : MonoBehaviour {
    }
}
