/*
 * Fills an injector's FlapSceneContext by searching the given object and its parents, inactive
 * ones included, and logs a game warning when none is found, leaving the property null.
 */
using UnityEngine;
using Frantics.Core;

namespace Frantics.Flap
{
	public static class IFlapSceneContextInjectorExtensions
	{
		public static void Inject(this IFlapSceneContextInjector context, GameObject gameObject)
		{
			context.FlapSceneContext = gameObject.GetComponentInParent<FlapSceneContext>(true);

			if(context.FlapSceneContext == null)
			{
				D.GameWarning("Missing " + typeof(FlapSceneContext).Name + " in scene!", null);
				return;
			}
		}
	}
}
