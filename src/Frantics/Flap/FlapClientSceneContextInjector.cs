/*
 * Sets the context from the nearest FlapClientSceneContext on the object or its parents, and logs
 * a game warning if none is found.
 */
using System.Reflection;
using UnityEngine;

namespace Frantics.Flap
{
	public static class FlapClientSceneContextInjector
	{
		public static void Inject(this IFlapClientSceneContextInjector context, GameObject gameObject)
		{
			context.FlapClientSceneContext = gameObject.GetComponentInParent<FlapClientSceneContext>();
			if (context.FlapClientSceneContext == null)
			{
				D.GameWarning("Missing " + typeof(FlapClientSceneContext).Name + " in scene!");
				return;
			}
		}
	}
}
