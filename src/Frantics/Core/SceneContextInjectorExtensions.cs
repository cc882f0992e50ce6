/*
 * Finds the nearest ServerSceneContext on this object or its parents, including inactive ones, and
 * warns if none exists.
 */
using UnityEngine;

namespace Frantics.Core {
	public static class SceneContextInjectorExtensions {
		public static void Inject(this ISceneContextInjector context, GameObject gameObject) {
			context.SceneContext = gameObject.GetComponentInParent<ServerSceneContext>(true);
			if ( context.SceneContext == null) {
				D.CoreWarning("Missing (or Disabled) SceneContext in scene!");
				return;
			}
		}
	}
}
