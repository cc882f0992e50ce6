/*
 * Marker component with no behavior of its own.
 */
using GalvoNor;

using UnityEngine;

namespace Frantics.Rocket
{
public class RocketZapable : BaseGameObject
{
}
}
