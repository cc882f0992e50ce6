/*
 * Extension that sets an injector's BaseSceneContext to the nearest one on the GameObject or its
 * parents, inactive ones included. It logs a warning when none is found.
 */
using UnityEngine;

namespace Frantics.Core
{
	public static class BaseSceneContextInjectorExtensions
	{
		public static void Inject(this IBaseSceneContextInjector context, GameObject gameObject)
		{
			context.BaseSceneContext = gameObject.GetComponentInParent<BaseSceneContext>(true);
			if (context.BaseSceneContext == null)
			{
				D.CoreWarning("Missing BaseSceneContext in scene!");
				return;
			}
		}
	}
}
