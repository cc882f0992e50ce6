/*
 * Sets an injector's Rocket property to the server scene context found on the GameObject or its
 * parents, including inactive ones, and logs a game warning if none is found.
 */
using UnityEngine;

namespace Frantics.Rocket
{
	public static class IRocketSceneContextInjectorExtensions
	{
		public static void Inject(this IRocketSceneContextInjector context, GameObject gameObject)
		{
			context.Rocket = gameObject.GetComponentInParent<RocketServerSceneContext>(true);
			if (context.Rocket == null)
			{
				D.GameWarning("Missing " + typeof(RocketServerSceneContext).Name + " in scene!", null);
				return;
			}
		}
	}
}
