/*
 * Declares RandomDelay, a public Vector2 field on the fox layer behaviour.
 */
using UnityEngine;

public partial class FoxLayerBehaviour
{
    public Vector2 RandomDelay;
}
