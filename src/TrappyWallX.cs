/*
 * An empty component type derived from BaseGameObject.
 */
using UnityEngine;

public class TrappyWallX : GalvoNor.BaseGameObject
{
}
