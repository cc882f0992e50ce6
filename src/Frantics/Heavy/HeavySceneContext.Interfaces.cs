/*
 * Supplies Inject, which fills an object's HeavySceneContext from the given GameObject or its
 * nearest parent, inactive ones included, and logs a game warning when none is found.
 */
using GalvoNor;
using UnityEngine;

namespace Frantics.Heavy
{
    #region IHeavySceneContextInjector

    public static class IHeavySceneContextInjectorExtensions
    {
        public static void Inject( this IHeavySceneContextInjector context, GameObject gameObject )
        {
            context.HeavySceneContext = gameObject.GetComponentInParent<HeavySceneContext>( true );
            if( context.HeavySceneContext == null )
            {
                D.GameWarning( "Missing " + typeof( HeavySceneContext ).Name + " in scene!" );
                return;
            }
        }
    }

    #endregion // IHeavySceneContextInjector
}
