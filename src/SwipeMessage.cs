/*
 * Level network message carrying a raw swipe vector, sent as one Vector2.
 */
using UnityEngine.Networking;
using UnityEngine;

public class SwipeMessage : LevelMessage
{
	public Vector2 Swipe;

	public SwipeMessage()
	{
		Swipe = Vector2.zero;
	}
	
	/// <summary>
	/// Snaps the swipe to one of four directions by its larger axis: (0.3, -0.8) gives down. Equal
	/// axes pick the horizontal one, so (-2, 2) gives left, and a zero swipe stays zero.
	/// </summary>
	public Vector2 Normalized
    {
        get
        {
            if (Swipe == Vector2.zero)
            {
                return Vector2.zero;
            }

            bool wasUpDown = Mathf.Abs(Swipe.y) > Mathf.Abs(Swipe.x);
            if (wasUpDown)
            {
                return Swipe.y >= 0 ? Vector2.up : Vector2.down;
            }

            return Swipe.x >= 0 ? Vector2.right : Vector2.left;
        }
    }

	public override void Serialize(NetworkWriter writer)
    {
        writer.Write(Swipe);
    }

    public override void Deserialize(NetworkReader reader)
    {
		Swipe = reader.ReadVector2();        
    }
}
