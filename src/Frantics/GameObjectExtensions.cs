using System.Collections.Generic;
using UnityEngine;

namespace Frantics
{
	/// <summary>
	/// Lookups on game objects that also reach inactive objects.
	/// </summary>
	public static class GameObjectExtensions
	{
		/// <summary>
		/// The first T on the object or one of its parents; with includeInactive false, inactive
		/// objects are skipped.
		/// </summary>
		public static T GetComponentInParent<T>(this GameObject gameObject, bool includeInactive) where T : Component
		{
			for (Transform current = gameObject.transform; current != null; current = current.parent)
			{
				if (includeInactive || current.gameObject.activeInHierarchy)
				{
					T component = current.GetComponent<T>();
					if (component != null)
					{
						return component;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Every game object with the tag, active or not.
		/// </summary>
		public static GameObject[] FindAllGameObjectsWithTag(string tag)
		{
			List<GameObject> found = new List<GameObject>();
			GameObject[] all = Resources.FindObjectsOfTypeAll<GameObject>();
			for (int i = 0; i < all.Length; i++)
			{
				if (all[i].CompareTag(tag))
				{
					found.Add(all[i]);
				}
			}
			return found.ToArray();
		}
	}
}
