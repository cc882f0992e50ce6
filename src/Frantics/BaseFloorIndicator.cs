/*
 * Abstract base for floor indicators that implements IFloorIndicator and leaves almost every
 * member to subclasses. Only the ground offset has a default, empty implementation.
 */
using UnityEngine;
using System.Collections.Generic;
using Frantics.Core;

namespace Frantics
{
    public abstract class BaseFloorIndicator : GalvoNor.BaseGameObject, IFloorIndicator
    {
        public abstract float StartScale { get; set; }

        /// <summary>
        /// Explicit interface implementation that exposes the component's own GameObject through
        /// IFloorIndicator.
        /// </summary>
        GameObject IFloorIndicator.gameObject { get { return base.gameObject; } }

        /// <summary>
        /// Does nothing by default. Subclasses override it only when they support a ground offset.
        /// </summary>
        public virtual void SetOffsetFromGround(float dist) { }

        public abstract void DisableArrows();

        public abstract void DisableStackRings();

        public abstract void EnableArrow(int id);

        public abstract void EnableFirstRing(bool enable);

        public abstract void SetForwardDirection(Vector3 forward);

        public abstract void SetPlayer(PlayerData playerData, Transform playerTransform);

        public abstract void SetRingColors(List<Color> colors);

        public abstract void SetRingColorsNoSkipNoArrow(List<Color> colors);

        public abstract void SetTrackedTransform(Transform trans);

        public abstract void SetTrackObject(Transform obj);

    }
}
