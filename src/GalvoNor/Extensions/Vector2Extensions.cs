using UnityEngine;

namespace GalvoNor
{
	/// <summary>
	/// Helpers on 2D vectors: a vector used as a range, and the 2D cross product.
	/// </summary>
	public static class Vector2Extensions
	{
		/// <summary>
		/// Treats the vector as the range x..y and gives the value at t (0 gives x, 1 gives y;
		/// t is clamped to 0..1).
		/// </summary>
		public static float LerpValue(this Vector2 range, float t)
		{
			return Mathf.Lerp(range.x, range.y, t);
		}

		/// <summary>
		/// The 2D cross product (the z of the 3D cross product): positive when other is
		/// counter-clockwise from the vector, 0 when they are parallel.
		/// </summary>
		public static float Cross(this Vector2 vector, Vector2 other)
		{
			return vector.x * other.y - vector.y * other.x;
		}
	}
}
