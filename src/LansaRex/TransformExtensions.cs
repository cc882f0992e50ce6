using System.Collections.Generic;
using UnityEngine;

namespace LansaRex
{
	/// <summary>
	/// Hierarchy and world-space helpers on transforms.
	/// </summary>
	public static class TransformExtensions
	{
		/// <summary>
		/// The first descendant with the name, searched depth first; null when there is none.
		/// </summary>
		public static Transform FindRecursive(this Transform transform, string name)
		{
			for (int i = 0; i < transform.childCount; i++)
			{
				Transform child = transform.GetChild(i);
				if (child.name == name)
				{
					return child;
				}

				Transform found = child.FindRecursive(name);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		/// <summary>
		/// The direct children in order; inactive ones only when includeInactive is true.
		/// </summary>
		public static List<Transform> GetChildren(this Transform transform, bool includeInactive = true)
		{
			List<Transform> children = new List<Transform>(transform.childCount);
			for (int i = 0; i < transform.childCount; i++)
			{
				Transform child = transform.GetChild(i);
				if (includeInactive || child.gameObject.activeSelf)
				{
					children.Add(child);
				}
			}
			return children;
		}

		/// <summary>
		/// Sets the local scale so that the world (lossy) scale becomes the given one.
		/// </summary>
		public static void SetWorldScale(this Transform transform, Vector3 worldScale)
		{
			Transform parent = transform.parent;
			if (parent == null)
			{
				transform.localScale = worldScale;
				return;
			}

			Vector3 parentScale = parent.lossyScale;
			transform.localScale = new Vector3(
				parentScale.x != 0f ? worldScale.x / parentScale.x : 0f,
				parentScale.y != 0f ? worldScale.y / parentScale.y : 0f,
				parentScale.z != 0f ? worldScale.z / parentScale.z : 0f);
		}

		/// <summary>
		/// The transform's name, world position, world rotation and world (lossy) scale.
		/// </summary>
		public static TransformValues WorldTransformValues(this Transform transform)
		{
			return new TransformValues
			{
				Name = transform.name,
				Position = transform.position,
				Rotation = transform.rotation,
				Scale = transform.lossyScale
			};
		}
	}
}
