/*
 * Customizable transform contract: active check, update ordering, one-time initialization,
 * per-update transform changes.
 */
namespace Frantics.Avatars
{
    public interface ITransformCustomizable
    {
        bool IsActiveAndEnabled { get; }

        int UpdateOrder { get; }

        void Initialize();

        void UpdateTransforms();
    }
}
