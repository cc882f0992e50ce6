using UnityEngine;

namespace LansaRex
{
	/// <summary>
	/// Helpers on layer masks.
	/// </summary>
	public static class LayerMaskExtensions
	{
		/// <summary>
		/// True when the layer (an index 0-31, e.g. gameObject.layer) is in the mask.
		/// </summary>
		public static bool Contains(this LayerMask mask, int layer)
		{
			return (mask.value & (1 << layer)) != 0;
		}
	}
}
