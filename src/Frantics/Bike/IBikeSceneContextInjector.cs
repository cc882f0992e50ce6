using Frantics.PlayerComponents;
using JetBrains.Annotations;
using UnityEngine;

namespace Frantics.Bike
{
    /// <summary>
    /// This interfaces is used to declare that a certain "context" should be shared amongst implementors and their children.
    /// A context is simply a way of sharing data.The context object is injected before .Start()
    /// A side effect is also provided that warns when the injected context is null, so we can catch setup bugs.
    /// </summary>
    public interface IBikeSceneContextInjector
    {
        [CanBeNull]
        BikeServerSceneContext BikeSceneContext { get; set; }
    }

    /// <summary>
    /// Context lookup that walks the parents, including inactive objects.
    /// </summary>
    public static class IBikeSceneContextInjectorExtensions
    {
        public static void Inject(this IBikeSceneContextInjector context, GameObject gameObject)
        {
            context.BikeSceneContext = gameObject.GetComponentInParent<BikeServerSceneContext>(true);
            if (context.BikeSceneContext == null)
            {
                // Only warns: the context stays null and callers that use it must handle that.
                D.GameWarning(string.Format("Missing {0} in scene!", typeof(BikeServerSceneContext).Name));
                return;
            }
        }
    }
}
