/*
 * Holds the flap scene's context slots, a contract for objects with an active flag, and a struct
 * of four float bounds.
 */
using Frantics.UIClient;
using Frantics.UIServer;
using UnityEngine;

namespace Frantics.Flap
{
    public interface IFlapSceneContextInjector
    {
        FlapSceneContext FlapSceneContext { get; set; }
    }

    public interface IFlapClientSceneContextInjector
    {
        FlapClientSceneContext FlapClientSceneContext { get; set; }
    }

    public interface IActivatableObj
    {
        bool IsActive { get; set; }
    }

    /// <summary>
    /// Serializable, so Unity can store and edit the four bounds when the struct is a field on a
    /// component.
    /// </summary>
    [System.Serializable]
    public struct ViewportBuffer
    {
        public float MinX;
        public float MaxX;
        public float MinY;
        public float MaxY;
    }
}
