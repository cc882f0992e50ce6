using UnityEngine;

/// <summary>
/// Loose piece of the final's crumbling stage: when the stage breaks (FinalBreakableParts) it only
/// falls, without the push outward that the other pieces get.
/// </summary>
public class FinalPhysicsObject : MonoBehaviour
{
}
