using UnityEngine;

namespace Frantics.Secret
{
    public static class ISecretSceneContextInjectorExtensions
    {
        public static void Inject( this ISecretSceneContextInjector context, GameObject gameObject )
        {
            // Note, we have to include disabled gameobject too, since this is called from Awake in some cases
            context.SecretSceneContext = gameObject.GetComponentInParent<SecretSceneContext>( true );
        
            // On failure the context stays null and only a warning is logged.
            if( context.SecretSceneContext == null )
            {
                D.GameWarning( "Missing " + nameof( SecretSceneContext ) +  " in scene!", null );
                return;
            }
        }
    }
}
