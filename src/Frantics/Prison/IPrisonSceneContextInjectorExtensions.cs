/*
 * Gives any IPrisonSceneContextInjector a way to fill its PrisonSceneContext from the given object
 * or its parents, inactive ones included, and to log a warning when none is found.
 */
using UnityEngine;
using System.Reflection;

namespace Frantics.Prison
{
	public static class IPrisonSceneContextInjectorExtensions 
	{
		public static void Inject(this IPrisonSceneContextInjector context, GameObject gameObject)
		{
			context.PrisonSceneContext = gameObject.GetComponentInParent<PrisonSceneContext>(true);

			if(context.PrisonSceneContext == null) 
			{
				D.GameWarning("Missing " + typeof(PrisonSceneContext).Name + " in scene!");
				return;
			}
		}	
	}
}
